/*
 * Builds a search from navigation query values or from a passed space or equipment item, fetches
 * the results through the view model, and shows them either as a list or on a floor map. Shell
 * applies the query setters after construction, and they write into the shared `_searchRequest`;
 * OnAppearing then reads it, calls GetData, and picks the floor and map context. `_space` and
 * `_equipment` make OnAppearing force the map and focus on that item. The filter drawer's Update
 * button, the map toggle and the floor segments re-run GetData or LoadMap on the same request.
 * `_isSwiping` links the list's swipe events to pull-to-refresh.
 */
using System;
using System.Linq;
using System.Web;
using SelroVik.Helpers;
using SelroVik.Interface;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using SelroVik.Views.Map;
using Splat;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CancelEventArgs = Syncfusion.SfNavigationDrawer.XForms.CancelEventArgs;
using ZallaRa.Enum;
using ZallaRa.Models;

namespace SelroVik.Pages.Search
{
    [QueryProperty(nameof(SearchType), "searchtype")]
    [QueryProperty(nameof(SpaceType), "spacetype")]
    [QueryProperty(nameof(WorkType), "worktype")]
    [QueryProperty(nameof(Floor), "floor")]
    [QueryProperty(nameof(Zone), "zone")]
    [QueryProperty(nameof(MinCapacity), "mincapacity")]
    [QueryProperty(nameof(Temperature), "temperature")]
    [QueryProperty(nameof(Noise), "noise")]
    [QueryProperty(nameof(Date), "date")]
    [QueryProperty(nameof(StartTime), "starttime")]
    [QueryProperty(nameof(EndTime), "endtime")]
    [QueryProperty(nameof(AnyDate), "anydate")]
    [QueryProperty(nameof(OnlyAvailable), "available")]
    [QueryProperty(nameof(NeedCatering), "catering")]
    [QueryProperty(nameof(NeedAV), "av")]
    [QueryProperty(nameof(IsMapView), "map")]
    [QueryProperty(nameof(All), "all")]
    public partial class SearchResultsPage : ContentPage
    {
        /// <summary>
        /// Taken from whatever BindingContext holds after InitializeComponent; if that is not a
        /// SearchResultsViewModel this stays null and OnAppearing does nothing past the base call.
        /// </summary>
        readonly SearchResultsViewModel _viewModel;
        /// <summary>
        /// Starts as an empty request that the query setters fill in; the item and request
        /// constructors replace it after the parameterless constructor has run.
        /// </summary>
        readonly SearchRequest _searchRequest = new SearchRequest();
        /// <summary>
        /// When set, the map opens on this space's floor and centres on it.
        /// </summary>
        readonly SpaceViewModel _space;
        readonly EquipmentViewModel _equipment;
        /// <summary>
        /// True from the start of a row swipe until it ends or resets; pull-to-refresh is refused
        /// while it is set.
        /// </summary>
        private bool _isSwiping = false;

        public string SearchType
        {
            set
            {
                // A name that is not a SearchType member, such as a misspelling, leaves the
                // current category unchanged.
                if (!System.Enum.TryParse<SearchType>(value, out var checkSearchType))
                {
                    return;
                }
                _searchRequest.SearchCategory = checkSearchType;
            }
        }

