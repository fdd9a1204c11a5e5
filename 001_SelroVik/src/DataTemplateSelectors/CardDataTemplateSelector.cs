/*
 * Picks each card's template from the card itself, first flagging it by its position in the main
 * view model's card list; items that are not cards get no template.
 */
using System;
using SelroVik.Cards;
using SelroVik.ViewModels;
using Xamarin.Forms;

namespace SelroVik.DataTemplateSelectors
{
    public class CardDataTemplateSelector : DataTemplateSelector
    {

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var card = item as ICard;

            if (card != null)
            {
                // The container's binding context must be a MainViewModel, or this cast throws.
                var container2 = (MainViewModel)container.BindingContext;

                var index = container2.Cards.IndexOf(card);

                // Index 0 or 2 sets IsOdd true and index 1 sets it false; a card absent from the
                // list gives -1, so false.
                if (index % 2 == 0)
                    card.IsOdd = true;
                else
                    card.IsOdd = false;

                return card.Template;
            }
            else
            {
                return null;
            }
        }
    }
}
