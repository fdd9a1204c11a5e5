using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IbssApiServer;
using Newtonsoft.Json.Linq;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Workspace;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    /// <summary>
    /// Spaces and bookings against the API stand-in, signed in as its seeded user in building 10.
    /// </summary>
    public class BookingsTests
    {
        private const string Me = "jordan.hale@selrovik.example";

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        static BookingsTests()
        {
            setenv("SSL_CERT_FILE", Path.Combine(AppContext.BaseDirectory, "cert", "server.pem"), 1);
            Forms.Init(null, null);
        }

        private class Host : FormsAppCompatActivity
        {
            public void Show(Application app) => LoadApplication(app);
        }

        /// <summary>
        /// The stand-in started and signed in, the buildings loaded and building 10 selected with full rights.
        /// </summary>
        private static async Task<ApiServerHandle> SignInAsync()
        {
            var server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, server.ApiUrl);
            server.Store.Tokens["bookings-test"] = new JObject { ["User"] = Me, ["Expires"] = DateTime.UtcNow.AddHours(1) };
            IBSSAPIService.ApiCode = server.ApiCode;
            IBSSAPIService.Token = "bookings-test";
            App.User = new User(Me, "bookings-test", null, "Jordan", "Hale", "Jordan Hale", true);
            // The account signed in with, whose last building is 10 (its setter is the sign-in's own).
            typeof(App).GetProperty(nameof(App.ActiveSubscription)).SetValue(null, new SubscriptionViewModel { LastSelectedBuildingId = 10 });
            Assert.True((await BuildingService.Instance.LoadBuildings()).IsSuccessful);
            BuildingService.Instance.SelectedBuilding = BuildingService.Instance.Buildings.Single(b => b.BuildingId == 10);
            AppRights.CreateFullAccess();
            return server;
        }

        private static App ShowShell()
        {
            App app = null;
            HeadlessPlatform.RunOnUiThread(() =>
            {
                app = new App();
                new Host().Show(app);
                app.MainPage = new AppShell();
                ((AppShell)app.MainPage).Initialize();
            });
            HeadlessPlatform.PumpUntilIdle();
            return app;
        }

        /// <summary>
        /// Runs a command on the UI thread, as a button does, and waits until the condition holds.
        /// </summary>
        private static void Click(System.Windows.Input.ICommand command, object parameter, Func<bool> done)
        {
            HeadlessPlatform.RunOnUiThread(() => command.Execute(parameter));
            Assert.True(HeadlessPlatform.WaitFor(done));
        }

        private static async Task<SpaceViewModel> Space(string spaceId)
        {
            var building = BuildingService.Instance.SelectedBuilding;
            await building.LoadSpacesAsync();
            return building.Spaces.Single(s => s.SpaceId == spaceId);
        }

        private static async Task<BookingItemViewModel[]> MyBookingsAsync()
        {
            var bookings = new SpacesBookingViewModel();
            await bookings.RefreshBookingsAsync();
            return bookings.BookingGroups.ToArray();
        }

        private static DateTime TomorrowAt(int hour) => DateTime.Today.AddDays(1).AddHours(hour);

        [Fact]
        public async Task ASpaceDetailOpensFromItsRouteAndFromSearch()
        {
            await using var server = await SignInAsync();
            ShowShell();

            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("detail?sp=HP-G-MR1", true));
            Assert.True(HeadlessPlatform.WaitFor(() => (HeadlessPlatform.CurrentPage?.BindingContext as SpaceViewModel)?.SpaceId == "HP-G-MR1"));
            Assert.IsType<SpaceDetailPage>(HeadlessPlatform.CurrentPage);
            Assert.Contains("Boardroom", HeadlessPlatform.DescribeScreen());

            var huddle = await Space("HP-G-MR2");
            HeadlessPlatform.RunOnUiThread(() => huddle.SearchShowDetailCommand.Execute(null));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage?.BindingContext == huddle));
        }

        [Fact]
        public async Task ABookingMadeShowsInMyBookings()
        {
            await using var server = await SignInAsync();
            ShowShell();
            var space = await Space("HP-G-D02");
            var appointment = new SpaceAppointment(space, null, TomorrowAt(10), TomorrowAt(11), "Focus time", null, true, Color.Default, null, null, false);

            var page = HeadlessPlatform.RunOnUiThread(() => new BookingDetailPage(appointment));
            var booking = (SpaceAppointment)page.BindingContext;
            Click(booking.SaveCommand, null, () => booking.Id != null && !booking.IsBusy);

            var made = (await MyBookingsAsync()).Single(b => b.BookingId == (string)booking.Id);
            Assert.Equal("Focus time", made.Title);
            Assert.Equal("HP-G-D02", made.SpaceId);
        }

        [Fact]
        public async Task AnAmendedBookingKeepsItsChange()
        {
            await using var server = await SignInAsync();
            ShowShell();

            HeadlessPlatform.RunOnUiThread(() => _ = App.Navigate("//bookings/booking?id=B-1003", true));
            Assert.True(HeadlessPlatform.WaitFor(() => HeadlessPlatform.CurrentPage?.BindingContext is SpaceAppointment));
            var booking = (SpaceAppointment)HeadlessPlatform.CurrentPage.BindingContext;
            Assert.Equal("Design sprint", booking.Subject);
            booking.Subject = "Design review";
            var end = booking.EndTime.AddMinutes(30);
            booking.EndTime = end;
            Click(booking.SaveCommand, null, () => !booking.IsBusy);
            HeadlessPlatform.PumpUntilIdle();

            var amended = (await MyBookingsAsync()).Single(b => b.BookingId == "B-1003");
            Assert.Equal("Design review", amended.Title);
            Assert.Equal(end.ToUniversalTime(), amended.EndTime);
            Assert.Equal("Amended", amended.Status);
        }

        [Fact]
        public async Task BookingsForOthersFilterByStatusFloorAndTime()
        {
            await using var server = await SignInAsync();
            var forOthers = new ForOthersBookingsViewModel();
            async Task<string[]> Shown()
            {
                await forOthers.Refresh.Execute();
                return forOthers.AllBookings.Select(b => b.BookingId).OrderBy(id => id).ToArray();
            }

            // B-1004 (ground floor, new) and B-1005 (first floor, in progress) are made for others today.
            forOthers.Date = DateTime.UtcNow.Date;
            Assert.Contains("B-1005", await Shown());
            forOthers.Status = AppResources.InProgress;
            Assert.Equal(new[] { "B-1005" }, await Shown());
            forOthers.Status = AppResources.All;
            forOthers.Floor = forOthers.Floors.Single(f => f.NodeId == 12);
            Assert.Equal(new[] { "B-1005" }, await Shown());
            forOthers.Date = DateTime.Today.AddDays(5);
            Assert.Empty(await Shown());
        }

        [Fact]
        public async Task CancelledBookingsAreGone()
        {
            await using var server = await SignInAsync();
            var forOthers = new ForOthersBookingsViewModel { Date = DateTime.UtcNow.Date };
            await forOthers.Refresh.Execute();
            var priya = forOthers.AllBookings.Single(b => b.BookingId == "B-1005");
            forOthers.SelectedBookings.Add(priya);
            await forOthers.CancelBookings.Execute();
            Assert.DoesNotContain(forOthers.AllBookings, b => b.BookingId == "B-1005");

            var mine = new SpacesBookingViewModel();
            await mine.RefreshBookingsAsync();
            var desk = mine.BookingGroups.Single(b => b.BookingId == "B-1002");
            await mine.CancelBooking.Execute(desk);
            Assert.DoesNotContain(mine.BookingGroups, b => b.BookingId == "B-1002");
        }

        [Fact]
        public async Task AnExtensionMovesTheEndTime()
        {
            await using var server = await SignInAsync();
            ShowShell();
            var booking = (await MyBookingsAsync()).Single(b => b.BookingId == "B-1001").Model;
            var end = booking.EndTime;
            var popup = new ViewModels.Bookings.Popups.ExtendBookingPopupViewModel();
            Assert.False(popup.IsChoiceSelected);
            popup.Choice = popup.BookingItems.Single(i => i.Text == "30 mins");
            Assert.True(popup.IsChoiceSelected);

            Click(booking.ExtendCommand, popup.Choice.Value, () => booking.EndTime != end);
            Assert.Equal(end.AddMinutes(30), booking.EndTime);
            Assert.Equal(end.AddMinutes(30).ToUniversalTime(), (await MyBookingsAsync()).Single(b => b.BookingId == "B-1001").EndTime);
        }

        [Fact]
        public async Task AnInvalidAttendeeEmailSetsHasError()
        {
            await using var server = await SignInAsync();
            ShowShell();
            var space = await Space("HP-G-MR1");
            var appointment = new SpaceAppointment(space, null, TomorrowAt(9), TomorrowAt(10), "Review", null, true, Color.Default, null, null, false);
            var page = HeadlessPlatform.RunOnUiThread(() => new BookingAttendeesPage(appointment));
            HeadlessPlatform.RunOnUiThread(() => Shell.Current.Navigation.PushAsync(page));
            HeadlessPlatform.PumpUntilIdle();

            var input = page.FindByName<SfTextInputLayout>("attendeeTextInput");
            var entry = page.FindByName<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>("autoCompleteAttendees");
            HeadlessPlatform.RunOnUiThread(() =>
            {
                entry.Text = "not-an-email";
                ((IEntryController)FindEntry(entry)).SendCompleted();
            });
            HeadlessPlatform.PumpUntilIdle();
            Assert.True(input.HasError);

            HeadlessPlatform.RunOnUiThread(() =>
            {
                entry.Text = "visitor@example.com";
                ((IEntryController)FindEntry(entry)).SendCompleted();
            });
            HeadlessPlatform.PumpUntilIdle();
            Assert.False(input.HasError);
        }

        private static Entry FindEntry(Element element) =>
            element as Entry ?? (element as IElementController)?.LogicalChildren.Select(FindEntry).FirstOrDefault(e => e != null);

        [Fact]
        public async Task TheCancelButtonOnlyShowsWithASelection()
        {
            await using var server = await SignInAsync();
            ShowShell();
            var view = HeadlessPlatform.RunOnUiThread(() => new AllBookingsView());
            HeadlessPlatform.RunOnUiThread(() => Shell.Current.Navigation.PushAsync(new ContentPage { Content = view }));
            HeadlessPlatform.PumpUntilIdle();
            var refresh = HeadlessPlatform.RunOnUiThread(() => view.Refresh());
            Assert.True(HeadlessPlatform.WaitFor(() => refresh.IsCompleted));

            // The code-built view keeps its bottom panel in a field.
            var panel = (Syncfusion.XForms.Border.SfBorder)typeof(AllBookingsView)
                .GetField("BottomPanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
            Assert.NotEmpty(view.ViewModel.AllBookings);
            Assert.False(panel.IsVisible);
            HeadlessPlatform.RunOnUiThread(() => view.ViewModel.SelectedBookings.Add(view.ViewModel.AllBookings.First()));
            HeadlessPlatform.PumpUntilIdle();
            Assert.True(panel.IsVisible);
        }

        [Fact]
        public async Task BookingTimesKeepTheBuildingsMinimum()
        {
            await using var server = await SignInAsync();
            var space = await Space("HP-G-MR2");
            var start = TomorrowAt(10).AddMinutes(7);
            var booking = new SpaceAppointment(space, null, start, start.AddMinutes(3), "Short", null, true, Color.Default, null, null, false);

            var step = SpaceAppointment.Interval(space.Building);
            Assert.Equal(0, booking.StartTime.Minute % step);
            Assert.True(booking.StartTime >= start);
            Assert.True(booking.EndTime - booking.StartTime >= TimeSpan.FromMinutes(Math.Max(15, step)));

            booking.EndTime = booking.StartTime.AddMinutes(1);
            Assert.True(booking.EndTime - booking.StartTime >= TimeSpan.FromMinutes(Math.Max(15, step)));
        }

        [Fact]
        public async Task MyBookingsAreGroupedTodayTomorrowAndByDate()
        {
            await using var server = await SignInAsync();
            var bookings = await MyBookingsAsync();
            var building = BuildingService.Instance.SelectedBuilding;
            var today = DateTime.UtcNow.ToTimeZone(building.TimeZone, building.TimeZoneDST).Date;
            string Expected(BookingItemViewModel b)
            {
                var day = b.StartTime.ToTimeZone(building.TimeZone, building.TimeZoneDST).Date;
                return day == today ? "Today" : day == today.AddDays(1) ? "Tomorrow" : day.ToLongDateString();
            }

            Assert.Contains(bookings, b => b.Day == AppResources.Booking_Tomorrow);
            Assert.Contains(bookings, b => b.Day != AppResources.Booking_Today && b.Day != AppResources.Booking_Tomorrow);
            Assert.All(bookings, b => Assert.Equal(Expected(b), b.Day));
            // Past bookings are not listed.
            Assert.DoesNotContain(bookings, b => b.EndTime < DateTime.UtcNow);
        }

        [Fact]
        public async Task TheFiltersStartOnTheWholeOfTodayForAnyFloorAndStatus()
        {
            await using var server = await SignInAsync();
            var forOthers = new ForOthersBookingsViewModel();
            var all = new AllBookingsViewModel();
            foreach (var (status, floor, date, start, end) in new[]
            {
                (forOthers.Status, forOthers.Floor.Name, forOthers.Date, forOthers.StartTime, forOthers.EndTime),
                (all.Status, all.Floor.Name, all.Date, all.StartTime, all.EndTime)
            })
            {
                Assert.Equal(AppResources.All, status);
                Assert.Equal(AppResources.Any, floor);
                Assert.Equal(DateTime.Today, date);
                Assert.Equal(TimeSpan.Zero, start);
                Assert.Equal(new TimeSpan(23, 59, 59), end);
            }
        }
    }
}
