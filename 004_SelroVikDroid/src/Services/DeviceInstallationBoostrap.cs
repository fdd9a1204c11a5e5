using System;
using SelroVik.Services;
using Xamarin.Forms;

namespace SelroVik.Droid.Services
{
    /// <summary>
    /// Sets up push notifications at start: registers the device's installation and notification services
    /// and lets the app open the link (ActionParameter) of each notification it receives.
    /// </summary>
    public static class DeviceInstallationBoostrap
    {
        public static void Begin(Func<IDeviceInstallationService> createDeviceInstallationService, Func<INotificationService> createNotificationService)
        {
            ServiceContainer.Register(createDeviceInstallationService);
            ServiceContainer.Register(createNotificationService);

            var notificationService = ServiceContainer.Resolve<INotificationService>();
            notificationService.Initialize();
            notificationService.NotificationReceived += (sender, e) =>
            {
                if (Uri.TryCreate((sender as Notification)?.ActionParameter, UriKind.Absolute, out var link))
                    Device.BeginInvokeOnMainThread(async () => await App.NavigateByURI(link));
            };
        }
    }
}
