/*
 * Binds a RoomTemperatureViewModel and refreshes it once when the page appears, then every 5000 ms
 * through a timer that stops when the page disappears.
 */
using System.Timers;
using SelroVik.ViewModels.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomTemperaturePage
    {
        private readonly Timer _refreshTimer;
        private bool _isShown;

        public RoomTemperaturePage()
            : this(new RoomTemperatureViewModel(17, "17_02-NE-R002"))
        {
        }

        public RoomTemperaturePage(RoomTemperatureViewModel viewModel)
        {
            // The timer starts out stopped, so it runs only after OnAppearing starts it.
            _refreshTimer = new Timer(5000);
            _refreshTimer.Elapsed += _refreshTimer_Elapsed;
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _isShown = true;
            await ((RoomTemperatureViewModel)BindingContext).Refresh();
            // OnDisappearing may run while Refresh is awaited, and this check keeps the timer from
            // starting on a hidden page.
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
        /// Timer ticks arrive on a thread-pool thread, not on the UI thread.
        /// </summary>
        private async void _refreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await ((RoomTemperatureViewModel)BindingContext).Refresh();
        }
    }
}
