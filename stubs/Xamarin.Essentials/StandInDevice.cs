// Stand-in for the device behind Xamarin.Essentials: where its stored data lives and the facts a real phone
// would report (theme, location), taken from settings. Also records what the app asks the device to open.
//
// Settings (environment variables, or set these properties before use):
//   DEVICE_DATA_DIR  folder for preferences.json and securestorage.json (default: <local app data>/SelroVik)
//   DEVICE_THEME     Light, Dark or Unspecified (default Light, as an Android phone out of the box)
//   DEVICE_LOCATION  "latitude,longitude" of the device (default: no location fix)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Xamarin.Essentials
{
    public static class StandInDevice
    {
        static readonly object gate = new object();
        static readonly List<string> opened = new List<string>();
        static string dataDirectory;

        /// <summary>The folder that holds the stored preferences and secure storage.</summary>
        public static string DataDirectory
        {
            get
            {
                if (dataDirectory == null)
                {
                    var fromEnv = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR");
                    if (!string.IsNullOrWhiteSpace(fromEnv))
                    {
                        dataDirectory = fromEnv;
                    }
                    else
                    {
                        var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(local))
                            local = Path.GetTempPath();
                        dataDirectory = Path.Combine(local, "SelroVik");
                    }
                }
                return dataDirectory;
            }
            set
            {
                dataDirectory = value;
                Preferences.Reload();
                SecureStorage.Reload();
            }
        }

        /// <summary>The theme the system asks for (AppInfo.RequestedTheme).</summary>
        public static AppTheme RequestedTheme { get; set; } = ParseTheme(Environment.GetEnvironmentVariable("DEVICE_THEME"));

        /// <summary>The device's position, or null when it has no fix.</summary>
        /// <summary>The installed app's package name, version name and version code (AppInfo), set by the host from the app's manifest.</summary>
        public static string PackageName { get; set; } = "";

        public static string VersionString { get; set; } = "1.0";

        public static string BuildString { get; set; } = "1";

        public static Location Location { get; set; } = ParseLocation(Environment.GetEnvironmentVariable("DEVICE_LOCATION"));

        /// <summary>
        /// Set by the host to hand a link to the app that declares its scheme (as Android's intent filters do);
        /// returns whether something took it. Without a handler every link counts as opened.
        /// </summary>
        public static Func<string, bool> OpenHandler { get; set; }

        /// <summary>Every link opened through Browser or Launcher, in order.</summary>
        public static IReadOnlyList<string> Opened
        {
            get
            {
                lock (gate)
                    return opened.ToArray();
            }
        }

        internal static bool Open(string kind, string uri)
        {
            lock (gate)
                opened.Add(uri);
            Console.WriteLine($"[device] {kind} opens {uri}");
            var handler = OpenHandler;
            return handler == null || handler(uri);
        }

        static AppTheme ParseTheme(string value)
        {
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out AppTheme theme))
                return theme;
            return AppTheme.Light;
        }

        static Location ParseLocation(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            var parts = value.Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                return new Location(lat, lon);
            return null;
        }
    }
}
