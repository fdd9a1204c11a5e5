using System;
using System.Collections.Generic;

namespace SelroVik.Droid.Services
{
    /// <summary>
    /// The services the Android head makes for the app, by the type they are resolved as. Each is made on
    /// first use and kept; registering a type again replaces it.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> create) where T : class
        {
            lock (_services)
                _services[typeof(T)] = new Lazy<object>(() => create());
        }

        public static T Resolve<T>() where T : class
        {
            Lazy<object> service;
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out service))
                    throw new KeyNotFoundException($"{typeof(T).FullName} is not registered (DeviceInstallationBoostrap.Begin registers the push services).");
            }
            return (T)service.Value;
        }
    }
}
