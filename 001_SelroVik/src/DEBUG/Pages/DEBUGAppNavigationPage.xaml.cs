/*
 * Code-behind for a compiled-XAML page whose constructor only builds its layout from the markup.
 */
using AiForms.Renderers;
using SelroVik.DEBUG.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DEBUGAppNavigationPage : ContentPage
    {
        public DEBUGAppNavigationPage()
        {
            // Creates the markup's controls, so code using them must follow this call.
            InitializeComponent();
        }
    }
}
