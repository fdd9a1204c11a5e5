/*
 * Search looks up SearchText in the directory and fills Results with the people who have an
 * e-mail. Select makes the chosen person the booking's owner, moves them to the front of
 * RecentSearches, saves that list under one cache key and leaves the page. LoadRecentAsync fills
 * RecentSearches from that cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// Picks the colleague a booking is made for: from the directory or from the recent picks, which are kept
    /// on the device.
    /// </summary>
    public class BookingOnBehalfViewModel : ReactiveViewModel
    {
        private const string RecentCacheKey = "booking_onbehalf_recentsearch";

        /// <summary>
        /// The booking is optional; without one, Select only updates the recent picks and goes
        /// back.
        /// </summary>
        public BookingOnBehalfViewModel(SpaceAppointment booking = null)
        {
            Booking = booking;
            Search = ReactiveCommand.CreateFromTask(SearchAsync);
            Select = ReactiveCommand.CreateFromTask<AttendeeViewModel>(SelectAsync);
            CommandRemoveRecentSearch = new Command<AttendeeViewModel>(async attendee =>
            {
                RecentSearches.Remove(attendee);
                await SaveRecentAsync();
            }, attendee => attendee != null && RecentSearches.Contains(attendee));
        }

        public SpaceAppointment Booking { get; }

        [Reactive] public string SearchText { get; set; }

        public ObservableCollection<AttendeeViewModel> Results { get; } = new ObservableCollection<AttendeeViewModel>();

        public ObservableCollection<AttendeeViewModel> RecentSearches { get; } = new ObservableCollection<AttendeeViewModel>();

        public ReactiveCommand<Unit, Unit> Search { get; }

        public ReactiveCommand<AttendeeViewModel, Unit> Select { get; }

        public ICommand CommandRemoveRecentSearch { get; }

        public async Task LoadRecentAsync()
        {
            // Loads only into an empty list, so a second call doesn't duplicate entries.
            if (RecentSearches.Count > 0)
                return;
            foreach (var attendee in await AttendeeViewModel.LoadCachedAsync(RecentCacheKey))
                RecentSearches.Add(attendee);
        }

        private async Task SearchAsync()
        {
            // Results are cleared first, so blank text leaves them empty without a request.
            Results.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
                return;
            var response = await IBSSAPIService.GetUserSearchAsync(SearchText.Trim());
            if (!response.IsSuccessful)
            {
                await App.HandleError(response, PopupType.Warning);
                return;
            }
            // People without an e-mail are dropped; the e-mail is what becomes the owner and what
            // identifies recent picks.
            foreach (var person in response.Model.Where(p => !string.IsNullOrEmpty(p.Email)))
                Results.Add(new AttendeeViewModel(person));
        }

        /// <summary>
        /// Makes the booking the colleague's, keeps them first among the recent picks and goes back.
        /// </summary>
        private async Task SelectAsync(AttendeeViewModel attendee)
        {
            if (attendee == null)
                return;
            if (Booking != null)
            {
                Booking.OwnerEmail = attendee.Email;
                Booking.OwnerName = attendee.DisplayName;
            }
            // An earlier pick with the same e-mail, ignoring case, is replaced by the new instance
            // rather than listed twice.
            var known = RecentSearches.FirstOrDefault(a => string.Equals(a.Email, attendee.Email, StringComparison.InvariantCultureIgnoreCase));
            if (known != null)
                RecentSearches.Remove(known);
            RecentSearches.Insert(0, attendee);
            await SaveRecentAsync();
            // Pops only when another page lies beneath this one.
            if (Shell.Current?.Navigation.NavigationStack.Count > 1)
                await Shell.Current.Navigation.PopAsync();
        }

        private Task SaveRecentAsync() => AttendeeViewModel.SaveCachedAsync(RecentCacheKey, RecentSearches);
    }
}
