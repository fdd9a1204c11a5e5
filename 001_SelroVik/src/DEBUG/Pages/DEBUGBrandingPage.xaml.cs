/*
 * Xamarin.Forms page code-behind whose constructor just loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AiForms.Renderers;

namespace SelroVik.DEBUG.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DEBUGBrandingPage : ContentPage
    {
        public DEBUGBrandingPage()
        {
            // Builds the page's controls from its XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
