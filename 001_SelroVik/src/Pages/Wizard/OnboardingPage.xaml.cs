/*
 * Shows an onboarding carousel: the page builds its own view model and, while active, fills the
 * carousel with its items and keeps the carousel position and selected index in step.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Wizard;
using ReactiveUI.XamForms;
using ReactiveUI;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace SelroVik.Pages.Wizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage : ReactiveContentPage<OnboardingViewModel>
    {
        public OnboardingPage()
        {
            InitializeComponent();

            ViewModel = new OnboardingViewModel();

            // Bindings are made on activation and disposed on deactivation.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel,
                        vm => vm.Items,
                        v => v.CarouselView.ItemsSource)
                    .DisposeWith(disposables);

                // Two-way, so swiping updates SelectedIndex and setting SelectedIndex moves the
                // carousel.
                this.Bind(ViewModel,
                        vm => vm.SelectedIndex,
                        v => v.CarouselView.Position)
                    .DisposeWith(disposables);
            });
        }
    }
}
