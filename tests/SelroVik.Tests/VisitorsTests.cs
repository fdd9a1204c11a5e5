/*
 * Drives the visitors pages of the signed-in app by route, tap, swipe and typing, and checks both
 * the text on screen and the visit records the server's store ends up with. Visitors opens the
 * active list and waits until it is filled and idle, Find digs controls out of the current page's
 * logical tree, and Visit reads one record by its Visit_Id. Tests that change shared platform
 * settings, the alert answer or the visit rights, put them back in a finally block so the tests
 * after them are not affected.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelroVik.Pages.Visitors;
using SelroVik.ViewModels.Visitors;
using Syncfusion.ListView.XForms;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.Tests
{
    /// <summary>
    /// The visitors of building 10 against the API stand-in's: the lists, approving and denying, amending and
    /// cancelling, checking in and out and registering.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class VisitorsTests
    {
        private readonly AppFixture _app;

        public VisitorsTests(AppFixture app)
        {
            _app = app;
            app.SignIn();
        }

        /// <summary>
        /// Depth-first search of the logical tree: the root itself if it is a T, otherwise the
        /// first match found under its children in order, or null when there is none.
        /// </summary>
        private static T Find<T>(Element root) where T : Element =>
            root is T found ? found : ((IElementController)root).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

        /// <summary>The visitors tab on its active visitors, once they are listed.</summary>
        private VisitorsViewModel Visitors()
        {
            _app.GoTo("//visitors?tab=0");
            // The view model is the binding context of the MyVisitorsView found in the current
            // page, looked up through AppFixture.Ui.
            var visitors = AppFixture.Ui(() => (VisitorsViewModel)Find<MyVisitorsView>(AppFixture.CurrentPage).BindingContext);
            // Needs at least one active visitor and no load in progress; a list that ends up empty
            // would keep this waiting.
            AppFixture.WaitFor(() => visitors.ActiveVisitors.Count > 0 && !visitors.IsBusy, "the visitors");
            AppFixture.Pump();
            return visitors;
        }

        /// <summary>
        /// The stored visit record with this Visit_Id in the Visitors collection, read after each
        /// action to see what the app sent.
        /// </summary>
        private JObject Visit(string id) => _app.Server.Store.Find("Visitors", null, "Visit_Id", id);

        [Fact]
        public void TheVisitorsAreListedByState()
        {
            Visitors();
            Assert.Contains("Ana Silva", AppFixture.Screen);
            Assert.DoesNotContain("Dev Rao", AppFixture.Screen);

            AppFixture.Tap(AppResources.Visitors_CancelledDenied);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Dev Rao"), "the cancelled visitor");
            Assert.Contains("Cancelled", AppFixture.Screen);
            Assert.DoesNotContain("Ana Silva", AppFixture.Screen);

            // The chosen list is still shown when the tab is left and shown again.
            _app.GoTo("//home");
            // This route has no tab parameter, so only the kept choice can select the cancelled
            // and denied list.
            _app.GoTo("//visitors");
            Assert.Contains("Dev Rao", AppFixture.Screen);
            Assert.DoesNotContain("Ana Silva", AppFixture.Screen);
        }

        [Fact]
        public void AnApprovedVisitorIsApprovedAndADeniedOneMovesToTheDeniedList()
        {
            var visitors = Visitors();
            var list = AppFixture.Ui(() => Find<SfListView>(Find<MyVisitorsView>(AppFixture.CurrentPage)));
            Assert.Contains("Label: Awaiting approval", AppFixture.Screen);
            // Swiping right on V-3003 uncovers the approve action, whose text comes from the
            // localization manager; the store must then hold the Approved status.
            AppFixture.Ui(() => list.SwipeItem(visitors.ActiveVisitors.Single(v => v.Visit_Id == "V-3003"), SwipeDirection.Right));
            AppFixture.Tap(LocalizationResourceManager.Current["Swipe_Approve"]);
            AppFixture.WaitFor(() => (string)Visit("V-3003")["Visit_Status"] == "Approved", "the approval");

            // A left swipe on V-3006 uncovers deny; once denied it leaves the active list, and
            // with V-3003 already approved no visitor still awaits approval.
            AppFixture.Ui(() => list.SwipeItem(visitors.ActiveVisitors.Single(v => v.Visit_Id == "V-3006"), SwipeDirection.Left));
            AppFixture.Tap(AppResources.Swipe_Deny);
            AppFixture.WaitFor(() => visitors.ActiveVisitors.All(v => v.Visit_Id != "V-3006"), "the denied visitor gone");
            Assert.DoesNotContain("Awaiting approval", AppFixture.Screen);
            AppFixture.Tap(AppResources.Visitors_CancelledDenied);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Finn Walsh") && AppFixture.Screen.Contains("Denied"), "the denied visitor listed");
        }

        [Fact]
        public void AnAmendedVisitKeepsItsChangeAndACancelledOneShowsCancelled()
        {
            Visitors();
            AppFixture.Choose("Grace Okafor");
            AppFixture.WaitForPage<AmendVisitorPage>();
            // The entry at index 2 takes the company, as the Visitor_Company check below shows.
            AppFixture.Type("Okafor and Sons", 2);
            // The arrival time is picked through an alert answered with 14:30; the answer is reset
            // in finally so later alerts go unanswered.
            HeadlessPlatform.AnswerAlert = alert => "14:30";
            try { AppFixture.Tap(AppResources.Visitors_ArrivalTime); } finally { HeadlessPlatform.AnswerAlert = null; }
            AppFixture.Tap(AppResources.Visitors_Update);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is AmendVisitorPage), "the list again");
            Assert.Equal("Okafor and Sons", (string)Visit("V-3007")["Visitor_Company"]);
            // The stored start is converted to local time before its time of day is compared with
            // the 14:30 entered.
            Assert.Equal(new TimeSpan(14, 30, 0), ((DateTime)Visit("V-3007")["Visit_Start_Date"]).ToLocalTime().TimeOfDay);

            AppFixture.Choose("Grace Okafor");
            AppFixture.WaitForPage<AmendVisitorPage>();
            // Opened again, the same visit is cancelled from the amend page and must then appear
            // on the cancelled and denied list with status Cancelled.
            AppFixture.Tap(AppResources.Visitors_Cancel);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is AmendVisitorPage), "the list again");
            AppFixture.Tap(AppResources.Visitors_CancelledDenied);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Grace Okafor"), "the cancelled visit listed");
            Assert.Equal("Cancelled", (string)Visit("V-3007")["Visit_Status"]);
        }

        [Fact]
        public void AVisitorCheckedInThenOutShowsEachState()
        {
            _app.GoTo("//scan/visitorcheckin?id=V-3001");
            AppFixture.WaitForPage<CheckinVisitorPage>();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Silva"), "the visitor");

            AppFixture.Tap(AppResources.Visitors_CheckIn);
            // Button texts appear in square brackets in the screen text, so this waits for the
            // check-out button itself, not just the word.
            AppFixture.WaitFor(() => AppFixture.Screen.Contains($"[{AppResources.Visitors_CheckOut}]"), "the check-out button");
            Assert.Equal("Checked in", (string)Visit("V-3001")["Visit_Status"]);

            AppFixture.Tap(AppResources.Visitors_CheckOut);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains($"[{AppResources.Visitors_CheckIn}]"), "the check-in button");
            Assert.Equal("Checked out", (string)Visit("V-3001")["Visit_Status"]);
        }

        [Fact]
        public void ARegisteredVisitorIsListed()
        {
            Visitors();
            AppFixture.Tap(AppResources.Visitors_AddNew);
            AppFixture.WaitForPage<AddVisitorPage>();
            // The four entries, by index, take first name, last name, company and email; the same
            // button text then submits the form.
            AppFixture.Type("Hana", 0);
            AppFixture.Type("Ito", 1);
            AppFixture.Type("Ito Design", 2);
            AppFixture.Type("hana.ito@design.example", 3);
            AppFixture.Tap(AppResources.Visitors_AddNew);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Hana Ito"), "the new visitor listed");
        }

        [Fact]
        public void NoIdOrAnUnknownIdSaysVisitorNotFound()
        {
            foreach (var route in new[] { "//scan/visitorcheckin", "//scan/visitorcheckin?id=V-9999" })
            {
                // The alert count is taken before each route so the wait looks for a new alert,
                // not one left from the previous pass.
                var alerts = HeadlessPlatform.Alerts.Count;
                _app.GoTo(route);
                AppFixture.WaitFor(() => HeadlessPlatform.Alerts.Count > alerts, "an alert");
                Assert.Equal("Visitor Not Found", AppFixture.LastAlert.Title);
                AppFixture.WaitFor(() => !(AppFixture.CurrentPage is CheckinVisitorPage), "the way back");
            }
        }

        [Fact]
        public void TheRightsHideUpdateAndCancel()
        {
            // Only CORE_VIS rights are granted, under which the amend page must show neither
            // Update nor Cancel.
            AppRights.SetVisitRights(new[] { "CORE_VIS" });
            try
            {
                // The page is pushed directly with a bare view model for V-3005, on the UI thread;
                // the push task is discarded and the page is waited for instead.
                AppFixture.Ui(() => _ = Shell.Current.Navigation.PushAsync(new AmendVisitorPage(new VisitorViewModel(new VisitModel { Visit_Id = "V-3005" }))));
                AppFixture.WaitForPage<AmendVisitorPage>();
                Assert.DoesNotContain($"[{AppResources.Visitors_Update}]", AppFixture.Screen);
                Assert.DoesNotContain($"[{AppResources.Visitors_Cancel}]", AppFixture.Screen);
            }
            finally
            {
                // Full rights are restored and the page popped even if an assert fails, so later
                // tests run with full rights.
                AppRights.SetVisitRights(new[] { "Full" });
                AppFixture.Back();
            }
        }
    }
}
