/*
 * Home tab view that refreshes its view model when the app's tab route becomes "home" and marks
 * itself hidden when another route is chosen. It binds the notification badge and its visibility,
 * opens the shell drawer, and fades the navigation bar by scroll position.
 */
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Reactive.Disposables;
using SelroVik.ViewModels;
using Xamarin.Forms;

namespace SelroVik.Pages
{
    /// <summary>
    /// Home Page.
    /// </summary>
    public partial class MainPage : ReactiveContentView<MainViewModel>, Interface.ITabPage
    {
        public string Key => "home";

        bool _isShown = false;

        /// <summary>
        /// Home Page.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // A matching route refreshes the page; other routes only reset it if it is shown.
            AppContainer.TabRouteChanged += (object sender, string route) =>
            {
                if (route.Equals(Key))
                    OnAppearing();
                else if (_isShown)
                    OnDisappearing();
            };

            ViewModel = new MainViewModel();

            this.WhenActivated(disposables =>
            {
                // Zero or less shows no badge text, e.g. 3 gives "3" and 0 gives "".
                this.OneWayBind(ViewModel, vm => vm.NotificationCount, v => v.notificationButton.BadgeText, value => value > 0 ? value.ToString() : "").DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.IsNotificationButtonVisible, v => v.notificationButton.IsVisible).DisposeWith(disposables);
            });
        }

        public async void OnAppearing()
        {
            try
            {
                // Refreshes only when BindingContext holds a MainViewModel.
                object bc = BindingContext;
                if (bc is MainViewModel mvm)
                    await mvm.Refresh();

                // If Refresh throws, the error is logged and _isShown stays unchanged.
                _isShown = true;
            }
            catch(Exception e)
            {
                Errors.Log(e);
            }
        }

        public void OnDisappearing()
        {
            _isShown = false;
        }

        void OnHamburgerClick(object sender, EventArgs e)
            => ((AppShell)Shell.Current).ToggleDrawer();

        void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
            => navigationBar.IsTransparent = e.ScrollY <= 5;

    }
}
