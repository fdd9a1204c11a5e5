/*
 * Binds a reactive view model for bookings made for others to a list, filter pickers and
 * pull-to-refresh controls, creating the view model when none is set. Every binding is made inside
 * WhenActivated and disposed together when the view deactivates. Refresh runs the view model's
 * Refresh command, and that command's executing state drives both the pull-to-refresh spinner and
 * the busy indicator.
 */
using System;
using SelroVik.Interface;
using SelroVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using ZallaRa.Resources;
using System.Reactive;
using System.Threading.Tasks;
using AiForms.Renderers;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, IRefreshablePage
    {
        public ForOthersBookingsView()
        {
            // A view model is created only when none is set, so the bindings below always have a
            // source.
            ViewModel ??= new ForOthersBookingsViewModel();

            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.AllBookings, v => v.Listview.ItemsSource).DisposeWith(disposables);
                // The list is visible only when it holds bookings; a count of 0 hides it.
                this.OneWayBind(ViewModel, vm => vm.AllBookings.Count, v => v.Listview.IsVisible, l => l > 0).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.DateText, v => v.BookingDateText.Text).DisposeWith(disposables);
                // The count fills the placeholder of the resource string, so 3 bookings formats 3
                // into the text.
                this.OneWayBind(ViewModel, vm => vm.AllBookings.Count, v => v.BookingText.Text, l => string.Format(AppResources.Booking_ShowingBooking, l)).DisposeWith(disposables);
                // This is a two-way binding, so items selected in the list flow back into
                // SelectedBookings.
                this.Bind(ViewModel, vm => vm.SelectedBookings, v => v.Listview.SelectedItems).DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Refresh, v => v.PullToRefresh.RefreshCommand).DisposeWith(disposables);
                this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting).BindTo(this, x => x.PullToRefresh.IsRefreshing).DisposeWith(disposables);
                this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting).BindTo(this, x => x.BusyIndicator.IsBusy).DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Statuses, v => v.StatusPicker.Items).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Status, v => v.StatusPicker.SelectedItem).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Floors, v => v.FloorPicker.Items).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Floor, v => v.FloorPicker.SelectedItem).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Date, v => v.DatePicker.Date).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.StartTime, v => v.StartTimePicker.Time).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.EndTime, v => v.EndTimePicker.Time).DisposeWith(disposables);

                // The empty panel shows only when no refresh is running and there are no bookings,
                // so it stays hidden while a load is in progress.
                this.WhenAnyValue(x => x.ViewModel.IsRefreshing, x => x.ViewModel.AllBookings.Count, (b,i) => !b && i == 0).BindTo(this, x => x.NoFavouritesPanel.IsVisible).DisposeWith(disposables);
            });
        }

        public void Appearing()
        {
        }

        public void Disappearing()
        {
        }

        public async Task Refresh()
        {
            ViewModel ??= new ForOthersBookingsViewModel();
            // Awaiting the command's observable waits until this refresh run completes.
            await ViewModel.Refresh.Execute();
        }
    }
}
