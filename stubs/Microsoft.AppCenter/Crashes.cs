// Stand-in for Microsoft.AppCenter.Crashes.Crashes (App Center SDK): TrackError writes the error and its properties to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var props = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            AppCenter.Log("error: " + exception?.GetType().FullName + ": " + exception?.Message + props);
        }
    }
}
