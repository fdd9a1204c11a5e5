/*
 * Backs the side drawer. SelectedBuilding mirrors the building service, and SelectedSubscription
 * starts as the active account. Each of the three commands closes the drawer first, then opens the
 * help page, the preferences route, or FirstSetupPage(true) as a modal.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Help;
using SelroVik.Pages.Wizard;
using SelroVik.Services;
using Xamarin.Forms;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The side drawer (NavigationMenuView): the buildings to switch to, the accounts (App.Subscriptions) and
    /// the links to help, the user's preferences and adding an account.
    /// </summary>
    public class MasterViewModel : ReactiveViewModel
    {
        public MasterViewModel()
        {
            // The binding runs one way, from the service to this property. Setting
            // SelectedBuilding from the drawer does not write back to the service through it.
            BuildingService.Instance.WhenAnyValue(x => x.SelectedBuilding).BindTo(this, x => x.SelectedBuilding);
            SelectedSubscription = App.ActiveSubscription;

            // Each command casts Shell.Current to AppShell explicitly, so any other shell type
            // throws InvalidCastException before navigating.
            HelpCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                ((AppShell)Shell.Current).ToggleDrawer(false);
                await Shell.Current.Navigation.PushAsync(new HelpPage());
            });
            PreferencesCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                ((AppShell)Shell.Current).ToggleDrawer(false);
                await App.Navigate("preferences", true);
            });
            AddAccountCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                ((AppShell)Shell.Current).ToggleDrawer(false);
                await Shell.Current.Navigation.PushModalAsync(new FirstSetupPage(true));
            });
        }

        /// <summary>
        /// Returns the service's own collection, not a copy, so buildings added or removed there
        /// appear in the drawer.
        /// </summary>
        public ObservableCollection<BuildingViewModel> Buildings => BuildingService.Instance.Buildings;

        [Reactive] public BuildingViewModel SelectedBuilding { get; set; }

        [Reactive] public SubscriptionViewModel SelectedSubscription { get; set; }

        public ReactiveCommand<Unit, Unit> HelpCommand { get; }

        public ReactiveCommand<Unit, Unit> PreferencesCommand { get; }

        public ReactiveCommand<Unit, Unit> AddAccountCommand { get; }
    }
}
