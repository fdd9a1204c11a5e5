/*
 * Builds a heading label template for choosing buildings, with its text bound through a
 * translation extension and its style looked up by key in the view's resources first, then the
 * application's.
 */
using SelroVik.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// NavigationMenuView.xaml の相互作用ロジック
    /// </summary>
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        /// <summary>
        /// The getter returns a new DataTemplate on each access.
        /// </summary>
        private DataTemplate SelectBuildingsHeaderTemplate => new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "SelectABuildings" }.ProvideValue(null));
            // If "Heading2" is not found this is null, and the label keeps its default style.
            label.Style = FindStyle("Heading2");
            label.FontSize = 26;
            label.Margin = new Thickness(24, 0);
            return label;
        });

        private Style FindStyle(string key)
        {
            // View resources win over application resources; a non-Style value under the key
            // returns null without checking the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            return null;
        }
    }
}
