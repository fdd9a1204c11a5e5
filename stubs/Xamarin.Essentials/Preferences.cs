// Stand-in for Xamarin.Essentials.Preferences: the typed Get/Set the app calls, kept in preferences.json.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly JsonStore store = new JsonStore("preferences.json");

        internal static void Reload() => store.Reload();

        public static string Get(string key, string defaultValue) =>
            store.TryGet(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            store.TryGet(key, out var value) && bool.TryParse(value, out var result) ? result : defaultValue;

        public static int Get(string key, int defaultValue) =>
            store.TryGet(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            store.TryGet(key, out var value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var result) ? result : defaultValue;

        // As on the device, setting a string to null removes the key.
        public static void Set(string key, string value) => store.Set(key, value);

        public static void Set(string key, bool value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// The stub stores the round-trip text, while Essentials stores a DateTime as the long from
        /// ToBinary and reads it back with FromBinary.
        /// </summary>
        public static void Set(string key, DateTime value) => store.Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }
}
