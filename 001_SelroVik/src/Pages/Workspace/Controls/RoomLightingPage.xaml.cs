/*
 * Shows a room's lighting view model and keeps it current: it refreshes once when the page
 * appears, then a five-second timer repeats the refresh until the page disappears.
 */
using SelroVik.ViewModels.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RoomLightingPage : ContentPage
  {
    System.Timers.Timer _refreshTimer;
    /// <summary>
    /// Set on appearing and cleared on disappearing, so if the page disappears during the first
    /// refresh, the timer is not started afterwards.
    /// </summary>
    bool _isShown;

    public RoomLightingPage()
    : this(new RoomLightingViewModel(17, "17_02-NE-R002", 0, null))
    {
    }

    public RoomLightingPage(RoomLightingViewModel viewModel)
    {
      // The interval is in milliseconds, and Elapsed fires on a thread-pool thread rather than the
      // UI thread.
      _refreshTimer = new System.Timers.Timer(5000);
      _refreshTimer.Elapsed += _refreshTimer_Elapsed;

      InitializeComponent();
      this.BindingContext = viewModel;
    }

    protected async override void OnAppearing()
    {
      base.OnAppearing();
      _isShown = true;

      var viewModel = this.BindingContext as RoomLightingViewModel;
      await viewModel.Refresh();

      if (_isShown)
        _refreshTimer.Start();
    }

    protected override void OnDisappearing()
    {
      _isShown = false;
      _refreshTimer.Stop();

      base.OnDisappearing();
    }

    private async void _refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      var viewModel = this.BindingContext as RoomLightingViewModel;
      await viewModel.Refresh();
    }
  }
}
