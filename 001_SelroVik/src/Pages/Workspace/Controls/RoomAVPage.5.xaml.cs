/*
 * Builds the visual tree for one source card: a tinted icon, a wrapped name label and an accent
 * bar, stacked in a three-row grid inside a fixed-height card and returned in a ViewCell. The icon
 * and the name are bound to the item's Icon and Name properties. Colors and styles are looked up
 * by key through FindResource, which checks the elements in parentValues before falling back to
 * the application resources. Light and dark values are registered separately, so the card follows
 * the app theme.
 */
using SelroVik.Effects;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomAVPage
    {
        private sealed partial class SourceCardTemplate
        {
            internal object LoadDataTemplate()
            {
                var icon = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 34,
                    WidthRequest = 34
                };
                icon.SetBinding(Image.SourceProperty, "Icon");
                // The tint goes through the effect's attached property, with separate light and
                // dark accent resources, and a key that is not found gives null for that theme.
                icon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Accent-Light"), FindResource("Accent-Dark"));
                Grid.SetRow(icon, 0);

                var name = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("ParagraphSmallBold")
                };
                name.SetBinding(Label.TextProperty, "Name");
                name.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
                Grid.SetRow(name, 1);

                // The margins of -7 on the left, right and bottom cancel the grid's padding of 7,
                // so the bar reaches the card's edges.
                var accentBar = new BoxView
                {
                    HeightRequest = 7,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(-7, 0, -7, -7),
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(accentBar, 2);
                accentBar.SetOnAppTheme(VisualElement.BackgroundColorProperty, FindResource("Accent-Light"), FindResource("Accent-Dark"));

                var grid = new Grid
                {
                    Padding = 7,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            // The star row takes what the 100-unit card leaves after the Auto name
                            // row and the 7-unit bar row.
                            Height = new GridLength(1, GridUnitType.Star)
                        },
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(7)
                        }
                    }
                };
                grid.Children.Add(icon);
                grid.Children.Add(name);
                grid.Children.Add(accentBar);

                return new ViewCell
                {
                    View = new SfCardView
                    {
                        Style = (Style)FindResource("SpaceTypeCard"),
                        HeightRequest = 100,
                        Content = grid
                    }
                };
            }

            object FindResource(string key)
            {
                // The first match wins, in the order parentValues enumerates; entries that are not
                // a VisualElement, or that have no resources, are skipped.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // A missing key ends here, and the template's casts then give a null Style.
                return null;
            }
        }
    }
}
