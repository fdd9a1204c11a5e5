/*
 * Contract for sending a notification with an optional time, which defaults to null, receiving one
 * and exposing a NotificationReceived event.
 */
using System;

namespace SelroVik.Services
{
    public interface INotificationService
    {
        event EventHandler NotificationReceived;

        void Initialize();

        void SendNotification(Notification notification, DateTime? notifyTime = null);

        void ReceiveNotification(Notification notification);
    }
}
