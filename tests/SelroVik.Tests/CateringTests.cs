/*
 * Drives the booking extras (catering, room clearing, presentation aids) and lockers through the
 * headless app, checking results in the fixture's server store, then tests the order and equipment
 * view models on their own. The UI tests navigate by route, tap on resource-labelled text, and
 * wait for a page or a polled condition before each next step. The helpers chain: Book leaves the
 * booking's extras popup showing, a test taps an extra, EnterCostCode gets past the cost-code
 * popup to a loaded menu, and Order sets a quantity and confirms. BookWithCatering seeds a booking
 * and order through the API, and OpenCatering reaches that order from the booking's link.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SelroVik.Pages;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Workspace;
using SelroVik.Pages.Workspace.Controls;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Controls;
using SelroVik.ViewModels.Lockers;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Tasks;
using Syncfusion.ListView.XForms;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;
using Xamarin.Forms;
using Xunit;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    /// <summary>
    /// A booking's extras (catering, room clearing, presentation aids) and lockers, signed in to building 10 (cost
    /// codes required, catering ordered by 16:00 the day before) against the stand-in.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class CateringTests
    {
        private readonly AppFixture _app;

        public CateringTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so every test starts signed in.
            _app.SignIn();
        }

        /// <summary>
        /// Books the space (the Boardroom) from its detail, days from today, and returns the booking once the popup offering
        /// its extras shows.
        /// </summary>
        private SpaceAppointment Book(int days, string spaceId = "HP-G-MR1")
        {
            // A relative route, so the detail page opens on top of whatever is current.
            _app.GoTo($"detail?sp={spaceId}");
            AppFixture.WaitForPage<SpaceDetailPage>();
            AppFixture.Tap(AppResources.Booking_Header);
            var booking = (SpaceAppointment)AppFixture.WaitForPage<BookingDetailPage>().BindingContext;
            // The day is changed through AppFixture.Ui, as every change to a bound view model in
            // these tests is; the booking then saves for that day at the page's own times.
            AppFixture.Ui(() => booking.Day = DateTime.Today.AddDays(days));
            AppFixture.Tap(AppResources.Booking_Save);
            // The extras popup only shows once the save has gone through; the returned object's Id
            // is what CateringOf and the store queries match tasks on.
            AppFixture.WaitForPage<BookedControlsPopup>();
            return booking;
        }

        /// <summary>
        /// Gives the cost code the order popup asks for and returns the catering page, loaded.
        /// </summary>
        private static RoomCateringPage EnterCostCode()
        {
            AppFixture.WaitForPage<CateringCostCodePopup>();
            // The same code the API order in BookWithCatering is placed with.
            AppFixture.Type("CC-100");
            AppFixture.Tap(AppResources.Tasks_Done);
            var page = AppFixture.WaitForPage<RoomCateringPage>();
            // Both conditions are needed: Order picks an item with Single, which throws if the
            // menu hasn't arrived.
            AppFixture.WaitFor(() => !page.ViewModel.IsBusy && page.ViewModel.RoomServiceItems.Any(), "the menu");
            return page;
        }

        private static void Order(RoomCateringPage page, string item, int quantity)
        {
            // Sets the quantity on the item's view model, not through the page's controls; Single
            // fails the test if the title is missing or listed twice.
            AppFixture.Ui(() => page.ViewModel.RoomServiceItems.Single(i => i.Space_Catering_Title == item).OrderNum = quantity);
            AppFixture.Tap(AppResources.SpaceCatering_ConfirmOrder);
        }

        /// <summary>
        /// A booking of the Boardroom, days from today at 10:00, with an order of four coffees, both made through the
        /// API as another device would; it returns the booking's id.
        /// </summary>
        private static async Task<string> BookWithCatering(int days)
        {
            // 10:00 local time on the day; the booking call gets UTC times, while the catering
            // call gets the UTC start plus the local start and end.
            var start = DateTime.Today.AddDays(days).AddHours(10);
            var booking = await IBSSAPIService.CreateBookingAsync(11, "HP-G-MR1", "Catered", start.ToUniversalTime(), start.AddHours(1).ToUniversalTime(), false, false, 4, null);
            var order = new System.Collections.Generic.Dictionary<string, int> { ["Coffee and tea"] = 4 };
            // Asserting here makes a failed seeding fail at its cause rather than as a timeout
            // waiting for the UI later.
            Assert.True((await IBSSAPIService.RequestCateringAsync(11, "HP-G-MR1", order, start.ToUniversalTime(), booking.Model.Booking_Id, start, start.AddHours(1), 4, null, "CC-100")).IsSuccessful);
            return booking.Model.Booking_Id;
        }

        /// <summary>
        /// Opens the booking from its link and its catering from the booking's page; returns the catering page, loaded.
        /// </summary>
        private RoomCateringPage OpenCatering(string bookingId)
        {
            // An absolute route; the booking page loads its extras after it shows, so the catering
            // entry is waited for before it is tapped.
            _app.GoTo($"//bookings/booking?id={bookingId}");
            AppFixture.WaitFor(() => AppFixture.Screen.Contains(AppResources.Search_Question3Catering), "the booking's extras");
            AppFixture.Tap(AppResources.Search_Question3Catering);
            // An existing order also goes through the cost-code popup before its menu opens.
            return EnterCostCode();
        }

        /// <summary>
        /// Takes the last matching catering task in the store; if there is none the result is null,
        /// and the tests' indexing then throws.
        /// </summary>
        private JObject CateringOf(string bookingId) =>
            AppFixture.Ui(() => _app.Server.Store.Items("Tasks").LastOrDefault(t => (string)t["Booking_Id"] == bookingId && (string)t["Task_Type_Name"] == "Catering"));

        [Fact]
        public void ACateringOrderPlacedShowsOnTheBooking()
        {
            // Three days ahead lies well before the cut-off of 16:00 the day before, so the
            // cost-code popup opens rather than the cut-off one.
            var booking = Book(3);
            AppFixture.Tap(AppResources.Search_Question3Catering);
            Order(EnterCostCode(), "Coffee and tea", 4);
            AppFixture.WaitForPage<BookingDetailPage>();
            // One line per item, in the form Item: title, Qty: count.
            Assert.Equal("Item: Coffee and tea, Qty: 4", (string)CateringOf((string)booking.Id)["Task_Description"]);
        }

        [Fact]
        public async Task ACateringOrderIsAmendedFromItsBooking()
        {
            // The seeded bookings and those made through Book each fall on a different day, so no
            // two bookings of the Boardroom here overlap.
            var id = await BookWithCatering(8);
            var page = OpenCatering(id);
            // The menu comes back with the order already placed filled in.
            Assert.Equal(4, page.ViewModel.RoomServiceItems.Single(i => i.Space_Catering_Title == "Coffee and tea").OrderNum);
            Order(page, "Still water", 2);
            AppFixture.WaitForPage<BookingDetailPage>();
            // The seeded item stays first and the new one follows, the two joined by a comma and a
            // newline.
            Assert.Equal("Item: Coffee and tea, Qty: 4,\nItem: Still water, Qty: 2", (string)CateringOf(id)["Task_Description"]);
        }

        [Fact]
        public async Task ACateringOrderIsCancelledFromItsBooking()
        {
            var id = await BookWithCatering(9);
            OpenCatering(id);
            AppFixture.Tap(AppResources.SpaceCatering_CancelOrder);
            AppFixture.WaitForPage<BookingDetailPage>();
            // Cancelling keeps the task and changes its status.
            Assert.Equal("Cancelled", (string)CateringOf(id)["Task_Status"]);
        }

        [Fact]
        public void ARoomClearRequestReachesTheServer()
        {
            var booking = Book(4);
            AppFixture.Tap(AppResources.Search_Question3Catering);
            EnterCostCode();
            AppFixture.Tap(AppResources.SpaceCatering_ClearRoom);
            // Polls the store until a Clear Room task for this booking shows up.
            AppFixture.WaitFor(() => _app.Server.Store.Items("Tasks").Any(t => (string)t["Booking_Id"] == (string)booking.Id && (string)t["Task_Type_Name"] == "Clear Room"), "the clearing task");
        }

        [Fact]
        public void APassedCutOffBlocksANewOrder()
        {
            // A booking for today in another room: the cut-off of 16:00 the day before has already
            // passed.
            Book(0, "HP-1-MR3");
            AppFixture.Tap(AppResources.Search_Question3Catering);
            AppFixture.WaitForPage<CutOffPassedPopup>();
            Assert.Contains("has passed", AppFixture.Screen);
            // Dismisses the popup so the next test does not start on it.
            AppFixture.Tap(AppResources.OK);
        }

        [Fact]
        public void AnAidAddedIsListedAsBookedAndCanBeCancelled()
        {
            var booking = Book(5);
            AppFixture.Tap(AppResources.Search_Question3PresentationAids);
            var page = AppFixture.WaitForPage<RoomEquipmentPage>();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("Portable projector"), "the available aids");
            AppFixture.Tap("Portable projector");
            AppFixture.Tap("Add");
            // The Add call is checked on the view model's booked list, by the aid's id.
            AppFixture.WaitFor(() => page.ViewModel.BookedItems.Any(i => i.Equip_Id == "EQ-PA-01"), "the projector booked");
            // Switches the page to its list of booked aids, where the projector must now show.
            AppFixture.Tap(AppResources.SpaceEquipment_Booked);
            Assert.Contains("Portable projector", AppFixture.Screen);

            // Swiping left on the one booked aid reveals the cancel action tapped next; Single
            // holds since only the projector was added.
            AppFixture.Ui(() => BookedList(page).SwipeItem(page.ViewModel.BookedItems.Single(), SwipeDirection.Left));
            AppFixture.Tap(AppResources.Swipe_Cancel);
            AppFixture.WaitFor(() => !page.ViewModel.BookedItems.Any(), "the projector cancelled");
            // Cancelling removes the aid from the server's equipment bookings, not only from the
            // page.
            Assert.DoesNotContain(_app.Server.Store.Items("Bookings", "Equipment"), p => (string)p["Booking_Id"] == (string)booking.Id);
        }

        /// <summary>
        /// The page's only list that allows swiping, the booked aids; Single throws if there is not
        /// exactly one.
        /// </summary>
        private static SfListView BookedList(Page page) =>
            page.Descendants().OfType<SfListView>().Single(l => l.AllowSwiping);

        [Fact]
        public void ALockerClaimedShowsUnderLockersAndCanBeReleased()
        {
            // A locker bank; its locker shown as N09 is stored as L-N-09.
            _app.GoTo("detail?sp=HP-G-LK1");
            AppFixture.WaitForPage<SpaceDetailPage>();
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("N09"), "the bank's lockers");
            AppFixture.Tap(AppResources.Lockers_Claim);
            // The claim is checked on the server: the locker's claimant must be the signed-in
            // user.
            AppFixture.WaitFor(() => (string)_app.Server.Store.Items("Lockers", "Lockers").Single(l => (string)l["Locker_Id"] == "L-N-09")["Locker_Claimed_By"] == AppFixture.Me, "N09 claimed");

            _app.GoTo("//bookings");
            AppFixture.Tap(AppResources.Booking_Lockers);
            AppFixture.WaitFor(() => AppFixture.Screen.Contains("N09"), "N09 under Lockers");
            // Of the page's lists, the one bound to locker view models.
            var list = AppFixture.Ui(() => ((Element)AppFixture.CurrentPage).Descendants().OfType<SfListView>().Single(l => l.ItemsSource is System.Collections.Generic.IEnumerable<LockerViewModel>));
            // Swiping left on N09 reveals the release action tapped next.
            AppFixture.Ui(() => list.SwipeItem(((System.Collections.Generic.IEnumerable<LockerViewModel>)list.ItemsSource).Single(l => l.LockerName == "N09"), SwipeDirection.Left));
            AppFixture.Tap(AppResources.Lockers_Release);
            AppFixture.WaitFor(() => !AppFixture.Screen.Contains("N09"), "N09 released");
        }

        [Fact]
        public void CateringTimesAreClampedIntoTheBooking()
        {
            // Against Appointment's 09:00 to 11:00: a start of 08:30 is raised to 09:00 and an end
            // of 12:00 lowered to 11:00, while 10:15, inside the booking, is kept.
            var order = new CateringCostCodeViewModel(Appointment(), false);
            order.StartTimeSpan = new TimeSpan(8, 30, 0);
            order.EndTimeSpan = new TimeSpan(12, 0, 0);
            Assert.Equal(new TimeSpan(9, 0, 0), order.StartTimeSpan);
            Assert.Equal(new TimeSpan(11, 0, 0), order.EndTimeSpan);
            order.StartTimeSpan = new TimeSpan(10, 15, 0);
            Assert.Equal(new TimeSpan(10, 15, 0), order.StartTimeSpan);
        }

        [Fact]
        public void TheCostCodeIsEmptyUntilOneIsTypedOrChosen()
        {
            // A typed code or a chosen one each counts; clearing the typed code leaves the chosen
            // one, so the order is still not empty.
            var order = new CateringCostCodeViewModel(Appointment(), true);
            Assert.True(order.CostCodeIsEmpty);
            order.CustomCostCode = "CC-100";
            Assert.False(order.CostCodeIsEmpty);
            order.CustomCostCode = null;
            order.SelectedCostCode = new CostCodeModel { Cost_Code = "CC-200" };
            Assert.False(order.CostCodeIsEmpty);
        }

        [Fact]
        public async Task ConfirmStaysDisabledWhileNothingIsOrdered()
        {
            var catering = new RoomCateringViewModel(11, "HP-G-MR1", Appointment());
            var coffee = new RoomCateringItemViewModel(new RoomServiceModel { Space_Catering_Id = 1, Space_Catering_Title = "Coffee", Space_Catering_Cost = 2.5f });
            catering.RoomServiceItems.Add(coffee);
            // FirstAsync awaits the first value CanExecute gives on subscribing; checked after
            // each change, it follows the total quantity: 0 disabled, 2 enabled, back to 0
            // disabled.
            Assert.False(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            coffee.OrderNum = 2;
            Assert.True(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            coffee.OrderNum = 0;
            Assert.False(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            // Disposing ends the view model's subscriptions to its items.
            catering.Dispose();
        }

        [Fact]
        public async Task AddStaysDisabledUntilAnItemIsChosen()
        {
            var equipment = new RoomEquipmentViewModel(11, "PresentationAid", Appointment());
            // With nothing selected Add is disabled; selecting an aid of the page's type enables
            // it.
            Assert.False(await equipment.AddItemCommand.CanExecute.FirstAsync());
            equipment.SelectedEquipment = new RoomEquipmentItemViewModel(new EquipmentModel { Equip_Id = "EQ-PA-01", Equip_Type = "PresentationAid" });
            Assert.True(await equipment.AddItemCommand.CanExecute.FirstAsync());
        }

        /// <summary>
        /// A 09:00 to 11:00 booking on a winter day, when the building's time is UTC.
        /// </summary>
        private static SpaceAppointment Appointment()
        {
            // A fixed date in UTC keeps the clamping times the same wherever the tests run.
            var start = new DateTime(2031, 1, 7, 9, 0, 0, DateTimeKind.Utc);
            return new SpaceAppointment(null, "B-1", start, start.AddHours(2), "Review", null, true, Color.Default, null, null, true);
        }
    }
}
