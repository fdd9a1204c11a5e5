using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Data;
using SelroVik.ViewModels;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.Services
{
    /// <summary>
    /// The buildings of the signed-in organisation and the one the user works in. Buildings come from the API's
    /// organisation tree and are kept in the cache database, which stands in while the API can't be reached.
    /// </summary>
    public class BuildingService : ReactiveObject
    {
        public static BuildingService Instance { get; } = new BuildingService();

        private readonly CacheDatabase _cache = new CacheDatabase();

        public ObservableCollection<BuildingViewModel> Buildings { get; } = new ObservableCollection<BuildingViewModel>();

        [Reactive] public BuildingViewModel SelectedBuilding { get; set; }

        /// <summary>
        /// Loads the buildings: from the API (and then into the cache), else from the cache. The selected
        /// building is kept when it is still there. Returns the failed response when neither gave a building.
        /// </summary>
        public async Task<ResponseModel> LoadBuildings()
        {
            await _cache.InitializeAsync();
            List<BuildingModel> models;
            var response = await IBSSAPIService.GetOrganisationTreeAsync();
            if (response.IsSuccessful && response.Model != null)
            {
                models = response.Model;
                await _cache.ClearBuildingsAsync();
                foreach (var model in models)
                    await _cache.SaveBuildingAsync(model);
            }
            else
                models = (await _cache.GetBuildingsAsync()).Where(b => b != null).ToList();

            var selectedId = SelectedBuilding?.BuildingId;
            Buildings.Clear();
            foreach (var model in models)
                Buildings.Add(new BuildingViewModel(model));
            SelectedBuilding = Buildings.FirstOrDefault(b => b.BuildingId == selectedId);

            return Buildings.Count > 0 ? new ResponseModel { IsSuccessful = true, StatusCode = response.StatusCode } : response;
        }

        /// <summary>
        /// Forgets the buildings, as when the user signs out or changes account.
        /// </summary>
        public void Clear()
        {
            SelectedBuilding = null;
            Buildings.Clear();
        }
    }
}
