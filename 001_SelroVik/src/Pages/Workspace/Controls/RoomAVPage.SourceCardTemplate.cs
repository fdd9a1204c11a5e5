/*
 * Builds a list cell for a room AV source: a fixed-height card whose grid stacks a themed icon, a
 * one-line name label and a thin bottom bar. The icon and name are bound to the item's Icon and
 * Name, and the styles and colours come from the application's resource dictionary through
 * FindResource.
 */
using SelroVik.Effects;
using ZallaRa.Models;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomAVPage : ContentPage
    {
        private sealed partial class SourceCardTemplate
        {
            /// <summary>
            /// Creates a new cell tree on each call; the bindings resolve against whatever
            /// BindingContext the list gives that cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var card = new SfCardView
                {
                    Style = FindResource("SpaceTypeCard") as Style,
                    HeightRequest = 100d
                };

                var grid = new Grid
                {
                    Padding = new Thickness(7d)
                };
                // The star row gives the icon whatever height is left: 100 card height minus 14
                // padding, minus the label's auto row and the 7-unit bar row.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7d) });

                var icon = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 34d,
                    WidthRequest = 34d
                };
                icon.SetBinding(Image.SourceProperty, new Binding(nameof(SpaceSceneModel.Icon)));
                // The light and dark values switch with the app theme; a missing key passes null.
                icon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
                Grid.SetRow(icon, 0);
                grid.Children.Add(icon);

                var name = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindResource("ParagraphSmallBold") as Style
                };
                Grid.SetRow(name, 1);
                name.SetBinding(Label.TextProperty, new Binding(nameof(SpaceSceneModel.Name)));
                name.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
                grid.Children.Add(name);

                var bottomBar = new BoxView
                {
                    HeightRequest = 7d,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(-7d, 0d, -7d, -7d),
                    VerticalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(bottomBar, 2);
                grid.Children.Add(bottomBar);

                card.Content = grid;
                cell.View = card;
                return cell;
            }

            /// <summary>
            /// Returns null instead of throwing when there is no current Application or the key is
            /// absent.
            /// </summary>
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
