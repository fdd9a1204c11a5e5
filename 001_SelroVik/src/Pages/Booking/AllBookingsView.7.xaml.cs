/*
 * Hosts the bookings list and passes user actions to its AllBookingsViewModel: the add tap opens
 * the booking-creation page without a navigation bar, and a list-item tap hands that booking to
 * the view model. RefreshBindings lets a view model ask this view to reload it.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using ZallaRa.Services;
using ZallaRa.Models;
using SelroVik.Interface;
using SelroVik.Pages.Booking;
using SelroVik.Services;
using SelroVik.Services.Booking;
using SelroVik.Services.Sensor;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        public AllBookingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a view model implementing IRefreshablePage receives the callback; any other is
        /// ignored.
        /// </summary>
        public void RefreshBindings(ViewModelBase viewModel)
        {
            if (viewModel is IRefreshablePage refreshablePageViewVM)
            {
                refreshablePageViewVM.OnRefresh = this.OnRefresh;
            }
        }

        /// <summary>
        /// Callers reaching this through OnRefresh get no task, so they cannot wait for the reload.
        /// </summary>
        public async void OnRefresh()
        {
            await ViewModel.Refresh();
        }

        async void OnAddTap(Object sender, EventArgs args)
        {
            await VALRITONavigationService.PushAsync(typeof(CreateBookingView), withNavigationBar: false);
        }

        /// <summary>
        /// Taps whose item data is not a BookingItemViewModel are ignored.
        /// </summary>
        void OnBookingTap(Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemData is BookingItemViewModel bookingVM)
            {
                ViewModel.OpenBookingTap(bookingVM);
            }
        }
    }
}
