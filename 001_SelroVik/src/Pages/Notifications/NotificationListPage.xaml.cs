/*
 * Code-behind for a notification list page: it refreshes its view model whenever shown and sends a
 * selected notification to the view model's detail command.
 */
using System.Linq;
using SelroVik.ViewModels.Notifications;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationListPage : ContentPage
    {
        public NotificationListPage()
        {
            InitializeComponent();
            // Needs to follow InitializeComponent, which creates notificationList.
            notificationList.GroupHeaderTemplate = LoadDataTemplate();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((NotificationListViewModel)BindingContext).Refresh();
        }

        private void SearchResultItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
#pragma warning disable 6602
            // Null when the event only removes items, as after the Clear below, so the type check
            // then skips it.
            var newSelection = e.AddedItems.FirstOrDefault();
#pragma warning restore 6602
            if (newSelection is NotificationItemViewModel)
            {
                ((NotificationListViewModel)BindingContext).ShowNotificationDetailCommand.Execute(newSelection);
                // Clearing lets the same notification be selected again to reopen it.
                notificationList.SelectedItems.Clear();
            }
        }
    }
}
