/*
 * Xamarin.Forms page whose constructor only loads the controls declared in its XAML markup.
 */
using Xamarin.Forms;

namespace SelroVik.Pages.Notifications
{
    public partial class NotificationListPage : ContentPage
    {
        public NotificationListPage()
        {
            InitializeComponent();
        }
    }
}
