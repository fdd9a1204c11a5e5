using System.Linq;
using SelroVik.Views.NavigationBar;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace.Controls
{
    /// <summary>
    /// The named navigation bar and the scene cards of RoomLightingPage's code-built InitializeComponent.
    /// </summary>
    public partial class RoomLightingPage
    {
        private CustomNavigationBar navigationBar;

        private object LoadSceneItemTemplate() => new ub().LoadDataTemplate();

        /// <summary>
        /// The scene card with its bottom strip in the accent colour.
        /// </summary>
        private object LoadSelectedSceneItemTemplate()
        {
            var cell = (ViewCell)new ub().LoadDataTemplate();
            var strip = ((Grid)((SfCardView)cell.View).Content).Children.OfType<BoxView>().First();
            strip.SetOnAppTheme<object>(BackgroundColorProperty, Resource("Accent-Light"), Resource("Accent-Dark"));
            return cell;
        }
    }
}
