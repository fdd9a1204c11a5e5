/*
 * Builds a settings form: it creates its own view model, fills the building and search-mode
 * pickers once with fixed lists, and, while the page is active, keeps the floor list, the
 * selections and the start and end times in sync with the view model.
 */
using SelroVik.Services;
using SelroVik.ViewModels.Preferences;
using SelroVik.ViewModels.Search;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingPreferencesPage
    {
        public BuildingPreferencesPage()
        {
            InitializeComponent();

            ViewModel = new BuildingPreferencesViewModel(null);

            // These two lists are set once here. The floor list is instead bound below and follows
            // the view model's Floors value.
            DefaultBuildingCell.Items = BuildingService.Instance.Buildings;
            DefaultSearchResultsModeCell.Items = Enum.GetValues(typeof(SearchResultMode));

            // The bindings are made on each activation and released through the disposables when
            // the page deactivates.
            this.WhenActivated(
                (CompositeDisposable disposables) =>
                {
                    this.OneWayBind(ViewModel, vm => vm.Floors, v => v.MapFloorCell.Items)
                        .DisposeWith(disposables);
                    // Two-way bindings carry picker and time changes back into the view model as
                    // well as out of it.
                    this.Bind(ViewModel, vm => vm.DefaultBuilding, v => v.DefaultBuildingCell.SelectedItem)
                        .DisposeWith(disposables);
                    this.Bind(ViewModel, vm => vm.DefaultFloor, v => v.MapFloorCell.SelectedItem)
                        .DisposeWith(disposables);
                    this.Bind(ViewModel, vm => vm.DefaultSearchResultMode, v => v.DefaultSearchResultsModeCell.SelectedItem)
                        .DisposeWith(disposables);
                    this.Bind(ViewModel, vm => vm.UserStartTime, v => v.UserStartCell.Time)
                        .DisposeWith(disposables);
                    this.Bind(ViewModel, vm => vm.UserEndTime, v => v.UserEndCell.Time)
                        .DisposeWith(disposables);
                });
        }
    }
}
