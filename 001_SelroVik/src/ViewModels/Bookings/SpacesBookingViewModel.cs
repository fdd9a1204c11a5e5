/*
 * Shows the user's upcoming space bookings across all known buildings and lets them open or cancel
 * one. A refresh asks the API for the user's bookings, keeps those whose node belongs to a floor
 * of a known building, and stores them in a private list. BookingGroups is computed from that list
 * on every read, dropping ended bookings and labelling each with a day text, and it is
 * re-announced by hand at the end of each refresh. Cancelling a booking always ends with a fresh
 * refresh.
 */
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace SelroVik.ViewModels.Bookings
{
    public class SpacesBookingViewModel : ReactiveViewModel
    {
        private bool _isRefreshing;

        public SpacesBookingViewModel()
        {
            Refresh = ReactiveCommand.CreateFromTask(RefreshBookingsAsync);
            EditSpace = ReactiveCommand.CreateFromTask<SpaceAppointment>(async booking =>
            {
                // Does nothing for a null booking or when no Shell is current; otherwise opens the
                // detail page with its second argument set to true.
                if (booking != null && Xamarin.Forms.Shell.Current != null)
                    await Xamarin.Forms.Shell.Current.Navigation.PushAsync(new Pages.Booking.BookingDetailPage(booking, true));
            });
            // IsBusy mirrors IsRefreshing for each change, so views can bind to either.
            this.WhenAnyValue(x => x.IsRefreshing).Subscribe(refreshing => IsBusy = refreshing);
            CancelBooking = ReactiveCommand.CreateFromTask<BookingItemViewModel>(CancelBookingAsync);
        }

        public ReactiveCommand<BookingItemViewModel, Unit> CancelBooking { get; }

        /// <summary>
        /// Cancels the booking and shows the list again without it.
        /// </summary>
        private async Task CancelBookingAsync(BookingItemViewModel booking)
        {
            // Uses the booking's own building id when it has a building and falls back to
            // App.LastSelectedBuildingId otherwise.
            var response = await IBSSAPIService.CancelBookingSpaceAsync(booking.Building?.BuildingId ?? App.LastSelectedBuildingId, booking.BookingId);
            if (!response.IsSuccessful)
                await App.HandleError(response, PopupType.Warning);
            // Runs even after a failed cancel, so the list matches the server either way.
            await RefreshBookingsAsync();
        }

        [Reactive] public bool IsBusy { get; private set; }

        /// <summary>
        /// Opens a booking of the list for amending.
        /// </summary>
        public System.Windows.Input.ICommand EditSpace { get; }

        public async Task GoBack()
        {
            // Pops only when there is a page below the current one.
            if (Xamarin.Forms.Shell.Current?.Navigation.NavigationStack.Count > 1)
                await Xamarin.Forms.Shell.Current.Navigation.PopAsync();
        }

        public bool IsRefreshing { get => _isRefreshing; set => this.RaiseAndSetIfChanged(ref _isRefreshing, value); }
        public ReactiveCommand<Unit, Unit> Refresh { get; }

        /// <summary>
        /// Filled by RefreshBookingsAsync and read only through BookingGroups.
        /// </summary>
        private readonly List<BookingItemViewModel> _myBookings = new List<BookingItemViewModel>();
        public ObservableCollection<BookingItemViewModel> BookingGroups
        {
            // Builds a new collection on every read and writes Day onto the shared booking objects
            // as it goes.
            get
            {
                var filtered = new ObservableCollection<BookingItemViewModel>();

                foreach (var myBooking in _myBookings)
                {
                    // ignore past bookings
                    if (myBooking.EndTime < DateTime.UtcNow)
                        continue;

                    var tz = myBooking.Building.TimeZone;
                    var dst = myBooking.Building.TimeZoneDST;
                    // Today and the start are both taken in the booking's building zone, so the
                    // day label follows that building's calendar, not the device's.
                    var timeZoneToday = DateTime.UtcNow.ToTimeZone(tz, dst).Date;

                    var timeZoneStart = myBooking.StartTime.ToTimeZone(tz, dst);
                    // If today in the building zone is day D, a start on D reads "Today", on D+1
                    // "Tomorrow", and on D+3 the long date text.
                    if (timeZoneStart.Date == timeZoneToday)
                        myBooking.Day = AppResources.Booking_Today;
                    else if (timeZoneStart.Date == timeZoneToday.AddDays(1))
                        myBooking.Day = AppResources.Booking_Tomorrow;
                    else
                        myBooking.Day = timeZoneStart.ToLongDateString();

                    filtered.Add(myBooking);
                }

                return filtered;
            }
        }

        public async Task RefreshBookingsAsync()
        {
            // A refresh already running makes a second call return at once, including the one made
            // after a cancel.
            if (IsRefreshing)
                return;

            IsRefreshing = true;

            // Cleared first, so a failed request leaves an empty list.
            _myBookings.Clear();

            var response = await IBSSAPIService.GetMyBookingsAsync(1);
            if (response.IsSuccessful && response.Model != null)
            {
                foreach (var b in response.Model)
                {
                    // check building matches with building in build list
                    BuildingViewModel building = null;
                    // Scans every building without stopping, so if several contain the node, the
                    // last one wins; a booking on a node in no building's floors is skipped.
                    foreach (var bvm in BuildingService.Instance.Buildings)
                    {
                        if (bvm.Floors != null && bvm.Floors.Any(f => f.NodeId == b.Node_Id))
                            building = bvm;
                    }

                    if (building == null)
                        continue;

                    // attempt to pull the space from the floor map
                    await building.LoadSpacesAsync();
                    var space = building.Spaces.FirstOrDefault(s => s.SpaceId == b.Space_Id);
                    // Missing start and end fall back to DateTime.MinValue and DateTime.MaxValue.
                    var booking = new BookingItemViewModel(building.BuildingId)
                    {
                        BuildingName = building.Name,
                        BookingId = b.Booking_Id,
                        Title = b.Booking_Name,
                        StartTime = b.Booking_Start ?? DateTime.MinValue,
                        EndTime = b.Booking_End ?? DateTime.MaxValue,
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
                        SpaceViewModel = space
                    };
                    // Local-kind times are turned into UTC, matching the UtcNow comparisons in
                    // BookingGroups.
                    if (booking.StartTime.Kind == DateTimeKind.Local)
                        booking.StartTime = booking.StartTime.ToUniversalTime();
                    if (booking.EndTime.Kind == DateTimeKind.Local)
                        booking.EndTime = booking.EndTime.ToUniversalTime();
                    _myBookings.Add(booking);
                }
            }
            else
                await App.HandleError(response, PopupType.Warning);
            // BookingGroups has no setter, so the change is raised by name; this also runs after a
            // failed request, showing the now-empty list.
            this.RaisePropertyChanged("BookingGroups");

            IsRefreshing = false;
        }
    }
}
