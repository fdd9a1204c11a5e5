using System;
using System.Reactive.Disposables;
using SelroVik.ViewModels;
using ZallaRa.Resources;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace SelroVik.Pages.Wizard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MaintenancePage
    {
        public MaintenancePage(SubscriptionViewModel subscription, string apiCode)
        {
            // InitializeComponent must run first because it assigns the named XAML elements, such
            // as ExpectedLabel, that the next lines use.
            InitializeComponent ();
            ViewModel = new MaintenanceViewModel(subscription, apiCode);
            // The estimate is computed once here and never refreshed: a page built at 14:03 shows
            // 14:08, formatted with the current culture's short time pattern.
            ExpectedLabel.Text = string.Format(AppResources.Maintenance_ExpectedToBeBack, DateTime.Now.AddMinutes(5).ToShortTimeString());

            // Bindings are created on each activation and disposed on deactivation, so repeated
            // appearances never stack duplicate command bindings.
            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.TryAgain, v => v.TryAgainButton)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.ChangeServer, v => v.ChangeServerButton)
                    .DisposeWith(disposables);
            });
        }
    }
}
