/*
 * Builds the header template for the accounts section of the navigation menu: a horizontal row
 * holding one localized heading label.
 */
using SelroVik.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Buttons;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelroVik.Views
{
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        private DataTemplate CreateAccountsHeaderTemplate()
        {
            // The lambda runs each time the template is instantiated, so every header gets its own
            // layout and label.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var heading = new Label();
                heading.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Accounts" }.ProvideValue(null));
                heading.SetDynamicResource(VisualElement.StyleProperty, "Heading2");
                // Set after the dynamic style, this local value takes precedence over any font
                // size the style defines.
                heading.FontSize = 26;
                // This gives 24 units of left and right spacing and none above or below.
                heading.Margin = new Thickness(24, 0);

                layout.Children.Add(heading);
                return layout;
            });
        }
    }
}
