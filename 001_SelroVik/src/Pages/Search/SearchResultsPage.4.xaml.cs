/*
 * Declares the search results page that Shell navigation opens, mapping seventeen query keys onto
 * page properties, some under different names (for example "available" to OnlyAvailable, "map" to
 * IsMapView); Shell assigns these properties as strings from the navigation URI.
 */
using SelroVik.Data;
using SelroVik.ViewModels.Search;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using xfc = Syncfusion.XForms.Buttons;

namespace SelroVik.Pages.Search
{
    [QueryProperty(nameof(SearchType), "searchtype")]
    [QueryProperty(nameof(SpaceType), "spacetype")]
    [QueryProperty(nameof(WorkType), "worktype")]
    [QueryProperty(nameof(Floor), "floor")]
    [QueryProperty(nameof(Zone), "zone")]
    [QueryProperty(nameof(MinCapacity), "mincapacity")]
    [QueryProperty(nameof(Temperature), "temperature")]
    [QueryProperty(nameof(Noise), "noise")]
    [QueryProperty(nameof(Date), "date")]
    [QueryProperty(nameof(StartTime), "starttime")]
    [QueryProperty(nameof(EndTime), "endtime")]
    [QueryProperty(nameof(AnyDate), "anydate")]
    [QueryProperty(nameof(OnlyAvailable), "available")]
    [QueryProperty(nameof(NeedCatering), "catering")]
    [QueryProperty(nameof(NeedAV), "av")]
    [QueryProperty(nameof(IsMapView), "map")]
    [QueryProperty(nameof(All), "all")]
    public partial class SearchResultsPage : ContentPage
    {
        /// <summary>
        /// Does no work beyond building the page.
        /// </summary>
        public SearchResultsPage()
        {
            // Loads the XAML layout; named elements stay null until this has run.
            InitializeComponent();
        }
    }
}
