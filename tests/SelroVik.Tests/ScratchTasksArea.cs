using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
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

        static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
            root.Descendants().OfType<T>().FirstOrDefault(match);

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
            Log("res: " + string.Join(",", typeof(App).Assembly.GetManifestResourceNames().Where(n => n.Contains("Navigation"))));
            Log("il: " + typeof(SelroVik.Views.NavigationBar.CustomNavigationBar).GetMethod("InitializeComponent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetMethodBody().GetILAsByteArray().Length);
            HeadlessPlatform.RunOnUiThread(() => { try { Xamarin.Forms.Xaml.Extensions.LoadFromXaml(new ContentView(), typeof(SelroVik.Views.NavigationBar.CustomNavigationBar)); Log("lfx ok"); } catch (Exception e) { Log("lfx: " + e); } Log(string.Join(",", typeof(App).Assembly.GetManifestResourceNames().Where(n => n.Contains("Navigation")))); });
            HeadlessPlatform.RunOnUiThread(() => { try { var b = new ContentView(); Xamarin.Forms.Xaml.Extensions.LoadFromXaml(b, "<ContentView xmlns=\"http://xamarin.com/schemas/2014/forms\"><Grid/></ContentView>"); Log("cv " + (b.Content != null)); } catch (Exception e) { Log("cv: " + e); } });
            HeadlessPlatform.RunOnUiThread(async () => { try { await Shell.Current.GoToAsync("equipmentdetail?eq=EQ-PA-01"); } catch (Exception e) { err = e; } });
            await Task.Delay(2000);
            Log("ERR nav: " + err);
            Log("stack: " + string.Join(",", HeadlessPlatform.RunOnUiThread(() => Shell.Current.Navigation.NavigationStack.Select(p => p?.GetType().Name ?? "null").ToList())));
            await Task.Delay(2000);
            Dump("equipment");

            var eqPage = (SelroVik.Pages.Equipment.EquipmentDetailPage)HeadlessPlatform.CurrentPage;
            Log("fav before " + eqPage.ViewModel.IsFavourite + " errs " + HeadlessPlatform.Errors.Count);
            HeadlessPlatform.RunOnUiThread(() => eqPage.ViewModel.MakeFavourite.Execute().Subscribe());
            await Task.Delay(1500); HeadlessPlatform.PumpUntilIdle();
            Log("fav after " + eqPage.ViewModel.IsFavourite + " server " + server.Store.Find("Equipment", null, "Equip_Id", "EQ-PA-01")["Equip_IsFavourite"]);
            HeadlessPlatform.RunOnUiThread(() => Find<Button>(eqPage, b => b.Text == "Report a fault").SendClicked());
            await Task.Delay(1500);
            Dump("faults");
            var faultPage = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => { var lv = Find<Syncfusion.ListView.XForms.SfListView>(faultPage, l => true); lv.TapItem(((System.Collections.IEnumerable)lv.ItemsSource).Cast<object>().ElementAt(3)); });
            await Task.Delay(1000);
            Dump("problem");
            var problemPage = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => { var lv = Find<Syncfusion.ListView.XForms.SfListView>(problemPage, l => true); lv.TapItem(((System.Collections.IEnumerable)lv.ItemsSource).Cast<object>().First()); });
            await Task.Delay(1000);
            Dump("details");
            var detailsPage = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => { Find<Editor>(detailsPage, e => true).Text = "Lens cracked"; Find<Button>(detailsPage, b => true).SendClicked(); });
            await Task.Delay(1500);
            Dump("after report");
            Log("tasks: " + string.Join(";", server.Store.Items("Tasks").Select(t => t["Task_Id"] + " " + t["Space_Id"] + " " + t["Task_Type_Name"] + " " + t["Equip_Id"] + " " + t["Task_Description"])));

            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//tasks?tab=alltasks", true));
            await Task.Delay(2000);
            Dump("open tasks");
            var open = HeadlessPlatform.RunOnUiThread(() => HeadlessPlatform.CurrentPage.Descendants().OfType<SelroVik.Pages.Tasks.OpenTasksView>().First());
            HeadlessPlatform.RunOnUiThread(() => { var lv = Find<Syncfusion.ListView.XForms.SfListView>(open, l => true); var items = ((System.Collections.IEnumerable)lv.ItemsSource).Cast<SelroVik.ViewModels.Tasks.TaskViewModel>().ToList(); Log("open: " + string.Join(",", items.Select(t => t.Task_Id))); lv.HoldItem(items[0]); });
            HeadlessPlatform.PumpUntilIdle();
            Dump("selected");
            HeadlessPlatform.RunOnUiThread(() => Find<Button>(open, b => b.Text != null && b.Text.StartsWith("Add")).SendClicked());
            await Task.Delay(1500);
            Log("mine: " + string.Join(";", server.Store.Items("Tasks").Select(t => t["Task_Id"] + " " + t["Task_Owner"] + " " + t["Task_Status"])));
            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//tasks?tab=mytasks", true));
            await Task.Delay(1500);
            Dump("my tasks");
            var mine = HeadlessPlatform.RunOnUiThread(() => HeadlessPlatform.CurrentPage.Descendants().OfType<SelroVik.Pages.Tasks.MyTasksView>().First());
            HeadlessPlatform.RunOnUiThread(() => { var lv = Find<Syncfusion.ListView.XForms.SfListView>(mine, l => true); var items = ((System.Collections.IEnumerable)lv.ItemsSource).Cast<SelroVik.ViewModels.Tasks.TaskViewModel>().ToList(); lv.TapItem(items.First(t => t.Task_Id == 4002)); });
            await Task.Delay(2000);
            Dump("detail");
            var detail = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => Find<Button>(detail, b => b.Text == "Done").SendClicked());
            await Task.Delay(1000);
            Dump("resolve");
            var resolve = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => { Find<Editor>(resolve, e => true).Text = "Cable replaced"; Find<Button>(resolve, b => b.Text == "Done").SendClicked(); });
            await Task.Delay(2000);
            Dump("after resolve");
            Log("4002: " + server.Store.Find("Tasks", null, "Task_Id", 4002));
            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("taskdetail?id=4003&sp=HP-G-D02", true));
            await Task.Delay(2000);
            var detail2 = HeadlessPlatform.CurrentPage;
            HeadlessPlatform.RunOnUiThread(() => Find<Button>(detail2, b => b.Text == "Cancel").SendClicked());
            await Task.Delay(2000);
            Dump("after cancel");
            Log("4003: " + server.Store.Find("Tasks", null, "Task_Id", 4003)["Task_Status"]);
        }
    }
}
