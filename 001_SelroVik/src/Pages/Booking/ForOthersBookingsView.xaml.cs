/*
 * Code-behind for a ReactiveUI view typed to ForOthersBookingsViewModel and marked as
 * IRefreshablePage; its constructor only builds the XAML content.
 */
using System.Reactive.Linq;
using SelroVik.Data;
using SelroVik.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, IRefreshablePage
    {
        public ForOthersBookingsView()
        {
            // Creates the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
