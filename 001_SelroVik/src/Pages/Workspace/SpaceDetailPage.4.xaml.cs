/*
 * Shell navigation sets SpaceId, Location and IsFromSearch on this compiled-XAML page from the
 * query keys sp, loc and fromsearch.
 */
using SelroVik.ViewModels.Spaces;
using ZallaRa;
using ZallaRa.Models;
using ZallaRa.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty("SpaceId", "sp")]
    [QueryProperty("Location", "loc")]
    [QueryProperty("IsFromSearch", "fromsearch")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpaceDetailPage : ContentPage
    {
        public SpaceDetailPage()
        {
            // Builds the XAML-defined controls, which nothing can use before this call.
            InitializeComponent();
        }
    }
}
