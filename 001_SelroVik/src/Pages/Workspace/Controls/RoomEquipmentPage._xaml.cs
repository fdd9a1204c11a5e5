/*
 * Builds the row template for a list of room equipment items: an image beside a vertical stack of
 * type, name and a location line of floor and optional zone. Every view binds by property name to
 * the item's binding context, so each row shows the values of its own item.
 */
using System.Reactive.Linq;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Constants;
using SelroVik.ViewModels.Controls;
using ZallaRa;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        private static DataTemplate CreateEquipmentItemTemplate()
        {
            // The factory delegate runs each time a row is created, so every row gets its own
            // fresh views. Property names passed through nameof fail at compile time if renamed.
            return new DataTemplate(() =>
            {
                var image = new Image();
                image.SetBinding(Image.SourceProperty, nameof(RoomEquipmentItemViewModel.Image));

                var typeLabel = new Label();
                typeLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Equip_Type));

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Equip_Name));

                var floorLabel = new Label();
                floorLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Floor));

                var zoneSeparator = new BoxView { WidthRequest = 1 };
                // The separator and zone label share IsZoneVisible, so hiding the zone hides the
                // divider too and leaves no stray line after the floor.
                zoneSeparator.SetBinding(VisualElement.IsVisibleProperty, nameof(RoomEquipmentItemViewModel.IsZoneVisible));

                var zoneLabel = new Label();
                zoneLabel.SetBinding(Label.TextProperty, nameof(RoomEquipmentItemViewModel.Meta_Loc_Zone));
                zoneLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RoomEquipmentItemViewModel.IsZoneVisible));

                var locationLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { floorLabel, zoneSeparator, zoneLabel }
                };

                var detailsLayout = new StackLayout
                {
                    Children = { typeLabel, nameLabel, locationLayout }
                };

                // Root row: image on the left, details stacked vertically to its right.
                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { image, detailsLayout }
                };
            });
        }
    }
}
