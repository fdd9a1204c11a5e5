/*
 * Code-behind for a content page whose whole layout is declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DEBUGCalcEnginePage : ContentPage
    {
        public DEBUGCalcEnginePage ()
		{
			InitializeComponent ();
		}
	}
}
