/*
 * Edits the building-related preferences: the constructor copies the preference service's current
 * values into reactive properties, then subscribes so that each property change is written back to
 * the service. WhenAnyValue also emits the current value when it is subscribed, so each
 * subscription writes its starting value back once at construction. Choosing a default building
 * drives two derived values: DefaultFloor is looked up among that building's floors by the stored
 * floor id, and Floors follows the building's available floors. The floor lookup is subscribed
 * before the floor save, so the floor is resolved before anything is saved for it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;

using DynamicData;
using DynamicData.Binding;

using SelroVik.Helpers;
using SelroVik.Pages.Preferences;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Preferences;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

using Xamarin.Forms;

namespace SelroVik.ViewModels.Preferences
{
    public class BuildingPreferencesViewModel : ReactiveViewModel
    {
        [Reactive] public SearchResultMode DefaultSearchResultMode { get; set; }
        [Reactive] public BuildingViewModel DefaultBuilding { get; set; }
        [Reactive] public FloorViewModel DefaultFloor { get; set; }
        [Reactive] public TimeSpan UserStartTime { get; set; }
        [Reactive] public TimeSpan UserEndTime { get; set; }

        [ObservableAsProperty] public ObservableCollection<FloorViewModel> Floors { get; }

        public BuildingPreferencesViewModel(IPreferenceService preferenceService = null)
        {
            if (preferenceService == null)
                preferenceService = Locator.Current.GetService<IPreferenceService>();

            // we make a copy here since the service may be changed out from under us
            UserStartTime = preferenceService.UserStartTime;
            UserEndTime = preferenceService.UserEndTime;
            DefaultSearchResultMode = preferenceService.DefaultSearchResultMode;
            // Resolves the stored building id against the loaded buildings; when no building
            // matches this is null, and the WhereNotNull filters below skip both saving the
            // building and looking up floors.
            DefaultBuilding = BuildingService.Instance.Buildings.FirstOrDefault(x => x.BuildingId == preferenceService.DefaultBuilding);

            // update the settings when the ui is change
            this.WhenAnyValue(v => v.DefaultSearchResultMode).Subscribe(v => preferenceService.DefaultSearchResultMode = v);
            this.WhenAnyValue(v => v.DefaultBuilding).WhereNotNull().Subscribe(v => preferenceService.DefaultBuilding = v.BuildingId);
            // The floor is matched against the stored floor id at the moment the building changes.
            // When the new building has no such floor, DefaultFloor becomes null, and the save at
            // the bottom ignores null, so the stored floor id stays unchanged.
            this.WhenAnyValue(v => v.DefaultBuilding)
                .WhereNotNull()
                .Select(x => x.Floors.FirstOrDefault(f => f.NodeId == preferenceService.DefaultFloor))
                .BindTo(this, x => x.DefaultFloor);
            // Floors keeps its last value while DefaultBuilding is null, because nulls are
            // filtered out before the property is fed.
            this.WhenAnyValue(v => v.DefaultBuilding)
                .WhereNotNull()
                .Select(x => x.AvailableFloors)
                .ToPropertyEx(this, x => x.Floors);
            this.WhenAnyValue(v => v.DefaultFloor).WhereNotNull().Subscribe(v => preferenceService.DefaultFloor = v.NodeId);
            this.WhenAnyValue(v => v.UserStartTime).Subscribe(v => preferenceService.UserStartTime = v);
            this.WhenAnyValue(v => v.UserEndTime).Subscribe(v => preferenceService.UserEndTime = v);
        }
    }
}
