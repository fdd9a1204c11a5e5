/*
 * Code-behind for a debug page whose layout comes from compiled XAML loaded in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DEBUGTypographyPage : ContentPage
    {
        public DEBUGTypographyPage()
        {
            InitializeComponent();
        }
    }
}
