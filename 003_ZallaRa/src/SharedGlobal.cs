/*
 * Holds app-wide static state and helpers for a debug flag that lapses each day, error handling,
 * crash reporting and Shell navigation. HandleError reads the flag to choose between an alert on
 * the current page and a jump to an error route through Navigate, which will not replace the
 * authentication error page with another error page. TrackError copies the static fields into each
 * crash report, so reports carry whatever those fields hold at that moment.
 */
using ZallaRa.Enum;
using ZallaRa.Helpers;
using ZallaRa.Models;
using ZallaRa.Pages;
using ZallaRa.Services;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZallaRa
{
    public static class SharedGlobal
    {
        public static string ApiKey;
        public static User User;
        public static string VersionName;
        public static int Build;
        public static List<SpaceModel> Spaces;
        public static DeviceInfoModel DeviceInfo;
        public static ImageSource BackgroundImage;

        /// <summary>
        /// Resets per-session data: SpaceStates gets a new empty list, and the spaces, device info
        /// and background image become null. ApiKey, User, VersionName and Build are left as they
        /// are.
        /// </summary>
        public static void ClearStaticVariables()
        {
            SpaceStates = new SortedList<string, SpaceStateModel>();
            Spaces = null;
            DeviceInfo = null;
            BackgroundImage = null;
        }

        /// <summary>
        /// Null when there is no current Shell or when its page is not a CustomContentPage;
        /// HandleError shows no alert in that case.
        /// </summary>
        public static CustomContentPage CurrentPage => Shell.Current?.CurrentPage as CustomContentPage;
        public static bool IsCurrentPageAuthenticationError => Shell.Current?.CurrentPage.GetType().Name == "AuthenticationErrorPage";

        /// <summary>
        /// Stores only the date part of the local time, so the flag counts for the rest of that
        /// calendar day.
        /// </summary>
        public static void SetDebugMode(bool enableDebugMode)
        {
            Preferences.Set("debugMode", enableDebugMode);
            Preferences.Set("debugModeTimeStamp", DateTime.Now.Date);
        }

        public static bool GetIsDebugMode()
        {
            // A missing timestamp defaults to today, so the stored flag (default false) decides.
            // Example: a flag enabled on one day reads false on the next day, while the stored
            // flag stays true.
            DateTime TimeStamp = Preferences.Get("debugModeTimeStamp", DateTime.Now.Date);
            if (TimeStamp.Date == DateTime.Now.Date)
            {
                return Preferences.Get("debugMode", false);
            }
            return false;
        }

        /// <summary>
        /// Returns false only when, in debug mode, the user picks Continue in a ContinueStop alert;
        /// every other path returns true. Debug mode ignores the route; otherwise no alert is shown
        /// and a non-blank route is opened as an absolute route without animation.
        /// </summary>
        public static async Task<bool> HandleError(ErrorAlertType alertType, string message, string route = null, ResponseModel responseModel = null, Exception exception = null)
        {
            if (GetIsDebugMode())
            {
                if (CurrentPage != null)
                {
                    var MessageContent = message;

                    if (responseModel != null)
                    {
                        MessageContent += "\n\n";

                        MessageContent += "• " + responseModel.StatusCode.ToString();
                        MessageContent += "\n" + "• " + responseModel.Message?.ToString();
                    }

                    if (exception != null)
                    {
                        MessageContent += "\n\n";

                        MessageContent += "• " + exception.Message?.ToString();
                    }

                    switch (alertType)
                    {
                        case ErrorAlertType.ContinueStop:
                            // DisplayAlert returns true for the accept button, Continue, so the
                            // negation gives false for Continue and true for Stop.
                            return !await CurrentPage.DisplayAlert("Error Alert", MessageContent, "Continue", "Stop (default)");
                        case ErrorAlertType.Ok:
                            await CurrentPage.DisplayAlert("Error Alert", MessageContent, "Ok");
                            return true;
                        default:
                            return true;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(route))
                {
                    await SharedGlobal.Navigate("/" + route, false);
                }
            }
            return true;
        }

        public static void TrackError(Exception exception, Dictionary<string, string> dictionary = null)
        {
            // Caller keys win: each default is added only when its key is absent, and a passed-in
            // dictionary is changed in place.
            if (dictionary == null) dictionary = new Dictionary<string, string>();
            if (!dictionary.ContainsKey("ApiKey")) dictionary.Add("ApiKey", ApiKey);
            if (!dictionary.ContainsKey("Username")) dictionary.Add("Username", User?.Username ?? "null");
            if (!dictionary.ContainsKey("Version Name")) dictionary.Add("Version Name", VersionName);
            if (!dictionary.ContainsKey("Build")) dictionary.Add("Build", Build.ToString());
            if (!dictionary.ContainsKey("Device Code")) dictionary.Add("Device Code", Preferences.Get("devicecode", null) ?? "null");

            Crashes.TrackError(exception, dictionary);
        }

        public static async Task Navigate(string route, bool animate = true)
        {
            try
            {
                var IsRequestErrorPage = route.Contains("ErrorPage");

                // Any route containing ErrorPage is skipped while the authentication error page is
                // showing; all other routes go through.
                if (!IsRequestErrorPage || (IsRequestErrorPage && !IsCurrentPageAuthenticationError))
                {
                    await Shell.Current.GoToAsync(route, animate);
                }
            }
            catch (Exception e)
            {
                // Failures, including a null route, stop here and are reported with the route, so
                // callers never see the exception.
                Debugger.Break();

                Crashes.TrackError(e, new Dictionary<string, string> { { "route", route } });
            }
        }

        public static SortedList<string, SpaceStateModel> SpaceStates = new SortedList<string, SpaceStateModel>();
    }
}
