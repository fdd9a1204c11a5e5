/*
 * Page for reporting a fault type: query parameters sp and eq fill SpaceId and EquipmentId, and
 * the constructor builds the XAML tree, attaches a FaultsViewModel, then binds the navigation
 * bar's button colour to its IconColor.
 */
using SelroVik.Constants;
using SelroVik.ViewModels.Base;
using SelroVik.ViewModels.Faults;
using SelroVik.Views.NavigationBar;
using ZallaRa.Models;
using ZallaRa.Services;
using System.Reactive;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Faults
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty(nameof(SpaceId), "sp")]
	[QueryProperty(nameof(EquipmentId), "eq")]
	public partial class ReportFaultTypePage : ContentPage
	{
        public ReportFaultTypePage()
		{
			// Must run first, because it assigns the navigationBar field that the binding below
			// uses.
			InitializeComponent();

            BindingContext = new FaultsViewModel(DialogService, NavigationService, MessageService, FaultsService);

            navigationBar.SetBinding(CustomNavigationBar.ButtonColorProperty, nameof(FaultsViewModel.IconColor));
        }
    }
}
