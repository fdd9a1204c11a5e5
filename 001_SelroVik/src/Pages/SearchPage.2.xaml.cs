using SelroVik.Data;
using SelroVik.Interface;
using SelroVik.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages
{
    [QueryProperty(nameof(SelectedTab), "tab")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ReactiveContentView<SearchViewModel>, ITabPage
    {
        public SearchPage()
        {
            InitializeComponent();
            // InitializeComponent must run first so the named XAML controls exist before the list
            // view and bindings are set up.
            initListView();
            initBindings();
        }

        /// <summary>
        /// Allow the tab selection to be passed in to the viewmodel
        /// </summary>
        /// <param name="value"></param>
        public void SetSelectedTabIndex(int value)
        {
            // Without a view model the call is ignored, so neither tab changes.
            if (ViewModel != null)
            {
                ViewModel.SelectedIndex = value;
                TabView.SelectedIndex = value;
            }
        }


        /// <summary>
        /// Allow the url query parameter for the selected tab to be passed in to the viewmodel
        /// </summary>
        public string SelectedTab
        {
            // Shell sets this from the "tab" query parameter.
            set
            {
                ViewModel.SelectedTab = value;
            }
        }
    }
}
