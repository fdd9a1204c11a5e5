// Part of the Akavache stand-in: an IBlobCache kept in one JSON file, read at first use and written again after each insert.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// Akavache's LocalMachine cache keeps its blobs in a SQLite database; this stub holds them all
    /// in memory and rewrites one JSON file on each insert.
    /// </summary>
    public class JsonFileBlobCache : IBlobCache
    {
        private readonly string _path;
        private readonly object _gate = new object();
        private Dictionary<string, Entry> _entries;

        public JsonFileBlobCache(string path)
        {
            _path = path;
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Start(() =>
            {
                lock (_gate)
                {
                    Load()[key] = new Entry { Data = data, Expires = absoluteExpiration };
                    Save();
                }
            });
        }

        public IObservable<byte[]> Get(string key)
        {
            return Observable.Start(() =>
            {
                lock (_gate)
                {
                    if (!Load().TryGetValue(key, out var entry) || (entry.Expires.HasValue && entry.Expires.Value <= DateTimeOffset.Now))
                    {
                        throw new KeyNotFoundException("The given key '" + key + "' was not present in the cache.");
                    }
                    return entry.Data;
                }
            });
        }

        private Dictionary<string, Entry> Load()
        {
            if (_entries == null)
            {
                _entries = File.Exists(_path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(_path)) ?? new Dictionary<string, Entry>()
                    : new Dictionary<string, Entry>();
            }
            return _entries;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_entries));
            if (File.Exists(_path)) File.Delete(_path);
            File.Move(temp, _path);
        }

        private class Entry
        {
            public byte[] Data { get; set; }

            public DateTimeOffset? Expires { get; set; }
        }
    }
}
