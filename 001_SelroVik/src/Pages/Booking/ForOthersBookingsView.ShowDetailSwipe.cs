/*
 * Builds a swipe-action item template: a rounded, theme-colored border holding a centered icon and
 * a translated caption, whose tap runs the ShowDetail command of the item it is bound to. Colors
 * and styles are looked up through FindResource, which checks this view's own resources before the
 * application's.
 */
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using System.Reactive.Disposables;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, IRefreshablePage
    {        
        private DataTemplate CreateShowDetailSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var border = new SfBorder
                {
                    BorderWidth = 0d,
                    CornerRadius = new Thickness(8d),
                    Margin = new Thickness(0d, 6d)
                };
                // The background switches between the light and dark resource whenever the app
                // theme changes.
                border.SetAppThemeColor(
                    SfBorder.BackgroundColorProperty,
                    (Color)FindResource("Primary-Light"),
                    (Color)FindResource("Primary-Dark"));

                var tap = new TapGestureRecognizer();
                // The path resolves against the binding context each template instance receives,
                // so that context must expose ShowDetail.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BookingItemViewModel.ShowDetail));
                border.GestureRecognizers.Add(tap);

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
                // The tint effect recolors the icon with the dark text color.
                image.SetValue(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Dark"));
                stack.Children.Add(image);

                var label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap
                };
                // The translate extension is called directly here, and the value it returns is
                // applied as the caption's binding.
                label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Swipe_View" }.ProvideValue(null));
                label.Style = (Style)FindResource("PreTitle");
                label.TextColor = (Color)FindResource("Text-Dark");
                stack.Children.Add(label);

                border.Content = stack;
                return border;
            });
        }

        private object FindResource(string key)
        {
            // Local resources take precedence, so this view can override application-wide keys.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // If the key is in neither dictionary, the application dictionary's indexer throws.
            return Application.Current.Resources[key];
        }
    }
}
