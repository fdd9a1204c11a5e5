/*
 * Partial Xamarin.Forms page; Shell navigation copies the query parameters sp and eq into its
 * SpaceId and EquipmentId properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZallaRa.Models;
using SelroVik.Data.Queries;
using ZallaRa;
using SelroVik.Pages.GenericPages;
using ZallaRa.Services;

namespace SelroVik.Pages.Faults
{
	[QueryProperty(nameof(SpaceId), "sp")]
	[QueryProperty(nameof(EquipmentId), "eq")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportFaultTypePage : ContentPage
	{
		public ReportFaultTypePage()
		{
			// Builds the compiled XAML layout so its named controls exist before anything uses
			// them.
			InitializeComponent();
		}
	}
}
