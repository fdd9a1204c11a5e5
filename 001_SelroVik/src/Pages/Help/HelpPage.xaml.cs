/*
 * Code-behind for a Xamarin.Forms page whose view is declared in XAML.
 */
using Xamarin.Forms;

namespace SelroVik.Pages.Help
{
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            // Builds the XAML-declared view; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
