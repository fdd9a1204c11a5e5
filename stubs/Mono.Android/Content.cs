// Stand-in for Android.Content (Context, Intent, ActivityFlags, ContentResolver), Android.Content.PM (the
// activity attribute enums, Permission) and Android.Net.Uri. Context.StartActivity hands the intent to the
// headless activity host (Android.App.ActivityHost).
using System;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual void StartActivity(Intent intent) => ActivityHost.StartActivity(this, intent);
    }

    /// <summary>
    /// This class has no members here, unlike Android's ContentResolver, which queries, inserts and
    /// opens data behind content URIs.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is ignored and only the class is kept, whereas Android builds the component
        /// name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        /// <summary>The activity class the intent names (an explicit intent), or null.</summary>
        public Type ComponentType { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The extras, or null when none were put (as on Android).</summary>
        public Bundle Extras => extras == null || extras.IsEmpty ? null : extras;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (extras ?? (extras = new Bundle())).PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras?.GetString(name);

        public override string ToString() =>
            $"Intent {{ {(Action != null ? "act=" + Action + " " : "")}{(Data != null ? "dat=" + Data + " " : "")}{(ComponentType != null ? "cmp=" + ComponentType.Name + " " : "")}{(Flags != 0 ? "flg=" + Flags + " " : "")}{(Extras != null ? "(has extras) " : "")}}}";
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenLayout = 0x0100,
        UiMode = 0x0200,
        ScreenSize = 0x0400,
        SmallestScreenSize = 0x0800
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            var colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
            if (Scheme != null && text.Length > colon + 2 && text.Substring(colon + 1, 2) == "//")
            {
                var rest = text.Substring(colon + 3);
                var end = rest.IndexOfAny(new[] { '/', '?', '#' });
                var authority = end < 0 ? rest : rest.Substring(0, end);
                var at = authority.LastIndexOf('@');
                var host = at >= 0 ? authority.Substring(at + 1) : authority;
                var port = host.LastIndexOf(':');
                Host = port >= 0 && !host.EndsWith("]") ? host.Substring(0, port) : host;
            }
        }

        /// <summary>
        /// A null string throws ArgumentNullException here, where Android's Uri.parse throws a Java
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public string Scheme { get; }

        public string Host { get; }

        public override string ToString() => text;
    }
}
