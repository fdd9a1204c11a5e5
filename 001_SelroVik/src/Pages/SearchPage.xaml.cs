/*
 * A search tab that connects a SearchViewModel to its controls through ReactiveUI bindings and
 * listens to app-wide tab events. A route event calls OnAppearing when its route equals Key, and
 * calls OnDisappearing once after the page has been shown. A sub-tab event and the "tab" query
 * parameter both choose an inner tab through SelectedTab, either by position or by tab key.
 * Picking a search result runs that item's detail command, and switching to the favourites tab
 * refreshes it.
 */
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Linq;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppContainer = SelroVik.AppContainer;

namespace SelroVik.Pages
{
    [QueryProperty("SelectedTab", "tab")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ReactiveContentView<ViewModels.SearchViewModel>, Interface.ITabPage
    {
        /// <summary>
        /// Both event handlers compare their incoming route or sub-tab key against this value.
        /// </summary>
        public string Key => "search";

        public string SelectedTab
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                // A number inside the tab range selects by position, so with three tabs "1"
                // selects index 1, while "5" or "favourites" falls through to the key match.
                if (int.TryParse(value, out int index) && index < TabView.Items.Count && index >= 0)
                {
                    TabView.SelectedIndex = index;
                }
                else
                {
                    // Keys match without regard to case, and the loop keeps going after a hit, so
                    // the last matching tab wins; with no match the selection stays as it was.
                    foreach (var tab in TabView.Items)
                    {
                        if (tab.Content is Interface.ITab itab)
                            if (value.Equals(itab.Key, StringComparison.InvariantCultureIgnoreCase))
                                TabView.SelectedIndex = TabView.Items.IndexOf(tab);
                    }
                }
            }
        }

        public SearchPage()
        {
            InitializeComponent();
            ViewModel = new ViewModels.SearchViewModel();
            AppContainer.TabRouteChanged += AppContainer_TabRouteChanged;
            AppContainer.SubTabChanged += AppContainer_SubTabChanged;

            // These bindings exist only while the view is activated and are disposed together when
            // it deactivates.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm, v => v.SearchListView.BindingContext)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsSearchResultsVisible, v => v.SearchResultsFrame.IsVisible)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchIcon, v => v.SearchIcon.Source)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.SearchTypeChangeCommand, v => v.SearchIconTapGesture)
                    .DisposeWith(disposables);

                // The cancel button is visible only while the search term is non-empty.
                this.OneWayBind(ViewModel, vm => vm.SearchTerm, v => v.SearchCancelButton.IsVisible, s => !string.IsNullOrEmpty(s))
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchPlaceholder, v => v.SearchEntry.Placeholder)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchResults, v => v.SearchListView.ItemsSource)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsSpaceSearch, v => v.SpaceFilterPanel.IsVisible)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsEquipmentSearch, v => v.EquipmentFilterPanel.IsVisible)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.GoToDeskSearchCommand, v => v.SearchSpacesButton)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.GoToEquipmentSearchCommand, v => v.SearchEquipmentButton)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsFavouritesVisible, v => v.FavouritesTab.IsVisible)
                   .DisposeWith(disposables);

                // Entry text feeds SearchTerm, so each place that clears SearchEntry.Text also
                // clears the view model's term through this pipeline.
                this.WhenAnyValue(x => x.SearchEntry.Text)
                    .BindTo(ViewModel, vm => vm.SearchTerm)
                    .DisposeWith(disposables);
            });
        }

        void AppContainer_TabRouteChanged(object sender, string route)
        {
            // A matching route resets the page every time, while a non-matching route runs the
            // cleanup only once after the page was shown.
            if (route.Equals(Key))
            {
                OnAppearing();
                _isShown = true;
            }
            else
            {
                if (_isShown)
                {
                    OnDisappearing();
                    _isShown = false;
                }
            }
        }

        void AppContainer_SubTabChanged(object sender, (string key, string itemKey) e)
        {
            if (e.key.Equals(Key))
            {
                SelectedTab = e.itemKey;
            }
        }

        /// <summary>
        /// Set by a matching route and cleared once OnDisappearing has run.
        /// </summary>
        bool _isShown = false;

        void OnHamburgerClick(object sender, EventArgs e)
        {
            SearchEntry.Text = "";
            ((AppShell)Shell.Current).ToggleDrawer();
        }

        public void OnAppearing()
        {
            SearchEntry.Text = "";
            // Each appearance starts with an empty search and the first inner tab.
            TabView.SelectedIndex = 0;
        }

        public void OnDisappearing()
        {
            SearchEntry.Text = "";
            SearchEntry.Unfocus();
        }

        void SearchCancel_Clicked(object sender, EventArgs e)
        {
            SearchEntry.Text = "";
            SearchEntry.Unfocus();
        }

        private void SearchResultItemSelected(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            var selected = e.AddedItems.FirstOrDefault();
            if (selected is Interface.ISearchItem searchItem)
            {
                searchItem.SearchShowDetailCommand.Execute(null);
                // Clearing the selection lets the same result be tapped again and raise the event
                // once more.
                SearchListView.SelectedItems.Clear();
            }
        }

        async void TabView_OnSelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            // The index is range-checked before it is used to read the tab.
            if (e.Index >= 0 && e.Index < TabView.Items.Count)
            {
                var tab = TabView.Items[e.Index];
                if (tab.Content is Pages.Search.FavouritesView view)
                    await view.Refresh();
            }
        }
    }
}
