/*
 * Builds the list from the notification service's change feed. One published feed drives two
 * pipelines: the Categories list and the filtered, date-sorted FilterGroup. Categories keeps "All"
 * at index 0, followed by the distinct non-empty classifications in sorted order.
 * CategorySelectedIndex picks an entry, and each change of it re-filters the list. Without a
 * service, the list stays empty and Refresh completes at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Services.Interface;
using Splat;
using Xamarin.Forms;
using ZallaRa.Resources;

namespace SelroVik.ViewModels.Notifications
{
    /// <summary>
    /// The notification list: the building's notifications, newest first, of the type chosen in Categories
    /// ("All" first, then each type the feed holds).
    /// </summary>
    public class NotificationListViewModel : ReactiveViewModel
    {
        private readonly INotificationService _notificationService;
        private readonly ReadOnlyObservableCollection<NotificationItemViewModel> _filterGroup;

        public NotificationListViewModel() : this(null)
        {
        }

        public NotificationListViewModel(INotificationService notificationService)
        {
            _notificationService = notificationService ?? Locator.Current.GetService<INotificationService>();
            // Index 0 is the "All" entry, and SelectedCategory maps index 0, or any out-of-range
            // index, to null, meaning no filter.
            Categories = new ObservableCollection<string> { AppResources.All };

            RefreshCommand = new Command(async () =>
            {
                IsRefreshing = true;
                await Refresh();
                IsRefreshing = false;
            });
            // Delegates to the item's ShowDetail. A null item does nothing.
            ShowNotificationDetailCommand = new Command<NotificationItemViewModel>(item => item?.ShowDetail.Execute(null));

            // FilterGroup must still be non-null for binding, so an empty read-only collection is
            // set and no subscriptions are made.
            if (_notificationService == null)
            {
                _filterGroup = new ReadOnlyObservableCollection<NotificationItemViewModel>(new ObservableCollection<NotificationItemViewModel>());
                return;
            }

            // Publish shares one subscription to the service between the two pipelines below.
            // Nothing flows until Connect at the end, after both have subscribed, so neither
            // misses the initial items.
            var feed = _notificationService.Connect().ObserveOn(RxApp.MainThreadScheduler).Publish();

            // The types offered follow the feed.
            feed.QueryWhenChanged(items => items.Items.Select(x => x.Classification).Where(x => x.Length > 0).Distinct().OrderBy(x => x).ToList())
                .Subscribe(types =>
                {
                    // Rebuilds only when the types really changed, then restores the selection by
                    // name. For example, with Safety at index 2, a new Building type sorts before
                    // it, so Safety moves to index 3 and the index follows. If the selected type
                    // disappears, IndexOf gives -1 and Max picks 0, "All".
                    if (!types.SequenceEqual(Categories.Skip(1)))
                    {
                        var selected = SelectedCategory;
                        while (Categories.Count > 1)
                            Categories.RemoveAt(1);
                        foreach (var type in types)
                            Categories.Add(type);
                        CategorySelectedIndex = Math.Max(0, Categories.IndexOf(selected));
                    }
                });

            // The category is captured when each predicate is built, and the match is exact and
            // case-sensitive. Filter re-applies the newest predicate to every item.
            var filter = this.WhenAnyValue(x => x.CategorySelectedIndex)
                .Select(_ => SelectedCategory)
                .Select(category => (Func<NotificationItemViewModel, bool>)(item => category == null || item.Classification == category));
            feed.Filter(filter)
                .Sort(SortExpressionComparer<NotificationItemViewModel>.Descending(x => x.Date))
                .Bind(out _filterGroup)
                .Subscribe();

            feed.Connect();
        }

        /// <summary>
        /// The type chosen, or null for all.
        /// </summary>
        private string SelectedCategory => CategorySelectedIndex > 0 && CategorySelectedIndex < Categories.Count ? Categories[CategorySelectedIndex] : null;

        public ObservableCollection<string> Categories { get; }

        [Reactive]
        public int CategorySelectedIndex { get; set; }

        public ReadOnlyObservableCollection<NotificationItemViewModel> FilterGroup => _filterGroup;

        [Reactive]
        public bool IsRefreshing { get; set; }

        public ICommand RefreshCommand { get; }

        public ICommand ShowNotificationDetailCommand { get; }

        /// <summary>
        /// Asks the server for the building's notifications now.
        /// </summary>
        public Task Refresh() => _notificationService?.ForceRefresh() ?? Task.CompletedTask;
    }
}
