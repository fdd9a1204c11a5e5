/*
 * Builds in code the row views that the booking lists show. Each text is a Label bound by property
 * name to the row's BindingContext, and colours and styles are looked up by key in the
 * application's resources. Card draws the booking card, with a 2-wide primary border when it is
 * selected. Swipe makes the tappable action shown behind a swiped row.
 */
using System;
using SelroVik.ViewModels.Bookings;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelroVik.Pages.Booking
{
    /// <summary>
    /// The views the booking lists build their rows from: a booking card (bound to BookingItemViewModel), a
    /// swipe view, a day heading and the pull-to-refresh view.
    /// </summary>
    internal static class BookingCards
    {
        public static View Card(bool isSelected)
        {
            // There are six lines, top to bottom: space, title, owner, time beside date, building
            // and status. The paths assume the row's BindingContext is a BookingItemViewModel.
            var details = new StackLayout { Spacing = 2 };
            details.Children.Add(Text(nameof(BookingItemViewModel.SpaceName), "PreTitle"));
            details.Children.Add(Text(nameof(BookingItemViewModel.Title), "Heading3"));
            details.Children.Add(Text(nameof(BookingItemViewModel.OwnerName), "ParagraphSmall"));
            details.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children = { Text(nameof(BookingItemViewModel.Time), "ParagraphSmall"), Text(nameof(BookingItemViewModel.Date), "ParagraphSmall") }
            });
            details.Children.Add(Text(nameof(BookingItemViewModel.BuildingName), "ParagraphSmall"));
            details.Children.Add(Text(nameof(BookingItemViewModel.Status), "ParagraphSmall"));

            var border = new SfBorder { BorderWidth = isSelected ? 2 : 0, CornerRadius = 8, Margin = new Thickness(0, 6), Padding = 12, Content = details };
            // The background follows the light or dark theme. A selected card also gets a themed
            // primary border, while an unselected one has width 0 and no border colour set.
            border.SetAppThemeColor(SfBorder.BackgroundColorProperty, Color("BackgroundAlternate-Light"), Color("BackgroundAlternate-Dark"));
            if (isSelected)
                border.SetAppThemeColor(SfBorder.BorderColorProperty, Color("Primary-Light"), Color("Primary-Dark"));
            return border;
        }

        /// <summary>
        /// A swipe view with a caption: tapped runs the handler with the view as sender, else the item's
        /// command named by commandPath.
        /// </summary>
        public static View Swipe(string captionKey, EventHandler tapped, string commandPath, bool isWarning)
        {
            var caption = new Label { TextColor = Xamarin.Forms.Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            caption.SetBinding(Label.TextProperty, new TranslateExtension { Text = captionKey }.ProvideValue(null));
            var view = new ContentView { Content = caption, Padding = 0 };
            // Warning actions use the error colour and other actions the primary colour.
            view.BackgroundColor = isWarning ? Color("Error-Light") : Color("Primary-Light");
            var tap = new TapGestureRecognizer();
            // Passing the view rather than the gesture recognizer lets handlers such as
            // TapCancel_OnTapped cast sender to Element and read the row's item from its
            // BindingContext.
            if (tapped != null)
                tap.Tapped += (sender, e) => tapped(view, e);
            else
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
            return view;
        }

        /// <summary>
        /// The heading of a group of the list: its key (e.g. the day).
        /// </summary>
        public static View GroupHeader()
        {
            var label = new Label { Margin = new Thickness(0, 10, 0, 0), Style = Style("Heading3") };
            label.SetBinding(Label.TextProperty, "Key");
            return label;
        }

        public static View Refreshing() => new ActivityIndicator { IsRunning = true, HeightRequest = 40 };

        private static Label Text(string path, string style)
        {
            var label = new Label { Style = Style(style) };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Yields null when the key is missing or does not hold a Style, which leaves the label
        /// with its default style.
        /// </summary>
        private static Style Style(string key) => Application.Current.Resources.TryGetValue(key, out var value) ? value as Style : null;

        /// <summary>
        /// Falls back to Color.Default when the key is missing or holds something other than a
        /// Color.
        /// </summary>
        private static Color Color(string key) => Application.Current.Resources.TryGetValue(key, out var value) && value is Color color ? color : Xamarin.Forms.Color.Default;
    }
}
