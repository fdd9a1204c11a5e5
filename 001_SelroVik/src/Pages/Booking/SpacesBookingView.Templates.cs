/*
 * Loads SpacesBookingView's bookings grouped by day and supplies its row and swipe views. After
 * each load or cancel, NoFavouritesPanel is shown exactly when BookingGroups is empty.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.ViewModels.Bookings;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Booking
{
    /// <summary>
    /// The row views SpacesBookingView's InitializeComponent wires, its refresh and the swipe views' actions.
    /// </summary>
    public partial class SpacesBookingView
    {
        /// <summary>
        /// Loads the user's bookings and shows them grouped by day.
        /// </summary>
        public async Task Refresh()
        {
            if (ViewModel == null)
            {
                ViewModel = new SpacesBookingViewModel();
                // The list is bound to BookingGroups only once, when the view model is first
                // created; later refreshes update that same view model.
                Listview.SetBinding(SfListView.ItemsSourceProperty, new Binding(nameof(SpacesBookingViewModel.BookingGroups), source: ViewModel));
            }
            await ViewModel.Refresh.Execute();
            NoFavouritesPanel.IsVisible = !ViewModel.BookingGroups.Any();
        }

        private object CreateRefreshingView() => BookingCards.Refreshing();

        private object CreateGroupHeader() => BookingCards.GroupHeader();

        private object CreateBookingItem() => CreateBookingItemCell();

        /// <summary>
        /// The left swipe view cancels through TapCancel_OnTapped; the right one comes from
        /// ShowDetailItemTemplate.
        /// </summary>
        private object CreateLeftSwipeView() => BookingCards.Swipe("Swipe_Cancel", TapCancel_OnTapped, null, true);

        private object CreateRightSwipeView() => new ShowDetailItemTemplate().LoadDataTemplate();

        private async void TapCancel_OnTapped(object sender, EventArgs e)
        {
            if (!((sender as Element)?.BindingContext is BookingItemViewModel booking) || ViewModel == null)
                return;
            Listview.ResetSwipe();
            // The row is closed before CancelBooking runs. The empty panel is updated afterwards,
            // because a cancel can leave no groups.
            await ViewModel.CancelBooking.Execute(booking);
            NoFavouritesPanel.IsVisible = !ViewModel.BookingGroups.Any();
        }
    }
}
