/*
 * Page that builds its own view model and, while active, lists that view model's Tests and runs
 * RunTests from the run button.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Preferences;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace SelroVik.Pages.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosticsPerformanceTestPage : ReactiveContentPage<DiagnosticsPerformanceTestViewModel>
    {
        public DiagnosticsPerformanceTestPage()
        {
            InitializeComponent();

            ViewModel = new DiagnosticsPerformanceTestViewModel();

            // Both bindings are disposed with the activation scope, so they end on deactivation
            // and are rebuilt on each activation.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Tests, v => v.TestsListView.ItemsSource).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.RunTests, v => v.RunButton).DisposeWith(disposables);
            });
        }
    }
}
