/*
 * Builds in code the visual cell for one navigation menu item: a theme-coloured background grid
 * holding a two-column row with a tinted icon and a label bound to the item's Name. Each call to
 * LoadDataTemplate creates a new, independent cell tree, with colours and the label style looked
 * up by key from application resources.
 */
using SelroVik.Effects;
using SelroVik.ViewModels;
using Microsoft.Identity.Client;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Views
{
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        private sealed partial class MenuItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var background = new Grid();
                // The first colour applies in the light theme and the second in the dark theme;
                // SetAppThemeColor re-applies them when the theme changes.
                background.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    (Color)Resource("Primary-Light"),
                    (Color)Resource("Primary-Dark"));

                // The Auto column takes the icon's width and the Star column gives the label all
                // remaining width; the margin is 35 left and right, 5 top and bottom.
                var row = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Margin = new Thickness(35, 5)
                };

                var icon = new Image
                {
                    Source = "building",
                    HeightRequest = 26,
                    WidthRequest = 26,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // In the light theme the icon gets Text-Dark, so it contrasts with the light
                // background.
                icon.SetAppThemeColor(TintImageEffect.TintColorProperty,
                    (Color)Resource("Text-Dark"),
                    (Color)Resource("Text-Light"));
                row.Children.Add(icon);

                var label = new Label
                {
                    Style = (Style)Resource("Paragraph"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The icon stays in the default column 0.
                Grid.SetColumn(label, 1);
                // Resolves against the cell's BindingContext, which is the menu item the cell
                // shows.
                label.SetBinding(Label.TextProperty, "Name");
                label.SetAppThemeColor(Label.TextColorProperty,
                    (Color)Resource("Text-Dark"),
                    (Color)Resource("Text-Light"));
                row.Children.Add(label);

                background.Children.Add(row);

                return new ViewCell { View = background };
            }

            /// <summary>
            /// Assumes Application.Current is set and every key exists with the type the caller
            /// casts to; otherwise the lookup or cast throws.
            /// </summary>
            private static object Resource(string key) => Application.Current.Resources[key];
        }
    }
}
