/*
 * Data template whose layout comes from its paired XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using SelroVik.ViewModels;

namespace SelroVik.Templates.Cards
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchShortcutCardTemplate : DataTemplate
	{
		public SearchShortcutCardTemplate()
		{
			// Loads that XAML into this template, so without this call it would create no content.
			InitializeComponent ();
		}
	}
}
