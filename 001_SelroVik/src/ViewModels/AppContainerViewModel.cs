using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// AppContainer's state: the More panel (open or not, its tabs, the chosen one) and whether the More tab is
    /// selected. The More panel lists the shell's configurable tabs (AppShell.ConfigurableTabs).
    /// </summary>
    public class AppContainerViewModel : ReactiveViewModel
    {
        public AppContainerViewModel()
        {
            // The shell fills its tabs after the container is made, so the list is read again each time the
            // panel opens.
            this.WhenAnyValue(x => x.IsMorePanelVisible).Subscribe(_ => RaisePropertyChanged(nameof(MoreTabs)));

            GoToURICommand = new Command<object>(async route =>
            {
                route = route as string ?? SelectedMoreItem?.Route;
                if (route is string key)
                    await App.Navigate("//" + key, true);
            });
        }

        public IEnumerable<ChangableTabViewModel> MoreTabs =>
            (Shell.Current as AppShell)?.ConfigurableTabs ?? Enumerable.Empty<ChangableTabViewModel>();

        [Reactive] public ChangableTabViewModel SelectedMoreItem { get; set; }

        [Reactive] public bool IsMorePanelVisible { get; set; }

        [Reactive] public bool IsMoreSelected { get; set; }

        /// <summary>
        /// The selected tab's index in the tab bar; the first (home) at the start.
        /// </summary>
        [Reactive] public int SelectedViewModelIndex { get; set; }

        /// <summary>
        /// Opens the tab of the More item chosen (its route, or the selected item's).
        /// </summary>
        public ICommand GoToURICommand { get; }
    }
}
