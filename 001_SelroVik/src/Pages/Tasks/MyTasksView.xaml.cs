/*
 * Code-behind for a task list that passes Syncfusion list selection gestures to a MyTasksViewModel
 * read from BindingContext. Outside selection mode, a tap opens the task's detail, and a long
 * press selects the held task. In selection mode, taps add tasks to the view model's selection and
 * deselections remove them. The handlers clear the list's own SelectedItems to keep it in step
 * with the view model.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using SelroVik.ViewModels.Tasks;
using SelroVik.Interface;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTasksView : ContentView, ITab
    {
        public string Key => "mytasks";

        public MyTasksView ()
        {
            InitializeComponent ();
        }

        private void TaskItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            // Expects BindingContext to be a MyTasksViewModel.
            MyTasksViewModel viewModel = BindingContext as MyTasksViewModel;

            // Only the first added item of each event is handled.
            var added = e.AddedItems.FirstOrDefault() as TaskViewModel;
            if (added != null) 
            {
                if (viewModel.IsSelectionEnabled)
                    viewModel.SelectTask(added);
                else 
                {
                    viewModel.ShowTaskDetailCommand.Execute(added);              
                    // Clears the list's highlight so the tapped row does not stay selected after
                    // its detail opens.
                    listview.SelectedItems.Clear();
                }
            }

            // Runs even when an item was added, so a single event can both select one task and
            // deselect another.
            TaskViewModel removed = e.RemovedItems.FirstOrDefault() as TaskViewModel;
            if (removed != null)
                viewModel.DeselectTask(removed);
        }

        void ClearSelection_Clicked(System.Object sender, System.EventArgs e)
        {
            MyTasksViewModel viewModel = BindingContext as MyTasksViewModel;
            viewModel.ClearSelection();
            listview.SelectedItems.Clear();
        }

        void RemoveTasks_Clicked(System.Object sender, System.EventArgs e)
        {
            listview.SelectedItems.Clear();
        }

        void Select_ItemHolding(System.Object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            MyTasksViewModel viewModel = BindingContext as MyTasksViewModel;
            
            if (!viewModel.IsSelectionEnabled) 
            {
                // The row is marked both in the list and in the view model.
                listview.SelectedItem = e.ItemData;
                
                var task = e.ItemData as TaskViewModel;
                viewModel.SelectTask(task);
            }
        }
    }
}
