/*
 * Builds in code the row layout for each locker item shown through this view's DataTemplate.
 * LockerTemplate wraps CreateLockerCell, so each row gets its own SfBorder holding a two-column
 * grid: an image on the left, and on the right a stack with the bank name, the locker name and a
 * floor and zone line. Every value comes from bindings resolved against the row's binding context.
 * Styles and colours are looked up by key, first in the view's own resources and then in the
 * application's, and themed colours follow the app's light or dark theme.
 */
using FFImageLoading.Forms;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking {

    public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage {
        public LockersBookingView() {
            InitializeComponent();
            // BindViewModel is registered with ReactiveUI's WhenActivated, so it runs when the
            // view is activated rather than once in the constructor.
            this.WhenActivated(BindViewModel);
        }

        /// <summary>
        /// Expression-bodied, so each read returns a new DataTemplate; the template calls
        /// CreateLockerCell once per row it materialises.
        /// </summary>
        private DataTemplate LockerTemplate => new DataTemplate(CreateLockerCell);

        /// <summary>
        /// Local resources win over application resources; a key missing locally falls through to
        /// the application dictionary's indexer.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Expects paired resources: the base name "Primary" resolves to "Primary-Light" and
        /// "Primary-Dark", and SetOnAppTheme swaps between them when the theme changes.
        /// </summary>
        private void SetThemeColor(BindableObject target, BindableProperty property, string resourceName) {
            target.SetOnAppTheme<object>(property, FindResource(resourceName + "-Light"), FindResource(resourceName + "-Dark"));
        }

        private object CreateLockerCell() {
            var border = new SfBorder {
                BorderWidth = 0d,
                CornerRadius = new Thickness(8d),
                HeightRequest = 110d,
                Margin = new Thickness(0d, 6d)
            };
            SetThemeColor(border, SfBorder.BackgroundColorProperty, "BackgroundAlternate");

            var grid = new Grid();
            // The fixed 70-unit column holds the space image, and the star column gives the text
            // block all remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var image = new CachedImage {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(image, 0);
            // Binding paths are relative to the row's item, so each item needs LockerBank and
            // LockerName for these paths to resolve.
            image.SetBinding(CachedImage.SourceProperty, "LockerBank.Space.Image");
            grid.Children.Add(image);

            var details = new StackLayout {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10d, 0d)
            };
            Grid.SetColumn(details, 1);

            var bankLabel = new Label {
                Style = (Style)FindResource("PreTitle")
            };
            bankLabel.SetBinding(Label.TextProperty, "LockerBank.LockerBankName");
            SetThemeColor(bankLabel, Label.TextColorProperty, "TextAlternate");
            details.Children.Add(bankLabel);

            var lockerLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("Heading3")
            };
            lockerLabel.SetBinding(Label.TextProperty, "LockerName");
            details.Children.Add(lockerLabel);

            // Columns alternate Auto and Star to pair each icon with the label beside it: floor
            // icon and label, then zone icon and label.
            var locationGrid = new Grid();
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The whole floor and zone line hides when LockerBank.IsSpaceSet is false, leaving
            // only the bank and locker names.
            locationGrid.SetBinding(IsVisibleProperty, "LockerBank.IsSpaceSet");

            var floorIcon = new Image {
                Source = "floor",
                Margin = new Thickness(0d)
            };
            Grid.SetColumn(floorIcon, 0);
            // The tint is applied through the TintImageEffect attached property, so the icon takes
            // the themed Primary colour.
            SetThemeColor(floorIcon, TintImageEffect.TintColorProperty, "Primary");
            locationGrid.Children.Add(floorIcon);

            var floorLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("ParagraphSmall"),
                Margin = new Thickness(0d, 4d)
            };
            Grid.SetColumn(floorLabel, 1);
            floorLabel.SetBinding(Label.TextProperty, "LockerBank.Space.Floor");
            SetThemeColor(floorLabel, Label.TextColorProperty, "TextAlternate");
            locationGrid.Children.Add(floorLabel);

            var zoneIcon = new Image {
                Source = "zone",
                Margin = new Thickness(6d, 0d)
            };
            Grid.SetColumn(zoneIcon, 2);
            // Icon and label share the IsZoneVisible binding so they hide together, leaving the
            // floor pair alone on the line.
            zoneIcon.SetBinding(IsVisibleProperty, "LockerBank.Space.IsZoneVisible");
            SetThemeColor(zoneIcon, TintImageEffect.TintColorProperty, "Primary");
            locationGrid.Children.Add(zoneIcon);

            var zoneLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 4d),
                Style = (Style)FindResource("ParagraphSmall")
            };
            Grid.SetColumn(zoneLabel, 3);
            zoneLabel.SetBinding(Label.TextProperty, "LockerBank.Space.Zone");
            zoneLabel.SetBinding(IsVisibleProperty, "LockerBank.Space.IsZoneVisible");
            SetThemeColor(zoneLabel, Label.TextColorProperty, "TextAlternate");
            locationGrid.Children.Add(zoneLabel);

            details.Children.Add(locationGrid);
            grid.Children.Add(details);

            border.Content = grid;
            // The bordered grid is wrapped in a ViewCell because a DataTemplate used for list rows
            // must produce a cell rather than a bare view.
            return new ViewCell { View = border };
        }
    }
}
