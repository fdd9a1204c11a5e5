/*
 * Content page with XAML compiled at build time; its constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages { 
    
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DEBUGHtmlPage : ContentPage
	{
        public DEBUGHtmlPage ()
		{
			InitializeComponent ();
		}
    }
}
