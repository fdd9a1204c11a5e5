/*
 * Shows the booking-sync preference as a switch and writes each change back to the preference
 * service, which keeps the value as a number.
 */
using System;

using DynamicData;

using SelroVik.Cards;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Preferences;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

namespace SelroVik.ViewModels.Preferences
{
    public class CalendarPreferencesViewModel : ReactiveViewModel
    {
        [Reactive] public bool SyncBookings { get; set; }

        public CalendarPreferencesViewModel(IPreferenceService preferenceService = null)
        {
            if (preferenceService == null)
                preferenceService = Locator.Current.GetService<IPreferenceService>();

            // Any positive stored value counts as on, and writes store only 1 or 0, so a stored 2
            // reads as true and is saved back as 1.
            SyncBookings = preferenceService.SyncBookings > 0;

            // update the settings when the ui is change
            this.WhenAnyValue(v => v.SyncBookings).Subscribe(v => preferenceService.SyncBookings = v ? 1 : 0);
        }
    }
}
