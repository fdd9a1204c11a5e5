using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using System.Reactive.Disposables;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryBookingsView : ReactiveContentView<SummaryBookingsViewModel>
    {       
        
    }
}
