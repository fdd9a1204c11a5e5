using SelroVik.Interface;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
    public partial class SearchResultsPage : ContentPage
    {
    }
}
