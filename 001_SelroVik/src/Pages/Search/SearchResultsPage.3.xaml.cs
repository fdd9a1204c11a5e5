/*
 * Takes search criteria from Shell navigation query parameters: each QueryProperty attribute binds
 * a query key, such as "spacetype" or "map", to a property, which Shell assigns when the page is
 * navigated to. The setters are public so Shell can assign them, while the getters stay private to
 * the page.
 */
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
    [QueryProperty("SearchType", "searchtype")]
    [QueryProperty("SpaceType", "spacetype")]
    [QueryProperty("WorkType", "worktype")]
    [QueryProperty("Floor", "floor")]
    [QueryProperty("Zone", "zone")]
    [QueryProperty("MinCapacity", "mincapacity")]
    [QueryProperty("Temperature", "temperature")]
    [QueryProperty("Noise", "noise")]
    [QueryProperty("Date", "date")]
    [QueryProperty("StartTime", "starttime")]
    [QueryProperty("EndTime", "endtime")]
    [QueryProperty("AnyDate", "anydate")]
    [QueryProperty("OnlyAvailable", "available")]
    [QueryProperty("NeedCatering", "catering")]
    [QueryProperty("NeedAV", "av")]
    [QueryProperty("IsMapView", "map")]
    [QueryProperty("All", "all")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultsPage : ContentPage
    {
        /// <summary>
        /// Values arrive as raw strings; a key absent from the route is never assigned, so its
        /// property stays null.
        /// </summary>
        public string SpaceType { private get; set; }
        public string Floor { private get; set; }
        public string Zone { private get; set; }
        public string StartTime { private get; set; }
        public string EndTime { private get; set; }
        /// <summary>
        /// Bound to the "map" key and kept as a string rather than a bool.
        /// </summary>
        public string IsMapView { private get; set; }
    }
}
