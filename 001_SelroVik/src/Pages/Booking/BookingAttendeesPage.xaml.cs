/*
 * Manages a booking's attendee list on a page bound to a SpaceAppointment. The appointment's
 * search cache is loaded when the page appears and saved when it disappears. Typed text that is a
 * valid email opens a popup for entering a visitor, while picked suggestions are appended
 * directly. Button handlers remove attendees, add favourites and confirm the visitor popup through
 * AddVisitor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Helpers;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Models;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Task = System.Threading.Tasks.Task;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingAttendeesPage : ContentPage
    {
        public BookingAttendeesPage(SpaceAppointment app)
        {
            InitializeComponent();
            // The template is rebuilt from this factory each time it is needed, with its root set
            // to this page.
            PopupLayout.PopupView.ContentTemplate = new DataTemplate(() => new AddVisitorTemplate { root = this }.LoadDataTemplate());
            BindingContext = app;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var app = BindingContext as SpaceAppointment;
            await app.LoadSearchCache();

            // With no attendees yet, the page switches to the tab at index 1.
            if (!app.Attendees.Any())
                TabView.SelectedIndex = 1;
        }

        protected override async void OnDisappearing()
        {
            var app = BindingContext as SpaceAppointment;
            // The cache is saved before base.OnDisappearing runs.
            await app.SaveSearchCache();

            base.OnDisappearing();
        }

        private async void autoCompleteAttendees_Completed(object sender, EventArgs e)
        {
            var email = autoCompleteAttendees.Text.Trim();
            if (!email.IsValidEmail()) {
                // Blank input clears the error flag instead of setting it. For example, "abc"
                // flags an error, but "  " does not.
                attendeeTextInput.HasError = !string.IsNullOrWhiteSpace(email);
                return;
            }

            // Places the popup 10 units lower than where its bottom edge would meet the page's
            // bottom edge.
            PopupLayout.PopupView.StartY = (int) (Height - PopupLayout.PopupView.Height) + 10;

            // Seeds the popup with a new visitor view model that carries the typed email.
            PopupLayout.PopupView.BindingContext = new AttendeeViewModel(new PersonModel(email)) { IsVisitor = true };
            PopupLayout.Show(false);
            attendeeTextInput.HasError = false;

            // Waits briefly, then clears the input.
            await Task.Delay(100);
            autoCompleteAttendees.Text = "";
            autoCompleteAttendees.Clear();
        }

        private async void autoCompleteAttendees_SelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.AddedItems == null)
                return;

            var app = BindingContext as SpaceAppointment;
            await Task.Delay(100);
            autoCompleteAttendees.Text = "";
            autoCompleteAttendees.Clear();

            await Task.Delay(500);
            // If the added item is not an AttendeeViewModel, nothing is added. Duplicates are
            // checked with the collection's own equality, not by email.
            var item = e.AddedItems as AttendeeViewModel;
            if (item != null && !app.Attendees.Contains(item))
                app.Attendees.Add(item);
        }

        private void RemoveAttendee_Clicked(object sender, EventArgs e)
        {
            var app = base.BindingContext as SpaceAppointment;
            if (app == null || !(((Element) sender).BindingContext is AttendeeViewModel vm))
                return;

            // IsAdded is cleared before the view model leaves the list.
            vm.IsAdded = false;
            app?.Attendees.Remove(vm);
        }

        private void AddFavourite_Clicked(object sender, EventArgs e)
        {
            var app = base.BindingContext as SpaceAppointment;;
            if (app == null || !(((Element) sender).BindingContext is AttendeeViewModel person))
                return;

            // IsAdded is set even when a matching email, compared case-insensitively, stops the
            // append below.
            person.IsAdded = true;

            if (app.Attendees.Any(x => x.Email.Equals(person.Email, StringComparison.InvariantCultureIgnoreCase)))
                return;

            app.Attendees.Add(person);
        }

        private void CloseButton_OnClicked(object sender, EventArgs e)
        {
            PopupLayout.IsOpen = false;
        }

        private void AddVisitor_Clicked(object sender, EventArgs e)
        {
            var vm = (((Element) sender).BindingContext as AttendeeViewModel);
            // If validation fails, the popup stays open and nothing is added.
            if (!vm.Validate())
                return;

            // DisplayName is built as "First Last". For example, "Ann" and "Lee" give "Ann Lee".
            vm.DisplayName = vm.FirstName + " " + vm.LastName;
            var app = base.BindingContext as SpaceAppointment;
            app.AddVisitor(vm);
            PopupLayout.IsOpen = false;
        }
    }
}
