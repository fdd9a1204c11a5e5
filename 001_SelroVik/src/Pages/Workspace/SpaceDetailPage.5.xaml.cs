/*
 * Sets up a page that takes three query parameters, gets a new view model and has the header cells
 * of its grouped list built in code. Each header is a bold label bound to the group's Key, set on
 * a grid whose background follows the light or dark app theme. Styles and colors come through
 * FindResource.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Tasks;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]

    public partial class SpaceDetailPage : ContentPage
    {
        public SpaceDetailPage()
        {
            InitializeComponent();

            this.BindingContext = new SpaceDetailViewModel();
            // The template is assigned after InitializeComponent, because listView exists only
            // once the markup has loaded.
            listView.GroupHeaderTemplate = CreateGroupHeaderTemplate();
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = (Style)FindResource("ParagraphBold"),
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10d)
                };
                // Binds to the group object's Key property, so each group must expose one.
                label.SetBinding(Label.TextProperty, "Key");

                var grid = new Grid();
                grid.SetAppThemeColor(
                    VisualElement.BackgroundColorProperty,
                    (Color)FindResource("Background-Light"),
                    (Color)FindResource("Background-Dark"));
                grid.Children.Add(label);

                return new ViewCell
                {
                    Height = 30d,
                    View = grid
                };
            });
        }

        /// <summary>
        /// Page resources take priority over application resources; a key found in neither makes
        /// the indexer throw.
        /// </summary>
        private object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
