// Stand-in for Android's package manager and launcher (not an Android API): installs the app from its manifest
// (package name and version for AppInfo, its own data folders) and starts the activity the manifest names as
// the launcher's, with an Intent built from the command line, through the host's activity manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Essentials;

namespace AndroidLauncher
{
    public static class Launcher
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static Type launcherActivity;

        /// <summary>The app: the assembly that carries the manifest.</summary>
        public static Assembly App { get; } = Assembly.Load("SelroVik.Droid");

        /// <summary>
        /// Installs the app on the device: reads its manifest and gives it its own folders under
        /// <paramref name="dataDirectory"/> (default: StandInDevice.DataDirectory, DEVICE_DATA_DIR).
        /// </summary>
        public static void Install(string dataDirectory = null)
        {
            if (!string.IsNullOrEmpty(dataDirectory))
                StandInDevice.DataDirectory = dataDirectory;
            // Android gives each app a files folder of its own; it is where the app's documents and local
            // application data go.
            var files = Path.Combine(StandInDevice.DataDirectory, "files");
            Directory.CreateDirectory(files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", files);

            XDocument manifest;
            using (var stream = App.GetManifestResourceStream("AndroidManifest.xml")
                ?? throw new InvalidOperationException(App.GetName().Name + " carries no AndroidManifest.xml"))
                manifest = XDocument.Load(stream);
            StandInDevice.PackageName = (string)manifest.Root.Attribute("package");
            StandInDevice.VersionString = (string)manifest.Root.Attribute(android + "versionName");
            StandInDevice.BuildString = (string)manifest.Root.Attribute(android + "versionCode");

            var activity = manifest.Descendants("activity").FirstOrDefault(a => a.Elements("intent-filter").Any(f =>
                f.Elements("action").Any(e => (string)e.Attribute(android + "name") == Intent.ActionMain)
                && f.Elements("category").Any(e => (string)e.Attribute(android + "name") == "android.intent.category.LAUNCHER")));
            var name = (string)activity?.Attribute(android + "name")
                ?? throw new InvalidOperationException("The manifest names no launcher activity");
            launcherActivity = App.GetType(name, false, true)
                ?? throw new InvalidOperationException("The manifest's launcher activity " + name + " is not in " + App.GetName().Name);
        }

        /// <summary>
        /// The Intent the arguments describe: none, a link (ACTION_VIEW with it as Data), and notification
        /// extras given as --NAME VALUE (--title, --message, --action, --actionUri).
        /// </summary>
        public static Intent IntentFrom(IEnumerable<string> args)
        {
            var intent = new Intent(Intent.ActionMain);
            var list = args.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].StartsWith("--", StringComparison.Ordinal))
                {
                    if (i + 1 >= list.Count)
                        throw new ArgumentException(list[i] + " needs a value");
                    intent.PutExtra(list[i].Substring(2), list[++i]);
                }
                else
                {
                    intent.Action = Intent.ActionView;
                    intent.SetData(Android.Net.Uri.Parse(list[i]));
                }
            }
            return intent;
        }

        /// <summary>
        /// Starts the launcher activity with the Intent, as tapping the app's icon, a link or a notification does:
        /// a new activity gets it in OnCreate, the running one (single task) in OnNewIntent.
        /// </summary>
        public static Activity Launch(Intent intent)
        {
            if (launcherActivity == null)
                Install();
            return ActivityHost.Launch(launcherActivity, intent);
        }
    }
}
