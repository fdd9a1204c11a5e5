/*
 * Builds the visual for one tab item: a two-row grid with an icon over a title, both bound by path
 * to a ChangableTabViewModel context and colored per light or dark app theme.
 */
using System.Reactive.Disposables;
using SelroVik.Effects;
using SelroVik.ViewModels;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik
{
	public partial class AppContainer : ContentPage
	{
		/// <summary>
		/// Each call creates new, unshared elements. Bindings use the element's inherited
		/// BindingContext, so one result shows whatever item it is given.
		/// </summary>
		private object LoadDataTemplate()
		{
            var resources = Application.Current.Resources;

            var icon = new Image()
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 32,
                WidthRequest = 32
            }.Row(0)
             .Bind(Image.SourceProperty, nameof(ChangableTabViewModel.Icon));
            // Resource keys are read with the indexer, which throws if a key is absent. The light
            // or dark value is chosen from the app's current theme.
            icon.SetOnAppTheme(TintImageEffect.TintColorProperty, resources["Text-Light"], resources["Text-Dark"]);

            var title = new Label()
            {
                Style = resources["Heading2"] as Style,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }.Row(1)
             .Bind(Label.TextProperty, $"{nameof(ChangableTabViewModel.Title)}.Localized");
            title.SetOnAppTheme(Label.TextColorProperty, resources["Text-Light"], resources["Text-Dark"]);

            // Two star rows split the 76 height evenly (38 each). The 32-high icon sits at the
            // bottom of row 0, near the title centered in row 1.
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 76,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children =
                {
                    icon,
                    title
                }
            };
            grid.SetOnAppTheme(VisualElement.BackgroundColorProperty, resources["Background-Light"], resources["Background-Dark"]);

            return grid;
		}
	}
}
