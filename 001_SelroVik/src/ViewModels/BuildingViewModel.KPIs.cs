using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Data;
using Xamarin.Essentials;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The building's KPIs, shown by the KPI and task cards.
    /// </summary>
    public partial class BuildingViewModel
    {
        public ObservableCollection<BuildingKPIViewModel> KPIs { get; } = new ObservableCollection<BuildingKPIViewModel>();

        /// <summary>
        /// Loads which KPIs the building has from the API (and keeps them in the cache database), or from the
        /// cache when the API can't be reached. KPIs already shown keep their values.
        /// </summary>
        public async Task RefreshKPIs()
        {
            var database = new CacheDatabase();
            await database.InitializeAsync();
            var cached = (await database.GetBuildingKPIsAsync()).Where(k => k != null && k.Node_Id == BuildingId).ToList();
            List<BuildingKPIModel> models;
            var response = await IBSSAPIService.GetBuildingKPIsAsync(BuildingId);
            if (response.IsSuccessful && response.Model != null)
            {
                models = response.Model;
                foreach (var model in models)
                    await database.SaveBuildingKPIAsync(model);
                foreach (var gone in cached.Where(c => models.All(m => m.BuildingKPIId != c.BuildingKPIId)))
                    await database.DeleteBuildingKPIAsync(gone);
            }
            else
                models = cached;

            if (KPIs.Select(k => k.BuildingKPIId).SequenceEqual(models.Select(m => m.BuildingKPIId)))
                return;
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                KPIs.Clear();
                foreach (var model in models)
                    KPIs.Add(new BuildingKPIViewModel(model));
            });
        }
    }
}
