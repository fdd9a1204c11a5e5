/*
 * Holds the criteria for a search in the building selected in BuildingService, and keeps them in
 * step as the user edits them. The constructor fills the floor, zone, temperature, noise and type
 * lists from the preference service and the building's search config, and picks default
 * selections. It then applies the building-level settings through SetSpacesConfig. Subscriptions
 * rebuild zones when the floor changes, snap Date to today when AsSoonAsPossible turns on, and
 * reapply settings whenever a search type is chosen. ResetToAll rewrites the time and filter
 * fields from the building's hours and its map config.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using DynamicData;
using Syncfusion.DataSource.Extensions;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.Helpers;
using ZallaRa.Extensions;

namespace SelroVik.ViewModels.Search
{
    public class SearchRequest : ReactiveObject
    {
        #region private fields

        /// <summary>
        /// Comes from the constructor argument or the Splat locator; it supplies the preferred
        /// values and the times used by the "user" modes.
        /// </summary>
        Services.Interface.IPreferenceService _preferenceService;

        DateTime? _date = DateTime.Today;

        TimeSpan? _startTime;

        TimeSpan? _endTime;

        SearchType _searchCategory;

        #endregion

        #region properties

        [Reactive] public SearchTypeViewModel SelectedSearchTypeItem { get; set; }

        public DateTime? Date
        {
            get => _date;
            set
            {
                // DateFormat is computed from Date, so it is raised here as well; otherwise a
                // bound display would keep the old pattern.
                this.RaiseAndSetIfChanged(ref _date, value);
                this.RaisePropertyChanged(nameof(DateFormat));
            }
        }

        public TimeSpan? StartTime
        {
            get => _startTime;
            set
            {
                this.RaiseAndSetIfChanged(ref _startTime, value);
                this.RaisePropertyChanged(nameof(TimeFormat));
            }
        }

        public TimeSpan? EndTime
        {
            get => _endTime;
            set
            {
                this.RaiseAndSetIfChanged(ref _endTime, value);
                this.RaisePropertyChanged(nameof(EndTimeFormat));
            }
        }

        [Reactive] public bool AnyDate { get; set; } = true;
        public string DateFormat
        {
            get
            {
                // A null Date or today's date gives the localized Today text in quotes, which a
                // .NET date format string prints literally; any other date, such as tomorrow,
                // gives the culture's short date pattern.
                if (Date.HasValue && Date != DateTime.Today)
                    return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                else
                    return "\"" + ZallaRa.Resources.AppResources.Today + "\"";
            }
        }
        /// <summary>
        /// A null StartTime yields the quoted Anytime text as a literal format; any value yields
        /// the culture's short time pattern. EndTimeFormat below follows the same rule for EndTime.
        /// </summary>
        public string TimeFormat => !StartTime.HasValue ? "\"" + ZallaRa.Resources.AppResources.Anytime + "\"" : System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        public string EndTimeFormat => !EndTime.HasValue ? "\"" + ZallaRa.Resources.AppResources.Anytime + "\"" : System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        [Reactive] public bool AsSoonAsPossible { get; set; }

        [Reactive] public FloorViewModel SelectedFloor { get; set; }
        [Reactive] public string SelectedZone { get; set; }
        [Reactive] public int SelectedMinCapacity { get; set; } = 1;

        [Reactive] public ValueOption SelectedTemperature { get; set; }
        [Reactive] public ValueOption SelectedNoise { get; set; }

        [Reactive] public bool NeedCatering { get; set; }
        [Reactive] public bool NeedAV { get; set; }
        [Reactive] public bool NeedPresentationAids { get; set; }
        [Reactive] public bool NeedHearingAids { get; set; }

        [Reactive] public string DefaultSpaceId { get; set; }

        [Reactive] public string DefaultEquipmentId { get; set; }

        public SearchType SearchCategory
        {
            get => this._searchCategory;
            set
            {
                // The four Is* flags are computed from SearchCategory, so each one is raised after
                // a change.
                this.RaiseAndSetIfChanged(ref this._searchCategory, value);

                this.RaisePropertyChanged(nameof(IsSpaceSearch));
                this.RaisePropertyChanged(nameof(IsAmenitySearch));
                this.RaisePropertyChanged(nameof(IsEquipmentSearch));
                this.RaisePropertyChanged(nameof(IsCapitalPlantSearch));
            }
        }

        public ObservableCollection<SearchType> SearchCategoryEnum { get; }

        public ObservableCollection<AttendeeViewModel> SelectedColleagues { get; }

        public DateTime MinDate => DateTime.Today;
        /// <summary>
        /// Together with MinDate, this bounds selectable dates from today up to
        /// SpaceViewModel.MaxBookingDate.
        /// </summary>
        public DateTime MaxDate => SpaceViewModel.MaxBookingDate;

        public bool IsSpaceSearch => this.SearchCategory == SearchType.Workspace;
        public bool IsAmenitySearch => this.SearchCategory == SearchType.Amenity;
        public bool IsEquipmentSearch => this.SearchCategory == SearchType.Equipment;
        public bool IsCapitalPlantSearch => this.SearchCategory == SearchType.CapitalPlant;

        [Reactive] public bool ShowTemperature { get; set; }
        [Reactive] public bool ShowNoise { get; set; }
        [Reactive] public bool ShowCatering { get; set; }
        [Reactive] public bool ShowAV { get; set; }
        [Reactive] public bool ShowHearingAid { get; set; }
        [Reactive] public bool ShowPresentationAid { get; set; }

        public ZallaRa.Models.SearchConfigMapSettingsModel MapConfig { get; }

        public ObservableCollection<FloorViewModel> AvailableFloors { get; }
        public ObservableCollection<string> AvailableZones { get; }

        public ObservableCollection<ValueOption> AvailableTemperatures { get; }
        public ObservableCollection<ValueOption> AvailableNoises { get; }

        public ObservableCollection<SearchTypeViewModel> SpaceTypes { get; }
        public ObservableCollection<SearchTypeViewModel> AmenityTypes { get; }
        public ObservableCollection<SearchTypeViewModel> EquipmentTypes { get; }
        public ObservableCollection<SearchTypeViewModel> CapitalPlantEquipmentTypes { get; }

        public ReactiveCommand<Unit, Unit> ClearSpaceType { get; }

        #endregion

        /// <summary>
        /// A null preferenceService falls back to the locator; setConfig false skips applying the
        /// building-level search settings.
        /// </summary>
        public SearchRequest(Services.Interface.IPreferenceService preferenceService = null, bool setConfig = true)
        {
            // Both lists start with an "Any" entry so that the first item means no filter;
            // SetSpacesConfig relies on FirstOrDefault returning this entry.
            AvailableFloors = new ObservableCollection<FloorViewModel> { new FloorViewModel(new ZallaRa.Models.FloorModel { Node_Name = ZallaRa.Resources.AppResources.Env_Any }) };
            AvailableZones = new ObservableCollection<string> { ZallaRa.Resources.AppResources.Env_Any };
            SearchCategoryEnum = new ObservableCollection<SearchType>();
            SelectedColleagues = new ObservableCollection<AttendeeViewModel>();
            SpaceTypes = new ObservableCollection<SearchTypeViewModel>();
            AmenityTypes = new ObservableCollection<SearchTypeViewModel>();
            EquipmentTypes = new ObservableCollection<SearchTypeViewModel>();
            CapitalPlantEquipmentTypes = new ObservableCollection<SearchTypeViewModel>();

            _preferenceService = preferenceService ?? Splat.Locator.Current.GetService<Services.Interface.IPreferenceService>();

            // With no preference service, construction stops here, so the temperature, noise and
            // map config stay null, no subscriptions are made and ClearSpaceType is never created.
            if (_preferenceService == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            var buildingService = BuildingService.Instance;
            var building = buildingService.SelectedBuilding;

            AvailableTemperatures = _preferenceService.AvailableTemperatureValues.ToObservableCollection();
            AvailableNoises = _preferenceService.AvailableSoundLevelValues.ToObservableCollection();

            // Each known search category contributes its Type, in the order SearchCategories lists
            // them.
            foreach (var searchCategory in SelroVik.ViewModels.Search.SearchCategory.SearchCategories)
            {
                SearchCategoryEnum.Add(searchCategory.Type);
            }

            var floors = new System.Collections.Generic.List<FloorViewModel>();
            foreach (var floor in building.AvailableFloors)
                floors.Add(floor);

            // Floors sort case-insensitively by SortName, or by Name when SortName is null;
            // sorting happens before the append, so the "Any" entry stays first.
            floors.Sort((x, y) => string.Compare(x.SortName ?? x.Name, y.SortName ?? y.Name, StringComparison.InvariantCultureIgnoreCase));
            AvailableFloors.AddRange(floors);


            // A default floor with no matching NodeId leaves SelectedFloor null.
            if (_preferenceService.DefaultFloor.HasValue)
                SelectedFloor = AvailableFloors.FirstOrDefault(v => v.NodeId == _preferenceService.DefaultFloor);

            // Preferred temperature and noise are matched by Value; with no match, the selection
            // is null.
            SelectedTemperature = AvailableTemperatures.FirstOrDefault(v => v.Value == _preferenceService.PreferedTemperature.Value);
            SelectedNoise = AvailableNoises.FirstOrDefault(v => v.Value == _preferenceService.PreferedSoundLevel.Value);

            // Type lists must be filled before any config is applied, because ResetToAll and the
            // type subscription look items up in them.
            GetSearchTypes();

            if (setConfig)
                SetSpacesConfig(building.SearchConfig?.Config?.Config);

            // MapConfig is read once here and used later only by ResetToAll.
            MapConfig = building.SearchConfig?.Config?.Map;

            // WhenAnyValue also emits the current value, so a default floor set above rebuilds
            // zones at once. Blank zone names are dropped. The chosen zone is kept only if the new
            // floor still has it; otherwise it resets to "Any".
            this.WhenAnyValue(x => x.SelectedFloor).WhereNotNull().Subscribe((FloorViewModel floor) =>
            {
                AvailableZones.Clear();
                AvailableZones.Add(ZallaRa.Resources.AppResources.Env_Any);
                AvailableZones.AddRange(floor.Zones.Where(x => !string.IsNullOrWhiteSpace(x.Node_Name)).Select(z => z.Node_Name));
                if (SelectedZone != null && floor.Zones.Any(z => z.Node_Name == SelectedZone))
                    return;
                SelectedZone = ZallaRa.Resources.AppResources.Env_Any;
            });

            // Only a switch to true acts; setting AsSoonAsPossible to false leaves Date as it is.
            this.WhenAnyValue(x => x.AsSoonAsPossible)
                .Where(x => x)
                .SubscribeOn(RxApp.MainThreadScheduler)
                .Subscribe(x => Date = DateTime.Today);

            // Choosing a type applies that type's own settings over the building-level ones. A
            // null selection, as set by ClearSpaceType, is filtered out, so clearing does not
            // restore the earlier settings.
            this.WhenAnyValue(x => x.SelectedSearchTypeItem).WhereNotNull()
                .Subscribe(x =>
                {
                    SetSpacesConfig(x.Model?.Config);
                });

            this.ClearSpaceType = ReactiveCommand.Create(() =>
            {
                SelectedSearchTypeItem = null;
                return Unit.Default;
            });
        }

        /// <summary>
        /// Default ids are cleared first, so a null config leaves them null while every other field
        /// keeps its value.
        /// </summary>
        public void SetSpacesConfig(ZallaRa.Models.SearchConfigSettingsModel config)
        {
            DefaultSpaceId = null;
            DefaultEquipmentId = null;

            if (config == null)
                return;

            // Matching ignores case, so "NOW" counts as "now", which also sets Date to today
            // through the AsSoonAsPossible subscription. Any other or missing value turns both
            // flags off and moves Date to tomorrow.
            var showPageWhenDefaultTime = config.PageWhenDefaultTime?.ToLower() ?? string.Empty;
            switch (showPageWhenDefaultTime)
            {
                case "now":
                    AsSoonAsPossible = true;
                    AnyDate = false;
                    break;
                case "anydate":
                    AsSoonAsPossible = false;
                    AnyDate = true;
                    break;
                default:
                    AsSoonAsPossible = false;
                    AnyDate = false;
                    Date = DateTime.Today.AddDays(1);
                    break;
            }

            // "anytime" clears StartTime and "user" takes the preference. Otherwise the text is
            // parsed, so "09:30" gives 9 h 30 min; empty or unparsable text leaves StartTime
            // unchanged. EndTime follows the same rules below.
            var showPageWhenStartTime = config.PageWhenStartTime?.ToLower() ?? string.Empty;
            switch (showPageWhenStartTime)
            {
                case "anytime":
                    StartTime = null;
                    break;
                case "user":
                    StartTime = _preferenceService.UserStartTime;
                    break;
                default:
                    if (TimeSpan.TryParse(showPageWhenStartTime, out var res))
                        StartTime = res;
                    break;
            }

            var showPageWhenEndTime = config.PageWhenEndTime?.ToLower() ?? string.Empty;
            switch (showPageWhenEndTime)
            {
                case "anytime":
                    EndTime = null;
                    break;
                case "user":
                    EndTime = _preferenceService.UserEndTime;
                    break;
                default:
                    if (TimeSpan.TryParse(showPageWhenEndTime, out var res))
                        EndTime = res;
                    break;
            }

            // The clamp writes into the config object passed in, so a stored value of 0 becomes 15
            // for every later reader of that model.
            if (config.PageWhenMinDuration < 15)
                config.PageWhenMinDuration = 15;

            // Each flag is nullable: null keeps the current Show value, any positive number shows
            // the field, and zero or a negative number hides it.
            if (config.PageExtraShowTemperature != null)
            {
                ShowTemperature = config.PageExtraShowTemperature > 0;
            }
            if (config.PageExtraShowNoise != null)
            {
                ShowNoise = config.PageExtraShowNoise > 0;
            }
            if (config.PageExtraShowCatering != null)
            {
                ShowCatering = config.PageExtraShowCatering > 0;
            }
            if (config.PageExtraShowAV != null)
            {
                ShowAV = config.PageExtraShowAV > 0;
            }
            if (config.PageExtraShowHearingAid != null)
            {
                ShowHearingAid = config.PageExtraShowHearingAid > 0;
            }
            if (config.PageExtraShowPresentationAid != null)
            {
                ShowPresentationAid = config.PageExtraShowPresentationAid > 0;
            }

            DefaultSpaceId = config.DefaultSpaceId;
            DefaultEquipmentId = config.DefaultEquipId;

            // When the extra page is switched off, floor, temperature and noise go back to "Any",
            // so hidden filters do not narrow the search.
            if (config.ShowPageExtra != null && config.ShowPageExtra == 0)
            {
                SelectedFloor = AvailableFloors.FirstOrDefault();
                SelectedTemperature = new ValueOption(ZallaRa.Resources.AppResources.Env_Any);
                SelectedNoise = new ValueOption(ZallaRa.Resources.AppResources.Env_Any);
            }
        }

        public void SetDefaultUserTemperature()
        {
            // Resolves the service from the locator rather than using _preferenceService, so it
            // can differ when the constructor was given an explicit service.
            var user = Splat.Locator.Current.GetService<SelroVik.Services.Interface.IPreferenceService>();
            SelectedTemperature = user.PreferedTemperature;
        }

        public void SetDefaultUserSoundLevel()
        {
            var user = Splat.Locator.Current.GetService<SelroVik.Services.Interface.IPreferenceService>();
            SelectedNoise = user.PreferedSoundLevel;
        }

        /// <summary>
        /// Clears the filters to "Any" and sets the date to today, then derives start and end times
        /// from the building and the map time mode.
        /// </summary>
        public void ResetToAll()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            var tz = building.TimeZone;
            var tzDst = building.TimeZoneDST;

            SelectedTemperature = new ValueOption(ZallaRa.Resources.AppResources.Env_Any);
            SelectedNoise = new ValueOption(ZallaRa.Resources.AppResources.Env_Any);
            AsSoonAsPossible = false;
            AnyDate = false;

            Date = DateTime.Today;
            if (MapConfig == null || string.IsNullOrEmpty(MapConfig.MapTimeMode))
            {
                // Hour values are added to midnight, so 9 gives 09:00 and 17 gives 17:00;
                // TimeOfDay wraps anything past 24 hours.
                StartTime = DateTime.Today.AddHours(building.WorkHoursStartTime).TimeOfDay;
                EndTime = DateTime.Today.AddHours(building.WorkHoursEndTime).TimeOfDay;
            }
            else
            {
                // Start is the current time in the building's zone, converted with ToTimeZone
                // using the zone and DST values.
                StartTime = DateTime.UtcNow.ToTimeZone(tz, tzDst).TimeOfDay;

                switch (MapConfig.MapTimeMode.ToLower())
                {
                    case "office":
                        EndTime = DateTime.Today.AddHours(building.OfficeHoursEnd).TimeOfDay;
                        break;
                    case "working":
                        EndTime = DateTime.Today.AddHours(building.WorkHoursEndTime).TimeOfDay;
                        break;
                    case "user":
                        EndTime = _preferenceService.UserEndTime;
                        // If the user's end time has already passed, for example now 18:00 with an
                        // end of 17:00, the search moves to tomorrow starting at the user's start
                        // time. The comparison is false when either value is null.
                        if (EndTime < StartTime)
                        {
                            Date = DateTime.Today.AddDays(1);
                            StartTime = _preferenceService.UserStartTime;
                        }
                        break;
                    case "offset":
                        // End is now plus MapEndTimeOffset minutes, so 14:10 plus 60 gives 15:10;
                        // 23:30 plus 60 wraps to 00:30 while Date stays today.
                        EndTime = DateTime.UtcNow.ToTimeZone(tz, tzDst).AddMinutes(MapConfig.MapEndTimeOffset).TimeOfDay;
                        break;
                    // An unrecognized mode keeps the earlier EndTime.
                    default:
                        break;
                }

                // The default type is matched case-sensitively on NameRaw, and only among
                // SpaceTypes. Setting it triggers the subscription, which applies that type's
                // settings; no match sets null.
                if (!string.IsNullOrEmpty(MapConfig.MapDefaultType))
                    SelectedSearchTypeItem = SpaceTypes.FirstOrDefault(x => x.NameRaw.Equals(MapConfig.MapDefaultType));
            }
        }

        /// <summary>
        /// Appends the building's four group lists without clearing them first. A missing search
        /// config is logged and leaves all four lists empty.
        /// </summary>
        private void GetSearchTypes()
        {
            var buildingService = BuildingService.Instance;
            var building = buildingService.SelectedBuilding;

            var config = building.SearchConfig;
            if (config == null)
            {
                Errors.Log(new ArgumentNullException(nameof(building.SearchConfig)));
                return;
            }

            foreach (var workspace in config.WorkplaceGroups) SpaceTypes.Add(workspace);
            foreach (var amenity in config.AmenityGroups) AmenityTypes.Add(amenity);
            foreach (var equipment in config.WorkplaceEquipmentGroups) EquipmentTypes.Add(equipment);
            foreach (var plant in config.CapitalPlantEquipmentGroups) CapitalPlantEquipmentTypes.Add(plant);
        }
    }
}
