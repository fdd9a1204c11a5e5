/*
 * Shows the detail page for one space and its map. The space comes either from a view model passed
 * to the constructor or from the "sp" query parameter, which OnAppearing resolves by loading the
 * spaces of every building and searching them, switching the app's building if the space is not in
 * the selected one. The found view model becomes the binding context, the map is positioned on it
 * and reloaded, and the page subscribes to the view model's map-update event until it disappears.
 * The "loc" and "fromsearch" parameters act only as flags: any non-empty value turns them on.
 */
using System;
using System.Linq;
using SelroVik.Services;
using SelroVik.Services.Dialog;
using SelroVik.Views.Map;
using ZallaRa.Enum;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
    public partial class SpaceDetailPage : ContentPage
    {
        /// <summary>
        /// Set only from the query; a null or empty value leaves the previous id in place.
        /// </summary>
        private string _spaceId;
        private bool _locationConfirmed = false;
        private bool _isFromSearch = false;

        public string SpaceId
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _spaceId = Uri.UnescapeDataString(value);
            }
        }
        /// <summary>
        /// The value itself is ignored; any non-empty value marks the location as confirmed, and
        /// the page never resets it.
        /// </summary>
        public string Location
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _locationConfirmed = true;
            }
        }

        public string IsFromSearch
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _isFromSearch = true;
            }
        }

        public SpaceDetailPage()
        {
            InitializeComponent();
            // Visibility is fixed once at construction from the user's rights.
            FavouriteButton.IsVisible = AppRights.CheckRight(SpaceRights.IsFavourite);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!string.IsNullOrEmpty(_spaceId))
            {
                // Every building's spaces are loaded first so the fallback search below can find
                // the space outside the selected building; ToList means the loop enumerates a copy
                // across the awaits.
                foreach (var known in BuildingService.Instance.Buildings.ToList())
                    await known.LoadSpacesAsync();
                var spc = BuildingService.Instance.SelectedBuilding.Spaces.FirstOrDefault(s => s.SpaceId == _spaceId);
                // Not in the selected building: take the first other building that holds the space
                // and switch to it.
                if (spc == null)
                {
                    foreach (var building in BuildingService.Instance.Buildings)
                    {
                        spc = building.Spaces.FirstOrDefault(s => s.SpaceId == _spaceId);
                        if (spc == null)
                            continue;

                        await App.ChangeBuilding(building.BuildingId, true);
                        break;
                    }


                }
                // If no building has the space, spc stays null, the binding context becomes null
                // and a blank view model is created further down.
                spc?.RefreshCommand.Execute(null);
                BindingContext = spc;
            }

            // Floor and selection are set before LoadMap so the load uses them.
            if (BindingContext is ViewModels.Spaces.SpaceViewModel shown)
            {
                mapView.Floor = shown.Floor;
                mapView.SelectedSpace = shown;
            }
            await mapView.LoadMap(MapContext.Spaces, null);

            var space = BindingContext as ViewModels.Spaces.SpaceViewModel;
            if (space != null)
            {
                space.OnMapUpdateTrigger += SpaceOnOnMapUpdateTrigger;
                space.LocationConfirmed = _locationConfirmed;
                // A search request is kept only when the page was opened from search; otherwise it
                // is cleared.
                space.SearchRequest = _isFromSearch ? space.SearchRequest : null;
            }
            else
                BindingContext = new ViewModels.Spaces.SpaceViewModel(null, null);
        }

        /// <summary>
        /// Undoes the subscription made in OnAppearing, which runs on every appearance; without
        /// this, handlers would pile up and reload the map several times.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (this.BindingContext is ViewModels.Spaces.SpaceViewModel space)
                space.OnMapUpdateTrigger -= SpaceOnOnMapUpdateTrigger;

            base.OnDisappearing();
        }

        /// <summary>
        /// A context given here is used only when no space id arrives through the query.
        /// </summary>
        public SpaceDetailPage(object context) : this()
        {
            this.BindingContext = context;
        }

        private async void SpaceOnOnMapUpdateTrigger(object sender, EventArgs e)
        {
            await mapView.LoadMap(MapContext.Spaces, null);
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var statusBarStyleManager = DependencyService.Get<IStatusBarStyleManager>();

            // The bar turns opaque after more than 5 units of scrolling, so ScrollY 3 keeps it
            // transparent.
            if (e.ScrollY > 5)
            {
                navigationBar.IsTransparent = false;
            }
            else
            {
                navigationBar.IsTransparent = true;
            }
        }

        /// <summary>
        /// Each locker handler only closes the page through the UI service.
        /// </summary>
        private async void ClaimLocker_Clicked(object sender, EventArgs e)
        {
            await DependencyService.Get<IUIService>().PopPageAsync();
        }

        private async void ReleaseLocker_Clicked(object sender, EventArgs e)
        {
            await DependencyService.Get<IUIService>().PopPageAsync();
        }

        private async void UnlockLocker_Clicked(object sender, EventArgs e)
        {
            await DependencyService.Get<IUIService>().PopPageAsync();
        }
    }
}
