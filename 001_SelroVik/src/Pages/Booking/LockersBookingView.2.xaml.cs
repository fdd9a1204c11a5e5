using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using SelroVik.Data.Sync.Calendar;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockersBookingView : IRefreshablePage
    {
        /// <summary>
        /// Binds the picker date two-way and the time and bookings one-way, so only the date flows
        /// back to the view model. The busy subscriptions below follow whichever ViewModel is
        /// set, so it may be assigned after this constructor runs.
        /// </summary>
        public LockersBookingView()
        {
            
            InitializeComponent();
            

            this.Bind(ViewModel, vm => vm.Day, view => view.DayPicker.SelectedDate);
            this.OneWayBind(ViewModel, vm => vm.Time, view => view.TimePicker.SelectedIndex);

            this.OneWayBind(ViewModel, vm => vm.Bookings, view => view.LockerListView.ItemsSource);

            // Book and release share one busy indicator, so whichever command finishes first
            // re-enables the controls while the other may still run.
            this.WhenAnyObservable(x => x.ViewModel.BookCommand.IsExecuting).Subscribe(state =>
            {

                if (state)
                {
                    Busy.IsBusy = true;
                    LockerListView.IsEnabled = false;
                    DayPicker.IsEnabled = false;
                    TimePicker.IsEnabled = false;
                    return;
                }

                Busy.IsBusy = false;
                LockerListView.IsEnabled = true;
                DayPicker.IsEnabled = true;
                TimePicker.IsEnabled = true;
            });
            
            this.WhenAnyObservable(x => x.ViewModel.ReleaseCommand.IsExecuting).Subscribe(state =>
            {

                if (state)
                {
                    Busy.IsBusy = true;
                    LockerListView.IsEnabled = false;
                    DayPicker.IsEnabled = false;
                    TimePicker.IsEnabled = false;
                    return;
                }

                Busy.IsBusy = false;
                LockerListView.IsEnabled = true;
                DayPicker.IsEnabled = true;
                TimePicker.IsEnabled = true;
            });
            
            Bookings.Clicked += (sender, args) => this.NavigateTo<QR_CodeView>();



        }

        public Task RefreshPage()
        {
            Busy.IsBusy = true;
            // Replaces the view model; the bindings made in the constructor follow ViewModel, and
            // so do the IsExecuting subscriptions.
            ViewModel = Locator.Current.GetService<LockersBookingViewModel>();
            Busy.IsBusy = false;

            return Task.CompletedTask;
        }

        private void Swipe_Tapped(object sender, EventArgs e)
        {

            // Item taps only; a null or non-Booking binding context leaves nothing to release.
            var book = sender as View;
            var item = book?.BindingContext as ZallaRa.Models.Booking;
            if (item == null)
                return;
            var lock_no = item.LockerNumber;

            
            // Subscribe is needed because Execute returns a cold observable that does nothing
            // until subscribed.
            ViewModel.ReleaseCommand
                .Execute(lock_no)
                .Subscribe();
        }
    }
}
