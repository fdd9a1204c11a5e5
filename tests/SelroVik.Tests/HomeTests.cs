using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DynamicData;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.Cards;
using SelroVik.Data;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Services;
using INotificationService = SelroVik.Services.Interface.INotificationService;

namespace SelroVik.Tests
{
    /// <summary>
    /// The home cards' rights checks and the notification feed's read/unread count.
    /// </summary>
    public class HomeTests
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        static HomeTests()
        {
            setenv("SSL_CERT_FILE", Path.Combine(AppContext.BaseDirectory, "cert", "server.pem"), 1);
            Forms.Init(null, null);
        }

        /// <summary>A feed the test fills itself.</summary>
        private class Feed : INotificationService
        {
            public SourceCache<NotificationItemViewModel, int> Items { get; } = new SourceCache<NotificationItemViewModel, int>(x => x.Id);
            public IObservable<IChangeSet<NotificationItemViewModel, int>> Connect() => Items.Connect();
            public void Start(int nodeid, int refreshSeconds = 60) { }
            public void Stop() { }
            public Task SetRead(int id) => Task.CompletedTask;
            public Task ForceRefresh() => Task.CompletedTask;
        }

        private static void Grant(string widgets, string notifications)
        {
            var group = new AppRightsGroupModel();
            foreach (var area in typeof(AppRightsGroupModel).GetProperties())
                area.SetValue(group, new List<string>());
            group.Widgets.Add(widgets);
            group.Notifications.Add(notifications);
            AppRights.SetRights(new AppRightsModel { Roamer = group });
        }

        private static NotificationItemViewModel Item(int id, string type) =>
            new NotificationItemViewModel(new NotificationModel { Notification_Id = id, Classification = type, Available_From = DateTime.UtcNow.AddMinutes(-id) });

        [Fact]
        public void CardsShowOnlyWhenTheirRightsAllowAndAnnouncementsOnlyForBuildingOrSafetyNews()
        {
            var feed = new Feed();
            feed.Items.AddOrUpdate(Item(1, "Visitors"));
            var announcements = HeadlessPlatform.RunOnUiThread(() => new AnnouncementsCard(feed));

            Grant("Map", "View");
            Assert.True(new BuildingMapCard().IsCardVisible);
            Assert.False(new BuildingKPIsCard().IsCardVisible);
            Assert.False(announcements.IsCardVisible);

            Grant("AnnouncementsOrSafetyPrecautionCard", "View");
            Assert.False(announcements.IsCardVisible);
            feed.Items.AddOrUpdate(Item(2, "safety"));
            Assert.True(HeadlessPlatform.WaitFor(() => announcements.IsCardVisible));
            Assert.Equal(2, announcements.Notification.Id);

            Grant("AnnouncementsOrSafetyPrecautionCard", "None");
            Assert.False(announcements.IsCardVisible);
        }

        [Fact]
        public async Task UnreadCountDropsWhenANotificationIsReadAndStaysDownAfterARefresh()
        {
            await using var server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, server.ApiUrl);
            server.Store.Tokens["home-test"] = new JObject { ["User"] = "jordan.hale@selrovik.example", ["Expires"] = DateTime.UtcNow.AddHours(1) };
            IBSSAPIService.ApiCode = server.ApiCode;
            IBSSAPIService.Token = "home-test";
            var cache = new CacheDatabase();
            await cache.InitializeAsync();
            await cache.ClearNotificationsAsync();

            var service = new NotificationService();
            var home = HeadlessPlatform.RunOnUiThread(() => new MainViewModel(null, service));
            service.Start(10);
            try
            {
                // Building 10 has three current notifications (a fourth has expired).
                Assert.True(HeadlessPlatform.WaitFor(() => home.NotificationCount == 3));
                await service.SetRead(802);
                Assert.True(HeadlessPlatform.WaitFor(() => home.NotificationCount == 2));

                // A new feed over the same cache still knows it was read.
                var again = new NotificationService();
                var unread = 0;
                again.Connect().Filter(x => !x.IsRead).QueryWhenChanged(x => x.Count).Subscribe(count => unread = count);
                again.Start(10);
                Assert.True(HeadlessPlatform.WaitFor(() => unread == 2));
                again.Stop();
            }
            finally
            {
                service.Stop();
            }
        }
    }
}
