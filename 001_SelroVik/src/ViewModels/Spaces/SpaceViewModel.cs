using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Interface;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Workspace.Controls;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Controls;
using SelroVik.ViewModels.Lockers;
using SelroVik.ViewModels.Search;
using Splat;
using Xamarin.Forms;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Spaces
{
    /// <summary>
    /// A space of a building: its details, the room controls and services it offers, and booking it. It is the
    /// space detail page's binding context and a row of the search results.
    /// </summary>
    public class SpaceViewModel : ReactiveViewModel, ISearchItem
    {
        /// <summary>
        /// How many days ahead a space can be booked.
        /// </summary>
        public const int MaxBookingDays = 90;

        public static DateTime MaxBookingDate => DateTime.Today.AddDays(MaxBookingDays);

        /// <summary>
        /// Both may be null: the page then shows an empty space.
        /// </summary>
        public SpaceViewModel(SpaceModel model, BuildingViewModel building)
        {
            Model = model ?? new SpaceModel();
            Building = building;
            Floor = building?.Floors.FirstOrDefault(f => f.NodeId == Model.Node_Id);

            RefreshCommand = ReactiveCommand.CreateFromTask(RefreshAsync);
            BookCommand = ReactiveCommand.CreateFromTask(() => BookAsync(null));
            BookFromSearchCommand = ReactiveCommand.CreateFromTask<object>(request => BookAsync(request as SearchRequest));
            SearchShowDetailCommand = ReactiveCommand.CreateFromTask(async () => await App.Navigate($"detail?sp={Uri.EscapeDataString(SpaceId ?? "")}{(SearchRequest != null ? "&fromsearch=1" : "")}", true));
            SearchSwipeLeftCommand = BookCommand;
            MapViewCommand = ReactiveCommand.CreateFromTask(() => Push(new Pages.Search.SearchResultsPage(this)));
            ShowScheduleCommand = ReactiveCommand.CreateFromTask(async () => await App.Navigate($"schedule?sp={Uri.EscapeDataString(SpaceId ?? "")}", true));
            FavouriteCommand = ReactiveCommand.Create(ToggleFavourite);
            ShowTemperatureCommand = ReactiveCommand.CreateFromTask(() => Push(new RoomTemperaturePage(new RoomTemperatureViewModel(NodeId, SpaceId))));
            ShowLightingCommand = ReactiveCommand.CreateFromTask(() => Push(new RoomLightingPage(new RoomLightingViewModel(NodeId, SpaceId, Model.Space_Light_Scenes != null ? 1 : 0, Model.Space_Light_Scenes))));
            ShowBlindsCommand = ReactiveCommand.CreateFromTask(() => Push(new RoomBlindsPage(new RoomBlindsViewModel(NodeId, SpaceId))));
            ShowAVCommand = ReactiveCommand.CreateFromTask(() => Push(new RoomAVPage(new RoomAVViewModel(NodeId, SpaceId, Model.Space_AV_Sources))));
            ShowRoomInfoCommand = ReactiveCommand.CreateFromTask(() => Push(new RoomInfoPage(new RoomInfoListViewModel(NodeId, SpaceId))));

            IsSpaceTempVisible = Model.Space_Temp_SP != null;
            IsSpaceLightVisible = Model.Space_Light_Value != null;
            IsSpaceBlindVisible = Model.Space_Blind_Value != null;
            IsLockers = Model.Space_Lockers > 0;
            IsFavourite = GetFavourites()?.Contains(SpaceId) == true;
            this.WhenAnyValue(x => x.IsFavourite).Subscribe(_ => this.RaisePropertyChanged(nameof(FavouriteIcon)));
        }

        public SpaceModel Model { get; }

        public BuildingViewModel Building { get; }

        public string SpaceId => Model.Space_Id;

        public string Name => Model.Space_Name;

        public int NodeId => Model.Node_Id;

        public string BuildingName => Building?.Name;

        public FloorViewModel Floor { get; }

        public string FloorName => Floor?.Name;

        public string Zone => Model.Meta_Loc_Zone;

        public string ZoneName => Zone;

        public bool IsZoneVisible => !string.IsNullOrWhiteSpace(Zone);

        public int Capacity => Model.Space_Capacity;

        public ImageSource Image => Uri.TryCreate(Model.Space_Image, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : null;

        public string SpaceTypeRaw => Model.Space_Type;

        public string SpaceType => Model.Space_Type;

        [Reactive] public string Space_Custom_Info { get; set; }

        public bool IsBookable => Model.Meta_Bookable > 0;

        public string SearchItemName => Name;

        public string SearchItemType => SpaceTypeRaw;

        /// <summary>
        /// The colleague whose booking a colleague search found in this space.
        /// </summary>
        [Reactive] public string SearchBookingOwner { get; set; }

        /// <summary>
        /// The search the space was found by; booking from it takes its date and times.
        /// </summary>
        [Reactive] public SearchRequest SearchRequest { get; set; }

        /// <summary>
        /// The space's centre on its floor map, set by the map once it has found the space.
        /// </summary>
        [Reactive] public Point MapSpaceCenter { get; set; }

        public Color SpaceColor => App.GetThemeColor(IsBookable ? "ui-success" : "ui-mid-tone");

        public string StateText => IsBookable ? AppResources.SpaceEquipment_Available : AppResources.Space_NotBookable;

        public Color StateColor => App.GetThemeColor(IsBookable ? "ui-success-pastel" : "ui-text-alternate-pastel");

        /// <summary>
        /// Set when the page was opened with a confirmed location (e.g. from a scanned code).
        /// </summary>
        [Reactive] public bool LocationConfirmed { get; set; }

        /// <summary>
        /// Raised when the map should be drawn again.
        /// </summary>
        public event EventHandler OnMapUpdateTrigger;

        [Reactive] public bool IsBusy { get; set; }

        [Reactive] public string IsBusyContent { get; set; }

        [Reactive] public bool IsFavourite { get; set; }

        public string FavouriteIcon => IsFavourite ? "star_filled" : "star";

        [Reactive] public bool IsSpaceTempVisible { get; set; }

        [Reactive] public bool IsSpaceLightVisible { get; set; }

        [Reactive] public bool IsSpaceBlindVisible { get; set; }

        public bool IsSpaceAVVisible => Model.Space_AV_Disp_Value != null || Model.Space_AV_Sources != null;

        public bool IsSpaceCateringVisible => Model.Space_Catering > 0 && AppRights.CheckRight(SpaceCateringMenuRights.ViewCateringMenu);

        public bool IsPresentationAidsVisible => Model.Space_Presentation_Aid > 0;

        public bool IsHearingAidsVisible => Model.Space_Hearing_Aid > 0;

        public bool IsSpaceRoomInfoVisible => Model.Space_Info > 0;

        [Reactive] public bool IsLockers { get; set; }

        /// <summary>
        /// The room controls panel shows when the space has any control.
        /// </summary>
        public bool ShowControls => IsSpaceTempVisible || IsSpaceLightVisible || IsSpaceBlindVisible || IsSpaceAVVisible;

        /// <summary>
        /// The services panel shows when the space offers any service or information. Catering and aids are
        /// ordered for a booking, once it is made.
        /// </summary>
        public bool ShowInfo => IsSpaceCateringVisible || IsPresentationAidsVisible || IsHearingAidsVisible || IsSpaceRoomInfoVisible;

        public bool ShowSchedule => IsBookable;

        public bool ShowBooking => IsSearchSwipeLeftEnabled;

        public bool ShowCustom => !string.IsNullOrWhiteSpace(Space_Custom_Info);

        public string SpaceTemp => Model.Space_Temp_Value == null ? null : $"{Model.Space_Temp_Value:0.0}°";

        /// <summary>
        /// The locker bank the space holds, when it is one.
        /// </summary>
        [Reactive] public LockerBankViewModel LockerBank { get; set; }

        public bool IsSearchSwipeLeftEnabled => IsBookable && AppRights.CheckRight(BookingRights.BookSpace);

        public string SearchSwipeLeftText => AppResources.Booking_Header;

        // Commands are ICommands: the callers run them with Execute(parameter).
        public ICommand RefreshCommand { get; }
        public ICommand BookCommand { get; }
        /// <summary>
        /// Takes the SearchRequest to book from, or null.
        /// </summary>
        public ICommand BookFromSearchCommand { get; }
        public ICommand SearchShowDetailCommand { get; }
        public ICommand SearchSwipeLeftCommand { get; }
        public ICommand ShowScheduleCommand { get; }
        /// <summary>
        /// Shows the space on its floor's map.
        /// </summary>
        public ICommand MapViewCommand { get; }
        public ICommand FavouriteCommand { get; }
        public ICommand ShowTemperatureCommand { get; }
        public ICommand ShowLightingCommand { get; }
        public ICommand ShowBlindsCommand { get; }
        public ICommand ShowAVCommand { get; }
        public ICommand ShowRoomInfoCommand { get; }

        /// <summary>
        /// Fetches the space's locker bank, when it holds one; the map is drawn again afterwards.
        /// </summary>
        public async Task RefreshAsync()
        {
            if (IsLockers && Building != null)
            {
                IsBusyContent = AppResources.Space_BusyGettingLatestInfo;
                IsBusy = true;
                var response = await IBSSAPIService.GetLockerBanksAsync(Building.BuildingId);
                var bank = response.Model?.FirstOrDefault(b => string.Equals(b.Space_Id, SpaceId, StringComparison.InvariantCultureIgnoreCase));
                if (bank != null)
                {
                    LockerBank = new LockerBankViewModel(bank);
                    await LockerBank.Refresh(true);
                }
                IsBusy = false;
            }
            OnMapUpdateTrigger?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens a new booking of the space: on the search's date and times when given, else from the next
        /// allowed start for an hour.
        /// </summary>
        private async Task BookAsync(SearchRequest request)
        {
            request = request ?? SearchRequest;
            var start = SpaceAppointment.NextStart(DateTime.Now);
            var end = start.AddHours(1);
            if (request?.Date != null && request.StartTime != null)
            {
                start = request.Date.Value.Date.Add(request.StartTime.Value);
                // An end before the start, as of a colleague's booking past midnight, falls on the next day.
                end = request.EndTime != null ? request.Date.Value.Date.AddDays(request.EndTime < request.StartTime ? 1 : 0).Add(request.EndTime.Value) : start.AddHours(1);
            }
            var booking = new SpaceAppointment(this, null, start, end, Name, null, true, App.GetThemeColor("ui-primary"), null, null, false);
            await Push(new BookingDetailPage(booking));
        }

        private void ToggleFavourite()
        {
            var favourites = GetFavourites();
            if (favourites == null || string.IsNullOrEmpty(SpaceId))
                return;
            IsFavourite = !IsFavourite;
            (Locator.Current.GetService<IPreferenceService>() as PreferenceService)?.SetFavouriteSpace(SpaceId, IsFavourite);
        }

        private static System.Collections.Generic.List<string> GetFavourites() => Locator.Current.GetService<IPreferenceService>()?.FavouriteSpaces;

        private static async Task Push(Page page)
        {
            if (Shell.Current != null)
                await Shell.Current.Navigation.PushAsync(page);
        }

        public override string ToString() => Name;
    }
}
