using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Equipment;
using Splat;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The building's equipment, loaded when the building is chosen (App.ChangeBuilding). Ids match
    /// case-insensitively. The server keeps which equipment is a favourite; the preference service is told, and
    /// the favourite flags follow it.
    /// </summary>
    public partial class BuildingViewModel
    {
        private IDisposable _favourites;

        public ObservableCollection<EquipmentViewModel> Equipment { get; } = new ObservableCollection<EquipmentViewModel>();

        /// <summary>
        /// Loads the building's equipment from the API, and the spaces it stands in (the equipment detail reads
        /// its space); on failure the list stays as it was.
        /// </summary>
        public async Task<ResponseModel> LoadEquipmentAsync()
        {
            await LoadSpacesAsync();
            var response = await IBSSAPIService.GetAllEquipmentAsync(BuildingId);
            if (!response.IsSuccessful || response.Model == null)
                return response;

            Equipment.Clear();
            foreach (var model in response.Model)
            {
                Equipment.Add(new EquipmentViewModel(model) { IsFavourite = model.Equip_IsFavourite });
                SetFavouriteEquipment(model.Equip_Id, model.Equip_IsFavourite);
            }
            // The favourite flags follow the preference service's list from now on.
            _favourites = _favourites ?? Locator.Current.GetService<IPreferenceService>()?.FavouriteEquipments.ToCollection().Subscribe(ids =>
            {
                foreach (var equipment in Equipment)
                    equipment.IsFavourite = ids.Contains(equipment.Equip_Id, StringComparer.InvariantCultureIgnoreCase);
            });
            return response;
        }

        public EquipmentViewModel GetEquipment(string equipId) =>
            Equipment.FirstOrDefault(e => string.Equals(e.Equip_Id, equipId, StringComparison.InvariantCultureIgnoreCase));

        public IEnumerable<EquipmentViewModel> GetFavouriteEquipments() => Equipment.Where(e => e.IsFavourite).ToList();
    }
}
