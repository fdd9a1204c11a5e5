using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.Pages;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Search;
using SelroVik.Pages.Search.Favourite;
using SelroVik.Services;
using SelroVik.Services.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using SelroVik.Views.Map;
using Splat;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    /// <summary>
    /// The search jobs against the API stand-in, signed in as its seeded user in building 10, and the search rules
    /// on a building held in memory: the filters of the results and the wizard's Continue.
    /// </summary>
    public class SearchTests
    {
        private const string Me = "jordan.hale@selrovik.example";

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        static SearchTests()
        {
            setenv("SSL_CERT_FILE", Path.Combine(AppContext.BaseDirectory, "cert", "server.pem"), 1);
            Forms.Init(null, null);
        }

        private class Host : FormsAppCompatActivity
        {
            public void Show(Application app) => LoadApplication(app);
        }

        private static async Task<ApiServerHandle> SignInAsync()
        {
            var server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, server.ApiUrl);
            server.Store.Tokens["search-test"] = new JObject { ["User"] = Me, ["Expires"] = DateTime.UtcNow.AddHours(1) };
            IBSSAPIService.ApiCode = server.ApiCode;
            IBSSAPIService.Token = "search-test";
            App.User = new User(Me, "search-test", null, "Jordan", "Hale", "Jordan Hale", true);
            Assert.True((await BuildingService.Instance.LoadBuildings()).IsSuccessful);
            BuildingService.Instance.SelectedBuilding = BuildingService.Instance.Buildings.Single(b => b.BuildingId == 10);
            AppRights.CreateFullAccess();
            HeadlessPlatform.RunOnUiThread(() =>
            {
                var app = new App();
                new Host().Show(app);
                app.MainPage = new AppShell();
                ((AppShell)app.MainPage).Initialize();
            });
            HeadlessPlatform.PumpUntilIdle();
            return server;
        }

        private static T Ui<T>(Func<T> func) => HeadlessPlatform.RunOnUiThread(func);

        private static void Open(string route) => HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate(route, true));

        private static T Shown<T>() where T : Page
        {
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage is T), HeadlessPlatform.DescribeScreen());
            return (T)HeadlessPlatform.CurrentPage;
        }

        private static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>
        /// Taps the first row of the list that the condition picks, once the list shows it.
        /// </summary>
        private static void TapRow<T>(SfListView list, Func<T, bool> pick) where T : class
        {
            T row = default;
            Assert.True(HeadlessPlatform.WaitFor(() => Ui(() => (row = list.ItemsSource?.OfType<T>().FirstOrDefault(pick)) != null)));
            HeadlessPlatform.RunOnUiThread(() => list.TapItem(row));
        }

        [Fact]
        public async Task QuickSearchListsMatchesAndOpensOne()
        {
            await using var server = await SignInAsync();
            Open("//search");
            SearchPage search = null;
            Assert.True(HeadlessPlatform.WaitFor(() => (search = Ui(() => Descendants(Application.Current.MainPage).OfType<SearchPage>().FirstOrDefault())) != null));

            HeadlessPlatform.RunOnUiThread(() => search.FindByName<Entry>("SearchEntry").Text = "Board");
            TapRow<SpaceViewModel>(search.FindByName<SfListView>("SearchListView"), s => s.Name == "Boardroom");

            Assert.Equal("HP-G-MR1", (Shown<Pages.Workspace.SpaceDetailPage>().BindingContext as SpaceViewModel)?.SpaceId);
        }

        [Fact]
        public async Task GuidedSearchEndsInResultsForItsAnswers()
        {
            await using var server = await SignInAsync();
            Open($"searchquestions?searchtype={SearchType.Workspace}");
            var wizard = Shown<SearchQuestionsPage>().ViewModel;
            Assert.True(HeadlessPlatform.WaitFor(() => wizard.SearchRequest?.SpaceTypes.Any() == true));

            HeadlessPlatform.RunOnUiThread(() => wizard.SearchRequest.SelectedSearchTypeItem = wizard.SearchRequest.SpaceTypes.Single(t => t.NameRaw == "MeetingRoom"));
            for (var step = 0; step < wizard.QuestionsCount; step++)
                HeadlessPlatform.RunOnUiThread(() => wizard.Continue.Execute().Subscribe());

            var results = (SearchResultsViewModel)Shown<SearchResultsPage>().BindingContext;
            Assert.True(HeadlessPlatform.WaitFor(() => results.SearchResults.Count > 0));
            Assert.All(results.SearchResults, r => Assert.Equal("MeetingRoom", ((SpaceViewModel)r).SpaceTypeRaw));
        }

        [Fact]
        public async Task TheMapShowsTheFloorWithItsSpaces()
        {
            await using var server = await SignInAsync();
            Open("search?map=1&all=1&floor=11");
            var map = Shown<SearchResultsPage>().FindByName<MapView>("MapView");

            Assert.True(HeadlessPlatform.WaitFor(() => map.IsMapLoaded && map.ShownSpaces.Count > 0));
            Assert.Equal(11, map.Floor.NodeId);
            Assert.Contains(map.ShownSpaces, s => s.SpaceId == "HP-G-MR1" && s.MapSpaceCenter != Point.Zero);
        }

        [Fact]
        public async Task AColleaguesBookingLeadsToBookingNearThem()
        {
            await using var server = await SignInAsync();
            Open($"searchquestions?searchtype={SearchType.Colleague}&colleague=priya.nair@selrovik.example");
            var wizard = Shown<SearchQuestionsPage>().ViewModel;
            Assert.True(HeadlessPlatform.WaitFor(() => wizard.SearchRequest?.SelectedColleagues.Count == 1));
            for (var step = 0; step < wizard.QuestionsCount; step++)
                HeadlessPlatform.RunOnUiThread(() => wizard.Continue.Execute().Subscribe());

            var colleagues = Shown<SearchColleagueResultsPage>();
            TapRow<BookingViewModel>(colleagues.FindByName<SfListView>("BookingsList"), b => b.Model.Space_Id == "HP-1-D11");
            var nearby = Shown<SearchColleagueBookingPage>();
            TapRow<SpaceViewModel>(nearby.FindByName<SfListView>("ProximityListView"), s => true);

            Shown<BookingDetailPage>();
            Assert.Equal("HP-1-D12", nearby.ViewModel.ProximityResults.First().SpaceId);
        }

        [Fact]
        public async Task AFavouriteColleagueShowsInFavourites()
        {
            await using var server = await SignInAsync();
            var who = new SelroVik.ViewModels.Search.Questions.SearchQuestionWhoViewModel(new SearchRequest());
            await who.AddFavourite(new AttendeeViewModel(new PersonModel("sam.patel@selrovik.example", "Sam", "Patel", "Sam Patel")));

            var favourites = Ui(() => new FavouriteColleaguesView());
            Assert.True(HeadlessPlatform.WaitFor(() => Ui(() => favourites.BindingContext is SelroVik.ViewModels.Search.Favourite.FavouriteColleaguesViewModel vm
                && vm.FavouriteColleagues.Any(c => c.Email == "sam.patel@selrovik.example"))));
        }

        [Fact]
        public async Task BadRouteValuesAreIgnored()
        {
            await using var server = await SignInAsync();
            Open("search?date=abc&mincapacity=x&available=yes&starttime=09%3A30");
            var results = (SearchResultsViewModel)Shown<SearchResultsPage>().BindingContext;
            Assert.True(HeadlessPlatform.WaitFor(() => results.SearchRequest != null));

            Assert.Equal(DateTime.Today, results.SearchRequest.Date);
            Assert.Equal(1, results.SearchRequest.SelectedMinCapacity);
            Assert.False(results.SearchRequest.AsSoonAsPossible);
            Assert.Equal(new TimeSpan(9, 30, 0), results.SearchRequest.StartTime);
        }
        /// <summary>
        /// A building the API stand-in doesn't know, so its spaces stay the ones given here.
        /// </summary>
        private static BuildingViewModel Building()
        {
            if (Locator.Current.GetService<IPreferenceService>() == null)
                Locator.CurrentMutable.RegisterConstant<IPreferenceService>(new PreferenceService());
            var building = new BuildingViewModel(new BuildingModel
            {
                Node_Id = 990,
                Node_Name = "Harbour Point",
                Floors = new List<FloorModel>
                {
                    new FloorModel { Node_Id = 11, Node_Name = "Ground Floor", Node_Sort_Name = "00", Zones = new List<ZoneModel> { new ZoneModel { Node_Id = 111, Node_Name = "North" } } },
                    new FloorModel { Node_Id = 12, Node_Name = "First Floor", Node_Sort_Name = "01" }
                }
            });
            building.Spaces.Add(new SpaceViewModel(new SpaceModel { Space_Id = "MR1", Space_Name = "Boardroom", Space_Type = "MeetingRoom", Space_Capacity = 12, Node_Id = 11, Meta_Loc_Zone = "North", Meta_Bookable = 1, Space_Catering = 1 }, building));
            building.Spaces.Add(new SpaceViewModel(new SpaceModel { Space_Id = "MR2", Space_Name = "Huddle", Space_Type = "MeetingRoom", Space_Capacity = 4, Node_Id = 11, Meta_Bookable = 1 }, building));
            building.Spaces.Add(new SpaceViewModel(new SpaceModel { Space_Id = "MR3", Space_Name = "Lab", Space_Type = "MeetingRoom", Space_Capacity = 8, Node_Id = 12, Meta_Bookable = 1 }, building));
            building.Spaces.Add(new SpaceViewModel(new SpaceModel { Space_Id = "LK1", Space_Name = "Lockers", Space_Type = "LockerBank", Node_Id = 11, Meta_Bookable = 0 }, building));
            BuildingService.Instance.SelectedBuilding = building;
            return building;
        }

        private static SearchRequest Request(SearchType type) => new SearchRequest() { SearchCategory = type };

        private static async Task<List<string>> ResultIds(SearchRequest request)
        {
            var results = new SearchResultsViewModel();
            await results.GetData(request, null, null);
            return results.SearchResults.OfType<SpaceViewModel>().Select(s => s.SpaceId).ToList();
        }

        [Fact]
        public async Task ResultsKeepTheTypeFloorCapacityAndServicesAsked()
        {
            Building();
            var request = Request(SearchType.Workspace);
            request.SelectedSearchTypeItem = request.SpaceTypes.Single(t => t.NameRaw == "MeetingRoom");
            Assert.Equal(new[] { "MR1", "MR2", "MR3" }, await ResultIds(request));

            request.SelectedFloor = request.AvailableFloors.Single(f => f.NodeId == 11);
            request.SelectedMinCapacity = 6;
            Assert.Equal(new[] { "MR1" }, await ResultIds(request));

            request.SelectedMinCapacity = 1;
            request.NeedCatering = true;
            Assert.Equal(new[] { "MR1" }, await ResultIds(request));
        }

        [Fact]
        public async Task WithoutATypeWorkspacesAreTheBookableSpacesAndAmenitiesTheOthers()
        {
            Building();
            Assert.Equal(new[] { "MR1", "MR2", "MR3" }, await ResultIds(Request(SearchType.Workspace)));
            Assert.Equal(new[] { "LK1" }, await ResultIds(Request(SearchType.Amenity)));
        }

        [Fact]
        public async Task WhatStepHoldsContinueUntilATypeIsChosen()
        {
            Building();
            var wizard = new SearchQuestionsViewModel();
            Assert.True(wizard.SetSearchCategory(SearchCategory.SearchCategories.Single(c => c.Type == SearchType.Workspace)));

            Assert.False(await wizard.Continue.CanExecute.FirstAsync());
            wizard.SearchRequest.SelectedSearchTypeItem = wizard.SearchRequest.SpaceTypes.First();
            Assert.True(await wizard.Continue.CanExecute.FirstAsync());
        }

        [Fact]
        public async Task WhoStepHoldsContinueUntilAColleagueIsChosen()
        {
            Building();
            var wizard = new SearchQuestionsViewModel();
            Assert.True(wizard.SetSearchCategory(SearchCategory.SearchCategories.Single(c => c.Type == SearchType.Colleague)));

            Assert.False(await wizard.Continue.CanExecute.FirstAsync());
            wizard.SearchRequest.SelectedColleagues.Add(new AttendeeViewModel(new PersonModel("sam.patel@selrovik.example")));
            Assert.True(await wizard.Continue.CanExecute.FirstAsync());
        }
    }
}
