using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZallaRa;

namespace SelroVik
{
    /// <summary>
    /// The app's error log. Every error goes to the debug output; it is also reported (AppCenter, through
    /// SharedGlobal.TrackError) while the user has diagnostics logging switched on.
    /// </summary>
    public static class Errors
    {
        public static bool IsLoggingEnabled { get; set; }

        public static void Log(Exception exception, Dictionary<string, string> properties = null)
        {
            if (exception == null)
                return;

            Debug.WriteLine($"[Errors] {exception}");
            if (IsLoggingEnabled)
                SharedGlobal.TrackError(exception, properties);
        }
    }
}

namespace SelroVik
{
    public static class ErrorExtensions
    {
        /// <summary>
        /// Logs the exception (Errors.Log).
        /// </summary>
        public static void Log(this System.Exception exception) => Errors.Log(exception);
    }
}
