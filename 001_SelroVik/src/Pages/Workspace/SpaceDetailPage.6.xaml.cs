/*
 * Declares a Shell content page whose SpaceId, Location and IsFromSearch properties are filled
 * from the "sp", "loc" and "fromsearch" navigation query parameters, with its layout compiled from
 * XAML.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Converters;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Splat;

using Sharpnado.Tabs;

using Task = System.Threading.Tasks.Task;

using SelroVik.Services;
using SelroVik.ViewModels.Tasks;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Lockers;
using SelroVik.Views.NavigationBar;

namespace SelroVik.Pages.Workspace
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty(nameof(SpaceId), "sp")]
	[QueryProperty(nameof(Location), "loc")]
	[QueryProperty(nameof(IsFromSearch), "fromsearch")]
	public partial class SpaceDetailPage : ContentPage
	{

		public SpaceDetailPage()
		{
			// Builds the XAML view tree; named elements are null until this returns.
			InitializeComponent();
		}

	}

}
