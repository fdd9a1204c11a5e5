/*
 * Offers to switch buildings when the device is near a building other than the selected one. The
 * first Update reads the device location and stops if it is within 250 m of the selected building.
 * Otherwise it picks the first other building within that distance and sets Building and
 * ShowNotification. TapCommand then changes to that building.
 */
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using ReactiveUI.Fody.Helpers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using SelroVik.Services;
using ZallaRa.Resources;
using ReactiveUI;

namespace SelroVik.Cards
{
    public class DifferentLocationCard : Card
    {
        private static readonly DataTemplate _template = new DifferentLocationCardTemplate();

        private BuildingViewModel _building;

        public override DataTemplate Template => _template;

        public DifferentLocationCard() : base(AppResources.Cards_DifferentBuildingNotificationCard)
        {
            ShowNotification = false;
        }

        /// <summary>
        /// Setting Building also raises BuildingName, which is derived from it and would not
        /// refresh otherwise.
        /// </summary>
        public BuildingViewModel Building
        {
            get => _building;
            set
            {
                this.RaiseAndSetIfChanged(ref _building, value);
                this.RaisePropertyChanged(nameof(BuildingName));
            }        
        }

        [Reactive]
        public bool ShowNotification { get; set; }

        public Command TapCommand => _tapCommand ??
            (_tapCommand = new Command(async () => await App.ChangeBuilding(_building.BuildingId, true)));

        private Command _tapCommand;
        private bool _firstTime = true;

        public string BuildingName =>
            string.Format(AppResources.Cards_SwitchToBuilding, Building?.Name);

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            // The notification is hidden on every call, so after the first run it does not
            // reappear.
            ShowNotification = false;
            if (!_firstTime)
                    return;

            try
            {
                // A cached fix is tried first. Only when none exists is a fresh medium-accuracy
                // fix requested, with a 10 second timeout.
                var location = await Geolocation.GetLastKnownLocationAsync();   
                if (location == null)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    var cts = new System.Threading.CancellationTokenSource();
                    location = await Geolocation.GetLocationAsync(request, cts.Token);
                }

                if(location != null)
                {
                    var curBuildingLoc = BuildingService.Instance.SelectedBuilding.GetLocation();
                    var km = Location.CalculateDistance(location, curBuildingLoc, DistanceUnits.Kilometers);
                    // The threshold of .25 km is 250 m. For example, a fix 0.1 km from the
                    // selected building ends the check with no notification.
                    if (km < .25)
                        return;


                    foreach (var building in BuildingService.Instance.Buildings)
                    {
                        // Buildings whose id equals App.LastSelectedBuildingId are skipped, and
                        // break keeps only the first match in list order.
                        if (building.BuildingId == App.LastSelectedBuildingId)
                            continue;

                        var buildingLoc = building.GetLocation();
                        km = Location.CalculateDistance(location, buildingLoc, DistanceUnits.Kilometers);
                        if (km < .25)
                        {
                            Building = building;
                            ShowNotification = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Errors.Log(e, null);
            }
            finally
            {
                // The flag is cleared even after an exception, so location is looked up at most
                // once per card instance.
                _firstTime = false;
            }
        }
    }
}
