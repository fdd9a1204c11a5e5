using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Akavache;
using DynamicData;
using DynamicData.Binding;
using SelroVik.Models;
using SelroVik.Pages.Blotter;
using SelroVik.Pages.Tasks;
using SelroVik.ViewModels.Blotter;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Tasks;
using ZallaRa.Devices;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;


namespace SelroVik.Pages.Equipment
{
    [QueryProperty( nameof( EquipmentId ), "eq" )]
    [QueryProperty( nameof( Location ), "loc" )]
    [QueryProperty( nameof( IsFromSearch ), "fromsearch" )]
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class EquipmentDetailPage : ReactiveContentPage<EquipmentDetailViewModel>
    {
        public EquipmentDetailPage()
        {
            InitializeComponent();
            
            // The handler is held on AppShell, so it keeps whatever an earlier page assigned until
            // it is cleared here.
            AppShell.GlobalContextMenuClicked = null;
            
            this.WhenActivated( disposable =>
            {
                // Cleared on each activation so a spinner left from an earlier visit does not stay
                // on screen.
                RefreshView.IsRefreshing = false;

                this
                    .Bind( ViewModel, vm => vm.EquipmentType, v => v.EquipmentTypeDetailLabel.Text )
                    .DisposeWith( disposable );

                this
                    .Bind( ViewModel, vm => vm.Stamp, v => v.StatusStampView.Stamp )
                    .DisposeWith( disposable );

                // WhenAnyValue emits the current value on subscribe, so this also runs once on
                // activation when Equipment and Tasks are already set.
                ViewModel.WhenAnyValue( vm => vm.TasksExist )
                    .Where( _ => ( ViewModel.Equipment != null ) && ( ViewModel.Tasks != null ) )
                    .Subscribe( _ =>
                    {
                        if( ViewModel.WorkOrderSearchResults != null && ViewModel.WorkOrderSearchResults.ReportsTo != null )
                        {
                            // Only the tasks of the first work order whose ReportsTo matches are
                            // kept; tasks under later matching work orders are not listed.
                            var tasksFromWorkOrders = ViewModel.Equipment.OutstandingTasksRequired.Where( w => w.WorkOrders != null && w.WorkOrders.Any( oei => !string.IsNullOrEmpty( oei.ReportsTo ) ) )
                                .SelectMany( wtype => wtype.WorkOrders.Where( wo => wo.ReportsTo == ViewModel.WorkOrderSearchResults.ReportsTo ).Select( wo => wo.Tasks ) )
                                .Take( 1 )
                                .SelectMany( tasks => tasks )
                                .Select( t => t.Id )
                                .ToList();

                            // we get here because the user came from the Work Order Search page and clicked on a row item that's reportsto is set
                            // if the user is coming from a task select modal then we want to go to the tasks tab and list all the tasks which will include not only what they just did
                            // but also any other tasks they may be doing so they can multi-task and are in the tasks tab
                            if( ViewModel.IsFromTaskSelectModal ) { Device.BeginInvokeOnMainThread( async () => { await EquipmentExplorer.ChangeTabAsync( 2 ); } ); }
                            // otherwise they came from the work order search page and either clicked Add to Equipment or a row and we want to show them the
                            // tasks related to the work order they tapped on rather then simply routing them to the tasks tab and showing all the tasks
                            // they've done on this equipment including the one they just tapped on
                            else
                            {
                                // Replaces Tasks with only the work-order tasks, newest due date
                                // first.
                                ViewModel.Tasks = new DataGridViewModelCollection<TaskViewModel>( ViewModel.Equipment.Tasks.Where( task => tasksFromWorkOrders.Contains( task.Id ) ) )
                                    { Sorts = new DataGridSorts { new DataGridSort() { Column = "Task_Due_Date", Direction = ListSortDirection.Descending } } };

                                // This binds the table to the filtered collection just assigned.
                                // It is created inside the subscription, so each run adds a
                                // binding that lasts until deactivation.
                                this
                                    .OneWayBind( ViewModel, vm => vm.Tasks, v => v.EquipmentExplorer.TasksTableView.ViewModelCollection )
                                    .DisposeWith( disposable );
                            }
                        }

                        // determine what EquipmentService UpdateTables request to submit
                        var request = ViewModel.TasksExist == true ? TableRequest.Selective : TableRequest.Default;

                        // Request values are combined by integer addition, and each one is added
                        // at most once per run of this handler.
                        if( ViewModel.Tasks != null && ViewModel.Tasks.Count > 0 ) { request = request + ( int )TableRequest.TaskTypeTable; }
                        
                        // if the user scanned a sticker then search that result against the various equipment supplementary tables defined on the stickers
                        if( ViewModel.ScannedCode != null && !string.IsNullOrEmpty( ViewModel.ScannedCode.Sticker_Action ) && ViewModel.ScannedCode.Sticker_Action != StickerActions.None )
                        {
                            // We don't want to do this unless the user chose to actually open the equipment record not just view equipment from tag/barcode scan
                            if( ViewModel.ScannedCode.Sticker_Action == StickerActions.OpenInIMPACT ) { SearchStickerResult( ViewModel.ScannedCode ); }
                        }
                        // if they can to this page directly from the workorder search page and they chose to check in/out the equipment then we need to reflect that and to make sure we update those values in the TSTAT file
                        else if( ViewModel.WorkOrderSearchResults is FieldWorkSearchResult workOrder )
                        {
                            // Each table is requested only when the search result carries a value
                            // other than NotSet for it.
                            if( workOrder.WorkStatusType != EquipmentAssetStatusTypes.NotSet.Value ) { request = request + ( int )TableRequest.StatusType; }
                            if( workOrder.MaintenanceCategory != EquipmentMaintenanceCategory.NotSet.Value ) { request = request + ( int )TableRequest.MaintenanceCategoryType; }
                            if( workOrder.UnitInService != EquipmentUnitInServices.NotSet.Value ) { request = request + ( int )TableRequest.PowerOnOffStatus; }
                        }

                        // begin the actual refresh of the Customer_Asset file and table data which is displayed from the EquipmentService
                        RxApp.MainThreadScheduler.Schedule( TimeSpan.FromSeconds( 0.1 ), () => ViewModel.OnRefreshCustomerAssetFileTableData( ViewModel.Equipment, request ) );

                    } ).DisposeWith( disposable );

                // Update service logs count on EQ service logs tab button
                ViewModel.WhenAnyValue( vm => vm.ServiceHistoryView.ServiceHistory.Count ).BindTo( this, v => v.EquipmentExplorer.ServiceLogTabCount ).DisposeWith( disposable );

                // Update tasks count on Equipment task tab button
                ViewModel.WhenAnyValue( x => x.TasksExist ).Where( x => x && ViewModel.TasksView.Tasks?.Count > 0 ).Select( _ => ViewModel.TasksView.Tasks?.Count ).Subscribe( count => Device.InvokeOnMainThreadAsync( () => EquipmentExplorer.TaskTabCount = ( int )count ) ).DisposeWith( disposable );

                // subscribe to see if tasks table (and associated equipment record) has been modified and if so we need to generate xml to send back
                ViewModel.WhenAnyValue( vm => vm.TasksTableView.ViewModelCollection.DataHasChanged ).ObserveOn( RxApp.MainThreadScheduler ).Subscribe( _ =>
                {
                    if( ViewModel.TasksTableView.ViewModelCollection.DataHasChanged == true )
                    {
                        ViewModel.Equipment.Tasks = new List<TaskViewModel>( ViewModel.TasksTableView.UpdatedViewModelCollection.ConvertToList<TaskViewModel>() );
                        // OverDue is derived from ViewModel.Tasks, and the equipment's task list
                        // from the updated table collection.
                        ViewModel.Equipment.OverDue = ViewModel.Tasks.Any( x => x.IsOverDueOrDueToday ) ? AssetOverDueTypes.Overdue.Value : AssetOverDueTypes.NotSet.Value;
                    }

                    // All four counts are reset and rebuilt from ViewModel.Tasks on every
                    // emission, including the first value and the case where DataHasChanged is
                    // false, so repeated runs do not accumulate.
                    ViewModel.Equipment.OutForService = 0;
                    ViewModel.Equipment.OutForCalibration = 0;
                    ViewModel.Equipment.OutForMaintenance = 0;
                    ViewModel.Equipment.OutCount = 0;

                    // recalculate which tasks are out for service and thus not counted the out counts so they are accurate if generate xml below is selecte
                    // out for service is but is calibration, maintenance or other is stamped out of service the out of service count will be incremented as well
                    // it is not necessary to check for a specific status type (such as explicitly out for service) or that it's out of service to calucaute out for service counts

                    foreach (var task in ViewModel.Tasks.Where(x => !string.IsNullOrEmpty(x.Task_Status)))
                    {
                        // Out for calibration should be the first predicate tested to properly account for it in the out for service calculation rather then test to
                        // see for other values at the onset which would get calculated as out of service instead of out for calibration
                        if (task.Task_Status == AssetStatusType.OutForCalibration.AssetDisplayString)
                        {
                            ViewModel.Equipment.OutForCalibration += 1;
                        }
                        else if( task.Task_Status == AssetStatusType.StandBy.AssetDisplayString )
                        {
                            // StandBy leaves the loop early, so it also skips both OutCount checks
                            // below; a StandBy task never adds to any count.
                            continue;
                        }
                        else if( task.Task_Status == AssetStatusType.OutOfService.AssetDisplayString )
                        {
                            ViewModel.Equipment.OutForService += 1;
                        }
                        else if( task.Task_Status == AssetStatusType.OutForMaintenance.AssetDisplayString )
                        {
                            ViewModel.Equipment.OutForMaintenance += 1;
                        }
                        else if( task.Task_Status == AssetStatusType.OutOfServiceForRepair.AssetDisplayString )
                        {
                            // Repair is counted with plain OutOfService, so both statuses add to
                            // OutForService.
                            ViewModel.Equipment.OutForService += 1;
                        }

                        // A task can add to OutCount as well as to OutForService. For example,
                        // tasks with statuses OutForCalibration, StandBy and OutOfService (type
                        // OutOfService) give OutForCalibration 1, OutForService 1,
                        // OutForMaintenance 0 and OutCount 1.
                        if(task.Task_Type_Name == EquipmentTaskTypes.OutOfService.Value && task.Task_Status == AssetStatusType.OutOfService.AssetDisplayString ) { ViewModel.Equipment.OutCount += 1; }
                        if(task.Task_Type_Name == EquipmentTaskTypes.OutCount.Value) { ViewModel.Equipment.OutCount += 1; }
                    }
                } ).DisposeWith( disposable );

                // Update the master LastCustomerAssetStatus_UpdatedOn value to update the folder cache_Customer_Assets_{serial..stock#} because it's the same folder cache name that's used to store latest LastCustomerAssetStatus_UpdatedOn value
                ViewModel.WhenAnyValue( vm => vm.Equipment.LastModified ).Subscribe( updated =>
                {
                    // Only a non-null DateTime is stored. The key is a single setting, so each
                    // equipment record overwrites the last value written.
                    if (updated is DateTime a) BlobCache.UserAccount.InsertObject<DateTime>( GlobalSettings.LastCustomerAssetStatusUpdatedOn, a ).Subscribe( );
                } ).DisposeWith( disposable );

                this.WhenAnyValue( view => view.EquipmentExplorer.TabBarIsVisible ).Subscribe( visible =>
                {
                    if( visible == false )
                    {
                        // Without a popup host the explorer is left where it is.
                        var host = EquipmentNavigationDrawer.FindPopupLayout();
                        if( host == null ) return;
                        // The explorer is hidden while it is moved into the drawer, then shown
                        // again.
                        EquipmentExplorer.IsVisible = false;
                        EquipmentNavigationDrawer.Add( EquipmentExplorer, host );
                        EquipmentExplorer.IsVisible = true;
                    }
                    else
                    {
                        // The returned task is not awaited, so the subscription continues before
                        // the content is attached.
                        EquipmentNavigationDrawer.AttachContentAsync( EquipmentExplorer );
                    }
                } ).DisposeWith( disposable );

            } );
        }

        /// <summary>
        /// This method determines when call to equipment detail method comes from the search page (for equipment or tag results) or 
        /// plot map the widgets will want to handle the delegates differently. The logic resides here so it's only defined once in one place 
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // if click is comming from the tag search page or the plot is we dont want to show the widget it will pop up when we route the user tothe equipment page
            // the widget for scanning assets is handled in the EquipmentExplorer OnAppearing method if !ViewModel.IsFromSearch
            AppShell.OnSearchAssetScanItemClicked = ViewModel.IsFromSearch || ViewModel.IsFromPlotMap ? null : new EventHandler( UpdateWorkOrderModalResults );
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // dispose of the modal view search widget when users leaves the page
            if( ViewModel.IsFromSearch || ViewModel.IsFromPlotMap )
            {
                // Only pages opened from search or the plot map set up the widget, so only they
                // close it.
                AppShell.HandleSearchForClosedWidget();

                // clear the wo search result so the Onappearing method doesn't automatically pop-up the widget to scan assets when the user goes back the equipment search page
                ViewModel.WorkOrderSearchResults = null;
            }
        }

