/*
 * Shows the bookings list, driven by an AllBookingsViewModel through ReactiveUI bindings that
 * exist only while the view is activated. RefreshData lets callers trigger a download and await
 * it.
 */
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        public AllBookingsView()
        {
            // In the designer only theme colours are set up, and no view model or bindings are
            // created.
            if (DesignMode.IsDesignModeEnabled)
            {
                AppThemeColorSwitcher.Initialise();

                return;
            }

            InitializeComponent();

            Title = "All Bookings";

            ViewModel = new AllBookingsViewModel();

            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.RefreshView, v => v.RefreshView.Command).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.IsRefreshing, v => v.RefreshView.IsRefreshing).DisposeWith(disposables);

                // Null lists are skipped, so the list keeps showing its previous items.
                this.WhenAnyValue(x => x.ViewModel.Bookings)
                    .Where(x => x != null)
                    .BindTo(this, v => v.BookingsList.ItemsSource)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.AddBooking, v => v.AddBooking).DisposeWith(disposables);

                // The empty-state label and the list always have opposite visibility.
                this.OneWayBind(ViewModel, vm => vm.HasBookings, v => v.NoBookingsLabel.IsVisible, x => !x);
                this.OneWayBind(ViewModel, vm => vm.HasBookings, v => v.BookingsList.IsVisible, x => x);
            });
        }

        public Task RefreshData()
        {
            // Yields a completed task when the view model or command is null.
            return ViewModel?.DownloadBookingsCommand?.Execute().ToTask() ?? Task.CompletedTask;
        }
    }
}
