/*
 * Shows one space booking, either one that is already open or one fetched or started from a route.
 * The constructor that takes a SpaceAppointment binds the page to a copy of it. The parameterless
 * constructor relies on the route's query values, which OnAppearing uses once to load a booking
 * through LoadBookingAsync. Both paths hook the bound booking's attendee list, so any change
 * rebinds the avatar stack. Scrolling switches the navigation bar between transparent and opaque.
 */
using AiForms.Renderers;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Collections.Specialized;
using System.Linq;
using SelroVik.Views.NavigationBar;
using ZallaRa.Extensions;

namespace SelroVik.Pages.Booking
{
    [QueryProperty(nameof(BookingId), "id")]
    [QueryProperty(nameof(NodeId), "node")]
    [QueryProperty(nameof(SpaceId), "spaceid")]
    [QueryProperty(nameof(StartTime), "starttime")]
    [QueryProperty(nameof(EndTime), "endtime")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetailPage : ContentPage
    {
        /// <summary>
        /// Defaults to false, but each path sets it: the constructors directly, and OnAppearing
        /// from the loaded booking's own IsUpdate.
        /// </summary>
        public static readonly BindableProperty IsUpdateProperty =
            BindableProperty.Create("IsUpdate", typeof(bool), typeof(BookingDetailPage), false);
        public bool IsUpdate
        {
            get => (bool)GetValue(IsUpdateProperty);
            set => SetValue(IsUpdateProperty, value);
        }

        /// <summary>
        /// The route's query keys id, node, spaceid, starttime and endtime fill these five values,
        /// and the values are read only inside OnAppearing and LoadBookingAsync.
        /// </summary>
        private string _bookingId;
        public string BookingId
        {
            get => _bookingId;
            set => _bookingId = value;
        }
        private int _nodeId;
        public int NodeId
        {
            get => _nodeId;
            set => _nodeId = value;
        }
        private string _spaceId;
        public string SpaceId
        {
            get => _spaceId;
            set => _spaceId = value;
        }
        private string _startTime;
        public string StartTime
        {
            get => _startTime;
            set => _startTime = value;
        }
        private string _endTime;
        public string EndTime
        {
            get => _endTime;
            set => _endTime = value;
        }

        public BookingDetailPage()
        {
            InitializeComponent();

            // This value holds only until a route load finishes, because OnAppearing then replaces
            // it with the loaded booking's IsUpdate: true for a fetched booking, false for a new
            // one.
            IsUpdate = true;
            FavouriteButton.IsVisible = AppRights.CheckRight(ZallaRa.Enum.SpaceRights.FAVORITES);
        }

        public BookingDetailPage(SpaceAppointment booking, bool isUpdate = false)
        {
            InitializeComponent();

            //Attendees To Json
            string parties = booking.Booking_Parties == null? null: JsonConvert.SerializeObject(booking.Booking_Parties);
            // A null list stays null instead of becoming the JSON text "null".
            string visitors = booking.Booking_Parties_Visitors == null? null : JsonConvert.SerializeObject(booking.Booking_Parties_Visitors);

            //Clone
            SpaceAppointment booking2 = new SpaceAppointment(booking.Space, booking.Id?.ToString(), 
                booking.StartTime, booking.EndTime, booking.Subject, 
                (string)booking.Detail, booking.IsMyBooking, booking.Color,
                parties, visitors, isUpdate);
            // The copy is bound rather than the caller's instance, so edits on this page go to
            // booking2.
            booking2.CopyDetailsFrom(booking);
            // Catering is loaded only when editing, and the task is discarded, not awaited, so the
            // page shows before catering arrives.
            if (isUpdate)
                _ = booking2.LoadCateringTaskAsync();

            FavouriteButton.IsVisible = AppRights.CheckRight(ZallaRa.Enum.SpaceRights.FAVORITES);
            AllDayCell.IsVisible = AppRights.CheckRight(ZallaRa.Enum.BookingRights.ALL_DAY_BOOKING);

            // The handler watches the copy's attendees; later changes to the caller's object are
            // not seen.
            booking2.Attendees.CollectionChanged += AttendeesOnCollectionChanged;

            BindingContext = booking2;

            IsUpdate = isUpdate;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Opened by its route: the booking named by id, or a new one of spaceid from starttime to endtime. It is
            // loaded once; a failed load has said why and goes back.
            if (BindingContext is SpaceAppointment || _isLoadStarted || (string.IsNullOrEmpty(BookingId) && string.IsNullOrEmpty(SpaceId)))
                return;
            // The flag is set before the await, so an OnAppearing that fires while loading is
            // still running cannot start a second load.
            _isLoadStarted = true;
            var booking = await LoadBookingAsync();
            if (booking == null)
            {
                await Navigation.PopAsync();
                return;
            }
            booking.Attendees.CollectionChanged += AttendeesOnCollectionChanged;
            AllDayCell.IsVisible = AppRights.CheckRight(ZallaRa.Enum.BookingRights.ALL_DAY_BOOKING);
            IsUpdate = booking.IsUpdate;
            BindingContext = booking;
        }

        private bool _isLoadStarted;

        private async System.Threading.Tasks.Task<SpaceAppointment> LoadBookingAsync()
        {
            // Spaces of every building are loaded one after another, over a copied list, so
            // FindSpace below can search them all.
            foreach (var building in BuildingService.Instance.Buildings.ToList())
                await building.LoadSpacesAsync();
            // This returns the first space with a matching id across all buildings, or null when
            // none matches.
            ViewModels.Spaces.SpaceViewModel FindSpace(string spaceId) =>
                BuildingService.Instance.Buildings.SelectMany(b => b.Spaces).FirstOrDefault(s => s.SpaceId == spaceId);

            if (string.IsNullOrEmpty(BookingId))
            {
                var space = FindSpace(Uri.UnescapeDataString(SpaceId));
                // The guard in OnAppearing means SpaceId is not empty here. A missing StartTime
                // becomes "" and fails to parse, so nothing is created.
                if (space == null || !DateTime.TryParse(Uri.UnescapeDataString(StartTime ?? ""), out var start))
                    return null;
                // A missing or unreadable end time gives a one-hour booking, for example a 09:00
                // start ends at 10:00.
                if (!DateTime.TryParse(Uri.UnescapeDataString(EndTime ?? ""), out var end))
                    end = start.AddHours(1);
                // The new booking has no id, uses the space name as its subject, is owned by the
                // user and is not an update.
                return new SpaceAppointment(space, null, start, end, space.Name, null, true, App.GetThemeColor("ui-primary"), null, null, false);
            }

            // Without a node the booking is looked for in the selected building, then in the others.
            var nodes = NodeId != 0 ? new[] { NodeId } : BuildingService.Instance.Buildings.OrderByDescending(b => b == BuildingService.Instance.SelectedBuilding).Select(b => b.BuildingId).ToArray();
            ZallaRa.Models.ResponseModel<ZallaRa.Models.BookingModel> response = null;
            // The search stops at the first answer other than NotFound. If every node answers
            // NotFound, the last of those answers reaches the error check below.
            foreach (var node in nodes)
            {
                response = await ZallaRa.Services.IBSSAPIService.GetBookingAsync(node, BookingId);
                if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                    break;
            }
            // This is reached only when there were no nodes to ask.
            if (response == null)
                return null;
            if (!response.IsSuccessful || response.Model == null)
            {
                await App.HandleError(response, Popups.PopupType.Warning);
                return null;
            }
            var model = response.Model;
            // Ownership is decided by a case-insensitive match of the owner email against the
            // signed-in username.
            var isMine = string.Equals(model.Booking_Owner_Email, App.User?.Username, StringComparison.InvariantCultureIgnoreCase);
            // Server times are converted from UTC to local, and the space can be null when no
            // loaded building holds it.
            var booking = new SpaceAppointment(FindSpace(model.Space_Id), model.Booking_Id, model.Booking_Start.UtcToLocal(), model.Booking_End.UtcToLocal(),
                model.Booking_Name, null, isMine, App.GetThemeColor("ui-primary"), JsonConvert.SerializeObject(model.Booking_Parties), JsonConvert.SerializeObject(model.Booking_Parties_Visitors), true)
            {
                NodeId = model.Node_Id,
                IsAllDay = model.Booking_All_Day > 0,
                IsPrivate = model.Booking_IsPrivate > 0,
                OwnerEmail = model.Booking_Owner_Email,
                OwnerName = model.Booking_Owner_Name
            };
            // Unlike the constructor path, catering is awaited here, so the booking is complete
            // before it is bound.
            await booking.LoadCateringTaskAsync();
            return booking;
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var statusBarStyle = DependencyService.Get<IStatusBarStyleManager>();
            // The bar stays transparent from the top down to 5 units of scroll and turns opaque
            // beyond that.
            if (e.ScrollY > 5)
            {
                navigationBar.IsTransparent = false;
            }
            else
            {
                navigationBar.IsTransparent = true;
            }
        }

        private void AttendeesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var viewModel = BindingContext as SpaceAppointment;
            // ItemsSource is set again to the same collection to refresh the avatars, and the
            // handler reads the current BindingContext rather than the event sender.
            if (viewModel != null) BindableLayout.SetItemsSource(AvatarStack, viewModel.Attendees);
        }
    }
}
