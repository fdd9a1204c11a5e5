// Stand-in for Android's notification API as the app's Android services call it: Android.App
// NotificationManager / NotificationChannel / Notification / PendingIntent and AndroidX.Core.App
// NotificationCompat.Builder. A posted notification is recorded and printed; Tap(id) sends its content intent,
// as tapping it in the shade does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
    }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored here, and each call makes a new object. On
        /// Android, an equal intent with the same request code gives back the existing
        /// PendingIntent, which the flags then update or cancel.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        public void Send() => context.StartActivity(Intent);
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        internal static NotificationManager Instance { get; } = new NotificationManager();

        public static NotificationManager FromContext(Context context) => Instance;

        /// <summary>The notifications in the shade, by id.</summary>
        public IReadOnlyDictionary<int, Notification> Shown
        {
            get
            {
                lock (shown)
                    return shown.ToDictionary(p => p.Key, p => p.Value);
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (shown)
                channels[channel.Id] = channel;
        }

        /// <summary>
        /// Any channel id is posted here. On Android 8 and later, a notification whose channel was
        /// never created is not shown.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (shown)
                shown[id] = notification;
            Console.WriteLine($"[notification {id}] {notification.Title}: {notification.Text}");
        }

        public void Cancel(int id)
        {
            lock (shown)
                shown.Remove(id);
        }

        /// <summary>Taps a shown notification (a host/test action): sends its content intent.</summary>
        public bool Tap(int id)
        {
            Notification notification;
            lock (shown)
            {
                if (!shown.TryGetValue(id, out notification))
                    return false;
                if (notification.AutoCancel)
                    shown.Remove(id);
            }
            notification.ContentIntent?.Send();
            return true;
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;

        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Android.Content.Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// Here the icon is dropped and never required. Android rejects a notification that is
            /// posted without a valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetPriority(int priority) => this;

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Android.App.Notification Build() => notification;
        }
    }
}
