/*
 * Builds in code the visual tree for one equipment row: a themed rounded border around a
 * two-column grid, with a tinted icon on the left and a stack of type, name and floor/zone details
 * on the right, all wrapped in a ViewCell. Every text, image and visibility value is bound by
 * property name, so each row reads its data from whatever BindingContext the cell is given. Theme
 * colours and the heading style come from the application resource dictionary through Resource, so
 * those keys must exist before a row is built.
 */
using SelroVik.Effects;
using SelroVik.ViewModels.Controls;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;


namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        private sealed partial class EquipmentRowTemplate
        {
            /// <summary>
            /// Each call builds a fresh, unshared element tree, so no view is reused between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var border = new SfBorder();
                // Background and border use the same resource keys, so the 2-unit border matches
                // the fill and only the rounded outline shows.
                border.SetOnAppTheme(SfBorder.BackgroundColorProperty, Resource("BackgroundAlternate-Light"), Resource("BackgroundAlternate-Dark"));
                border.SetValue(SfBorder.BorderWidthProperty, 2.0);
                border.SetOnAppTheme(SfBorder.BorderColorProperty, Resource("BackgroundAlternate-Light"), Resource("BackgroundAlternate-Dark"));
                // A uniform Thickness of 8 rounds all four corners by 8.
                border.SetValue(SfBorder.CornerRadiusProperty, new Thickness(8.0));
                border.SetValue(Layout.PaddingProperty, new Thickness(12.0));
                // Margin (0, 6) gives 6 above and below and none at the sides, so two stacked rows
                // sit 12 apart.
                border.SetValue(View.MarginProperty, new Thickness(0.0, 6.0));

                // Column 0 is fixed at 70 to hold the 34-unit icon centred; column 1 takes all
                // remaining width.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(70.0) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var equipmentImage = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 34.0,
                    HeightRequest = 34.0,
                    Aspect = Aspect.AspectFit
                };
                equipmentImage.SetBinding(Image.SourceProperty, "Image");
                Grid.SetColumn(equipmentImage, 0);
                // The tint colour switches between the light and dark Primary resources as the app
                // theme changes.
                equipmentImage.SetOnAppTheme(TintImageEffect.TintColorProperty, Resource("Primary-Light"), Resource("Primary-Dark"));
                grid.Children.Add(equipmentImage);

                var detailsLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20.0, 0.0)
                };
                // The column is set now, but the layout is added to the grid only after its
                // children are filled.
                Grid.SetColumn(detailsLayout, 1);

                var typeLabel = new Label();
                typeLabel.SetBinding(Label.TextProperty, "Equip_Type");
                // The Small named size is looked up once here, so the label does not follow later
                // changes to the named size.
                typeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeLabel);
                detailsLayout.Children.Add(typeLabel);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Equip_Name");
                // The cast throws if the Heading3 resource is not a Style.
                nameLabel.Style = (Style)Resource("Heading3");
                detailsLayout.Children.Add(nameLabel);

                var locationLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal
                };

                // A fixed file icon rather than a binding, and it has no visibility binding, so
                // the floor icon always shows.
                var floorImage = new Image
                {
                    Source = ImageSource.FromFile("floor"),
                    Margin = new Thickness(0.0, 0.0, 6.0, 0.0)
                };
                floorImage.SetOnAppTheme(TintImageEffect.TintColorProperty, Resource("Primary-Light"), Resource("Primary-Dark"));
                locationLayout.Children.Add(floorImage);

                var floorLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(6.0, 0.0)
                };
                floorLabel.SetBinding(Label.TextProperty, "Floor");
                floorLabel.FontSize = Device.GetNamedSize(NamedSize.Small, floorLabel);
                locationLayout.Children.Add(floorLabel);

                var zoneImage = new Image
                {
                    Source = ImageSource.FromFile("zone"),
                    Margin = new Thickness(6.0, 0.0)
                };
                // The zone icon and label share the IsZoneVisible binding, so they hide and show
                // together while floor stays visible.
                zoneImage.SetBinding(VisualElement.IsVisibleProperty, "IsZoneVisible");
                zoneImage.SetOnAppTheme(TintImageEffect.TintColorProperty, Resource("Primary-Light"), Resource("Primary-Dark"));
                locationLayout.Children.Add(zoneImage);

                var zoneLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                zoneLabel.SetBinding(Label.TextProperty, "Meta_Loc_Zone");
                zoneLabel.SetBinding(VisualElement.IsVisibleProperty, "IsZoneVisible");
                zoneLabel.FontSize = Device.GetNamedSize(NamedSize.Small, zoneLabel);
                locationLayout.Children.Add(zoneLabel);

                detailsLayout.Children.Add(locationLayout);
                grid.Children.Add(detailsLayout);

                border.Content = grid;

                var cell = new ViewCell
                {
                    View = border
                };
                return cell;
            }

            /// <summary>
            /// Looks up a key in Application.Current.Resources; the indexer throws if the key is
            /// missing, and Application.Current must already be set.
            /// </summary>
            private static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
