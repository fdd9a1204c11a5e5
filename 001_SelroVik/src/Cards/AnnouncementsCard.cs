/*
 * Shows the newest building or safety announcement as a dashboard card. The constructor subscribes
 * once to the notification service's change stream. It filters and sorts that stream and pushes
 * the top item into Notification on the main thread. Each change to Notification then re-raises
 * IsCardVisible so bindings recompute visibility. Update only re-raises visibility, because the
 * data arrives through the subscription and not per building.
 */
using System;
using ZallaRa.Resources;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Notifications;
using ZallaRa.Enum;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using DynamicData;
using DynamicData.Binding;
using Splat;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Card = SelroVik.Cards.Card;
using INotificationService = SelroVik.Services.Interface.INotificationService;

namespace SelroVik.Cards
{
    public class AnnouncementsCard : Card
    {
        readonly INotificationService _notificationService;
        
        [ObservableAsProperty]
        public NotificationItemViewModel Notification { get; } = default!;

        private static readonly DataTemplate _template = new AnnouncementsCardTemplate();
        
        public override DataTemplate Template => _template;
        
        public AnnouncementsCard() : this(null)
        {
        }

        
        /// <summary>
        /// Falls back to the Splat locator when no service is passed. If neither yields a service,
        /// Notification stays null and the card stays hidden.
        /// </summary>
        public AnnouncementsCard(INotificationService? notificationService = null): base(AppResources.Cards_AnnouncementsCard)
        {
            _notificationService = notificationService ?? Locator.Current.GetService<INotificationService>();
            if (_notificationService is null)
                return;
            
            // Classification must equal "Building" or "Safety", ignoring case. Sorting by Date
            // descending makes the first sorted item the newest. On an empty set, FirstOrDefault
            // gives a default pair whose Value is null.
            _notificationService.Connect()
                .Filter(x => x.Classification.Equals("Building", System.StringComparison.InvariantCultureIgnoreCase) || x.Classification.Equals("Safety", System.StringComparison.InvariantCultureIgnoreCase))
                .Sort(SortExpressionComparer<NotificationItemViewModel>.Descending(t => t.Date), resetThreshold: 100)
                .Select(x => x.SortedItems.FirstOrDefault().Value)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.Notification);

            this.WhenAnyValue(x => x.Notification)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsCardVisible)));
        }

        public override bool IsCardVisible => base.IsCardVisible && Notification != null && AppRights.CheckRight(NotificationRights.View) && AppRights.CheckRight(WidgetsRights.AnnouncementsOrSafetyPrecautionCard);

        public override System.Threading.Tasks.Task Update(BuildingViewModel selectedBuilding)
        {
            this.RaisePropertyChanged(nameof(IsCardVisible));
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
