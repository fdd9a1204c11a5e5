/*
 * Builds the notifications page, then binds its Syncfusion list's items to the binding context's
 * FilterGroup property.
 */
using SelroVik.ViewModels.Notifications;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Notifications
{
    public partial class NotificationListPage : ContentPage
    {
        public NotificationListPage()
        {
            InitializeComponent();

            // The path is resolved against whatever BindingContext the page receives.
            notificationList.SetBinding(SfListView.ItemsSourceProperty, nameof(NotificationListViewModel.FilterGroup));
        }
    }
}
