/*
 * Builds a selected-tab view: a 76-unit, two-row grid with a bound icon above a bound title,
 * colored from app resources that switch with the light or dark theme. Resource lookups go through
 * FindResource, which gives null when there is no current application or the key is absent. The
 * bindings expect a context with SelectedIcon and a Title exposing Localized.
 */
using SelroVik.Effects;
using SelroVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik
{
    public partial class AppContainer : ContentPage
    {
        private sealed partial class TabItemTemplate
        {
            /// <summary>
            /// Creates a new Grid on every call, so each item gets its own element tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // Two equal star rows split the 76-unit height into about 38 units each, so the
                // 32-unit icon fits at the bottom of the top row.
                grid.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                };
                grid.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("Background-Light"), FindResource("Background-Dark"));
                grid.VerticalOptions = LayoutOptions.Center;
                grid.HeightRequest = 76d;

                var icon = new Image();
                Grid.SetRow(icon, 0);
                icon.VerticalOptions = LayoutOptions.End;
                icon.HorizontalOptions = LayoutOptions.Center;
                icon.SetBinding(Image.SourceProperty, nameof(ChangableTabViewModel.SelectedIcon));
                icon.HeightRequest = 32d;
                icon.WidthRequest = 32d;
                icon.SetOnAppTheme<object>(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
                grid.Children.Add(icon);

                var title = new Label();
                Grid.SetRow(title, 1);
                title.HorizontalOptions = LayoutOptions.Center;
                title.VerticalOptions = LayoutOptions.Center;
                title.SetBinding(Label.TextProperty, "Title.Localized");
                // The as-cast leaves Style null if the resource is not a Style, and the explicit
                // 12-unit FontSize takes precedence over any size the style sets.
                title.Style = FindResource("Heading2") as Style;
                title.FontSize = 12d;
                title.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
                grid.Children.Add(title);

                return grid;
            }

            private static object FindResource(string key)
            {
                var resources = Application.Current?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                return null;
            }
        }
    }
}
