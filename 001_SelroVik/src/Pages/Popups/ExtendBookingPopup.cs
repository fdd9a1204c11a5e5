/*
 * Shows one button for each length the view model offers. Tapping a button sets the view model's
 * Choice, which the label below the buttons shows and which enables OK through IsChoiceSelected.
 * OK closes the popup and then runs the booking's ExtendCommand with the chosen value; Cancel only
 * closes.
 */
using System;
using System.Reactive.Linq;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// Offers to extend a booking by one of ExtendBookingPopupViewModel's lengths; confirming moves the
    /// booking's end on by it.
    /// </summary>
    public class ExtendBookingPopup : PopupPage
    {
        public ExtendBookingPopup(SpaceAppointment booking, ExtendBookingPopupViewModel viewModel = null)
        {
            // The buttons below are built from BookingItems once, here, so items added to it later
            // get no button.
            ViewModel = viewModel ?? new ExtendBookingPopupViewModel();
            BindingContext = ViewModel;

            var choices = new StackLayout { Spacing = 10 };
            foreach (var item in ViewModel.BookingItems)
            {
                var button = new Button { Text = item.Text, Style = Resource("ButtonSecondary") };
                button.Clicked += (sender, e) => ViewModel.Choice = item;
                choices.Children.Add(button);
            }

            var confirm = new Button { Text = ZallaRa.Resources.AppResources.OK, Style = Resource("ButtonPrimary") };
            confirm.SetBinding(IsEnabledProperty, nameof(ExtendBookingPopupViewModel.IsChoiceSelected));
            confirm.Clicked += async (sender, e) =>
            {
                // Choice.Value is read below, so nothing runs unless a length has been picked.
                if (!ViewModel.IsChoiceSelected)
                    return;
                // The popup is off the modal stack before the extension runs, so the command's
                // work happens with the popup already gone.
                await CloseAsync();
                await booking.ExtendCommand.Execute(ViewModel.Choice.Value);
            };
            var cancel = new Button { Text = ZallaRa.Resources.AppResources.Cancel, Style = Resource("ButtonSecondary") };
            cancel.Clicked += async (sender, e) => await CloseAsync();

            var chosen = new Label { Style = Resource("Paragraph") };
            // A path on the binding context, the view model; the label stays empty until a length
            // is picked.
            chosen.SetBinding(Label.TextProperty, "Choice.Text");

            Content = Card(new Label { Text = ZallaRa.Resources.AppResources.Booking_ExtendBooking, Style = Resource("Heading3") }, choices, chosen, confirm, cancel);
        }

        public ExtendBookingPopupViewModel ViewModel { get; }
    }
}
