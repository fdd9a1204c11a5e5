/*
 * Builds a tappable "remove subscription" tile for the navigation menu: a rounded border coloured
 * by app theme, holding a centred icon above a localised label. Tapping it runs the
 * RemoveSubscriptionCommand on the view's binding context. Colours and styles come from
 * FindResource, which checks this view's resources before the application's.
 */
using SelroVik.Effects;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Views
{
    public partial class NavigationMenuView : ReactiveContentView<ViewModels.MasterViewModel>
    {
        private View CreateRemoveSubscriptionView()
        {
            var border = new SfBorder();
            // Both the light and dark theme colours are looked up now, and the border switches
            // between them when the app theme changes.
            border.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource<Color>("Error-Light"), FindResource<Color>("Error-Dark"));
            border.BorderWidth = 0d;
            border.CornerRadius = new Thickness(8d);
            border.Margin = new Thickness(0d, 6d);

            var tapGesture = new TapGestureRecognizer();
            // The path resolves against the binding context the recognizer inherits from the
            // border, so the command must exist there.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveSubscriptionCommand");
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
                Source = "error"
            };
            image.SetValue(TintImageEffect.TintColorProperty, FindResource<Color>("Text-Dark"));
            stack.Children.Add(image);

            var label = new Label();
            label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Swipe_Delete" }.ProvideValue(null));
            label.LineBreakMode = LineBreakMode.NoWrap;
            label.Style = FindResource<Style>("PreTitle");
            label.TextColor = FindResource<Color>("Text-Dark");
            stack.Children.Add(label);

            border.Content = stack;
            return border;
        }

        /// <summary>
        /// Uses application resources only when this view has no dictionary or lacks the key; if
        /// the stored value is not of type T, the cast throws.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }
    }
}
