/*
 * Loads the option lists and current choices from the preference service, resolving it from Splat
 * when none is passed. Each later change of a choice is written straight back to the service.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

using SelroVik.Helpers;
using SelroVik.Services.Interface;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

namespace SelroVik.ViewModels.Preferences
{
    /// <summary>
    /// Edits the preferred space temperature and noise level; a choice is written straight to the
    /// preference service.
    /// </summary>
    public class EnvironmentalPreferencesViewModel : ReactiveViewModel
    {
        public List<ValueOption> AvailableTemperatures { get; }
        public List<ValueOption> AvailableSoundLevels { get; }

        [Reactive] public ValueOption PreferedTemperature { get; set; }
        [Reactive] public ValueOption PreferedSoundLevel { get; set; }

        public EnvironmentalPreferencesViewModel(IPreferenceService preferenceService = null)
        {
            if (preferenceService == null)
                preferenceService = Locator.Current.GetService<IPreferenceService>();

            AvailableTemperatures = preferenceService.AvailableTemperatureValues;
            AvailableSoundLevels = preferenceService.AvailableSoundLevelValues;
            PreferedTemperature = preferenceService.PreferedTemperature;
            PreferedSoundLevel = preferenceService.PreferedSoundLevel;

            // WhenAnyValue emits the current value immediately, so each initial choice is written
            // straight back to the service. WhereNotNull stops a cleared picker from writing null.
            this.WhenAnyValue(v => v.PreferedTemperature).WhereNotNull().Subscribe(v => preferenceService.PreferedTemperature = v);
            this.WhenAnyValue(v => v.PreferedSoundLevel).WhereNotNull().Subscribe(v => preferenceService.PreferedSoundLevel = v);
        }
    }
}
