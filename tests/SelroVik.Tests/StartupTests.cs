/*
 * Walks the app's launch and account flows end to end, checking both the screens and the stored
 * state. The tests read or clear the stored subscriptions through SQLiteLocalDatabase. They change
 * the test server's store (token expiry, refresh tokens, identity providers) to provoke failures.
 * Relaunch finishes the activity, pumps pending work and starts a new one with a main intent, so
 * the startup path runs again. The constructor does not sign in; tests that need a session call
 * SignIn or SignOut, which signs in first.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Newtonsoft.Json.Linq;
using SelroVik.Data;
using SelroVik.Pages.Login;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Wizard;
using SelroVik.Services;
using Xunit;
using ZallaRa.Resources;
using ZallaRa.Services;
using static SelroVik.Tests.AppFixture;

namespace SelroVik.Tests
{
    /// <summary>
    /// From launch to the home tab: the introduction, first setup, sign-in, signing out and the silent sign-in of
    /// the next launch.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class StartupTests
    {
        private readonly AppFixture _app;
        /// <summary>
        /// Used to clear or inspect the subscriptions that first setup and sign-in save.
        /// </summary>
        private readonly SQLiteLocalDatabase _db = new SQLiteLocalDatabase();

        public StartupTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>Closes the app and starts it again from its icon, as a person does.</summary>
        private void Relaunch()
        {
            // Finish runs on the UI thread, and Pump lets the close complete before the next
            // launch begins.
            Ui(() => _app.Activity.Finish());
            Pump();
            _app.Launch(new Intent(Intent.ActionMain));
        }

        private void SignOut()
        {
            _app.SignIn();
            // The task LogOut returns is discarded; the tests see it finish by waiting for the
            // sign-in page.
            Ui(() => _ = _app.App.LogOut(false));
            WaitForPage<LoginPage>();
        }

        [Fact]
        public async Task AFreshInstallIsSetUpAndSignedInAndTheNextLaunchSignsInSilently()
        {
            // With no subscriptions left, the relaunch behaves like a fresh install and starts at
            // the introduction.
            await _db.DeleteAllSubscriptions();
            Relaunch();
            WaitForPage<OnboardingPage>();
            Tap(AppResources.Continue);
            WaitForPage<FirstSetupPage>();
            // The server's API code names the tenant at first setup; sign-in then takes the
            // fixture's username.
            Type(_app.Server.ApiCode);
            Tap(AppResources.Continue);
            WaitForPage<LoginPage>();
            Type(Me);
            Tap(AppResources.Login_Next);
            // The flow is complete only once the shell is the main page and building 10 is
            // selected.
            WaitFor(() => _app.App.MainPage is AppShell && BuildingService.Instance.SelectedBuilding?.BuildingId == 10, "the home tab");

            // Exactly one subscription must be saved, holding the code and the username, with
            // FirstTimeLogin cleared.
            var account = Assert.Single(await _db.ReadAllSubscriptionsAsync());
            Assert.Equal(_app.Server.ApiCode, account.ApiCode);
            Assert.Equal(Me, account.Username);
            Assert.False(account.FirstTimeLogin);

            // The second launch must reach the shell as the same user without any typing, and it
            // must have stored 10 as the last building.
            Relaunch();
            WaitFor(() => _app.App.MainPage is AppShell && App.User?.Username == Me, "the silent sign-in");
            Assert.Equal(10, (await _db.ReadSubscriptionAsync(account.Id)).LastSelectedBuildingId);
        }

        [Fact]
        public async Task AnUnknownApiCodeShowsTheErrorAndTheAccountInUseStays()
        {
            _app.SignIn();
            // First setup is pushed modally over the signed-in shell, and no error may show before
            // anything is entered.
            Ui(() => _ = _app.App.MainPage.Navigation.PushModalAsync(new FirstSetupPage(true)));
            WaitForPage<FirstSetupPage>();
            Assert.DoesNotContain(AppResources.FirstSetup_ErrorDescription, Screen);

            Type("no-such-tenant");
            Tap(AppResources.Continue);
            WaitFor(() => Screen.Contains(AppResources.FirstSetup_ErrorDescription), "the error");
            // Cancel must close the modal and leave the signed-in account as it was: still one
            // subscription and the same API code.
            Tap(AppResources.Cancel);

            WaitFor(() => _app.App.MainPage.Navigation.ModalStack.Count == 0 && _app.App.MainPage is AppShell, "the home tab");
            Assert.Single(await _db.ReadAllSubscriptionsAsync());
            Assert.Equal(_app.Server.ApiCode, IBSSAPIService.ApiCode);
        }

        [Fact]
        public void ACallRefusedForAnExpiredTokenIsMadeAgainWithANewOne()
        {
            _app.SignIn();
            // The session's token runs out.
            var expired = IBSSAPIService.Token;
            // Setting the stored expiry one minute in the past makes the server refuse the next
            // call made with this token.
            _app.Server.Store.Tokens[expired]["Expires"] = DateTime.UtcNow.AddMinutes(-1);

            _app.GoTo("//bookings");
            WaitFor(() => Screen.Contains("Design sprint"), "the bookings");
            // The bookings can only load after a refresh, so the token must have changed, the
            // user's copy must match it, and no error popup may show.
            Assert.NotEqual(expired, IBSSAPIService.Token);
            Assert.Equal(IBSSAPIService.Token, App.User.Token);
            Assert.IsNotType<DefaultPopup>(CurrentPage);
        }

        [Fact]
        public void SignUpOnTheSignInPageSignsIn()
        {
            SignOut();
            // The create-account link on the sign-in page must sign in as the fixture's user.
            Tap(AppResources.Login_CreateAccount_C);
            WaitFor(() => _app.App.MainPage is AppShell && App.User?.Username == Me, "the home tab");
        }

        [Fact]
        public void AnErrorReportCarriesTheAppsVersionAndBuild()
        {
            // Console.Error is redirected to capture what TrackError writes; the finally block
            // restores the real stream even if TrackError throws.
            var log = new System.IO.StringWriter();
            var console = Console.Error;
            Console.SetError(log);
            try
            {
                ZallaRa.SharedGlobal.TrackError(new InvalidOperationException("test"));
            }
            finally
            {
                Console.SetError(console);
            }
            // The report must carry the version and build that Xamarin.Essentials AppInfo gives.
            Assert.Contains($"Version Name={Xamarin.Essentials.AppInfo.VersionString}, Build={Xamarin.Essentials.AppInfo.BuildString}", log.ToString());
        }

        [Fact]
        public void SigningOutGoesBackToSignInWithoutSigningInAgain()
        {
            SignOut();

            // After signing out, the username is still on the sign-in page, but there is no
            // current user.
            Assert.Contains(Me, Screen);
            Assert.Null(App.User);
            Assert.IsType<LoginPage>(CurrentPage);
        }

        [Fact]
        public async Task ASignOutTheProviderRefusesEndsOnTheSignInPageAtOnce()
        {
            _app.SignIn();
            // A token the provider did not issue: its sign-out page shows an error instead of coming back to the app.
            await Xamarin.Essentials.SecureStorage.SetAsync("OktaIdentityToken", "e30.e30.c2lnbmF0dXJl");
            Ui(() => _ = _app.App.LogOut(false));

            // The user closes the tab; the app does not wait for the sign-in's time-out.
            WaitForPage<LoginPage>();
            // The last browser log entry starting with 400 shows the provider's sign-out page
            // answered with an error.
            Assert.StartsWith("400 ", Android.App.ActivityHost.BrowserLog.Last());
        }

        [Fact]
        public void ARefusedSignInShowsInvalidCredentials()
        {
            SignOut();
            // The original providers are kept so the finally block can restore them and later
            // tests can still sign in.
            var providers = _app.Server.Store.Data["SignIn"]["IdentityProviders"];
            // The tenant names no identity provider for the user.
            _app.Server.Store.Data["SignIn"]["IdentityProviders"] = new JArray();
            try
            {
                // The username is still on screen from the sign-out, so only Next needs tapping.
                Tap(AppResources.Login_Next);
                WaitFor(() => Screen.Contains(AppResources.Login_InvalidCredentials), "the error");
                Assert.IsType<LoginPage>(CurrentPage);
            }
            finally
            {
                _app.Server.Store.Data["SignIn"]["IdentityProviders"] = providers;
            }
        }

        [Fact]
        public void AStoredSessionThatIsNoLongerValidLeavesTheSignInPageQuietly()
        {
            _app.SignIn();
            // Without its refresh tokens on the server, the session stored on the device can no
            // longer be renewed.
            _app.Server.Store.RefreshTokens.Clear();
            Relaunch();

            var login = WaitForPage<LoginPage>();
            // IsBusy turning false marks the end of the silent attempt; only then are the
            // username, the absent error and the null user checked.
            WaitFor(() => !((ViewModels.LoginViewModel)login.BindingContext).IsBusy, "the silent sign-in to end");
            Assert.Contains(Me, Screen);
            Assert.DoesNotContain(AppResources.Login_InvalidCredentials, Screen);
            Assert.Null(App.User);
        }
    }
}
