/*
 * Handles the bookings list's filter drawer, pull-to-refresh and swipe-to-cancel. The swipe
 * handlers keep _isSwiping up to date so pull-to-refresh stays off while a row is open. The swipe
 * view's tap cancels its bound booking through the view model's CancelBooking command.
 */
using System;
using System.Reactive.Linq;
using SelroVik.ViewModels.Bookings;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Booking
{
    /// <summary>
    /// The handlers and row views AllBookingsView's InitializeComponent wires.
    /// </summary>
    public partial class AllBookingsView
    {
        /// <summary>
        /// True from the start of a swipe until the row ends closed or is reset; a row left open
        /// keeps it true.
        /// </summary>
        private bool _isSwiping;

        private void FilterButton_Clicked(object sender, EventArgs e)
        {
            filterDrawer.ToggleDrawer();
        }

        private async void UpdateButton_Clicked(object sender, EventArgs e)
        {
            // Closes the drawer, then reloads the list.
            filterDrawer.IsOpen = false;
            await Refresh();
        }

        private object CreateRefreshingView() => BookingCards.Refreshing();

        private object CreateBookingItemView() => BookingCards.Card(false);

        private object CreateSelectedBookingItemView() => BookingCards.Card(true);

        private object CreateLeftSwipeView() => BookingCards.Swipe("Swipe_Cancel", TapCancel_OnTapped, null, true);

        private void SfPullToRefresh_OnPulling(object sender, PullingEventArgs e)
        {
            if (_isSwiping || Listview.ScrollY > 0)
                e.Cancel = true;
        }

        private void listview_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            _isSwiping = true;
            // Only upcoming bookings can be swiped to cancel.
            if (!(e.ItemData is BookingItemViewModel booking) || booking.Type != "Upcoming")
                e.Cancel = true;
        }

        private void Listview_OnSwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // A swipe that ends with a nonzero offset leaves the row open, so the flag stays set;
            // an offset of 0 means the row snapped back.
            _isSwiping = e.SwipeOffset != 0;
        }

        private void Listview_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
            _isSwiping = false;
        }

        private async void TapCancel_OnTapped(object sender, EventArgs e)
        {
            if (!((sender as Element)?.BindingContext is BookingItemViewModel booking) || ViewModel == null)
                return;
            // Closes the open row before cancelling; the booking comes from the tapped view's
            // BindingContext.
            Listview.ResetSwipe();
            await ViewModel.CancelBooking.Execute(booking);
        }
    }
}
