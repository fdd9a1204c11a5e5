/*
 * Builds in code the view tree for a card that shows the user's current space. The tree holds a
 * heading label and a tappable card, and a shimmer placeholder inside the card wraps the space's
 * image, name, check-in text, duration badge, floor, and optional temperature, air quality and
 * noise readings. Every shown value and flag comes from bindings against the binding context the
 * template is used with, so the method takes no input. Styles, colors and the converter are read
 * by key from the application resources. The parts are created top-down but joined bottom-up at
 * the end, and the root layout is returned.
 */
#pragma warning disable CS0108
#pragma warning disable CS0649
#pragma warning disable CS1591
using SelroVik.Effects;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Cards;
using Syncfusion.XForms.Shimmer;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{
	public partial class MySpaceCardTemplate : DataTemplate
	{
		private sealed partial class TemplateContent
		{
			/// <summary>
			/// Each call creates a new set of controls, so every item that uses the template gets
			/// its own views and none are shared.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// Read once and reused for every lookup below. A missing key, or a value of
				// another type than the cast expects, makes that lookup or cast fail.
				var resources = Application.Current.Resources;

				var root = new StackLayout();
				// Hides the heading together with the card, because both are children of this
				// root.
				root.SetBinding(VisualElement.IsVisibleProperty, "IsCardVisible");

				var locationLabel = new Label
				{
					Style = (Style)resources["Heading3"],
					VerticalOptions = LayoutOptions.End,
					Margin = new Thickness(8, 10, 8, 0)
				};
				// The translate extension is asked directly for a binding, with a null service
				// provider, and that binding is applied to the label text for the key
				// MySpace_YourLocation.
				locationLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "MySpace_YourLocation" }).ProvideValue(null));
				root.Children.Add(locationLabel);

				var card = new SfCardView
				{
					Style = (Style)resources["HomePageCard"]
				};
				// Applied after Style is assigned. A local value takes precedence over a style
				// setter, so padding stays zero even if the style sets one.
				card.SetValue(Layout.PaddingProperty, new Thickness(0));
				var tapGesture = new TapGestureRecognizer();
				// A tap anywhere on the card runs ViewSpaceCommand. The recognizer inherits the
				// card's binding context, so the path resolves against the same object as the
				// other bindings.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ViewSpaceCommand");
				card.GestureRecognizers.Add(tapGesture);

				var shimmer = new SfShimmer
				{
					Type = ShimmerTypes.Feed
				};
				// IsRefreshing drives two controls in opposite ways. When it is true the shimmer
				// is active and the converted binding below hides the real content. When it is
				// false the content shows again.
				shimmer.SetBinding(SfShimmer.IsActiveProperty, "IsRefreshing");
				shimmer.SetAppThemeColor(SfShimmer.ColorProperty, (Color)resources["MidTone-Light"], (Color)resources["MidTone-Dark"]);

				var contentGrid = new Grid();
				// Without the converter, the content would only be visible while the data is still
				// refreshing.
				contentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRefreshing", converter: (IValueConverter)resources["InvertBoolConverter"]));

				// The image gets a fixed 80-unit column, and the details take all remaining width.
				var layoutGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 80 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var spaceImage = new Image
				{
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
					Aspect = Aspect.AspectFill
				};
				Grid.SetColumn(spaceImage, 0);
				spaceImage.SetBinding(Image.SourceProperty, "MySpace.Image");
				layoutGrid.Children.Add(spaceImage);

				var details = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(10)
				};
				Grid.SetColumn(details, 1);

				var nameLabel = new Label
				{
					Style = (Style)resources["Heading3"],
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, "MySpace.Name");
				details.Children.Add(nameLabel);

				var checkedUntilLabel = new Label
				{
					Style = (Style)resources["ParagraphSmall"],
					VerticalOptions = LayoutOptions.Center
				};
				checkedUntilLabel.SetBinding(Label.TextProperty, "CheckedUntilText");
				details.Children.Add(checkedUntilLabel);

				// Three equal star columns in two rows. In row 0 the duration badge spans columns
				// 0 and 1, and the floor sits in column 2. Row 1 holds temperature, air quality
				// and noise, one per column.
				var infoGrid = new Grid
				{
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var durationBorder = new SfBorder
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					HeightRequest = 24
				};
				Grid.SetRow(durationBorder, 0);
				Grid.SetColumn(durationBorder, 0);
				// Spanning two of the three columns leaves column 2 of the same row for the floor
				// block.
				Grid.SetColumnSpan(durationBorder, 2);
				durationBorder.SetAppThemeColor(SfBorder.BackgroundColorProperty, (Color)resources["SuccessTransparent-Light"], (Color)resources["SuccessTransparent-Dark"]);
				// Radius 40 on every corner against a height of 24 gives rounded ends. A zero
				// border width below leaves only the themed background visible.
				durationBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(40));
				durationBorder.SetValue(SfBorder.BorderWidthProperty, 0d);

				var durationLabel = new Label
				{
					FontSize = 12,
					Style = (Style)resources["ParagraphBold"],
					Margin = new Thickness(10, 5)
				};
				durationLabel.SetBinding(Label.TextProperty, "DurationText");
				durationLabel.SetAppThemeColor(Label.TextColorProperty, (Color)resources["Secondary-Light"], (Color)resources["Secondary-Dark"]);
				durationBorder.Content = durationLabel;
				infoGrid.Children.Add(durationBorder);

				var floorGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 30 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};
				Grid.SetRow(floorGrid, 0);
				Grid.SetColumn(floorGrid, 2);

				var floorIcon = new Image
				{
					Source = "floor",
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(floorIcon, 0);
				// The tint color is chosen by the current app theme, from the light or the dark
				// resource key.
				floorIcon.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)resources["Primary-Light"], (Color)resources["Primary-Dark"]);
				floorGrid.Children.Add(floorIcon);

				var floorLabel = new Label
				{
					Style = (Style)resources["ParagraphSmallBold"],
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(floorLabel, 1);
				floorLabel.SetBinding(Label.TextProperty, "MySpace.Floor");
				floorGrid.Children.Add(floorLabel);
				infoGrid.Children.Add(floorGrid);

				var temperatureGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 30 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};
				Grid.SetRow(temperatureGrid, 1);
				Grid.SetColumn(temperatureGrid, 0);
				// Each reading block has its own visibility flag, so the three readings can be
				// shown or hidden independently.
				temperatureGrid.SetBinding(VisualElement.IsVisibleProperty, "IsTemperatureVisible");

				var temperatureIcon = new Image
				{
					Source = "temperature",
					HeightRequest = 20,
					Aspect = Aspect.AspectFit
				};
				Grid.SetColumn(temperatureIcon, 0);
				temperatureIcon.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)resources["Primary-Light"], (Color)resources["Primary-Dark"]);
				temperatureGrid.Children.Add(temperatureIcon);

				var temperatureLabel = new Label
				{
					Style = (Style)resources["ParagraphSmall"],
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(temperatureLabel, 1);
				temperatureLabel.SetBinding(Label.TextProperty, "TemperatureText");
				temperatureGrid.Children.Add(temperatureLabel);
				infoGrid.Children.Add(temperatureGrid);

				var airQualityGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 30 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};
				Grid.SetRow(airQualityGrid, 1);
				Grid.SetColumn(airQualityGrid, 1);
				airQualityGrid.SetBinding(VisualElement.IsVisibleProperty, "IsAirQualityVisible");

				var airQualityIcon = new Image
				{
					Source = "environment",
					HeightRequest = 20,
					Aspect = Aspect.AspectFit
				};
				Grid.SetColumn(airQualityIcon, 0);
				airQualityIcon.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)resources["Primary-Light"], (Color)resources["Primary-Dark"]);
				airQualityGrid.Children.Add(airQualityIcon);

				var airQualityLabel = new Label
				{
					Style = (Style)resources["ParagraphSmall"],
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(airQualityLabel, 1);
				airQualityLabel.SetBinding(Label.TextProperty, "AirQualityText");
				airQualityGrid.Children.Add(airQualityLabel);
				infoGrid.Children.Add(airQualityGrid);

				var noiseGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 30 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};
				Grid.SetRow(noiseGrid, 1);
				Grid.SetColumn(noiseGrid, 2);
				noiseGrid.SetBinding(VisualElement.IsVisibleProperty, "IsNoiseVisible");

				var noiseIcon = new Image
				{
					Source = "noise",
					HeightRequest = 20,
					Aspect = Aspect.AspectFit
				};
				Grid.SetColumn(noiseIcon, 0);
				noiseIcon.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)resources["Primary-Light"], (Color)resources["Primary-Dark"]);
				noiseGrid.Children.Add(noiseIcon);

				var noiseLabel = new Label
				{
					Style = (Style)resources["ParagraphSmall"],
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(noiseLabel, 1);
				noiseLabel.SetBinding(Label.TextProperty, "NoiseText");
				noiseGrid.Children.Add(noiseLabel);
				infoGrid.Children.Add(noiseGrid);

				details.Children.Add(infoGrid);
				layoutGrid.Children.Add(details);
				contentGrid.Children.Add(layoutGrid);
				// The parts are joined from the inside out. The content grid goes into the
				// shimmer, the shimmer into the card, and the card into the root, below the
				// heading added earlier.
				shimmer.SetValue(SfShimmer.ContentProperty, contentGrid);
				card.SetValue(SfCardView.ContentProperty, shimmer);
				root.Children.Add(card);
				return root;
			}
		}
	}
}
#pragma warning restore CS0108
#pragma warning restore CS0649
#pragma warning restore CS1591
