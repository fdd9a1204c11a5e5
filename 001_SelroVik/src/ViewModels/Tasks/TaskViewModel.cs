using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Tasks;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Tasks
{
    /// <summary>
    /// One task of the building: a row of the task lists, the task detail and the resolve screen. The values
    /// are read from its TaskModel; RefreshCommand fetches the task again.
    /// </summary>
    public class TaskViewModel : ReactiveViewModel
    {
        public const string StatusResolved = "Resolved";
        public const string StatusCancelled = "Cancelled";
        public const string StatusInProgress = "In progress";

        /// <summary>
        /// Raised when a task has been resolved or cancelled, so the lists that show it drop it.
        /// </summary>
        public static event EventHandler<TaskViewModel> TaskClosed;

        private TaskModel _model;

        /// <summary>
        /// model may be null (a placeholder with no task); spaceId, when given, names the task's space.
        /// </summary>
        public TaskViewModel(TaskModel model, string spaceId)
        {
            _model = model ?? new TaskModel();
            Space_Id = string.IsNullOrEmpty(spaceId) ? _model.Space_Id : spaceId;
            Resolve_Notes = _model.Resolve_Notes;

            RefreshCommand = ReactiveCommand.CreateFromTask(RefreshAsync);
            ResolveCommand = ReactiveCommand.CreateFromTask(() => CloseAsync(true));
            CancelCommand = ReactiveCommand.CreateFromTask(() => CloseAsync(false));
            ShowResolveCommand = ReactiveCommand.CreateFromTask(() => Shell.Current.Navigation.PushAsync(new ResolveTaskPage(this)));
        }

        public int Task_Id => _model.Task_Id;
        public string Task_Type_Name => _model.Task_Type_Name;
        public string Task_Category_Name => _model.Task_Category_Name;
        public string Task_Status => _model.Task_Status;
        public string Task_Description => _model.Task_Description;
        public DateTime? Task_Due_Date => _model.Task_Due_Date;
        public string Task_Owner => _model.Task_Owner;
        public int Node_Id => _model.Node_Id;
        public string Space_Id { get; }
        public string Space_Name => _model.Space_Name;
        public string BookingId => _model.Booking_Id;
        public DateTime Catering_Service_Time => _model.Catering_Service_Time;
        public DateTime Catering_Clearing_Time => _model.Catering_Clearing_Time;
        public string Catering_Notes => _model.Catering_Notes;
        public string Task_Cost_Code => _model.Task_Cost_Code;

        [Reactive] public string Resolve_Notes { get; set; }

        /// <summary>
        /// Still to be done: neither resolved nor cancelled.
        /// </summary>
        public bool IsOpen => IsOpenStatus(Task_Status);

        public static bool IsOpenStatus(string status) => status != StatusResolved && status != StatusCancelled;
        public bool InProgress => Task_Status == StatusInProgress;
        public bool IsPriority => _model.Task_Priority > 0;
        public bool IsOverdue => Task_Due_Date.HasValue && Task_Due_Date.Value.ToLocalTime() < DateTime.Now;

        /// <summary>
        /// The day the task is due (local time), which groups the list; tasks with no due date come last.
        /// </summary>
        public DateTime Group => Task_Due_Date?.ToLocalTime().Date ?? DateTime.MaxValue.Date;

        /// <summary>
        /// The name of the floor the task's node is on; null when the building has no such floor.
        /// </summary>
        public string Floor => TaskFloor?.Name;
        public FloorViewModel TaskFloor => BuildingService.Instance.SelectedBuilding?.Floors.FirstOrDefault(f => f.NodeId == Node_Id);

        /// <summary>
        /// The task's space among the building's spaces; null until they are loaded (RefreshCommand loads them).
        /// </summary>
        public SpaceViewModel Space => BuildingService.Instance.SelectedBuilding?.Spaces.FirstOrDefault(s => string.Equals(s.SpaceId, Space_Id, StringComparison.InvariantCultureIgnoreCase));
        public bool IsFloorVisible => !string.IsNullOrEmpty(Floor);
        public string Zone => _model.Meta_Loc_Zone;
        public bool IsZoneVisible => !string.IsNullOrEmpty(Zone);

        /// <summary>
        /// Overdue tasks show in the error colour, those due within a day in the warning colour.
        /// </summary>
        public Color StatusColor =>
            IsOverdue ? App.GetThemeColor("Error")
            : Task_Due_Date.HasValue && Task_Due_Date.Value.ToLocalTime() < DateTime.Now.AddDays(1) ? App.GetThemeColor("Warn")
            : App.GetThemeColor("Success");
        public Color TimeColor => StatusColor;

        /// <summary>
        /// The time to the due date in its largest unit, e.g. "45 min", "3 h", "2 d"; negative when overdue.
        /// </summary>
        public string MinutesRemainingText
        {
            get
            {
                if (!Task_Due_Date.HasValue)
                    return string.Empty;
                var left = Task_Due_Date.Value.ToLocalTime() - DateTime.Now;
                var sign = left < TimeSpan.Zero ? "-" : string.Empty;
                left = left.Duration();
                if (left.TotalHours < 1)
                    return sign + string.Format(AppResources.Tasks_Minutes, (int)left.TotalMinutes);
                return sign + (left.TotalDays < 1 ? string.Format(AppResources.Tasks_Hours, (int)left.TotalHours) : string.Format(AppResources.Tasks_Days, (int)left.TotalDays));
            }
        }

        /// <summary>
        /// The time to the due date as hours and minutes, e.g. "26:05"; negative when overdue.
        /// </summary>
        public string TimeRemainingText
        {
            get
            {
                if (!Task_Due_Date.HasValue)
                    return string.Empty;
                var left = Task_Due_Date.Value.ToLocalTime() - DateTime.Now;
                return $"{(left < TimeSpan.Zero ? "-" : string.Empty)}{(int)left.Duration().TotalHours}:{left.Duration().Minutes:00}";
            }
        }

        [Reactive] public bool IsBusy { get; set; }
        public string IsBusyContent => AppResources.Tasks_BusyUpdating;

        public ICommand RefreshCommand { get; }
        public ReactiveCommand<Unit, Unit> ResolveCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowResolveCommand { get; }

        private async Task RefreshAsync()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null || Task_Id == 0)
                return;
            await building.LoadSpacesAsync();
            RaisePropertyChanged(nameof(Space));
            var response = await IBSSAPIService.GetTaskAsync(building.BuildingId, Task_Id);
            if (!response.IsSuccessful || response.Model == null)
            {
                await App.HandleError(response, PopupType.Warning);
                return;
            }
            _model = response.Model;
            Resolve_Notes = _model.Resolve_Notes;
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Resolves the task with its notes, or cancels it; then tells the lists and goes back to them.
        /// </summary>
        private async Task CloseAsync(bool resolve)
        {
            IsBusy = true;
            try
            {
                var response = resolve
                    ? await IBSSAPIService.ResolveTaskAsync(Node_Id, Task_Id, Resolve_Notes)
                    : await IBSSAPIService.CancelTaskAsync(Node_Id, Task_Id);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                _model.Task_Status = resolve ? StatusResolved : StatusCancelled;
                _model.Resolve_Notes = resolve ? Resolve_Notes : _model.Resolve_Notes;
                RaisePropertyChanged(string.Empty);
                TaskClosed?.Invoke(this, this);
                if (Shell.Current != null)
                    await Shell.Current.Navigation.PopToRootAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
