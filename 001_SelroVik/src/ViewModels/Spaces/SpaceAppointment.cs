using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Tasks;
using Xamarin.Forms;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Spaces
{
    /// <summary>
    /// A booking as seen from its space: the booking page's binding context, new or amended. Its times are
    /// the device's; they keep to the building's booking interval and minimum length.
    /// </summary>
    public class SpaceAppointment : ReactiveViewModel
    {
        /// <summary>
        /// The shortest booking, whatever the building allows.
        /// </summary>
        public static readonly TimeSpan MinDuration = TimeSpan.FromMinutes(15);

        private const string AttendeeCacheKey = "booking_attendees_autocomplete";

        private DateTime _startTime;
        private DateTime _endTime;

        /// <summary>
        /// parties and visitors are the attendees as JSON lists of people; id is null for a new booking.
        /// </summary>
        public SpaceAppointment(SpaceViewModel space, string id, DateTime startTime, DateTime endTime, string subject, string detail,
            bool isMyBooking, Color color, string parties, string visitors, bool isUpdate)
        {
            Space = space;
            Id = id;
            NodeId = space?.NodeId ?? 0;
            Subject = subject;
            Detail = detail;
            IsMyBooking = isMyBooking;
            Color = color;
            IsUpdate = isUpdate;
            // A booking that exists keeps its times; a new one starts on the building's rules.
            if (id == null)
            {
                StartTime = startTime;
                EndTime = endTime;
            }
            else
            {
                _startTime = startTime;
                _endTime = endTime;
            }

            foreach (var person in Deserialize(parties))
                Attendees.Add(new AttendeeViewModel(person) { IsAdded = true });
            foreach (var person in Deserialize(visitors))
                Attendees.Add(new AttendeeViewModel(person) { IsAdded = true, IsVisitor = true });
            Attendees.CollectionChanged += (sender, e) => this.RaisePropertyChanged(nameof(CurrentAttendeesText));

            // Typing an attendee looks people up in the directory and offers them.
            this.WhenAnyValue(x => x.AttendeeSearchText)
                .Throttle(TimeSpan.FromMilliseconds(400))
                .Where(text => text != null && text.Trim().Length >= 2 && !text.Contains("@"))
                .Select(text => Observable.FromAsync(() => IBSSAPIService.GetUserSearchAsync(text.Trim())))
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(AddFoundPeople);

            SaveCommand = ReactiveCommand.CreateFromTask(SaveAsync);
            CancelBookingCommand = ReactiveCommand.CreateFromTask(CancelAsync);
            ExtendCommand = ReactiveCommand.CreateFromTask<int>(ExtendAsync);
            ShowExtendCommand = ReactiveCommand.Create(() => new ExtendBookingPopup(this).Show(false));
            ShowAttendeesCommand = ReactiveCommand.CreateFromTask(async () => await Push(new BookingAttendeesPage(this)));
            BookOnBehalfCommand = ReactiveCommand.CreateFromTask(async () => await Push(new BookingOnBehalfPage(this)));
        }

        public SpaceViewModel Space { get; }

        /// <summary>
        /// The booking's id once it exists.
        /// </summary>
        [Reactive] public object Id { get; set; }

        /// <summary>
        /// The node the booking is kept under: its space's floor.
        /// </summary>
        public int NodeId { get; set; }

        [Reactive] public string Subject { get; set; }

        public string BookingName => Subject;

        public object Detail { get; }

        public bool IsMyBooking { get; }

        public Color Color { get; }

        public bool IsUpdate { get; }

        [Reactive] public bool IsAllDay { get; set; }

        [Reactive] public bool IsPrivate { get; set; }

        [Reactive] public bool IsBusy { get; set; }

        /// <summary>
        /// Whom the booking is for; null for the signed-in user.
        /// </summary>
        [Reactive] public string OwnerEmail { get; set; }

        [Reactive] public string OwnerName { get; set; }

        /// <summary>
        /// The booking's catering order, when it has one.
        /// </summary>
        public TaskViewModel CateringTask { get; set; }

        /// <summary>
        /// The extras of the booking's space (catering with room clearing, presentation and hearing aids), as
        /// offered once a booking is made; null without a space.
        /// </summary>
        public BookedControlsPopupViewModel Extras => _extras ?? (_extras = Space == null ? null : new BookedControlsPopupViewModel(Space, this));

        private BookedControlsPopupViewModel _extras;

        public ObservableCollection<AttendeeViewModel> Attendees { get; } = new ObservableCollection<AttendeeViewModel>();

        /// <summary>
        /// People found before, offered while typing an attendee.
        /// </summary>
        public ObservableCollection<AttendeeViewModel> AutoCompleteSource { get; } = new ObservableCollection<AttendeeViewModel>();

        /// <summary>
        /// The text typed to find an attendee.
        /// </summary>
        [Reactive] public string AttendeeSearchText { get; set; }

        public string CurrentAttendeesText => string.Join(", ", Attendees.Select(a => a.DisplayName));

        public List<PersonModel> Booking_Parties => Attendees.Where(a => !a.IsVisitor).Select(a => a.ToPerson()).ToList();

        public List<PersonModel> Booking_Parties_Visitors => Attendees.Where(a => a.IsVisitor).Select(a => a.ToPerson()).ToList();

        public BuildingViewModel Building => Space?.Building ?? BuildingService.Instance.SelectedBuilding;

        /// <summary>
        /// The start; it is moved on to the building's next allowed time, and the end follows to keep the
        /// minimum length.
        /// </summary>
        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                this.RaiseAndSetIfChanged(ref _startTime, RoundUp(value, Interval(Building)));
                if (_endTime < _startTime + MinLength(Building))
                    EndTime = _startTime + MinLength(Building);
                RaiseTimesChanged();
            }
        }

        /// <summary>
        /// The end; it is moved on to the building's next allowed time, and never before the minimum length.
        /// </summary>
        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                var end = RoundUp(value, Interval(Building));
                if (end < _startTime + MinLength(Building))
                    end = _startTime + MinLength(Building);
                this.RaiseAndSetIfChanged(ref _endTime, end);
                RaiseTimesChanged();
            }
        }

        /// <summary>
        /// The booking's day, for the date picker.
        /// </summary>
        public DateTime Day
        {
            get => StartTime.Date;
            set
            {
                if (value == Day)
                    return;
                var length = EndTime - StartTime;
                StartTime = value.Date + StartTime.TimeOfDay;
                EndTime = StartTime + length;
            }
        }

        public TimeSpan StartTimeOfDay
        {
            get => StartTime.TimeOfDay;
            set
            {
                if (value != StartTimeOfDay)
                    StartTime = StartTime.Date + value;
            }
        }

        /// <summary>
        /// An end before the start's time of day falls on the next day.
        /// </summary>
        public TimeSpan EndTimeOfDay
        {
            get => EndTime.TimeOfDay;
            set
            {
                if (value != EndTimeOfDay)
                    EndTime = StartTime.Date.AddDays(value < StartTimeOfDay ? 1 : 0) + value;
            }
        }

        private DateTime BuildingStart => StartTime.ToTimeZone(Building?.TimeZone, Building?.TimeZoneDST ?? 0);

        private DateTime BuildingEnd => EndTime.ToTimeZone(Building?.TimeZone, Building?.TimeZoneDST ?? 0);

        /// <summary>
        /// The booking's day in the building's time zone.
        /// </summary>
        public DateTime StartDate => BuildingStart.Date;

        public TimeSpan StartTimeSpan => BuildingStart.TimeOfDay;

        public TimeSpan EndTimeSpan => BuildingEnd.TimeOfDay;

        public string Date => BuildingStart.ToLongDateString();

        public string Time => IsAllDay ? ZallaRa.Resources.AppResources.Booking_IsAllDay : $"{BuildingStart:HH:mm} - {BuildingEnd:HH:mm}";

        /// <summary>
        /// An existing booking that has not ended can be extended.
        /// </summary>
        public bool CanExtend => Id != null && EndTime > DateTime.Now;

        public ReactiveCommand<Unit, Unit> SaveCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelBookingCommand { get; }
        public ReactiveCommand<int, Unit> ExtendCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowExtendCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowAttendeesCommand { get; }
        public ReactiveCommand<Unit, Unit> BookOnBehalfCommand { get; }

        /// <summary>
        /// The first allowed start at or after the time.
        /// </summary>
        public static DateTime NextStart(DateTime time) => RoundUp(time, Interval(BuildingService.Instance.SelectedBuilding));

        /// <summary>
        /// The building's booking step in minutes (its smallest allowed value), 15 when it has none.
        /// </summary>
        public static int Interval(BuildingViewModel building)
        {
            var allowed = building?.BookingTimeMinAllowed?.Where(m => m > 0).ToList();
            return allowed != null && allowed.Count > 0 ? allowed.Min() : (int)MinDuration.TotalMinutes;
        }

        private static TimeSpan MinLength(BuildingViewModel building) => TimeSpan.FromMinutes(Math.Max(Interval(building), MinDuration.TotalMinutes));

        private static DateTime RoundUp(DateTime time, int minutes)
        {
            var step = TimeSpan.FromMinutes(minutes).Ticks;
            var ticks = (time.Ticks + step - 1) / step * step;
            return new DateTime(ticks, time.Kind);
        }

        /// <summary>
        /// Takes the details the constructor does not: all-day, privacy, node, owner and catering.
        /// </summary>
        public void CopyDetailsFrom(SpaceAppointment other)
        {
            IsAllDay = other.IsAllDay;
            IsPrivate = other.IsPrivate;
            NodeId = other.NodeId;
            OwnerEmail = other.OwnerEmail;
            OwnerName = other.OwnerName;
            CateringTask = other.CateringTask;
        }

        /// <summary>
        /// Finds the booking's open catering order among its building's tasks, so that it can be amended or cancelled.
        /// </summary>
        public async Task LoadCateringTaskAsync()
        {
            var response = await IBSSAPIService.GetTasksAsync(Building?.BuildingId ?? App.LastSelectedBuildingId, false);
            var task = response.Model?.FirstOrDefault(t => t.Booking_Id == Id?.ToString() && t.Task_Category_Name == "Catering" && TaskViewModel.IsOpenStatus(t.Task_Status));
            if (task != null)
                CateringTask = new TaskViewModel(task, Space?.SpaceId);
        }

        public void AddVisitor(AttendeeViewModel visitor)
        {
            visitor.IsVisitor = true;
            visitor.IsAdded = true;
            if (!Attendees.Any(a => string.Equals(a.Email, visitor.Email, StringComparison.InvariantCultureIgnoreCase)))
                Attendees.Add(visitor);
        }

        /// <summary>
        /// Loads the people offered while typing, once.
        /// </summary>
        public async Task LoadSearchCache()
        {
            if (AutoCompleteSource.Count > 0)
                return;
            foreach (var attendee in await AttendeeViewModel.LoadCachedAsync(AttendeeCacheKey))
                AutoCompleteSource.Add(attendee);
        }

        /// <summary>
        /// Keeps the people offered while typing together with this booking's attendees.
        /// </summary>
        public async Task SaveSearchCache()
        {
            foreach (var attendee in Attendees.Where(a => !a.IsVisitor))
            {
                if (!AutoCompleteSource.Any(a => string.Equals(a.Email, attendee.Email, StringComparison.InvariantCultureIgnoreCase)))
                    AutoCompleteSource.Add(attendee);
            }
            if (AutoCompleteSource.Count > 0)
                await AttendeeViewModel.SaveCachedAsync(AttendeeCacheKey, AutoCompleteSource);
        }

        private void AddFoundPeople(ResponseModel<List<PersonModel>> response)
        {
            if (!response.IsSuccessful || response.Model == null)
                return;
            foreach (var person in response.Model.Where(p => !string.IsNullOrEmpty(p.Email)))
            {
                if (!AutoCompleteSource.Any(a => string.Equals(a.Email, person.Email, StringComparison.InvariantCultureIgnoreCase)))
                    AutoCompleteSource.Add(new AttendeeViewModel(person));
            }
        }

        private async Task SaveAsync()
        {
            if (Space == null || IsBusy)
                return;
            IsBusy = true;
            try
            {
                var start = StartTime.ToUniversalTime();
                var end = EndTime.ToUniversalTime();
                var parties = Attendees.Count + 1;
                var response = Id == null
                    ? await IBSSAPIService.CreateBookingAsync(NodeId, Space.SpaceId, Subject, start, end, IsAllDay, IsPrivate, parties, OwnerEmail, Booking_Parties, Booking_Parties_Visitors)
                    : await IBSSAPIService.UpdateBookingAsync(NodeId, Id.ToString(), Subject, start, end, IsAllDay, IsPrivate, parties, Booking_Parties, Booking_Parties_Visitors);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }

                var isNew = Id == null;
                Id = response.Model?.Booking_Id ?? Id;
                this.RaisePropertyChanged(nameof(CanExtend));

                // A new booking offers the space's extras; otherwise the page closes.
                var extras = new BookedControlsPopupViewModel(Space, this);
                if (isNew && (extras.IsCateringVisible || extras.IsPresentationAidsVisible || extras.IsHearingAidsVisible))
                    new BookedControlsPopup(extras).Show(false);
                else
                    await PopAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task CancelAsync()
        {
            if (Id == null)
                return;
            var buildingId = Building?.BuildingId ?? App.LastSelectedBuildingId;
            var response = await IBSSAPIService.CancelBookingSpaceAsync(buildingId, Id.ToString());
            if (!response.IsSuccessful)
            {
                await App.HandleError(response, PopupType.Warning);
                return;
            }
            await PopAsync();
        }

        /// <summary>
        /// Moves the end on by the minutes and saves it.
        /// </summary>
        private async Task ExtendAsync(int minutes)
        {
            if (Id == null || minutes <= 0)
                return;
            var end = EndTime.AddMinutes(minutes);
            var response = await IBSSAPIService.UpdateBookingAsync(NodeId, Id.ToString(), Subject, StartTime.ToUniversalTime(), end.ToUniversalTime(),
                IsAllDay, IsPrivate, Attendees.Count + 1);
            if (!response.IsSuccessful)
            {
                await App.HandleError(response, PopupType.Warning);
                return;
            }
            // The end moves by exactly the chosen length.
            this.RaiseAndSetIfChanged(ref _endTime, end, nameof(EndTime));
            RaiseTimesChanged();
        }

        private void RaiseTimesChanged()
        {
            this.RaisePropertyChanged(nameof(Day));
            this.RaisePropertyChanged(nameof(StartTimeOfDay));
            this.RaisePropertyChanged(nameof(EndTimeOfDay));
            this.RaisePropertyChanged(nameof(Date));
            this.RaisePropertyChanged(nameof(Time));
        }

        private static IEnumerable<PersonModel> Deserialize(string json) =>
            string.IsNullOrEmpty(json) ? Enumerable.Empty<PersonModel>() : JsonConvert.DeserializeObject<List<PersonModel>>(json) ?? new List<PersonModel>();

        private static async Task Push(Page page)
        {
            if (Shell.Current != null)
                await Shell.Current.Navigation.PushAsync(page);
        }

        private static async Task PopAsync()
        {
            if (Shell.Current?.Navigation.NavigationStack.Count > 1)
                await Shell.Current.Navigation.PopAsync();
        }
    }
}
