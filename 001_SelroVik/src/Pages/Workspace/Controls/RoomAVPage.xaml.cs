/*
 * Shows a room's audio-visual controls, with a list of source cards bound to a view model. The
 * page refreshes that model once when it appears, then every five seconds while it stays visible.
 * The parameterless constructor supplies a fixed model with three HDMI scenes.
 */
using System;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls;

using ViewModels.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RoomAVPage : ContentPage
{
    private Timer _refreshTimer;
    private bool _isShown;
    public RoomAVPage() : this(
        new RoomAVViewModel(
            17, 
            "17_02-NE-R002", 
            new()
            {
                Scenes = new()
                {
                    new()
                    {
                        Icon = "hdmi",
                        Name = "HDMI",
                        Value = "1"
                    },
                    new()
                    {
                        Icon = "hdmi",
                        Name = "HDMI 2",
                        Value = "2"
                    },
                    new()
                    {
                        Icon = "hdmi",
                        Name = "HDMI 3",
                        Value = "3"
                    }
                }
            })
    )
    {
      
    }

    public RoomAVPage(RoomAVViewModel viewModel) 
    {
        _refreshTimer = new Timer(5000);
        _refreshTimer.Elapsed += _refreshTimer_Elapsed;
        InitializeComponent();
        // This must follow InitializeComponent, which creates sourceList.
        sourceList.ItemTemplate = new DataTemplate(new SourceCardTemplate().LoadDataTemplate);
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        _isShown = true;
        await ((RoomAVViewModel)BindingContext).Refresh();
        // The flag stops the timer from starting if the page disappeared while the first refresh
        // was awaited.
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
    /// This repeats every 5000 ms on a thread-pool thread and calls the same Refresh used in
    /// OnAppearing.
    /// </summary>
    private async void _refreshTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        await ((RoomAVViewModel) BindingContext).Refresh();
    }
}
