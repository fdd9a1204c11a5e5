/*
 * Shows the selected building's task KPIs with their latest values. Update copies the building's
 * task KPIs into TaskKPIs, and only when there are any does it ask the API for current values.
 * Those values are set on the matching KPIs on the main thread. IsRefreshing keeps a second Update
 * from starting while one runs. The visibility is raised at the end because it depends on the list
 * and the rights.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa.Enum;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Cards
{
    /// <summary>
    /// The building's task figures: its KPIs of type "Tasks", for users who work on tasks.
    /// </summary>
    public class TasksInfoCard : Card
    {
        private static readonly DataTemplate _template = new TasksInfoCardTemplate();

        public override DataTemplate Template => _template;

        public TasksInfoCard() : base(AppResources.Menu_Tasks)
        {
        }

        public ObservableCollection<BuildingKPIViewModel> TaskKPIs { get; } = new ObservableCollection<BuildingKPIViewModel>();

        /// <summary>
        /// Hidden while no task KPI is listed, and for users lacking either of the two rights.
        /// </summary>
        public override bool IsCardVisible => base.IsCardVisible && TaskKPIs.Count > 0
            && AppRights.CheckRight(TaskRights.CORE_TSK) && AppRights.CheckRight(WidgetsRights.SHOW_TASKS);

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            if (IsRefreshing || selectedBuilding is null)
                return;

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsRefreshing = true;
                // Cleared on each update so that KPIs of a building chosen before do not remain.
                TaskKPIs.Clear();
                foreach (var kpi in selectedBuilding.KPIs.Where(k => k.IsTaskKPI))
                    TaskKPIs.Add(kpi);
            });

            // A building without task KPIs needs no call for values.
            if (TaskKPIs.Count > 0)
            {
                var response = await IBSSAPIService.GetKPIUpdateValuesAsync(selectedBuilding.BuildingId);
                if (response.IsSuccessful && response.Model != null)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        foreach (var value in response.Model)
                        {
                            var kpi = TaskKPIs.FirstOrDefault(k => k.BuildingKPIId == value.BuildingKPI_Id);
                            // Values for KPIs that are not in the list are skipped.
                            if (kpi != null)
                                await kpi.SetValue(value.BuildingKPI_Value);
                        }
                    });
                }
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsRefreshing = false;
                this.RaisePropertyChanged(nameof(IsCardVisible));
            });
        }
    }
}
