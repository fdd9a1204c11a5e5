/*
 * Builds the first-setup wizard page where a subscription code is typed or scanned, wiring its
 * entry field, error indicators and buttons to a view model created in the constructor. Every
 * binding is made on activation and disposed with the activation's disposables, so it lives only
 * while the page is active.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Wizard;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace SelroVik.Pages.Wizard
{
    public partial class FirstSetupPage : ReactiveContentPage<FirstSetupViewModel>
    {
        public FirstSetupPage(bool isClosable = false)
        {
            InitializeComponent();
            // The isClosable flag passes through to the view model, whose IsClosable then drives
            // whether the close button is visible.
            ViewModel = new FirstSetupViewModel(new SubscriptionViewModel(), isClosable);

            this.WhenActivated(disposables =>
            {
                // IsCodeInvalid drives both this error state and the error border's visibility.
                this.OneWayBind(ViewModel, vm => vm.IsCodeInvalid, v => v.CodeEntryLayout.HasError)
                    .DisposeWith(disposables);

                this.Bind(ViewModel, vm => vm.Code, v => v.CodeEntry.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.CommitCode, v => v.CodeEntry.ReturnCommand)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsCodeInvalid, v => v.ErrorBorder.IsVisible)
                    .DisposeWith(disposables);

                // Pressing the button passes the current Code as the command parameter; the
                // entry's return key runs the same command.
                this.BindCommand(ViewModel, vm => vm.CommitCode, v => v.CommitButton, vm => vm.Code)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.ScanCode, v => v.ScanCodeButton)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.Close, v => v.CloseButton)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.IsClosable, v => v.CloseButton.IsVisible)
                    .DisposeWith(disposables);
            });
        }
    }
}
