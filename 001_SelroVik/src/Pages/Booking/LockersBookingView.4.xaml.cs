/*
 * Lets the locker bookings view be refreshed by running its view model's LoadLockerBookings
 * command and awaiting that command's completion.
 */
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage
    {
        public async void RefreshAsync()
        {
            // When no view model is bound yet, a refresh does nothing.
            if (ViewModel != null)
                await ViewModel.LoadLockerBookings.Execute().GetAwaiter();
        }
    }
}
