/*
 * Login screen that builds its LoginViewModel from the given subscription, tries a login whenever
 * the page appears, and lets callers toggle the service provider field's visibility.
 */
using SelroVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage(SubscriptionViewModel subscription)
        {
            InitializeComponent();
            BindingContext = new LoginViewModel(subscription);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not just the first one.
            await ((LoginViewModel) BindingContext).TryLogin();
        }
        public void SetServiceProvider(bool enabled)
        {
            ((LoginViewModel) BindingContext).IsServiceProviderVisible = enabled;
        }
    }
}
