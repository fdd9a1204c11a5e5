using System;
using System.Windows.Input;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// One of the user's coming bookings on the home tab: its name, space and times, with a badge for today
    /// and tomorrow. A tap opens the booking.
    /// </summary>
    public class WhatsNextItemViewModel : ReactiveViewModel
    {
        private readonly string _spaceName;

        /// <summary>
        /// spaceName is the booked space's name; without it the space's id is shown.
        /// </summary>
        public WhatsNextItemViewModel(BookingModel booking, string spaceName = null)
        {
            Booking = booking;
            _spaceName = spaceName;
            TapCommand = new Command(async () =>
                await App.Navigate($"booking?id={Uri.EscapeDataString(booking.Booking_Id ?? "")}&node={booking.Node_Id}&spaceid={Uri.EscapeDataString(booking.Space_Id ?? "")}", true));
        }

        public BookingModel Booking { get; }

        public string Name => Booking.Booking_Name;

        public string Location => _spaceName ?? Booking.Space_Id;

        private DateTime Start => Booking.Booking_Start?.ToLocalTime() ?? DateTime.MinValue;

        private DateTime End => Booking.Booking_End?.ToLocalTime() ?? DateTime.MinValue;

        public string Summary => Booking.Booking_All_Day == 1 ? Start.ToString("D") : $"{Start:t} - {End:t}";

        /// <summary>
        /// "Today" or "Tomorrow"; null (no badge) for later days.
        /// </summary>
        public string Time => Start.Date == DateTime.Today ? AppResources.Booking_Today : Start.Date == DateTime.Today.AddDays(1) ? AppResources.Booking_Tomorrow : null;

        public Color Color => App.GetThemeColor(Start.Date == DateTime.Today ? "ui-accent" : "ui-mid-tone");

        public Color TextColor => App.GetThemeColor(Start.Date == DateTime.Today ? "ui-light-text" : "ui-text");

        public ICommand TapCommand { get; }
    }
}
