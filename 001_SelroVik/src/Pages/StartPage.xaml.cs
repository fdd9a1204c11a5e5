/*
 * Defines a start page whose constructor only loads its XAML-declared layout.
 */
using Xamarin.Forms;

namespace SelroVik.Pages
{
    public partial class StartPage : ContentPage
    {
        public StartPage()
        {
            InitializeComponent();
        }
    }
}
