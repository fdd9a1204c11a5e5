/*
 * Builds the view for a tappable "show detail" item in code and returns its root as an object. A
 * rounded SfBorder, whose background follows the light or dark app theme, holds a centred stack
 * with a tinted 22x22 icon above a translated one-line label. A tap on the border runs whatever
 * ShowDetail command the item's binding context exposes. All colours and styles come from the
 * application resource dictionary.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    public partial class SpacesBookingView : ReactiveContentView<SpacesBookingViewModel>, IRefreshablePage
    {
        private sealed partial class ShowDetailItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // Every key read below must exist in this dictionary, and the casts to Color and
                // Style must match the stored values, or building the template throws.
                var resources = Application.Current.Resources;

                var border = new SfBorder
                {
                    BorderWidth = 0d,
                    CornerRadius = new Thickness(8d),
                    Margin = new Thickness(0d, 6d)
                };
                border.SetOnAppTheme<object>(SfBorder.BackgroundColorProperty, resources["Primary-Light"], resources["Primary-Dark"]);

                var tapGesture = new TapGestureRecognizer();
                // The path resolves against each item's BindingContext, so a tap runs that item's
                // own ShowDetail command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDetail");
                border.GestureRecognizers.Add(tapGesture);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var image = new Image
                {
                    HeightRequest = 22d,
                    WidthRequest = 22d,
                    Source = "show"
                };
                image.SetValue(TintImageEffect.TintColorProperty, (Color)resources["Text-Dark"]);
                stack.Children.Add(image);

                var label = new Label();
                IMarkupExtension<BindingBase> translation = new TranslateExtension { Text = "Swipe_View" };
                // ProvideValue is called with no service provider, and the binding it returns sets
                // the label text.
                label.SetBinding(Label.TextProperty, translation.ProvideValue(null));
                label.LineBreakMode = LineBreakMode.NoWrap;
                label.Style = (Style)resources["PreTitle"];
                label.TextColor = (Color)resources["Text-Dark"];
                stack.Children.Add(label);

                border.Content = stack;
                return border;
            }
        }
    }
}
