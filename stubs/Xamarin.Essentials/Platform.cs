// Stand-in for the Android part of Xamarin.Essentials.Platform. On a phone these take an Activity, a Bundle and
// Permission[]; this assembly does not reference the Android stand-in, so they take object. There is no
// activity lifecycle or permission dialog to hook on the headless host, so both have nothing to do.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
