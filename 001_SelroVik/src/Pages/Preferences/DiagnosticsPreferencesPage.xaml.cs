/*
 * Connects the diagnostics preferences page to its view model: on each activation it binds a
 * logging switch both ways and a cell to a command, then drops both bindings on deactivation.
 */
using System.Reactive.Disposables;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Preferences;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace SelroVik.Pages.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosticsPreferencesPage : ReactiveContentPage<DiagnosticsPreferencesViewModel>
    {
        public DiagnosticsPreferencesPage()
        {
            InitializeComponent();
		    ViewModel = new DiagnosticsPreferencesViewModel(null);
            // The bindings live inside WhenActivated, so DisposeWith releases them when the page
            // deactivates and revisits start fresh.
            this.WhenActivated(disposables =>
            {
                this.Bind(ViewModel, vm => vm.EnableLogging, vm => vm.EnableLoggingCell.On)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.ShowPerformanceTestPage, vm => vm.RunPreformanceTestCell)
                    .DisposeWith(disposables);
            });
        }
    }
}
