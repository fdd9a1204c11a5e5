/*
 * Fills in the hooks of TaskListViewModel for the user's own tasks. Mine and Shows choose which
 * tasks are listed, ApplyAsync unassigns one task through the API, and OnSelectionChanged keeps
 * the remove button's text current.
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
    /// The open tasks the user has taken; removing gives selected ones back to the open list.
    /// </summary>
    public class MyTasksViewModel : TaskListViewModel
    {
        public ObservableCollection<TaskViewModel> MyTasks => Tasks;

        public string RemoveButtonText => ButtonText(AppResources.Tasks_RemoveTasks);

        public ReactiveCommand<Unit, Unit> RemoveTasksCommand => ApplyToSelectionCommand;

        protected override bool Mine => true;

        protected override bool Shows(TaskModel task) => TaskViewModel.IsOpenStatus(task.Task_Status);

        protected override Task<ResponseModel> ApplyAsync(TaskViewModel task) => IBSSAPIService.UnassignTaskAsync(task.Node_Id, task.Task_Id);

        /// <summary>
        /// The button text is built from the selection, so it is raised again after each change.
        /// </summary>
        protected override void OnSelectionChanged() => RaisePropertyChanged(nameof(RemoveButtonText));
    }
}
