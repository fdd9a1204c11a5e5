/*
 * Checks the home tab of the signed-in app: its cards, the notification bell and list, and how
 * read state and rights change what they show. Most tests go to //home and take the MainViewModel
 * from the MainPage found in the current page's logical tree. The notification tests add rows to
 * the server store or build their own feeds. They then compare NotificationCount with a count
 * taken earlier. Tests that change global state restore it in finally blocks or by signing in
 * again; this covers the rights in AppRights, the notification service's polling and the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using Newtonsoft.Json.Linq;
using SelroVik.Cards;
using SelroVik.Data;
using SelroVik.Pages;
using SelroVik.Pages.Notifications;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Notifications;
using Splat;
using Xamarin.Forms;
using Xunit;
using ZallaRa.Models;
using INotificationService = SelroVik.Services.Interface.INotificationService;

namespace SelroVik.Tests
{
    /// <summary>
    /// The home tab, its cards and the notifications, signed in to building 10.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class HomeTests
    {
        private readonly AppFixture _app;

        public HomeTests(AppFixture app)
        {
            // xUnit creates a new instance for each test, so every test starts signed in.
            _app = app;
            app.SignIn();
        }

        private MainViewModel Home()
        {
            _app.GoTo("//home");
            // The shell's current page may only contain MainPage, so Find searches beneath it. The
            // wait lasts until that page has a view model.
            AppFixture.WaitFor(() => Find<MainPage>(AppFixture.CurrentPage)?.ViewModel != null, "the home page");
            return AppFixture.Ui(() => Find<MainPage>(AppFixture.CurrentPage).ViewModel);
        }

        /// <summary>
        /// Does a depth-first search of the logical tree. It returns root when root is a T,
        /// otherwise the first match among the children in order, or null when there is none.
        /// </summary>
        private static T Find<T>(Element root) where T : Element =>
            root is T found ? found : ((IElementController)root).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

        [Fact]
        public void HomeListsTheCardsWithTheStandInsValues()
        {
            Home();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Lift maintenance"), "the announcement");
            // All the card values below are checked in one Screen snapshot, taken after the
            // announcement has appeared.
            var screen = AppFixture.Screen;
            Assert.Contains("Latest announcements", screen);
            Assert.Contains("Occupancy", screen);
            Assert.Contains("62", screen);
            Assert.Contains("Project kick-off", screen);
            Assert.Contains("Boardroom", screen);
            Assert.Contains("View building map", screen);
        }

        [Fact]
        public void TheMapCardOpensTheWholeBuildingMap()
        {
            Home();
            AppFixture.Tap("View building map");
            // The map card opens the search results page titled with the building map text, rather
            // than a detail page.
            AppFixture.WaitForPage<Pages.Search.SearchResultsPage>();
            Assert.Contains(ZallaRa.Resources.AppResources.Map_BuildingMap, AppFixture.Screen);
            AppFixture.Back();
        }

        [Fact]
        public void TheBellListsTheNotificationsByTypeAndOneOpenedIsRead()
        {
            var home = Home();
            // Opens the list through the bell's command instead of a tap.
            AppFixture.Ui(() => home.ShowNotificationsCommand.Execute(null));
            AppFixture.WaitForPage<NotificationListPage>();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Fire alarm test"), "the notifications");
            // The unread count is read once the list has loaded, and the final check compares
            // against it.
            var unread = AppFixture.Ui(() => home.NotificationCount);

            // Tapping the Safety type filters the list, so Lift maintenance no longer shows.
            AppFixture.Tap("Safety");
            var screen = AppFixture.Screen;
            Assert.DoesNotContain("Lift maintenance", screen);
            AppFixture.Choose("Fire alarm test");
            AppFixture.WaitForPage<NotificationDetailPage>();
            Assert.Contains("No need to leave the building.", AppFixture.Screen);
            AppFixture.Back();
            // Opening the detail marks the notification read. After two Backs, home's count must
            // be exactly one lower.
            AppFixture.Back();

            AppFixture.WaitFor(() => home.NotificationCount == unread - 1, "one notification fewer unread");
        }

        [Fact]
        public void PollingPicksUpANotificationAddedOnTheServer()
        {
            var home = Home();
            // The app's registered notification service, whose polling the test restarts below.
            var feed = Locator.Current.GetService<INotificationService>();
            var unread = AppFixture.Ui(() => home.NotificationCount);
            var added = new JObject
            {
                ["Notification_Id"] = 901, ["Node_Id"] = 10, ["Classification"] = "Safety", ["Notification_Title"] = "Evacuation drill",
                ["Notification_Short_Message"] = "Today at noon", ["Available_From"] = DateTime.UtcNow.AddMinutes(-1), ["Expiry_Date"] = DateTime.UtcNow.AddDays(1)
            };
            // The row for notification 901 is for node 10, became available a minute ago and
            // expires tomorrow, so it counts as a current notification.
            _app.Server.Store.List("Notifications").Add(added);
            try
            {
                // The second argument is refreshSeconds, as in the interface Feed implements. A
                // value of 1 lets the new row arrive quickly.
                AppFixture.Ui(() => feed.Start(10, 1));
                AppFixture.WaitFor(() => home.NotificationCount == unread + 1 && AppFixture.Screen.Contains("Evacuation drill"), "the new notification");
            }
            finally
            {
                added.Remove();
                // After the row is removed, polling restarts without an interval. The count must
                // fall back to its earlier value, so a notification gone from the server must also
                // leave the app.
                AppFixture.Ui(() => feed.Start(10));
                AppFixture.WaitFor(() => home.NotificationCount == unread, "the notification gone");
            }
        }

        /// <summary>A feed the test fills itself.</summary>
        private class Feed : INotificationService
        {
            /// <summary>
            /// The cache is keyed by each item's Id, so AddOrUpdate with an Id already present
            /// replaces that item.
            /// </summary>
            public SourceCache<NotificationItemViewModel, int> Items { get; } = new SourceCache<NotificationItemViewModel, int>(x => x.Id);
            public IObservable<IChangeSet<NotificationItemViewModel, int>> Connect() => Items.Connect();
            /// <summary>
            /// Start, Stop, SetRead and ForceRefresh do nothing, so a card only sees the changes
            /// the test makes to Items.
            /// </summary>
            public void Start(int nodeid, int refreshSeconds = 60) { }
            public void Stop() { }
            public Task SetRead(int id) => Task.CompletedTask;
            public Task ForceRefresh() => Task.CompletedTask;
        }

        private static void Grant(string widgets, string notifications)
        {
            var group = new AppRightsGroupModel();
            // First sets every property of the group to an empty list, then grants one widget and
            // one notifications right. Roamer is the only group in the rights.
            foreach (var area in typeof(AppRightsGroupModel).GetProperties())
                area.SetValue(group, new List<string>());
            group.Widgets.Add(widgets);
            group.Notifications.Add(notifications);
            AppRights.SetRights(new AppRightsModel { Roamer = group });
        }

        /// <summary>
        /// Available_From lies id minutes in the past, so higher ids are older. For example, item 2
        /// is one minute older than item 1.
        /// </summary>
        private static NotificationItemViewModel Item(int id, string type) =>
            new NotificationItemViewModel(new NotificationModel { Notification_Id = id, Classification = type, Available_From = DateTime.UtcNow.AddMinutes(-id) });

        [Fact]
        public void CardsShowOnlyWhenTheirRightsAllowAndAnnouncementsOnlyForBuildingOrSafetyNews()
        {
            var feed = new Feed();
            // The feed starts with only a Visitors item, which is neither building nor safety
            // news.
            feed.Items.AddOrUpdate(Item(1, "Visitors"));
            var announcements = AppFixture.Ui(() => new AnnouncementsCard(feed));
            try
            {
                Grant("Map", "View");
                // With only the Map widget granted, the map card shows while the KPI card and the
                // announcements card stay hidden.
                Assert.True(new BuildingMapCard().IsCardVisible);
                Assert.False(new BuildingKPIsCard().IsCardVisible);
                Assert.False(announcements.IsCardVisible);

                Grant("AnnouncementsOrSafetyPrecautionCard", "View");
                // The announcements right alone is not enough while the feed holds only the
                // Visitors item.
                Assert.False(announcements.IsCardVisible);
                // The item's type is lowercase safety, yet it must still make the card visible and
                // become the card's notification, id 2.
                feed.Items.AddOrUpdate(Item(2, "safety"));
                AppFixture.WaitFor(() => announcements.IsCardVisible, "the announcement");
                Assert.Equal(2, announcements.Notification.Id);

                Grant("AnnouncementsOrSafetyPrecautionCard", "None");
                // With Notifications set to None, the card hides even though the safety item is
                // still in the feed.
                Assert.False(announcements.IsCardVisible);
            }
            finally
            {
                // Building 10's rights: all of them.
                AppRights.CreateFullAccess();
            }
        }

        [Fact]
        public async Task AReadNotificationStaysReadInTheCache()
        {
            // Empties the notifications cache first, so no read state from earlier tests is
            // carried in.
            await new CacheDatabase().ClearNotificationsAsync();
            var now = DateTime.UtcNow;
            // Counts node 10's current notifications in the store: available by now and not yet
            // expired. This is how many a fresh cache should show as unread.
            var current = _app.Server.Store.Items("Notifications")
                .Count(n => (int)n["Node_Id"] == 10 && (DateTime)n["Available_From"] <= now && (DateTime)n["Expiry_Date"] > now);

            var first = new NotificationService();
            // The new service is passed as the second constructor argument, so home's
            // NotificationCount follows that service.
            var home = AppFixture.Ui(() => new MainViewModel(null, first));
            first.Start(10);
            try
            {
                AppFixture.WaitFor(() => home.NotificationCount == current, "every notification unread");
                // Marks 803 read; the expected drop by one below depends on 803 being one of the
                // current notifications.
                await first.SetRead(803);
            }
            finally
            {
                // Polling stops before a second service starts over the same cache.
                first.Stop();
            }

            // A new feed over the same cache still knows it was read.
            var second = new NotificationService();
            var unread = -1;
            // Recounts the unread items on every change of the second feed. The value -1 means no
            // count has arrived yet.
            using (second.Connect().Filter(x => !x.IsRead).QueryWhenChanged(x => x.Count).Subscribe(count => unread = count))
            {
                second.Start(10);
                AppFixture.WaitFor(() => unread == current - 1, "the read one still read");
                second.Stop();
            }
        }

        [Fact]
        public void TheBellShowsAsSoonAsTheSignInHasSelectedTheBuilding()
        {
            // Logs out with false. The returned task is discarded, and the test waits for the
            // login page instead.
            AppFixture.Ui(() => _ = _app.App.LogOut(false));
            AppFixture.WaitForPage<Pages.Login.LoginPage>();
            // As at a start: no building's rights are set before the sign-in selects one.
            AppRights.SetRights(null);
            _app.SignIn();
            AppFixture.WaitFor(() => Find<MainPage>(AppFixture.CurrentPage)?.ViewModel != null, "the home page");
            var bell = AppFixture.Ui(() => Find<MainPage>(AppFixture.CurrentPage).FindByName<View>("notificationButton"));
            // The bell, found by its name notificationButton in MainPage, must become visible
            // after the sign-in alone, with no further navigation.
            AppFixture.WaitFor(() => bell.IsVisible, "the bell");
        }
    }
}
