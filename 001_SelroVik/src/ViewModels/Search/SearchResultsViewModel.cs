using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Services;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// The results of a search, as a list or on the floor maps: the spaces (or for an equipment or plant search
    /// the equipment) of the selected building that answer the request, and the floors they are on.
    /// </summary>
    public class SearchResultsViewModel : ReactiveViewModel
    {
        public SearchResultsViewModel()
        {
            ToggleViewCommand = new Command(() => IsMapView = !IsMapView);
            this.WhenAnyValue(x => x.IsMapView).Subscribe(_ => RaisePropertyChanged(nameof(IsListView)));
        }

        [Reactive] public SearchRequest SearchRequest { get; private set; }

        public ObservableCollection<object> SearchResults { get; } = new ObservableCollection<object>();

        /// <summary>
        /// The floors with results (the building's floors when none has), in the building's floor order.
        /// </summary>
        public ObservableCollection<FloorViewModel> AvailableFloors { get; } = new ObservableCollection<FloorViewModel>();

        [Reactive] public int SelectedFloorIndex { get; set; }

        [Reactive] public bool IsMapView { get; set; }

        public bool IsListView => !IsMapView;

        [Reactive] public bool IsViewToggleVisible { get; set; } = true;

        [Reactive] public bool IsBusy { get; private set; }

        [Reactive] public bool HasNoResults { get; private set; }

        /// <summary>
        /// Whether the rows show the space's state; the results carry none of their own.
        /// </summary>
        public bool ShowStatus => false;

        public ICommand ToggleViewCommand { get; }

        /// <summary>
        /// Searches the selected building for the request. A space or equipment the page was opened for is
        /// always among the results, and its floor is the one selected.
        /// </summary>
        public async Task GetData(SearchRequest request, SpaceViewModel space, EquipmentViewModel equipment)
        {
            SearchRequest = request;
            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null || request == null)
                return;

            IsBusy = true;
            try
            {
                await building.LoadSpacesAsync();
                var results = new List<SpaceViewModel>();
                if (!request.IsEquipmentSearch && !request.IsCapitalPlantSearch)
                    results.AddRange(building.Spaces.Where(s => Matches(s, request)));
                if (space != null && !results.Contains(space))
                    results.Insert(0, space);
                var equipmentResults = new List<EquipmentViewModel>();
                if (request.IsEquipmentSearch || request.IsCapitalPlantSearch)
                {
                    if (building.Equipment.Count == 0)
                        await building.LoadEquipmentAsync();
                    equipmentResults.AddRange(building.Equipment.Where(e => Matches(e, request)));
                }
                if (equipment != null && !equipmentResults.Contains(equipment))
                    equipmentResults.Insert(0, equipment);

                SearchResults.Clear();
                foreach (var result in results)
                {
                    result.SearchRequest = request;
                    SearchResults.Add(result);
                }
                foreach (var result in equipmentResults)
                {
                    result.SearchRequest = request;
                    SearchResults.Add(result);
                }
                HasNoResults = SearchResults.Count == 0;

                var floorIds = results.Select(s => s.Floor?.NodeId).Concat(equipmentResults.Select(e => e.Floor?.NodeId)).ToList();
                var floors = building.AvailableFloors.Where(f => floorIds.Contains(f.NodeId)).ToList();
                if (floors.Count == 0)
                    floors = building.AvailableFloors.ToList();
                floors.Sort((x, y) => string.Compare(x.SortName ?? x.Name, y.SortName ?? y.Name, StringComparison.InvariantCultureIgnoreCase));

                AvailableFloors.Clear();
                foreach (var floor in floors)
                    AvailableFloors.Add(floor);

                var selectedFloorId = space?.Floor?.NodeId ?? equipment?.Floor?.NodeId ?? request.SelectedFloor?.NodeId;
                SelectedFloorIndex = Math.Max(0, floors.FindIndex(f => f.NodeId == selectedFloorId));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Whether the equipment answers the request: of the chosen type (without one, any bookable equipment
        /// for an equipment search and any other for a plant search), on the chosen floor and zone.
        /// </summary>
        public static bool Matches(EquipmentViewModel equipment, SearchRequest request)
        {
            var type = request.SelectedSearchTypeItem?.NameRaw;
            if (type != null)
            {
                if (!string.Equals(equipment.Equip_Type, type, StringComparison.InvariantCultureIgnoreCase))
                    return false;
            }
            else if (request.IsCapitalPlantSearch ? equipment.Meta_Bookable > 0 : equipment.Meta_Bookable <= 0)
                return false;

            return MatchesPlace(equipment.Floor, equipment.ZoneName, request);
        }

        /// <summary>
        /// Whether the space answers the request: of the chosen type (without one, any bookable space for a
        /// workspace search and any other for an amenity search), on the chosen floor and zone ("Any" for all),
        /// holding at least the capacity asked for and offering each service asked for.
        /// </summary>
        public static bool Matches(SpaceViewModel space, SearchRequest request)
        {
            var type = request.SelectedSearchTypeItem?.NameRaw;
            if (type != null)
            {
                if (!string.Equals(space.SpaceTypeRaw, type, StringComparison.InvariantCultureIgnoreCase))
                    return false;
            }
            else if (request.IsAmenitySearch ? space.IsBookable : !space.IsBookable)
                return false;

            if (!MatchesPlace(space.Floor, space.ZoneName, request))
                return false;

            if (space.IsBookable && space.Capacity < request.SelectedMinCapacity)
                return false;

            return (!request.NeedCatering || space.Model.Space_Catering > 0)
                && (!request.NeedAV || space.IsSpaceAVVisible)
                && (!request.NeedPresentationAids || space.IsPresentationAidsVisible)
                && (!request.NeedHearingAids || space.IsHearingAidsVisible);
        }

        /// <summary>
        /// On the chosen floor and in the chosen zone; the "Any" floor (id 0) and zone take all.
        /// </summary>
        private static bool MatchesPlace(FloorViewModel floor, string zoneName, SearchRequest request)
        {
            var floorId = request.SelectedFloor?.NodeId ?? 0;
            if (floorId != 0 && floor?.NodeId != floorId)
                return false;

            var zone = request.SelectedZone;
            return string.IsNullOrEmpty(zone) || zone == ZallaRa.Resources.AppResources.Env_Any
                || string.Equals(zoneName, zone, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
