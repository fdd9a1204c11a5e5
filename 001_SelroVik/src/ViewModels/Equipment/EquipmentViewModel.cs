using System;
using System.Linq;
using System.Reactive;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Interface;
using SelroVik.Services;
using SelroVik.ViewModels.Search;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Equipment
{
    /// <summary>
    /// One piece of equipment of the selected building, as the building lists it and search shows it. A new
    /// instance with no model is the empty equipment an unknown id falls back to.
    /// </summary>
    public class EquipmentViewModel : ReactiveViewModel, ISearchItem
    {
        public EquipmentViewModel()
        {
            SearchShowDetailCommand = ReactiveCommand.CreateFromTask(async () =>
                await App.Navigate($"equipmentdetail?eq={Uri.EscapeDataString(Equip_Id ?? string.Empty)}&fromsearch=true", true));
        }

        public EquipmentViewModel(EquipmentModel model) : this()
        {
            UpdateFromModel(model);
        }

        [Reactive] public string Equip_Id { get; private set; }
        [Reactive] public string Equip_Name { get; private set; }
        [Reactive] public string Equip_Type { get; private set; }
        [Reactive] public string Equipment_Class { get; private set; }
        [Reactive] public string Equip_Tag_No { get; private set; }
        [Reactive] public string Equip_Mfr { get; private set; }
        [Reactive] public int Equip_Maint_Interval_Hrs { get; private set; }
        [Reactive] public int Node_Id { get; private set; }
        [Reactive] public string Space_Id { get; private set; }
        [Reactive] public string Meta_Loc_Zone { get; private set; }
        [Reactive] public float Meta_Loc_Height { get; private set; }
        [Reactive] public int Meta_Bookable { get; private set; }

        /// <summary>
        /// The floor of the selected building the equipment is on; null when the building has no such floor.
        /// </summary>
        [Reactive] public FloorViewModel Floor { get; private set; }

        [Reactive] public bool IsFavourite { get; set; }

        /// <summary>
        /// The point of the floor plan the map marks for the equipment; Point.Zero marks none.
        /// </summary>
        [Reactive] public Point MapSpaceCenter { get; set; }

        /// <summary>
        /// The search that found this equipment, if any; the map opened for it keeps its filters.
        /// </summary>
        [Reactive] public SearchRequest SearchRequest { get; set; }

        public string FloorName => Floor?.Name;
        public string ZoneName => Meta_Loc_Zone;
        public bool IsZoneVisible => !string.IsNullOrEmpty(ZoneName);

        /// <summary>
        /// The icon the building's search settings give the equipment type.
        /// </summary>
        public ImageSource Image => BuildingService.Instance.SelectedBuilding?.SearchConfig?.GetIconForEquipmentType(Equip_Type);
        public ImageSource DetailImage => Image;

        public string SearchItemName => Equip_Name;
        public string SearchItemType => Equipment_Class ?? Equip_Type;

        /// <summary>
        /// Equipment is booked with a space, not from search, so a row has no swipe action.
        /// </summary>
        public bool IsSearchSwipeLeftEnabled => false;
        public ICommand BookFromSearchCommand => null;
        public ICommand SearchShowDetailCommand { get; }
        public ICommand SearchSwipeLeftCommand => null;
        public string SearchSwipeLeftText => null;

        public void UpdateFromModel(EquipmentModel model)
        {
            Equip_Id = model.Equip_Id;
            Equip_Name = model.Equip_Name;
            Equip_Type = model.Equip_Type;
            Equipment_Class = model.Equip_Class;
            Equip_Tag_No = model.Equip_Tag_No;
            Equip_Mfr = model.Equip_Mfr;
            Equip_Maint_Interval_Hrs = model.Equip_Maint_Interval_Hrs;
            Node_Id = model.Node_Id;
            Space_Id = model.Space_Id;
            Meta_Loc_Zone = model.Meta_Loc_Zone;
            Meta_Loc_Height = model.Meta_Loc_Height;
            Meta_Bookable = model.Meta_Bookable;
            Floor = BuildingService.Instance.SelectedBuilding?.Floors.FirstOrDefault(f => f.NodeId == model.Node_Id);
            RaisePropertyChanged(nameof(FloorName));
            RaisePropertyChanged(nameof(ZoneName));
            RaisePropertyChanged(nameof(IsZoneVisible));
        }
    }
}
