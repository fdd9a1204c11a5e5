/*
 * Code-behind for a reactive content view bound to AllBookingsViewModel. The constructor loads the
 * compiled XAML, and a helper builds in code a swipe-action view: a rounded border holding a
 * tinted icon and a translated label. Colors and styles come from a lookup that tries the view's
 * own resources first and then the application's.
 */
using System.Reactive.Linq;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        public AllBookingsView()
        {
            InitializeComponent();
        }

        private View CreateSwipeViewTemplate()
        {
            var border = new SfBorder();
            // The background switches between the light and dark resource as the app theme
            // changes.
            border.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
            border.BorderWidth = 0d;
            border.CornerRadius = new Thickness(8d);
            border.Margin = new Thickness(0d, 6d);

            var tap = new TapGestureRecognizer();
            // The binding path resolves against the template's BindingContext, so tapping runs
            // ShowDetail on that booking item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BookingItemViewModel.ShowDetail));
            border.GestureRecognizers.Add(tap);

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var icon = new Image
            {
                HeightRequest = 22d,
                WidthRequest = 22d,
                Source = "show"
            };
            // Casting requires the Text-Dark resource to hold a Color; any other type throws here.
            icon.SetValue(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Dark"));
            stack.Children.Add(icon);

            var label = new Label();
            // The extension is called in code with no service provider, only to get the binding it
            // yields for the Swipe_View key.
            label.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Swipe_View" }).ProvideValue(null));
            label.LineBreakMode = LineBreakMode.NoWrap;
            label.Style = (Style)FindResource("PreTitle");
            label.TextColor = (Color)FindResource("Text-Dark");
            stack.Children.Add(label);

            border.Content = stack;
            return border;
        }

        private object FindResource(string key)
        {
            // Local resources win on a match; otherwise the application indexer is used, which
            // throws if the key is missing there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
