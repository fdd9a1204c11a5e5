// Stand-in for Android.App.Activity, its attributes ([Activity], [IntentFilter]), Result and the static
// Android.App.Application.Context. The lifecycle callbacks are called by ActivityHost, always on the main
// looper's thread, in Android's order.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        internal ActivityState State;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        public override Context ApplicationContext => Application.Context;

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityHost.Finish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// Nothing in this stub calls this method or OnRequestPermissionsResult. Unlike on Android,
        /// an activity here gets no result or permission callback unless code calls these methods
        /// directly.
        /// </summary>
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        internal void DispatchCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
        }

        internal void DispatchStart(bool restart)
        {
            if (restart)
                OnRestart();
            OnStart();
            State = ActivityState.Started;
        }

        internal void DispatchResume()
        {
            OnResume();
            State = ActivityState.Resumed;
            Plugin.CurrentActivity.CrossCurrentActivity.Raise(this, Plugin.CurrentActivity.ActivityEvent.Resumed);
        }

        internal void DispatchPause()
        {
            OnPause();
            State = ActivityState.Paused;
            Plugin.CurrentActivity.CrossCurrentActivity.Raise(this, Plugin.CurrentActivity.ActivityEvent.Paused);
        }

        internal void DispatchStop()
        {
            OnStop();
            State = ActivityState.Stopped;
        }

        internal void DispatchDestroy()
        {
            OnDestroy();
            State = ActivityState.Destroyed;
        }

        internal void DispatchNewIntent(Intent intent) => OnNewIntent(intent);
    }

    enum ActivityState
    {
        New,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            System.Console.WriteLine($"[log {level}/{tag}] {msg}");
            // This always returns 0, where Android's Log methods return the number of bytes
            // written. The line goes to standard output rather than to logcat.
            return 0;
        }
    }
}
