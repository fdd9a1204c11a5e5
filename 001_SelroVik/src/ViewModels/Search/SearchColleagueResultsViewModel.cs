using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// Where the colleagues of a colleague search are booked at the time asked for: their bookings in the
    /// selected building, loaded again whenever a colleague is removed.
    /// </summary>
    public class SearchColleagueResultsViewModel : ReactiveViewModel
    {
        public SearchColleagueResultsViewModel(SearchRequest searchRequest)
        {
            SearchRequest = searchRequest;
            Refresh = ReactiveCommand.CreateFromTask(RefreshAsync);
            Colleagues.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                    Refresh.Execute().Subscribe();
            };
        }

        public SearchRequest SearchRequest { get; }

        public ObservableCollection<AttendeeViewModel> Colleagues => SearchRequest.SelectedColleagues;

        public ObservableCollection<BookingViewModel> Bookings { get; } = new ObservableCollection<BookingViewModel>();

        [Reactive] public bool HasNoBookings { get; private set; }

        public ReactiveCommand<Unit, Unit> Refresh { get; }

        /// <summary>
        /// The time looked at: from now to the end of today for "their location now", else the day asked for,
        /// narrowed to the start and end times when given.
        /// </summary>
        public (DateTime Start, DateTime End) GetPeriod()
        {
            if (SearchRequest.AsSoonAsPossible)
                return (DateTime.Now, DateTime.Today.AddDays(1));

            var day = (SearchRequest.Date ?? DateTime.Today).Date;
            var start = SearchRequest.StartTime.HasValue ? day.Add(SearchRequest.StartTime.Value) : day;
            var end = SearchRequest.EndTime.HasValue ? day.Add(SearchRequest.EndTime.Value) : day.AddDays(1);
            return end > start ? (start, end) : (start, day.AddDays(1));
        }

        private async Task RefreshAsync()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            if (building == null)
                return;

            await building.LoadSpacesAsync();
            var (start, end) = GetPeriod();
            Bookings.Clear();
            foreach (var colleague in Colleagues.ToList())
            {
                var response = await IBSSAPIService.GetColleagueBookingsAsync(building.BuildingId, colleague.Email, start, end);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    continue;
                }
                foreach (var booking in response.Model.Where(b => string.Equals(b.Booking_Owner_Email, colleague.Email, StringComparison.InvariantCultureIgnoreCase)))
                    Bookings.Add(new BookingViewModel(booking));
            }
            HasNoBookings = Bookings.Count == 0;
        }
    }
}
