/*
 * Shows the diagnostics preferences: a logging switch backed directly by the global Errors flag,
 * forwarded to the preference service, and a command that opens the performance test page.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

using DynamicData;

using SelroVik.Pages.Preferences;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Preferences;

using ReactiveUI;

using Splat;

using Xamarin.Forms;

namespace SelroVik.ViewModels.Preferences
{
    public class DiagnosticsPreferencesViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Has no backing field: it reads and writes Errors.IsLoggingEnabled and raises its change
        /// itself, so WhenAnyValue below sees each change.
        /// </summary>
        public bool EnableLogging
        {
            get => Errors.IsLoggingEnabled;
            set
            {
                Errors.IsLoggingEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public ReactiveCommand<Unit, Unit> ShowPerformanceTestPage { get; }

        public DiagnosticsPreferencesViewModel(IPreferenceService preferenceService = null)
        {
            if (preferenceService == null)
                preferenceService = Locator.Current.GetService<IPreferenceService>();

            // Throttle sends only the last value after 500 ms without a change, so quick repeated
            // toggles make a single update. The initial value is also sent, half a second after
            // construction.
            this.WhenAnyValue(x => x.EnableLogging)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .Subscribe(async x => await preferenceService.UpdateDiagnosticsPrefs(x));
            ShowPerformanceTestPage = ReactiveCommand.CreateFromTask(async () =>
                                                    {
                                                        await Shell.Current.Navigation.PushAsync(new DiagnosticsPerformanceTestPage());
                                                    });
        }
    }
}