        /// <summary>
        /// PropertyChanged delegate method for the 'scanned codes' work order which pops up any time there's an asset scanned somewhere throughout the app
        /// It only does anything while this page is the current page and an equipment model is set
        /// </summary>
        async void UpdateWorkOrderModalResults( object sender, EventArgs e )
        {
            if( sender is ScannedCodeAddWorkModalViewModel widget )
            {
                // The handler is assigned on AppShell and can fire while another page is on top,
                // so scans are ignored unless this page is current and a model is set.
                if( string.IsNullOrEmpty( ViewModel.EquipmentModel ) || ( AppShell.GetCurrentPage() is EquipmentDetailPage ) == false ) { return; }

                // With no task list yet, the scanned model is adopted. Otherwise a mismatch only
                // warns, and the clearing below still runs.
                if (( ViewModel.Equipment?.Tasks ?? null ) == null)
                {
                    ViewModel.EquipmentModel = widget.WorkOrderSearchResults.Model;
                }
                else if (ViewModel.EquipmentModel != widget.WorkOrderSearchResults.Model)
                {
                    await DisplayAlert("Warning", "Please check barcode scanned does not match selected equipment Model!", "OK");
                }

                // Runs after the alert is dismissed and clears type, status and due-date text on
                // every task whether or not the model matched.
                ViewModel.Tasks.OfType<TaskViewModel>().ForEach( x => { x.Task_Type_Name = string.Empty; x.Task_Status = string.Empty;  x.Task_Due_Date_Text = string.Empty; });
            }
        }