        public string SpaceType
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                // Matches the building's workplace group by raw name, ignoring case; an unknown
                // name or a missing config sets the selection to null.
                _searchRequest.SelectedSearchTypeItem = BuildingService.Instance.SelectedBuilding.SearchConfig?.WorkplaceGroups?.FirstOrDefault(st =>
                    st.NameRaw.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public string WorkType
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                // WorkType writes the same field with the same lookup as SpaceType, so whichever
                // of the two is applied last decides the selection.
                _searchRequest.SelectedSearchTypeItem = BuildingService.Instance.SelectedBuilding.SearchConfig?.WorkplaceGroups?.FirstOrDefault(st =>
                    st.NameRaw.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public string Floor
        {
            set
            {
                var prefService = Locator.Current.GetService<IPreferenceService>();

                // "user" picks the preference's default floor when there is one; if no default is
                // set, "user" falls through to int.TryParse, fails, and the floor is left as it
                // was.
                if (!String.IsNullOrEmpty(value) && value.Equals("user", StringComparison.InvariantCultureIgnoreCase)
                    && prefService?.DefaultFloor != null)
                {
                    _searchRequest.SelectedFloor = BuildingService.Instance.SelectedBuilding.AvailableFloors.FirstOrDefault(f =>
                        f.NodeId == prefService.DefaultFloor);
                }
                else
                {
                    if (value == null || !int.TryParse(value, out var floorId))
                    {
                        return;
                    }

                    // For example "floor=12" selects the available floor whose NodeId is 12, or
                    // null if the building has none with that id.
                    _searchRequest.SelectedFloor = BuildingService.Instance.SelectedBuilding.AvailableFloors.FirstOrDefault(f =>
                        f.NodeId == floorId);
                }
            }
        }

        public string Zone
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                // Only resolves when SelectedFloor is already set, because zones are looked up on
                // that floor; otherwise the result is null.
                _searchRequest.SelectedZone = _searchRequest.SelectedFloor?.Zones.FirstOrDefault(st =>
                    st.Node_Name.Equals(value, StringComparison.InvariantCultureIgnoreCase))?.Node_Name;
            }
        }

        public string MinCapacity
        {
            set
            {
                if (value == null || !int.TryParse(value, out var minCap))
                {
                    return;
                }

                _searchRequest.SelectedMinCapacity = minCap;
            }
        }

        public string Temperature
        {
            set
            {
                var prefService = Locator.Current.GetService<IPreferenceService>();

                if (value == null) return;

                // A number picks the matching entry from the preference's temperature values, the
                // word "user" applies the user's default, and any other text is ignored.
                if (int.TryParse(value, out var temp))
                    _searchRequest.SelectedTemperature = prefService.AvailableTemperatureValues.FirstOrDefault(t =>
                    t.Value.Equals(temp));
                else if (value.Equals("user", StringComparison.InvariantCultureIgnoreCase))
                    _searchRequest.SetDefaultUserTemperature();
            }
        }

        public string Noise
        {
            set
            {
                var prefService = Locator.Current.GetService<IPreferenceService>();

                if (value == null) return;

                // Noise levels follow the same rules as Temperature, using the sound level list
                // and default.
                if (int.TryParse(value, out var noise))
                    _searchRequest.SelectedNoise = prefService.AvailableSoundLevelValues.FirstOrDefault(t =>
                    t.Value.Equals(noise));
                else if (value.Equals("user", StringComparison.InvariantCultureIgnoreCase))
                    _searchRequest.SetDefaultUserSoundLevel();
            }
        }

        public string Date
        {
            set
            {
                // The value is URL-decoded before parsing, so an encoded time such as "09%3A30" in
                // StartTime becomes "09:30", which is 9 h 30 min.
                if (value == null || !DateTime.TryParse(HttpUtility.UrlDecode(value), out var dateValue))
                {
                    return;
                }

                _searchRequest.Date = dateValue;
            }
        }

        public string StartTime
        {
            set
            {
                if (value == null || !TimeSpan.TryParse(HttpUtility.UrlDecode(value), out var timeValue))
                {
                    return;
                }

                _searchRequest.StartTime = timeValue;
            }
        }

        public string EndTime
        {
            set
            {
                if (value == null || !TimeSpan.TryParse(HttpUtility.UrlDecode(value), out var timeValue))
                {
                    return;
                }

                _searchRequest.EndTime = timeValue;
            }
        }

        public string AnyDate
        {
            set
            {
                // bool.TryParse accepts only "true" or "false" in any case; "1" or "yes" fails and
                // leaves the flag unchanged.
                if (value == null || !bool.TryParse(value, out var isTrue))
                {
                    return;
                }

                _searchRequest.AnyDate = isTrue;
            }
        }

        public string OnlyAvailable
        {
            set
            {
                if (value == null || !bool.TryParse(value, out var isTrue))
                {
                    return;
                }

                // The "available" query key drives AsSoonAsPossible.
                _searchRequest.AsSoonAsPossible = isTrue;
            }
        }

