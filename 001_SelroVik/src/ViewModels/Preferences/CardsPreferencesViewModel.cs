/*
 * Exposes the preference service's card collection and forwards refresh and save calls to it. The
 * view model holds no card state of its own, so AllCards returns whatever collection the service
 * holds at each read, and the two methods return the service's own tasks for callers to await.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using DynamicData;

using SelroVik.Cards;
using SelroVik.Helpers;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Preferences;

using ReactiveUI;

using Splat;

using Xamarin.Forms;

namespace SelroVik.ViewModels.Preferences
{
    public class CardsPreferencesViewModel : ReactiveViewModel
    {
        IPreferenceService _preferenceService;

        public ObservableCollection<ICard> AllCards => _preferenceService.AllCards;

        public CardsPreferencesViewModel(IPreferenceService preferenceService = null)
        {
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferenceService>();
        }

        public Task RefreshCards() => _preferenceService.RefreshCards();
        public Task SaveCards() => _preferenceService.SaveCardSettings();
    }
}
