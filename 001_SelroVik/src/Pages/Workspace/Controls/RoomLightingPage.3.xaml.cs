/*
 * Builds the page from its compiled XAML, then gives its navigation bar a reference back to this
 * page as its parent.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomLightingPage : ContentPage
    {
        public RoomLightingPage()
        {
            InitializeComponent();

            navigationBar.ParentPage = this;
        }
    }
}
