/*
 * Builds in code the data template for one account row in the navigation menu: an icon spanning
 * two rows on the left, with the bound Name above the bound Username to its right. Colours are
 * looked up from resources for each created cell and switch with the app's light or dark theme.
 */
using SelroVik.Effects;
using SelroVik.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.Forms;


namespace SelroVik.Views
{
	
	public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
	{
		
		private DataTemplate CreateAccountItemTemplate()
		{
			// The factory runs once per cell created, so each row gets its own views rather than
			// sharing instances.
			return new DataTemplate(() =>
			{
				var textDark = (Color)FindResource("Text-Dark");
				var textLight = (Color)FindResource("Text-Light");

				var accountImage = new Image
				{
					Source = "accounts",
					HeightRequest = 26,
					WidthRequest = 26,
					Aspect = Aspect.AspectFit,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				// Spanning both rows centres the icon beside the two labels; it stays in column 0
				// by default.
				Grid.SetRowSpan(accountImage, 2);
				// Light theme gets the dark text colour and dark theme the light one; the same
				// pairing applies to both labels.
				accountImage.SetAppThemeColor(TintImageEffect.TintColorProperty, textDark, textLight);

				var nameLabel = new Label
				{
					Padding = new Thickness(0),
					Style = (Style)FindResource("Paragraph"),
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(nameLabel, 0);
				Grid.SetColumn(nameLabel, 1);
				// The binding path resolves against the row's BindingContext, the account item.
				nameLabel.SetBinding(Label.TextProperty, "Name");
				nameLabel.SetAppThemeColor(Label.TextColorProperty, textDark, textLight);

				var usernameLabel = new Label
				{
					Padding = new Thickness(0),
					Style = (Style)FindResource("PreTitle"),
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(usernameLabel, 1);
				Grid.SetColumn(usernameLabel, 1);
				usernameLabel.SetBinding(Label.TextProperty, "Username");
				usernameLabel.SetAppThemeColor(Label.TextColorProperty, textDark, textLight);

				var contentGrid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star }
					},
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					Margin = new Thickness(35, 5)
				};
				contentGrid.Children.Add(accountImage);
				contentGrid.Children.Add(nameLabel);
				contentGrid.Children.Add(usernameLabel);

				// The outer grid carries only the themed background, so the inner grid's margin
				// shows as coloured space around the content.
				var rowGrid = new Grid();
				rowGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
					(Color)FindResource("Primary-Light"),
					(Color)FindResource("Primary-Dark"));
				rowGrid.Children.Add(contentGrid);

				return new ViewCell { View = rowGrid };
			});
		}
	}
}
