/*
 * Builds a rounded, theme-coloured panel holding an icon above a label, where the label text and
 * the tap command come from bindings to the swipe-left members of the bound ISearchItem.
 */
using SelroVik.Effects;
using SelroVik.Interface;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace SelroVik.Pages.Search
{
    public partial class SearchColleagueBookingPage
    {
        /// <summary>
        /// Each call creates a fresh set of controls, so no view instance is shared between the
        /// items that use it.
        /// </summary>
        private object LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The binding resolves against the BindingContext inherited through the border, so
            // tapping anywhere on the panel runs the bound item's command, with no parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ISearchItem.SearchSwipeLeftCommand));

            var image = new Image { HeightRequest = 22, WidthRequest = 22, Source = "show" };
            // The resource lookups throw if a key is missing or holds a value that is not the cast
            // type.
            image.SetValue(TintImageEffect.TintColorProperty, (Color) Application.Current.Resources["Text-Dark"]);

            var swipeLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style) Application.Current.Resources["PreTitle"],
                TextColor = (Color) Application.Current.Resources["Text-Dark"]
            };
            swipeLabel.SetBinding(Label.TextProperty, nameof(ISearchItem.SearchSwipeLeftText));

            var border = new SfBorder
            {
                BorderWidth = 0,
                CornerRadius = 8,
                Margin = new Thickness(0, 6),
                GestureRecognizers =
                {
                    tapGestureRecognizer
                },
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        image,
                        swipeLabel,
                    }
                },
            };
            // The background switches with the app theme, using Primary-Light in light mode and
            // Primary-Dark in dark mode.
            border.SetAppThemeColor(SfBorder.BackgroundColorProperty,
                (Color) Application.Current.Resources["Primary-Light"],
                (Color) Application.Current.Resources["Primary-Dark"]);

            return border;
        }
    }
}
