// Stand-in for the platform key-value stores behind Xamarin.Essentials Preferences and SecureStorage
// (Android SharedPreferences and the keystore): a JSON file of string values in StandInDevice.DataDirectory.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every value is kept as a string, and each change rewrites the whole file, while Android's
    /// SharedPreferences keep typed values.
    /// </summary>
    sealed class JsonStore
    {
        readonly string fileName;
        readonly object gate = new object();
        Dictionary<string, string> values;

        public JsonStore(string fileName)
        {
            this.fileName = fileName;
        }

        string FilePath => Path.Combine(StandInDevice.DataDirectory, fileName);

        public void Reload()
        {
            lock (gate)
                values = null;
        }

        Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    var path = FilePath;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public bool TryGet(string key, out string value)
        {
            lock (gate)
                return Values.TryGetValue(key, out value);
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                if (value == null)
                    Values.Remove(key);
                else
                    Values[key] = value;
                Save();
            }
        }

        void Save()
        {
            Directory.CreateDirectory(StandInDevice.DataDirectory);
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }
    }
}
