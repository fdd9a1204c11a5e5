/*
 * Static helpers on the application class show localized popups and switch the active building.
 * DisplayPopup looks up title and message keys in ErrorResources, then shows a single DefaultPopup
 * on the main thread. ChangeBuilding fetches the user's rights for the chosen building and applies
 * them, then makes it the selected building and reloads the shell and the per-building data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using SelroVik.Pages.Popups;
using SelroVik.Languages;
using SelroVik.Resources;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels;
using ZallaRa;
using ZallaRa.Resources;
using ZallaRa.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Splat;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Localization = SelroVik.Languages.Localization;
using INotificationService = SelroVik.Services.Interface.INotificationService;

namespace SelroVik
{
    public partial class App : Application
    {
        public static async Task<bool> DisplayPopup(string title, string message, PopupType type = PopupType.Normal, string acceptButton = null, string cancelButton = null)
        {
            // Only one popup at a time: while one is open, further calls return false at once
            // without showing anything.
            if (_isPopupShowing) return false;
            var titleString = "";
            var msgString = "";
            if (!string.IsNullOrEmpty(title)) titleString = ErrorResources[title];
            if (!string.IsNullOrEmpty(message)) msgString = ErrorResources[message];
            // An empty or null key is passed through as it is rather than looked up.
            if (string.IsNullOrEmpty(title)) titleString = title;
            if (string.IsNullOrEmpty(message)) msgString = message;
            if (string.IsNullOrEmpty(acceptButton)) acceptButton = AppResources.OK;

            // The flag is set and cleared on the main thread around the awaited popup, so it
            // covers the popup's whole lifetime.
            return await Device.InvokeOnMainThreadAsync(async () =>            
            {
                _isPopupShowing = true;
                var result = await DefaultPopup.Show(titleString, msgString, type, acceptButton: acceptButton, cancelButton: cancelButton, showCancel: !string.IsNullOrEmpty(cancelButton));
                _isPopupShowing = false;
                return result;
            });
        }

        public static async Task ChangeBuilding(int buildingId, bool showBusy = true)
        {
            try
            {
                var building = BuildingService.Instance.Buildings?.FirstOrDefault(b => b.BuildingId == buildingId);
                // An unknown id or a missing shell ends the call silently, and the finally block
                // still clears the busy state.
                if (building is null || Shell.Current == null) return; 
                ((AppShell)Shell.Current).SetBusy(showBusy);
                var rightsResponse = await IBSSAPIService.GetAppRightsAsync(building.BuildingId);

                if (!rightsResponse.IsSuccessful)
                {
                    await HandleError(rightsResponse, PopupType.Warning);
                    return;
                }

                // When the returned rights grant no access, the building is not selected and the
                // only way forward is logging out.
                bool hasRights = AppRights.SetRights(rightsResponse.Model);

                if (!hasRights)
                {
                    // The cancel button is hidden, so the popup's only action is the logout
                    // callback.
                    await DefaultPopup.Show("", AppResources.NoRights_PopupText, PopupType.Error, async () => await ((App)Current).LogOut(false), acceptButton: AppResources.NoRights_Restart, cancelButton: "Cancel", showCancel: false);
                    return;
                }

                if (ActiveSubscription != null)
                    ActiveSubscription.LastSelectedBuildingId = building.BuildingId;

                BuildingService.Instance.SelectedBuilding = building;
                var notificationService = Locator.Current.GetService<INotificationService>();
                // The notification service is started with the new building's id and the value 60.
                notificationService?.Start(building.BuildingId, 60);
                ((AppShell)Shell.Current).Initialize();

                // Update preferences for new building
                var preferenceService = Locator.Current.GetService<IPreferenceService>();
                // Preferences and cards are refreshed and KPIs reloaded before UpdateCards is
                // given the building; equipment loads last.
                await preferenceService.RefreshUserPreferences();
                await preferenceService.RefreshCards();
                await building.RefreshKPIs();
                await preferenceService.UpdateCards(building);
                await building.LoadEquipmentAsync();
            }
            catch (Exception e)
            {
                // Any failure is logged rather than rethrown, so callers never see an exception
                // from this method.
                Errors.Log(e, null);
            }
            finally
            {
                // This runs on every exit, including the early returns, so the busy indicator is
                // always cleared.
                if (Shell.Current != null)
                    ((AppShell)Shell.Current).SetBusy(false);
            }
        }
    }
}
