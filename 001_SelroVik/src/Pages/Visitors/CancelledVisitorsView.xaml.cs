/*
 * Shows cancelled visitors, and tapping one hands it to the bound view model's amend command.
 */
using System.Linq;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Visitors;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CancelledVisitorsView : ContentView
{
	public CancelledVisitorsView()
	{
		InitializeComponent();
	}

	private void VisitorSelected(object sender, ItemSelectionChangedEventArgs e)
	{
		var visitor = e.AddedItems.FirstOrDefault();

		if (visitor != null)
		{
			((ViewModels.Visitors.VisitorsViewModel)BindingContext).AmendVisitorCommand.Execute(visitor);
			// Clearing the selection afterwards lets the same visitor be tapped again to reopen
			// amendment.
			listview.SelectedItems.Clear();
		}
	}
}
