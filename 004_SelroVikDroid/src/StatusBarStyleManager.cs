using Android.Util;
using SelroVik.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SelroVik.Droid.StatusBarStyleManager))]

namespace SelroVik.Droid
{
    /// <summary>
    /// The status bar's look on Android: light (dark icons on a light bar) or dark (light icons on a
    /// dark bar). The headless host draws no status bar, so the choice goes to the log.
    /// </summary>
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        public void SetLightTheme() => Log.Debug("StatusBar", "light: dark icons on a light bar");

        public void SetDarkTheme() => Log.Debug("StatusBar", "dark: light icons on a dark bar");
    }
}
