/*
 * These handlers keep a SpaceViewModel's display flags in line with its data, taking the view
 * model as the event sender and writing results back onto it. Some turn string settings or control
 * flags into visibility flags. Several recompute ShowInfo from one feature flag together with
 * IsLockers and IsCleanStatusVisible. ShowInfoCheckChanged reacts to ShowInfo by setting
 * IsCleanStatusVisible, and the clean-status handler rebuilds CurrentTasks when that flag is true.
 * Other handlers run view model commands when their toggles turn on, and most toggle handlers
 * finish with CheckEmpty.
 */
using SelroVik.Services.Interfaces;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Lockers;
using ZallaRa.Enums;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
	public partial class SpaceDetailPage : ContentPage
	{
        public async void IsCleanStatusVisibleChanged(object sender, EventArgs e)
        {
            // CurrentTasks is rebuilt as a new ObservableCollection holding the items of
            // OriginalTasks, so the view gets a new collection instance.
            if ((sender as SpaceViewModel)?.IsCleanStatusVisible == true)
            {
                (sender as SpaceViewModel).CurrentTasks = new ObservableCollection<SelroVik.ViewModels.Tasks.TaskViewModel>((sender as SpaceViewModel).OriginalTasks);
            }
        }

        public async void IsTempControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            // The temperature row is hidden only when both conditions hold. For example,
            // ShowControls false with SpaceTemp "22" still shows it.
            if (vm?.ShowControls == false && vm?.SpaceTemp == "No Control")
            {
                vm.IsSpaceTempVisible = false;
            }
            else
            {
                vm.IsSpaceTempVisible = true;
            }
        }

        public async void IsBlindsControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            // Only the exact, case-sensitive values "Auto" and "Manual" show the blinds row. Any
            // other text, including null, hides it.
            if (vm?.SpaceBlind == "Auto" || vm?.SpaceBlind == "Manual")
            {
                vm.IsSpaceBlindVisible = true;
            }
            else
            {
                vm.IsSpaceBlindVisible = false;
            }
        }

        public async void IsLightControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            // This uses the same "Auto"/"Manual" rule as blinds, applied to SpaceLight.
            if (vm?.SpaceLight == "Auto" || vm?.SpaceLight == "Manual")
            {
                vm.IsSpaceLightVisible = true;
            }
            else
            {
                vm.IsSpaceLightVisible = false;
            }
        }

        public async void IsCateringControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            // ShowInfo goes false only when catering, lockers and clean status are all false. Each
            // handler of this shape overwrites ShowInfo using only its own flag plus lockers and
            // clean status, so the value comes from whichever handler ran last.
            if (vm?.IsSpaceCateringVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void IsAVControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            if (vm?.IsSpaceAVVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void IsPresentationAidsControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            if (vm?.IsPresentationAidsVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void IsHearingAidsControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            if (vm?.IsHearingAidsVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void IsSpaceRoomInfoControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            if (vm?.IsSpaceRoomInfoVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void IsSpaceScheduleControlsEnabledEventHandler(object sender, EventArgs e)
        {
            var vm = sender as SpaceViewModel;
            // The test reads IsSpaceRoomInfoVisible, the same flag the room info handler reads,
            // together with lockers and clean status.
            if (vm?.IsSpaceRoomInfoVisible == false && vm?.IsLockers == false && vm?.IsCleanStatusVisible == false)
            {
                vm.ShowInfo = false;
            }
            else
            {
                vm.ShowInfo = true;
            }
        }

        public async void ShowInfoCheckChanged(object sender, EventArgs e)
        {
            // Turning info on clears SpaceWorkType to an empty string and shows clean status.
            // Turning it off hides clean status and then awaits PopIn.
            if ((sender as SpaceViewModel)?.ShowInfo == true)
            {
                (sender as SpaceViewModel).SpaceWorkType = "";
                (sender as SpaceViewModel).IsCleanStatusVisible = true;
            }
            else
            {
                (sender as SpaceViewModel).IsCleanStatusVisible = false;
                // PopIn is awaited, so CheckEmpty below runs only after it completes.
                await (sender as SpaceViewModel)?.PopIn();
            }

            (sender as SpaceViewModel)?.CheckEmpty();
        }

        /// <summary>
        /// A change to the last clean value only re-runs the emptiness check.
        /// </summary>
        public async void LastCleanEventHandler(object sender, EventArgs e)
        {
            (sender as SpaceViewModel)?.CheckEmpty();
        }

        public async void ShowScheduleCheckChanged(object sender, EventArgs e)
        {
            // Only a true ShowSchedule runs ShowScheduleCommand, with the view model as its
            // parameter. Turning the toggle off does nothing.
            if ((sender as SpaceViewModel)?.ShowSchedule == true)
            {
                (sender as SpaceViewModel).ShowScheduleCommand.Execute(sender);
            }
        }

        public async void IsLockersEventHandler(object sender, EventArgs e)
        {
            // If LockerBank or Lockers is null, or the list is empty, IsLockers is left unchanged.
            var lockerBankLockers = (sender as SpaceViewModel)?.LockerBank?.Lockers;
            if (lockerBankLockers?.Any() == true)
            {
                foreach (var item in lockerBankLockers)
                {
                    // IsLockers becomes true at the first locker with non-empty Contents, and the
                    // loop stops there. For example, contents "", "" and "coat" set false, then
                    // false, then true. If no locker has contents, the last pass leaves it false.
                    if (!string.IsNullOrEmpty(item.Contents))
                    {
                        (sender as SpaceViewModel).IsLockers = true;
                        break;
                    }
                    else
                    {
                        (sender as SpaceViewModel).IsLockers = false;
                    }
                }
            }
        }

        public async void ShowCustomCheckChanged(object sender, EventArgs e)
        {
            // Showing custom info shows clean status. Hiding it clears Space_Custom_Info and hides
            // clean status, and CheckEmpty runs in both cases.
            if ((sender as SpaceViewModel)?.ShowCustom == true)
            {
                (sender as SpaceViewModel).IsCleanStatusVisible = true;
            }
            else
            {
                (sender as SpaceViewModel).Space_Custom_Info = "";
                (sender as SpaceViewModel).IsCleanStatusVisible = false;
            }

            (sender as SpaceViewModel)?.CheckEmpty();
        }

        public async void ShowBookingCheckChanged(object sender, EventArgs e)
        {
            // Only a true ShowBooking runs BookCommand with the view model. Turning it off takes
            // no action.
            if ((sender as SpaceViewModel)?.ShowBooking == true)
            {
                (sender as SpaceViewModel).BookCommand.Execute(sender);
            }
        }

        public async void IsBusyEventHandler(object sender, EventArgs e)
        {
            // IsBusyContent tracks IsBusy, holding "Loading..." while busy and an empty string
            // otherwise.
            if ((sender as SpaceViewModel)?.IsBusy == true)
            {
                (sender as SpaceViewModel).IsBusyContent = "Loading...";
            }
            else
            {
                (sender as SpaceViewModel).IsBusyContent = "";
            }
        }
	}
}
