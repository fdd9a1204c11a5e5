/*
 * Lists the lockers the user has claimed in the selected building, each paired with its locker
 * bank. A refresh fetches the building's locker banks and its claimed lockers, then joins them on
 * bank id before filling MyLockers.
 */
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Lockers;
using ZallaRa.Models;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace SelroVik.ViewModels.Bookings
{
    public class LockersBookingViewModel : ReactiveViewModel
    {
        private bool _isRefreshing;

        public LockersBookingViewModel()
        {
            Refresh = ReactiveCommand.CreateFromTask(RefreshMyLockersAsync);
        }

        public bool IsRefreshing { get => _isRefreshing; private set => this.RaiseAndSetIfChanged(ref _isRefreshing, value); }
        public ReactiveCommand<Unit, Unit> Refresh { get; }
        public ObservableCollection<LockerViewModel> MyLockers { get; } = new ObservableCollection<LockerViewModel>();

        public async Task RefreshMyLockersAsync()
        {
            // A refresh already running makes a second call return at once.
            if (IsRefreshing)
                return;

            IsRefreshing = true;

            MyLockers.Clear();

            // Both requests complete before either reply is checked; if both fail, only the
            // claimed-lockers error is shown.
            var responseBanks = await IBSSAPIService.GetLockerBanksAsync(BuildingService.Instance.SelectedBuilding.BuildingId);
            var response = await IBSSAPIService.GetClaimedLockersAsync(BuildingService.Instance.SelectedBuilding.BuildingId);
            if (!response.IsSuccessful)
                await App.HandleError(response, PopupType.Warning);
            else if (!responseBanks.IsSuccessful)
                await App.HandleError(responseBanks, PopupType.Warning);
            else
            {
                var banks = responseBanks.Model;
                var lockers = response.Model;
                // With no banks, or no locker list, MyLockers stays empty even though both calls
                // succeeded.
                if (banks != null && banks.Any() && lockers != null)
                {
                    foreach (var l in lockers)
                    {
                        // Bank ids are matched ignoring case; a locker whose bank is not in the
                        // list is skipped.
                        var bank = banks.FirstOrDefault(b => b.LockerBankId.Equals(l.LockerBankId, System.StringComparison.InvariantCultureIgnoreCase));
                        if (bank == null)
                            continue;
                        MyLockers.Add(new LockerViewModel(l, new LockerBankViewModel(bank)));
                    }
                }
            }

            IsRefreshing = false;
        }
    }
}
