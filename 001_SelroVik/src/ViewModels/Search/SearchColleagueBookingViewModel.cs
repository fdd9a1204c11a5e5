/*
 * Builds a workspace search request from a colleague's booking, using its date and its start and
 * end times. Each Refresh loads the booking building's spaces, ranks the bookable ones around the
 * booked space, and refills the results and the floor list. The constructor starts one Refresh,
 * and IsRefreshing mirrors the command's IsExecuting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// A colleague's booking and the spaces to book near it, for the booking's date and times: the bookable
    /// spaces of its building (of the type chosen in the filter), nearest first: on its floor, in its zone,
    /// then by distance on the plan.
    /// </summary>
    public class SearchColleagueBookingViewModel : ReactiveViewModel
    {
        public SearchColleagueBookingViewModel(BookingViewModel booking)
        {
            Booking = booking;
            // A null start or end leaves the matching date or time null instead of defaulting it.
            SearchRequest = new SearchRequest(null, true)
            {
                SearchCategory = SearchType.Workspace,
                AnyDate = false,
                Date = booking.Booking_Start?.Date,
                StartTime = booking.Booking_Start?.TimeOfDay,
                EndTime = booking.Booking_End?.TimeOfDay
            };
            ToggleViewCommand = new Command(() => IsMapView = !IsMapView);
            Refresh = ReactiveCommand.CreateFromTask(RefreshAsync);
            // Subscribed before the first Execute, so the busy state of the initial run is seen.
            this.WhenAnyObservable(x => x.Refresh.IsExecuting).Subscribe(x => IsRefreshing = x);
            Refresh.Execute().Subscribe();
        }

        public BookingViewModel Booking { get; }

        public SearchRequest SearchRequest { get; }

        public ObservableCollection<SpaceViewModel> ProximityResults { get; } = new ObservableCollection<SpaceViewModel>();

        public ObservableCollection<FloorViewModel> AvailableFloors { get; } = new ObservableCollection<FloorViewModel>();

        [Reactive] public int SelectedFloorIndex { get; set; }

        [Reactive] public bool IsMapView { get; set; }

        [Reactive] public bool IsRefreshing { get; private set; }

        public ICommand ToggleViewCommand { get; }

        public ReactiveCommand<Unit, Unit> Refresh { get; }

        private async Task RefreshAsync()
        {
            var building = Booking.BuildingModel;
            if (building == null)
                return;
            await building.LoadSpacesAsync();

            var booked = Booking.Space;
            var type = SearchRequest.SelectedSearchTypeItem?.NameRaw;
            // The booked space itself is excluded. With no type chosen, every bookable space
            // qualifies; otherwise the raw type must match case-insensitively. For example, when
            // the booking is on floor 3 in zone A, the sort keys are (0,0,d) for a floor-3 zone-A
            // space, (0,1,d) for floor 3 zone B, and (1,0,d) for floor 2 zone A.
            var spaces = building.Spaces
                .Where(s => s != booked && s.IsBookable && (type == null || string.Equals(s.SpaceTypeRaw, type, StringComparison.InvariantCultureIgnoreCase)))
                .OrderBy(s => s.Floor?.NodeId == booked?.Floor?.NodeId ? 0 : 1)
                .ThenBy(s => booked != null && string.Equals(s.ZoneName, booked.ZoneName, StringComparison.InvariantCultureIgnoreCase) ? 0 : 1)
                .ThenBy(s => Distance(s, booked))
                .ThenBy(s => s.Name)
                .ToList();

            ProximityResults.Clear();
            foreach (var space in spaces)
            {
                // Each result is given this request, carrying the booking's date and times, before
                // it is added.
                space.SearchRequest = SearchRequest;
                ProximityResults.Add(space);
            }

            // The booked floor is appended, so it is listed even when no other space on it
            // qualifies.
            var floorIds = spaces.Select(s => s.Floor?.NodeId).Append(booked?.Floor?.NodeId).ToList();
            AvailableFloors.Clear();
            foreach (var floor in building.AvailableFloors.Where(f => floorIds.Contains(f.NodeId)).OrderBy(f => f.SortName ?? f.Name))
                AvailableFloors.Add(floor);
            // Selects the booked floor. When it is not listed, or there is no booked space,
            // FirstOrDefault gives null, IndexOf gives -1, and Max falls back to index 0.
            SelectedFloorIndex = Math.Max(0, AvailableFloors.IndexOf(AvailableFloors.FirstOrDefault(f => f.NodeId == booked?.Floor?.NodeId)));
        }

        /// <summary>
        /// How far apart the two spaces are on the plan; spaces not yet placed on a map count as far.
        /// </summary>
        private static double Distance(SpaceViewModel space, SpaceViewModel other)
        {
            // Returning double.MaxValue sorts unplaced spaces after every measured one. When there
            // is no booked space, it does so for all spaces, leaving the name as the deciding key.
            if (other == null || space.MapSpaceCenter == Point.Zero || other.MapSpaceCenter == Point.Zero)
                return double.MaxValue;
            return space.MapSpaceCenter.Distance(other.MapSpaceCenter);
        }
    }
}
