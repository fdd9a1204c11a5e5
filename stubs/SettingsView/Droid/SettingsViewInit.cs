// Stand-in for AiForms.Renderers.Droid.SettingsViewInit (AiForms.SettingsView, Android): the SettingsView here draws itself with
// plain Xamarin.Forms views, so there is no platform renderer to register.
namespace AiForms.Renderers.Droid
{
    public static class SettingsViewInit
    {
        public static void Init()
        {
        }
    }
}
