/*
 * Extends a Sharpnado text tab by moving its existing label into a vertical stack under a 24x24
 * icon bound to IconImageSource, and adds bindable Route and IsMore properties.
 */
using SelroVik.Interface;
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace SelroVik.Views.SharpnadoTabsExtension
{
    /// <summary>
    /// A tab of AppContainer's bottom bar: its label under an icon, found by its route (IRoutable). The More tab
    /// has IsMore set.
    /// </summary>
    public class TopLineTabItem : TabTextItem, IRoutable
    {
        /// <summary>
        /// Backs the Route that IRoutable requires; there is no default, so it stays null until
        /// set.
        /// </summary>
        public static readonly BindableProperty RouteProperty =
            BindableProperty.Create(nameof(Route), typeof(string), typeof(TopLineTabItem));

        public static readonly BindableProperty IsMoreProperty =
            BindableProperty.Create(nameof(IsMore), typeof(bool), typeof(TopLineTabItem), false);

        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(TopLineTabItem));

        public TopLineTabItem()
        {
            // Content is read before it is replaced, so whatever the base class put there is kept
            // and moved into the new stack along with its bindings.
            var label = Content;
            var icon = new Image { HeightRequest = 24, WidthRequest = 24, HorizontalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            // Icon first, then label, two units apart.
            Content = new StackLayout { Spacing = 2, Children = { icon, label } };
        }

        public string Route
        {
            get => (string)GetValue(RouteProperty);
            set => SetValue(RouteProperty, value);
        }

        public bool IsMore
        {
            get => (bool)GetValue(IsMoreProperty);
            set => SetValue(IsMoreProperty, value);
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }
    }
}
