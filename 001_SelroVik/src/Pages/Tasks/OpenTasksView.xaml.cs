/*
 * Turns taps and long presses on the task list into calls on the bound open-tasks view model. A
 * tap opens a task's details, or adds the task to the selection while selection is enabled. A long
 * press selects the held task when selection is not already on. Each handler clears the list's own
 * selected items where its selection should no longer show.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using SelroVik.ViewModels.Tasks;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenTasksView : ContentView, Interface.ITab
    {
        public string Key => "alltasks";

        public OpenTasksView()
        {
            InitializeComponent();
        }

        void TaskItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            var vm = BindingContext as OpenTasksViewModel;
            var newTask = e.AddedItems.FirstOrDefault() as TaskViewModel;
            if (newTask != null)
            {
                if (vm.IsSelectionEnabled)
                    vm.SelectTask(newTask);
                else
                {
                    vm.ShowTaskDetailCommand.Execute(newTask);
                    // Clearing the list's selection leaves no item highlighted after opening
                    // details, so the same task can be tapped again.
                    listview.SelectedItems.Clear();
                }
            }
            // This check also runs after an add, so one event can both select one task and
            // deselect another.
            var removedTask = e.RemovedItems.FirstOrDefault() as TaskViewModel;
            if (removedTask != null) vm.DeselectTask(removedTask);
        }

        void ClearSelection_Clicked(object sender, System.EventArgs e)
        {
            var vm = BindingContext as OpenTasksViewModel;
            vm.ClearSelection();
            listview.SelectedItems.Clear();
        }

        void AddTasks_Clicked(object sender, System.EventArgs e)
        {
            listview.SelectedItems.Clear();
        }
        void Select_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            var vm = BindingContext as OpenTasksViewModel;
            // A long press is ignored once selection is enabled, because taps already add tasks in
            // that state.
            if (!vm.IsSelectionEnabled)
            {
                listview.SelectedItem = e.ItemData;
                var selectedTask = e.ItemData as TaskViewModel;
                vm.SelectTask(selectedTask);
            }
        }
    }
}
