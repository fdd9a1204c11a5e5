using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidLauncher;
using IbssApiServer;
using SelroVik.Droid;
using SelroVik.Pages.Login;
using SelroVik.Pages.Wizard;
using SelroVik.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Resources;
using ZallaRa.Services;
using Application = Xamarin.Forms.Application;

// The API client, the app and the device stand-ins keep process-wide state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelroVik.Tests
{
    /// <summary>
    /// The tests that drive the app share one: a test class joins with [Collection(AppCollection.Name)] and takes an
    /// AppFixture in its constructor.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
        public const string Name = "App";
    }

    /// <summary>
    /// The app started as the launcher starts it (stubs/AndroidLauncher): the API stand-in in this process on a free
    /// loopback port, its certificate trusted, a fresh device, and MainActivity launched through the activity host.
    /// The host is one per process, so every test class shares this app; SignIn brings it to the home tab.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        /// <summary>The seeded user that the stand-in's sign-in signs in (building 10: all rights; 20: none).</summary>
        public const string Me = "jordan.hale@selrovik.example";

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Before any test: trusts the API stand-in's certificate besides the system's (SSL_CERT_FILE is read once,
        /// natively, at the first TLS connection) and loads the app, so that Forms registers its dependencies
        /// whichever test starts it.
        /// </summary>
        [ModuleInitializer]
        internal static void TrustAndLoad()
        {
            var bundle = Path.Combine(AppContext.BaseDirectory, "cert", "trusted.pem");
            var system = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(system) || !File.Exists(system))
                system = "/etc/ssl/certs/ca-certificates.crt";
            File.WriteAllText(bundle, (File.Exists(system) ? File.ReadAllText(system) + "\n" : "")
                + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cert", "server.pem")));
            setenv("SSL_CERT_FILE", bundle, 1);
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", bundle);
            RuntimeHelpers.RunClassConstructor(typeof(MainActivity).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(App).TypeHandle);
        }

        public ApiServerHandle Server { get; private set; }

        /// <summary>The device's data folder, fresh for this run.</summary>
        public string DataDirectory { get; private set; }

        /// <summary>The running MainActivity.</summary>
        public MainActivity Activity => Ui(() => ActivityHost.Activities.OfType<MainActivity>().LastOrDefault());

        /// <summary>The running app.</summary>
        public App App => (App)Application.Current;

        public async Task InitializeAsync()
        {
            Server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, Server.ApiUrl);
            DataDirectory = Directory.CreateTempSubdirectory("selrovik-device-").FullName;
            Launcher.Install(DataDirectory);
            Launcher.Launch(new Intent(Intent.ActionMain));
            WaitFor(() => !(CurrentPage is null || CurrentPage is Pages.StartPage || CurrentPage is Pages.LoadingPage), "the first page");
            Pump();
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            try
            {
                Directory.Delete(DataDirectory, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Hands the Intent to the app as Android does (OnNewIntent of the running MainActivity) and waits for idle.</summary>
        public void Launch(Intent intent)
        {
            Launcher.Launch(intent);
            Pump();
        }

        public static void Ui(Action action) => HeadlessPlatform.RunOnUiThread(action);

        public static T Ui<T>(Func<T> func) => HeadlessPlatform.RunOnUiThread(func);

        /// <summary>Waits until the UI thread is idle.</summary>
        public static void Pump() => Assert.True(HeadlessPlatform.PumpUntilIdle(), "The UI did not go idle.");

        /// <summary>Waits (up to 30 s) until the condition holds on the UI thread.</summary>
        public static void WaitFor(Func<bool> condition, string what = "the condition") =>
            Assert.True(HeadlessPlatform.WaitFor(condition), $"Waited in vain for {what}; the screen:\n{Screen}");

        /// <summary>Waits until a page of type T is on screen and returns it.</summary>
        public static T WaitForPage<T>() where T : Page
        {
            WaitFor(() => HeadlessPlatform.CurrentPage is T, typeof(T).Name);
            Pump();
            return (T)HeadlessPlatform.CurrentPage;
        }

        public static Page CurrentPage => HeadlessPlatform.CurrentPage;

        /// <summary>The text of the screen: the page's type, title and visible texts.</summary>
        public static string Screen => HeadlessPlatform.DescribeScreen();

        /// <summary>Taps what shows the text (a button, toolbar item, tab, row ...), then waits for idle.</summary>
        public static void Tap(string text)
        {
            Assert.True(AndroidLauncher.Screen.Tap(text), $"Nothing shows \"{text}\" to tap; the screen:\n{Screen}");
            Pump();
        }

        /// <summary>Chooses the list item that shows the text, then waits for idle.</summary>
        public static void Choose(string text)
        {
            Assert.True(AndroidLauncher.Screen.Choose(text), $"No list item shows \"{text}\"; the screen:\n{Screen}");
            Pump();
        }

        /// <summary>Types into the index-th visible entry.</summary>
        public static void Type(string text, int index = 0) =>
            Assert.True(AndroidLauncher.Screen.Type(text, index), $"There is no entry {index}; the screen:\n{Screen}");

        /// <summary>Presses back, then waits for idle.</summary>
        public static void Back()
        {
            AndroidLauncher.Screen.Back();
            Pump();
        }

        /// <summary>The last alert, action sheet or prompt shown, with the answer it got.</summary>
        public static HeadlessAlert LastAlert => HeadlessPlatform.Alerts.LastOrDefault();

        /// <summary>Opens a route of the app (App.Navigate, e.g. "//bookings/booking?id=B-1003"), then waits for idle.</summary>
        public void GoTo(string route)
        {
            Ui(() => _ = App.Navigate(route, true));
            Pump();
        }

        /// <summary>
        /// Signs in as a person does, from wherever the start left the app: the introduction, first setup with the
        /// stand-in's API code, then the email and the Okta sign-in; returns on the home tab, building 10 selected.
        /// </summary>
        public void SignIn()
        {
            for (var step = 0; step < 10 && !IsHome(); step++)
            {
                WaitFor(() => IsHome() || CurrentPage is OnboardingPage || CurrentPage is FirstSetupPage
                    || (CurrentPage is LoginPage login && !Login(login).IsBusy), "a page to sign in on");
                // The page's bindings are made when it appears.
                Pump();
                var page = CurrentPage;
                switch (page)
                {
                    case OnboardingPage _:
                        Tap(AppResources.Continue);
                        break;
                    case FirstSetupPage _:
                        Type(Server.ApiCode);
                        Tap(AppResources.Continue);
                        break;
                    case LoginPage _:
                        Type(Me);
                        Tap(AppResources.Login_Next);
                        break;
                }
                WaitFor(() => IsHome() || CurrentPage != page || page is LoginPage login && Login(login).AreCredentialsInvalid, "the next step of signing in");
            }
            WaitFor(IsHome, "the home tab");
            Pump();
        }

        private static ViewModels.LoginViewModel Login(LoginPage page) => (ViewModels.LoginViewModel)page.BindingContext;

        private bool IsHome() => Ui(() => App.User != null && App.MainPage is AppShell && BuildingService.Instance.SelectedBuilding != null);
    }
}
