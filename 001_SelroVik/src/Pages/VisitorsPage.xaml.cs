/*
 * Shows a tabbed visitors view and refreshes the selected tab through its view model. AppContainer
 * route events drive appearing and disappearing. Sub-tab events or a "tab" query value pick a tab
 * by index or by the tab's key. The last selected index is stored so that a later appearance
 * restores and refreshes the same tab.
 */
using SelroVik.Attributes;
using SelroVik.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Visitors;
using Syncfusion.XForms.TabView;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SelroVik.Pages
{
    [QueryProperty(nameof(SelectedTab), "tab")]
    [MenuItem(BuildingMenuItems.Visitors)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitorsPage : ContentView, ITabPage
    {
        private int _selectedTab;
        
        public string Key => "visitors";

        public string SelectedTab
        {
            set
            {
                if(!string.IsNullOrEmpty(value))
                {
                    var success = int.TryParse(value, out int tabInx);
                    // A number counts only within 0 to Count-1; with three tabs "1" selects the
                    // second tab, while "5" or a word falls through to key matching.
                    if(success && tabInx < tabView.Items.Count && tabInx >= 0)
                        tabView.SelectedIndex = tabInx;
                    else
                    {
                        foreach(var t in tabView.Items)
                        {
                            // The key match ignores case, and the loop does not stop at the first
                            // hit, so the last tab with a matching key wins.
                            if(t.Content is ITab tab && value.Equals(tab.Key, StringComparison.InvariantCultureIgnoreCase))
                                tabView.SelectedIndex = tabView.Items.IndexOf(t);
                        }
                    }
                }
            }
        }

        public VisitorsPage()
        {
            InitializeComponent();
            AppContainer.TabRouteChanged += AppContainer_TabRouteChanged;
            AppContainer.SubTabChanged += AppContainer_SubTabChanged;
        }

        private void AppContainer_TabRouteChanged(object sender, string route)
        {
            // The route comparison is ordinal and case-sensitive, unlike the tab-key matching.
            if(route.Equals(Key))
            {
                OnAppearing();
                _isShown = true;
            }
            else if(_isShown)
            {
                // This runs only after the page was shown, so further unrelated routes do not call
                // OnDisappearing again.
                OnDisappearing();
                _isShown = false;
            }
        }

        private void AppContainer_SubTabChanged(object sender, (string key, string tab) e)
        {
            if(e.key.Equals(Key))
            {
                SelectedTab = e.tab;
            }
        }

        void OnHamburgerClick(object sender, EventArgs e)
        {
            ((AppShell)Shell.Current).ToggleDrawer();
        }

        bool _isShown = false;
        public async void OnAppearing()
        {
            AddVisitorPanel.IsVisible = AppRights.CheckRight(ZallaRa.Enum.VisitRights.EmployeeVisitorRegistration);

            tabView.SelectedIndex = _selectedTab;
            await RefreshTab(_selectedTab);
        }

        public void OnDisappearing()
        {
        }
        private async void tabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            // The stored index is what OnAppearing reselects on the next visit.
            _selectedTab = e.Index;
            await RefreshTab(e.Index);
        }

        private Task RefreshTab(int index)
        {
            try
            {
                var itm = tabView.Items.ElementAt(index);
                // Index 0 refreshes the active list and any other index the inactive list; content
                // without a VisitorsViewModel yields a completed task.
                if(itm.Content.BindingContext is VisitorsViewModel vm)
                    return index == 0 ? vm.RefresActiveAsync(false) : vm.RefresInactiveAsync(false);
            }
            catch(Exception e)
            {
                // Failures, such as ElementAt given an index out of range, are logged here and not
                // rethrown.
                Errors.Log(e);
            }

            return Task.CompletedTask;
        }
    }
}
