/*
 * Launches the Xamarin.Forms app on Android, starts its plugins and push notifications, and turns
 * incoming intents into notifications. OnCreate registers the platform installation and
 * notification services before it reads NotificationsSupported, then asks Firebase for a token;
 * the token arrives later in OnSuccess and is stored on the installation service. Intents that
 * arrive at launch, or later through OnNewIntent while the single instance is still alive, go
 * through CreateNotificationFromIntent. Activity results are passed on to MSAL, and permission
 * results to Xamarin.Essentials.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using SelroVik.Droid.Browsers;
using Syncfusion.Licensing;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SelroVik.Services;

using AiForms.Renderers.Droid;
using FFImageLoading.Forms.Platform;
using Firebase.Messaging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Identity.Client;
using System.Linq;
using Android.Gms.Tasks;
using Xamarin.Essentials;
using SelroVik.Droid.Services;
using Android.Content;

namespace SelroVik.Droid
{
    [Activity(Label = "Roamer", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenSize, NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
                DataScheme = "roamer", DataHost = "home",
                Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
            )]
    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        private SelroVik.Services.INotificationService _notificationService;
        private SelroVik.Services.IDeviceInstallationService _deviceInstallationService;
        // Resolved on first access and then cached in the backing field, so this only works once
        // DeviceInstallationBoostrap.Begin has run in OnCreate.
        private SelroVik.Services.INotificationService NotificationService => _notificationService ??
            (_notificationService = ServiceContainer.Resolve<SelroVik.Services.INotificationService>()); 

        private SelroVik.Services.IDeviceInstallationService DeviceInstallationService => _deviceInstallationService ??
            (_deviceInstallationService = ServiceContainer.Resolve<SelroVik.Services.IDeviceInstallationService>());
            

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Xamarin.Forms.DependencyService.Register<ChromeCustomTabsBrowser>();
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            // Tracks this activity so that CrossCurrentActivity.Current.Activity returns it when
            // AuthService.ParentWindow is set further down.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // Set before base.OnCreate, which inflates these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(savedInstanceState);

            // Register for push notifications
            DeviceInstallationBoostrap.Begin(() => new Droid.Services.DeviceInstallationService(), () => new Droid.Services.NotificationService());
            // Begin above must come first, because this getter resolves the service from the
            // container.
            if (DeviceInstallationService.NotificationsSupported)
            {
                // The token arrives asynchronously in OnSuccess; this activity is both the scope
                // and the listener.
                FirebaseMessaging.Instance.GetToken()
                    .AddOnSuccessListener(this, this);
            }

            // Flags only take effect when they are set before Forms.Init.
            Xamarin.Forms.Forms.SetFlags(new string[] { "Brush_Experimental" });
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            SettingsViewInit.Init();

            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            CachedImageRenderer.Init(true);

            // Follows the system theme at startup, and any value other than Light, including
            // Unspecified, gets the dark status bar style.
            if (AppInfo.RequestedTheme == AppTheme.Light)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
            else
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }

            Syncfusion.XForms.Android.PopupLayout.SfPopupLayoutRenderer.Init();

            AppCenter.Start("YOUR_APP_CENTER_APP_SECRET",
                  typeof(Analytics), typeof(Crashes));

            

            LoadApplication(new App());

            // Gives MSAL interactive sign-in this activity as its parent window.
            AuthService.ParentWindow = CrossCurrentActivity.Current.Activity;

            // Create notification from intent
            CreateNotificationFromIntent(Intent, false);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes the result back to MSAL so that an interactive sign-in waiting on the browser
            // can complete.
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // event fired when a notification is tapped on when the app is suspended
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // true because with SingleTask the running activity receives this intent instead of a
            // new one being created.
            CreateNotificationFromIntent(intent, true);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            // A null result leaves Token null.
            DeviceInstallationService.Token = result?.ToString();
        }

        void CreateNotificationFromIntent(Intent intent, bool foreground)
        {
            try
            {
                // An intent without extras, such as a plain launcher start, produces no
                // notification.
                if (intent?.Extras == null)
                {
                    return;
                }

                string title = intent.GetStringExtra("title");
                string message = intent.GetStringExtra("message");
                string action = intent.GetStringExtra("action");
                string actionUri = intent.GetStringExtra("actionUri");

                // Uses the platform singleton if it exists, and otherwise falls back to the
                // service resolved from the container.
                var svc = Droid.Services.NotificationService.Instance ?? NotificationService;
                svc.ReceiveNotification(new SelroVik.Services.Notification
                {
                    Title = title,
                    Message = message,
                    Action = action,
                    ActionParameter = actionUri
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
