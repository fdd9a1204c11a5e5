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
    public class ScratchTasksArea
    {
        private readonly ITestOutputHelper _out;
        public ScratchTasksArea(ITestOutputHelper o) { _out = o; }
        private class Host : FormsAppCompatActivity { public void Show(Application app) => LoadApplication(app); }

        void Log(string s) => File.AppendAllText("/tmp/scratch.log", s + "\n");
        void Dump(string what)
        {
            HeadlessPlatform.PumpUntilIdle();
            Log("=== " + what);
            Log(HeadlessPlatform.DescribeScreen());
            foreach (var e in HeadlessPlatform.Errors) Log("ERR " + e);
            foreach (var a in HeadlessPlatform.Alerts) Log("ALERT " + a.Title + " " + a.Message);
        }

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
            await Task.Delay(2000);
            Dump("home");
            Log("equipment: " + BuildingService.Instance.SelectedBuilding.Equipment.Count);

            Exception err = null;
            HeadlessPlatform.RunOnUiThread(() => { try { var b = new SelroVik.Views.NavigationBar.CustomNavigationBar(); Log("bar ok " + (b.Content != null)); } catch (Exception e) { Log("bar: " + e); } });
            HeadlessPlatform.RunOnUiThread(() => { try { var b = new SelroVik.Views.NavigationBar.CustomNavigationBar(); } catch (Exception e) { } try { Xamarin.Forms.Xaml.Extensions.LoadFromXaml(new ContentView(), typeof(SelroVik.Views.NavigationBar.CustomNavigationBar)); Log("lfx ok"); } catch (Exception e) { Log("lfx: " + e); } Log(string.Join(",", typeof(App).Assembly.GetManifestResourceNames().Where(n => n.Contains("Navigation")))); });
            HeadlessPlatform.RunOnUiThread(() => { try { var b = new ContentView(); Xamarin.Forms.Xaml.Extensions.LoadFromXaml(b, "<ContentView xmlns=\"http://xamarin.com/schemas/2014/forms\"><Grid/></ContentView>"); Log("cv " + (b.Content != null)); } catch (Exception e) { Log("cv: " + e); } });
            HeadlessPlatform.RunOnUiThread(async () => { try { await Shell.Current.GoToAsync("equipmentdetail?eq=EQ-PA-01"); } catch (Exception e) { err = e; } });
            await Task.Delay(2000);
            Log("ERR nav: " + err);
            Log("stack: " + string.Join(",", HeadlessPlatform.RunOnUiThread(() => Shell.Current.Navigation.NavigationStack.Select(p => p?.GetType().Name ?? "null").ToList())));
            await Task.Delay(2000);
            Dump("equipment");

            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//tasks", true));
            await Task.Delay(2000);
            Dump("tasks");
        }
    }
}
