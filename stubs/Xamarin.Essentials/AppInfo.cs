// Stand-in for Xamarin.Essentials.AppInfo and AppTheme: the system theme comes from StandInDevice (DEVICE_THEME).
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
    }
}
