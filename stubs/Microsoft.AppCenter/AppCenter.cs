// Stand-in for Microsoft.AppCenter.AppCenter (App Center SDK): Start records the services the app turns on and writes them to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> _services = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services ?? new Type[0])
            {
                if (service != null && !_services.Contains(service)) _services.Add(service);
            }

            Log("AppCenter started (" + string.Join(", ", _services.Select(s => s.Name)) + ")");
        }

        internal static void Log(string line)
        {
            Console.Error.WriteLine("[AppCenter] " + line);
        }
    }
}
