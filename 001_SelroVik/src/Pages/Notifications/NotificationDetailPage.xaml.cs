/*
 * Shows one notification: the XAML layout is built first, then bound to the given view model so
 * its bindings resolve against that notification.
 */
using SelroVik.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Notifications
{
    /// <summary>
    /// One notification in full.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        public NotificationDetailPage(NotificationItemViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
