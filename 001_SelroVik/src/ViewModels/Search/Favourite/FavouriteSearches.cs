/*
 * Backs three favourites lists. Favourite colleagues stay live through a DynamicData pipeline from
 * the service's change set; favourite equipment and spaces are rebuilt on demand by RefreshAsync,
 * which reloads the user preferences and then matches the stored ids against loaded buildings.
 * IsRefreshing tracks a load in progress, and in the equipment and space models it also stops a
 * second load from starting while one is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using DynamicData;
using DynamicData.Binding;

using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Colleagues;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;

using ZallaRa.Models;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

using Xamarin.Forms;

namespace SelroVik.ViewModels.Search.Favourite
{
    public class FavouriteColleaguesViewModel : ReactiveViewModel
    {
        readonly IPreferenceService _preferenceService;

        [Reactive] public bool IsRefreshing { get; private set; }
        public ReactiveCommand<Unit, Unit> Refresh { get; }

        ReadOnlyObservableCollection<ColleagueViewModel> _favouriteColleagues;
        public ReadOnlyObservableCollection<ColleagueViewModel> FavouriteColleagues => _favouriteColleagues;


        public FavouriteColleaguesViewModel(IPreferenceService preferenceService = null)
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();

            // Each colleague is wrapped in a view model, and changes are moved to the main thread
            // before they touch the bound collection. A batch of more than 25 changes resets the
            // collection instead of raising one event per item, and Subscribe starts the pipeline.
            _preferenceService.FavouriteColleagues.Transform(x => new ColleagueViewModel(x))
                                                  .ObserveOn(RxApp.MainThreadScheduler)
                                                  .Bind(out _favouriteColleagues, 25)
                                                  .Subscribe();

            Refresh = ReactiveCommand.CreateFromTask(RefreshImpl);
        }

        /// <summary>
        /// The finally clears the flag even when the reload throws; the exception still goes out to
        /// the Refresh command.
        /// </summary>
        private async Task RefreshImpl()
        {
            IsRefreshing = true;
            try
            {
                await _preferenceService.RefreshUserPreferences();
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }

    public class FavouriteEquipmentViewModel : ReactiveViewModel
    {
        IPreferenceService _preferenceService;

        [Reactive] public bool IsRefreshing { get; private set; }

        public ReactiveCommand<EquipmentViewModel, Unit> ShowEquipmentDetail { get; }
        public ReactiveCommand<Unit, Unit> Refresh { get; }

        public ObservableCollection<EquipmentViewModel> FavouriteEquipment { get; } = new ObservableCollection<EquipmentViewModel>();

        public FavouriteEquipmentViewModel(IPreferenceService preferenceService = null)
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();

            ShowEquipmentDetail = ReactiveCommand.CreateFromTask<EquipmentViewModel>(async item =>
                 {
                     await App.Navigate($"equipmentdetail?eq={item.Equip_Id}", true);
                 });
            Refresh = ReactiveCommand.CreateFromTask(RefreshAsync);
        }

        public async Task RefreshAsync()
        {
            // A call made while a load runs returns at once without waiting for it.
            if(IsRefreshing)
                return;

            IsRefreshing = true;
            // Clearing before the await empties the list while loading; clearing again after it
            // makes the result hold only this load's items.
            FavouriteEquipment.Clear();
            try
            {
                await _preferenceService.RefreshUserPreferences();
                // Only the selected building's favourites are used. If anything here throws, the
                // error is logged and the list stays empty.
                var favouriteEquipment = BuildingService.Instance.SelectedBuilding.GetFavouriteEquipments();
                FavouriteEquipment.Clear();
                FavouriteEquipment.AddRange(favouriteEquipment);
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
            // The catch takes every exception, so this line is reached on failure as well.
            IsRefreshing = false;
        }
    }

    public class FavouriteSpacesViewModel : ReactiveViewModel
    {
        IPreferenceService _preferenceService;

        [Reactive] public bool IsRefreshing { get; private set; }
        public ReactiveCommand<SpaceViewModel, Unit> ShowSpaceDetail { get; }
        public ReactiveCommand<Unit, Unit> Refresh { get; }

        public ObservableCollection<SpaceViewModel> FavouriteSpaces { get; } = new ObservableCollection<SpaceViewModel>();

        public FavouriteSpacesViewModel(IPreferenceService preferenceService = null)
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();

            ShowSpaceDetail = ReactiveCommand.CreateFromTask<SpaceViewModel>(async item =>
                {
                    await App.Navigate($"detail?sp={item.SpaceId}", true);
                });
            Refresh = ReactiveCommand.CreateFromTask(RefreshAsync);
        }

        public async Task RefreshAsync()
        {
            if (IsRefreshing)
                return;

            IsRefreshing = true;
            FavouriteSpaces.Clear();
            try
            {
                await _preferenceService.RefreshUserPreferences();

                // Buildings are scanned in turn, and within each building favourite spaces come
                // before favourite amenities. Ids are compared case-insensitively, so a stored
                // "ab-1" matches SpaceId "AB-1", and only the first match in each building is
                // added. An id that appears in both lists, or in two buildings, is added once for
                // each match.
                foreach (var building in BuildingService.Instance.Buildings)
                {
                    foreach (var favSpace in _preferenceService.FavouriteSpaces)
                    {
                        var space = building.Spaces.FirstOrDefault(s => s.SpaceId.Equals(favSpace, StringComparison.InvariantCultureIgnoreCase));
                        if (space != null)
                            FavouriteSpaces.Add(space);
                    }
                    foreach (var favAmenity in _preferenceService.FavouriteAmenities)
                    {
                        var space = building.Spaces.FirstOrDefault(s => s.SpaceId.Equals(favAmenity, StringComparison.InvariantCultureIgnoreCase));
                        if (space != null)
                            FavouriteSpaces.Add(space);
                    }
                }
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
            IsRefreshing = false;
        }
    }
}
