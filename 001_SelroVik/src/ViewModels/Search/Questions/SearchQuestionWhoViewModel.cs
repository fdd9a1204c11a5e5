/*
 * Drives the "who" step of a search, where the user picks colleagues. Typing fills SearchText, and
 * SearchDirectory queries the user directory, merging matches into AutoCompleteSource by
 * case-insensitive email. Favourites come from the preference service at construction. Two local
 * blob caches keep the autocomplete list and the recent-search list between sessions, and both are
 * loaded in the background when the view model is built. Recent and favourite entries get
 * IsFavourite by email match against FavouriteColleagues. CanContinue turns true once the request
 * has at least one selected colleague.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using DynamicData;
using SelroVik.Pages.Popups;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Bookings;
using ZallaRa;
using ZallaRa.Models;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace SelroVik.ViewModels.Search.Questions
{
    public class SearchQuestionWhoViewModel : ReactiveViewModel, IQuestion
    {
        private bool _shouldSkip = false;

        public ObservableCollection<AttendeeViewModel> RecentSearchSource { get; } = new ObservableCollection<AttendeeViewModel>();
        public ObservableCollection<AttendeeViewModel> AutoCompleteSource { get; } = new ObservableCollection<AttendeeViewModel>();
        public ObservableCollection<AttendeeViewModel> FavouriteColleagues { get; } = new ObservableCollection<AttendeeViewModel>();

        public IObservable<bool> CanContinue { get; }
        public SearchRequest SearchRequest { get; }

        [Reactive] public string SearchText { get; set; }
        public ReactiveCommand<string, Unit> SearchDirectory { get; }

        public SearchQuestionWhoViewModel(SearchRequest searchRequest) : base(null)
        {
             SearchRequest = searchRequest;

            // Watching Count re-evaluates whenever a colleague is added to or removed from the
            // request's list.
            CanContinue = this.WhenAnyValue(x => x.SearchRequest.SelectedColleagues.Count)
                              .Select(x => x > 0);

            // Null values are filtered out rather than mapped to false, so only a non-null text
            // changes whether the command is enabled.
            var searchTextCmd = this.WhenAnyValue(x => x.SearchText)
                                    .WhereNotNull()
                                    .Select(x => !string.IsNullOrEmpty(x));

            SearchDirectory = ReactiveCommand.CreateFromTask<string>(SearchDirectoryImpl,searchTextCmd);

            var preferencesService = Locator.Current.GetService<IPreferenceService>();
            
            // With no preference service registered, this yields null and the step starts with no
            // favourites instead of throwing.
            var saved = preferencesService?.FavouriteColleaguesList;

            if (saved != null)
                FavouriteColleagues.AddRange(saved.Select(s => new AttendeeViewModel(s) { IsFavourite = true }));

            // Both loads are fire-and-forget. Each fills its list only while that list is still
            // empty, so items already added are not duplicated.
            Observable.StartAsync(LoadSearchCache).ObserveOn(RxApp.MainThreadScheduler).Subscribe();
            Observable.StartAsync(LoadRecentSearchCache).ObserveOn(RxApp.MainThreadScheduler).Subscribe();

        }

        public bool ShouldSkip()
        {
            return _shouldSkip;
        }

        public Task Update()
        {
            // Has an effect only when AutoCompleteSource is empty at the time of the call.
            return LoadSearchCache();
        }

        /// <summary>
        /// The flag is set before persisting and the list is updated after. If the preference call
        /// throws, the attendee stays flagged but is not added to FavouriteColleagues.
        /// </summary>
        public async Task AddFavourite(AttendeeViewModel attendee)
        {
            attendee.IsFavourite = true;

            var preferencesService = Locator.Current.GetService<IPreferenceService>();

            await preferencesService.AddFavouriteColleague(attendee.Email, attendee.FirstName, attendee.LastName, attendee.DisplayName);

            FavouriteColleagues.Add(attendee);
        }

        /// <summary>
        /// Unlike AddFavourite, the in-memory state changes before the await, so the UI updates
        /// even if persisting fails.
        /// </summary>
        public async Task RemoveFavourite(AttendeeViewModel attendee)
        {
            attendee.IsFavourite = false;
            FavouriteColleagues.Remove(attendee);

            var preferencesService = Locator.Current.GetService<IPreferenceService>();

            await preferencesService.RemoveFavouriteColleague(attendee.Email);
        }

        private async Task SearchDirectoryImpl(string searchText)
        {
            if (string.IsNullOrEmpty(searchText)) return;

            ResponseModel<List<PersonModel>> response = await IBSSAPIService.GetUserSearchAsync(searchText);

            // On failure a warning is shown, and neither the list nor the cache is touched.
            if (!response.IsSuccessful)
            {
                await App.HandleError(response, PopupType.Warning);
                return;
            }

            foreach (var s in response.Model)
            {
                if (string.IsNullOrEmpty(s.Email))
                    continue;

                var existingItem = AutoCompleteSource.FirstOrDefault(a => !string.IsNullOrEmpty(a.Email) && a.Email.Equals(s.Email, StringComparison.InvariantCultureIgnoreCase));

                if (existingItem != null)
                {
                    existingItem.Email = s.Email;
                    existingItem.FirstName = s.FirstName;
                    existingItem.LastName = s.LastName;
                    existingItem.DisplayName = s.DisplayName;
                }
                else
                {
                    AutoCompleteSource.Add(new AttendeeViewModel(s));
                }
            }

            // The whole list is saved after each successful search, so results accumulate across
            // searches and sessions.
            await SaveSearchCache();
        }

        public async Task SaveRecentSearchCache()
        {
            // An empty list is not written, so the saved cache keeps its last non-empty contents.
            if (RecentSearchSource.Count != 0)
            {
                var attendees = new List<PersonModel>();
                try
                {
                    foreach (var recent in RecentSearchSource)
                    {                        
                        // Entries without an email are dropped, matching the filter used when
                        // loading.
                        if (string.IsNullOrEmpty(recent.Email)) continue;

                        var item = new PersonModel(recent.Email, recent.FirstName, recent.LastName, recent.DisplayName)
                        {
                            CompanyName = recent.Company
                        };

                        attendees.Add(item);
                    }

                    // Uses a key separate from the autocomplete cache. InsertObject replaces the
                    // stored list wholesale.
                    await Akavache.BlobCache.LocalMachine.InsertObject("booking_employees_recentsearch", attendees);

                }
                catch (Exception ex)
                {
                    Errors.Log(ex);
                }
            }
        }

        private async Task LoadRecentSearchCache()
        {
            try
            {
                // Any exception is swallowed, including Akavache's KeyNotFoundException when
                // nothing was saved yet, so a first run simply leaves the list empty.
                if (RecentSearchSource.Count == 0)
                {
                    var savedAddressList = await Akavache.BlobCache.LocalMachine.GetObject<List<PersonModel>>("booking_employees_recentsearch");

                    if (savedAddressList != null)
                    {
                        foreach (var recent in savedAddressList.Where(x => !string.IsNullOrEmpty(x.Email)))
                        {
                            var item = new AttendeeViewModel(recent);

                            // The cache does not store favourite status, so it is recomputed here
                            // from FavouriteColleagues.
                            if (FavouriteColleagues.Any(x => x.Email.Equals(recent.Email, StringComparison.InvariantCultureIgnoreCase))) item.IsFavourite = true;

                            RecentSearchSource.Add(item);
                        }
                    }                    
                }
            }
            catch
            {
            }
        }

        private async Task SaveSearchCache()
        {
            if (AutoCompleteSource.Count != 0)
            {
                var attendees = new List<PersonModel>();

                try
                {
                    foreach (var recent in AutoCompleteSource)
                    {                
                        if (string.IsNullOrEmpty(recent.Email)) continue;

                        var item = new PersonModel(recent.Email, recent.FirstName, recent.LastName, recent.DisplayName)
                        {
                            CompanyName = recent.Company
                        };

                        attendees.Add(item);
                    }

                    await Akavache.BlobCache.LocalMachine.InsertObject("booking_autocomplete", attendees);

                }
                catch (Exception ex)
                {
                    Errors.Log(ex);
                }
            }
        }

        private async Task LoadSearchCache()
        {
            try
            {
                // Uses the same empty-list guard and swallowed errors as the recent-search load.
                if (AutoCompleteSource.Count == 0)
                {
                    var savedAddressList = await Akavache.BlobCache.LocalMachine.GetObject<List<PersonModel>>("booking_autocomplete");

                    if (savedAddressList != null)
                    {
                        foreach (var recent in savedAddressList.Where(x => !string.IsNullOrEmpty(x.Email)))
                        {
                            AutoCompleteSource.Add(new AttendeeViewModel(recent));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public async Task AddRecentSearch(AttendeeViewModel attendee)
        {
            // An attendee counts as a duplicate by reference or by exact, case-sensitive email.
            // Otherwise it is added and the whole recent list is saved again.
            if (RecentSearchSource.Contains(attendee) || RecentSearchSource.Any(x => x.Email.Equals(attendee.Email)))
                return;

            // This favourite match ignores case, unlike the duplicate check above.
            if (FavouriteColleagues.Any(x => x.Email.Equals(attendee.Email, StringComparison.InvariantCultureIgnoreCase))) attendee.IsFavourite = true;

            RecentSearchSource.Add(attendee);

            await SaveRecentSearchCache();
        }
    }
}
