/*
 * Builds the shell's configurable tabs and routes navigation requests, forwarding tab, drawer and
 * busy changes to appContainer. Initialize filters a fixed pair of candidate tabs by user rights
 * and by HasConfigTabInFront. GoToPage handles an absolute "//" route by popping to root and
 * selecting the named tab (plus an optional tab= subtab). It then strips that tab from the route
 * and hands any remaining relative path to Shell navigation. Navigation errors are logged with the
 * route instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelroVik.Pages;
using SelroVik.ViewModels;
using ZallaRa.Enum;
using SelroVik.Helpers;
using System.Diagnostics;
using ZallaRa.Helpers;
using ZallaRa.Services;
using SelroVik.Views;

namespace SelroVik
{
    /// <summary>
    /// Shell of the app
    /// </summary>

    public partial class AppShell : CustomShell
    {
     
        private readonly List<ChangableTabViewModel> _tabs = new List<ChangableTabViewModel>
        {
            new ChangableTabViewModel(typeof(TasksPage),"Menu_Tasks","tasks","menu_tasks"),
            new ChangableTabViewModel(typeof(VisitorsPage),"Menu_Visitors","visitors","menu_visitors"),
        };

        /// <summary>
        /// Configurable tabs
        /// </summary>
        public ObservableCollection<ChangableTabViewModel> ConfigurableTabs { get; } =
            new ObservableCollection<ChangableTabViewModel>();

        public AppShell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            // Clearing first lets Initialize run again and rebuild the list without duplicating
            // tabs.
            ConfigurableTabs.Clear();
            appContainer.UpdateTabs();

            // A tab is kept only when the user holds both its core right and its widget right.
            foreach (var tab in _tabs)
            {
                //Check rights
                if (tab.PageType == typeof(VisitorsPage) &&
                    (!AppRights.CheckRight(VisitRights.CORE_VIS) || !AppRights.CheckRight(WidgetsRights.SHOW_VISOTORS)))
                    continue;

                if (tab.PageType == typeof(TasksPage) &&
                    (!AppRights.CheckRight(TaskRights.CORE_TSK) || !AppRights.CheckRight(WidgetsRights.SHOW_TASKS)))
                    continue;

                if(!appContainer.HasConfigTabInFront(tab.Route))
                    ConfigurableTabs.Add(tab);
            }
        }

        public void UpdateTabs() => appContainer.UpdateTabs();
        public void ToggleDrawer() => appContainer.ToggleDrawer();
        public void ToggleDrawer(bool state) => appContainer.ToggleDrawer(state);
        public void SetBusy(bool busy) => appContainer.SetBusy(busy);
        public async Task GoToPage(string path, bool animate = true)
        {
            try
            {
                string tab = "";

                if (path.StartsWith("//"))
                {
                    await Navigation.PopToRootAsync(false);

                    string subtab = "";
                    if (path.Contains("tab="))
                    {
                        // Splitting on ?, & and = flattens the query into alternating keys and
                        // values, so the subtab is the token right after "tab"; "//tasks?tab=open"
                        // yields subtab "open".
                        var pars = path.Split('?', '&', '=');
                        for (var i = 0; i < pars.Length; i++)
                        {
                            if (pars[i] == "tab")
                            {
                                subtab = pars[i + 1];
                                break;
                            }
                        }
                    }

                    string[] split = path.Split('/');
                    // Only the first non-empty segment names the tab; the loop breaks after
                    // handling it.
                    foreach (string s in split)
                    {
                        if (string.IsNullOrWhiteSpace(s)) continue;
                        string[] pars = s.Split('?', '&', '=');
                        tab = pars[0];
                        await appContainer.SelectTab(tab, subtab);
                        // Removing "//" here and the tab name below leaves the rest:
                        // "//tasks/details?id=5" becomes "details?id=5".
                        path = path.Substring(2);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(tab))
                    path = path.Substring(tab.Length);

                if (path.StartsWith("/")) path = path.Substring(1);

                // An empty remainder or a bare query means the tab itself is the target, so the
                // stack is popped to root instead.
                if (!string.IsNullOrWhiteSpace(path) && !path.StartsWith("?"))
                    await GoToAsync(path, animate);
                else
                    await Navigation.PopToRootAsync();
            }
            catch (Exception e)
            {
                Debugger.Break();
                // The logged route is path as trimmed so far, not necessarily the value passed in.
                Errors.Log(e, new Dictionary<string, string> { { "route", path } });
            }
        }
    }
}
