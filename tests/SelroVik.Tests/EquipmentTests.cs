/*
 * Drives the signed-in app's equipment detail and fault-reporting screens, then checks both what
 * they show and what reaches the server's store. Tests reach pages through routes or by running
 * view-model commands. They wait for a page type or for text on screen, then read the matching
 * JSON rows in _app.Server.Store through Equipment and NewTask. Rows a test adds to the store are
 * removed again in a finally block. Every test steps Back out of the pages it opened.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using SelroVik.Pages.Equipment;
using SelroVik.Pages.Faults;
using SelroVik.Pages.Popups;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Faults;
using SelroVik.ViewModels.Search.Favourite;
using Xunit;
using static SelroVik.Tests.AppFixture;

namespace SelroVik.Tests
{
    /// <summary>
    /// Equipment details (from a route and from favourites; a scanned code: ScanAndPreferencesTests), its favourite, and
    /// reporting a fault.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class EquipmentTests
    {
        /// <summary>
        /// The shared collection fixture, which holds the server whose Store the tests read and
        /// change.
        /// </summary>
        private readonly AppFixture _app;

        public EquipmentTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance of the class for each test, so this sign-in runs before
            // every test.
            _app.SignIn();
        }

        /// <summary>
        /// Returns the server-side row of one equipment, so a test can check what the app wrote to
        /// it, such as Equip_IsFavourite.
        /// </summary>
        private JObject Equipment(string id) => _app.Server.Store.Find("Equipment", null, "Equip_Id", id);

        /// <summary>
        /// Matches on both Space_Id and Task_Description. It returns null until the app's request
        /// has reached the store, which is why callers poll it inside WaitFor.
        /// </summary>
        private JObject NewTask(string spaceId, string description) =>
            _app.Server.Store.Items("Tasks").FirstOrDefault(t => (string)t["Space_Id"] == spaceId && (string)t["Task_Description"] == description);

        private static EquipmentDetailPage ShowsEquipment(string name)
        {
            // Requires both the page type and the name on screen, so a detail page that shows
            // other equipment, or none yet, does not count.
            WaitFor(() => CurrentPage is EquipmentDetailPage && Screen.Contains(name), name);
            return (EquipmentDetailPage)CurrentPage;
        }

        [Fact]
        public void EquipmentFromARouteShowsItsDetailsAndTogglesFavourite()
        {
            // The eq query names the equipment to show.
            _app.GoTo("equipmentdetail?eq=EQ-PA-03");
            var page = ShowsEquipment("Mobile screen 65\"");
            Assert.Contains("Label: HP-0103", Screen);
            Assert.Contains("Label: Ground Floor", Screen);
            // The same command both sets and clears the favourite, so running it twice must bring
            // the equipment back to where it started.
            var favourite = (ICommand)page.ViewModel.MakeFavourite;

            Ui(() => favourite.Execute(null));
            // Checks the view model and the server row together, so the toggle must reach the
            // store and not only the screen.
            WaitFor(() => page.ViewModel.IsFavourite && (bool)Equipment("EQ-PA-03")["Equip_IsFavourite"], "a favourite");
            Ui(() => favourite.Execute(null));
            // The second run must clear the favourite in both places, which leaves EQ-PA-03 as
            // other tests expect it.
            WaitFor(() => !page.ViewModel.IsFavourite && !(bool)Equipment("EQ-PA-03")["Equip_IsFavourite"], "no favourite");
            Back();
        }

        [Fact]
        public void AFavouriteEquipmentOpensItsDetails()
        {
            var favourites = Ui(() => new FavouriteEquipmentViewModel());
            Ui(() => _ = favourites.RefreshAsync());
            // RefreshAsync's task is discarded, so the test polls IsRefreshing and the list
            // instead of awaiting it.
            WaitFor(() => !favourites.IsRefreshing && favourites.FavouriteEquipment.Any(), "the favourite equipment");
            // Single fails unless EQ-HA-01 is among the favourites exactly once.
            var loop = favourites.FavouriteEquipment.Single(e => e.Equip_Id == "EQ-HA-01");

            // The command's Execute returns an observable here, and subscribing to it is what
            // makes the command run.
            Ui(() => favourites.ShowEquipmentDetail.Execute(loop).Subscribe());
            ShowsEquipment("Hearing loop kit");
            // The favourite_on icon shows that the detail page also knows this equipment is a
            // favourite.
            WaitFor(() => Screen.Contains("Icon: favourite_on"), "the favourite star");
            Back();

            // The star is right too when the favourites arrive before the equipment is known.
            var detail = Ui(() => new EquipmentDetailViewModel());
            Pump();
            // A bare detail view model that gets the favourite item only through UpdateEquipment
            // must still end with IsFavourite set.
            Ui(() => detail.UpdateEquipment(loop));
            Pump();
            Assert.True(detail.IsFavourite);
        }

        [Fact]
        public async System.Threading.Tasks.Task AnUnknownEquipmentIdShowsAnEmptyPageWithNoTasks()
        {
            _app.GoTo("equipmentdetail?eq=NO-SUCH-THING");
            // For an id with no equipment, the DefaultPopup warning comes first. The detail page
            // only becomes current after OK is tapped.
            WaitFor(() => CurrentPage is DefaultPopup, "the warning");
            Tap("OK");
            var page = WaitForPage<EquipmentDetailPage>();
            // With no equipment, the name and tag stay null, and LoadTasks yields an empty list.
            Assert.Null(page.ViewModel.EquipName);
            Assert.Null(page.ViewModel.EquipTag);
            Assert.Empty(await page.ViewModel.LoadTasks.Execute());
            Back();
        }

        [Fact]
        public void AFaultReportedFromEquipmentNamesTheEquipmentAndItsSpace()
        {
            _app.GoTo("equipmentdetail?eq=EQ-PA-01");
            ShowsEquipment("Portable projector");
            // Reporting walks three pages: category, problem and details. Continue on the last one
            // submits the report.
            Tap("Report a fault");
            WaitForPage<ReportFaultTypePage>();
            // Choose is only called once a category label is on screen.
            WaitFor(() => Screen.Contains("Cleaning"), "the categories");
            Choose("Equipment");
            WaitForPage<ReportFaultProblemPage>();
            Choose("Broken");
            WaitForPage<ReportFaultDetailsPage>();
            Type("Lens cracked");
            Tap("Continue");

            // The task is filed under HP-1-MR3, the space of EQ-PA-01, even though only the
            // equipment was opened.
            WaitFor(() => NewTask("HP-1-MR3", "Lens cracked") != null, "the new task");
            var task = NewTask("HP-1-MR3", "Lens cracked");
            Assert.Equal("EQ-PA-01", (string)task["Equip_Id"]);
            Assert.Equal("Equipment", (string)task["Task_Category_Name"]);
            Assert.Equal("Broken", (string)task["Task_Type_Name"]);
            // After submitting, the app returns to the equipment's detail page.
            ShowsEquipment("Portable projector");
            Back();
        }

        [Fact]
        public void ACategoryMustBeChosenToContinue()
        {
            _app.GoTo("faults?sp=HP-G-MR1");
            var page = WaitForPage<ReportFaultTypePage>();
            var next = (ICommand)((FaultsViewModel)page.BindingContext).ReportFaultsProblemPageCommand;
            // The command comes from the type page's binding context. With no category chosen yet,
            // it cannot run.
            Assert.False(Ui(() => next.CanExecute(null)));

            WaitFor(() => Screen.Contains("AV"), "the categories");
            Choose("AV");
            WaitForPage<ReportFaultProblemPage>();
            // The problem page lists the problems of the chosen AV category.
            Assert.Contains("Label: No sound", Screen);
            Back();
            // One Back leaves the problem page and the other leaves the type page.
            Back();
        }

        [Fact]
        public void TheEquipmentsOpenTasksShowOnItsPage()
        {
            // An open and a resolved task of the projector, and an open one of other equipment.
            var tasks = new[] { ("Lamp failure", "Open", "EQ-PA-01"), ("Overheating", "Resolved", "EQ-PA-01"), ("Flat battery", "Open", "EQ-PA-02") }
                .Select((t, i) => new JObject { ["Task_Id"] = 4901 + i, ["Task_Type_Name"] = t.Item1, ["Task_Status"] = t.Item2, ["Node_Id"] = 12,
                    ["Space_Id"] = "HP-1-MR3", ["Equip_Id"] = t.Item3, ["Task_Due_Date"] = DateTime.UtcNow.AddDays(1) }).ToList();
            // Adds the rows directly to the store's Tasks list, with ids 4901 to 4903 from 4901 +
            // i. Only the first row is both open and for EQ-PA-01.
            tasks.ForEach(_app.Server.Store.List("Tasks").Add);
            try
            {
                _app.GoTo("equipmentdetail?eq=EQ-PA-01");
                ShowsEquipment("Portable projector");
                // The test waits for the open task first, so the DoesNotContain checks run against
                // a loaded list and not an empty one.
                WaitFor(() => Screen.Contains("Lamp failure"), "the open task");
                Assert.DoesNotContain("Overheating", Screen);
                Assert.DoesNotContain("Flat battery", Screen);
                Back();
            }
            finally
            {
                // JToken.Remove detaches each row from its parent list, which restores the store
                // for later tests.
                tasks.ForEach(t => t.Remove());
            }
        }
    }
}
