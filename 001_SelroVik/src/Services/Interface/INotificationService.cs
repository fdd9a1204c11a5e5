/*
 * Contract for a notification feed that Connect streams as DynamicData change sets keyed by int
 * id, started for a node with a refresh interval defaulting to 60 seconds.
 */
using DynamicData;
using SelroVik.ViewModels.Notifications;
using System;
using System.Threading.Tasks;

namespace SelroVik.Services.Interface
{
    public interface INotificationService
    {
        IObservable<IChangeSet<NotificationItemViewModel, int>> Connect();
        void Start(int nodeid, int refreshSeconds = 60);
        void Stop();
        Task SetRead(int id);
        Task ForceRefresh();
    }
}
