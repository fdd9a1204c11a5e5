/*
 * Partial view class that lets callers holding it as an IRefreshablePage trigger a refresh, which
 * it passes on to its bound view model.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.SfCalendar.XForms;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using Xamarin.CommunityToolkit.Helpers;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, Interface.IRefreshablePage
    {
        /// <summary>
        /// Implements the interface member by delegating to the view model's RefreshItems, so the
        /// reload logic lives in the view model.
        /// </summary>
        public void RefreshItems() =>
                ViewModel.RefreshItems();
    }
}
