/*
 * Loads the page's XAML, then binds the attendee autocomplete's suggestion list and text to
 * appointment properties looked up by name on the page's binding context.
 */
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Spaces;

namespace SelroVik.Pages.Booking
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookingAttendeesPage : ContentPage
    {
        public BookingAttendeesPage ()
		{
			// Must run before the bindings below, since it creates autoCompleteAttendees from the
			// XAML.
			InitializeComponent ();

            // Bind the attendee search box to the appointment.
            autoCompleteAttendees.SetBinding(SfAutoComplete.DataSourceProperty, nameof(SpaceAppointment.AutoCompleteSource), BindingMode.OneWay);
            // OneWay means text typed into the box never flows back to CurrentAttendeesText.
            autoCompleteAttendees.SetBinding(SfAutoComplete.TextProperty, nameof(SpaceAppointment.CurrentAttendeesText), BindingMode.OneWay);
        }
    }
}
