/*
 * Builds in code a ViewCell that shows one visit as a rounded card. The card holds the visit date,
 * a colored status pill, the visitor name, the start time beside an icon, and the booking name.
 * Colors and styles come from the application resource dictionary through two lookup helpers, and
 * light or dark values follow the current app theme. All text and the pill color are bindings, so
 * the data comes from whatever BindingContext the cell receives. The property names are taken from
 * VisitorViewModel.
 */
using SelroVik.Effects;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Visitors;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Visitors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyVisitorsView : ContentView
    {
        /// <summary>
        /// Looks the key up in Application.Current.Resources and returns null instead of throwing
        /// when the key is missing.
        /// </summary>
        private static object FindResource(string key)
        {
            return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// A missing key or a non-Color value both give default(Color), so a mistyped key shows up
        /// as a wrong color rather than an exception.
        /// </summary>
        private static Color FindColor(string key)
        {
            return FindResource(key) is Color color ? color : default(Color);
        }

        /// <summary>
        /// Every call returns a new cell with its own controls and bindings. A Style entry that is
        /// missing casts to null without error, but an entry of another type throws
        /// InvalidCastException at the Style casts below.
        /// </summary>
        private static ViewCell CreateVisitorCell()
        {
            var cell = new ViewCell();

            var card = new SfBorder
            {
                CornerRadius = new Thickness(8),
                BorderWidth = 0,
                Margin = new Thickness(0, 6)
            };
            // SetOnAppTheme takes the light value first and the dark value second, and reapplies
            // them when the system theme changes.
            card.SetOnAppTheme(SfBorder.BackgroundColorProperty,
                FindColor("BackgroundAlternate-Light"),
                FindColor("BackgroundAlternate-Dark"));

            // Row 0 holds the date and the status pill, row 1 the name across both columns, and
            // row 2 the time and the booking name. The star-height middle row takes whatever
            // height the two Auto rows leave over.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Padding = new Thickness(12)
            };

            var dateLabel = new Label
            {
                Style = (Style)FindResource("PreTitle"),
                VerticalOptions = LayoutOptions.Center
            };
            // nameof keeps the path in step if the property is renamed. The path is still resolved
            // at run time against the cell's BindingContext.
            dateLabel.SetBinding(Label.TextProperty, nameof(VisitorViewModel.VisitStartDate));
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 0);
            grid.Children.Add(dateLabel);

            // The wrapper grid sits in column 1 with End/Start options, so the pill keeps its
            // content size and stays in the top-right corner instead of stretching across the
            // cell.
            var statusGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(statusGrid, 0);
            Grid.SetColumn(statusGrid, 1);

            var statusBorder = new SfBorder
            {
                CornerRadius = new Thickness(40),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                BorderWidth = 0
            };
            // The pill background is bound to the view model, so each row can have its own status
            // color.
            statusBorder.SetBinding(SfBorder.BackgroundColorProperty, nameof(VisitorViewModel.StateColor));

            var statusLabel = new Label
            {
                Style = (Style)FindResource("PreTitle"),
                FontSize = 12,
                Margin = new Thickness(10, 5)
            };
            // This nested path is a plain string, so a rename of Visit_Status or Localized breaks
            // it silently at run time.
            statusLabel.SetBinding(Label.TextProperty, "Visit_Status.Localized");
            statusLabel.SetOnAppTheme(Label.TextColorProperty,
                FindColor("Secondary-Light"),
                FindColor("Secondary-Dark"));

            statusBorder.Content = statusLabel;
            statusGrid.Children.Add(statusBorder);
            grid.Children.Add(statusGrid);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("Heading3")
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(VisitorViewModel.Name));
            Grid.SetRow(nameLabel, 1);
            // With no column set, the name starts in column 0, and the span of 2 lets it use the
            // full card width.
            Grid.SetColumnSpan(nameLabel, 2);
            grid.Children.Add(nameLabel);

            var timeStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5)
            };
            Grid.SetRow(timeStack, 2);
            Grid.SetColumn(timeStack, 0);

            var stepsImage = new Image
            {
                Source = "steps",
                Margin = new Thickness(0, 0, 6, 0)
            };
            // Sets the tint value for the icon through TintImageEffect's attached property, with
            // light and dark values by theme.
            stepsImage.SetOnAppTheme(TintImageEffect.TintColorProperty,
                FindColor("Primary-Light"),
                FindColor("Primary-Dark"));
            timeStack.Children.Add(stepsImage);

            var timeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("ParagraphSmall"),
                Margin = new Thickness(6, 2)
            };
            timeLabel.SetBinding(Label.TextProperty, nameof(VisitorViewModel.VisitStartTime));
            timeStack.Children.Add(timeLabel);
            grid.Children.Add(timeStack);

            var bookingLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)FindResource("ParagraphSmall"),
                Margin = new Thickness(6, 5)
            };
            bookingLabel.SetBinding(Label.TextProperty, nameof(VisitorViewModel.Booking_Name));
            Grid.SetRow(bookingLabel, 2);
            Grid.SetColumn(bookingLabel, 1);
            grid.Children.Add(bookingLabel);

            card.Content = grid;
            // The card is the cell's root view, and the grid with every control sits inside it.
            cell.View = card;
            return cell;
        }
    }

}
