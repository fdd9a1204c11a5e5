using SelroVik.Effects;
using SelroVik.ViewModels;
using Xamarin.Forms;

namespace SelroVik
{
    /// <summary>
    /// The item templates of the More panel that the code-built InitializeComponent (AppContainer.2) loads: an
    /// icon over the tab's title, in the text colour, or in the primary colour for the chosen item.
    /// </summary>
    public partial class AppContainer
    {
        private abstract class MoreItemTemplateBase
        {
            internal object[] parentValues;
            internal AppContainer root;

            protected abstract string IconPath { get; }

            protected abstract string LightKey { get; }

            protected abstract string DarkKey { get; }

            internal object LoadDataTemplate()
            {
                var resources = Application.Current.Resources;

                var icon = new Image
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 32,
                    WidthRequest = 32
                };
                icon.SetBinding(Image.SourceProperty, IconPath);
                icon.SetOnAppTheme(TintImageEffect.TintColorProperty, resources[LightKey], resources[DarkKey]);

                var title = new Label
                {
                    Style = resources["Heading2"] as Style,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(title, 1);
                title.SetBinding(Label.TextProperty, $"{nameof(ChangableTabViewModel.Title)}.Localized");
                title.SetOnAppTheme(Label.TextColorProperty, resources[LightKey], resources[DarkKey]);

                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 76,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    Children = { icon, title }
                };
                grid.SetOnAppTheme(VisualElement.BackgroundColorProperty, resources["Background-Light"], resources["Background-Dark"]);
                return grid;
            }
        }

        private sealed class MoreItemTemplate : MoreItemTemplateBase
        {
            protected override string IconPath => nameof(ChangableTabViewModel.Icon);
            protected override string LightKey => "Text-Light";
            protected override string DarkKey => "Text-Dark";
        }

        private sealed class SelectedMoreItemTemplate : MoreItemTemplateBase
        {
            protected override string IconPath => nameof(ChangableTabViewModel.SelectedIcon);
            protected override string LightKey => "Primary-Light";
            protected override string DarkKey => "Primary-Dark";
        }
    }
}
