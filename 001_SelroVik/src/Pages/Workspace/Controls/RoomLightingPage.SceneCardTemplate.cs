/*
 * Builds in code a list cell that shows one scene as a card. The card holds a centred icon bound
 * to "Icon" and a wrapped caption bound to "Name", with a thin bottom strip below them. Its style
 * and theme-dependent colours come from the application's resource dictionary.
 */
using SelroVik.Effects;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls {
	public partial class RoomLightingPage : ContentPage {
		private sealed partial class SceneCardTemplate {
			internal object LoadDataTemplate() {
				var viewCell = new ViewCell ();

				var sfCardView = new SfCardView ();
				sfCardView.Style = (Style)FindResource ("SpaceTypeCard");
				sfCardView.HeightRequest = 100;

				var grid = new Grid { Padding = new Thickness (7.0) };
				// Rows: the icon fills the spare height, the caption takes its text height, and
				// the strip takes a fixed 7 units.
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (7.0) });

				var image = new Image {
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFit,
					HeightRequest = 34,
					WidthRequest = 34
				};
				image.SetBinding (Image.SourceProperty, "Icon");
				// The tint effect's colour follows the light or dark app theme.
				image.SetAppThemeColor (TintImageEffect.TintColorProperty,
					(Color)FindResource ("Primary-Light"),
					(Color)FindResource ("Primary-Dark"));
				Grid.SetRow (image, 0);
				grid.Children.Add (image);

				var label = new Label {
					HorizontalOptions = LayoutOptions.Fill,
					LineBreakMode = LineBreakMode.WordWrap,
					VerticalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				Grid.SetRow (label, 1);
				label.SetBinding (Label.TextProperty, "Name");
				label.Style = (Style)FindResource ("ParagraphSmallBold");
				label.SetAppThemeColor (Label.TextColorProperty,
					(Color)FindResource ("TextAlternate-Light"),
					(Color)FindResource ("TextAlternate-Dark"));
				grid.Children.Add (label);

				var boxView = new BoxView {
					HeightRequest = 7.0,
					HorizontalOptions = LayoutOptions.Fill,
					Margin = new Thickness (-7.0, 0.0, -7.0, -7.0),
					VerticalOptions = LayoutOptions.End,
					BackgroundColor = Color.Transparent
				};
				Grid.SetRow (boxView, 2);
				grid.Children.Add (boxView);

				sfCardView.SetValue (SfCardView.ContentProperty, grid);
				viewCell.View = sfCardView;
				return viewCell;
			}

			private static object FindResource (string key) {
				// If the key is absent, TryGetValue leaves value null, so null is returned.
				Application.Current.Resources.TryGetValue (key, out var value);
				return value;
			}
		}
	}
}
