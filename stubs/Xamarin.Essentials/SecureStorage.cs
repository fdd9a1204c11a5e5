// Stand-in for Xamarin.Essentials.SecureStorage: the headless host has no keystore, so the values are kept
// in securestorage.json beside the preferences.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly JsonStore store = new JsonStore("securestorage.json");

        internal static void Reload() => store.Reload();

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            return Task.FromResult(store.TryGet(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // The value is kept as plain text, while Essentials on Android encrypts each value
            // with a keystore key.
            store.Set(key, value);
            return Task.CompletedTask;
        }
    }
}
