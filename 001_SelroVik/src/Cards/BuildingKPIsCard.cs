/*
 * Refreshes the key performance indicators of the selected building. Update passes its guards,
 * then marks the card refreshing on the main thread. It fetches fresh values from the API for that
 * building and writes each one into the matching KPI in the building's KPIs list. It clears
 * IsRefreshing on the main thread when done.
 */
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using ZallaRa.Enum;
using ZallaRa.Services;
using ReactiveUI.Fody.Helpers;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;
using ZallaRa.Resources;
using ReactiveUI;

namespace SelroVik.Cards
{
    public class BuildingKPIsCard: Card
    {
        private static readonly DataTemplate _template = new BuildingKPIsCardTemplate();

        public override DataTemplate Template => _template;

        [Reactive]
        public BuildingViewModel SelectedBuilding { get; set; }

        public override bool IsCardVisible => AppRights.CheckRight(WidgetsRights.Kpis);

        public BuildingKPIsCard() : base(AppResources.Cards_BuildingKPICard)
        {
        }

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            if (IsRefreshing)
                return;

            if(selectedBuilding is null)
                return;

            // Without the KPI right, the card only re-announces IsCardVisible so the view can hide
            // it, and no data is fetched.
            if(!IsCardVisible)
            {
                this.RaisePropertyChanged(nameof(IsCardVisible));
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsRefreshing = true;
                SelectedBuilding = selectedBuilding;
            });

            ZallaRa.Models.ResponseModel<System.Collections.Generic.List<ZallaRa.Models.BuildingKPIRefreshModel>> response = await IBSSAPIService.GetKPIUpdateValuesAsync(selectedBuilding.BuildingId);
            // On a failed response IsRefreshing must still be reset, or every later Update would
            // return at the first guard.
            if (!response.IsSuccessful)
            {
                await MainThread.InvokeOnMainThreadAsync(() => IsRefreshing = false);
                return;
            }

            var updatedValues = response.Model;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                foreach (var val in updatedValues)
                {
                    // Values whose id matches no KPI on the building are skipped. Matching KPI
                    // objects are updated in place, not replaced.
                    var kpi = selectedBuilding.KPIs.FirstOrDefault(k => k.BuildingKPIId == val.BuildingKPI_Id);
                    if (kpi != null)
                        await kpi.SetValue(val.BuildingKPI_Value);
                }

                IsRefreshing = false;
            });
        }
    }
}
