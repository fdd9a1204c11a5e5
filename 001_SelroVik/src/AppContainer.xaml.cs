/*
 * Hosts a bottom tab bar (TabHost) whose selection picks the matching view in Switcher by
 * comparing IRoutable routes. It also hosts a "More" panel that slides vertically through
 * TranslationY: at 0 it is shown, and at its own Height it is hidden. The view model's
 * IsMorePanelVisible tracks that panel state. Route changes reach SelectTab, the tab-selection
 * handler and the More-tab tap handler, and the static events TabRouteChanged and SubTabChanged
 * pass the new route on to subscribers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.ViewModels;
using SelroVik.Views.SharpnadoTabsExtension;
using ZallaRa.Enum;
using ZallaRa.Models;
using Sharpnado.Tabs.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static ZallaRa.Resources.AppResources;

namespace SelroVik
{
    public partial class AppContainer : ContentPage
    {
        /// <summary>
        /// This is a static event, so subscribers hear route changes from any instance of the page.
        /// </summary>
        public static event EventHandler<string> TabRouteChanged;
        /// <summary>
        /// Holds the time of the last accepted More tap, which OnTabItemTapped uses to ignore rapid
        /// repeat taps.
        /// </summary>
        private DateTime _lastMoreTap = DateTime.Now;
        /// <summary>
        /// Holds the panel's TranslationY at the start of a pan, so the running drag offsets are
        /// applied relative to it.
        /// </summary>
        private double _panStartY;

        public AppContainer()
        {
            InitializeComponent();
            // Sends taps on MoreTab to OnTabItemTapped, which toggles the More panel.
            TapCommandEffect.SetTap(MoreTab, new Sharpnado.Tabs.TapCommand(OnTabItemTapped));
            var context = BindingContext as AppContainerViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // With no children or no selection, the indexing below would be invalid, so
                // nothing is raised.
                if (Switcher.Children.Count == 0 || Switcher.SelectedIndex == -1)
                    return;

                var content = Switcher.Children[Switcher.SelectedIndex] as IRoutable;
                // Announces the current view's route again each time the page appears.
                TabRouteChanged?.Invoke(this, content?.Route);
            }
            catch (Exception e)
            {
                Debugger.Break();
            }
        }

        protected override void OnDisappearing()
        {
            var context = BindingContext as AppContainerViewModel;
            // Leaves the drawer closed and the More selection cleared whenever the page is hidden.
            navigationDrawer.IsOpen = false;
            context.IsMoreSelected = false;
            base.OnDisappearing();
        }

        public void ToggleDrawer() => navigationDrawer.ToggleDrawer();
        /// <summary>
        /// Sets the open state directly instead of flipping it.
        /// </summary>
        public void ToggleDrawer(bool state) => navigationDrawer.IsOpen = state;

        public void SetBusy(bool busy) => BusyIndicator.IsBusy = busy;


        public static event EventHandler<(string, string)> SubTabChanged;

        /// <summary>
        /// Looks for the route key on the TabHost tabs first, then in the view model's MoreTabs. A
        /// More entry is shown through the Switcher child with the same route. If nothing matches,
        /// nothing changes.
        /// </summary>
        public async Task SelectTab(string key, string subtab)
        {
            var vm = BindingContext as AppContainerViewModel;

            //Widget tabs
            foreach (var tab in TabHost.Tabs)
            {
                var changable = tab as IRoutable;
                if (changable?.Route == key)
                {
                    TabHost.SelectedIndex = TabHost.Tabs.IndexOf(tab);
                    // SubTabChanged is raised only for a non-empty subtab, with the payload (key,
                    // subtab).
                    if (!string.IsNullOrEmpty(subtab)) SubTabChanged?.Invoke(this, (key, subtab));
                    // A widget tab is now active, so any highlighted More item is cleared.
                    vm.SelectedMoreItem = null;
                    return;
                }
            }


            //More tabs
            foreach (var tab in vm.MoreTabs)
                if (tab.Route.Equals(key))
                {
                    foreach (var view in Switcher.Children)
                    {
                        var routeView = view as IRoutable;
                        if (routeView != null && tab.Route == routeView.Route)
                        {
                            // More entries have no tab of their own, so MoreTab is selected and
                            // Switcher shows the matching view directly.
                            TabHost.SelectedIndex = TabHost.Tabs.IndexOf(MoreTab);
                            Switcher.SelectedIndex = Switcher.Children.IndexOf(view);
                            TabRouteChanged?.Invoke(this, tab.Route);
                            if (!string.IsNullOrEmpty(subtab)) SubTabChanged?.Invoke(this, (key, subtab));
                            await HideMorePanel();
                            return;
                        }
                    }
                }
        }

        private async void TabHost_SelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            try
            { 
                var vm = BindingContext as AppContainerViewModel;
                // A SelectedIndex of -1 would throw here; the catch below logs that.
                var selectedTab = TabHost.Tabs[TabHost.SelectedIndex];
                if (selectedTab is IRoutable route)
                {
                    foreach (var viewsContent in Switcher.Children)
                    {
                        var view = viewsContent as IRoutable;
                        // The first Switcher child with an equal route is shown.
                        if (view != null && route.Route.Equals(view.Route))
                        {
                            Switcher.SelectedIndex = Switcher.Children.IndexOf(viewsContent);
                            TabRouteChanged?.Invoke(this, route.Route);
                            break;
                        }
                    }

                    // Picking a tab that is not a More tab collapses the panel and clears the More
                    // item, while picking a More tab only marks More as selected.
                    if (!route.IsMore)
                    {
                        await HideMorePanel();
                        vm.SelectedMoreItem = null;
                    }
                    else
                        vm.IsMoreSelected = true;
                }
            }
            catch (Exception exception)
            {
                Errors.Log(exception);
            }
        }

        private async void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _panStartY = morePanel.TranslationY;
                    break;
                case GestureStatus.Running:
                    Device.BeginInvokeOnMainThread(
                        () => morePanel.TranslationY = Math.Max(0, Math.Min(morePanel.Height, _panStartY + e.TotalY)));
                    break;
                case GestureStatus.Completed:
                    // On release the panel snaps open if it sits less than a quarter of its height
                    // down, otherwise it hides. With Height 400, a value of 90 opens the panel and
                    // 120 hides it.
                    if (morePanel.TranslationY < 0.25 * morePanel.Height)
                        await ShowMorePanel();
                    else
                        await HideMorePanel();
                    break;
                case GestureStatus.Canceled:
                    break;
            }
        }

        #region MoreTab

        private async void OnTabItemTapped(object tappedItem)
        {
            // Taps within 250 ms of the last accepted tap are dropped, so a double tap does not
            // open and close the panel at once.
            if (DateTime.Now - _lastMoreTap < TimeSpan.FromMilliseconds(250))
                return;

            _lastMoreTap = DateTime.Now;

            var vm = BindingContext as AppContainerViewModel;
            if (vm.IsMorePanelVisible)
                await HideMorePanel();
            else
                await ShowMorePanel();

                // tappedItem is cast to a Sharpnado TabItem, and that tab is selected after the
                // panel is toggled.
                TabHost.SelectedIndex = TabHost.Tabs.IndexOf((Sharpnado.Tabs.TabItem)tappedItem);
        }

        private async Task HideMorePanel()
        {
            var vm = BindingContext as AppContainerViewModel;
            // The panel slides down by its own height, and the flag is cleared only after the
            // animation ends.
            await morePanel.TranslateTo(morePanel.TranslationX, morePanel.Height);
            vm.IsMorePanelVisible = false;
        }

        private async Task ShowMorePanel()
        {
            var vm = BindingContext as AppContainerViewModel;
            // Unlike HideMorePanel, the flag is set before the slide-up starts.
            vm.IsMorePanelVisible = true;
            await morePanel.TranslateTo(morePanel.TranslationX, 0);
        }

        #endregion

        public void UpdateTabs()
        {
            // Depending on the ViewIfReceiver booking right, the configurable tab becomes either a
            // bookings tab or a tasks tab.
            var tab = ConfigurableTab as TopLineTabItem;

            if (AppRights.CheckRight(BookingRights.ViewIfReceiver))
            {
                tab.Label = Menu_Bookings;
                tab.IconImageSource = "menu_bookings";
                tab.Route = "bookings";
            }
            else
            {
                tab.Label = Menu_Tasks;
                tab.IconImageSource = "menu_tasks";
                tab.Route = "tasks";
            }

            SearchTab.IsVisible = AppRights.CheckRight(WidgetsRights.QuickSearch);
            ScanTab.IsVisible = AppRights.CheckRight(WidgetsRights.Scanner);
            // The configurable tab shows if the user has either the PendingBooking right or the
            // Reports right.
            ConfigurableTab.IsVisible = AppRights.CheckRight(WidgetsRights.PendingBooking) || AppRights.CheckRight(WidgetsRights.Reports);
        }

        public bool HasConfigTabInFront(string tabRoute)
        {
            // Compares against the route that UpdateTabs last gave the configurable tab.
            return ConfigurableTab.Route.Equals(tabRoute);
        }
    }
}
