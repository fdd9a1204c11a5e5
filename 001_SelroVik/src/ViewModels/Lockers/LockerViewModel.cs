/*
 * Wraps one locker for the view. The claim state is read from the LockerModel, and three commands
 * each send one API request for the selected building and this locker. When a response is not
 * successful, a warning popup is shown. The visibility flags are recomputed on every read, and
 * nothing here raises change notifications for them.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Lockers
{
    /// <summary>
    /// One locker of a bank: free lockers can be claimed, the user's own ones released or unlocked.
    /// </summary>
    public class LockerViewModel : ReactiveViewModel
    {
        public LockerViewModel(LockerModel model, LockerBankViewModel lockerBank)
        {
            Model = model;
            LockerBank = lockerBank;
            // Each request task is created only when its command runs, inside the lambda.
            // BuildingId is read at that moment, so the building selected at execution time is
            // used, not the one selected at construction.
            Claim = ReactiveCommand.CreateFromTask(() => SendAsync(IBSSAPIService.ClaimLockerAsync(BuildingId, LockerId)));
            Release = ReactiveCommand.CreateFromTask(() => SendAsync(IBSSAPIService.ReleaseLockerAsync(BuildingId, LockerId)));
            Unlock = ReactiveCommand.CreateFromTask(() => SendAsync(IBSSAPIService.UnlockLockerAsync(BuildingId, LockerId)));
        }

        public LockerModel Model { get; }

        public LockerBankViewModel LockerBank { get; }

        public string LockerId => Model.Locker_Id;

        public string LockerName => Model.Locker_Name;

        /// <summary>
        /// Claimed by the signed-in user, whose username is their email.
        /// </summary>
        public bool IsMine => string.Equals(Model.Locker_Claimed_By, App.User?.Username, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Claim shows for a locker with a null or empty claimant, while Release and Unlock show
        /// only for the user's own. A locker claimed by someone else shows none of the three.
        /// </summary>
        public bool IsClaimVisible => string.IsNullOrEmpty(Model.Locker_Claimed_By);

        public bool IsReleaseVisible => IsMine;

        public bool IsUnlockVisible => IsMine;

        public ReactiveCommand<Unit, Unit> Claim { get; }

        public ReactiveCommand<Unit, Unit> Release { get; }

        public ReactiveCommand<Unit, Unit> Unlock { get; }

        private static int BuildingId => BuildingService.Instance.SelectedBuilding.BuildingId;

        /// <summary>
        /// An exception thrown by the request is not caught here, so it surfaces through the
        /// calling command.
        /// </summary>
        private static async Task SendAsync(Task<ResponseModel> request)
        {
            var response = await request;
            if (!response.IsSuccessful)
                await App.HandleError(response, PopupType.Warning);
        }
    }
}
