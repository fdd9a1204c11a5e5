using System;
using System.Linq;
using Android.App;
using Android.Gms.Common;
using Android.Provider;
using SelroVik.Services;
using ZallaRa.Models;

namespace SelroVik.Droid.Services
{
    /// <summary>
    /// This device's push registration on Android: its id (the Android id), the Firebase token that
    /// MainActivity hands over, and whether Google Play services are there to deliver pushes.
    /// </summary>
    public class DeviceInstallationService : IDeviceInstallationService
    {
        public string Token { get; set; }

        public bool NotificationsSupported =>
            GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context) == (int)ConnectionResult.Success;

        public string GetDeviceId() =>
            Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);

        /// <summary>
        /// The registration to send to the push backend: Firebase (fcm) with this device's token.
        /// </summary>
        public DeviceInstallation GetDeviceInstallation(params string[] tags)
        {
            if (!NotificationsSupported)
                throw new InvalidOperationException("Google Play services are not available, so this device gets no push notifications.");

            if (string.IsNullOrWhiteSpace(Token))
                throw new InvalidOperationException("Firebase has not given this device a push token yet.");

            return new DeviceInstallation
            {
                InstallationId = GetDeviceId(),
                Platform = "fcm",
                PushChannel = Token,
                Tags = tags?.ToList() ?? new System.Collections.Generic.List<string>()
            };
        }
    }
}
