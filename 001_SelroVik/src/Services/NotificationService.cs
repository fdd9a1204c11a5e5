/*
 * Keeps one building's notifications in a keyed cache that views watch through Connect. Start
 * clears the items when the building changes and polls Refresh, one call at a time. Each refresh
 * merges the API answer with the cached read flags, writes the result to the database and updates
 * only the items that changed. Offline, it shows the cached notifications that have not expired.
 * Refresh and SetRead share one lock, so a read mark is never written in the middle of a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using Newtonsoft.Json;
using SelroVik.Data;
using SelroVik.ViewModels.Notifications;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.Services
{
    /// <summary>
    /// The selected building's notification feed (announcements, safety notices, visitor and task news). Start
    /// polls the API every refreshSeconds; each answer is kept in the cache database, which also keeps which
    /// notifications the user has read, and stands in for the API while it can't be reached.
    /// </summary>
    public class NotificationService : Interface.INotificationService
    {
        /// <summary>
        /// Keyed by notification id, so an AddOrUpdate with a known id replaces that item rather
        /// than adding a second.
        /// </summary>
        private readonly SourceCache<NotificationItemViewModel, int> _items = new SourceCache<NotificationItemViewModel, int>(x => x.Id);
        private readonly CacheDatabase _database = new CacheDatabase();
        /// <summary>
        /// Allows one holder, so Refresh and SetRead take turns on the database.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private IDisposable _polling;
        /// <summary>
        /// Zero until Start is first called, which ForceRefresh treats as nothing to refresh.
        /// </summary>
        private int _nodeId;

        public IObservable<IChangeSet<NotificationItemViewModel, int>> Connect() => _items.Connect();

        public void Start(int nodeid, int refreshSeconds = 60)
        {
            Stop();
            // Restarting for the same building keeps the current items, so the list does not flash
            // empty.
            if (nodeid != _nodeId)
            {
                _nodeId = nodeid;
                _items.Clear();
            }
            // The first tick comes at once. Concat waits for each refresh to finish before
            // starting the next, so slow answers queue rather than overlap.
            _polling = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(refreshSeconds))
                .Select(_ => Observable.FromAsync(() => Refresh(nodeid)))
                .Concat()
                .Subscribe();
        }

        public void Stop()
        {
            _polling?.Dispose();
            _polling = null;
        }

        public Task ForceRefresh() => _nodeId == 0 ? Task.CompletedTask : Refresh(_nodeId);

        /// <summary>
        /// Marks the notification read, here and in the cache, so that it stays read after the next refresh.
        /// </summary>
        public async Task SetRead(int id)
        {
            var item = _items.Lookup(id);
            // An unknown id or one already read does nothing, so no cache write is repeated.
            if (!item.HasValue || item.Value.IsRead)
                return;
            item.Value.IsRead = true;
            item.Value.Model.IsRead = true;
            // Tells watchers the item changed even though its key and instance stay the same.
            _items.Refresh(item.Value);

            await _lock.WaitAsync();
            try
            {
                await _database.InitializeAsync();
                await _database.SaveNotificationAsync(item.Value.Model);
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
            finally
            {
                _lock.Release();
            }
        }

        private async Task Refresh(int nodeId)
        {
            await _lock.WaitAsync();
            try
            {
                await _database.InitializeAsync();
                // Read before calling the API, because the cached read flags are needed whether or
                // not the call succeeds.
                var cached = (await _database.GetNotificationsAsync()).Where(n => n != null && n.Node_Id == nodeId).ToList();
                List<NotificationModel> current;
                var response = await IBSSAPIService.GetNotificationsAsync(nodeId);
                if (response.IsSuccessful && response.Model != null)
                {
                    current = response.Model;
                    foreach (var notification in current)
                    {
                        // The read flag comes only from the cache. For example, an id cached as
                        // read stays read, while a new id starts unread whatever the API sent.
                        notification.IsRead = cached.Any(c => c.Notification_Id == notification.Notification_Id && c.IsRead);
                        await _database.SaveNotificationAsync(notification);
                    }
                    // Cached notifications missing from the API answer are removed from the
                    // database.
                    foreach (var gone in cached.Where(c => current.All(n => n.Notification_Id != c.Notification_Id)))
                        await _database.DeleteNotificationAsync(gone);
                }
                else
                {
                    // Offline, a notification with no expiry or an expiry still ahead is shown;
                    // expired ones stay in the cache.
                    current = cached.Where(n => n.Expiry_Date == null || n.Expiry_Date > DateTime.UtcNow).ToList();
                }

                // The building may have changed while the answer came.
                if (nodeId != _nodeId)
                    return;
                _items.Edit(items =>
                {
                    // Drops the items whose ids are not in the current list.
                    items.RemoveKeys(items.Keys.Where(id => current.All(n => n.Notification_Id != id)).ToList());
                    foreach (var notification in current)
                    {
                        var known = items.Lookup(notification.Notification_Id);
                        // Read meanwhile (SetRead waits for this refresh to save it).
                        notification.IsRead |= known.HasValue && known.Value.IsRead;
                        // The whole model is compared as JSON. An unchanged notification keeps its
                        // view model, while the same id with, say, a new message gets a new one.
                        if (!known.HasValue || JsonConvert.SerializeObject(known.Value.Model) != JsonConvert.SerializeObject(notification))
                            items.AddOrUpdate(new NotificationItemViewModel(notification));
                    }
                });
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
