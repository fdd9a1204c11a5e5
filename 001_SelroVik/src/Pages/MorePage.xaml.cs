/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels;

namespace SelroVik.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage
    {
        public MorePage()
        {
            // Builds the page's controls from its XAML; the controls are not there before this
            // call.
            InitializeComponent();
        }
    }
}
