// Stand-in for AndroidX.Browser.CustomTabs.CustomTabsIntent (a Chrome custom tab) and for the Android-only
// part of MSAL (Microsoft.Identity.Client.AuthenticationContinuationHelper). A custom tab is the host's
// browser over the app (ActivityHost.OpenTab). MSAL's interactive sign-in cannot run on this host, so there is never a
// pending request to continue and the continuation is ignored.
using Android.App;
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        CustomTabsIntent()
        {
        }

        public void LaunchUrl(Context context, Android.Net.Uri url) => ActivityHost.OpenTab(url.ToString());

        public class Builder : Java.Lang.Object
        {
            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}

namespace Microsoft.Identity.Client
{
    public static class AuthenticationContinuationHelper
    {
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
