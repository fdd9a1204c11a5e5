/*
 * On each activation, the view asks its view model to refresh if stale, then re-announces the
 * unread-announcement flag so bound controls re-read it.
 */
using System.Reactive.Disposables;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpacesBookingView : ReactiveContentView<SpacesBookingViewModel>, IRefreshablePage
    {
        public SpacesBookingView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Activation can occur before a view model is assigned; nothing is refreshed then.
                if (ViewModel == null) return;
                
                ViewModel.RefreshIfStale();

                // Raising the change notice makes bindings re-query the flag even if its value is
                // unchanged.
                ViewModel.OnPropertyChanged(nameof(ViewModel.ShowUnreadAnnouncementNotice));
            });
        }
    }
}
