using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using SelroVik.ViewModels.Bookings.Popups;
using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// Offered once a booking is made: order catering or book presentation or hearing aids for it, or finish.
    /// Finishing closes the booking page too.
    /// </summary>
    public class BookedControlsPopup : PopupPage
    {
        public BookedControlsPopup(BookedControlsPopupViewModel viewModel)
        {
            BindingContext = viewModel;
            var done = new Button { Text = ZallaRa.Resources.AppResources.OK, Style = Resource("ButtonSecondary") };
            done.Clicked += async (sender, e) =>
            {
                await CloseAsync();
                if (Shell.Current?.Navigation.NavigationStack.Count > 1)
                    await Shell.Current.Navigation.PopAsync();
            };
            Content = Card(
                new Label { Text = ZallaRa.Resources.AppResources.Booking_AddToBooking, Style = Resource("Heading3") },
                Choice(ZallaRa.Resources.AppResources.Search_Question3Catering, viewModel.IsCateringVisible, viewModel.AddCatering),
                Choice(ZallaRa.Resources.AppResources.Search_Question3PresentationAids, viewModel.IsPresentationAidsVisible, viewModel.AddPresentationAids),
                Choice(ZallaRa.Resources.AppResources.Search_Question3HearingAids, viewModel.IsHearingAidsVisible, viewModel.AddHearingAids),
                done);
        }

        /// <summary>
        /// A button that closes the popup and then runs the command.
        /// </summary>
        private Button Choice(string text, bool isVisible, ReactiveCommand<Unit, Unit> command)
        {
            var button = new Button { Text = text, Style = Resource("ButtonPrimary"), IsVisible = isVisible };
            button.Clicked += async (sender, e) =>
            {
                await CloseAsync();
                await command.Execute();
            };
            return button;
        }
    }
}
