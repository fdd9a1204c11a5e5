/*
 * Turns either a raw EquipmentModel or an EquipmentViewModel into a read-only list item for a
 * room's equipment. The model constructor finds the floor name by matching Space_Id against the
 * selected building's spaces, while the view-model constructor takes FloorName directly. Both look
 * up the icon by equipment type from the selected building's search configuration, leaving it null
 * when there is no building or configuration.
 */
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;
using ZallaRa;
using ZallaRa.Models;
using System.Linq;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomEquipmentItemViewModel : ReactiveViewModel
    {
        #region Constructors

        public RoomEquipmentItemViewModel(EquipmentModel model)
        {
            // Floor stays null when no building is selected or no space has this Space_Id.
            SpaceViewModel space = Services.BuildingService.Instance.SelectedBuilding?.Spaces.FirstOrDefault(s => s.SpaceId == model.Space_Id);
            Floor = space?.FloorName;

            Space_Id = model.Space_Id;
            Equip_Id = model.Equip_Id;

            Image = Services.BuildingService.Instance.SelectedBuilding?.SearchConfig?.GetIconForEquipmentType(model.Equip_Type);
            Meta_Loc_Zone = model.Meta_Loc_Zone;
            Meta_Bookable = model.Meta_Bookable;
            Node_Id = model.Node_Id;
            Equip_Name = model.Equip_Name;
            Equipment_Class = model.Equip_Class;
            Equip_Type = model.Equip_Type;
        }

        public RoomEquipmentItemViewModel(EquipmentViewModel viewModel)
        {
            Floor = viewModel.FloorName;

            Space_Id = viewModel.Space_Id;
            Equip_Id = viewModel.Equip_Id;

            Image = Services.BuildingService.Instance.SelectedBuilding?.SearchConfig?.GetIconForEquipmentType(viewModel.Equip_Type);
            Meta_Loc_Zone = viewModel.Meta_Loc_Zone;
            Meta_Bookable = viewModel.Meta_Bookable;
            Node_Id = viewModel.Node_Id;
            Equip_Name = viewModel.Equip_Name;
            Equipment_Class = viewModel.Equipment_Class;
            Equip_Type = viewModel.Equip_Type;
        }

        #endregion

        #region Public Properties

        public string Space_Id { get; }
        public string Equip_Id { get; }

        public ImageSource Image { get; }
        
        public string Meta_Loc_Zone { get; }
        public int Meta_Bookable { get; }

        /// <summary>
        /// Lets the view hide the zone label when the item has no zone.
        /// </summary>
        public bool IsZoneVisible => !string.IsNullOrEmpty(Meta_Loc_Zone);

        public int Node_Id { get; }

        public string Equip_Name { get; }
        public string Equipment_Class { get; }
        public string Equip_Type { get; }

        public string Floor { get; }

        #endregion
    }
}
