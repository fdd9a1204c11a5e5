/*
 * Drives the app's search screens through the shared AppFixture by route navigation, typing, taps
 * and waits on screen text or on a page's binding context. Guided-question tests tap Continue once
 * per question counted by the questions view model. The filter, map and favourite tests reach
 * named controls on the UI thread through AppFixture.Ui. The last two tests skip the pages:
 * Results builds a SearchRequest, lets the test fill it and runs SearchResultsViewModel.GetData
 * directly, returning space ids in result order. The class belongs to one xUnit collection, so its
 * tests run serially against one shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Search;
using SelroVik.Pages.Workspace;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Search.Questions;
using SelroVik.ViewModels.Spaces;
using SelroVik.Views.Map;
using SelroVik.Views.NavigationBar;
using Xamarin.Forms;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.Tests
{
    /// <summary>
    /// Search, the guided questions, results on the list and the map, colleagues and favourites, signed in to
    /// building 10 of the stand-in.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class SearchTests
    {
        /// <summary>
        /// Username of the colleague the colleague-booking test starts from, passed in the route
        /// query so that answer is filled in before the page shows.
        /// </summary>
        private const string Priya = "priya.nair@selrovik.example";

        private readonly AppFixture _app;

        public SearchTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so every test signs in here before it
            // runs, while the fixture itself is shared through the collection.
            _app.SignIn();
        }

        /// <summary>
        /// The expected text also serves as the description WaitFor is given, so a wait that ends
        /// without it names what was missing.
        /// </summary>
        private static void WaitForText(string text) => AppFixture.WaitFor(() => AppFixture.Screen.Contains(text), text);

        /// <summary>
        /// IsEnabled is read inside Ui because it belongs to a control; an enabled Continue button
        /// is how the tests know the current question has an answer.
        /// </summary>
        private static bool CanContinue(SearchQuestionsPage page) => AppFixture.Ui(() => page.FindByName<Button>("ContinueButton").IsEnabled);

        private static SearchQuestionsPage OpenCategory(string title)
        {
            // The category tile is chosen by its visible title, and the questions page it opens is
            // returned for the later Continue checks.
            AppFixture.Choose(title);
            return AppFixture.WaitForPage<SearchQuestionsPage>();
        }

        private static async Task<List<string>> Results(Action<SearchRequest> ask)
        {
            // The request is created inside Ui, but the caller's delegate then fills it outside
            // the UI thread.
            var request = AppFixture.Ui(() => new SearchRequest());
            ask(request);
            var results = new SearchResultsViewModel();
            // GetData gets null for both of its other arguments; the ids keep the order of
            // SearchResults, which is why callers compare against ordered arrays.
            await results.GetData(request, null, null);
            // OfType keeps only SpaceViewModel entries, so any other kind of item in SearchResults
            // is left out of the list of ids.
            return results.SearchResults.OfType<SpaceViewModel>().Select(s => s.SpaceId).ToList();
        }

        [Fact]
        public void QuickSearchListsMatchesAndOpensOne()
        {
            // A route beginning with "//" is an absolute Shell route, so the search tab opens from
            // its root whatever page was showing before.
            _app.GoTo("//search");
            AppFixture.Type("Board");
            WaitForText("Boardroom");

            AppFixture.Choose("Boardroom");
            // The detail page identifies the chosen space by its SpaceId, which must be the
            // boardroom's.
            Assert.Equal("HP-G-MR1", ((SpaceViewModel)AppFixture.WaitForPage<SpaceDetailPage>().BindingContext).SpaceId);
        }

        [Fact]
        public void GuidedSearchEndsInResultsForItsAnswersAndBooksTheNextSlot()
        {
            _app.GoTo("//search?tab=menu");
            var questions = OpenCategory("Workspaces");
            // Continue stays disabled until a space type is chosen.
            Assert.False(CanContinue(questions));

            AppFixture.Choose("MeetingRoom");
            AppFixture.WaitFor(() => CanContinue(questions), "Continue enabled by the type");
            // Tapping Continue once per question counted by the view model moves past the last
            // question and onto the results page.
            for (var step = 0; step < questions.ViewModel.QuestionsCount; step++)
                AppFixture.Tap(AppResources.Continue);

            var results = (SearchResultsViewModel)AppFixture.WaitForPage<SearchResultsPage>().BindingContext;
            AppFixture.WaitFor(() => results.SearchResults.Count > 0, "the results");
            // Every result must carry the chosen type, compared through its raw type name rather
            // than a translated label.
            Assert.All(results.SearchResults, r => Assert.Equal("MeetingRoom", ((SpaceViewModel)r).SpaceTypeRaw));

            // No time was chosen ("Anytime"): the booking takes the next slot.
            AppFixture.Choose("Boardroom");
            var booking = (SpaceAppointment)AppFixture.WaitForPage<BookingDetailPage>().BindingContext;
            // With no time chosen, the booking's start must fall between now and one hour from
            // now.
            Assert.InRange(booking.StartTime, DateTime.Now, DateTime.Now.AddHours(1));
        }

        [Fact]
        public void TheFilterNarrowsTheResultsToAFloor()
        {
            // A relative route that carries the search type opens the results page directly,
            // without the guided questions.
            _app.GoTo($"search?searchtype={SearchType.Workspace}");
            var page = AppFixture.WaitForPage<SearchResultsPage>();
            var results = (SearchResultsViewModel)page.BindingContext;
            AppFixture.WaitFor(() => results.SearchResults.Count > 0, "the results");

            AppFixture.Tap(AppResources.Search_Filter);
            AppFixture.Ui(() =>
            {
                // The floor picker is found by reference: its ItemsSource must be the request's
                // own AvailableFloors list. Single throws if no picker or more than one picker
                // matches.
                var filter = (StackLayout)page.FindByName<ScrollView>("filterView").Content;
                var floors = filter.Children.OfType<Picker>().Single(p => p.ItemsSource == results.SearchRequest.AvailableFloors);
                // Selecting node 12 only changes the picker; the results change once Search_Update
                // is tapped.
                floors.SelectedItem = results.SearchRequest.AvailableFloors.Single(f => f.NodeId == 12);
            });
            AppFixture.Tap(AppResources.Search_Update);
            // Count > 0 is checked first because All is true for an empty list, which would let
            // the wait pass before any results arrive.
            AppFixture.WaitFor(() => results.SearchResults.Count > 0 && results.SearchResults.All(r => ((SpaceViewModel)r).Floor.NodeId == 12), "the first floor's spaces");
        }

        [Fact]
        public void TheMapShowsTheFloorWithItsSpaces()
        {
            // The query opens the results on their map for floor node 11.
            _app.GoTo("search?map=1&all=1&floor=11");
            var page = AppFixture.WaitForPage<SearchResultsPage>();
            var map = AppFixture.Ui(() => page.FindByName<MapView>("MapView"));

            // The wait needs both conditions: the map can report loaded before any spaces are
            // placed on it.
            AppFixture.WaitFor(() => map.IsMapLoaded && map.ShownSpaces.Count > 0, "the floor map");
            Assert.Equal(11, map.Floor.NodeId);
            // A centre other than Point.Zero shows the boardroom was given a place on the floor
            // plan.
            Assert.Contains(map.ShownSpaces, s => s.SpaceId == "HP-G-MR1" && s.MapSpaceCenter != Point.Zero);
        }

        [Fact]
        public void AColleaguesBookingLeadsToBookingNearThem()
        {
            // Because the colleague is in the route, Continue becomes enabled without anything
            // being typed.
            _app.GoTo($"searchquestions?searchtype={SearchType.Colleague}&colleague={Priya}");
            var questions = AppFixture.WaitForPage<SearchQuestionsPage>();
            AppFixture.WaitFor(() => CanContinue(questions), "Continue enabled by the colleague");
            // Two Continue taps take the colleague questions through to the colleague's results
            // page.
            AppFixture.Tap(AppResources.Continue);
            AppFixture.Tap(AppResources.Continue);

            AppFixture.WaitForPage<SearchColleagueResultsPage>();
            WaitForText("Desk 1.11");
            AppFixture.Choose("Desk 1.11");
            var nearby = AppFixture.WaitForPage<SearchColleagueBookingPage>();
            AppFixture.WaitFor(() => nearby.ViewModel.ProximityResults.Count > 0, "the spaces nearby");
            // The first proximity result must be desk 1.12, next to the colleague's desk 1.11.
            Assert.Equal("HP-1-D12", nearby.ViewModel.ProximityResults.First().SpaceId);

            AppFixture.Choose("Desk 1.12");
            AppFixture.WaitForPage<BookingDetailPage>();
        }

        [Fact]
        public async Task AFavouriteColleagueShowsInFavourites()
        {
            // The favourite is saved through the view model, made on the UI thread with a fresh
            // request, rather than through the pages; the favourites tab must then show it.
            var who = AppFixture.Ui(() => new SearchQuestionWhoViewModel(new SearchRequest()));
            await who.AddFavourite(new AttendeeViewModel(new PersonModel("sam.patel@selrovik.example", "Sam", "Patel", "Sam Patel")));

            _app.GoTo("//search?tab=favourites");
            AppFixture.Tap(AppResources.Favourite_Colleagues);
            WaitForText("Sam Patel");
        }

        [Fact]
        public void AColleagueFoundInTheDirectoryLeadsToTheirBookings()
        {
            _app.GoTo($"searchquestions?searchtype={SearchType.Colleague}");
            var questions = AppFixture.WaitForPage<SearchQuestionsPage>();
            Assert.False(CanContinue(questions));

            AppFixture.Type("priya");
            // The directory button is tapped by its literal caption, which is not taken from
            // AppResources.
            AppFixture.Tap("SEARCH DIRECTORY");
            WaitForText("Priya Nair");
            AppFixture.Tap("Priya Nair");
            AppFixture.WaitFor(() => CanContinue(questions), "Continue enabled by the colleague");
            AppFixture.Tap(AppResources.Continue);
            AppFixture.Tap(AppResources.Continue);
            AppFixture.WaitForPage<SearchColleagueResultsPage>();
            WaitForText("Desk 1.11");
        }

        [Fact]
        public void TheStarsOfASpaceAndOfItsBookingKeepItInFavourites()
        {
            _app.GoTo("detail?sp=HP-G-MR1");
            var space = AppFixture.WaitForPage<SpaceDetailPage>();
            // Waiting for the navigation bar title, read from its TitleView label, makes sure the
            // space has loaded before its star is tapped.
            AppFixture.WaitFor(() => AppFixture.Ui(() => ((Label)space.FindByName<CustomNavigationBar>("navigationBar").TitleView).Text) == "Boardroom", "the title");
            // The first tap marks the boardroom as a favourite.
            TapStar(space);

            // Favourites read the saved preferences again.
            _app.GoTo("//search?tab=favourites");
            AppFixture.Tap(AppResources.Favourite_Spaces);
            WaitForText("Boardroom");

            AppFixture.Choose("Boardroom");
            // Booking_Header opens a booking page for the same boardroom.
            AppFixture.Tap(AppResources.Booking_Header);
            var booking = AppFixture.WaitForPage<BookingDetailPage>();
            // The booking page's star acts on the same space, so this second tap must leave
            // Space.IsFavourite false.
            TapStar(booking);
            AppFixture.WaitFor(() => !((SpaceAppointment)booking.BindingContext).Space.IsFavourite, "no favourite");
        }

        /// <summary>
        /// Fires every tap recognizer on the named FavouriteButton through SendTapped on the UI
        /// thread, so the tap does not depend on layout or hit testing.
        /// </summary>
        private static void TapStar(Page page) => AppFixture.Ui(() =>
        {
            var star = page.FindByName<CustomNavBarButton>("FavouriteButton");
            foreach (var tap in star.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(star);
        });

        [Fact]
        public void BadRouteValuesAreIgnored()
        {
            // Every value except starttime cannot be parsed; starttime is 09:30 with its colon
            // URL-encoded as %3A.
            _app.GoTo("search?date=abc&mincapacity=x&available=yes&starttime=09%3A30");
            var results = (SearchResultsViewModel)AppFixture.WaitForPage<SearchResultsPage>().BindingContext;
            // SearchRequest stays null until the page has read its route, so the asserts wait for
            // it.
            AppFixture.WaitFor(() => results.SearchRequest != null, "the request");

            // The unparseable values fall back to today, a minimum capacity of 1 and
            // AsSoonAsPossible false, while the encoded start time is decoded to 9:30.
            Assert.Equal(DateTime.Today, results.SearchRequest.Date);
            Assert.Equal(1, results.SearchRequest.SelectedMinCapacity);
            Assert.False(results.SearchRequest.AsSoonAsPossible);
            Assert.Equal(new TimeSpan(9, 30, 0), results.SearchRequest.StartTime);
        }

        [Fact]
        public async Task ResultsKeepTheTypeFloorCapacityAndServicesAsked()
        {
            // The type, floor and capacity filters combine: a meeting room on floor 11 seating at
            // least 6 leaves exactly one space.
            Assert.Equal(new[] { "HP-G-MR1" }, await Results(r =>
            {
                r.SelectedSearchTypeItem = r.SpaceTypes.Single(t => t.NameRaw == "MeetingRoom");
                r.SelectedFloor = r.AvailableFloors.Single(f => f.NodeId == 11);
                r.SelectedMinCapacity = 6;
            }));
            // Hearing aids alone gives two spaces, in this order.
            Assert.Equal(new[] { "HP-G-MR1", "HP-1-MR3" }, await Results(r => r.NeedHearingAids = true));
        }

        [Fact]
        public async Task WithoutATypeWorkspacesAreTheBookableSpacesAndAmenitiesTheOthers()
        {
            // Without a type, the Workspace category leaves out the space that the Amenity
            // category returns on its own.
            Assert.DoesNotContain("HP-G-LK1", await Results(r => r.SearchCategory = SearchType.Workspace));
            Assert.Equal(new[] { "HP-G-LK1" }, await Results(r => r.SearchCategory = SearchType.Amenity));
        }
    }
}
