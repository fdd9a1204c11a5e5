// Stand-in for Akavache's object extensions on IBlobCache (Akavache): objects are stored as their JSON (Newtonsoft.Json).
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var json = JsonConvert.SerializeObject(value);
            return blobCache.Insert(key, Encoding.UTF8.GetBytes(json), absoluteExpiration);
        }

        /// <summary>The object under key; errors with KeyNotFoundException when there is none.</summary>
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
        {
            return blobCache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data)));
        }
    }
}
