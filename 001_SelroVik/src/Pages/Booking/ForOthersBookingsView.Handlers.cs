using System;
using System.Linq;
using System.Reactive.Linq;
using SelroVik.ViewModels.Bookings;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Booking
{
    /// <summary>
    /// The handlers ForOthersBookingsView.xaml names: the filter drawer, pull-to-refresh, swiping and the
    /// swipe views' cancel.
    /// </summary>
    public partial class ForOthersBookingsView
    {
        private bool _isSwiping;

        private void FilterButton_Clicked(object sender, EventArgs e)
        {
            filterDrawer.ToggleDrawer();
        }

        private async void UpdateButton_Clicked(object sender, EventArgs e)
        {
            filterDrawer.IsOpen = false;
            await Refresh();
        }

        private void SfPullToRefresh_OnPulling(object sender, PullingEventArgs e)
        {
            // No refresh while a row is swiped or the list is scrolled down.
            if (_isSwiping || Listview.ScrollY > 0)
                e.Cancel = true;
        }

        private void listview_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            _isSwiping = true;
            // Only bookings can be swiped, and a past or cancelled one cannot be cancelled.
            if (!(e.ItemData is BookingItemViewModel booking) || (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Left && booking.Type != "Upcoming"))
                e.Cancel = true;
        }

        private void Listview_OnSwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            _isSwiping = e.SwipeOffset != 0;
        }

        private void Listview_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
            _isSwiping = false;
        }

        private void BookingItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems?.LastOrDefault() is BookingItemViewModel booking)
                booking.ShowDetail.Execute().Subscribe();
        }

        /// <summary>
        /// The cancel swipe view: cancels the swiped booking.
        /// </summary>
        private async void TapCancel_OnTapped(object sender, EventArgs e)
        {
            if (!((sender as Element)?.BindingContext is BookingItemViewModel booking) || ViewModel == null)
                return;
            Listview.ResetSwipe();
            ViewModel.SelectedBookings.Clear();
            ViewModel.SelectedBookings.Add(booking);
            await ViewModel.CancelBookings.Execute();
        }
    }
}
