/*
 * Shows a visitor check-in page, either bound to a view model passed to its constructor or loaded
 * when it appears from the visitor id in the "id" query parameter. Loading uses the last selected
 * building; a failed request shows an error and a missing visitor shows an alert, and both return
 * to the root page.
 */
using SelroVik.Pages.Popups;
using SelroVik.ViewModels.Visitors;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZallaRa.Services;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.Pages.Visitors
{
    [QueryProperty(nameof(VisitorId), "id")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckinVisitorPage : ContentPage
    {
        string _visitorId;
        public string VisitorId
        {
            get { return _visitorId; }
            set { _visitorId = value; }
        }

        public CheckinVisitorPage()
        {
            InitializeComponent();
        }
        public CheckinVisitorPage(VisitorViewModel vm) : this()
        {
            BindingContext = vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A view model set by the constructor or by an earlier appearance skips the fetch, so
            // the visitor loads once.
            if (BindingContext != null) return;
            ResponseModel<VisitModel> response = null;
            // With an empty id no request is made, response stays null, and the not-found branch
            // below runs.
            if (!string.IsNullOrEmpty(VisitorId))
                response = await IBSSAPIService.GetVisitorAsync(App.LastSelectedBuildingId, VisitorId);
            if (response != null && !response.IsSuccessful)
            {
                await App.HandleError(response, PopupType.Warning);
                await Shell.Current.Navigation.PopToRootAsync();
                return;
            }
            // This also catches a successful response that carries no model.
            if (response?.Model == null)
            {
                await DisplayAlert("Visitor Not Found", "We are unable to find specified visitor.", AppResources.OK);
                await Shell.Current.Navigation.PopToRootAsync();
                return;
            }
            BindingContext = new VisitorViewModel(response.Model);
        }
    }
}
