/*
 * Builds the page's visual tree in code rather than XAML. A left navigation drawer wraps a two-row
 * grid. The top row holds a switcher of lazily created, routed pages and a slide-up panel of extra
 * tabs. The bottom row holds the tab bar. Bindings resolve against the AppContainerViewModel
 * assigned as BindingContext, and every helper reads from the application resources, so those
 * resources must be loaded before InitializeComponent runs.
 */
using System;
using SelroVik.Pages;
using SelroVik.ViewModels;
using SelroVik.Views;
using SelroVik.Views.SharpnadoTabsExtension;
using Sharpnado.Shades;
using Sharpnado.Tabs;
using Splat;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppContainer : ContentPage
    {
        private CustomSfNavigationDrawer navigationDrawer;
        private NavigationMenuView navigationMenu;
        private ViewSwitcher Switcher;
        private Shadows morePanel;
        private TabHostView TabHost;
        private TopLineTabItem HomeTab;
        private TopLineTabItem SearchTab;
        private TopLineTabItem ScanTab;
        private TopLineTabItem ConfigurableTab;
        private TopLineTabItem MoreTab;
        private SfBusyIndicator BusyIndicator;

        /// <summary>
        /// Children added to the grid later are drawn on top. The busy indicator spans both rows
        /// and covers everything, and the more panel overlays the switcher in row 0.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetBackgroundAlternate(this, VisualElement.BackgroundColorProperty);
            BindingContext = new AppContainerViewModel();

            navigationMenu = new NavigationMenuView();

            navigationDrawer = new CustomSfNavigationDrawer
            {
                DrawerHeight = 300,
                Position = Position.Left,
                DrawerHeaderHeight = 0,
                DrawerFooterHeight = 0,
                Transition = Transition.SlideOnTop,
                DrawerContentView = navigationMenu
            };

            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 55 }
                }
            };

            // Pages shown for the tabs
            Switcher = new ViewSwitcher
            {
                Animate = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(Switcher, 0);

            var homeView = new RoutableLazyView<MainPage>();
            homeView.SetValue(RoutableLazyView<MainPage>.RouteProperty, "home");
            homeView.SetBinding(BindingContextProperty, "MainViewModel");
            Switcher.Children.Add(homeView);

            var searchView = new RoutableLazyView<SearchPage>();
            searchView.SetValue(RoutableLazyView<SearchPage>.RouteProperty, "search");
            searchView.SetBinding(BindingContextProperty, "MainViewModel");
            Switcher.Children.Add(searchView);

            var bookingsView = new RoutableLazyView<BookingsPage>();
            bookingsView.SetValue(RoutableLazyView<BookingsPage>.RouteProperty, "bookings");
            bookingsView.SetBinding(BindingContextProperty, "MainViewModel");
            Switcher.Children.Add(bookingsView);

            var tasksView = new RoutableLazyView<TasksPage>();
            tasksView.SetValue(RoutableLazyView<TasksPage>.RouteProperty, "tasks");
            Switcher.Children.Add(tasksView);

            var visitorsView = new RoutableLazyView<VisitorsPage>();
            visitorsView.SetValue(RoutableLazyView<VisitorsPage>.RouteProperty, "visitors");
            visitorsView.SetBinding(BindingContextProperty, "BaseViewModel");
            Switcher.Children.Add(visitorsView);

            var scanView = new RoutableLazyView<ScanPage>();
            scanView.SetValue(RoutableLazyView<ScanPage>.RouteProperty, "scan");
            Switcher.Children.Add(scanView);

            // Slide-up panel with the extra tabs
            morePanel = new Shadows
            {
                VerticalOptions = LayoutOptions.End,
                Shades = CreateTopShade()
            };
            Grid.SetRow(morePanel, 0);
            morePanel.SetBinding(VisualElement.IsVisibleProperty, "IsMorePanelVisible");

            var moreBorder = new SfBorder
            {
                CornerRadius = new Thickness(13, 13, 0, 0),
                BorderWidth = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(15),
                VerticalOptions = LayoutOptions.End
            };
            SetBackgroundAlternate(moreBorder, SfBorder.BackgroundColorProperty);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += PanGestureRecognizer_OnPanUpdated;
            moreBorder.GestureRecognizers.Add(panGesture);

            var moreGrid = new Grid
            {
                HeightRequest = 120,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var moreHandle = new BoxView
            {
                CornerRadius = 3,
                HeightRequest = 6,
                WidthRequest = 60,
                Background = (Brush)Resource("Secondary-Brush"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(moreHandle, 0);
            moreGrid.Children.Add(moreHandle);

            var moreList = new SfListView
            {
                VerticalOptions = LayoutOptions.Start,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                ItemSize = 76,
                ItemSpacing = new Thickness(5),
                LayoutManager = new GridLayout { SpanCount = 4 }
            };
            Grid.SetRow(moreList, 1);
            moreList.SetBinding(SfListView.ItemsSourceProperty, "MoreTabs");
            moreList.SetBinding(SfListView.SelectedItemProperty, "SelectedMoreItem");
            moreList.SetBinding(SfListView.SelectionChangedCommandProperty, "GoToURICommand");
            moreList.SetBinding(SfListView.SelectionChangedCommandParameterProperty, "Route");

            var moreItemTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)moreItemTemplate).LoadTemplate = LoadDataTemplate;
            moreList.ItemTemplate = moreItemTemplate;

            var selectedMoreItemTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)selectedMoreItemTemplate).LoadTemplate = new TabItemTemplate().LoadDataTemplate;
            moreList.SelectedItemTemplate = selectedMoreItemTemplate;

            moreGrid.Children.Add(moreList);
            moreBorder.Content = moreGrid;
            morePanel.Content = moreBorder;

            // Background behind the tab bar
            var tabBarBackdrop = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, -50)
            };
            Grid.SetRow(tabBarBackdrop, 1);
            SetBackgroundAlternate(tabBarBackdrop, VisualElement.BackgroundColorProperty);

            // Tab bar
            var tabBarShadows = new Shadows
            {
                Shades = CreateTopShade()
            };
            Grid.SetRow(tabBarShadows, 1);

            TabHost = new TabHostView
            {
                Margin = new Thickness(0, -6, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            SetBackgroundAlternate(TabHost, TabHostView.BackgroundColorProperty);
            TabHost.SetBinding(TabHostView.SelectedIndexProperty, "SelectedViewModelIndex", BindingMode.TwoWay);
            TabHost.SelectedTabIndexChanged += TabHost_SelectedTabIndexChanged;

            HomeTab = CreateTopLineTab("Menu_Home", "home", "menu_home");
            TabHost.Tabs.Add(HomeTab);

            SearchTab = CreateTopLineTab("Menu_Search", "search", "menu_search");
            TabHost.Tabs.Add(SearchTab);

            ScanTab = CreateTopLineTab("Menu_Scan", "scan", "menu_scan");
            TabHost.Tabs.Add(ScanTab);

            ConfigurableTab = CreateTopLineTab("Menu_Bookings", "bookings", "menu_bookings");
            TabHost.Tabs.Add(ConfigurableTab);

            MoreTab = CreateTopLineTab("Menu_More", "more", "menu_more");
            MoreTab.SetValue(TopLineTabItem.IsMoreProperty, true);
            MoreTab.SetBinding(TabItem.IsSelectedProperty, "IsMoreSelected", BindingMode.TwoWay);
            TabHost.Tabs.Add(MoreTab);

            tabBarShadows.Content = TabHost;

            // Shown while the building is switched
            BusyIndicator = new SfBusyIndicator
            {
                IsBusy = false,
                TitlePlacement = TitlePlacement.Top,
                Style = (Style)Resource("FullSizeBusy")
            };
            Grid.SetRowSpan(BusyIndicator, 2);
            BusyIndicator.SetBinding(SfBusyIndicator.TitleProperty, Translate("Busy_SwitchingBuilding"));

            layout.Children.Add(Switcher);
            layout.Children.Add(morePanel);
            layout.Children.Add(tabBarBackdrop);
            layout.Children.Add(tabBarShadows);
            layout.Children.Add(BusyIndicator);

            navigationDrawer.ContentView = layout;
            Content = navigationDrawer;
        }

        /// <summary>
        /// The resource dictionary indexer throws if the key is missing, and callers cast the
        /// result directly.
        /// </summary>
        private static object Resource(string key) => Application.Current.Resources[key];

        private static BindingBase Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

        private static void SetBackgroundAlternate(BindableObject target, BindableProperty property)
        {
            // Chooses the light or dark color from the current app theme and updates it when the
            // theme changes.
            target.SetAppThemeColor(property, (Color)Resource("BackgroundAlternate-Light"), (Color)Resource("BackgroundAlternate-Dark"));
        }

        private static Shade[] CreateTopShade()
        {
            return new[]
            {
                new Shade
                {
                    // The negative Y offset casts the shadow upward onto the content above the tab
                    // bar or panel.
                    BlurRadius = 5,
                    Opacity = 0.1,
                    Offset = new Point(0, -5),
                    Color = Color.FromHex("#222222")
                }
            };
        }

        /// <summary>
        /// The label is a translation key, so the tab text is bound rather than fixed.
        /// </summary>
        private static TopLineTabItem CreateTopLineTab(string label, string route, string icon)
        {
            var tab = new TopLineTabItem
            {
                Style = (Style)Resource("TopLineTabStyle")
            };
            tab.SetBinding(TabTextItem.LabelProperty, Translate(label));
            tab.SetValue(TopLineTabItem.RouteProperty, route);
            tab.SetValue(TopLineTabItem.IconImageSourceProperty, ImageSource.FromFile(icon));
            return tab;
        }
    }
}
