using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Cards;
using SelroVik.Pages.Notifications;
using SelroVik.Services;
using SelroVik.Services.Interface;
using Splat;
using Xamarin.Forms;
using ZallaRa.Enum;
using INotificationService = SelroVik.Services.Interface.INotificationService;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The home tab: the user's cards for the selected building, and the bell with the count of unread
    /// notifications.
    /// </summary>
    public class MainViewModel : ReactiveViewModel
    {
        private readonly IPreferenceService _preferenceService;
        private readonly INotificationService _notificationService;

        public MainViewModel() : this(null, null)
        {
        }

        public MainViewModel(IPreferenceService preferenceService, INotificationService notificationService)
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();
            _notificationService = notificationService ?? Locator.Current.GetService<INotificationService>();

            RefreshCommand = new Command(async () =>
            {
                IsRefreshing = true;
                await Refresh();
                IsRefreshing = false;
            });
            ShowNotificationsCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new NotificationListPage()));

            (_notificationService?.Connect() ?? Observable.Empty<IChangeSet<Notifications.NotificationItemViewModel, int>>())
                .Filter(x => !x.IsRead)
                .QueryWhenChanged(items => items.Count)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.NotificationCount);

            // The building is selected once its rights are set, so the bell follows them from then on.
            BuildingService.Instance.WhenAnyValue(x => x.SelectedBuilding)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsNotificationButtonVisible)));
        }

        public ObservableCollection<ICard> Cards => _preferenceService?.Cards;

        [Reactive]
        public bool IsRefreshing { get; set; }

        public ICommand RefreshCommand { get; }

        /// <summary>
        /// The unread notifications of the building.
        /// </summary>
        [ObservableAsProperty]
        public int NotificationCount { get; }

        public bool IsNotificationButtonVisible => AppRights.CheckRight(NotificationRights.View);

        public ICommand ShowNotificationsCommand { get; }

        /// <summary>
        /// Brings the cards and the notifications up to date for the selected building.
        /// </summary>
        public async Task Refresh()
        {
            this.RaisePropertyChanged(nameof(IsNotificationButtonVisible));
            this.RaisePropertyChanged(nameof(Cards));
            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null)
                return;

            // The notifications first: the announcements card shows only with one.
            if (_notificationService != null)
                await _notificationService.ForceRefresh();
            await building.RefreshKPIs();
            if (_preferenceService != null)
                await _preferenceService.UpdateCards(building);
        }
    }
}
