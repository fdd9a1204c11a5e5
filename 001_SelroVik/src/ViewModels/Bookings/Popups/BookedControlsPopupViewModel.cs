/*
 * Backs a popup that offers add-ons for an existing room booking: catering, presentation aids and
 * hearing aids. The constructor fixes which options are shown from the space's flags and the
 * user's rights, and each command opens the matching page for the booked space.
 */
using SelroVik.Pages.Popups;
using SelroVik.Pages.Workspace.Controls;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Enum;
using ReactiveUI;
using System;
using System.Reactive;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Bookings.Popups
{
    public class BookedControlsPopupViewModel : ReactiveViewModel
    {
        public bool IsCateringVisible { get; }
        public bool IsPresentationAidsVisible { get; }
        public bool IsHearingAidsVisible { get; }
        public ReactiveCommand<Unit, Unit> AddCatering { get; }
        public ReactiveCommand<Unit, Unit> AddPresentationAids { get; }
        public ReactiveCommand<Unit, Unit> AddHearingAids { get; }


        public BookedControlsPopupViewModel(SpaceViewModel space, SpaceAppointment booking)
        {
            IsCateringVisible = space.IsSpaceCateringVisible;
            // Presentation and hearing aids need both the space flag and the AddAmendments right,
            // while catering needs only the space flag.
            IsPresentationAidsVisible = space.IsPresentationAidsVisible && AppRights.CheckRight(BookingPartyRights.AddAmendments);
            IsHearingAidsVisible = space.IsHearingAidsVisible && AppRights.CheckRight(BookingPartyRights.AddAmendments);

            AddCatering = ReactiveCommand.CreateFromTask(async () =>
            {
                var cutOffDays = BuildingService.Instance.SelectedBuilding.PreBookCatDays;
                var cutOffTime = BuildingService.Instance.SelectedBuilding.PreBookCatTime;
                // The cut-off is counted back from the booking's start date at the building's
                // cut-off time; for a booking on day D with PreBookCatDays 2 and PreBookCatTime
                // 14:00 it falls on day D−2 at 14:00.
                var cutOffDateTime = booking.StartTime.Date.AddDays(-cutOffDays).Add(cutOffTime);
                // Ordering is allowed up to and including the cut-off moment, compared against
                // local DateTime.Now.
                if (cutOffDateTime >= DateTime.Now)
                {
                    // Switches to the bookings route first, so the catering page is pushed onto
                    // that navigation stack.
                    await App.Navigate("//bookings", false);
                    await Shell.Current.Navigation.PushAsync(new RoomCateringPage(space.NodeId, space.SpaceId, booking));
                }
                else
                    new CutOffPassedPopup().Show(false);
            });
            AddPresentationAids = ReactiveCommand.CreateFromTask(async () =>
            {
                // The current page is popped before the equipment page is pushed, so going back
                // from that page skips the page the popup was opened from.
                await Shell.Current.Navigation.PopAsync(false);
                await Shell.Current.Navigation.PushAsync(new RoomEquipmentPage(space.NodeId, "PresentationAid", booking));
            });
            AddHearingAids = ReactiveCommand.CreateFromTask(async () =>
            {
                await Shell.Current.Navigation.PopAsync(false);
                await Shell.Current.Navigation.PushAsync(new RoomEquipmentPage(space.NodeId, "HearingAid", booking));
            });
        }
    }
}
