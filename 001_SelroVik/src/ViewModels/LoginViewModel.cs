using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Wizard;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// Signs the user in to one account: the email first, then the identity provider that the API
    /// names for it (SharedAuthService.LoginUser).
    /// </summary>
    public class LoginViewModel : ReactiveViewModel
    {
        readonly SubscriptionViewModel _subscription;

        [Reactive] public string Username { get; set; }
        [Reactive] public string Password { get; set; }
        [Reactive] public bool ShowPassword { get; set; }
        [Reactive] public bool IsServiceProviderVisible { get; set; }
        [Reactive] public bool AreCredentialsInvalid { get; set; }
        [Reactive] public bool IsBusy { get; set; }

        public ReactiveCommand<Unit, Unit> NextCommand { get; }
        public ReactiveCommand<Unit, Unit> LoginCommand { get; }
        public ReactiveCommand<Unit, Unit> LoginProviderCommand { get; }
        public ReactiveCommand<Unit, Unit> SignupCommand { get; }
        public ReactiveCommand<Unit, Unit> ChangeServerCommand { get; }

        public LoginViewModel(SubscriptionViewModel subscription)
        {
            _subscription = subscription;
            Username = subscription.Username;

            var notBusy = this.WhenAnyValue(x => x.IsBusy).Select(busy => !busy);
            // The account's provider takes the credentials (and creates the account), so every
            // sign-in button goes to it.
            NextCommand = ReactiveCommand.CreateFromTask(() => SignIn(false), notBusy);
            LoginCommand = ReactiveCommand.CreateFromTask(() => SignIn(false), notBusy);
            LoginProviderCommand = ReactiveCommand.CreateFromTask(() => SignIn(false), notBusy);
            SignupCommand = ReactiveCommand.CreateFromTask(() => SignIn(false), notBusy);
            ChangeServerCommand = ReactiveCommand.CreateFromTask(() => Application.Current.MainPage.Navigation.PushModalAsync(new FirstSetupPage(true)), notBusy);
        }

        /// <summary>
        /// Signs in silently when the account has been signed in before and has not signed out.
        /// </summary>
        public async Task TryLogin()
        {
            if (IsBusy || string.IsNullOrEmpty(_subscription.Entity.Token))
                return;
            await SignIn(true);
        }

        async Task SignIn(bool isSilent)
        {
            AreCredentialsInvalid = false;
            if (string.IsNullOrWhiteSpace(Username))
            {
                AreCredentialsInvalid = !isSilent;
                return;
            }

            IsBusy = true;
            try
            {
                // The shared service keeps one provider refresh token; this account's own goes in
                // first, so switching accounts never signs in with another account's session.
                await SecureStorage.SetAsync("OktaRefreshToken", _subscription.Entity.RefreshToken ?? string.Empty);
                var user = await App.AuthService.LoginUser(_subscription.ApiCode, Username.Trim(), isSilent);
                if (user != null)
                {
                    await App.SignedIn(user);
                    return;
                }
                AreCredentialsInvalid = !isSilent;
            }
            catch (Exception e)
            {
                Errors.Log(e);
                AreCredentialsInvalid = !isSilent;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
