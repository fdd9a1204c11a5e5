/*
 * Fills four multi-select combo boxes (type, name, floor, zone) from the view model's room
 * equipment and keeps their selections in step with the view model's filter collections. While the
 * page is active, each non-empty equipment list rebuilds the four item lists. Non-empty filter
 * collections from the view model are copied into the matching box's selection. A user change in
 * any box writes that box's selection back to its filter property and then calls
 * HandleMetaLocFiltering.
 */
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using System;
using System.Linq;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        public RoomEquipmentPage()
        {
            InitializeComponent();

            // Subscriptions passed to DisposeWith(d) end when the page deactivates.
            this.WhenActivated(d => {

                // Null or empty equipment lists are skipped, so the boxes keep their previous
                // items rather than being cleared.
                this.WhenAnyValue(page => page.ViewModel.RoomEquipments)
                .WhereNotNull()
                .Where(data => data.Any())
                .Subscribe(data =>
                {
                    // GroupBy on the field and then taking each key yields distinct values; null
                    // fields become "" and blank keys are then dropped. For example, types Pump,
                    // null, Fan, Pump and " " give the list Fan, Pump.
                    AvailableMetaLocTypesComboBox.ItemsSource =
                        data
                        .WhereNotNull()
                        .GroupBy(m => m?.Equip_Type ?? "")
                        .Select(g => g?.Key)
                        .Where(k => !string.IsNullOrWhiteSpace(k))
                        .OrderBy(k => k)
                        .ToList();

                    AvailableMetaLocNameComboBox.ItemsSource =
                        data
                        .WhereNotNull()
                        .GroupBy(m => m?.Equip_Name ?? "")
                        .Select(g => g?.Key)
                        .Where(k => !string.IsNullOrWhiteSpace(k))
                        .OrderBy(k => k)
                        .ToList();

                    AvailableMetaLocFloorComboBox.ItemsSource =
                        data
                        .WhereNotNull()
                        .GroupBy(m => m?.Floor ?? "")
                        .Select(g => g?.Key)
                        .Where(k => !string.IsNullOrWhiteSpace(k))
                        .OrderBy(k => k)
                        .ToList();

                    AvailableMetaLocZoneComboBox.ItemsSource =
                        data
                        .WhereNotNull()
                        .GroupBy(m => m?.Meta_Loc_Zone ?? "")
                        .Select(g => g?.Key)
                        .Where(k => !string.IsNullOrWhiteSpace(k))
                        .OrderBy(k => k)
                        .ToList();
                }).DisposeWith(d);

                // A null or empty filter is not pushed, so clearing a filter in the view model
                // leaves the box's current selection unchanged.
                this.WhenAnyValue(page => page.ViewModel.MetaLocFilterTypes)
                .Where(ft => ft != null && ft.Any())
                .Subscribe(filter =>
                {
                    // The view model's collection is assigned directly as the selection, with no
                    // copy made here.
                    AvailableMetaLocTypesComboBox.SelectedItems = filter;
                }).DisposeWith(d);

                this.WhenAnyValue(page => page.ViewModel.MetaLocFilterNames)
                .Where(ft => ft != null && ft.Any())
                .Subscribe(filter =>
                {
                    AvailableMetaLocNameComboBox.SelectedItems = filter;
                }).DisposeWith(d);

                this.WhenAnyValue(page => page.ViewModel.MetaLocFilterFloors)
                .Where(ft => ft != null && ft.Any())
                .Subscribe(filter =>
                {
                    AvailableMetaLocFloorComboBox.SelectedItems = filter;
                }).DisposeWith(d);

                this.WhenAnyValue(page => page.ViewModel.MetaLocFilterZones)
                .Where(ft => ft != null && ft.Any())
                .Subscribe(filter =>
                {
                    AvailableMetaLocZoneComboBox.SelectedItems = filter;
                }).DisposeWith(d);


                // The sender is cast to SfComboBox. Only this box's filter is updated before
                // HandleMetaLocFiltering runs, so filtering combines it with the last stored
                // selections of the other three boxes.
                AvailableMetaLocTypesComboBox.SelectionChanged += (sender, args) =>
                {
                    ViewModel.MetaLocFilterTypes = ((SfComboBox)sender).SelectedItems;
                    ViewModel.HandleMetaLocFiltering();
                };
                AvailableMetaLocNameComboBox.SelectionChanged += (sender, args) =>
                {
                    ViewModel.MetaLocFilterNames = ((SfComboBox)sender).SelectedItems;
                    ViewModel.HandleMetaLocFiltering();
                };
                AvailableMetaLocFloorComboBox.SelectionChanged += (sender, args) =>
                {
                    ViewModel.MetaLocFilterFloors = ((SfComboBox)sender).SelectedItems;
                    ViewModel.HandleMetaLocFiltering();
                };
                AvailableMetaLocZoneComboBox.SelectionChanged += (sender, args) =>
                {
                    ViewModel.MetaLocFilterZones = ((SfComboBox)sender).SelectedItems;
                    ViewModel.HandleMetaLocFiltering();
                };
            });
        }
    }
}
