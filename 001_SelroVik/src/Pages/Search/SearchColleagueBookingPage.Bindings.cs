/*
 * Connects the colleague-booking search page's controls to its view model through ReactiveUI
 * bindings, and adds each one to a single CompositeDisposable so that disposing it ends them all
 * together. The booking's space fills the header labels and a small map preview, and the preview's
 * own loaded state decides between a placeholder and a maximize button. A full map and a list both
 * show the proximity results. A space selected on the full map fills a bottom panel, which reads
 * from the map control rather than from the view model. Filter pickers write back into the search
 * request, a Refresh command re-runs the search, and IsMapView switches between the list layout
 * and the map layout.
 */
namespace SelroVik.Pages.Search
{
    using AiForms.Renderers;
    using ReactiveUI;
    using ReactiveUI.XamForms;
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.CommunityToolkit.Helpers;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Shapes;
    using Syncfusion.XForms.ProgressBar;
    using SelroVik.Views.Map;
    using SelroVik.ViewModels.Spaces;
    using SelroVik.ViewModels.Search;


    public partial class SearchColleagueBookingPage : ReactiveContentPage<SearchColleagueBookingViewModel>
    {
        /// <summary>
        /// The method keeps no state of its own. Every subscription it creates lives until the
        /// caller disposes the set it was given.
        /// </summary>
        private void BindControls(CompositeDisposable disposables)
        {
            // These bindings follow the property path step by step. Replacing Booking or
            // Booking.Space as a whole also updates the labels, as long as the objects along the
            // path raise change notifications.
            this.OneWayBind(ViewModel, vm => vm.Booking.Time, v => v.TimeLabel.Text)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.Name, v => v.SpaceLabel.Text)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.FloorName, v => v.FloorLabel.Text)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.ZoneName, v => v.ZoneLabel.Text)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.BuildingName, v => v.BuildingLabel.Text)
                .DisposeWith(disposables);
            // The zone label and the zone icon use the same flag, so they appear and disappear
            // together.
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.IsZoneVisible, v => v.ZoneLabel.IsVisible)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.IsZoneVisible, v => v.ZoneImage.IsVisible)
                .DisposeWith(disposables);

            // Space, floor and focus point reach the preview through three separate bindings, so
            // each one can change on its own.
            this.OneWayBind(ViewModel, vm => vm.Booking.Space, v => v.MapPreview.Space)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.Floor, v => v.MapPreview.Floor)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.MapSpaceCenter, v => v.MapPreview.FocusPoint)
                .DisposeWith(disposables);
            // Tapping the maximize gesture runs the space's own MapViewCommand, not a command on
            // the page's view model.
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.MapViewCommand, v => v.MapMaximizeGesture.Command)
                .DisposeWith(disposables);

            // The placeholder and the maximize button track the preview's load state in opposite
            // ways. While the map is loading (false), the placeholder shows and the button is
            // hidden; once loaded, they swap.
            this.WhenAnyValue(x => x.MapPreview.IsMapLoaded)
                .Select(x => !x)
                .BindTo(this, x => x.MapNotLoaded.IsVisible)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.MapPreview.IsMapLoaded)
                .BindTo(this, x => x.MapMaximizeButton.IsVisible)
                .DisposeWith(disposables);

            // When IsMapView is true, the list is hidden and the full map is shown. The same flag
            // also decides which toggle button is visible further down.
            this.OneWayBind(ViewModel, vm => vm.IsMapView, v => v.ListView.IsVisible, x => !x)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.IsMapView, v => v.FullMapView.IsVisible)
                .DisposeWith(disposables);

            // ItemsSource is bound before the two-way index binding, so an initial SelectedIndex
            // has segments to point at.
            this.OneWayBind(ViewModel, vm => vm.AvailableFloors, v => v.FloorSegments.ItemsSource)
                .DisposeWith(disposables);
            // This binding is two-way. Tapping a segment writes the index back to the view model,
            // and a change in the view model moves the selection.
            this.Bind(ViewModel, vm => vm.SelectedFloorIndex, v => v.FloorSegments.SelectedIndex)
                .DisposeWith(disposables);

            // The same ProximityResults collection feeds the full map and the proximity list, so
            // both views always show one result set.
            this.OneWayBind(ViewModel, vm => vm.ProximityResults, v => v.FullMap.Spaces)
                .DisposeWith(disposables);
            // The booked space's centre is passed as a secondary focus point, which marks the
            // colleague's location alongside the results.
            this.OneWayBind(ViewModel, vm => vm.Booking.Space.MapSpaceCenter, v => v.FullMap.SecondaryFocusPoint)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.ProximityResults, v => v.ProximityListView.ItemsSource)
                .DisposeWith(disposables);

            // WhenAnyObservable switches to the new Refresh command if the ViewModel is replaced.
            // The busy indicator therefore always reflects the current command's execution.
            this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting)
                .BindTo(this, v => v.BusyIndicator.IsBusy)
                .DisposeWith(disposables);

            // The panel is shown only while a space is selected, so text left over from an earlier
            // selection stays hidden.
            this.WhenAnyValue(x => x.FullMap.IsSpaceSelected)
                .BindTo(this, x => x.MapBottomPanel.IsVisible)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.SpaceType)
                .BindTo(this, x => x.BottomPanelSpaceTypeLabel.Text)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.Name)
                .BindTo(this, x => x.BottomPanelSpaceNameLabel.Text)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.FloorName)
                .BindTo(this, x => x.BottomPanelSpaceFloorLabel.Text)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.ZoneName)
                .BindTo(this, x => x.BottomPanelSpaceZoneLabel.Text)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.IsZoneVisible)
                .BindTo(this, x => x.BottomPanelSpaceZoneImage.IsVisible)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.IsZoneVisible)
                .BindTo(this, x => x.BottomPanelSpaceZoneLabel.IsVisible)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.StateColor)
                .BindTo(this, x => x.BottomPanelStateBorder.BackgroundColor)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.StateText)
                .BindTo(this, x => x.BottomPanelSpaceStateLabel.Text)
                .DisposeWith(disposables);

            // Book and View are mutually exclusive and both depend on IsSearchSwipeLeftEnabled. If
            // it is true, Book shows and View hides; if it is false, the reverse. Both buttons
            // receive the current SearchRequest as their parameter.
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.BookFromSearchCommand)
                .BindTo(this, x => x.BottomPanelBookButton.Command)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.ViewModel.SearchRequest)
                .BindTo(this, x => x.BottomPanelBookButton.CommandParameter)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.IsSearchSwipeLeftEnabled)
                .BindTo(this, x => x.BottomPanelBookButton.IsVisible)
                .DisposeWith(disposables);

            // The View button's command comes from the map control, not from the view model.
            this.WhenAnyValue(x => x.FullMap.ViewSelectedSpaceCommand)
                .BindTo(this, x => x.BottomPanelViewSpaceButton.Command)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.ViewModel.SearchRequest)
                .BindTo(this, x => x.BottomPanelViewSpaceButton.CommandParameter)
                .DisposeWith(disposables);
            this.WhenAnyValue(x => x.FullMap.SelectedSpace.IsSearchSwipeLeftEnabled)
                .Select(x => !x)
                .BindTo(this, x => x.BottomPanelViewSpaceButton.IsVisible)
                .DisposeWith(disposables);

            this.OneWayBind(ViewModel, vm => vm.IsMapView, v => v.ListToggleButton.IsVisible)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.IsMapView, v => v.MapToggleButton.IsVisible, x => !x)
                .DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.ToggleViewCommand, v => v.ListToggleButton)
                .DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.ToggleViewCommand, v => v.MapToggleButton)
                .DisposeWith(disposables);

            // Each filter picker gets its items one-way and its selection two-way, so a choice
            // made in the picker lands directly on SearchRequest.
            this.OneWayBind(ViewModel, vm => vm.SearchRequest.SpaceTypes, v => v.FilterSpaceTypePicker.Items)
                .DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.SearchRequest.SelectedSearchTypeItem, v => v.FilterSpaceTypePicker.SelectedItem)
                .DisposeWith(disposables);
            this.BindCommand(ViewModel, vm => vm.SearchRequest.ClearSpaceType, v => v.FilterSpaceTypeClearButton)
                .DisposeWith(disposables);

            this.OneWayBind(ViewModel, vm => vm.SearchRequest.AvailableTemperatures, v => v.FilterTemperaturePicker.Items)
                .DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.SearchRequest.SelectedTemperature, v => v.FilterTemperaturePicker.SelectedItem)
                .DisposeWith(disposables);
            // The temperature and noise pickers are hidden whenever their Show flags are false.
            this.OneWayBind(ViewModel, vm => vm.SearchRequest.ShowTemperature, v => v.FilterTemperaturePicker.IsVisible)
                .DisposeWith(disposables);

            this.OneWayBind(ViewModel, vm => vm.SearchRequest.AvailableNoises, v => v.FilterNoisePicker.Items)
                .DisposeWith(disposables);
            this.Bind(ViewModel, vm => vm.SearchRequest.SelectedNoise, v => v.FilterNoisePicker.SelectedItem)
                .DisposeWith(disposables);
            this.OneWayBind(ViewModel, vm => vm.SearchRequest.ShowNoise, v => v.FilterNoisePicker.IsVisible)
                .DisposeWith(disposables);

            // The update button runs the same Refresh command whose IsExecuting drives the busy
            // indicator above.
            this.BindCommand(ViewModel, vm => vm.Refresh, v => v.FilterUpdateButton)
                .DisposeWith(disposables);

            // The empty state needs all three conditions. For example, with refreshing false, a
            // count of 0 and map view false, it shows. With the same count but map view true, it
            // stays hidden, and it is also hidden while a refresh is running.
            this.WhenAnyValue(
                    x => x.ViewModel.IsRefreshing,
                    x => x.ViewModel.ProximityResults.Count,
                    x => x.ViewModel.IsMapView,
                    (isRefreshing, count, isMapView) => !isRefreshing && count == 0 && !isMapView)
                .BindTo(this, x => x.NoResultsView.IsVisible)
                .DisposeWith(disposables);

            // Null view models are filtered out, so the preview map loads each time a non-null
            // ViewModel is assigned, including on replacement.
            this.WhenAnyValue(x => x.ViewModel)
                .WhereNotNull()
                .Subscribe(async vm =>
                {
                    await MapPreview.LoadMap(MapContext.Spaces, null);
                })
                .DisposeWith(disposables);
        }
    }
}
