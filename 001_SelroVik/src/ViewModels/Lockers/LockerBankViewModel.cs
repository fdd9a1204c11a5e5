using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Lockers
{
    /// <summary>
    /// A bank of lockers of the selected building, the space it stands in and, once refreshed, its lockers.
    /// </summary>
    public class LockerBankViewModel : ReactiveViewModel
    {
        private bool _isLoaded;

        public LockerBankViewModel(LockerBankModel model)
        {
            Model = model;
            Space = BuildingService.Instance.SelectedBuilding?.Spaces
                .FirstOrDefault(s => string.Equals(s.SpaceId, model.Space_Id, StringComparison.InvariantCultureIgnoreCase));
        }

        public LockerBankModel Model { get; }

        public string LockerBankId => Model.LockerBankId;

        public string LockerBankName => Model.LockerBank_Name;

        /// <summary>
        /// Null when the bank's space is not among the building's spaces.
        /// </summary>
        public SpaceViewModel Space { get; }

        public bool IsSpaceSet => Space != null;

        public ObservableCollection<LockerViewModel> Lockers { get; } = new ObservableCollection<LockerViewModel>();

        [Reactive] public bool IsRefreshing { get; set; }

        /// <summary>
        /// Fetches the bank's lockers; once they are loaded, only a forced refresh fetches them again.
        /// </summary>
        public async Task Refresh(bool force)
        {
            if (IsRefreshing || (_isLoaded && !force))
                return;

            IsRefreshing = true;
            var response = await IBSSAPIService.GetLockersAsync(BuildingService.Instance.SelectedBuilding.BuildingId, LockerBankId);
            if (response.IsSuccessful)
            {
                Lockers.Clear();
                foreach (var locker in response.Model ?? Enumerable.Empty<LockerModel>())
                    Lockers.Add(new LockerViewModel(locker, this));
                _isLoaded = true;
            }
            else
                await App.HandleError(response, PopupType.Warning);
            IsRefreshing = false;
        }
    }
}