        ICommand serviceLogsListViewItemSelected;
        /// <summary>
        /// Created once on first access and disposed with the page's Disposables.
        /// </summary>
        public ICommand ServiceLogsListViewItemSelected => serviceLogsListViewItemSelected ?? ( serviceLogsListViewItemSelected = ReactiveCommand.Create<int , Unit >( ( input ) =>
        {
            ServiceLogsContainer.ItemSelected.Execute( input );
            return default;

        } ).DisposeWith( Disposables ) );

        ICommand taskViewItemSelected;
        public ICommand TaskViewItemSelected => taskViewItemSelected ?? ( taskViewItemSelected = ReactiveCommand.Create<int , Unit >( ( input ) =>
        {
            // route the user to the task container
            Device.InvokeOnMainThreadAsync( async () =>
            {
                ViewModel.Tasks.OfType<TaskViewModel>().ForEach( x => { x.Task_Type_Name = string.Empty; x.Task_Status = string.Empty; x.Task_Due_Date_Text = string.Empty; } );
                // what this is doing is triggering the ueqipment widget do not remove!
                await EquipmentExplorer.ScrollToTasksEmbeddedTabView();
                TasksContainer.RefreshCommand.Execute( null );
                TasksContainer.ItemSelected.Execute( input ); // dont remove
            } );

            // Returns before the main-thread work finishes; that task is not awaited.
            return default;
        } ).DisposeWith( Disposables ) );

        // Row layout for a task: status colour, task type, status and due date
        static DataTemplate CreateTaskItemTemplate() => new DataTemplate( () =>
        {
            // A fixed 6-unit strip whose colour comes from each task's StatusColor.
            var statusIndicator = new BoxView { WidthRequest = 6 };
            statusIndicator.SetBinding( BoxView.ColorProperty, nameof( TaskViewModel.StatusColor ) );

            var taskTypeLabel = new Label();
            taskTypeLabel.SetBinding( Label.TextProperty, nameof( TaskViewModel.Task_Type_Name ) );

            var taskStatusLabel = new Label();
            taskStatusLabel.SetBinding( Label.TextProperty, nameof( TaskViewModel.Task_Status ) );

            var dueDateLabel = new Label();
            dueDateLabel.SetBinding( Label.TextProperty, nameof( TaskViewModel.Task_Due_Date_Text ) );

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { statusIndicator, taskTypeLabel, taskStatusLabel, dueDateLabel }
            };
        } );
    }
}
