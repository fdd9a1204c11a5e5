/*
 * Receives the OAuth redirect URI through its intent filter and passes the URI's data string to
 * whatever is subscribed to the static Callbacks event. It then finishes itself and brings
 * MainActivity back to the front.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace SelroVik.Droid
{
    [Activity(Label = "OidcCallbackActivity", LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "com.syravex.valrito.roamer",
        DataHost = "oauth2redirect")]
    public class OidcCallbackActivity : Activity
    {
        public static event System.Action<string> Callbacks;

        public OidcCallbackActivity()
        {
            Log.Debug("OidcCallbackActivity", "constructing OidcCallbackActivity");
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Subscribers get the whole redirect URI, query included; if nothing is subscribed,
            // the URI is dropped.
            Callbacks?.Invoke(Intent.DataString);
            Finish();
            var intent = new Intent(this, typeof(MainActivity));
            // With ClearTop, the existing MainActivity is reused and activities above it are
            // removed, instead of a new copy being stacked.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
}
