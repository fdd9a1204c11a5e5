/*
 * Exercises the Android host: the Firebase push token, and intents with notification extras that
 * open a link in the app. Tests launch intents through the fixture's Launch and record both the
 * NotificationReceived events and the tab routes AppContainer raises. Every handler they attach is
 * detached in a finally block. Unlike the other test classes, the constructor does not sign in, so
 * tests that need a session call SignIn themselves.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Tasks;
using Firebase.Messaging;
using SelroVik.Droid.Services;
using SelroVik.Services;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelroVik.Tests
{
    /// <summary>
    /// The Android start through MainActivity: the first page, the push token, and notifications that open a link.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class HostTests
    {
        private readonly AppFixture _app;

        public HostTests(AppFixture app)
        {
            _app = app;
        }

        private class TokenListener : Java.Lang.Object, IOnSuccessListener
        {
            public string Token;
            /// <summary>
            /// Stores the token's string form, or null when the result is null.
            /// </summary>
            public void OnSuccess(Java.Lang.Object result) => Token = result?.ToString();
        }

        /// <summary>
        /// Builds a main intent carrying title, message and actionUri extras, the extras these
        /// tests treat as a notification.
        /// </summary>
        private static Intent Notification(string title, string actionUri) =>
            new Intent(Intent.ActionMain).PutExtra("title", title).PutExtra("message", "Tap to open").PutExtra("actionUri", actionUri);

        /// <summary>The routes the app's tabs switch to while the action runs.</summary>
        private static List<string> Routes(Action action)
        {
            var routes = new List<string>();
            EventHandler<string> onRoute = (sender, route) => routes.Add(route);
            // The handler is attached only while the action runs. It is detached even if the
            // action throws, so routes from other code never enter the list.
            AppContainer.TabRouteChanged += onRoute;
            try
            {
                action();
            }
            finally
            {
                AppContainer.TabRouteChanged -= onRoute;
            }
            return routes;
        }

        [Fact]
        public void TheFirebaseTokenReachesTheDeviceInstallation()
        {
            var firebase = new TokenListener();
            AppFixture.Ui(() => FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(_app.Activity, firebase));
            // The listener is registered against the activity, and Pump is called before the token
            // is read.
            AppFixture.Pump();

            var installation = ServiceContainer.Resolve<IDeviceInstallationService>();
            Assert.NotNull(firebase.Token);
            Assert.Equal(firebase.Token, installation.Token);
            // The same token must show as the installation's Token and as the PushChannel of the
            // installation it builds.
            Assert.Equal(firebase.Token, installation.GetDeviceInstallation().PushChannel);
        }

        [Fact]
        public void ANotificationOnANewIntentOpensItsLink()
        {
            _app.SignIn();
            var received = new List<Notification>();
            // The Notification arrives as the event's sender, not in its event args.
            EventHandler onReceived = (sender, e) => received.Add((Notification)sender);
            var notifications = ServiceContainer.Resolve<INotificationService>();
            notifications.NotificationReceived += onReceived;
            try
            {
                var routes = Routes(() =>
                {
                    _app.Launch(Notification("Desk free", "roamer://search"));
                    AppFixture.WaitFor(() => received.Count == 1, "the notification");
                });
                Assert.Equal("Desk free", received[0].Title);
                // The link's route is recorded while the intent is handled, so it appears among
                // the routes from Routes.
                Assert.Contains("search", routes);
            }
            finally
            {
                notifications.NotificationReceived -= onReceived;
            }
        }

        [Fact]
        public void ANotificationThatLaunchesTheAppOpensItsLinkOnceSignedIn()
        {
            _app.SignIn();
            var routes = Routes(() =>
            {
                // The app was closed (back out of it); tapping the notification starts it again.
                AppFixture.Ui(() => _app.Activity.Finish());
                AppFixture.Pump();
                // Launches the app with the notification while signed out. The bookings route may
                // come from either step, since Routes records across both of them.
                _app.Launch(Notification("Booking confirmed", "roamer://bookings"));
                _app.SignIn();
            });
            Assert.Contains("bookings", routes);
        }

        [Fact]
        public void AnIntentWithNoExtrasShowsNothingMore()
        {
            _app.SignIn();
            var received = 0;
            EventHandler onReceived = (sender, e) => received++;
            var notifications = ServiceContainer.Resolve<INotificationService>();
            notifications.NotificationReceived += onReceived;
            try
            {
                // Another tab than the link's, so a link that were opened would show.
                _app.GoTo("//bookings");
                var before = AppFixture.CurrentPage;
                var alerts = HeadlessPlatform.Alerts.Count;
                // An ActionView intent with a data URI but none of the title, message or actionUri
                // extras.
                var routes = Routes(() => _app.Launch(new Intent(Intent.ActionView, Android.Net.Uri.Parse("roamer://home"))));
                Assert.Equal(0, received);
                Assert.Empty(routes);
                Assert.Same(before, AppFixture.CurrentPage);
                // Nothing may change: no event, no route switch, the same current page and no new
                // alert.
                Assert.Equal(alerts, HeadlessPlatform.Alerts.Count);
            }
            finally
            {
                notifications.NotificationReceived -= onReceived;
            }
        }
    }
}
