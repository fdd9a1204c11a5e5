/*
 * Code-behind for a ReactiveUI content page typed to SearchColleagueBookingViewModel; the
 * constructor loads the compiled XAML, then registers two list-view item templates under string
 * keys.
 */
using SelroVik.ViewModels.Search;
using SelroVik.Interface;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfListView.XForms;
using SelroVik.Controls.Behaviors;
using SelroVik.Behaviors;

namespace SelroVik.Pages.Search
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchColleagueBookingPage : ReactiveUI.XamForms.ReactiveContentPage<SearchColleagueBookingViewModel>
	{
		public SearchColleagueBookingPage()
		{
			InitializeComponent();

			// Each key is paired with a lambda, so a new template object is built each time that
			// lambda is invoked, not once here.
			RegisterResource("SearchView_Colleagues_LVDefaultTemplate", () => new SelroVik.Templates.SearchView_Colleagues_LVDefaultTemplate());
			RegisterResource("PeopleSearchView_Colleagues_LVDefaultTemplate", () => new SelroVik.Templates.PeopleSearchView_Colleagues_LVDefaultTemplate());
		}
	}
}
