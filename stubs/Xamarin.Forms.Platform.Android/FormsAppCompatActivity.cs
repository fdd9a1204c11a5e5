// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication shows the app on the
// headless platform; the activity lifecycle drives the app's, as on Android (first start -> OnStart, stop ->
// OnSleep, restart -> OnResume). The layout resources are kept but there is nothing to inflate.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application application;
        bool started;
        bool restarting;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            HeadlessPlatform.Show(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else if (restarting)
            {
                application.SendResume();
            }
            restarting = false;
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarting = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }
    }
}
