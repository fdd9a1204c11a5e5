/*
 * Builds, in code, the menu row for adding an account: a two-column grid with a theme-tinted "add"
 * icon on the left and a caption on the right. Tapping anywhere on the row runs AddAccountCommand
 * from the binding context the grid inherits.
 */
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;
using ReactiveUI.XamForms;

using Splat;
using SelroVik.ViewModels;
using Sharpnado.Tabs;
using Syncfusion.XForms.Border;
using SelroVik.Services;
using System.Reactive.Subjects;
using Syncfusion.XForms.Buttons;
using Syncfusion.DataSource;
using SelroVik.Data;
using SelroVik.Effects;
using Xamarin.CommunityToolkit.Extensions;

namespace SelroVik.Views
{
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        private Grid CreateAddAccountItem()
        {
            var grid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, *"),
                Margin = new Thickness(35d, 5d)
            };

            var tap = new TapGestureRecognizer();
            // The binding names only a path, so it resolves against the inherited BindingContext.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "AddAccountCommand");
            grid.GestureRecognizers.Add(tap);

            var icon = new Image
            {
                Source = "add",
                HeightRequest = 26d,
                WidthRequest = 26d,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The tint follows the app theme, switching between the two resources for light and
            // dark.
            icon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
            grid.Children.Add(icon);

            var label = new Label
            {
                Style = (Style)FindResource("Paragraph"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(label, 0);
            // Column 1 puts the caption right of the icon, which stays in column 0 by default.
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "AddAccount" }.ProvideValue(null));
            grid.Children.Add(label);

            return grid;
        }
    }
}
