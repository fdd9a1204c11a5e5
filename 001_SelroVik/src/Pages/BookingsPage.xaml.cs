/*
 * Hosts a bookings screen where a tab strip chooses which child view a switcher shows, and
 * refreshes the selected child when the page is shown or the selection changes. The constructor
 * sizes the tab strip from the view model's visible-tab count, binds the switcher index to the tab
 * strip, and subscribes to app-wide route and sub-tab events. A route event that names this page's
 * key calls OnAppearing, which refreshes the current tab, or tab 0 when none is selected. Sub-tab
 * events and the "tab" query parameter both go through SelectedTab.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using DynamicData;
using SelroVik.Interface;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages
{
    [QueryProperty("SelectedTab", "tab")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingsPage : ReactiveContentView<ViewModels.BookingsViewModel>, ITabPage
    {
        /// <summary>
        /// Accepts either a numeric index within range or a tab key; e.g. "1" with three tabs
        /// selects index 1, while "lockers" or "5" falls through to the key search.
        /// </summary>
        public string SelectedTab
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                if (int.TryParse(value, out int i) && i < TabHost.Children.Count && i >= 0)
                {
                    TabHost.SelectedIndex = i;
                }
                else
                {
                    // Key matching ignores case, and children that don't implement ITab are
                    // skipped; if several keys match, the last match sets the index.
                    foreach (var child in TabHost.Children)
                    {
                        if(!(child is ITab tab)) continue;
                        if(value.Equals(tab.Key, StringComparison.InvariantCultureIgnoreCase)) TabHost.SelectedIndex = TabHost.Children.IndexOf(child);
                    }
                }
            }
        }

        public string Key => "bookings";

        private bool _isShown = false;
        private bool _isRefreshing = false;

        /// <summary>
        /// Starts at -1 so that the first selection of any valid index triggers a refresh.
        /// </summary>
        private int _lastIndex = -1;


        public BookingsPage()
        {
            InitializeComponent();

            ViewModel = new ViewModels.BookingsViewModel();
            // E.g. two visible tabs give a fixed strip and four give a scrollable one; a single
            // visible tab hides the strip entirely.
            var tabsNum = ViewModel.TabVisibility.Count(x => x);
            TabHost.IsVisible = tabsNum > 1;
            TabHost.TabType = tabsNum > 3
                ? Sharpnado.Tabs.TabType.Scrollable
                : Sharpnado.Tabs.TabType.Fixed;
            TabHost.ResolveLayoutChanges();
            this.WhenActivated(disposables =>
            {
                this.WhenAnyValue(x => x.TabHost.SelectedIndex).BindTo(this, x => x.Switcher.SelectedIndex)
                    .DisposeWith(disposables);
                // Hide/show tabs based on the ViewModels visibility properties
                this.OneWayBind(this.ViewModel, vm => vm.IsSpacesVisible, v => v.SpacesTab.IsVisible)
                    .DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsLockersVisible, v => v.LockersTab.IsVisible)
                    .DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsForOthersVisible, v => v.ForOthersTab.IsVisible)
                    .DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsAllBookingsVisible, v => v.AllBookingsTab.IsVisible)
                    .DisposeWith(disposables);
            });


            AppContainer.TabRouteChanged += AppContainer_TabRouteChanged;
            AppContainer.SubTabChanged += AppContainer_SubTabChanged;
        }

        private void AppContainer_TabRouteChanged(object sender, string route)
        {
            // OnDisappearing runs only when the route moves away from this page while it is shown,
            // which _isShown tracks.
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

        private void AppContainer_SubTabChanged(object sender, (string tab, string subtab) e)
        {
            if (e.tab.Equals(Key))
            {
                SelectedTab = e.subtab;
            }
        }

        private void OnHamburgerClick(object sender, EventArgs e)
        {
            ((AppShell)Shell.Current).ToggleDrawer();
        }

        public async void OnAppearing()
        {
            if (TabHost.SelectedIndex < 0)
                await RefreshTab(0);
            else
                await RefreshTab(TabHost.SelectedIndex);
        }

        public void OnDisappearing()
        {
        }

        private async Task RefreshTab(int index)
        {
            // Prevents overlapping refreshes; a request that arrives during a refresh is dropped,
            // not queued.
            if (_isRefreshing) return;

            try
            {
                _isRefreshing = true;
                if (index >= 0 && index < Switcher.Children.Count)
                {
                    // Only children that are lazy views with refreshable content are refreshed;
                    // any other child is left alone.
                    var tab = Switcher.Children.ElementAt(index) as Sharpnado.Tabs.ILazyView;
                    var view = tab?.Content;
                    if (view is Interface.IRefreshablePage page)
                        await page.Refresh();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged rather than rethrown, and the flag is then reset so later
                // refreshes still run.
                Errors.Log(e);
            }

            _isRefreshing = false;
        }

        private async void TabHost_OnSelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            int index = (int)e.SelectedPosition;
            // Repeated notifications for the same index are ignored.
            if (_lastIndex == index)
                return;

            _lastIndex = index;

            await RefreshTab(index);
        }
    }
}
