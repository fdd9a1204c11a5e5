// Stand-in for Akavache.BlobCache (Akavache): the app's named caches. LocalMachine is kept in
// <local application data>/<ApplicationName>/BlobCache/LocalMachine.json; a test may point it elsewhere by setting it.
using System;
using System.IO;
using System.Reflection;

namespace Akavache
{
    public static class BlobCache
    {
        private static string _applicationName;
        private static IBlobCache _localMachine;

        /// <summary>The folder name the caches are kept under; the starting program's name unless set.</summary>
        public static string ApplicationName
        {
            get => _applicationName ?? (_applicationName = Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache");
            set => _applicationName = value;
        }

        public static IBlobCache LocalMachine
        {
            get => _localMachine ?? (_localMachine = new JsonFileBlobCache(CachePath("LocalMachine")));
            set => _localMachine = value;
        }

        private static string CachePath(string name)
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(root, ApplicationName, "BlobCache", name + ".json");
        }
    }
}
