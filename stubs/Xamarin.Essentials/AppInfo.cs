// Stand-in for Xamarin.Essentials.AppInfo and AppTheme: the system theme comes from StandInDevice (DEVICE_THEME);
// the package name, version and build are the installed app's, which the host sets on StandInDevice from the app's manifest.
namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme => StandInDevice.RequestedTheme;

        public static string PackageName => StandInDevice.PackageName;

        public static string VersionString => StandInDevice.VersionString;

        public static string BuildString => StandInDevice.BuildString;
    }
}
