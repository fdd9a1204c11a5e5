/*
 * Loads and cancels bookings that the signed-in user made for other people in the selected
 * building, filtered by one day, a time window, a floor and a status. The constructor fills the
 * filter defaults and pick lists, and the Refresh command turns those filters into one API query
 * and rebuilds AllBookings from the reply. CancelBookings sends one cancel request per selected
 * booking and then reruns the same refresh, so both commands share the IsRefreshing guard and the
 * two collections.
 */
using SelroVik.Pages.Popups;
using SelroVik.Services;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// The filter properties are read only when a refresh runs, so changing them has no effect
    /// until Refresh executes again.
    /// </summary>
    public class ForOthersBookingsViewModel : ReactiveViewModel
    {
        private bool _isRefreshing;
        private string _status;
        private FloorViewModel _floor;
        private DateTime _date;
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        /// <summary>
        /// Holds untyped items so a list view can bind its multi-selection straight to it; only
        /// BookingItemViewModel entries are acted on when cancelling.
        /// </summary>
        private ObservableCollection<object> selectedBookings;

        public ForOthersBookingsViewModel()
        {
            // Status and Floor start on the "All" and "Any" texts, which the refresh reads as "no
            // status filter" and "whole building".
            Status = AppResources.All;
            Floor = new FloorViewModel(new FloorModel() { Node_Name = AppResources.Any });
            Statuses = new ObservableCollection<string>
            {
                AppResources.All,
                AppResources.New,
                AppResources.Amended,
                AppResources.EarlyCheckin,
                AppResources.InProgress,
                AppResources.LateCheckin,
                AppResources.NoShow,
            };
            Date = DateTime.Today;
            StartTime = TimeSpan.Zero;
            // The default window covers the whole chosen day, from 00:00:00 to 23:59:59.
            EndTime = new TimeSpan(23, 59, 59);

            var selectedBuilding = BuildingService.Instance.SelectedBuilding;
            Floors = new ObservableCollection<FloorViewModel>(selectedBuilding.Floors);
            // The "Any" entry placed first in the picker is a separate instance from the one given
            // to Floor, so the refresh matches it by its name text rather than by reference.
            Floors.Insert(0, new FloorViewModel(new FloorModel() { Node_Name = AppResources.Any }));
            AllBookings = new ObservableCollection<BookingItemViewModel>();
            SelectedBookings = new ObservableCollection<object>();
            Refresh = ReactiveCommand.CreateFromTask(RefreshBookingsAsync);
            CancelBookings = ReactiveCommand.CreateFromTask(CancelBookingsAsync);
        }

        public bool IsRefreshing { get => _isRefreshing; private set => this.RaiseAndSetIfChanged(ref _isRefreshing, value); }
        public string Status { get => _status; set => this.RaiseAndSetIfChanged(ref _status, value); }
        public FloorViewModel Floor { get => _floor; set => this.RaiseAndSetIfChanged(ref _floor, value); }
        public DateTime Date { get => _date; set => this.RaiseAndSetIfChanged(ref _date, value); }
        public TimeSpan StartTime { get => _startTime; set => this.RaiseAndSetIfChanged(ref _startTime, value); }
        public TimeSpan EndTime { get => _endTime; set => this.RaiseAndSetIfChanged(ref _endTime, value); }
        public ObservableCollection<FloorViewModel> Floors { get; }
        /// <summary>
        /// Derived from Date with no change notice of its own; RefreshBookingsAsync raises it by
        /// hand.
        /// </summary>
        public string DateText => Date.ToShortDateString();
        public ObservableCollection<string> Statuses { get; }
        public ReactiveCommand<Unit, Unit> Refresh { get; }
        public ReactiveCommand<Unit, Unit> CancelBookings { get; }
        public ObservableCollection<BookingItemViewModel> AllBookings { get; }
        public ObservableCollection<object> SelectedBookings { get => selectedBookings; set => this.RaiseAndSetIfChanged(ref selectedBookings, value); }

        private async Task RefreshBookingsAsync()
        {
            // A refresh already running makes a second call return at once, including the one
            // CancelBookingsAsync makes at its end.
            if (IsRefreshing)
                return;

            this.RaisePropertyChanged("DateText");
            IsRefreshing = true;

            // Both lists are cleared before the building check, so a missing building leaves the
            // page empty rather than showing stale rows.
            AllBookings.Clear();
            SelectedBookings.Clear();

            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null)
            {
                IsRefreshing = false;
                return;
            }

            var tz = building.TimeZone;
            var dst = building.TimeZoneDST;
            // Date plus the time of day is marked Unspecified before FromTimeZone is given the
            // building's zone and DST values, e.g. today plus 23:59:59 for the end of the default
            // window.
            var startTime = DateTime.SpecifyKind(Date.Add(StartTime), DateTimeKind.Unspecified).FromTimeZone(tz, dst);
            var endTime = DateTime.SpecifyKind(Date.Add(EndTime), DateTimeKind.Unspecified).FromTimeZone(tz, dst);
            int? floorId = default;
            // When the "Any" floor is chosen, floorId stays null and the building id is sent in
            // its place as the node to query.
            if (Floor != null && !Floor.Name.Equals(AppResources.Any))
                floorId = Floor.NodeId;
            // The "All" text becomes null, which leaves status out of the query.
            var status = Status.Equals(AppResources.All) ?
                            null : Status;

            var response = await IBSSAPIService.GetBookingsMadeForOthersAsync(floorId ?? building.BuildingId, App.User.Username, startTime, endTime, status);
            if (response.IsSuccessful && response.Model != null)
            {
                // Spaces are loaded once before the loop so each booking can be paired with its
                // space; a booking whose space is not found gets a null SpaceViewModel.
                await building.LoadSpacesAsync();
                foreach (var booking in response.Model)
                {
                    var space = building.Spaces.FirstOrDefault(s => s.SpaceId == booking.Space_Id);
                    var bookingVm = new BookingItemViewModel(building.BuildingId)
                    {
                        BuildingName = building.Name,
                        BookingId = booking.Booking_Id,
                        Title = booking.Booking_Name,
                        StartTime = booking.Booking_Start ?? DateTime.MinValue,
                        EndTime = booking.Booking_End ?? DateTime.MaxValue,
                        CreatedBy = booking.CreatedBy,
                        OwnerEmail = booking.Booking_Owner_Email,
                        OwnerId = booking.Booking_Owner_Id,
                        OwnerName = booking.Booking_Owner_Name,
                        PartyCount = booking.Booking_Party_Count,
                        Parties = booking.Booking_Parties,
                        Visitors = booking.Booking_Parties_Visitors,
                        IsAllDay = booking.Booking_All_Day > 0,
                        IsPrivate = booking.Booking_IsPrivate > 0,
                        IsCheckedIn = booking.Booking_IsCheckedIn,
                        Status = booking.Booking_Status,
                        SpaceId = booking.Space_Id,
                        NodeId = booking.Node_Id,
                        SpaceViewModel = space
                    };
                    // Times that arrive with Local kind are turned into UTC so every row keeps its
                    // times in one form.
                    if (bookingVm.StartTime.Kind == DateTimeKind.Local)
                        bookingVm.StartTime = bookingVm.StartTime.ToUniversalTime();
                    if (bookingVm.EndTime.Kind == DateTimeKind.Local)
                        bookingVm.EndTime = bookingVm.EndTime.ToUniversalTime();
                    AllBookings.Add(bookingVm);
                }
            }
            else
                await App.HandleError(response, PopupType.Warning);
            IsRefreshing = false;
        }

        private async Task CancelBookingsAsync()
        {
            // Iterates a copy, because the selection can change while each cancel request is
            // awaited.
            foreach (var obj in SelectedBookings.ToList())
            {
                if (obj is not BookingItemViewModel booking)
                    continue;

                // Every cancel goes to App.LastSelectedBuildingId, not to a building id stored on
                // the booking.
                var response = await IBSSAPIService.CancelBookingSpaceAsync(App.LastSelectedBuildingId, booking.BookingId);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    // The first failed cancel shows one warning and stops the loop, so later
                    // selections are left uncancelled.
                    break;
                }
            }
            // Runs whether or not all cancels succeeded, so the list always shows what the server
            // holds afterwards.
            await RefreshBookingsAsync();
        }
    }
}
