/*
 * Builds, in code, the search filter panel: pickers, switches and a date picker stacked in a fixed
 * order, each bound by path to a member of the page's search request. The panel's own binding
 * context is bound to that request, so every child inherits it and their bindings resolve against
 * it. Selections, the as-soon-as-possible switch, the any-date switch and the date write back
 * two-way; lists, visibility flags and date limits come only from the request. The four type
 * pickers come from one helper and share a single selection target, and their visibility flags
 * choose which of them appear.
 */
using System.Reactive.Linq;
using SelroVik.Helpers;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Tasks;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
    public partial class SearchResultsPage
    {
        /// <summary>
        /// New controls are built on each call, so calling it twice yields two independent panels
        /// bound to the same request.
        /// </summary>
        private View CreateFilterView()
        {
            // Each picker gets its list before its choice: a choice bound first is cleared when the list comes.
            var categoryPicker = new Picker();
            categoryPicker.SetBinding(Picker.ItemsSourceProperty, nameof(SearchRequest.SearchCategoryEnum));
            categoryPicker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SearchCategory), BindingMode.TwoWay);

            // Each call supplies the list path and the visibility flag for one search kind; a
            // choice in any of the four pickers sets the same property.
            var spaceTypePicker = CreateTypePicker(nameof(SearchRequest.SpaceTypes), nameof(SearchRequest.IsSpaceSearch));
            var amenityTypePicker = CreateTypePicker(nameof(SearchRequest.AmenityTypes), nameof(SearchRequest.IsAmenitySearch));
            var equipmentTypePicker = CreateTypePicker(nameof(SearchRequest.EquipmentTypes), nameof(SearchRequest.IsEquipmentSearch));
            var capitalPlantTypePicker = CreateTypePicker(nameof(SearchRequest.CapitalPlantEquipmentTypes), nameof(SearchRequest.IsCapitalPlantSearch));

            var clearTypeButton = new Button();
            // Only the command is bound here; the button gets no text in this method.
            clearTypeButton.SetBinding(Button.CommandProperty, nameof(SearchRequest.ClearSpaceType));

            var floorPicker = new Picker();
            floorPicker.SetBinding(Picker.ItemsSourceProperty, nameof(SearchRequest.AvailableFloors));
            floorPicker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SelectedFloor), BindingMode.TwoWay);

            var zonePicker = new Picker();
            zonePicker.SetBinding(Picker.ItemsSourceProperty, nameof(SearchRequest.AvailableZones));
            zonePicker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SelectedZone), BindingMode.TwoWay);
            // The zone picker and the as-soon-as-possible switch both show only while
            // IsSpaceSearch is true.
            zonePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(SearchRequest.IsSpaceSearch));

            var temperaturePicker = new Picker();
            temperaturePicker.SetBinding(Picker.ItemsSourceProperty, nameof(SearchRequest.AvailableTemperatures));
            temperaturePicker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SelectedTemperature), BindingMode.TwoWay);
            // Temperature and noise pickers have their own flags, ShowTemperature and ShowNoise,
            // rather than the search kind.
            temperaturePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(SearchRequest.ShowTemperature));

            var noisePicker = new Picker();
            noisePicker.SetBinding(Picker.ItemsSourceProperty, nameof(SearchRequest.AvailableNoises));
            noisePicker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SelectedNoise), BindingMode.TwoWay);
            noisePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(SearchRequest.ShowNoise));

            var soonestSwitch = new Switch();
            soonestSwitch.SetBinding(Switch.IsToggledProperty, nameof(SearchRequest.AsSoonAsPossible), BindingMode.TwoWay);
            soonestSwitch.SetBinding(VisualElement.IsVisibleProperty, nameof(SearchRequest.IsSpaceSearch));

            var datePicker = new DatePicker();
            // Two-way, so a date picked here writes straight back to the request's Date.
            datePicker.SetBinding(DatePicker.DateProperty, nameof(SearchRequest.Date), BindingMode.TwoWay);

            var anyDateSwitch = new Switch();
            anyDateSwitch.SetBinding(Switch.IsToggledProperty, nameof(SearchRequest.AnyDate), BindingMode.TwoWay);

            // The limits are bound without a mode, so they take each property's default mode and
            // flow from MinDate and MaxDate.
            datePicker.SetBinding(DatePicker.MinimumDateProperty, nameof(SearchRequest.MinDate));
            datePicker.SetBinding(DatePicker.MaximumDateProperty, nameof(SearchRequest.MaxDate));

            var layout = new StackLayout
            {
                Children =
                {
                    categoryPicker,
                    spaceTypePicker,
                    amenityTypePicker,
                    equipmentTypePicker,
                    capitalPlantTypePicker,
                    clearTypeButton,
                    floorPicker,
                    zonePicker,
                    temperaturePicker,
                    noisePicker,
                    soonestSwitch,
                    datePicker,
                    anyDateSwitch
                }
            };
            // The path is resolved against the context the layout inherits from the page, so until
            // that context has a SearchRequest the children have nothing to bind to.
            layout.SetBinding(BindableObject.BindingContextProperty, nameof(SearchResultsViewModel.SearchRequest));

            return layout;
        }

        /// <summary>
        /// itemsPath names the request member with the list, and visiblePath names the flag that
        /// shows the picker.
        /// </summary>
        private static Picker CreateTypePicker(string itemsPath, string visiblePath)
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            // Every picker made here binds its selection to SelectedSearchTypeItem, so a choice in
            // one search kind is stored in the same place as a choice in another.
            picker.SetBinding(Picker.SelectedItemProperty, nameof(SearchRequest.SelectedSearchTypeItem), BindingMode.TwoWay);
            picker.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            return picker;
        }
    }
}
