/*
 * Code-behind page whose constructor only builds the layout defined in its XAML.
 */
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages {
	public partial class DEBUGControlsPage : ContentPage
	{
        public DEBUGControlsPage ()
		{
			InitializeComponent ();
		}
    }
    
}
