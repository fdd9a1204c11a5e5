using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Booking;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using ZallaRa.Extensions;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// A row of the booking lists: one space booking with its times in its building's time zone. The times
    /// are kept in UTC.
    /// </summary>
    public class BookingItemViewModel : ReactiveViewModel
    {
        public BookingItemViewModel(int buildingId)
        {
            Building = BuildingService.Instance.Buildings.FirstOrDefault(b => b.BuildingId == buildingId);
            ShowDetail = ReactiveCommand.CreateFromTask(async () =>
            {
                if (Shell.Current != null)
                    await Shell.Current.Navigation.PushAsync(new BookingDetailPage(Model, true));
            });
        }

        public BuildingViewModel Building { get; }

        public string BuildingName { get; set; }
        public string BookingId { get; set; }
        public string Title { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string CreatedBy { get; set; }
        public string OwnerEmail { get; set; }
        public string OwnerId { get; set; }
        public string OwnerName { get; set; }
        public int PartyCount { get; set; }
        public bool IsAllDay { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsCheckedIn { get; set; }
        public string Status { get; set; }
        public string SpaceId { get; set; }
        public int NodeId { get; set; }
        public SpaceViewModel SpaceViewModel { get; set; }
        public List<PersonModel> Parties { get; set; }
        public List<PersonModel> Visitors { get; set; }

        /// <summary>
        /// The heading the booking is grouped under: today, tomorrow or its date.
        /// </summary>
        [Reactive] public string Day { get; set; }

        public string SpaceName => SpaceViewModel?.Name ?? SpaceId;

        public ImageSource Image => SpaceViewModel?.Image;

        private DateTime LocalStart => StartTime.ToTimeZone(Building?.TimeZone, Building?.TimeZoneDST ?? 0);

        private DateTime LocalEnd => EndTime.ToTimeZone(Building?.TimeZone, Building?.TimeZoneDST ?? 0);

        public string Date => LocalStart.ToLongDateString();

        /// <summary>
        /// The time zone the times are shown in: the building's.
        /// </summary>
        public string TimeZoneText => Building?.TimeZone;

        public string Time => IsAllDay ? ZallaRa.Resources.AppResources.Booking_IsAllDay : $"{LocalStart:HH:mm} - {LocalEnd:HH:mm}";

        public bool IsCancelled => string.Equals(Status, "Cancelled", StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// "Cancelled", "Past" or "Upcoming", which picks the row's look.
        /// </summary>
        public string Type => IsCancelled ? "Cancelled" : EndTime < DateTime.UtcNow ? "Past" : "Upcoming";

        /// <summary>
        /// The booking as the booking page edits it, with its times in the device's time.
        /// </summary>
        public SpaceAppointment Model => new SpaceAppointment(SpaceViewModel, BookingId, DateTime.SpecifyKind(StartTime, DateTimeKind.Utc).ToLocalTime(),
            DateTime.SpecifyKind(EndTime, DateTimeKind.Utc).ToLocalTime(), Title, null,
            string.Equals(OwnerEmail, App.User?.Username, StringComparison.InvariantCultureIgnoreCase), App.GetThemeColor("ui-primary"), JsonConvert.SerializeObject(Parties), JsonConvert.SerializeObject(Visitors), true)
        {
            IsAllDay = IsAllDay,
            IsPrivate = IsPrivate,
            NodeId = NodeId,
            OwnerEmail = OwnerEmail,
            OwnerName = OwnerName
        };

        public ReactiveCommand<Unit, Unit> ShowDetail { get; }
    }
}
