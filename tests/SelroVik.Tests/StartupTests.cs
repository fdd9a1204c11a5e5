using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ActivityHost = Android.App.ActivityHost;
using Activity = Android.App.Activity;
using Android.OS;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.Data;
using SelroVik.Data.Entities;
using SelroVik.Pages.Login;
using SelroVik.Services;
using SelroVik.Pages.Wizard;
using SelroVik.ViewModels.Wizard;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Resources;
using ZallaRa.Services;
using Constants = SelroVik.Data.Constants;

namespace SelroVik.Tests
{
    /// <summary>
    /// From launch to the home tab: first setup, sign-in and the accounts kept on the device.
    /// </summary>
    public class StartupTests : IAsyncLifetime
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        static StartupTests()
        {
            setenv("SSL_CERT_FILE", Path.Combine(AppContext.BaseDirectory, "cert", "server.pem"), 1);
            Forms.Init(null, null);
        }

        /// <summary>Starts the app as the launcher does, with its manifest's package name and version.</summary>
        private class Phone : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                LoadApplication(new App());
            }
        }

        private ApiServerHandle _server;
        private Activity _phone;
        private readonly SQLiteLocalDatabase _db = new SQLiteLocalDatabase();

        public async Task InitializeAsync()
        {
            _server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, _server.ApiUrl);
            StandInDevice.DataDirectory = Directory.CreateTempSubdirectory("selrovik-startup").FullName;
            StandInDevice.PackageName = "com.syravex.valrito.roamer";
            StandInDevice.VersionString = "1.0.0";
            Constants.IsAndroid = true;
            await _db.InitializeAsync();
            await _db.DeleteAllSubscriptions();
        }

        public async Task DisposeAsync()
        {
            HeadlessPlatform.RunOnUiThread(() => _phone?.Finish());
            HeadlessPlatform.PumpUntilIdle();
            await _server.DisposeAsync();
        }

        private void Launch() => _phone = ActivityHost.Launch(typeof(Phone));

        private static T Shown<T>() where T : Page
        {
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is T), HeadlessPlatform.DescribeScreen());
            return (T)HeadlessPlatform.CurrentPage;
        }

        private static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        private static void Tap(Button button) => HeadlessPlatform.RunOnUiThread(() => ((IButtonController)button).SendClicked());

        private static FirstSetupPage EnterCode(FirstSetupPage page, string code)
        {
            HeadlessPlatform.RunOnUiThread(() => page.FindByName<Entry>("CodeEntry").Text = code);
            Tap(page.FindByName<Button>("CommitButton"));
            return page;
        }

        private async Task<SubscriptionEntity> StoreAccount(string token, string refreshToken)
        {
            var account = new SubscriptionEntity { ApiCode = _server.ApiCode, Name = _server.ApiCode, Username = "jordan.hale@selrovik.example", Token = token, RefreshToken = refreshToken };
            await _db.CreateSubscriptionAsync(account);
            return account;
        }

        [Fact]
        public async Task AnUnknownApiCodeShowsTheErrorAndStoresNothing()
        {
            Launch();
            var onboarding = Shown<OnboardingPage>();
            HeadlessPlatform.RunOnUiThread(() => onboarding.ViewModel.Items[0].CTAPrimaryCommand.Execute(null));
            var setup = Shown<FirstSetupPage>();
            Assert.DoesNotContain(AppResources.FirstSetup_ErrorDescription, HeadlessPlatform.DescribeScreen());

            EnterCode(setup, "no-such-tenant");

            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.DescribeScreen().Contains(AppResources.FirstSetup_ErrorDescription)));
            Assert.Same(setup, HeadlessPlatform.CurrentPage);
            Assert.Empty(await _db.ReadAllSubscriptionsAsync());
        }

        [Fact]
        public async Task AKnownApiCodeIsStoredAsTheAccountAndLeadsToSignIn()
        {
            Launch();
            Shown<OnboardingPage>();
            HeadlessPlatform.RunOnUiThread(() => Application.Current.MainPage = new FirstSetupPage());
            EnterCode(Shown<FirstSetupPage>(), " " + _server.ApiCode + " ");

            Shown<LoginPage>();
            var account = Assert.Single(await _db.ReadAllSubscriptionsAsync());
            Assert.Equal(_server.ApiCode, account.ApiCode);
            Assert.Equal(account.Id, App.ActiveSubscription.Entity.Id);
            Assert.Equal(account.Id, Preferences.Get("ActiveSubscriptionId", 0));
        }

        [Fact]
        public async Task ARefusedSignInShowsInvalidCredentials()
        {
            await StoreAccount(null, null);
            // The tenant offers no identity provider for the user.
            _server.Store.Data["SignIn"]["IdentityProviders"] = new JArray();
            Launch();
            var login = Shown<LoginPage>();
            Assert.DoesNotContain(AppResources.Login_InvalidCredentials, HeadlessPlatform.DescribeScreen());

            Tap(HeadlessPlatform.RunOnUiThread(() => Descendants(login).OfType<Button>().First(b => b.Text == AppResources.Login_Next)));

            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.DescribeScreen().Contains(AppResources.Login_InvalidCredentials)));
            Assert.Same(login, HeadlessPlatform.CurrentPage);
            Assert.Null(App.User);
        }

        [Fact]
        public async Task AStoredSessionSignsInSilentlyAndOpensTheLastBuilding()
        {
            _server.Store.RefreshTokens["kept-refresh"] = new JObject { ["ClientId"] = "0oa-selrovik-roamer", ["Scope"] = "openid profile email offline_access", ["User"] = "jordan.hale@selrovik.example", ["Session"] = "kept" };
            var account = await StoreAccount("expired-token", "kept-refresh");
            Launch();

            Assert.True(HeadlessPlatform.WaitFor(() => BuildingService.Instance.SelectedBuilding?.BuildingId == 10 && Application.Current.MainPage is AppShell));
            Assert.Equal("jordan.hale@selrovik.example", App.User.Username);
            var stored = await _db.ReadSubscriptionAsync(account.Id);
            for (var tries = 0; stored.LastSelectedBuildingId != 10 && tries < 100; tries++)
            {
                await Task.Delay(50);
                stored = await _db.ReadSubscriptionAsync(account.Id);
            }
            Assert.Equal(10, stored.LastSelectedBuildingId);
            // The provider replaced the refresh token; the account keeps the new one for the next launch.
            Assert.True(_server.Store.RefreshTokens.ContainsKey(stored.RefreshToken));
        }

        [Fact]
        public async Task ARevokedSessionFallsBackQuietlyToTheSignInPage()
        {
            await StoreAccount("revoked-token", "revoked-refresh-token");
            Launch();

            var login = Shown<LoginPage>();
            HeadlessPlatform.PumpUntilIdle();

            var screen = HeadlessPlatform.DescribeScreen();
            Assert.Contains("jordan.hale@selrovik.example", screen);
            Assert.DoesNotContain(AppResources.Login_InvalidCredentials, screen);
            Assert.Null(App.User);
        }
    }
}
