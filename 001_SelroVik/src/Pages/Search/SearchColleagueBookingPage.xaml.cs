/*
 * Code-behind for a page that lists the spaces found for a colleague's booking and can also show
 * them on a floor map. The constructor builds the view model from the booking and binds the
 * controls each time the page activates. Swipes and taps on the list are routed to commands on
 * each SpaceViewModel, and a tap passes the booking's date and times along as a search request.
 * The segment, map and update handlers pick a floor from the view model's AvailableFloors and
 * reload the map in spaces context.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.Xaml;

using ZallaRa;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using SelroVik.Views;
using SelroVik.Views.Map;

namespace SelroVik.Pages.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchColleagueBookingPage : ReactiveContentPage<SearchColleagueBookingViewModel>
    {
        /// <summary>
        /// Set to true when a list swipe starts and back to false when the swipe ends or is reset.
        /// </summary>
        private bool _isSwiping;

        public SearchColleagueBookingPage(BookingViewModel booking, string bookingOwnerName)
        {
            InitializeComponent();

            ViewModel = new SearchColleagueBookingViewModel(booking);
            TitleLabel.Text = $"{bookingOwnerName}'s booking";

            // The disposable scope d ends when the page deactivates, so bindings made in
            // BindControls are rebuilt on each activation.
            this.WhenActivated(d =>
            {
                BindControls(d);
            });
        }

        private void ProximityListView_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            _isSwiping = true;

            // Any item that is not a SpaceViewModel cancels the swipe. A space cancels only a left
            // swipe, and only when IsSearchSwipeLeftEnabled is false.
            if (!(e.ItemData is SpaceViewModel space))
                e.Cancel = true;
            else if (e.SwipeDirection == SwipeDirection.Left && !space.IsSearchSwipeLeftEnabled)
                e.Cancel = true;
        }

        private void ProximityListView_OnSwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            _isSwiping = false;
        }

        private void ProximityListView_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
            _isSwiping = false;
        }

        private void SearchResultItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            // Only the first newly added item is acted on, and the list's selection is cleared
            // afterwards in every case.
            if (e.AddedItems.FirstOrDefault() is SpaceViewModel item)
            {
                if (item.IsSearchSwipeLeftEnabled)
                {
                    // Date and times come from the booking's start and end, so each is null if the
                    // view model or that timestamp is null.
                    item.BookFromSearchCommand.Execute(new SearchRequest(null, true)
                    {
                        Date = ViewModel?.Booking.Booking_Start?.Date,
                        StartTime = ViewModel?.Booking.Booking_Start?.TimeOfDay,
                        EndTime = ViewModel?.Booking.Booking_End?.TimeOfDay
                    });
                }
                else
                {
                    item.SearchShowDetailCommand.Execute(null);
                }
            }

            (sender as SfListView)?.SelectedItems.Clear();
        }

        private async void FloorSegments_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index, or an empty floor list, returns before indexing into
            // AvailableFloors.
            if (e.Index < 0 || !ViewModel.AvailableFloors.Any())
                return;

            FullMap.Floor = ViewModel.AvailableFloors[e.Index];
            // The previous floor's selected space is cleared so it is not carried onto the newly
            // loaded floor.
            FullMap.SelectedSpace = null;
            await FullMap.LoadMap(MapContext.Spaces);
        }

        private async void MapButton_Clicked(object sender, EventArgs e)
        {
            // When IsMapView is false, the navigation bar is only made transparent and no map is
            // loaded.
            if (ViewModel.IsMapView == false)
            {
                NavigationBar.IsTransparent = true;
                return;
            }
            NavigationBar.IsTransparent = false;
            FloorSegments.SelectedIndex = 0;
            // An in-range index is used directly. For example, index 2 with three floors gives the
            // third floor, while -1 or 3 falls back to the first floor, or to null if the list is
            // empty.
            FullMap.Floor = ViewModel.SelectedFloorIndex >= 0 && ViewModel.SelectedFloorIndex < ViewModel.AvailableFloors.Count ?
                                ViewModel.AvailableFloors[ViewModel.SelectedFloorIndex] :
                                ViewModel.AvailableFloors.FirstOrDefault();

            await FullMap.LoadMap(MapContext.Spaces);
        }

        private void FilterButton_Clicked(object sender, EventArgs e)
        {
            FilterDrawer.ToggleDrawer();
        }

        private async void UpdateButton_Clicked(object sender, EventArgs e)
        {
            // Closes the drawer and resets the segment to the first floor, then reloads the map
            // with the same floor choice as the map button.
            FilterDrawer.IsOpen = false;
            FloorSegments.SelectedIndex = 0;
            FullMap.Floor = ViewModel.SelectedFloorIndex >= 0 && ViewModel.SelectedFloorIndex < ViewModel.AvailableFloors.Count ?
                                ViewModel.AvailableFloors[ViewModel.SelectedFloorIndex] :
                                ViewModel.AvailableFloors.FirstOrDefault();

            await FullMap.LoadMap(MapContext.Spaces);
        }
    }
}
