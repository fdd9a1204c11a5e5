/*
 * Code-behind for a data template whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Search
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PeopleSearchCellTemplate : DataTemplate
	{
		public PeopleSearchCellTemplate ()
		{
			// Builds the template from its XAML markup.
			InitializeComponent ();
		}
	}
}
