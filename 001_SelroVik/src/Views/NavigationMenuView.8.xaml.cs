/*
 * Builds the navigation menu's code-behind, which turns the shared AppSettings into icon names,
 * resource keys and labels, binds menu controls to MasterViewModel commands, and routes
 * default-stop selection to the view model. The constructor registers the view on AppShell, loads
 * the XAML and reads the settings. On each activation it sets up reactive pipelines, each one
 * handed to the activation disposer, so they are torn down when the view deactivates and rebuilt
 * when it activates again. Stop taps feed the selection handler, which sends a precise proposal to
 * DoSelectDefaultStop.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using SelroVik.Assets;
using SelroVik.Models;
using SelroVik.ViewModels;

namespace SelroVik.Views
{
    [XamlFilePath("Views/NavigationMenuView.xaml")]
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        public NavigationMenuView()
        {
            // Publishes this instance on the shared shell object so other code can reach the menu;
            // a later construction replaces the reference.
            AppShell.Self.NavMenuView=this;

            this.InitializeComponent();

            // The pipelines below watch properties of this settings object, so it must be assigned
            // before activation runs.
            AppSettings = AppSettings.Get();

            this.WhenActivated(d =>
                {
                    // Exposes the shell's modeled address points as DefaultStops, which the stops
                    // list displays.
                    d(
                        AppShell.Self.Data.AddressPoints.Modeled.ToProperty(this, x => x.DefaultStops)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.DisplayHistory)
                            .Select(x => x ? "icon_history_on" : "icon_history_off")
                            .ToProperty(this, x => x.DisplayHistoryIcon, out _DisplayHistoryIcon)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.DisplayConfigSummary)
                            .Select(x => x ? "icon_config_on" : "icon_config_off")
                            .ToProperty(this, x => x.DisplayConfigSummaryIcon, out _DisplayConfigSummaryIcon)
                        );

                    // The tracked-vehicles flag is on whenever MonitoredTags differs from
                    // AppSettings.NoMonitoredTags; the next pipeline picks the matching icon from
                    // the same test.
                    d(
                        this.WhenAnyValue(x => x.AppSettings.MonitoredTags)
                            .Select(x => x==AppSettings.NoMonitoredTags?false:true)
                            .ToProperty(this, x => x.IsTrackedVehiclesModeOn, out _IsTrackedVehiclesModeOn)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.MonitoredTags)
                            .Select(x => x==AppSettings.NoMonitoredTags?"icon_raven_off":"icon_raven_on")
                            .ToProperty(this, x => x.TrackedVehiclesModeIcon, out _TrackedVehiclesModeIcon)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.MonitoredVendors)
                            .Select(x => x==AppSettings.NoMonitoredVendorTags ? Constants.ResourceKeyMonitorAllVendorTags : Constants.ResourceKeyMonitorSelectedVendorTags)
                            .ToProperty(this, x => x.MonitoredVendorTagsIcon, out _MonitoredVendorTagsIcon)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.AlwaysVisible)
                            .Select(x => x ? Constants.ResourceKeyIconVisibilityOn : Constants.ResourceKeyIconVisibilityOff)
                            .ToProperty(this, x => x.VisibilityModeIcon, out _VisibilityModeIcon)
                        );

                    // Connects the view model's ManageSchedule command to the control of the same
                    // name in the XAML.
                    d(
                        this.BindCommand(ViewModel, x => x.ManageSchedule, x => x.ManageSchedule)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.IsModeManualAndSuggested)
                            .Select(x => x ? Constants.ResourceKeyIconLockOn : Constants.ResourceKeyIconLockOff)
                            .ToProperty(this, x => x.LockModeIcon, out _LockModeIcon)
                        );
                    // The label comes from looking up the current radius in SearchRadiusMetersMap,
                    // so the displayed text follows each change to SearchRadiusMeters.
                    d(
                        this.WhenAnyValue(x => x.AppSettings.SearchRadiusMeters)
                            .Select(x => SearchRadiusMetersMap[x])
                            .ToProperty(this, x => x.SearchRadiusMetersLabel, out _SearchRadiusMetersLabel)
                        );

                    // These three bindings wire the availability, requesting and dispatching
                    // status buttons to their view model commands.
                    d(
                        this.BindCommand(ViewModel, x => x.DoBecomeAvailable, x => x.BecomeAvailable)
                        );
                    d(
                        this.BindCommand(ViewModel, x => x.DoBecomeRequesting, x => x.BecomeRequesting)
                        );
                    d(
                        this.BindCommand(ViewModel, x => x.DoBecomeDispatching, x => x.BecomeDispatching)
                        );

                    // User command mode is the inverse of vendor mode: vendor mode true yields
                    // false here.
                    d(
                        this.WhenAnyValue(x => x.AppSettings.IsVendorMode)
                            .Select(x => x ? false : true)
                            .ToProperty(this, x => x.IsUserCommandMode, out _IsUserCommandMode)
                        );
                    // Joins the mode's display label and its glyph, both looked up by the same
                    // Mode key, with a single space, giving "label glyph".
                    d(
                        this.WhenAnyValue(x => x.AppSettings.Mode)
                            .Select(x => string.Format("{0} {1}", Constants.ModeDisplayLabelMap[x],Cast.To<string>(Constants.IconGlyphMap[x])))
                            .ToProperty(this, x => x.ModeDescription, out _ModeDescription)
                        );

                    d(
                        this.WhenAnyValue(x => x.AppSettings.IsRequesting)
                            .Select(x => x ? Constants.ResourceKeyIsRequestingBackgroundColor : Constants.ResourceKeyIdleBackgroundColor)
                            .ToProperty(this, x => x.RequestButtonBackgroundColor, out _RequestButtonBackgroundColor)
                        );
                    d(
                        this.WhenAnyValue(x => x.AppSettings.IsRequesting)
                            .Select(x => x ? Constants.ResourceKeyIsRequestingFontColor : Constants.ResourceKeyIdleFontColor)
                            .ToProperty(this, x => x.RequestButtonTextColor, out _RequestButtonTextColor)
                        );
                    // Connection colors follow the view's own IsOnline property rather than a
                    // setting.
                    d(
                        this.WhenAnyValue(x => x.IsOnline)
                            .Select(x => x ? Constants.ResourceKeyConnectedForegroundColor : Constants.ResourceKeyDisconnectedForegroundColor)
                            .ToProperty(this, x => x.IsOnlineBackgroundColor, out _IsOnlineBackgroundColor)
                        );
                    d(
                        this.WhenAnyValue(x => x.IsOnline)
                            .Select(x => x ? Constants.ResourceKeyConnectedFontColor : Constants.ResourceKeyDisconnectedFontColor)
                            .ToProperty(this, x => x.IsOnlineTextColor, out _IsOnlineTextColor)
                        );

                    // Handlers are removed before being added so that repeated activations do not
                    // attach them twice and fire each selection more than once.
                    this.DefaultStopsList.ItemSelected-=DefaultStopSelectionChanged;
                    this.DefaultStopsList.ItemTapped-=DefaultStopTapped;
                    this.DefaultStopsList.ItemSelected+=DefaultStopSelectionChanged;
                    this.DefaultStopsList.ItemTapped+=DefaultStopTapped;
                    // With built-in selection off, the tap handler sets SelectedItem itself so
                    // that taps lead into DefaultStopSelectionChanged.
                    this.DefaultStopsList.SelectionMode=ListViewSelectionMode.None;

                    // Vibrates once per activation when suggested bookings are waiting.
                    if ( AppShell.Self.Data.SuggestedBookings.Modeled.Length>0 )
                    {
                        #pragma warning disable CA1416 // This call is unsupported on: 'ios'
                        Vibration.Vibrate();
                        #pragma warning restore CA1416 // This call is unsupported on: 'ios'
                    }

                    // The three permission prompts run on the main thread and are awaited one
                    // after another, so each dialog appears only after the previous one closes.
                    Device.BeginInvokeOnMainThread(async()=>{
                        await Permissions.RequestAsync<Permissions.LocationAlways>();
                        await Permissions.RequestAsync<Permissions.Sensors>();
                        await Permissions.RequestAsync<Permissions.Vibrate>();
                        });
                });
        }


        /// <summary>
        /// Turns a tap into a selection by copying the tapped item into SelectedItem.
        /// </summary>
        private void DefaultStopTapped(
            object sender,
            ItemTappedEventArgs args
            )
        {
            DefaultStopsList.SelectedItem=args.Item;
        }

        /// <summary>
        /// Sends the chosen address point to the view model as a default-stop proposal.
        /// </summary>
        private void DefaultStopSelectionChanged(
            object sender,
            SelectedItemChangedEventArgs args
            )
        {
            // A null selection, such as a cleared SelectedItem, sends nothing to the view model.
            if ( args.SelectedItem==null )
                return;

            // A ReactiveCommand's Execute returns an observable that does nothing until
            // subscribed, so the trailing Subscribe is what runs the command with the proposal
            // built at Where3D.Precise.
            ViewModel.DoSelectDefaultStop.Execute
                    (
                    ViewModel.Proposal(
                        (AddressPoint)args.SelectedItem,
                        Where3D.Precise)
                    ).Subscribe();
            }
        }
    }
