using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Faults;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Faults
{
    /// <summary>
    /// Reporting a fault in a space (and on a piece of equipment, when given) in three steps: its category
    /// (ReportFaultTypePage), its problem (ReportFaultProblemPage) and a description (ReportFaultDetailsPage).
    /// Sending creates a task for the space and closes the three pages. Each step needs the previous choice.
    /// </summary>
    public class FaultsViewModel : ReactiveViewModel
    {
        public FaultsViewModel()
        {
            var hasCategory = this.WhenAnyValue(x => x.SelectedCategory).Select(c => c != null);
            var hasProblem = this.WhenAnyValue(x => x.SelectedProblem).Select(p => p != null);

            ReportFaultsProblemPageCommand = ReactiveCommand.CreateFromTask<object>(_ => PushAsync(new ReportFaultProblemPage(this)), hasCategory);
            ReportFaultDetailsPageCommand = ReactiveCommand.CreateFromTask<object>(_ => PushAsync(new ReportFaultDetailsPage(this)), hasProblem);
            ReportCommand = ReactiveCommand.CreateFromTask(ReportAsync, hasProblem);

            // A new category needs its own problem chosen again.
            this.WhenAnyValue(x => x.SelectedCategory).Subscribe(_ => SelectedProblem = null);

            _ = LoadCategoriesAsync();
        }

        public string SpaceId { get; set; }

        /// <summary>
        /// The equipment the fault is on; empty for a fault of the space itself.
        /// </summary>
        public string EquipmentId { get; set; }

        public ObservableCollection<TaskCategoryModel> TaskCategories { get; } = new ObservableCollection<TaskCategoryModel>();

        [Reactive] public TaskCategoryModel SelectedCategory { get; set; }
        [Reactive] public TaskTypeModel SelectedProblem { get; set; }
        [Reactive] public string Description { get; set; }
        [Reactive] public bool IsBusy { get; set; }

        public ReactiveCommand<object, Unit> ReportFaultsProblemPageCommand { get; }
        public ReactiveCommand<object, Unit> ReportFaultDetailsPageCommand { get; }
        public ReactiveCommand<Unit, Unit> ReportCommand { get; }

        private async Task LoadCategoriesAsync()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null)
                return;

            IsBusy = true;
            try
            {
                var response = await IBSSAPIService.GetTaskCategoriesAsync(building.BuildingId);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                TaskCategories.Clear();
                foreach (var category in response.Model ?? Enumerable.Empty<TaskCategoryModel>())
                    TaskCategories.Add(category);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static Task PushAsync(Page page) => Shell.Current.Navigation.PushAsync(page);

        private async Task ReportAsync()
        {
            IsBusy = true;
            try
            {
                var response = await IBSSAPIService.CreateTaskAsync(BuildingService.Instance.SelectedBuilding.BuildingId, SpaceId,
                    SelectedCategory.Task_Category_Name, SelectedProblem.Task_Type_Name, Description, string.IsNullOrEmpty(EquipmentId) ? null : EquipmentId);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                // Back to the page the report started from.
                var navigation = Shell.Current.Navigation;
                foreach (var page in navigation.NavigationStack.Where(p => p is ReportFaultTypePage || p is ReportFaultProblemPage).ToList())
                    navigation.RemovePage(page);
                await navigation.PopAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
