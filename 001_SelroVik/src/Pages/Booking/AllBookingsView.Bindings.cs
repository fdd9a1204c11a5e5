/*
 * Shows a filterable list of bookings with pull-to-refresh and cancellation of the selected
 * bookings, wiring each control to AllBookingsViewModel through ReactiveUI bindings. The bindings
 * are created inside WhenActivated and tied to its disposables, so they live only while the view
 * is active. Refresh can be called from outside and creates a view model first if none is set.
 */
using System;
using SelroVik.Interface;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.ViewModels.Bookings;
using ZallaRa.Helpers;
using ZallaRa.Models;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZallaRa.Resources;

namespace SelroVik.Pages.Booking
{
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        public AllBookingsView()
        {
            InitializeComponent();

            // Every binding is added to disposables, so deactivation tears all of them down and a
            // later activation does not stack duplicates.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.AllBookings, v => v.Listview.ItemsSource).DisposeWith(disposables);
                // The list is hidden when the bookings count is 0 and shown when it is 1 or more.
                this.OneWayBind(ViewModel, vm => vm.AllBookings.Count, v => v.Listview.IsVisible, l => l > 0).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.DateText, v => v.BookingDateText.Text).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.AllBookings.Count, v => v.BookingText.Text, l => string.Format(AppResources.Booking_ShowingBooking, l)).DisposeWith(disposables);
                // Two-way, so picking rows in the list updates SelectedBookings, and changes made
                // by the view model show in the list.
                this.Bind(ViewModel, vm => vm.SelectedBookings, v => v.Listview.SelectedItems).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SelectedBookings.Count, v => v.BottomPanel.IsVisible, s => s > 0).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CancelBookings, v => v.CancelBookingsButton).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Refresh, v => v.PullToRefresh.RefreshCommand).DisposeWith(disposables);
                // Follows the command's own IsExecuting rather than the view model's IsRefreshing,
                // so the pull spinner stops when Refresh finishes.
                this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting).BindTo(this, vm => vm.PullToRefresh.IsRefreshing).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.IsRefreshing, v => v.BusyIndicator.IsBusy).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Statuses, v => v.StatusPicker.Items).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Status, v => v.StatusPicker.SelectedItem).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Floors, v => v.FloorPicker.Items).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Floor, v => v.FloorPicker.SelectedItem).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Date, v => v.DatePicker.Date).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.StartTime, v => v.StartTimePicker.Time).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.EndTime, v => v.EndTimePicker.Time).DisposeWith(disposables);

                // With IsRefreshing false and 0 bookings the panel shows; while a refresh runs it
                // stays hidden even at 0.
                this.WhenAnyValue(x => x.ViewModel.IsRefreshing, x => x.ViewModel.AllBookings.Count, (b, i) => !b && i == 0).BindTo(this, x => x.NoFavouritesPanel.IsVisible).DisposeWith(disposables);
            });
        }

        public async Task Refresh()
        {            
            // Without this, calling Refresh before a view model is assigned would fail on the null
            // ViewModel.
            if (ViewModel == null) ViewModel = new AllBookingsViewModel();
            await ViewModel.Refresh.Execute();
        }
    }
}
