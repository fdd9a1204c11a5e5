/*
 * Keeps the selected building's task rows, refilled from the server by RefreshMyTasksAsync and
 * filtered by the subclass's Shows, together with a separate list of selected rows. SelectTask,
 * DeselectTask and ClearSelection keep IsSelectionEnabled in step with that list, and
 * SelectionMode follows IsSelectionEnabled. ApplyToSelectionCommand passes each selected task to
 * the subclass's ApplyAsync and then reloads the list. A row drops out whenever any TaskViewModel
 * raises TaskClosed with its id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using Syncfusion.ListView.XForms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Tasks
{
    /// <summary>
    /// A list of the selected building's open tasks (MyTasksViewModel, OpenTasksViewModel): refreshing it,
    /// opening a task, and selecting several to act on them together. Selection mode starts with the first
    /// task selected and ends when the last is deselected.
    /// </summary>
    public abstract class TaskListViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Selected rows in the order they were picked; SelectTask checks Contains first, so a row
        /// appears at most once.
        /// </summary>
        private readonly List<TaskViewModel> _selectedTasks = new List<TaskViewModel>();

        protected TaskListViewModel()
        {
            // HasAnyTasks is computed, so it gets no change notice of its own; this raises one
            // after every add, remove or clear.
            Tasks.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(HasAnyTasks));
            // The event is static, so a task closed on any screen removes every row here with the
            // same id.
            TaskViewModel.TaskClosed += (s, task) => Remove(task.Task_Id);

            RefreshCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                IsRefreshing = true;
                await RefreshMyTasksAsync();
                IsRefreshing = false;
            });
            // Turns on multi-selection without selecting anything, so IsSelectionEnabled can be
            // true while SelectedTasks is empty.
            HoldCommand = ReactiveCommand.Create<object>(_ => IsSelectionEnabled = true);
            // The space id is escaped for the query string, e.g. "A 1" becomes "A%201"; a null
            // space is sent as an empty value.
            ShowTaskDetailCommand = ReactiveCommand.CreateFromTask<TaskViewModel>(task =>
                App.Navigate($"taskdetail?id={task.Task_Id}&sp={Uri.EscapeDataString(task.Space_Id ?? string.Empty)}", true));
            ApplyToSelectionCommand = ReactiveCommand.CreateFromTask(ApplyToSelectionAsync);

            // SelectionMode is computed from IsSelectionEnabled, so its change notice is raised
            // here each time that flag changes.
            this.WhenAnyValue(x => x.IsSelectionEnabled).Subscribe(_ => RaisePropertyChanged(nameof(SelectionMode)));
        }

        protected ObservableCollection<TaskViewModel> Tasks { get; } = new ObservableCollection<TaskViewModel>();

        public bool HasAnyTasks => Tasks.Count > 0;

        [Reactive] public bool IsBusy { get; set; }
        [Reactive] public bool IsRefreshing { get; set; }
        [Reactive] public bool IsSelectionEnabled { get; private set; }

        public SelectionMode SelectionMode => IsSelectionEnabled ? SelectionMode.Multiple : SelectionMode.Single;

        public IReadOnlyList<TaskViewModel> SelectedTasks => _selectedTasks;

        public ReactiveCommand<Unit, Unit> RefreshCommand { get; }
        public ReactiveCommand<object, Unit> HoldCommand { get; }
        public ICommand ShowTaskDetailCommand { get; }
        protected ReactiveCommand<Unit, Unit> ApplyToSelectionCommand { get; }

        /// <summary>
        /// True for the user's own tasks, false for all of the building's.
        /// </summary>
        protected abstract bool Mine { get; }

        /// <summary>
        /// Whether the list shows a task the server gave.
        /// </summary>
        protected abstract bool Shows(TaskModel task);

        /// <summary>
        /// The action of the bottom button on one selected task.
        /// </summary>
        protected abstract Task<ResponseModel> ApplyAsync(TaskViewModel task);

        /// <summary>
        /// The bottom button's text, e.g. "Remove tasks (2)".
        /// </summary>
        protected string ButtonText(string action) => $"{action} ({_selectedTasks.Count})";

        public async Task RefreshMyTasksAsync()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            // With no building the method does nothing and the current rows and selection stay.
            if (building == null)
                return;

            IsBusy = true;
            try
            {
                var response = await IBSSAPIService.GetTasksAsync(building.BuildingId, Mine);
                // On failure the rows and selection are left as they were.
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                // The selection is cleared first because the selected objects will no longer be in
                // Tasks once the rows are rebuilt.
                ClearSelection();
                Tasks.Clear();
                // A null model is treated as an empty list, so the list ends up empty.
                foreach (var model in (response.Model ?? new List<TaskModel>()).Where(Shows))
                    Tasks.Add(new TaskViewModel(model, model.Space_Id));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Even a null task turns selection mode on.
        /// </summary>
        public void SelectTask(TaskViewModel task)
        {
            if (task != null && !_selectedTasks.Contains(task))
                _selectedTasks.Add(task);
            IsSelectionEnabled = true;
            OnSelectionChanged();
        }

        public void DeselectTask(TaskViewModel task)
        {
            // Removing a task that is not selected changes nothing, but an empty selection still
            // turns the mode off.
            _selectedTasks.Remove(task);
            if (_selectedTasks.Count == 0)
                IsSelectionEnabled = false;
            OnSelectionChanged();
        }

        public void ClearSelection()
        {
            _selectedTasks.Clear();
            IsSelectionEnabled = false;
            OnSelectionChanged();
        }

        /// <summary>
        /// Called after every change to the selection, so subclasses can update things such as
        /// ButtonText's count.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
        }

        private void Remove(int taskId)
        {
            // The matches are copied first, because removing items while enumerating the
            // collection would throw.
            foreach (var task in Tasks.Where(t => t.Task_Id == taskId).ToList())
                Tasks.Remove(task);
        }

        /// <summary>
        /// Applies the action to each selected task, stopping at the first the server refuses, then lists
        /// the tasks again.
        /// </summary>
        private async Task ApplyToSelectionAsync()
        {
            // The selection is copied before ClearSelection empties it.
            var tasks = _selectedTasks.ToList();
            ClearSelection();
            IsBusy = true;
            try
            {
                foreach (var task in tasks)
                {
                    var response = await ApplyAsync(task);
                    if (!response.IsSuccessful)
                    {
                        await App.HandleError(response, PopupType.Warning);
                        // Tasks after the refused one are not attempted, but the list is still
                        // refreshed below.
                        break;
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
            // Runs after IsBusy is reset; RefreshMyTasksAsync sets and clears IsBusy itself.
            await RefreshMyTasksAsync();
        }
    }
}
