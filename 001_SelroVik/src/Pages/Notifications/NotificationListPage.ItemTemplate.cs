/*
 * Builds the template for group header rows in a list. Each header is a grid whose background
 * follows the light or dark app theme, holding one small label bound to the group's key, all
 * wrapped in a 30-unit-high cell.
 */
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.XForms.Buttons;
using SelroVik.Data;
using SelroVik.Services;
using SelroVik.ViewModels.Notifications;
using SelroVik.Views.NavigationBar;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Notifications
{
    /// <summary>
    /// The NotificationPage
    /// </summary>
    public partial class NotificationListPage : ContentPage
    {
        /// <summary>
        /// Creates the group header template.
        /// </summary>
        /// <returns>The group header template.</returns>
        private DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs for every header the template creates, so each header gets
            // its own grid and label.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Looks up both theme colors from the application's resources, so those keys must
                // exist and hold Color values.
                grid.SetAppThemeColor(Grid.BackgroundColorProperty, (Color)Application.Current.Resources["Background-Light"], (Color)Application.Current.Resources["Background-Dark"]);
                var label = new Label();
                label.Style = (Style)Application.Current.Resources["PreTitle"];
                // The path is resolved against each cell's binding context, so the header shows
                // that group's Key value.
                label.SetBinding(Label.TextProperty, new Binding() { Path = "Key" });
                // Set after the style, so this size overrides any font size in PreTitle.
                label.FontSize = 10;
                label.VerticalOptions = LayoutOptions.Center;
                label.Margin = new Thickness( 10);
                grid.Children.Add(label);
                return new ViewCell() { View = grid, Height = 30};
            });
        }
    }
}
