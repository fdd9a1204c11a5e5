using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingOnBehalfPage : ReactiveContentPage<BookingOnBehalfViewModel>
    {
    }
}
