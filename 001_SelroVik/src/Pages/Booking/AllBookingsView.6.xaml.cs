/*
 * Xamarin.Forms view bound to AllBookingsViewModel that, as an IRefreshablePage, passes refresh
 * requests on to its view model.
 */
using SelroVik.ViewModels.Bookings;
using SelroVik.Interface;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Services;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        public new BookingsPage Page { get; set; }

        public AllBookingsView ()
		{
			InitializeComponent ();
            
		}

        public void Refresh()
        {
            // Does nothing while no ViewModel is assigned, because the null-conditional call is
            // skipped.
            ViewModel?.Refresh();
        }
    }
}
