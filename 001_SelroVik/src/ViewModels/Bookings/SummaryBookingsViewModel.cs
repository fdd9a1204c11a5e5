namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// The summary of the user's space bookings: the same list as the spaces tab.
    /// </summary>
    public class SummaryBookingsViewModel : SpacesBookingViewModel
    {
    }
}
