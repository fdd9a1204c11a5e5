using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingAttendeesPage : ContentPage
    {
    }
}
