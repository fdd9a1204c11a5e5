/*
 * Shows the search categories as a list in a tab identified by the key "menu". While the view is
 * active, it binds the view model's categories to the list and keeps the selected item in step
 * with SelectedCategory in both directions.
 */
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZallaRa;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.ListView.XForms;
using System.Reactive.Linq;
using SelroVik.Interface;
using SelroVik.ViewModels.Search;

namespace SelroVik.Pages.Search
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchMenuView : ReactiveContentView<SearchMenuViewModel>, ITab
	{
		public string Key => "menu";
		

		public SearchMenuView()
		{
			InitializeComponent();
			// Each view builds its own view model instead of being given one.
			ViewModel = new SearchMenuViewModel();
			
			this.WhenActivated(
				disposables =>
				{
					this.OneWayBind(ViewModel, vm => vm.Categories, x => x.SearchButtonsList.ItemsSource).DisposeWith(disposables);
					this.Bind(ViewModel, vm => vm.SelectedCategory, x => x.SearchButtonsList.SelectedItem).DisposeWith(disposables);
				});
		}

		/// <summary>
		/// Clearing the list selection also sets SelectedCategory to null through the two-way
		/// binding.
		/// </summary>
		private void SearchButtonsList_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
		{
			//clear the selection
			if (SearchButtonsList.SelectedItem != null)
				SearchButtonsList.SelectedItem = null;
		}
	}
}
