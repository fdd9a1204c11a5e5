/*
 * Exercises the app shell on the headless platform: routing by path and by roamer URI, parsing of
 * rights, switching buildings including a refused one, the drawer's pages and accounts, failed
 * diagnostics and error popups. Each test signs in through ShowShell, then either calls the App's
 * static members on the UI thread and pumps or waits for the result, or taps through the fixture.
 * Rights, the selected building, the API setting and the drawer are shared by every test using the
 * fixture, so tests that change them put them back before leaving, in finally blocks or with a
 * closing call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.DEBUG.Pages;
using SelroVik.Data.Entities;
using SelroVik.Pages;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Faults;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Preferences;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Faults;
using SelroVik.Views;
using Syncfusion.ListView.XForms;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    /// <summary>
    /// The app core on the headless platform: routes, rights, building switch and error popups.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class CoreTests
    {
        private readonly AppFixture _fixture;

        public CoreTests(AppFixture fixture)
        {
            // Unlike the catering tests, signing in is left to each test through ShowShell.
            _fixture = fixture;
        }

        private App ShowShell()
        {
            _fixture.SignIn();
            return _fixture.App;
        }

        /// <summary>
        /// Runs the function on the UI thread and hands back its result.
        /// </summary>
        private static T Ui<T>(Func<T> func) => HeadlessPlatform.RunOnUiThread(func);

        /// <summary>
        /// Depth first over logical children: the root itself if it is a T, otherwise the first
        /// match in child order, or null when nothing matches.
        /// </summary>
        private static T Find<T>(Element root) where T : Element =>
            root is T found ? found : ((IElementController)root).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

        [Fact]
        public void AbsoluteRoutesSelectTheirTabAndSubTabThenOpenThePage()
        {
            var app = ShowShell();
            var routes = new List<string>();
            var subTabs = new List<(string, string)>();
            // The handlers are kept in locals so the finally block can take them off the static
            // events again; left on, they would keep collecting routes during later tests.
            EventHandler<string> onRoute = (s, route) => routes.Add(route);
            EventHandler<(string, string)> onSubTab = (s, tab) => subTabs.Add(tab);
            AppContainer.TabRouteChanged += onRoute;
            AppContainer.SubTabChanged += onSubTab;
            try
            {
                // The returned task is discarded; PumpUntilIdle runs the queued UI work so the
                // navigation has finished before the events are checked.
                HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//tasks?tab=alltasks", true));
                HeadlessPlatform.PumpUntilIdle();
                Assert.Equal("tasks", routes.Last());
                // The tab query parameter becomes the sub-tab, reported with its tab as a pair.
                Assert.Equal(("tasks", "alltasks"), subTabs.Last());

                // In a roamer URI the host names the tab and the path the page to push, here a
                // booking's detail.
                HeadlessPlatform.RunOnUiThread(() => _ = App.NavigateByURI(new Uri("roamer://bookings/booking?id=B-1002")));
                HeadlessPlatform.PumpUntilIdle();
                Assert.Equal("bookings", routes.Last());
                Assert.IsType<BookingDetailPage>(Ui(() => app.MainPage.Navigation.NavigationStack.Last()));
            }
            finally
            {
                AppContainer.TabRouteChanged -= onRoute;
                AppContainer.SubTabChanged -= onSubTab;
            }
        }

        [Fact]
        public void TheMoreLinkOpensTheListOfTheMoreItems()
        {
            ShowShell();
            HeadlessPlatform.RunOnUiThread(() => _ = App.NavigateByURI(new Uri("roamer://home/more")));
            AppFixture.WaitForPage<MorePage>();
            Assert.Contains("Label: Visitors", AppFixture.Screen);
            // Going back leaves the shell on its tab for the tests that follow.
            AppFixture.Back();
        }

        [Fact]
        public async Task SetRightsTakesExactNamesAndNeedsAWidgetRight()
        {
            ShowShell();
            var group = new AppRightsGroupModel();
            // Every area starts as an empty list, so the assertions depend only on the names added
            // next.
            foreach (var area in typeof(AppRightsGroupModel).GetProperties())
                area.SetValue(group, new List<string>());
            // Only exactly written names count: QuickSearch is granted, scanner in lower case is
            // not, and the unknown name is ignored without making SetRights fail.
            group.Widgets.AddRange(new[] { "QuickSearch", "scanner", "NoSuchRight" });
            group.Bookings.Add("ViewIfReceiver");

            Assert.True(AppRights.SetRights(new AppRightsModel { Roamer = group }));
            Assert.True(AppRights.CheckRight(WidgetsRights.QuickSearch));
            Assert.False(AppRights.CheckRight(WidgetsRights.Scanner));
            Assert.True(AppRights.CheckRight(BookingRights.ViewIfReceiver));
            Assert.False(AppRights.CheckRight(BookingRights.BookSpace));

            // With no widget right the set is refused, as is a null model; after the refusal
            // ViewIfReceiver is no longer granted.
            group.Widgets.Clear();
            Assert.False(AppRights.SetRights(new AppRightsModel { Roamer = group }));
            Assert.False(AppRights.SetRights(null));
            Assert.False(AppRights.CheckRight(BookingRights.ViewIfReceiver));

            // The rights are the whole app's: the signed-in building's go back for the tests after this one.
            Assert.True(AppRights.SetRights((await IBSSAPIService.GetAppRightsAsync(BuildingService.Instance.SelectedBuilding.BuildingId)).Model));
        }

        [Fact]
        public async Task SwitchingBuildingLoadsItsRightsAndARefusedBuildingSignsOut()
        {
            var app = ShowShell();

            HeadlessPlatform.RunOnUiThread(() => _ = App.ChangeBuilding(10));
            // ChangeBuilding runs on the UI thread, so the test polls until the selected building
            // has changed.
            Assert.True(HeadlessPlatform.WaitFor(() => BuildingService.Instance.SelectedBuilding?.BuildingId == 10));
            Assert.True(AppRights.CheckRight(WidgetsRights.QuickSearch));

            // Building 20 grants no rights: the popup says so, the building stays, and accepting signs out.
            HeadlessPlatform.RunOnUiThread(() => _ = App.ChangeBuilding(20));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is DefaultPopup));
            Assert.Equal(10, BuildingService.Instance.SelectedBuilding.BuildingId);
            HeadlessPlatform.RunOnUiThread(() =>
            {
                // The popup's first button is the one that accepts and signs out; SendClicked
                // presses it as a tap would.
                var restart = ((Layout)((Frame)((DefaultPopup)HeadlessPlatform.CurrentPage).Content).Content).Children.OfType<Button>().First();
                ((IButtonController)restart).SendClicked();
            });
            // Signing out replaces the shell as the main page.
            Assert.True(HeadlessPlatform.WaitFor(() => !(app.MainPage is AppShell)));
        }

        [Fact]
        public void TheDrawersPreferencesListThePreferencePagesAndInADebugBuildTheDebugPages()
        {
            ShowShell();
            _fixture.GoTo("//home");
            AppFixture.Ui(() => ((AppShell)Shell.Current).ToggleDrawer(true));
            AppFixture.Tap(AppResources.UserPreferences);
            AppFixture.WaitForPage<PreferencesPage>();
            // Each entry is opened, its page type checked, and the test goes back to the
            // preferences list before the next.
            foreach (var (entry, page) in new[] { (AppResources.Building_Header, typeof(BuildingPreferencesPage)),
                (AppResources.UserPreferences_CalendarSync, typeof(CalendarIntegrationPage)), (AppResources.Preferences_Cards, typeof(CardsPreferencesPage)),
                (AppResources.Env_Header, typeof(EnvironmentalPreferencesPage)), (AppResources.Diagnostics_Header, typeof(DiagnosticsPreferencesPage)),
                ("DEBUG", typeof(DEBUGSettingsPage)) })
            {
                AppFixture.Tap(entry);
                AppFixture.WaitFor(() => page.IsInstanceOfType(AppFixture.CurrentPage), page.Name);
                AppFixture.Back();
                AppFixture.WaitForPage<PreferencesPage>();
            }

            // The DEBUG page's fault link hands its space to the fault page.
            AppFixture.Tap("DEBUG");
            AppFixture.WaitForPage<DEBUGSettingsPage>();
            AppFixture.Tap("FaultsPage");
            var faults = AppFixture.WaitForPage<ReportFaultTypePage>();
            Assert.Equal("15_GF-SC-R004", ((FaultsViewModel)faults.BindingContext).SpaceId);
            // Returns to home so the next test does not start on the fault page.
            _fixture.GoTo("//home");
        }

        [Fact]
        public async Task ABuildingRefusedInTheDrawerIsNotKeptAsTheLastChosen()
        {
            ShowShell();
            AppFixture.Ui(() => ((AppShell)Shell.Current).ToggleDrawer(true));
            AppFixture.Tap("Riverside Court");
            AppFixture.WaitFor(() => AppFixture.CurrentPage is DefaultPopup, "the no-rights popup");
            // Back dismisses the refusal popup.
            AppFixture.Back();
            try
            {
                Assert.Equal(10, BuildingService.Instance.SelectedBuilding.BuildingId);
                Assert.Equal(10, App.LastSelectedBuildingId);
                // The stored subscription must keep building 10 too, not only the value held in
                // memory.
                Assert.Equal(10, (await App.Database.ReadSubscriptionAsync(App.ActiveSubscription.Entity.Id)).LastSelectedBuildingId);
            }
            finally
            {
                // The refused building's check took the rights away; choosing building 10 again brings them back.
                AppFixture.Ui(() => _ = App.ChangeBuilding(10));
                // Polls until building 10's rights are loaded again, since later tests need
                // QuickSearch.
                AppFixture.WaitFor(() => AppRights.CheckRight(WidgetsRights.QuickSearch), "building 10's rights");
            }
        }

        [Fact]
        public async Task AnAccountSwipedInTheDrawerIsDeleted()
        {
            ShowShell();
            // A second account is saved to the database and then added to the app's list on the UI
            // thread, so the drawer shows it.
            var other = new SubscriptionViewModel(new SubscriptionEntity { ApiCode = "other-tenant", Name = "Other tenant", Username = "sam@other.example" });
            await App.Database.CreateOrUpdateSubscriptionAsync(other.Entity);
            AppFixture.Ui(() => App.Subscriptions.Add(other));
            AppFixture.Ui(() => ((AppShell)Shell.Current).ToggleDrawer(true));
            var accounts = AppFixture.Ui(() => Find<NavigationMenuView>(AppFixture.CurrentPage).FindByName<SfListView>("subscriptionList"));

            // SwipeItem reports whether the swipe happened; a left swipe reveals the delete
            // action.
            Assert.True(AppFixture.Ui(() => accounts.SwipeItem(other, SwipeDirection.Left)));
            AppFixture.Tap(AppResources.Swipe_Delete);
            AppFixture.WaitFor(() => !App.Subscriptions.Contains(other), "the account gone");
            // Deleting removes the stored subscription as well as the drawer entry.
            Assert.Null(await App.Database.ReadSubscriptionAsync(other.Entity.Id));
            AppFixture.Ui(() => ((AppShell)Shell.Current).ToggleDrawer(false));
        }

        [Fact]
        public void ADiagnosticsCheckWhoseCallFailsShowsFailed()
        {
            ShowShell();
            // The current API setting is kept so the finally block can restore it for later tests.
            var api = Environment.GetEnvironmentVariable(IBSSAPIService.ApiUrlSetting);
            var page = AppFixture.Ui(() => new DiagnosticsPerformanceTestPage());
            AppFixture.Ui(() => _ = Shell.Current.Navigation.PushAsync(page));
            AppFixture.WaitForPage<DiagnosticsPerformanceTestPage>();
            // The API is out of reach.
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, "https://127.0.0.1:1/{code}");
            try
            {
                AppFixture.Tap(AppResources.Diagnostics_RunTests);
                AppFixture.WaitFor(() => page.ViewModel.Tests.All(t => t.IsFailed), "every check failed");
            }
            finally
            {
                Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, api);
            }
            // Each check shows its own Failed label, so the count of those lines equals the number
            // of checks.
            Assert.Equal(page.ViewModel.Tests.Count, AppFixture.Screen.Split('\n').Count(l => l.Trim() == "Label: Failed"));
            AppFixture.Back();
        }

        [Fact]
        public void AnErrorResponseShowsItsPopup()
        {
            ShowShell();
            // A 404 response with a warning popup maps to the not-found message checked next.
            HeadlessPlatform.RunOnUiThread(() => _ = App.HandleError(new ResponseModel { StatusCode = HttpStatusCode.NotFound }, PopupType.Warning));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is DefaultPopup));
            Assert.Contains("This item could not be found.", HeadlessPlatform.DescribeScreen());
            // Going back dismisses the popup.
            AppFixture.Back();
        }
    }
}
