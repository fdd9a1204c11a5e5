/*
 * Builds the row template for the room's equipment list, where each row stacks a type label and a
 * name label over one horizontal line of floor, a "|" separator and zone. Every label binds by
 * property name to the row's binding context, so the template itself holds no data.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using SelroVik.Models.Json;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages/Workspace/Controls/RoomEquipmentPage.xaml")]
    public partial class RoomEquipmentPage : ReactiveUI.XamForms.ReactiveContentPage<RoomEquipmentViewModel>
    {
        private static DataTemplate CreateEquipmentItemTemplate()
        {
            // The factory lambda runs once for each row that gets created, so rows never share
            // label instances.
            return new DataTemplate(() =>
            {
                var typeLabel = new Label();
                // The nameof paths make a renamed view-model property fail at compile time instead
                // of silently breaking the binding.
                typeLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Equip_Type));

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Equip_Name));

                var floorLabel = new Label();
                floorLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Floor));

                var zoneSeparator = new Label { Text = "|" };
                // The separator and the zone label bind to the same IsZoneVisible flag, so both
                // hide together and only the floor remains when the flag is false.
                zoneSeparator.SetBinding(VisualElement.IsVisibleProperty, nameof(RoomEquipmentItemViewModel.IsZoneVisible));

                var zoneLabel = new Label();
                zoneLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Meta_Loc_Zone));
                zoneLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RoomEquipmentItemViewModel.IsZoneVisible));

                var locationLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { floorLabel, zoneSeparator, zoneLabel }
                };

                return new StackLayout
                {
                    Children = { typeLabel, nameLabel, locationLayout }
                };
            });
        }
    }
}
