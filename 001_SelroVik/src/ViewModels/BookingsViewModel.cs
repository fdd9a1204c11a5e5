using System.Collections.Generic;
using ZallaRa.Enum;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The bookings tab: which of its sub-tabs (spaces, lockers, made for others, all bookings) the user's
    /// rights show.
    /// </summary>
    public class BookingsViewModel : ReactiveViewModel
    {
        public bool IsSpacesVisible => AppRights.CheckRight(BookingRights.ViewIfReceiver);

        public bool IsLockersVisible => AppRights.CheckRight(LockerRights.Full);

        public bool IsForOthersVisible => AppRights.CheckRight(BookingRights.BookSpace);

        public bool IsAllBookingsVisible => AppRights.CheckRight(WidgetsRights.PendingBooking);

        /// <summary>
        /// The sub-tabs' visibility in their order.
        /// </summary>
        public IReadOnlyList<bool> TabVisibility => new[] { IsSpacesVisible, IsLockersVisible, IsForOthersVisible, IsAllBookingsVisible };
    }
}
