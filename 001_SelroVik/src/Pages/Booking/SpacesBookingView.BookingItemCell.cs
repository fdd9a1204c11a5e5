/*
 * Builds in code the list cell for one booking: a photo on the left, and on the right a stack with
 * the space name, the title and a two-row grid of icon-and-text details, all inside a rounded,
 * themed border. Every label and the image bind by property name to BookingItemViewModel, so the
 * values come from the cell's binding context. Colours come from paired "-Light" and "-Dark"
 * resources that follow the app theme. Styles and colours are looked up in the view's own
 * resources first and then in the application's.
 */
using Akavache;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ProgressBar;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZallaRa;
using ZallaRa.Models;

using SelroVik.Controls;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;

using ViewCell = Xamarin.Forms.ViewCell;

namespace SelroVik.Pages.Booking
{
    public partial class SpacesBookingView : ReactiveContentView<SpacesBookingViewModel>, IRefreshablePage
    {
        #region BookingItemTemplate

        /// <summary>
        /// Each call returns a new cell with its own views. The bindings hold only property names,
        /// so they resolve against whatever binding context the cell is given later.
        /// </summary>
        private ViewCell CreateBookingItemCell ()
        {
            var spaceImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // Column 0 of contentGrid is fixed at 70 units wide, and AspectFill crops the picture
            // so it covers that column at the cell's full height.
            spaceImage.SetBinding (CachedImage.SourceProperty, nameof (BookingItemViewModel.Image));
            Grid.SetColumn (spaceImage, 0);

            var spaceNameLabel = new Label
            {
                Style = FindResource<Style> ("PreTitle")
            };
            spaceNameLabel.SetBinding (Label.TextProperty, nameof (BookingItemViewModel.SpaceName));
            SetThemeColor (spaceNameLabel, Label.TextColorProperty, "TextAlternate");

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = FindResource<Style> ("Heading3")
            };
            titleLabel.SetBinding (Label.TextProperty, nameof (BookingItemViewModel.Title));

            // The Auto columns fit the icons and the two Star columns share the remaining width
            // equally. Time and building therefore sit in the left half, and date and time zone in
            // the right half.
            var detailsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var timeIcon = CreateDetailIcon ("queue", new Thickness (0));
            var timeLabel = CreateDetailLabel (nameof (BookingItemViewModel.Time));

            // Thickness(6, 0) adds 6 units on the left and right only, which separates the date
            // icon from the time text before it.
            var dateIcon = CreateDetailIcon ("calendar", new Thickness (6, 0));
            var dateLabel = CreateDetailLabel (nameof (BookingItemViewModel.Date));

            var buildingIcon = CreateDetailIcon ("building_small", new Thickness (0));
            var buildingLabel = CreateDetailLabel (nameof (BookingItemViewModel.BuildingName));
            // Tail truncation keeps a long building name on one line inside its Star column
            // instead of letting it wrap and grow the row.
            buildingLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var timeZoneIcon = CreateDetailIcon ("timezone", new Thickness (0, 2));
            var timeZoneLabel = CreateDetailLabel (nameof (BookingItemViewModel.TimeZoneText));
            timeZoneLabel.HorizontalOptions = LayoutOptions.Start;

            // The arguments are (view, column, row), so the first four children fill row 0 and the
            // last four fill row 1.
            detailsGrid.Children.Add (timeIcon, 0, 0);
            detailsGrid.Children.Add (timeLabel, 1, 0);
            detailsGrid.Children.Add (dateIcon, 2, 0);
            detailsGrid.Children.Add (dateLabel, 3, 0);
            detailsGrid.Children.Add (buildingIcon, 0, 1);
            detailsGrid.Children.Add (buildingLabel, 1, 1);
            detailsGrid.Children.Add (timeZoneIcon, 2, 1);
            detailsGrid.Children.Add (timeZoneLabel, 3, 1);

            var infoStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness (10, 0),
                Children = { spaceNameLabel, titleLabel, detailsGrid }
            };
            Grid.SetColumn (infoStack, 1);

            // The children need no Grid.SetColumn here, because spaceImage and infoStack already
            // had their columns (0 and 1) set above.
            var contentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (70) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { spaceImage, infoStack }
            };

            // A fixed height of 130 gives every cell the same size. The vertical margin of 6
            // leaves a 12-unit gap between adjacent cells.
            var border = new SfBorder
            {
                BorderWidth = 0,
                CornerRadius = new Thickness (8),
                HeightRequest = 130,
                Margin = new Thickness (0, 6),
                Content = contentGrid
            };
            SetThemeColor (border, SfBorder.BackgroundColorProperty, "BackgroundAlternate");

            return new ViewCell { View = border };
        }

        private Image CreateDetailIcon (string source, Thickness margin)
        {
            // The source string converts implicitly to an ImageSource. The tint colour is set
            // through the TintImageEffect attached property, using the Primary pair.
            var icon = new Image
            {
                Source = source,
                Aspect = Aspect.AspectFit,
                Margin = margin
            };
            SetThemeColor (icon, TintImageEffect.TintColorProperty, "Primary");
            return icon;
        }

        private Label CreateDetailLabel (string path)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = FindResource<Style> ("ParagraphSmall"),
                Margin = new Thickness (0, 4)
            };
            label.SetBinding (Label.TextProperty, path);
            SetThemeColor (label, Label.TextColorProperty, "TextAlternate");
            return label;
        }

        /// <summary>
        /// For example, "TextAlternate" reads "TextAlternate-Light" and "TextAlternate-Dark".
        /// SetAppThemeColor then applies whichever one matches the current app theme.
        /// </summary>
        private void SetThemeColor (BindableObject target, BindableProperty property, string resourceName)
        {
            target.SetAppThemeColor (property,
                FindResource<Color> (resourceName + "-Light"),
                FindResource<Color> (resourceName + "-Dark"));
        }

        private T FindResource<T> (string key)
        {
            // The view's own dictionary wins over the application's, so a key defined in both
            // resolves locally. The cast is unchecked, so a resource of a different type throws
            // InvalidCastException.
            if (Resources != null && Resources.TryGetValue (key, out var localValue))
                return (T)localValue;

            if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var appValue))
                return (T)appValue;

            // A missing key yields null for Style, which leaves the label unstyled, and
            // default(Color) for colours. No error is raised in either case.
            return default;
        }

        #endregion << BookingItemTemplate >>
    }
}
