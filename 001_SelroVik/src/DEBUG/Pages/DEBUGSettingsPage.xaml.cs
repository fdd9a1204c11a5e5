/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DEBUGSettingsPage : ContentPage
    {
        public DEBUGSettingsPage()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
