/*
 * Hosts a tab view and reloads the selected tab's view model when that tab is selected or when
 * this page's route becomes the active one. Static AppContainer events drive both route visibility
 * and sub-tab selection. The "tab" query parameter and the sub-tab events both go through
 * SelectedTab, which accepts either a numeric index or a tab key.
 */
using System;
using System.Linq;
using SelroVik.Attributes;
using SelroVik.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Tasks;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages
{
    [MenuItem(BuildingMenuItems.Tasks)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(SelectedTab), "tab")]
    public partial class TasksPage : ContentView, ITabPage
    {
        public string Key => "tasks";

        public string SelectedTab
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                // A number from 0 to Count-1 selects by position: with three tabs, "1" selects the
                // second tab, while "5" falls through to the key search below.
                if (int.TryParse(value, out int index) && index < this.tabView.Items.Count && index >= 0)
                {
                    this.tabView.SelectedIndex = index;
                    return;
                }

                // Compares the value case-insensitively with each tab content's ITab key; a value
                // that matches no tab leaves the selection unchanged.
                foreach (var item in this.tabView.Items)
                {
                    if (item.Content is ITab page &&
                        value.Equals(page.Key, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.tabView.SelectedIndex = this.tabView.Items.IndexOf(item);
                    }
                }
            }
        }

        /// <summary>
        /// Records whether OnAppearing ran for the current route, so OnDisappearing fires once on
        /// leaving and not on every unrelated route change.
        /// </summary>
        private bool _isShown = false;

        public TasksPage()
        {
            InitializeComponent();

            AppContainer.TabRouteChanged += AppContainer_TabRouteChanged;
            AppContainer.SubTabChanged += AppContainer_SubTabChanged;
        }

        private void AppContainer_TabRouteChanged(object sender, string route)
        {
            // Route matching is ordinal and case-sensitive, unlike the tab-key matching in
            // SelectedTab.
            if (route.Equals(Key))
            {
                OnAppearing();
                _isShown = true;
            }
            else if (_isShown)
            {
                OnDisappearing();
                _isShown = false;
            }
        }

        private void AppContainer_SubTabChanged(object sender, (string Route, string Tab) e)
        {
            if (e.Route.Equals(Key))
            {
                SelectedTab = e.Tab;
            }
        }

        public async void OnAppearing()
        {
            await RefreshTab(this.tabView.SelectedIndex);
        }

        public void OnDisappearing()
        {
        }

        void OnHamburgerClick(object sender, EventArgs e)
        {
            ((AppShell)Shell.Current).ToggleDrawer();
        }

        private async void tabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            await RefreshTab(e.Index);
        }

        /// <summary>
        /// Starts the refresh of whichever of the two known view models the tab carries. Any other
        /// view model, or an exception thrown here such as one from an out-of-range index, yields a
        /// completed task; exceptions are logged first.
        /// </summary>
        private System.Threading.Tasks.Task RefreshTab(int index)
        {
            try
            {
                var tabItem = this.tabView.Items.ElementAt(index);

                if (tabItem.Content.BindingContext is MyTasksViewModel myTasksViewModel)
                    return myTasksViewModel.RefreshMyTasksAsync();

                if (tabItem.Content.BindingContext is OpenTasksViewModel myOpenTasksViewModel)
                    return myOpenTasksViewModel.RefreshMyTasksAsync();

            }
            catch (Exception e)
            {
                Errors.Log(e);
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
