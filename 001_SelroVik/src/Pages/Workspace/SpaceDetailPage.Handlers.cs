/*
 * Handles the claim, release and unlock buttons on the locker rows of a space detail page. Each
 * handler takes the page's space view model and the tapped row's locker view model, and shows a
 * busy state with locker text. It then awaits the matching locker command, reloads the space's
 * locker bank and clears the busy flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Lockers;
using System;
using System.Reactive.Linq;
using static ZallaRa.Resources.AppResources;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
    public partial class SpaceDetailPage : ContentPage
    {
        private async void Claim_Clicked(object sender, EventArgs e)
        {
            // The button's binding context is the locker of its row; if any cast fails, nothing
            // happens.
            if (BindingContext is SpaceViewModel space && sender is Button button && button.BindingContext is LockerViewModel locker)
            {
                space.IsBusyContent = Lockers_IsBusy;
                space.IsBusy = true;

                // Awaiting the command's observable waits for it to finish, so the refresh below
                // sees the new claim.
                await locker.Claim.Execute();

                // The true argument is passed to the bank's refresh; with no bank loaded, the
                // refresh is skipped.
                if (space.LockerBank != null)
                    await space.LockerBank?.Refresh(true);

                space.IsBusy = false;
            }
        }

        private async void Release_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is SpaceViewModel space && sender is Button button && button.BindingContext is LockerViewModel locker)
            {
                space.IsBusyContent = Lockers_IsBusy;
                space.IsBusy = true;

                // Same sequence as claiming, running the locker's release command instead.
                await locker.Release.Execute();

                if (space.LockerBank != null)
                    await space.LockerBank?.Refresh(true);

                space.IsBusy = false;
            }
        }

        private async void Unlock_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is SpaceViewModel space && sender is Button button && button.BindingContext is LockerViewModel locker)
            {
                space.IsBusyContent = Lockers_IsBusy;
                space.IsBusy = true;

                // Same sequence again, with the unlock command; the bank is refreshed afterwards
                // too.
                await locker.Unlock.Execute();

                if (space.LockerBank != null)
                    await space.LockerBank?.Refresh(true);

                space.IsBusy = false;
            }
        }
    }
}
