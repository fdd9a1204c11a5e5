using System.Reactive.Linq;
using System.Reactive.Subjects;
using SelroVik.ViewModels.Bookings;
using ZallaRa.IntelliCache;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingAttendeesPage {
    }
}
