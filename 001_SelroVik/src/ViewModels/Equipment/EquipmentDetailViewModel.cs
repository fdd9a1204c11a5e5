/*
 * Backs an equipment detail screen by copying an EquipmentViewModel into bindable properties and
 * keeping the equipment id and node id that the commands use, so UpdateEquipment has to run before
 * Refresh, MakeFavourite, LoadTasks or MakeServiceRequest do useful work. Refresh fetches the
 * equipment again, updates the building's cached copy and feeds it back through UpdateEquipment.
 * LoadTasks fetches the building's tasks, keeps the open ones for this equipment and merges them
 * into a keyed cache that is bound to Tasks. MakeFavourite toggles the favourite through the API
 * and then reloads preferences, whose favourites stream recomputes IsFavourite.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Search;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Tasks;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Equipment
{
    public class EquipmentDetailViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Resolved through Splat when the caller passes none; its FavouriteEquipments stream
        /// drives IsFavourite.
        /// </summary>
        private readonly IPreferenceService _preferenceService;
        /// <summary>
        /// Both ids are null or zero until UpdateEquipment sets them.
        /// </summary>
        private string _equipId;
        private int _nodeId;

        public EquipmentDetailViewModel(IPreferenceService preferenceService = null)
            : base()
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();

            // Cache changes reach the bound collection on the main thread only, so the UI never
            // sees Tasks change from a worker thread.
            _tasksSource
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _tasks)
                .Subscribe();

            Refresh = ReactiveCommand.CreateFromTask(RefreshImpl);
            Refresh.IsExecuting
                .ToPropertyEx(this, x => x.IsRefreshing);
            // Stamps the time each Refresh run completes; RefreshImpl shows an unsuccessful
            // response as a popup instead of throwing, so a failed fetch still updates
            // LastRefreshed.
            Refresh.Select(_ => (DateTime?)DateTime.Now)
                .ToPropertyEx(this, x => x.LastRefreshed);

            // When no space matched the equipment, Space is null and the sp value in the route is
            // empty.
            MakeServiceRequest = ReactiveCommand.CreateFromTask(async () => await App.Navigate($"faults?sp={Space?.SpaceId}&eq={_equipId}", true));

            ShowMap = ReactiveCommand.CreateFromTask(async () => await Shell.Current.Navigation.PushAsync(new SearchResultsPage(Equipment)));

            MakeFavourite = ReactiveCommand.CreateFromTask(MakeFavouriteImpl);
            MakeFavourite.IsExecuting
                .ToPropertyEx(this, x => x.IsBusy);

            LoadTasks = ReactiveCommand.CreateFromTask(LoadTasksImpl);
            LoadTasks.IsExecuting
                .ToPropertyEx(this, x => x.IsBusy);
            // AddOrUpdate is keyed by Task_Id, so reloading replaces tasks with the same id
            // instead of duplicating them, while tasks missing from a later load stay in the
            // cache.
            LoadTasks
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => _tasksSource.AddOrUpdate(x));

            // This is recomputed on every change to the favourites set and to the equipment. Ids match
            // case-insensitively, so "AB1" and "ab1" count as the same item.
            _preferenceService.FavouriteEquipments
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToCollection()
                .CombineLatest(this.WhenAnyValue(x => x.Equipment), (x, equipment) => x.Any(y => string.Equals(equipment?.Equip_Id, y, System.StringComparison.InvariantCultureIgnoreCase)))
                .ToPropertyEx(this, x => x.IsFavourite);

            // Follows the bound collection, so HasAnyTasks turns true once the first loaded task
            // reaches the main thread.
            Tasks.ToObservableChangeSet()
                .ToCollection()
                .Select(x => x.Any())
                .ToPropertyEx(this, x => x.HasAnyTasks);
        }

        public void UpdateEquipment(EquipmentViewModel equipment)
        {
            Equipment = equipment;

            _equipId = equipment.Equip_Id;
            _nodeId = equipment.Node_Id;

            Image = equipment.Image;
            DetailImage = equipment.DetailImage;

            EquipName = equipment.Equip_Name;
            EquipType = equipment.Equip_Type;
            FloorName = equipment.FloorName;
            ZoneName = equipment.ZoneName;
            Height = equipment.Meta_Loc_Height;

            EquipTag = equipment.Equip_Tag_No;
            EquipManufacturer = equipment.Equip_Mfr;
            EquipMaintenanceIntervalHrs = equipment.Equip_Maint_Interval_Hrs;

            // Only the value 1 shows the button; any other value hides it.
            ShowScheduleButton = equipment.Meta_Bookable == 1;

            // The space id is matched ignoring case; Space becomes null when the selected building
            // has no such space.
            Space = BuildingService.Instance.SelectedBuilding.Spaces.FirstOrDefault(x => x.SpaceId.Equals(equipment.Space_Id, System.StringComparison.InvariantCultureIgnoreCase));
        }

        #region Fields

        [ObservableAsProperty]
        public bool IsRefreshing { get; }

        [ObservableAsProperty]
        public bool IsBusy { get; }
        public string IsBusyContent => AppResources.Busy_GettingLatestInfo;

        [ObservableAsProperty]
        public System.DateTime? LastRefreshed { get; }

        [Reactive]
        public ImageSource Image { get; set; }

        [Reactive]
        public ImageSource DetailImage { get; set; }

        [Reactive]
        public string EquipName { get; set; }

        [Reactive]
        public string EquipType { get; set; }

        [Reactive]
        public string FloorName { get; set; }

        [Reactive]
        public string ZoneName { get; set; }

        [Reactive]
        public float Height { get; set; }

        [Reactive]
        public string EquipTag { get; set; }

        [Reactive]
        public string EquipManufacturer { get; set; }

        [Reactive]
        public int EquipMaintenanceIntervalHrs { get; set; }

        [Reactive]
        public SpaceViewModel Space { get; set; }

        [Reactive]
        public EquipmentViewModel Equipment { get; set; }

        [ObservableAsProperty]
        public bool IsFavourite { get; }

        [Reactive]
        public bool ShowScheduleButton { get; set; }

        #endregion

        #region Commands
        
        public ReactiveCommand<Unit, Unit> Refresh { get; }
        public ReactiveCommand<Unit, Unit> MakeServiceRequest { get; }
        public ReactiveCommand<Unit, Unit> ShowSchedule { get; } //Not used
        public ReactiveCommand<Unit, Unit> ShowMap { get; }
        public ReactiveCommand<Unit, Unit> MakeFavourite { get; }
        public ReactiveCommand<Unit, List<TaskViewModel>> LoadTasks { get; }

        #endregion

        #region Task List

        /// <summary>
        /// Keyed by Task_Id, which makes the cache's AddOrUpdate an upsert.
        /// </summary>
        private readonly SourceCache<TaskViewModel, int> _tasksSource = new SourceCache<TaskViewModel, int>(x => x.Task_Id);
        private readonly ReadOnlyObservableCollection<TaskViewModel> _tasks;
        public ReadOnlyObservableCollection<TaskViewModel> Tasks => _tasks;

        [ObservableAsProperty]
        public bool HasAnyTasks { get; }
        #endregion

        #region Commands

        private async Task RefreshImpl()
        {
            var response = await IBSSAPIService.GetEquipmentAsync(_nodeId, _equipId);

            if (response.IsSuccessful)
            {
                var equipment = response.Model;

                // The building's shared view model is updated in place and then re-applied here;
                // if the building does not hold this equipment, the fetched model is discarded.
                var equipVM = BuildingService.Instance.SelectedBuilding.GetEquipment(_equipId);
                equipVM?.UpdateFromModel(equipment);

                if (equipVM != null) UpdateEquipment(equipVM);
            }
            else
            {
                await App.HandleError(response, PopupType.Warning);
            }
        }

        private async Task MakeFavouriteImpl()
        {
            // The branch follows the current IsFavourite, so each run flips the state; the API
            // result is not checked before preferences are reloaded and the building's flag is
            // set.
            if (IsFavourite)
            {
                await IBSSAPIService.RemoveFavouriteEquipment(App.LastSelectedBuildingId, _equipId);
                // Reloading preferences makes FavouriteEquipments emit, which is how IsFavourite
                // changes after the toggle.
                await _preferenceService.RefreshUserPreferences();
                BuildingService.Instance.SelectedBuilding.SetFavouriteEquipment(_equipId, false);
            }
            else
            {
                await IBSSAPIService.SetFavouriteEquipment(App.LastSelectedBuildingId, _equipId);
                await _preferenceService.RefreshUserPreferences();
                BuildingService.Instance.SelectedBuilding.SetFavouriteEquipment(_equipId, true);
            }
        }

        private async Task<List<TaskViewModel>> LoadTasksImpl()
        {
            // The building's open tasks raised for this equipment.
            var response = await IBSSAPIService.GetTasksAsync(App.LastSelectedBuildingId, false);
            // Unlike the favourites check, this id comparison is case-sensitive, so a task with
            // Equip_Id "ab1" is dropped for equipment "AB1"; a null model or an unset _equipId
            // gives an empty list.
            return (response.Model ?? new List<TaskModel>())
                .Where(x => _equipId != null && x.Equip_Id == _equipId && TaskViewModel.IsOpenStatus(x.Task_Status))
                .Select(x => new TaskViewModel(x, x.Space_Id))
                .ToList();
        }
        #endregion
    }
}
