/*
 * Adapts the shared task list to the building's unowned open tasks. Shows filters the tasks,
 * ApplyAsync assigns each selected one through the API, and the add button's text is recomputed
 * whenever the selection changes.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Tasks
{
    /// <summary>
    /// The building's open tasks that nobody has taken; adding takes selected ones into the user's tasks.
    /// </summary>
    public class OpenTasksViewModel : TaskListViewModel
    {
        public ObservableCollection<TaskViewModel> OpenTasks => Tasks;

        public string AddButtonText => ButtonText(AppResources.Tasks_AddTasks);

        public ReactiveCommand<Unit, Unit> AddTasksCommand => ApplyToSelectionCommand;

        protected override bool Mine => false;

        /// <summary>
        /// A task is kept only when Task_Owner is null or empty and its status is neither Resolved
        /// nor Cancelled, so an unowned "In progress" task still shows.
        /// </summary>
        protected override bool Shows(TaskModel task) => string.IsNullOrEmpty(task.Task_Owner) && TaskViewModel.IsOpenStatus(task.Task_Status);

        protected override Task<ResponseModel> ApplyAsync(TaskViewModel task) => IBSSAPIService.AssignTaskAsync(task.Node_Id, task.Task_Id);

        protected override void OnSelectionChanged() => RaisePropertyChanged(nameof(AddButtonText));
    }
}
