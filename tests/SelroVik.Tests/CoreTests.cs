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
using SelroVik.Pages.Booking;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Preferences;
using SelroVik.Services;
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
            _fixture = fixture;
        }

        private App ShowShell()
        {
            _fixture.SignIn();
            return _fixture.App;
        }

        private static T Ui<T>(Func<T> func) => HeadlessPlatform.RunOnUiThread(func);

        [Fact]
        public void AbsoluteRoutesSelectTheirTabAndSubTabThenOpenThePage()
        {
            var app = ShowShell();
            var routes = new List<string>();
            var subTabs = new List<(string, string)>();
            EventHandler<string> onRoute = (s, route) => routes.Add(route);
            EventHandler<(string, string)> onSubTab = (s, tab) => subTabs.Add(tab);
            AppContainer.TabRouteChanged += onRoute;
            AppContainer.SubTabChanged += onSubTab;
            try
            {
                HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//tasks?tab=alltasks", true));
                HeadlessPlatform.PumpUntilIdle();
                Assert.Equal("tasks", routes.Last());
                Assert.Equal(("tasks", "alltasks"), subTabs.Last());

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
        public async Task SetRightsTakesExactNamesAndNeedsAWidgetRight()
        {
            ShowShell();
            var group = new AppRightsGroupModel();
            foreach (var area in typeof(AppRightsGroupModel).GetProperties())
                area.SetValue(group, new List<string>());
            group.Widgets.AddRange(new[] { "QuickSearch", "scanner", "NoSuchRight" });
            group.Bookings.Add("ViewIfReceiver");

            Assert.True(AppRights.SetRights(new AppRightsModel { Roamer = group }));
            Assert.True(AppRights.CheckRight(WidgetsRights.QuickSearch));
            Assert.False(AppRights.CheckRight(WidgetsRights.Scanner));
            Assert.True(AppRights.CheckRight(BookingRights.ViewIfReceiver));
            Assert.False(AppRights.CheckRight(BookingRights.BookSpace));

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
            Assert.True(HeadlessPlatform.WaitFor(() => BuildingService.Instance.SelectedBuilding?.BuildingId == 10));
            Assert.True(AppRights.CheckRight(WidgetsRights.QuickSearch));

            // Building 20 grants no rights: the popup says so, the building stays, and accepting signs out.
            HeadlessPlatform.RunOnUiThread(() => _ = App.ChangeBuilding(20));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is DefaultPopup));
            Assert.Equal(10, BuildingService.Instance.SelectedBuilding.BuildingId);
            HeadlessPlatform.RunOnUiThread(() =>
            {
                var restart = ((Layout)((Frame)((DefaultPopup)HeadlessPlatform.CurrentPage).Content).Content).Children.OfType<Button>().First();
                ((IButtonController)restart).SendClicked();
            });
            Assert.True(HeadlessPlatform.WaitFor(() => !(app.MainPage is AppShell)));
        }

        [Fact]
        public void TheDrawersPreferencesListThePreferencePagesAndInDebugModeTheDebugPages()
        {
            ShowShell();
            _fixture.GoTo("//home");
            AppFixture.Ui(() => ((AppShell)Shell.Current).ToggleDrawer(true));
            AppFixture.Tap(AppResources.UserPreferences);
            AppFixture.WaitForPage<PreferencesPage>();
            Assert.DoesNotContain("DEBUG", AppFixture.Screen);
            SharedGlobal.SetDebugMode(true);
            try
            {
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
            }
            finally
            {
                SharedGlobal.SetDebugMode(false);
                AppFixture.Back();
            }
        }

        [Fact]
        public void AnErrorResponseShowsItsPopup()
        {
            ShowShell();
            HeadlessPlatform.RunOnUiThread(() => _ = App.HandleError(new ResponseModel { StatusCode = HttpStatusCode.NotFound }, PopupType.Warning));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is DefaultPopup));
            Assert.Contains("This item could not be found.", HeadlessPlatform.DescribeScreen());
            AppFixture.Back();
        }
    }
}
