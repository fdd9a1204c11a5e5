/*
 * Builds a swipe-action template in which each created view is a rounded border holding a tinted
 * icon and a localized caption, and tapping the border calls TapCancel_OnTapped. Colors and styles
 * come from FindResource, which checks the page's own resources before the application's. These
 * lookups run inside the template factory, so they happen again each time the template creates a
 * view, not once when the template is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Syncfusion.XForms.Border;
using ReactiveUI;
using ReactiveUI.XamForms;
using SelroVik.Effects;
using SelroVik.ViewModels.Controls;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        private DataTemplate CreateCancelSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var border = new SfBorder
                {
                    BorderWidth = 0d,
                    CornerRadius = new Thickness(8d),
                    Margin = new Thickness(0d, 6d)
                };
                // The background follows the app theme, switching between the light and dark error
                // colors.
                border.SetAppThemeColor(SfBorder.BackgroundColorProperty,
                    (Color)FindResource("Error-Light"),
                    (Color)FindResource("Error-Dark"));

                var tapCancel = new TapGestureRecognizer();
                // Each view the template creates gets its own recognizer, but they all call the
                // same page handler.
                tapCancel.Tapped += TapCancel_OnTapped;
                border.GestureRecognizers.Add(tapCancel);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var icon = new Image
                {
                    HeightRequest = 22d,
                    WidthRequest = 22d,
                    Source = "error"
                };
                icon.SetValue(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Dark"));
                stack.Children.Add(icon);

                var caption = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = (Style)FindResource("PreTitle"),
                    TextColor = (Color)FindResource("Text-Dark")
                };
                var translate = new TranslateExtension { Text = "Swipe_Cancel" };
                // The markup extension is used from code by casting it and calling ProvideValue
                // without a service provider, which gives a binding for the caption text.
                caption.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)translate).ProvideValue(null));
                stack.Children.Add(caption);

                border.Content = stack;
                return border;
            });
        }

        private object FindResource(string key)
        {
            // A key in the page's dictionary hides the same key in the application's.
            if (Resources.TryGetValue(key, out var value))
                return value;
            // The dictionary indexer throws if the key is in neither dictionary.
            return Application.Current.Resources[key];
        }
    }
}
