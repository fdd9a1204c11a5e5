using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using SelroVik.Services;
using Notification = SelroVik.Services.Notification;

namespace SelroVik.Droid.Services
{
    /// <summary>
    /// Notifications on Android: SendNotification shows one in the notification shade (tapping it opens
    /// MainActivity with its title, message, action and actionUri as extras), and ReceiveNotification hands
    /// one the user opened to the app through NotificationReceived, with the notification as the sender.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private const string ChannelId = "roamer_notifications";
        private int _lastId;

        public NotificationService()
        {
            Instance = this;
        }

        /// <summary>
        /// The instance made last, the one the app is listening to.
        /// </summary>
        public static NotificationService Instance { get; private set; }

        public event EventHandler NotificationReceived;

        public void Initialize()
        {
            var channel = new NotificationChannel(ChannelId, "Roamer", NotificationImportance.Default);
            NotificationManager.FromContext(Application.Context).CreateNotificationChannel(channel);
        }

        public void SendNotification(Notification notification, DateTime? notifyTime = null)
        {
            var delay = notifyTime.HasValue ? (long)Math.Max(0, (notifyTime.Value - DateTime.Now).TotalMilliseconds) : 0;
            new Handler(Looper.MainLooper).PostDelayed(() => Show(notification), delay);
        }

        public void ReceiveNotification(Notification notification)
        {
            NotificationReceived?.Invoke(notification, EventArgs.Empty);
        }

        private void Show(Notification notification)
        {
            var context = Application.Context;
            var intent = new Intent(context, typeof(MainActivity))
                .PutExtra("title", notification.Title)
                .PutExtra("message", notification.Message)
                .PutExtra("action", notification.Action)
                .PutExtra("actionUri", notification.ActionParameter);
            var id = ++_lastId;
            var shown = new NotificationCompat.Builder(context, ChannelId)
                .SetContentTitle(notification.Title)
                .SetContentText(notification.Message)
                .SetSmallIcon(Resource.Mipmap.icon)
                .SetPriority(NotificationCompat.PriorityDefault)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable))
                .Build();
            NotificationManager.FromContext(context).Notify(id, shown);
        }
    }
}
