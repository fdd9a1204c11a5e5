using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SelroVik.ViewModels.Wizard
{
    /// <summary>
    /// Adds an account: the API code is typed or scanned, checked with the server's heartbeat and
    /// stored as a new subscription, which the app then signs in to.
    /// </summary>
    public class FirstSetupViewModel : ReactiveViewModel
    {
        readonly SubscriptionViewModel _subscription;

        [Reactive] public string Code { get; set; }
        [Reactive] public bool IsCodeInvalid { get; set; }

        /// <summary>
        /// True when the page was opened over another page (adding an account, changing server),
        /// which Close returns to.
        /// </summary>
        public bool IsClosable { get; }

        /// <summary>
        /// Takes the code to check; without one (the keyboard's Go key) it checks Code.
        /// </summary>
        public ReactiveCommand<string, Unit> CommitCode { get; }
        public ReactiveCommand<Unit, Unit> ScanCode { get; }
        public ReactiveCommand<Unit, Unit> Close { get; }

        public FirstSetupViewModel(SubscriptionViewModel subscription, bool isClosable)
        {
            _subscription = subscription;
            IsClosable = isClosable;

            CommitCode = ReactiveCommand.CreateFromTask<string>(CommitCodeAsync);
            ScanCode = ReactiveCommand.CreateFromTask(ScanCodeAsync);
            Close = ReactiveCommand.CreateFromTask(async () => { await Application.Current.MainPage.Navigation.PopModalAsync(); }, Observable.Return(isClosable));
        }

        async Task CommitCodeAsync(string code)
        {
            code = (code ?? Code)?.Trim();
            IsCodeInvalid = false;
            if (string.IsNullOrEmpty(code))
            {
                IsCodeInvalid = true;
                return;
            }

            var heartBeat = await IBSSAPIService.HeartBeat(code);
            if (!heartBeat.IsSuccessful)
            {
                IsCodeInvalid = true;
                // The check made the code the client's current one; the account in use keeps its own.
                if (App.LastAPICode != null)
                    IBSSAPIService.ApiCode = App.LastAPICode;
                return;
            }

            _subscription.ApiCode = code;
            _subscription.Name = code;
            await App.Database.CreateSubscriptionAsync(_subscription.Entity);
            App.Subscriptions.Add(_subscription);
            await App.ChangeSubscription(_subscription);
        }

        /// <summary>
        /// Shows the camera over the page; the first QR code it reads is taken as the code.
        /// </summary>
        async Task ScanCodeAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            var scanner = new ZXingScannerView
            {
                Options = new MobileBarcodeScanningOptions { TryHarder = true, PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE } }
            };
            scanner.OnScanResult += result => Device.BeginInvokeOnMainThread(async () =>
            {
                scanner.IsScanning = false;
                await navigation.PopModalAsync();
                Code = result.Text;
                CommitCode.Execute(result.Text).Subscribe();
            });

            await navigation.PushModalAsync(new ContentPage { Content = scanner });
            scanner.IsScanning = true;
        }
    }
}
