/*
 * Builds the list item template for one locker: a name label above Claim, Release and Unlock
 * buttons, each shown or hidden by a flag on the item's LockerViewModel, so the view model alone
 * decides which actions appear.
 */
using SelroVik.Pages.Locker;
using SelroVik.Pages.Reservation;
using SelroVik.Common;
using SelroVik.Services;
using SelroVik.ViewModels.Lockers;
using SelroVik.ViewModels.Reservations;
using SelroVik.ViewModels.Workspace;
using ZallaRa.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
    public partial class SpaceDetailPage : ContentPage
    {
        private static DataTemplate CreateLockerTemplate()
        {
            // The factory runs for each rendered item, so every locker gets its own label and
            // buttons instead of sharing one set.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(LockerViewModel.LockerName), BindingMode.TwoWay);

                var claimButton = new Button { Text = "Claim" };
                // Paths resolve against the item's binding context; nameof makes renaming a
                // LockerViewModel property a compile error instead of a silently empty binding.
                claimButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LockerViewModel.IsClaimVisible));

                var releaseButton = new Button { Text = "Release" };
                releaseButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LockerViewModel.IsReleaseVisible));

                var unlockButton = new Button { Text = "Unlock" };
                unlockButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LockerViewModel.IsUnlockVisible));

                return new StackLayout
                {
                    Children = { nameLabel, claimButton, releaseButton, unlockButton }
                };
            });
        }
    }
}
