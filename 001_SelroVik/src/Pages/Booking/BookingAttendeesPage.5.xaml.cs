/*
 * Binds the booking attendees page to a supplied booking view model and points its CRM validator
 * at the one held by that view model's validation service.
 */
using SelroVik.Booking.Pages;
using SelroVik.Pages.Addresses;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using ZallaRa.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingAttendeesPage : ContentPage
    {
        public BookingAttendeesPage(BookingViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            // XAML bindings and the code-behind both use this one view model instance.
            BindingContext = ViewModel;
            CrmValidator.Validator = ViewModel.CrmValidationService.CrmValidator;

            ((MainTabbedPage)Application.Current.MainPage).Creator = "meetingroom.external@company.example";
        }

        private BookingViewModel ViewModel { get; set; }
    }
}
