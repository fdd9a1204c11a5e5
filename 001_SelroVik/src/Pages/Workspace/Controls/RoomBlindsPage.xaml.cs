/*
 * Shows a room's blinds view model and keeps it current: Refresh runs once when the page appears,
 * then every five seconds on a timer until the page disappears. The parameterless constructor
 * builds a view model with fixed arguments. The shown flag keeps the timer from starting if the
 * page disappeared while the first refresh was awaited.
 */
using System;
using SelroVik.ViewModels.Controls;
using SelroVik.Views.NavigationBar;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomBlindsPage : ContentPage
    {
        System.Timers.Timer _refreshTimer;
        bool _isShown;

        public RoomBlindsPage() : this(new RoomBlindsViewModel(17, "17_02-NE-R002"))
        {
          
        }

        public RoomBlindsPage(RoomBlindsViewModel viewModel)
        {
            // The interval is in milliseconds, so 5000 means five seconds.
            this._refreshTimer = new System.Timers.Timer(5000);
            this._refreshTimer.Elapsed += _refreshTimer_Elapsed;

            InitializeComponent();
            this.BindingContext = viewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            _isShown = true;

            await ((RoomBlindsViewModel)this.BindingContext).Refresh();

            if (_isShown)
                _refreshTimer.Start();
        }

        protected override void OnDisappearing()
        {
            _isShown = false;
            _refreshTimer.Stop();
            base.OnDisappearing();
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, not the UI thread, so each periodic Refresh
        /// starts off the UI thread.
        /// </summary>
        private async void _refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            await ((RoomBlindsViewModel)this.BindingContext).Refresh();
        }
    }
}