        public string NeedCatering
        {
            set
            {
                if (value == null || !bool.TryParse(value, out var isTrue))
                {
                    return;
                }

                _searchRequest.NeedCatering = isTrue;
            }
        }

        public string NeedAV
        {
            set
            {
                if (value == null || !bool.TryParse(value, out var isTrue))
                {
                    return;
                }

                _searchRequest.NeedAV = isTrue;
            }
        }

        public string IsMapView
        {
            set
            {
                // Any non-empty value, including "false", switches on the map view.
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }

                _viewModel.IsMapView = true;
            }
        }

        public string All
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }

                // Relabels the page as the building map, hides the list/map toggle and clears the
                // request's filters.
                TitleLabel.Text = ZallaRa.Resources.AppResources.Map_BuildingMap;
                _viewModel.IsViewToggleVisible = false;
                _searchRequest.ResetToAll();
            }
        }


        public SearchResultsPage()
        {
            InitializeComponent();
            // The drawer content is created in code before the view model is read from
            // BindingContext.
            filterView.Content = CreateFilterView();
            _viewModel = BindingContext as SearchResultsViewModel;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the page and view model exist before the
        /// caller's request replaces the default one.
        /// </summary>
        public SearchResultsPage(SearchRequest searchRequest) : this()
        {
            _searchRequest = searchRequest;
        }

        public SearchResultsPage(SpaceViewModel space) : this()
        {
            _space = space;

            // A page opened for one space always shows the map, and the user can't switch back to
            // the list.
            _viewModel.IsMapView = true;
            _viewModel.IsViewToggleVisible = false;

            if (space.SearchRequest != null)
                _searchRequest = space.SearchRequest;
            else
            {
                // Without a request attached to the space, searches workspaces on any date, with
                // the type item chosen by matching the space's raw type name case-insensitively.
                _searchRequest = new SearchRequest()
                {
                    SearchCategory = ViewModels.Search.SearchType.Workspace,
                    AnyDate = true
                };
                _searchRequest.SelectedSearchTypeItem = _searchRequest.SpaceTypes.FirstOrDefault(s => s.NameRaw.Equals(space.SpaceTypeRaw, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public SearchResultsPage(EquipmentViewModel equipment) : this()
        {
            _equipment = equipment;

            _viewModel.IsMapView = true;
            _viewModel.IsViewToggleVisible = false;

            if (equipment.SearchRequest != null)
                _searchRequest = equipment.SearchRequest;
            else
            {
                // Same fallback as for a space, but for equipment, matched on Equip_Type.
                _searchRequest = new SearchRequest()
                {
                    SearchCategory = ViewModels.Search.SearchType.Equipment,
                    AnyDate = true
                };
                _searchRequest.SelectedSearchTypeItem = _searchRequest.EquipmentTypes.FirstOrDefault(s => s.NameRaw.Equals(equipment.Equip_Type, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_viewModel == null) return;


            var prefService = Locator.Current.GetService<IPreferenceService>();

            // The saved preference for the map view applies only when the user holds the map-view
            // right; without that right the toggle is also hidden.
            if (prefService?.DefaultSearchResultMode == SearchResultMode.Map && AppRights.CheckRight(WidgetsRights.MapView))
            {
                _viewModel.IsMapView = true;
            }

            if (!AppRights.CheckRight(WidgetsRights.MapView))
            {
                _viewModel.IsViewToggleVisible = false;
            }

            // Data is fetched before any map setup, because the floor list and SelectedFloorIndex
            // used below come from this call.
            await _viewModel.GetData(_searchRequest, _space, _equipment);

            if (_space != null || _equipment != null)
            {
                _viewModel.IsMapView = true;

                MapView.Floor = _space?.Floor;

                MapView.SelectedSpace = _space;
                MapView.SelectedEquipment = _equipment;

                MapView.Space = _space;
                MapView.Equipment = _equipment;

                // Centres on the space if there is one; otherwise the equipment must be non-null
                // here, because the branch was entered.
                MapView.FocusPoint = _space?.MapSpaceCenter ?? _equipment.MapSpaceCenter;
            }

            // In list mode the navigation bar stays transparent and no map is loaded.
            if (!_viewModel.IsMapView)
            {
                navigationBar.IsTransparent = true;
                return;
            }

            navigationBar.IsTransparent = false;

            if (MapView.Floor != null && _viewModel.AvailableFloors.Any())
            {
                // Moves the floor segment to the map's current floor on the UI thread and
                // re-applies the selection and focus. IndexOf gives -1 if that floor object is not
                // in the list.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    var indexOfFloor = _viewModel.AvailableFloors.IndexOf(MapView.Floor);
                    FloorSegments.SelectedIndex = indexOfFloor;
                    FloorSegments.ScrollTo(indexOfFloor, Syncfusion.XForms.Buttons.ScrollToPosition.Center);

                    MapView.SelectedSpace = _space;
                    MapView.SelectedEquipment = _equipment;

                    if (_space != null || _equipment != null)
                        MapView.FocusPoint = _space?.MapSpaceCenter ?? _equipment.MapSpaceCenter;
                });
            }
            else
                FloorSegments.SelectedIndex = 0;

            // Except when showing a space, the floor comes from the view model's index. For
            // example an index of 2 with only 2 floors is out of range, so the first floor is
            // used. If the view model has no floors, the building's own floors are used.
            if (_space == null)
            {
                var floors = _viewModel.AvailableFloors.Any() ? _viewModel.AvailableFloors : BuildingService.Instance.SelectedBuilding.AvailableFloors;

                MapView.Floor = _viewModel.SelectedFloorIndex >= 0 &&
                                _viewModel.SelectedFloorIndex < floors.Count
                    ? floors[_viewModel.SelectedFloorIndex]
                    : floors.FirstOrDefault();
            }

            string spaceType = null;
            var context = MapContext.Spaces;

            // Equipment and capital plant searches load the equipment layer, filtered by the
            // item's type or else by the selected type name; other categories load spaces with no
            // type filter.
            if (_searchRequest.SearchCategory == ViewModels.Search.SearchType.Equipment || _searchRequest.SearchCategory == ViewModels.Search.SearchType.CapitalPlant)
            {
                context = MapContext.Equipment;
                spaceType = _equipment?.Equip_Type ?? _searchRequest.SelectedSearchTypeItem?.NameRaw;
            }

            await MapView.LoadMap(context, spaceType);
        }

        void SearchResultItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            ISearchItem selectedSearchItem = e.AddedItems.FirstOrDefault() as ISearchItem;

            if (selectedSearchItem != null)
            {
                // A row that allows left-swipe booking is booked with the current request when the
                // user may book spaces; otherwise its details open.
                if (selectedSearchItem.IsSearchSwipeLeftEnabled && AppRights.CheckRight(BookingRights.BookSpace))
                    selectedSearchItem.BookFromSearchCommand.Execute(_searchRequest);
                else
                    selectedSearchItem.SearchShowDetailCommand.Execute(null);
            }
            else
            {
                // Rows that are not search items are treated as bookings, and the booked space's
                // details open.
                BookingViewModel selectedBooking = e.AddedItems.FirstOrDefault() as BookingViewModel;
                selectedBooking?.Space?.SearchShowDetailCommand.Execute(null);
            }

            var listView = sender as Syncfusion.ListView.XForms.SfListView;
            // Clearing the selection lets the same row raise the selection event again the next
            // time it is tapped.
            listView?.SelectedItems.Clear();
        }

        private void listview_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Set before the cancellation checks, so a refused swipe also raises the flag until an
            // end or reset event clears it.
            _isSwiping = true;

            if (!(e.ItemData is ISearchItem viewModel))
            {
                e.Cancel = true;
                return;
            }

            // Right swipes are allowed on any search item; left swipes only where the item enables
            // them.
            if (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Left && !viewModel.IsSearchSwipeLeftEnabled)
                e.Cancel = true;
        }

        private void FilterButton_Clicked(object sender, EventArgs e)
        {
            filterDrawer.ToggleDrawer();
        }

        private async void UpdateButton_Clicked(object sender, EventArgs e)
        {
            // Closes the drawer before the fetch starts.
            filterDrawer.IsOpen = false;

            // Passes no space or equipment, so the refreshed results are no longer tied to the
            // item the page was opened for.
            await _viewModel.GetData(_searchRequest, null, null);

            if (!_viewModel.IsMapView)
            {
                navigationBar.IsTransparent = true;
                return;
            }

            navigationBar.IsTransparent = false;

            // A new filter keeps the floor segment on the view model's floor, and the map loads
            // without a type filter.
            MapView.Floor =
                _viewModel.SelectedFloorIndex >= 0 && _viewModel.SelectedFloorIndex < _viewModel.AvailableFloors.Count
                    ? _viewModel.AvailableFloors[_viewModel.SelectedFloorIndex]
                    : _viewModel.AvailableFloors.FirstOrDefault();
            // Keeps the segment in step with the chosen floor; with no floors, Floor is null and
            // the index becomes -1.
            FloorSegments.SelectedIndex = _viewModel.AvailableFloors.IndexOf(MapView.Floor);

            var context = MapContext.Spaces;
            if (_searchRequest.SearchCategory == ViewModels.Search.SearchType.Equipment || _searchRequest.SearchCategory == ViewModels.Search.SearchType.CapitalPlant)
                context = MapContext.Equipment;

            // Loads the map with no type filter, unlike a floor change, which passes the selected
            // type name.
            await MapView.LoadMap(context, null);
        }

        private void PullToRefresh_OnPulling(object sender, Syncfusion.SfPullToRefresh.XForms.PullingEventArgs e)
        {
            // Stops pull-to-refresh while a row is being swiped, so the two gestures do not both
            // act.
            if (_isSwiping)
                e.Cancel = true;
        }

        private void Listview_OnSwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            _isSwiping = false;
        }

        private void Listview_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
            _isSwiping = false;
        }

        private async void MapButton_Clicked(object sender, EventArgs e)
        {
            // Reads IsMapView as it stands when this handler runs, so list mode only resets the
            // bar.
            if (!_viewModel.IsMapView)
            {
                navigationBar.IsTransparent = true; 
                return;
            }

            navigationBar.IsTransparent = false;

            // Same floor choice as after Update: the view model's index if it is in range,
            // otherwise the first floor.
            MapView.Floor =
                _viewModel.SelectedFloorIndex >= 0 && _viewModel.SelectedFloorIndex < _viewModel.AvailableFloors.Count
                    ? _viewModel.AvailableFloors[_viewModel.SelectedFloorIndex]
                    : _viewModel.AvailableFloors.FirstOrDefault();
            FloorSegments.SelectedIndex = _viewModel.AvailableFloors.IndexOf(MapView.Floor);

            var context = MapContext.Spaces;
            if (_searchRequest.SearchCategory == ViewModels.Search.SearchType.Equipment || _searchRequest.SearchCategory == ViewModels.Search.SearchType.CapitalPlant)
                context = MapContext.Equipment;

            await MapView.LoadMap(context, null);
        }

        private async void SfSegmentedControl_OnSelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            // Ignores a cleared selection (index -1) and an empty floor list, either of which
            // would make the indexer below throw.
            if (e.Index < 0 || !_viewModel.AvailableFloors.Any()) return;

            MapView.Floor = _viewModel.AvailableFloors[e.Index];

            // Clears the highlighted space, since it belonged to the floor shown before.
            MapView.SelectedSpace = null;

            var context = MapContext.Spaces;
            if (_searchRequest.SearchCategory == ViewModels.Search.SearchType.Equipment || _searchRequest.SearchCategory == ViewModels.Search.SearchType.CapitalPlant)
                context = MapContext.Equipment;

            // The floor change reloads with the selected type name as the filter, so the new floor
            // shows only that type.
            await MapView.LoadMap(context, _searchRequest.SelectedSearchTypeItem?.NameRaw);
        }

        private void FilterDrawer_OnOpening(object sender, CancelEventArgs e)
        {
            // Clears any touch state the map holds as the filter drawer starts to open.
            MapView.ClearTouches();
        }
    }
}
