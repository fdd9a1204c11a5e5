/*
 * Setup connects an equipment detail view model to this page's controls through ReactiveUI.
 * One-way bindings push refresh state, busy text, equipment fields, task lists and visibility
 * flags into the view. Command bindings hook up refresh, service request, schedule and map
 * gestures. Further subscriptions react to favourite changes, to the equipment becoming available
 * for the map, and to the task-loading command. Bindings registered with the passed
 * CompositeDisposable end when it is disposed.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Equipment;
using SelroVik.Views.Map;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Views.NavigationBar;

using ZallaRa.Resources;
using Syncfusion.SfBusyIndicator.XForms;
using SelroVik.ViewModels.Tasks;

namespace SelroVik.Pages.Equipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("EquipmentId", "eq")]
    [QueryProperty("Location", "loc")]
    [QueryProperty("IsFromSearch", "fromsearch")]
    public partial class EquipmentDetailPage : ReactiveContentPage<EquipmentDetailViewModel>
    {
        /// <summary>
        /// The caller owns the CompositeDisposable; disposing it detaches every binding added here
        /// with DisposeWith.
        /// </summary>
        void Setup(CompositeDisposable disposanbles)
        {
            // The pull-to-refresh spinner mirrors IsRefreshing, and the pull gesture itself runs
            // the Refresh command bound below.
            this.OneWayBind(ViewModel, vm => vm.IsRefreshing, v => v.RefreshView.IsRefreshing)
                .DisposeWith(disposanbles);

            this.BindCommand(ViewModel, vm => vm.Refresh, v => v.RefreshView)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.BusyIndicator.IsBusy)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.IsBusyContent, v => v.BusyIndicator.Title)
                .DisposeWith(disposanbles);

            // A null LastRefreshed shows the pull-to-refresh prompt; otherwise the label reads the
            // LastUpdated resource, a colon and the short local time, for example ": 2:05 PM"
            // after the resource text.
            this.OneWayBind(ViewModel, vm => vm.LastRefreshed, v => v.LastUpdatedLabel.Text,
                time => !time.HasValue ? AppResources.PullToRefresh : $"{AppResources.LastUpdated}: {time?.ToShortTimeString()}").DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.DetailImage, v => v.Image.Source)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.EquipType, v => v.EquipTypeLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.EquipName, v => v.EquipNameLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.FloorName, v => v.FloorLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.ZoneName, v => v.ZoneLabel.Text)
                .DisposeWith(disposanbles);

            // The zone row is hidden when ZoneName is null or empty, so an empty zone label never
            // shows.
            this.OneWayBind(ViewModel, vm => vm.ZoneName, v => v.ZoneLayout.IsVisible, z => !string.IsNullOrEmpty(z))
                .DisposeWith(disposanbles);

            // Height is formatted to two decimals with a metre suffix, so 3.456 becomes "3.46 m".
            this.OneWayBind(ViewModel, vm => vm.Height, v => v.HeightLabel.Text, h => $"{h:F2} m")
                .DisposeWith(disposanbles);

            this.BindCommand(ViewModel, vm => vm.MakeServiceRequest, v => v.MakeServiceRequestButton)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.EquipTag, v => v.EquipTagLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.EquipManufacturer, v => v.EquipMfrLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.EquipMaintenanceIntervalHrs, v => v.MaintenanceIntervalLabel.Text)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.ShowScheduleButton, v => v.ScheduleButton.IsVisible)
                .DisposeWith(disposanbles);

            this.BindCommand(ViewModel, vm => vm.ShowSchedule, v => v.ScheduleButton)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.Tasks, v => v.TasksListView.ItemsSource)
                .DisposeWith(disposanbles);

            this.OneWayBind(ViewModel, vm => vm.HasAnyTasks, v => v.TasksFrame.IsVisible)
                .DisposeWith(disposanbles);

            // The favourite command is assigned as a TapCommand property value rather than bound
            // with BindCommand.
            this.OneWayBind(ViewModel, vm => vm.MakeFavourite, v => v.FavouriteButton.TapCommand)
               .DisposeWith(disposanbles);
            
            this.BindCommand(ViewModel, vm => vm.ShowMap, v => v.MapGesture)
                .DisposeWith(disposanbles);

            // When IsFavourite changes, the icon colour switches between the accent and text theme
            // colours, and after a 100 ms delay the icon name switches to match.
            this.WhenAnyValue(x => x.ViewModel.IsFavourite).Subscribe(async x =>
            {
                FavouriteButton.IconColor = x ? (Color)App.GetThemeColor("ui-accent") : (Color)App.GetThemeColor("ui-text");
                FavouriteButton.IconColor = x ? (Color)App.GetThemeColor("ui-accent") : (Color)App.GetThemeColor("ui-text");
                await Task.Delay(100);
                FavouriteButton.Icon = x ? "favourite_on" : "favourite_off";
            }).DisposeWith(disposanbles);

            //WHEN EQUIPMENT IS AVAILABLE, LOAD THE MAP
            this.WhenAnyValue(x => x.ViewModel.Equipment)
                .WhereNotNull().Subscribe(async x =>
                {
                    // Equipment, floor, selection and focus point are all set on the map view
                    // before LoadMap is awaited with the equipment context and type.
                    MapView.Equipment = x;
                    MapView.Floor = x.Floor;
                    MapView.SelectedEquipment = x;
                    MapView.FocusPoint = x.MapSpaceCenter;
                    await MapView.LoadMap(MapContext.Equipment, x.Equip_Type);
                });

            // WhenAnyValue emits the current LoadTasks command and any later replacement.
            // SelectMany executes each one and merges the results, and the empty Subscribe exists
            // only to start those executions.
            this.WhenAnyValue(x => x.ViewModel.LoadTasks)
                .SelectMany(x => x.Execute())
                .Subscribe()
                .DisposeWith(disposanbles);
        }
    }
}
