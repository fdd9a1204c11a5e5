/*
 * Exercises the tasks tab with task records the tests add directly to the server store, checking
 * both the screen and the store after each action. AddTask appends an open fault whose type name
 * carries a fresh id, and that name is the text tests look for. Task finds the record again to
 * read its owner or status. ShowTasks re-enters the chosen sub-tab, waits for the list view model
 * to stop being busy and returns the list, so Item can hand a task's view model to long presses.
 * Each test signs in through the constructor.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelroVik.Pages.Tasks;
using SelroVik.ViewModels.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;
using static SelroVik.Tests.AppFixture;

namespace SelroVik.Tests
{
    /// <summary>
    /// The tasks tab: my tasks and open tasks, taking tasks, a task's detail, resolving and cancelling it.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class TasksTests
    {
        private readonly AppFixture _app;

        public TasksTests(AppFixture app)
        {
            _app = app;
            _app.SignIn();
        }

        /// <summary>A new open fault on desk 1.12, the owner's (null: nobody's); its type names it on screen.</summary>
        private string AddTask(string owner)
        {
            var store = _app.Server.Store;
            // Putting the NextId value in the type name and description lets each test find its
            // own task among tasks other tests left in the store.
            var id = store.NextId();
            store.List("Tasks").Add(new JObject
            {
                ["Task_Id"] = id, ["Task_Type_Name"] = $"Fault {id}", ["Task_Category_Name"] = "Lighting", ["Task_Status"] = "Open",
                ["Task_Description"] = $"Light out {id}", ["Task_Due_Date"] = DateTime.UtcNow.AddHours(5), ["Task_Priority"] = 0,
                ["Task_Owner"] = owner, ["Node_Id"] = 12, ["Space_Id"] = "HP-1-D12", ["Space_Name"] = "Desk 1.12", ["Meta_Loc_Zone"] = "West"
            });
            return $"Fault {id}";
        }

        /// <summary>
        /// Single throws if no task, or more than one task, has this type name.
        /// </summary>
        private JObject Task(string name) => _app.Server.Store.Items("Tasks").Single(t => (string)t["Task_Type_Name"] == name);

        /// <summary>Opens the tasks tab on the sub-tab (mytasks, alltasks), which lists the tasks afresh; returns its list.</summary>
        private SfListView ShowTasks<TView>(string tab) where TView : View
        {
            // Going to home first makes the tasks route a fresh navigation even when the tasks tab
            // is already showing.
            _app.GoTo("//home");
            _app.GoTo("//tasks?tab=" + tab);
            // The page must hold exactly one view of the requested type.
            var view = Ui(() => CurrentPage.Descendants().OfType<TView>().Single());
            WaitFor(() => !((TaskListViewModel)view.BindingContext).IsBusy, "the tasks");
            return Ui(() => view.Descendants().OfType<SfListView>().Single());
        }

        /// <summary>
        /// Finds the task's view model among the list's items by its type name, the same name
        /// AddTask returned.
        /// </summary>
        private static TaskViewModel Item(SfListView list, string name) =>
            Ui(() => ((IEnumerable)list.ItemsSource).Cast<TaskViewModel>().Single(t => t.Task_Type_Name == name));

        [Fact]
        public void MyTasksAndOpenTasksAreListed()
        {
            // Three tasks are added: one owned by the signed-in user, one with no owner and one
            // owned by another user.
            var mine = AddTask(Me);
            var open = AddTask(null);
            var others = AddTask("sam.patel@selrovik.example");

            ShowTasks<MyTasksView>("mytasks");
            Assert.Contains(mine, Screen);
            // An unowned task is not in my tasks; the other user's task shows in neither list.
            Assert.DoesNotContain(open, Screen);

            ShowTasks<OpenTasksView>("alltasks");
            Assert.Contains(open, Screen);
            Assert.DoesNotContain(mine, Screen);
            Assert.DoesNotContain(others, Screen);
        }

        [Fact]
        public void TakenOpenTasksMoveToMine()
        {
            var open = AddTask(null);
            var list = ShowTasks<OpenTasksView>("alltasks");
            // A long press starts selection with this task; Pump lets the screen update before the
            // counted action button is tapped.
            Ui(() => list.HoldItem(Item(list, open)));
            Pump();
            Tap("Add tasks (1)");

            // Taking the task must set its owner in the store to the signed-in user.
            WaitFor(() => (string)Task(open)["Task_Owner"] == Me, "the task taken");
            ShowTasks<MyTasksView>("mytasks");
            Assert.Contains(open, Screen);
        }

        [Fact]
        public void LongPressOnlyStartsSelectionWhenItIsOff()
        {
            var first = AddTask(null);
            var second = AddTask(null);
            var list = ShowTasks<OpenTasksView>("alltasks");
            var tasks = (OpenTasksViewModel)Ui(() => list.BindingContext);

            Ui(() => list.HoldItem(Item(list, first)));
            // The second long press comes while selection is already on, so it must not add the
            // second task.
            Ui(() => list.HoldItem(Item(list, second)));
            Pump();
            Assert.Equal(new[] { first }, tasks.SelectedTasks.Select(t => t.Task_Type_Name));
            Assert.Contains("Add tasks (1)", Screen);

            // Deselect tasks must turn selection mode off.
            Tap("Deselect tasks");
            Assert.False(tasks.IsSelectionEnabled);
        }

        [Fact]
        public void ATaskOpensWithItsDetail()
        {
            var mine = AddTask(Me);
            ShowTasks<MyTasksView>("mytasks");
            Choose(mine);

            WaitForPage<TaskDetailPage>();
            WaitFor(() => Screen.Contains(mine), mine);
            // The detail must show the task's description and its space's name.
            Assert.Contains("Label: Light out", Screen);
            Assert.Contains("Label: Desk 1.12", Screen);
            Back();
        }

        [Fact]
        public void AResolvedTaskLeavesMyListWithItsNotes()
        {
            var mine = AddTask(Me);
            ShowTasks<MyTasksView>("mytasks");
            Choose(mine);
            WaitForPage<TaskDetailPage>();
            WaitFor(() => Screen.Contains(mine), mine);
            // The first Done opens the resolve page; the second submits the notes typed there.
            Tap("Done");
            WaitForPage<ResolveTaskPage>();
            Type("Bulb replaced");
            Tap("Done");

            WaitFor(() => (string)Task(mine)["Task_Status"] == "Resolved", "the task resolved");
            Assert.Equal("Bulb replaced", (string)Task(mine)["Resolve_Notes"]);
            // After resolving, both the detail page and the resolve page must have closed.
            WaitFor(() => !(CurrentPage is TaskDetailPage || CurrentPage is ResolveTaskPage), "the task pages to close");
            Assert.DoesNotContain(mine, Screen);
        }

        [Fact]
        public void ACancelledTaskIsGone()
        {
            var open = AddTask(null);
            var id = (int)Task(open)["Task_Id"];
            // The detail opens straight from its route with the task's id and space, without going
            // through a list.
            _app.GoTo($"taskdetail?id={id}&sp=HP-1-D12");
            WaitForPage<TaskDetailPage>();
            WaitFor(() => Screen.Contains(open), open);
            // Cancelling must set the status in the store to Cancelled and drop the task from the
            // open list.
            Tap("Cancel");

            WaitFor(() => (string)Task(open)["Task_Status"] == "Cancelled", "the task cancelled");
            ShowTasks<OpenTasksView>("alltasks");
            Assert.DoesNotContain(open, Screen);
        }

        [Fact]
        public void ANonNumericIdSkipsTheLoad()
        {
            // With an id that is not a number, Task_Id stays 0 and the view model is never busy,
            // so no load takes place.
            _app.GoTo("taskdetail?id=abc&sp=HP-1-D12");
            var page = WaitForPage<TaskDetailPage>();
            var task = (TaskViewModel)Ui(() => page.BindingContext);
            Assert.Equal(0, task.Task_Id);
            Assert.False(task.IsBusy);
            Back();
        }
    }
}
