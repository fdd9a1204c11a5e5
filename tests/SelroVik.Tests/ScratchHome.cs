using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Xunit.Abstractions;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    public class ScratchHome
    {
        private readonly ITestOutputHelper _out;
        public ScratchHome(ITestOutputHelper o) { _out = o; }
        private class Host : FormsAppCompatActivity { public void Show(Application app) => LoadApplication(app); }

        [Fact]
        public async Task Scratch()
        {
            HomeTestsInit.Touch();
            await using var server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, server.ApiUrl);
            server.Store.Tokens["s"] = new JObject { ["User"] = "jordan.hale@selrovik.example", ["Expires"] = DateTime.UtcNow.AddHours(1) };
            IBSSAPIService.ApiCode = server.ApiCode;
            IBSSAPIService.Token = "s";
            Assert.True((await BuildingService.Instance.LoadBuildings()).IsSuccessful);
            HeadlessPlatform.RunOnUiThread(() => { var app = new App(); new Host().Show(app); app.MainPage = new AppShell(); ((AppShell)app.MainPage).Initialize(); });
            HeadlessPlatform.PumpUntilIdle();
            HeadlessPlatform.RunOnUiThread(() => _ = App.ChangeBuilding(10));
            HeadlessPlatform.WaitFor(() => BuildingService.Instance.SelectedBuilding?.BuildingId == 10);
            HeadlessPlatform.PumpUntilIdle();
            await Task.Delay(1000);
            HeadlessPlatform.RunOnUiThread(() => { try { var nb = new ContentView(); Xamarin.Forms.Xaml.Extensions.LoadFromXaml(nb, typeof(SelroVik.Views.NavigationBar.CustomNavigationBar)); _out.WriteLine("nb content " + nb.Content); } catch (Exception e) { _out.WriteLine("NB " + e); } });
            HeadlessPlatform.RunOnUiThread(() => { var mp = new SelroVik.Pages.MainPage(); _ = Shell.Current.Navigation.PushAsync(new ContentPage { Content = mp }); mp.OnAppearing(); });
            await Task.Delay(3000);
            HeadlessPlatform.PumpUntilIdle();
            _out.WriteLine(HeadlessPlatform.DescribeScreen());
            foreach (var e in HeadlessPlatform.Errors) _out.WriteLine("ERR " + e);
            HeadlessPlatform.RunOnUiThread(() => {
                var shell = (AppShell)Shell.Current;
                void Walk(Element el, string ind) { _out.WriteLine(ind + el.GetType().Name + (el is VisualElement ve ? " vis=" + ve.IsVisible : "") + " bc=" + (el as BindableObject)?.BindingContext?.GetType().Name); foreach (var c in ((IElementController)el).LogicalChildren) if (ind.Length < 40) Walk(c, ind + " "); }
                
                var ps = Splat.Locator.Current.GetService(typeof(SelroVik.Services.Interface.IPreferenceService)) as SelroVik.Services.Interface.IPreferenceService;
                _out.WriteLine("cards " + string.Join(",", ps.Cards.Select(c => c.GetType().Name + ":" + c.IsCardVisible)));
                _out.WriteLine("all " + string.Join(",", ps.AllCards.Select(c => c.GetType().Name + ":" + c.IsCardVisible)));
            });
        }
    }
    static class HomeTestsInit { public static void Touch() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(HomeTests).TypeHandle); } }
}
