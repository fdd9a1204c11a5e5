using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.Methods;
using SelroVik.Resources;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Lockers;
using ZallaRa.Services.NetCoreExtensions;
using ReactiveUI.XamForms;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage
    {
    }
}
