/*
 * Drives a space's control pages through the signed-in app and checks what reaches the server's
 * store, reading the space's row back with Stored after each tap and waiting for the screen to
 * agree. Open leads the page tests through the space detail to one control and waits for its first
 * read, so a tap is not lost to a busy control. Two tests build a view model by hand instead, to
 * probe its clamping and its busy handling without any page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SelroVik.Pages.Workspace;
using SelroVik.Pages.Workspace.Controls;
using SelroVik.ViewModels.Controls;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Resources;

namespace SelroVik.Tests
{
    /// <summary>
    /// The room controls of a space's detail, signed in to building 10 (limits 16 to 28 °C), against the stand-in.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class RoomControlsTests
    {
        private readonly AppFixture _app;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test signs in afresh before it runs.
        /// </summary>
        public RoomControlsTests(AppFixture app)
        {
            _app = app;
            _app.SignIn();
        }

        /// <summary>
        /// Finds the one row in the store's Spaces list with this Space_Id (Single throws on none
        /// or several) and returns the field's value boxed, or null when the row lacks the field;
        /// callers unbox it as long for whole numbers and double for decimals, so the cast must
        /// match how the value is held.
        /// </summary>
        private object Stored(string spaceId, string field) =>
            _app.Server.Store.Items("Spaces", "Spaces").Single(s => (string)s["Space_Id"] == spaceId)[field]?.ToObject<object>();

        /// <summary>
        /// Opens the space's detail and from it the control the button names; returns the control's page once it has
        /// read the control's state (a control ignores a press while it is busy reading).
        /// </summary>
        private T Open<T>(string spaceId, string button) where T : Xamarin.Forms.Page
        {
            _app.GoTo($"detail?sp={spaceId}");
            AppFixture.WaitForPage<SpaceDetailPage>();
            AppFixture.Tap(button);
            var page = AppFixture.WaitForPage<T>();
            // BindingContext is read through dynamic because the control pages bind different view
            // model types; only an IsBusy member is needed.
            AppFixture.WaitFor(() => !((dynamic)page.BindingContext).IsBusy, "the control's state");
            return page;
        }

        private static void WaitToShow(string text) => AppFixture.WaitFor(() => AppFixture.Screen.Contains(text), text);

        [Fact]
        public void ASetpointChangedIsReadBack()
        {
            Open<RoomTemperaturePage>("HP-G-MR1", "Temperature");
            WaitToShow("21.0ºC");
            // The setpoint reads 21.0 and one press of + adds 0.5, so 21.5 must reach the store
            // before the page is expected to show it.
            AppFixture.Tap("+");
            AppFixture.WaitFor(() => (double)Stored("HP-G-MR1", "Space_Temp_SP") == 21.5, "the setpoint stored");
            WaitToShow("21.5ºC");
            AppFixture.Back();
        }

        [Fact]
        public void TheSetpointIsClampedToTheBuildingLimitsAndANonNumericStepIgnored()
        {
            // Built without a page, so nothing has been read: a +0.5 step still lands on the lower
            // limit 16, +20 overshoots and is held at the upper limit 28, and a step that is not a
            // number leaves 28 as it is.
            var temperature = new RoomTemperatureViewModel(11, "HP-G-MR2");
            temperature.ChangeTemperature.Execute("0.5");
            Assert.Equal(16f, temperature.Temperature);
            temperature.ChangeTemperature.Execute("20");
            Assert.Equal(28f, temperature.Temperature);
            temperature.ChangeTemperature.Execute("warmer");
            Assert.Equal(28f, temperature.Temperature);
        }

        [Fact]
        public void ABlindsPresetMovesTheBlinds()
        {
            Open<RoomBlindsPage>("HP-1-MR3", AppResources.SpaceControls_Blinds);
            AppFixture.Tap(AppResources.BlindControl_25);
            AppFixture.WaitFor(() => (long)Stored("HP-1-MR3", "Space_Blind_Value") == 25, "the blinds at 25");
            AppFixture.Back();
        }

        [Fact]
        public void APresetChosenWhileBusyIsNotSent()
        {
            var before = Stored("HP-1-MR3", "Space_Blind_Value");
            // Busy is forced on before the command runs, and the scene picked differs as text from
            // the stored value, so any preset actually sent would show up as a change in the
            // store.
            var blinds = new RoomBlindsViewModel(12, "HP-1-MR3") { IsBusy = true };
            blinds.SelectedScene = blinds.Scenes.First(s => s.Value != $"{before}");
            blinds.SelectionChangedCommand.Execute(null);
            // A preset sent would end the busy state once the server had it.
            HeadlessPlatform.WaitFor(() => !blinds.IsBusy, TimeSpan.FromSeconds(2));
            Assert.Equal(before, Stored("HP-1-MR3", "Space_Blind_Value"));
        }

        [Fact]
        public void LightingSwitchedOffReadsZeroAndASceneSetsItsLevel()
        {
            Open<RoomLightingPage>("HP-G-MR2", AppResources.SpaceControl_Lighting);
            WaitToShow(AppResources.LightingControl_PowerOn);
            // The button bearing the power-on text switches the lights off, storing level 0, after
            // which it bears the power-off text.
            AppFixture.Tap(AppResources.LightingControl_PowerOn);
            AppFixture.WaitFor(() => (long)Stored("HP-G-MR2", "Space_Light_Value") == 0, "the lights off");
            WaitToShow(AppResources.LightingControl_PowerOff);
            // Opened again it reads the lights off, and switching them on turns them on.
            Open<RoomLightingPage>("HP-G-MR2", AppResources.SpaceControl_Lighting);
            AppFixture.Tap(AppResources.LightingControl_PowerOff);
            AppFixture.WaitFor(() => (long)Stored("HP-G-MR2", "Space_Light_Value") > 0, "the lights on");

            Open<RoomLightingPage>("HP-G-MR1", AppResources.SpaceControl_Lighting);
            AppFixture.Tap("Presentation");
            AppFixture.WaitFor(() => (long)Stored("HP-G-MR1", "Space_Light_Value") == 40, "the presentation scene");
            AppFixture.Back();
        }

        [Fact]
        public async Task AVPowerSourceAndVolumeChange()
        {
            var page = Open<RoomAVPage>("HP-G-MR1", AppResources.SpaceControl_AV);
            WaitToShow(AppResources.AVControl_PowerOff);
            // Likewise the button bearing the power-off text turns the display on (stored 1), and
            // choosing Wireless stores source 2.
            AppFixture.Tap(AppResources.AVControl_PowerOff);
            AppFixture.WaitFor(() => (long)Stored("HP-G-MR1", "Space_AV_Disp_Value") == 1, "the display on");
            AppFixture.Tap("Wireless");
            AppFixture.WaitFor(() => (long)Stored("HP-G-MR1", "Space_AV_Source_Value") == 2, "the wireless source");

            var av = (RoomAVViewModel)page.BindingContext;
            // Volume is set and pushed with Refresh on the UI thread, and Refresh is awaited, so
            // the store is checked at once without polling; the volume is held as a decimal, hence
            // the double cast.
            await AppFixture.Ui(async () =>
            {
                av.Volume = 65;
                await av.Refresh();
            });
            Assert.Equal(65d, (double)Stored("HP-G-MR1", "Space_AV_Vol_Value"));
            AppFixture.Back();
        }

        [Fact]
        public void RoomNoticesListAndOpen()
        {
            // A notice with no image is listed with the others.
            var plain = new JObject { ["Space_Info_Id"] = 399, ["Node_Id"] = 11, ["Space_Id"] = "HP-G-MR1", ["Space_Info_Title"] = "Quiet hours",
                ["Space_Info_Short_Message"] = "No calls before 10:00", ["Has_Image"] = 0, ["Available_From"] = DateTime.UtcNow.AddDays(-1), ["Expiry_Date"] = DateTime.UtcNow.AddDays(1) };
            // The extra notice has no image and dates either side of now; it joins the notices the
            // store already holds, such as Fire exits, and both must be listed.
            _app.Server.Store.List("Spaces", "Information").Add(plain);
            try
            {
                Open<RoomInfoPage>("HP-G-MR1", AppResources.SpaceInfo_Title);
                WaitToShow("Fire exits");
                WaitToShow("Quiet hours");
                AppFixture.Tap("Fire exits");
                AppFixture.WaitForPage<RoomInfoDetailPage>();
                WaitToShow("Fire exits");
                AppFixture.Back();
                // Two steps back: from the notice's detail to the notices list, then out of the
                // list.
                AppFixture.Back();
            }
            finally
            {
                // Taken out of the store's list whatever the outcome, so later tests see only the
                // notices that were there before.
                plain.Remove();
            }
        }
    }
}
