/*
 * Drives the search tab's quick search box. The current SearchType picks where the text is looked
 * for, and SearchTypeChangeCommand cycles it through three types. A change to the text or the type
 * runs SearchAsync after a pause; SearchAsync matches spaces or equipment by substring, or asks
 * the API for colleagues' bookings today. The latest results replace SearchResults on the main
 * thread. The view's flags, icon and placeholder are derived from SearchType and are re-raised
 * when it changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Services;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using ZallaRa.Enum;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The search tab's quick search: the text typed is looked for in the selected building's spaces, in
    /// where colleagues are booked today, or in its equipment; the icon in the box switches between the three.
    /// </summary>
    public class SearchViewModel : ReactiveViewModel
    {
        /// <summary>
        /// The cycle order for the type button; the index into this array decides what comes next.
        /// </summary>
        private static readonly SearchType[] QuickSearchTypes = { SearchType.Workspace, SearchType.Colleague, SearchType.Equipment };

        public SearchViewModel()
        {
            SearchTypeChangeCommand = ReactiveCommand.Create(() =>
            {
                // Moves to the next entry and wraps around: Workspace (0) to Colleague (1),
                // Equipment (2) to Workspace (0). A type not in the array gives IndexOf -1, so the
                // result is Workspace.
                SearchType = QuickSearchTypes[(Array.IndexOf(QuickSearchTypes, SearchType) + 1) % QuickSearchTypes.Length];
            });
            // Both commands open the guided search with its category already chosen, through the
            // searchtype query value.
            GoToDeskSearchCommand = ReactiveCommand.CreateFromTask(() => App.Navigate($"searchquestions?searchtype={SearchType.Workspace}", true));
            GoToEquipmentSearchCommand = ReactiveCommand.CreateFromTask(() => App.Navigate($"searchquestions?searchtype={SearchType.Equipment}", true));

            // Any non-empty text shows the results area, even whitespace, for which SearchAsync
            // returns nothing.
            this.WhenAnyValue(x => x.SearchTerm)
                .Select(term => !string.IsNullOrEmpty(term))
                .ToPropertyEx(this, x => x.IsSearchResultsVisible);

            // These properties are computed from SearchType and have no notification of their own,
            // so they are raised here.
            this.WhenAnyValue(x => x.SearchType).Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(IsSpaceSearch));
                RaisePropertyChanged(nameof(IsPeopleSearch));
                RaisePropertyChanged(nameof(IsEquipmentSearch));
                RaisePropertyChanged(nameof(SearchIcon));
                RaisePropertyChanged(nameof(SearchPlaceholder));
            });

            // A new text or type searches again once typing pauses; only the latest search's results are kept.
            this.WhenAnyValue(x => x.SearchTerm, x => x.SearchType)
                .Throttle(TimeSpan.FromMilliseconds(300), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => Observable.FromAsync(() => SearchAsync(x.Item1, x.Item2)))
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(results =>
                {
                    // The whole list is replaced each time instead of merged, so results from an
                    // earlier text never remain.
                    SearchResults.Clear();
                    foreach (var result in results)
                        SearchResults.Add(result);
                });
        }

        [Reactive] public string SearchTerm { get; set; }

        [Reactive] public SearchType SearchType { get; set; } = SearchType.Workspace;

        public ObservableCollection<object> SearchResults { get; } = new ObservableCollection<object>();

        [ObservableAsProperty] public bool IsSearchResultsVisible { get; }

        public bool IsSpaceSearch => SearchType == SearchType.Workspace;

        public bool IsPeopleSearch => SearchType == SearchType.Colleague;

        public bool IsEquipmentSearch => SearchType == SearchType.Equipment;

        /// <summary>
        /// Colleague and equipment have their own icons; every other type shows the desk icon.
        /// </summary>
        public ImageSource SearchIcon => ImageSource.FromFile(IsPeopleSearch ? "colleague" : IsEquipmentSearch ? "equipment" : "desk");

        public string SearchPlaceholder => IsPeopleSearch ? AppResources.Search_SearchColleagues : IsEquipmentSearch ? AppResources.Search_SearchEquipment : AppResources.Search_SearchSpaces;

        /// <summary>
        /// The favourites tab shows when the user may keep any kind of favourite.
        /// </summary>
        public bool IsFavouritesVisible => AppRights.CheckRight(SpaceRights.IsFavourite) || AppRights.CheckRight(EquipmentRights.FavEquipment) || AppRights.CheckRight(UsersRights.Full);

        public ReactiveCommand<Unit, Unit> SearchTypeChangeCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToDeskSearchCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToEquipmentSearchCommand { get; }

        /// <summary>
        /// The matches of the text for the search type: none for an empty text or with no building.
        /// </summary>
        public async Task<IList<object>> SearchAsync(string term, SearchType type)
        {
            var building = BuildingService.Instance.SelectedBuilding;
            // Whitespace-only text is treated as empty, and with no building there is nothing to
            // search.
            if (string.IsNullOrWhiteSpace(term) || building == null)
                return new List<object>();
            term = term.Trim();

            switch (type)
            {
                case SearchType.Colleague:
                    return (await FindColleaguesAsync(building, term)).Cast<object>().ToList();
                case SearchType.Equipment:
                    // Equipment is fetched only when the building has none loaded, whereas spaces
                    // below are always passed through LoadSpacesAsync first.
                    if (building.Equipment.Count == 0)
                        await building.LoadEquipmentAsync();
                    // A match is a case-insensitive substring of any of these fields, so "flo"
                    // finds equipment on "Floor 2".
                    return building.Equipment.Where(e => Contains(e.Equip_Name, term) || Contains(e.Equip_Type, term) || Contains(e.Equipment_Class, term) || Contains(e.ZoneName, term) || Contains(e.FloorName, term))
                                             .Cast<object>().ToList();
                default:
                    await building.LoadSpacesAsync();
                    return building.Spaces.Where(s => Contains(s.Name, term) || Contains(s.SpaceTypeRaw, term) || Contains(s.ZoneName, term) || Contains(s.FloorName, term))
                                          .Cast<object>().ToList();
            }
        }

        /// <summary>
        /// The spaces where the colleagues the text finds are booked from now to the end of the day, each marked
        /// with whose booking it is.
        /// </summary>
        private static async Task<IEnumerable<SpaceViewModel>> FindColleaguesAsync(BuildingViewModel building, string term)
        {
            // The typed text is sent as the colleague to find, for the span from now until
            // midnight tonight.
            var response = await IBSSAPIService.GetColleagueBookingsAsync(building.BuildingId, term, DateTime.Now, DateTime.Today.AddDays(1));
            // A failed call gives an empty list with no error shown, so typing is not interrupted
            // by popups.
            if (!response.IsSuccessful || response.Model == null)
                return Enumerable.Empty<SpaceViewModel>();

            await building.LoadSpacesAsync();
            var spaces = new List<SpaceViewModel>();
            foreach (var booking in response.Model)
            {
                // Bookings are tied to the building's loaded spaces by id, compared
                // case-insensitively. A booking whose space is not loaded is dropped, and a space
                // booked twice is listed once, named after its first booking's owner.
                var space = building.Spaces.FirstOrDefault(s => string.Equals(s.SpaceId, booking.Space_Id, StringComparison.InvariantCultureIgnoreCase));
                if (space == null || spaces.Contains(space))
                    continue;
                // The building's space object itself carries the owner's name, which the result
                // row can show.
                space.SearchBookingOwner = booking.Booking_Owner_Name;
                spaces.Add(space);
            }
            return spaces;
        }

        /// <summary>
        /// Null text never matches. The search is an ordinal case-insensitive substring test, so
        /// "desk" matches "Hot Desk 4".
        /// </summary>
        private static bool Contains(string text, string term) => text != null && text.IndexOf(term, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
}
