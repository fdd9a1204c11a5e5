using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Workspace;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Spaces;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;
using Xunit;
using ZallaRa.Extensions;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    /// <summary>
    /// Spaces and bookings, signed in to building 10. The app and its API stand-in are shared with the other
    /// areas, so each test makes the bookings it changes, on days and desks of its own.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class BookingsTests
    {
        private readonly AppFixture _app;

        /// <summary>
        /// xUnit builds a new instance for each test, so SignIn runs before every test; when the
        /// app is already home, its loop ends at once.
        /// </summary>
        public BookingsTests(AppFixture app)
        {
            _app = app;
            app.SignIn();
        }

        /// <summary>
        /// A booking made through the API, as another device would; ownerEmail books it for a colleague.
        /// </summary>
        private static async Task<string> Book(string spaceId, int nodeId, DateTime start, int hours, string name, string ownerEmail = null)
        {
            // Start and end are converted to UTC before sending. nodeId is the floor: 11 for the
            // HP-G spaces and 12 for HP-1, which is what the floor filter test below relies on.
            var response = await IBSSAPIService.CreateBookingAsync(nodeId, spaceId, name, start.ToUniversalTime(), start.AddHours(hours).ToUniversalTime(), false, false, 1, ownerEmail);
            // The server's message is the assertion text, so a refused booking shows its reason.
            Assert.True(response.IsSuccessful, response.Message);
            return response.Model.Booking_Id;
        }

        /// <summary>
        /// Local wall-clock time, e.g. DayAt(31, 9) is 09:00 thirty-one days after today; callers
        /// convert with ToUniversalTime before comparing with listed bookings.
        /// </summary>
        private static DateTime DayAt(int days, int hour) => DateTime.Today.AddDays(days).AddHours(hour);

        /// <summary>
        /// A view model made outside any page refreshes from the API for the signed-in user, so the
        /// result reflects the server, not what a page shows.
        /// </summary>
        private static async Task<BookingItemViewModel[]> MyBookingsAsync()
        {
            var bookings = new SpacesBookingViewModel();
            await bookings.RefreshBookingsAsync();
            return bookings.BookingGroups.ToArray();
        }

        /// <summary>
        /// Depth-first over logical children, root included; returns the first element of type T,
        /// or null when there is none.
        /// </summary>
        private static T Find<T>(Element root) where T : Element =>
            root is T found ? found : ((IElementController)root).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

        [Fact]
        public async Task ASpaceDetailOpensFromItsRouteAndFromSearch()
        {
            // The page can be on screen before its space is filled in, so the wait checks the type
            // and the name together.
            _app.GoTo("detail?sp=HP-G-MR1");
            AppFixture.WaitFor(() => AppFixture.CurrentPage is SpaceDetailPage && AppFixture.Screen.Contains("Boardroom"), "the Boardroom");
            Assert.Contains("Capacity 12", AppFixture.Screen);

            var building = BuildingService.Instance.SelectedBuilding;
            // Spaces must be loaded before Single, which throws when the seeded space is missing
            // or listed twice.
            await building.LoadSpacesAsync();
            var huddle = building.Spaces.Single(s => s.SpaceId == "HP-G-MR2");
            AppFixture.Ui(() => huddle.SearchShowDetailCommand.Execute(null));
            // Comparing BindingContext by reference proves the opened page shows this very space.
            AppFixture.WaitFor(() => AppFixture.CurrentPage?.BindingContext == huddle, "the Huddle Room");
            Assert.Contains("Huddle Room", AppFixture.Screen);
        }

        [Fact]
        public async Task ABookingMadeShowsInMyBookings()
        {
            _app.GoTo("detail?sp=HP-1-D12");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Desk 1.12"), "the desk");
            AppFixture.Tap(AppResources.Booking_Header);
            var booking = (SpaceAppointment)AppFixture.WaitForPage<BookingDetailPage>().BindingContext;
            // The booking's fields are set directly on the UI thread rather than through the
            // pickers; day 31 keeps this desk clear of the other tests.
            AppFixture.Ui(() =>
            {
                booking.Day = DateTime.Today.AddDays(31);
                booking.StartTimeOfDay = TimeSpan.FromHours(9);
                booking.EndTimeOfDay = TimeSpan.FromHours(10);
                booking.Subject = "Quiet desk";
            });
            AppFixture.Tap(AppResources.Booking_Save);
            // Id is set only once the server accepted the booking; waiting for the page to leave
            // as well avoids reading before the save finished.
            AppFixture.WaitFor(() => booking.Id != null && !(AppFixture.CurrentPage is BookingDetailPage), "the booking to be made");

            // Id is held as an object, hence the cast to match BookingId.
            var made = (await MyBookingsAsync()).Single(b => b.BookingId == (string)booking.Id);
            Assert.Equal("Quiet desk", made.Title);
            Assert.Equal("HP-1-D12", made.SpaceId);
            Assert.Equal(DayAt(31, 9).ToUniversalTime(), made.StartTime);
        }

        [Fact]
        public async Task AnAmendedBookingKeepsItsChange()
        {
            // Made through the API from 09:00 to 10:00 on day 32, then amended in the UI to end at
            // 11:00 with a new subject.
            var id = await Book("HP-1-D12", 12, DayAt(32, 9), 1, "Focus");

            _app.GoTo($"//bookings/booking?id={id}");
            // The booking loads after the page appears, so the wait is on its subject, not on the
            // page type.
            AppFixture.WaitFor(() => (AppFixture.CurrentPage?.BindingContext as SpaceAppointment)?.Subject == "Focus", "the booking");
            var booking = (SpaceAppointment)AppFixture.CurrentPage.BindingContext;
            AppFixture.Ui(() =>
            {
                booking.Subject = "Focus block";
                booking.EndTimeOfDay = TimeSpan.FromHours(11);
            });
            AppFixture.Tap(AppResources.Booking_Save);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is BookingDetailPage), "the page to close");

            var amended = (await MyBookingsAsync()).Single(b => b.BookingId == id);
            Assert.Equal("Focus block", amended.Title);
            Assert.Equal(DayAt(32, 11).ToUniversalTime(), amended.EndTime);
            Assert.Equal("Amended", amended.Status);
        }

        [Fact]
        public async Task AttendeesAndVisitorsAreKeptWithTheBooking()
        {
            var id = await Book("HP-G-MR2", 11, DayAt(38, 9), 1, "Team sync");
            _app.GoTo($"//bookings/booking?id={id}");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Team sync"), "the booking");
            AppFixture.Tap(AppResources.Booking_Attendees);
            var page = AppFixture.WaitForPage<BookingAttendeesPage>();
            AppFixture.Tap(AppResources.Booking_Add);
            AppFixture.Type("Sam");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Sam Patel"), "Sam Patel offered");
            AppFixture.Tap("Sam Patel");
            AppFixture.WaitFor(() => ((SpaceAppointment)page.BindingContext).Attendees.Any(), "Sam Patel added");

            // A visitor: an e-mail not in the directory, then the details the popup asks for.
            AppFixture.Type("ana.lopez@example.com");
            // Completing the entry with an address that is not in the directory opens the visitor
            // popup. Its first and last name entries are the third and fourth visible entries,
            // indexes 2 and 3.
            AppFixture.Ui(() => ((IEntryController)Find<Entry>(Find<SfTextInputLayout>(page))).SendCompleted());
            AppFixture.Pump();
            AppFixture.Type("Ana", 2);
            AppFixture.Type("Lopez", 3);
            AppFixture.Tap(AppResources.Booking_AddVisitor);
            // Back leaves the attendees page for the booking page, where Save keeps the attendees
            // with the booking.
            AppFixture.Back();
            AppFixture.Tap(AppResources.Booking_Save);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is BookingDetailPage), "the booking to be saved");

            // Opened again from my bookings ("View" beside the swiped booking) and from its link.
            _app.GoTo("//bookings?tab=0");
            // The page holds more than one list view; the one whose items are bookings is taken,
            // and Single fails if there are two.
            var list = AppFixture.Ui(() => ((Element)AppFixture.CurrentPage).Descendants().OfType<SfListView>().Single(l => l.ItemsSource is System.Collections.Generic.IEnumerable<BookingItemViewModel>));
            AppFixture.WaitFor(() => ((System.Collections.Generic.IEnumerable<BookingItemViewModel>)list.ItemsSource).Any(b => b.BookingId == id), "the booking listed");
            // A left swipe reveals the row's swipe buttons, from which "View" is tapped next.
            AppFixture.Ui(() => list.SwipeItem(((System.Collections.Generic.IEnumerable<BookingItemViewModel>)list.ItemsSource).Single(b => b.BookingId == id), SwipeDirection.Left));
            AppFixture.Tap(AppResources.Swipe_View);
            AppFixture.WaitForPage<BookingDetailPage>();
            // Attendees are shown comma-joined, the directory person first and the visitor after.
            Assert.Contains("Sam Patel, Ana Lopez", AppFixture.Screen);
            _app.GoTo($"//bookings/booking?id={id}");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Sam Patel, Ana Lopez"), "the attendees from the link");
        }

        [Fact]
        public async Task PullingMyBookingsListsABookingMadeElsewhere()
        {
            _app.GoTo("//bookings?tab=0");
            // Waiting for a seeded booking first makes sure the list has loaded before the new
            // booking is made behind its back.
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Design sprint"), "my bookings");
            await Book("HP-G-D03", 11, DayAt(40, 9), 1, "Made elsewhere");

            Assert.True(AndroidLauncher.Screen.Pull());
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Made elsewhere"), "the new booking");
            // The test ends only after the refresh indicator stops, so the next test does not
            // start during a refresh.
            AppFixture.WaitFor(() => AppFixture.Ui(() => !Find<SfPullToRefresh>(AppFixture.CurrentPage).IsRefreshing), "the refresh to end");
        }

        [Fact]
        public async Task AnOpenedBookingKeepsTimesOffTheInterval()
        {
            // 00:53, a minute off any booking interval; opening and saving the booking must leave
            // both start and end as they were.
            var start = DayAt(39, 0).AddMinutes(53);
            var id = await Book("HP-G-D03", 11, start, 1, "Odd times");
            _app.GoTo($"//bookings/booking?id={id}");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Odd times"), "the booking");
            // The first visible entry holds the subject, so only the name changes.
            AppFixture.Type("Odd times renamed");
            AppFixture.Tap(AppResources.Booking_Save);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is BookingDetailPage), "the booking to be saved");

            var saved = (await MyBookingsAsync()).Single(b => b.BookingId == id);
            Assert.Equal(start.ToUniversalTime(), saved.StartTime);
            Assert.Equal(start.AddHours(1).ToUniversalTime(), saved.EndTime);
        }

        [Fact]
        public async Task AnEndBeforeTheStartFallsOnTheNextDay()
        {
            await BuildingService.Instance.SelectedBuilding.LoadSpacesAsync();
            var space = BuildingService.Instance.SelectedBuilding.Spaces.Single(s => s.SpaceId == "HP-G-D03");
            var day = DateTime.Today.AddDays(40);
            // An end of 00:30 that is before the 23:30 start is taken as the next day, so the end
            // becomes day + 1 at 00:30. Setting the end time of day to 00:15 below keeps it on
            // that next day. Nothing is saved.
            AppFixture.Ui(() => space.BookFromSearchCommand.Execute(new SearchRequest { Date = day, StartTime = new TimeSpan(23, 30, 0), EndTime = new TimeSpan(0, 30, 0) }));
            var booking = (SpaceAppointment)AppFixture.WaitForPage<BookingDetailPage>().BindingContext;
            Assert.Equal(day.AddDays(1).AddMinutes(30), booking.EndTime);

            AppFixture.Ui(() => booking.EndTimeOfDay = TimeSpan.FromMinutes(15));
            Assert.Equal(day.AddDays(1).AddMinutes(15), booking.EndTime);
        }

        [Fact]
        public void AnUnknownBookingSaysSoOnceAndGoesBack()
        {
            _app.GoTo("//bookings/booking?id=B-9999");
            // B-9999 is not in the seeded data, so opening it shows the not-found popup. One OK
            // must leave both the popup and the booking page; a second popup would fail the wait.
            AppFixture.WaitForPage<DefaultPopup>();
            Assert.Contains(App.ErrorResources["Error_NotFound"], AppFixture.Screen);
            AppFixture.Tap(AppResources.OK);
            AppFixture.WaitFor(() => !(AppFixture.CurrentPage is BookingDetailPage || AppFixture.CurrentPage is DefaultPopup), "the page to go back");
        }

        [Fact]
        public async Task BookingsForOthersFilterByStatusFloorAndTime()
        {
            var day = DateTime.Today.AddDays(33);
            var ground = await Book("HP-G-D03", 11, day.AddHours(9), 1, "For Sam", "sam.patel@selrovik.example");
            var first = await Book("HP-1-D12", 12, day.AddHours(14), 1, "For Priya", "priya.nair@selrovik.example");
            // Saving the Priya booking unchanged through the update call makes its status Amended,
            // so the status filter below has one booking to tell apart.
            Assert.True((await IBSSAPIService.UpdateBookingAsync(12, first, "For Priya", day.AddHours(14).ToUniversalTime(), day.AddHours(15).ToUniversalTime(), false, false, 1)).IsSuccessful);

            var forOthers = new ForOthersBookingsViewModel { Date = day };
            // Refreshes and returns the ids sorted, so the comparisons do not depend on list
            // order. Exact equality holds only because no other test books day 33.
            async Task<string[]> Shown()
            {
                await forOthers.Refresh.Execute();
                return forOthers.AllBookings.Select(b => b.BookingId).OrderBy(b => b).ToArray();
            }

            Assert.Equal(new[] { ground, first }.OrderBy(b => b), await Shown());
            forOthers.Status = AppResources.Amended;
            Assert.Equal(new[] { first }, await Shown());
            forOthers.Status = AppResources.All;
            forOthers.Floor = forOthers.Floors.Single(f => f.NodeId == 11);
            Assert.Equal(new[] { ground }, await Shown());
            forOthers.Floor = forOthers.Floors[0];
            // Floors[0] must take in node 12 for the next result to hold. With a start of 12:00,
            // the 14:00 booking is the only one left; the 09:00 one starts before.
            forOthers.StartTime = TimeSpan.FromHours(12);
            Assert.Equal(new[] { first }, await Shown());
        }

        [Fact]
        public async Task CancelledBookingsAreGone()
        {
            var day = DateTime.Today.AddDays(34);
            var forTom = await Book("HP-G-D03", 11, day.AddHours(9), 1, "For Tom", "tom.becker@selrovik.example");
            var forLena = await Book("HP-1-D12", 12, day.AddHours(9), 1, "For Lena", "lena.okafor@selrovik.example");
            var mine = await Book("HP-G-D03", 11, day.AddHours(13), 1, "Mine");

            // Several at once: the selected bookings made for others.
            var forOthers = new ForOthersBookingsViewModel { Date = day };
            await forOthers.Refresh.Execute();
            // Every booking for others that day is selected and cancelled with one command; the
            // snapshot with ToList is taken before the selection is filled.
            foreach (var booking in forOthers.AllBookings.ToList())
                forOthers.SelectedBookings.Add(booking);
            await forOthers.CancelBookings.Execute();
            Assert.DoesNotContain(forOthers.AllBookings, b => b.BookingId == forTom || b.BookingId == forLena);

            // One: a booking of my own.
            var spaces = new SpacesBookingViewModel();
            await spaces.RefreshBookingsAsync();
            // Own bookings are cancelled one at a time through SpacesBookingViewModel, which lists
            // them, unlike the for-others view.
            await spaces.CancelBooking.Execute(spaces.BookingGroups.Single(b => b.BookingId == mine));
            Assert.DoesNotContain(spaces.BookingGroups, b => b.BookingId == mine);
        }

        [Fact]
        public async Task AnExtensionMovesTheEndTime()
        {
            var id = await Book("HP-G-D03", 11, DayAt(35, 9), 1, "Extend me");
            _app.GoTo($"//bookings/booking?id={id}");
            AppFixture.WaitFor(() => AppFixture.CurrentPage?.BindingContext is SpaceAppointment, "the booking");
            var booking = (SpaceAppointment)AppFixture.CurrentPage.BindingContext;

            AppFixture.Tap(AppResources.Booking_Extend);
            var popup = AppFixture.WaitForPage<ExtendBookingPopup>();
            // The popup opens with no length chosen; tapping "30 mins" and OK moves the 10:00 end
            // to 10:30, on the page and on the server.
            Assert.False(popup.ViewModel.IsChoiceSelected);
            AppFixture.Tap("30 mins");
            AppFixture.Tap(AppResources.OK);
            AppFixture.WaitFor(() => booking.EndTime == DayAt(35, 10).AddMinutes(30), "the new end");

            Assert.Equal(DayAt(35, 10).AddMinutes(30).ToUniversalTime(), (await MyBookingsAsync()).Single(b => b.BookingId == id).EndTime);
        }

        [Fact]
        public void AnInvalidAttendeeEmailSetsHasError()
        {
            _app.GoTo("detail?sp=HP-G-MR2");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Huddle Room"), "the Huddle Room");
            AppFixture.Tap(AppResources.Booking_Header);
            AppFixture.WaitForPage<BookingDetailPage>();
            AppFixture.Tap(AppResources.Booking_Attendees);
            var page = AppFixture.WaitForPage<BookingAttendeesPage>();
            var input = AppFixture.Ui(() => Find<SfTextInputLayout>(page));
            var entry = AppFixture.Ui(() => Find<Entry>(input));

            // Text is set and completion sent directly, so validation runs as if the user pressed
            // enter. An invalid address sets HasError, and a valid one clears it again.
            AppFixture.Ui(() => entry.Text = "not-an-email");
            AppFixture.Ui(() => ((IEntryController)entry).SendCompleted());
            AppFixture.Pump();
            Assert.True(input.HasError);

            AppFixture.Ui(() => entry.Text = "visitor@example.com");
            AppFixture.Ui(() => ((IEntryController)entry).SendCompleted());
            AppFixture.Pump();
            Assert.False(input.HasError);
        }

        [Fact]
        public async Task TheCancelButtonOnlyShowsWithASelection()
        {
            // A booking on day 36 makes sure that day's list is not empty. tab=3 opens the
            // all-bookings view.
            await Book("HP-G-D03", 11, DayAt(36, 9), 1, "Listed");
            _app.GoTo("//bookings?tab=3");
            AppFixture.WaitFor(() => Find<AllBookingsView>(AppFixture.CurrentPage) != null, "all bookings");
            var view = AppFixture.Ui(() => Find<AllBookingsView>(AppFixture.CurrentPage));
            // The first refresh is awaited so the initial load cannot overwrite the list; the
            // second one loads day 36.
            var refresh = AppFixture.Ui(() => view.Refresh());
            AppFixture.WaitFor(() => refresh.IsCompleted, "the list");
            AppFixture.Ui(() => view.ViewModel.Date = DateTime.Today.AddDays(36));
            refresh = AppFixture.Ui(() => view.Refresh());
            AppFixture.WaitFor(() => refresh.IsCompleted, "the list of that day");
            AppFixture.Pump();

            // The code-built view keeps its bottom panel in a field.
            var panel = (SfBorder)typeof(AllBookingsView).GetField("BottomPanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
            Assert.NotEmpty(view.ViewModel.AllBookings);
            Assert.False(panel.IsVisible);
            AppFixture.Ui(() => view.ViewModel.SelectedBookings.Add(view.ViewModel.AllBookings.First()));
            AppFixture.Pump();
            Assert.True(panel.IsVisible);
        }

        [Fact]
        public async Task BookingTimesKeepTheBuildingsMinimum()
        {
            await BuildingService.Instance.SelectedBuilding.LoadSpacesAsync();
            var space = BuildingService.Instance.SelectedBuilding.Spaces.First(s => s.IsBookable);
            var step = SpaceAppointment.Interval(space.Building);
            var start = DayAt(1, 10).AddMinutes(7);
            // A 10:07 start with a 3-minute length. With an interval of 15, the start becomes
            // 10:15: a multiple of the step, within one step after 10:07. The end is pushed to at
            // least max(15, step) minutes later.
            var booking = new SpaceAppointment(space, null, start, start.AddMinutes(3), "Short", null, true, Color.Default, null, null, false);

            Assert.Equal(0, booking.StartTime.Minute % step);
            Assert.InRange(booking.StartTime, start, start.AddMinutes(step));
            Assert.True(booking.EndTime - booking.StartTime >= TimeSpan.FromMinutes(Math.Max(15, step)));
            // Setting an end one minute after the start is pushed out again to the same minimum.
            booking.EndTime = booking.StartTime.AddMinutes(1);
            Assert.True(booking.EndTime - booking.StartTime >= TimeSpan.FromMinutes(Math.Max(15, step)));
        }

        [Fact]
        public async Task MyBookingsAreGroupedTodayTomorrowAndByDate()
        {
            var tomorrow = await Book("HP-G-D03", 11, DayAt(1, 6), 1, "Early desk");
            var later = await Book("HP-G-D03", 11, DayAt(37, 9), 1, "Later desk");
            var building = BuildingService.Instance.SelectedBuilding;
            // "Today" is taken in the building's time zone from UTC now, as the grouping is judged
            // there rather than in the device's zone.
            var today = DateTime.UtcNow.ToTimeZone(building.TimeZone, building.TimeZoneDST).Date;
            string Expected(BookingItemViewModel b)
            {
                var day = b.StartTime.ToTimeZone(building.TimeZone, building.TimeZoneDST).Date;
                return day == today ? AppResources.Booking_Today : day == today.AddDays(1) ? AppResources.Booking_Tomorrow : day.ToLongDateString();
            }

            var bookings = await MyBookingsAsync();
            Assert.Equal(DayAt(37, 9).ToUniversalTime().ToTimeZone(building.TimeZone, building.TimeZoneDST).ToLongDateString(), bookings.Single(b => b.BookingId == later).Day);
            // The 06:00 local booking may fall on another date in the building's zone, so it is
            // checked against Expected rather than against Booking_Tomorrow directly.
            Assert.Equal(Expected(bookings.Single(b => b.BookingId == tomorrow)), bookings.Single(b => b.BookingId == tomorrow).Day);
            Assert.All(bookings, b => Assert.Equal(Expected(b), b.Day));
            // Bookings that have already ended are not listed.
            Assert.DoesNotContain(bookings, b => b.EndTime < DateTime.UtcNow);
        }
    }
}
