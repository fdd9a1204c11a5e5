/*
 * Covers the scan tab, the preferences pages, help and the DEBUG settings pages of the signed-in
 * app. Scanning works by handing the scanner view a PNG of a QR code that ZXing encodes and
 * SkiaSharp draws. Other pages are pushed straight onto the shell's navigation stack. Tests that
 * change saved settings, such as the start time or a hidden card, set them back in finally blocks.
 */
using System;
using System.Linq;
using System.Threading;
using SelroVik.Cards;
using SelroVik.DEBUG.Pages;
using SelroVik.Pages.Equipment;
using SelroVik.Pages.Help;
using SelroVik.Pages.Preferences;
using SelroVik.Pages.Visitors;
using SelroVik.Pages.Workspace;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Search;
using SkiaSharp;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace SelroVik.Tests
{
    /// <summary>
    /// The scan tab, the preferences pages, help and the DEBUG pages, signed in to building 10.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ScanAndPreferencesTests
    {
        private readonly AppFixture _app;

        public ScanAndPreferencesTests(AppFixture app)
        {
            _app = app;
            app.SignIn();
        }

        private static byte[] QrPng(string text)
        {
            // Encodes the text as a 200 by 200 QR matrix.
            var code = new QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
            using (var bitmap = new SKBitmap(code.Width, code.Height))
            {
                for (var x = 0; x < code.Width; x++)
                    for (var y = 0; y < code.Height; y++)
                        bitmap.SetPixel(x, y, code[x, y] ? SKColors.Black : SKColors.White);
                // Returns the bitmap as PNG bytes at quality 100.
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        /// <summary>Shows the camera a QR code of the text for one frame as the scan tab opens.</summary>
        private void Scan(string text)
        {
            _app.GoTo("//home");
            var frame = QrPng(text);
            // Interlocked.Exchange hands out the frame once and leaves null behind, so the camera
            // sees the code in exactly one frame.
            ZXingScannerView.CameraSource = () => Interlocked.Exchange(ref frame, null);
            try
            {
                _app.GoTo("//scan");
            }
            finally
            {
                // The source is cleared even if navigation throws, so later camera use gets no
                // frame from this scan.
                ZXingScannerView.CameraSource = null;
            }
        }

        private static T Push<T>(Func<T> page) where T : Page
        {
            // Builds the page through the factory inside Ui and discards the push task. It then
            // waits until a T is current.
            AppFixture.Ui(() => _ = Shell.Current.Navigation.PushAsync(page()));
            return AppFixture.WaitForPage<T>();
        }

        [Fact]
        public void ScannedCodesAndLinksOpenTheirPagesAndOtherTextIsAnError()
        {
            // Codes with the sp, eq and vi prefixes, and a roamer link, each open their own page.
            // The link's space is the same one as the first code's.
            Scan("sp=HP-G-MR1");
            AppFixture.WaitFor(() => AppFixture.CurrentPage is SpaceDetailPage && AppFixture.Screen.Contains("Boardroom"), "the space");
            Scan("eq=EQ-PA-02");
            AppFixture.WaitForPage<EquipmentDetailPage>();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Clicker and laser pointer") && AppFixture.Screen.Contains("Label: HP-0102"), "the equipment");
            Scan("vi=V-3002");
            AppFixture.WaitForPage<CheckinVisitorPage>();
            Scan("roamer://spaces/detail?sp=HP-G-MR1");
            AppFixture.WaitForPage<SpaceDetailPage>();

            Scan("Meeting room 1");
            // Plain text matching none of those forms raises the error alert instead of opening a
            // page.
            AppFixture.WaitFor(() => AppFixture.LastAlert?.Title == "Something went wrong!", "the error");
            // The camera is on again after the error, so a code shown on the same tab opens its page.
            Assert.True(AndroidLauncher.Screen.Show(QrPng("sp=HP-G-MR1")), "the camera scans again");
            AppFixture.WaitForPage<SpaceDetailPage>();
        }

        [Fact]
        public void AWorkingHoursChangeShowsInTheNextSearch()
        {
            var preferences = Locator.Current.GetService<IPreferenceService>();
            // Keeps the saved start time so finally can restore it, because the page writes the
            // change to preferences.
            var start = preferences.UserStartTime;
            var page = Push(() => new BuildingPreferencesPage());
            try
            {
                // Sets 7:30 through the page's view model. RefreshUserPreferences then reloads
                // preferences before a new SearchRequest reads them.
                AppFixture.Ui(() => page.ViewModel.UserStartTime = new TimeSpan(7, 30, 0));
                AppFixture.Back();
                AppFixture.Ui(() => _ = preferences.RefreshUserPreferences());

                var search = AppFixture.Ui(() => new SearchRequest());
                // With PageWhenStartTime set to user, the search takes the user's start time, so
                // it must be 7:30.
                AppFixture.Ui(() => search.SetSpacesConfig(new SearchConfigSettingsModel { PageWhenStartTime = "user" }));
                Assert.Equal(new TimeSpan(7, 30, 0), search.StartTime);
            }
            finally
            {
                preferences.UserStartTime = start;
            }
        }

        [Fact]
        public void AHiddenCardLeavesTheHomeTab()
        {
            _app.GoTo("//home");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Occupancy"), "the KPI card");
            var page = Push(() => new CardsPreferencesPage());
            // Single requires exactly one KPI card among all the cards.
            var card = page.ViewModel.AllCards.OfType<BuildingKPIsCard>().Single();
            try
            {
                AppFixture.Ui(() => card.IsVisible = false);
                AppFixture.Back();
                _app.GoTo("//home");
                AppFixture.WaitFor(() => !AppFixture.Screen.Contains("Occupancy"), "the KPI card gone");
            }
            finally
            {
                AppFixture.Ui(() => card.IsVisible = true);
                // Restores visibility, then refreshes and saves the cards; both returned tasks are
                // discarded.
                AppFixture.Ui(() => { _ = page.ViewModel.RefreshCards(); _ = page.ViewModel.SaveCards(); });
            }
        }

        [Fact]
        public void TheDiagnosticsRunListsEachChecksResult()
        {
            Push(() => new DiagnosticsPreferencesPage());
            AppFixture.Tap(AppResources.Diagnostics_RunPerformanceQueries);
            var page = AppFixture.WaitForPage<DiagnosticsPerformanceTestPage>();
            AppFixture.Tap(AppResources.Diagnostics_RunTests);
            // Waits for every check to end, finished or failed. The assert then requires each to
            // have finished and names a failed one by its TestName.
            AppFixture.WaitFor(() => page.ViewModel.Tests.All(t => t.IsFinished || t.IsFailed), "every check's result");
            Assert.All(page.ViewModel.Tests, t => Assert.True(t.IsFinished, t.TestName));
            // Each result shows as a screen line ending in ms, so five checks need five such
            // lines.
            Assert.Equal(page.ViewModel.Tests.Count, AppFixture.Screen.Split('\n').Count(l => l.Trim().EndsWith("ms")));
        }

        [Fact]
        public void HelpShowsTheVersionAndOpensItsLinks()
        {
            Push(() => new HelpPage());
            Assert.Contains($"Version {AppInfo.VersionString}", AppFixture.Screen);
            AppFixture.Tap(AppResources.Help_Section1FAQ);
            // Opened records the links the device was asked to open, so the last entry is checked
            // after each tap.
            Assert.Equal("https://help.example/kb/en/mobile-app", StandInDevice.Opened.Last());
            AppFixture.Tap(AppResources.Help_Section1Contact);
            Assert.StartsWith("mailto:support@", StandInDevice.Opened.Last());
        }

        [Fact]
        public void TheCalcEngineShowsTheExpressionsResult()
        {
            Push(() => new DEBUGSettingsPage());
            AppFixture.Tap("Calc Engine");
            AppFixture.WaitForPage<DEBUGCalcEnginePage>();
            AppFixture.Type("(2 + 3) * 4");
            AppFixture.Tap("Result");
            AppFixture.WaitFor(() => AppFixture.LastAlert?.Title == "Result", "the result");
            // The parentheses are evaluated first, so (2 + 3) * 4 is 5 times 4, giving 20. The
            // result is shown in an alert titled Result.
            Assert.Equal("20", AppFixture.LastAlert.Message);
        }
    }
}
