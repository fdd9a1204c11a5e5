// Stand-in for the device services the app's Android head calls: Android.Provider.Settings.Secure (the
// device id, DEVICE_ANDROID_ID or one made from the machine name), Google Play services availability
// (Android.Gms.Common) and tasks (Android.Gms.Tasks), Firebase Messaging (the push token is DEVICE_PUSH_TOKEN or
// one made for this run, delivered to the listener on the main looper while its activity is not stopped) and
// Plugin.CurrentActivity (the current activity, and its pause and resume as they happen).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var fromEnv = Environment.GetEnvironmentVariable("DEVICE_ANDROID_ID");
                if (!string.IsNullOrWhiteSpace(fromEnv))
                    return fromEnv;
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}

namespace Android.Gms.Common
{
    public enum ConnectionResult
    {
        Success = 0,
        ServiceMissing = 1
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => (int)ConnectionResult.Success;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>A Google Play task whose result is known when it is made.</summary>
    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object result;

        internal Task(Java.Lang.Object result)
        {
            this.result = result;
        }

        public Task AddOnSuccessListener(Activity activity, IOnSuccessListener listener)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!activity.IsDestroyed && activity.State != ActivityState.Stopped)
                    listener.OnSuccess(result);
            });
            return this;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly Lazy<string> token = new Lazy<string>(() =>
        {
            var fromEnv = Environment.GetEnvironmentVariable("DEVICE_PUSH_TOKEN");
            return string.IsNullOrWhiteSpace(fromEnv) ? "fcm-" + Guid.NewGuid().ToString("N") : fromEnv;
        });

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(new Java.Lang.String(token.Value));
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>The service a push arrives at; a host or test delivers one with Deliver.</summary>
    public abstract class FirebaseMessagingService : Context
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public void Deliver(RemoteMessage message) =>
            Looper.MainLooper.Invoke(() => OnMessageReceived(message));
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        /// <summary>Raised on the main looper as an activity is paused or resumed.</summary>
        event EventHandler<ActivityEventArgs> ActivityStateChanged;

        void Init(Activity activity, Bundle bundle);
    }

    public enum ActivityEvent
    {
        Resumed,
        Paused
    }

    public class ActivityEventArgs : EventArgs
    {
        internal ActivityEventArgs(Activity activity, ActivityEvent ev)
        {
            Activity = activity;
            Event = ev;
        }

        public Activity Activity { get; }

        public ActivityEvent Event { get; }
    }

    public static class CrossCurrentActivity
    {
        static readonly CurrentActivityTracker tracker = new CurrentActivityTracker();

        public static ICurrentActivity Current => tracker;

        internal static void Raise(Activity activity, ActivityEvent ev) => tracker.Raise(activity, ev);

        sealed class CurrentActivityTracker : ICurrentActivity
        {
            Activity activity;

            // The activity on top of the host's stack, else the one given to Init.
            public Activity Activity
            {
                get => ActivityHost.Top ?? activity;
                set => activity = value;
            }

            public event EventHandler<ActivityEventArgs> ActivityStateChanged;

            public void Init(Activity activity, Bundle bundle) => this.activity = activity;

            internal void Raise(Activity activity, ActivityEvent ev) => ActivityStateChanged?.Invoke(this, new ActivityEventArgs(activity, ev));
        }
    }
}
