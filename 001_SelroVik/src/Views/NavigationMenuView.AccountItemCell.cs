/*
 * Builds the cell for one account entry in the navigation menu. A theme-tinted icon spans two rows
 * beside a name label stacked above a username label. Both labels bind to whatever object becomes
 * the cell's binding context. Each style and colour is looked up first in this view's own
 * resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using SelroVik.Effects;
using SelroVik.ViewModels;
using ReactiveUI.XamForms;
using Splat;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SelroVik.Views
{
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        /// <summary>
        /// Each call returns a new cell with its own controls, so no cell shares controls with
        /// another.
        /// </summary>
        private ViewCell CreateAccountItemCell()
        {
            // The Auto column sizes to the 26-unit icon, and the Star column gives the remaining
            // width to the labels.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(35, 5)
            };

            var icon = new Image
            {
                Source = "accounts",
                HeightRequest = 26,
                WidthRequest = 26,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The icon keeps the default row 0 and column 0, and spanning both rows centres it
            // beside the two stacked labels.
            Grid.SetRowSpan(icon, 2);
            // The tint switches between the two resources when the app theme changes between light
            // and dark.
            icon.SetOnAppTheme<object>(
                TintImageEffect.TintColorProperty,
                FindStaticResource("Text-Light"),
                FindStaticResource("Text-Dark"));
            grid.Children.Add(icon);

            var nameLabel = new Label
            {
                Padding = new Thickness(0),
                Style = (Style)FindStaticResource("Paragraph"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            var usernameLabel = new Label
            {
                Padding = new Thickness(0),
                Style = (Style)FindStaticResource("PreTitle"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(usernameLabel, 1);
            Grid.SetColumn(usernameLabel, 1);
            usernameLabel.SetBinding(Label.TextProperty, "Username");
            grid.Children.Add(usernameLabel);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Local resources win over application resources with the same key. When neither
        /// dictionary has the key, the application indexer throws instead of returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
