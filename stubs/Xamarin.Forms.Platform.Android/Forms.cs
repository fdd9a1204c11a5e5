// Stand-in for Xamarin.Forms.Forms of the Android platform (Forms.Init, Forms.SetFlags): it sets up the
// headless platform - platform services on the main looper, the device info of a 360 x 640 phone screen, the
// system styles, renderer/effect/font/dependency registration over the loaded assemblies - and lets links the
// device opens (Xamarin.Essentials) reach the host's intent filters and browser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object gate = new object();

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle)
        {
            lock (gate)
            {
                if (IsInitialized)
                    return;
                Device.PlatformServices = new HeadlessPlatformServices();
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                LoadReferences(activity?.GetType().Assembly ?? Assembly.GetEntryAssembly());
                // No renderers here: fonts, effects and [assembly: Dependency] classes are what gets registered.
                Registrar.RegisterAll(new[] { typeof(ExportFontAttribute) });
                Xamarin.Essentials.StandInDevice.OpenHandler = ActivityHost.OpenLink;
                HeadlessPlatform.Start();
                IsInitialized = true;
            }
        }

        // An app's assemblies are all on the device before it starts; here the ones the activity's assembly
        // refers to are loaded, so that registration ([assembly: Dependency], effects) sees them.
        static void LoadReferences(Assembly root)
        {
            if (root == null)
                return;
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var pending = new Queue<Assembly>(new[] { root });
            while (pending.Count > 0)
            {
                foreach (var name in pending.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(name.Name) || name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft", StringComparison.Ordinal) || name.Name == "netstandard" || name.Name == "mscorlib")
                        continue;
                    try
                    {
                        pending.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
