/*
 * Lists the bookings of BuildingService's selected building for one time window on one day. The
 * constructor seeds the filters: status All, an "Any" floor ahead of the building's floors, today,
 * and 00:00–23:59:59. Refresh converts the window from building time, queries the API with the
 * filters and maps each result into a BookingItemViewModel. Both cancel commands go through
 * CancelAsync, which ends with the same refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// Every booking of the selected building in a time window on one day, filtered by floor and status,
    /// with cancelling of one booking or of the selected ones.
    /// </summary>
    public class AllBookingsViewModel : ReactiveViewModel
    {
        public AllBookingsViewModel()
        {
            // These localized names are sent to the API as the status filter, except All.
            Statuses = new ObservableCollection<string>
            {
                AppResources.All, AppResources.New, AppResources.Amended, AppResources.EarlyCheckin,
                AppResources.InProgress, AppResources.LateCheckin, AppResources.NoShow
            };
            Status = AppResources.All;
            // "Any" floor is matched by its name; the defaults cover the whole of today.
            Floors = new ObservableCollection<FloorViewModel>(BuildingService.Instance.SelectedBuilding?.Floors ?? Enumerable.Empty<FloorViewModel>());
            // The placeholder floor carries only a name and is inserted at index 0 to be the
            // default.
            Floors.Insert(0, new FloorViewModel(new FloorModel { Node_Name = AppResources.Any }));
            Floor = Floors[0];
            Date = DateTime.Today;
            StartTime = TimeSpan.Zero;
            // 23:59:59 keeps the window inside the chosen day.
            EndTime = new TimeSpan(23, 59, 59);

            Refresh = ReactiveCommand.CreateFromTask(RefreshBookingsAsync);
            // The list view's selection holds objects; OfType keeps only bookings.
            CancelBookings = ReactiveCommand.CreateFromTask(() => CancelAsync(SelectedBookings.OfType<BookingItemViewModel>().ToList()));
            // A single booking is wrapped so both commands share CancelAsync.
            CancelBooking = ReactiveCommand.CreateFromTask<BookingItemViewModel>(booking => CancelAsync(new[] { booking }));
        }

        [Reactive] public bool IsRefreshing { get; private set; }
        [Reactive] public string Status { get; set; }
        [Reactive] public FloorViewModel Floor { get; set; }
        [Reactive] public DateTime Date { get; set; }
        [Reactive] public TimeSpan StartTime { get; set; }
        [Reactive] public TimeSpan EndTime { get; set; }
        public ObservableCollection<string> Statuses { get; }
        public ObservableCollection<FloorViewModel> Floors { get; }
        public string DateText => Date.ToShortDateString();
        public ObservableCollection<BookingItemViewModel> AllBookings { get; } = new ObservableCollection<BookingItemViewModel>();
        [Reactive] public ObservableCollection<object> SelectedBookings { get; set; } = new ObservableCollection<object>();
        public ReactiveCommand<Unit, Unit> Refresh { get; }
        public ReactiveCommand<Unit, Unit> CancelBookings { get; }
        public ReactiveCommand<BookingItemViewModel, Unit> CancelBooking { get; }

        private async Task RefreshBookingsAsync()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            // A refresh that starts while one is running returns at once, and nothing happens
            // without a selected building.
            if (IsRefreshing || building == null)
                return;
            // DateText is derived from Date without its own notification, so it is raised here.
            this.RaisePropertyChanged(nameof(DateText));
            IsRefreshing = true;
            // The selection is cleared with the list so that no booking from the old list stays
            // selected.
            AllBookings.Clear();
            SelectedBookings.Clear();

            // The window is building wall-clock time; "Any" floor asks for the whole building.
            var start = DateTime.SpecifyKind(Date.Date.Add(StartTime), DateTimeKind.Unspecified).FromTimeZone(building.TimeZone, building.TimeZoneDST);
            var end = DateTime.SpecifyKind(Date.Date.Add(EndTime), DateTimeKind.Unspecified).FromTimeZone(building.TimeZone, building.TimeZoneDST);
            // The "Any" placeholder is recognised by its name and asks for the whole building by
            // its id.
            var nodeId = Floor == null || Floor.Name == AppResources.Any ? building.BuildingId : Floor.NodeId;
            // A null status asks for every status.
            var status = Status == null || Status == AppResources.All ? null : Status;

            // Spaces are loaded first so that each booking can be linked to its SpaceViewModel
            // below.
            await building.LoadSpacesAsync();
            var response = await IBSSAPIService.GetBookingsAsync(nodeId, start, end, status);
            if (response.IsSuccessful && response.Model != null)
            {
                foreach (var b in response.Model)
                    AllBookings.Add(new BookingItemViewModel(building.BuildingId)
                    {
                        BuildingName = building.Name,
                        BookingId = b.Booking_Id,
                        Title = b.Booking_Name,
                        StartTime = ToUtc(b.Booking_Start ?? DateTime.MinValue),
                        EndTime = ToUtc(b.Booking_End ?? DateTime.MaxValue),
                        CreatedBy = b.CreatedBy,
                        OwnerEmail = b.Booking_Owner_Email,
                        OwnerId = b.Booking_Owner_Id,
                        OwnerName = b.Booking_Owner_Name,
                        PartyCount = b.Booking_Party_Count,
                        Parties = b.Booking_Parties,
                        Visitors = b.Booking_Parties_Visitors,
                        IsAllDay = b.Booking_All_Day > 0,
                        IsPrivate = b.Booking_IsPrivate > 0,
                        IsCheckedIn = b.Booking_IsCheckedIn,
                        Status = b.Booking_Status,
                        SpaceId = b.Space_Id,
                        NodeId = b.Node_Id,
                        SpaceViewModel = building.Spaces.FirstOrDefault(s => s.SpaceId == b.Space_Id)
                    });
            }
            else
                await App.HandleError(response, PopupType.Warning);
            IsRefreshing = false;
        }

        /// <summary>
        /// Cancels one at a time, stopping at the first failure, then shows the list again.
        /// </summary>
        private async Task CancelAsync(System.Collections.Generic.IEnumerable<BookingItemViewModel> bookings)
        {
            // A null parameter from CancelBooking is skipped.
            foreach (var booking in bookings.Where(b => b != null))
            {
                // Falls back to App.LastSelectedBuildingId when the booking's building wasn't
                // found.
                var response = await IBSSAPIService.CancelBookingSpaceAsync(booking.Building?.BuildingId ?? App.LastSelectedBuildingId, booking.BookingId);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    // Bookings after the failed one are not attempted.
                    break;
                }
            }
            // The list refreshes even after a failure, so it shows what was cancelled.
            await RefreshBookingsAsync();
        }

        /// <summary>
        /// Utc and Unspecified values are returned unchanged.
        /// </summary>
        private static DateTime ToUtc(DateTime time) => time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
    }
}
