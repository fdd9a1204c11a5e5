using System;
using System.Windows.Input;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Notifications;
using SelroVik.Services.Interface;
using Splat;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.ViewModels.Notifications
{
    /// <summary>
    /// One notification of the building's feed: its texts, when it was published, and whether the user has
    /// opened it.
    /// </summary>
    public class NotificationItemViewModel : ReactiveViewModel
    {
        public NotificationItemViewModel(NotificationModel model)
        {
            Model = model;
            IsRead = model.IsRead;
            ShowDetail = new Command(async () =>
            {
                await Shell.Current.Navigation.PushAsync(new NotificationDetailPage(this));
                var service = Locator.Current.GetService<INotificationService>();
                if (service != null)
                    await service.SetRead(Id);
            });
        }

        public NotificationModel Model { get; }

        public int Id => Model.Notification_Id;

        /// <summary>
        /// The type, e.g. Building, Safety or Visitors; never null.
        /// </summary>
        public string Classification => Model.Classification ?? string.Empty;

        public string Header => Classification;

        public string Title => Model.Notification_Title;

        public string ShortMessage => Model.Notification_Short_Message;

        public string Message => Model.Notification_Message;

        /// <summary>
        /// When the notification was published, in local time.
        /// </summary>
        public DateTime Date => Model.Available_From.ToLocalTime();

        public string DateText => Date.ToString("g");

        /// <summary>
        /// The list groups the notifications by this day.
        /// </summary>
        public string Day => Date.Date == DateTime.Today ? AppResources.Today : Date.ToString("D");

        /// <summary>
        /// The notification's picture; only https links are loaded.
        /// </summary>
        public ImageSource Image =>
            Uri.TryCreate(Model.ImageURI, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps ? ImageSource.FromUri(uri) : null;

        [Reactive]
        public bool IsRead { get; set; }

        /// <summary>
        /// Opens the notification's detail and marks it read.
        /// </summary>
        public ICommand ShowDetail { get; }
    }
}
