/*
 * Builds the cell for a data template that shows a space type as a card, with an icon, a name
 * label and a coloured strip along the bottom. The icon and label bind to "Icon" and "Name" on the
 * cell's binding context. Styles and colours come from application resources, and the light or
 * dark value is chosen by the current app theme.
 */
using System.Reactive.Linq;

using SelroVik.Effects;
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using Splat;
using Syncfusion.XForms.Cards;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomLightingPage : ContentPage
    {
        private sealed partial class SpaceSceneTemplate
        {
            /// <summary>
            /// Each call creates a new, separate view tree, so every cell the template produces
            /// gets its own controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new SfCardView
                {
                    Style = (Style)FindResource("SpaceTypeCard"),
                    HeightRequest = 100
                };

                var grid = new Grid { Padding = new Thickness(7) };
                // Rows: the star row gives the icon whatever height is left, the auto row fits the
                // wrapped label, and the fixed 7-unit row holds the accent strip.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7) });

                var icon = new Image();
                icon.SetBinding(Image.SourceProperty, "Icon");
                icon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Accent-Light"), FindResource("Accent-Dark"));
                Grid.SetRow(icon, 0);
                icon.VerticalOptions = LayoutOptions.Center;
                icon.HorizontalOptions = LayoutOptions.Center;
                icon.Aspect = Aspect.AspectFit;
                icon.HeightRequest = 34;
                icon.WidthRequest = 34;
                grid.Children.Add(icon);

                var name = new Label();
                Grid.SetRow(name, 1);
                name.SetBinding(Label.TextProperty, "Name");
                name.HorizontalOptions = LayoutOptions.Fill;
                name.LineBreakMode = LineBreakMode.WordWrap;
                name.VerticalOptions = LayoutOptions.Center;
                name.HorizontalTextAlignment = TextAlignment.Center;
                name.Style = (Style)FindResource("ParagraphSmallBold");
                name.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
                grid.Children.Add(name);

                var accent = new BoxView
                {
                    HeightRequest = 7,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(-7, 0, -7, -7),
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(accent, 2);
                accent.SetOnAppTheme(VisualElement.BackgroundColorProperty, FindResource("Accent-Light"), FindResource("Accent-Dark"));
                grid.Children.Add(accent);

                card.Content = grid;

                return new ViewCell { View = card };
            }

            private static object FindResource(string key)
            {
                // A missing key returns null instead of throwing. The Style casts above then give
                // a null style.
                return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
            }
        }
    }
}
