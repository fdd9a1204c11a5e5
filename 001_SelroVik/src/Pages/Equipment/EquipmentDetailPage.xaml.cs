/*
 * Shows the details of one piece of equipment, driven by Shell query parameters. The "eq" value is
 * looked up in the selected building and passed to the view model, which then refreshes. The "loc"
 * and "fromsearch" values only set flags. The constructor creates the view model and decides once
 * whether the favourite button is visible. Each time the page activates, it binds view model
 * properties and commands to the controls, keeps the favourite icon in step, runs the task loader
 * and loads the map for the current equipment. Scrolling switches the navigation bar between
 * transparent and opaque.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.XamForms;
using ZallaRa.Resources;
using SelroVik.Services;
using SelroVik.ViewModels.Equipment;
using SelroVik.Views.Map;
using ZallaRa.Enum;
using ZallaRa.Models;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MapView = SelroVik.Views.Map.MapView;

namespace SelroVik.Pages.Equipment
{
    [QueryProperty(nameof(EquipmentId), "eq")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ReactiveContentPage<EquipmentDetailViewModel>
    {
        /// <summary>
        /// Becomes true on the first non-empty "loc" value, and the setters never set it back to
        /// false.
        /// </summary>
        bool _locationConfirmed;
        bool _isFromSearch;
        /// <summary>
        /// Holds the escaped id last loaded, so the EquipmentId setter can skip a repeat of the
        /// same value.
        /// </summary>
        string _equipmentId;


        public string EquipmentId
        {
            set
            {
                // Shell sets the query again when the page shows again (e.g. after the warning popup of a
                // failed refresh closes); the same id is not loaded again.
                if (!string.IsNullOrEmpty(value) && value != _equipmentId)
                {
                    _equipmentId = value;
                    // The id is URL-unescaped only for the lookup. If the lookup returns null, an
                    // empty EquipmentViewModel is passed on instead, so UpdateEquipment never gets
                    // null.
                    var equipment = BuildingService.Instance.SelectedBuilding.GetEquipment(Uri.UnescapeDataString(value)) ?? new EquipmentViewModel();
                    ViewModel.UpdateEquipment(equipment);

                    // Execute returns an observable that does nothing until it is subscribed.
                    // Subscribe() starts the refresh without waiting for it, and its result is
                    // discarded.
                    ViewModel.Refresh.Execute().Subscribe();
                }
            }
        }


        public string Location
        {
            set
            {
                // The content of the value is never read, so any non-empty text, even "false",
                // sets the flag.
                if (!string.IsNullOrEmpty(value))
                    _locationConfirmed = true;
            }
        }

        public string IsFromSearch
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _isFromSearch = true;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public EquipmentDetailPage()
        {
            _locationConfirmed = false;
            _isFromSearch = false;

            InitializeComponent();

            // The EquipmentId setter calls into ViewModel, so the view model has to exist before
            // Shell applies any query value.
            ViewModel = new EquipmentDetailViewModel(null);

            // The right is checked only once, when the page is built. The visibility is not bound
            // and is not checked again on later activations.
            FavouriteButton.IsVisible = AppRights.CheckRight(EquipmentRights.FavEquipment);

            // Everything registered here goes into disposanbles. It is disposed when the page
            // deactivates and set up again on the next activation.
            this.WhenActivated(disposanbles =>
            {
                this.OneWayBind(ViewModel, vm => vm.IsRefreshing, v => v.RefreshView.IsRefreshing).DisposeWith(disposanbles);
                this.BindCommand(ViewModel, vm => vm.Refresh, v => v.RefreshView).DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.BusyIndicator.IsBusy).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.IsBusyContent, v => v.BusyIndicator.Title).DisposeWith(disposanbles);

                // A null time shows the pull-to-refresh text. Otherwise the label shows the
                // LastUpdated text, a colon and the time in the culture's short format.
                this.OneWayBind(ViewModel, vm => vm.LastRefreshed, v => v.LastUpdatedLabel.Text, time => !time.HasValue ? AppResources.PullToRefresh : $"{AppResources.LastUpdated}: {time?.ToShortTimeString()}")
                    .DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.DetailImage, v => v.Image.Source).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.EquipType, v => v.EquipTypeLabel.Text).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.EquipName, v => v.EquipNameLabel.Text).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.FloorName, v => v.FloorLabel.Text).DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.ZoneName, v => v.ZoneLabel.Text).DisposeWith(disposanbles);
                // The whole zone row is hidden when ZoneName is null or empty.
                this.OneWayBind(ViewModel, vm => vm.ZoneName, v => v.ZoneLayout.IsVisible, z => !string.IsNullOrEmpty(z)).DisposeWith(disposanbles);

                // The height is shown with two decimals, so 3.5 appears as "3.50 m", using the
                // current culture's decimal separator.
                this.OneWayBind(ViewModel, vm => vm.Height, v => v.HeightLabel.Text, h => $"{h:F2} m").DisposeWith(disposanbles);


                this.BindCommand(ViewModel, vm => vm.MakeServiceRequest, v => v.MakeServiceRequestButton).DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.EquipTag, v => v.EquipTagLabel.Text).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.EquipManufacturer, v => v.EquipMfrLabel.Text).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.EquipMaintenanceIntervalHrs, v => v.MaintenanceIntervalLabel.Text).DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.ShowScheduleButton, v => v.ScheduleButton.IsVisible).DisposeWith(disposanbles);
                this.BindCommand(ViewModel, vm => vm.ShowSchedule, v => v.ScheduleButton).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.Tasks, v => v.TasksListView.ItemsSource).DisposeWith(disposanbles);
                this.OneWayBind(ViewModel, vm => vm.HasAnyTasks, v => v.TasksFrame.IsVisible).DisposeWith(disposanbles);

                this.OneWayBind(ViewModel, vm => vm.MakeFavourite, v => v.FavouriteButton.TapCommand).DisposeWith(disposanbles);
                this.BindCommand(ViewModel, vm => vm.ShowMap, v => v.MapGesture).DisposeWith(disposanbles);


                this.WhenAnyValue(x => x.ViewModel.IsFavourite)
                    .Subscribe(async x =>
                    {
                        // The colour changes as soon as IsFavourite changes, before the delayed
                        // icon swap.
                        FavouriteButton.IconColor =
                            x ? App.GetThemeColor("ui-accent") : App.GetThemeColor("ui-text");

                        FavouriteButton.IconColor = x
                            ? App.GetThemeColor("ui-accent")
                            : App.GetThemeColor("ui-text");

                        // The icon changes 100 ms after the colour, to the value then current: an earlier
                        // change's delay may end after a later one's.
                        await Task.Delay(100);
                        
                        FavouriteButton.Icon =
                            ViewModel.IsFavourite ? "favourite_on" : "favourite_off";
                    }).DisposeWith(disposanbles);

                // Each value of LoadTasks, including the one present at activation, is executed
                // once, and its results are discarded. SelectMany lets an earlier run continue
                // while a later one starts.
                this.WhenAnyValue(x => x.ViewModel.LoadTasks)
                    .SelectMany(x => x.Execute())
                    .Subscribe().DisposeWith(disposanbles);

                // Null equipment is skipped. Floor, selection and focus point are set before
                // LoadMap, so the map loads with the new equipment's values.
                this.WhenAnyValue(x => x.ViewModel.Equipment).WhereNotNull().Subscribe(async x =>
                {
                    MapView.Equipment = x;
                    MapView.Floor = x.Floor;
                    MapView.SelectedEquipment = x;
                    MapView.FocusPoint = x.MapSpaceCenter;
                    await MapView.LoadMap(MapContext.Equipment, x.Equip_Type);
                }).DisposeWith(disposanbles);
            });
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            IStatusBarStyleManager statusBarStyleManager = DependencyService.Get<IStatusBarStyleManager>();

            // With a threshold of 5, ScrollY 6 makes the bar opaque, while 5 or less, including
            // the bounce back to 0, makes it transparent again.
            if (e.ScrollY > 5)
            {
                navigationBar.IsTransparent = false;
            }
            else
            {
                navigationBar.IsTransparent = true;
            }
        }
    }
}
