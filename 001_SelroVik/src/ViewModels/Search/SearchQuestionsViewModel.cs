/*
 * Runs a guided search as a sequence of question view models that all write into one shared
 * SearchRequest. SetSearchCategory builds a new request and the question list, and QuestionIndex
 * then drives CurrentQuestion. Continue is enabled only while the current question's own
 * CanContinue stream allows it. Continue and Back step over questions whose ShouldSkip is true;
 * past the last question the results page is pushed, and before the first the page is popped.
 * Colleagues given by email before a category is set are held and added once the request exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Search;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search.Questions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// The guided search: the questions of the chosen category, one after the other, each answering into one
    /// SearchRequest. Continue is enabled while the current question can be left; after the last one the
    /// results open (the colleagues' bookings for a colleague search).
    /// </summary>
    public class SearchQuestionsViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Emails passed to SetColleague before any request exists; SetSearchCategory adds them to
        /// the new request and then empties this list.
        /// </summary>
        private readonly List<string> _pendingColleagues = new List<string>();

        public SearchQuestionsViewModel()
        {
            // Follows the current question's own CanContinue stream. Switch drops the previous
            // question's stream when the question changes, and having no question yields false.
            var canContinue = this.WhenAnyValue(x => x.CurrentQuestion)
                                  .Select(q => q?.CanContinue ?? Observable.Return(false))
                                  .Switch();
            Continue = ReactiveCommand.CreateFromTask(ContinueAsync, canContinue);
            Back = ReactiveCommand.CreateFromTask(BackAsync);

            // QuestionIndex is what moves between questions. An index outside the list gives no
            // current question, which disables Continue.
            this.WhenAnyValue(x => x.QuestionIndex)
                .Subscribe(i => CurrentQuestion = i >= 0 && i < Questions.Count ? Questions[i] : null);
        }

        [Reactive] public LocalizedString PageTitle { get; private set; } = new LocalizedString(() => string.Empty);

        public SearchRequest SearchRequest { get; private set; }

        public List<IQuestion> Questions { get; } = new List<IQuestion>();

        [Reactive] public int QuestionIndex { get; set; }

        [Reactive] public int QuestionsCount { get; private set; }

        [Reactive] public IQuestion CurrentQuestion { get; private set; }

        public ReactiveCommand<Unit, Unit> Continue { get; }

        public ReactiveCommand<Unit, Unit> Back { get; }

        /// <summary>
        /// Starts the questions of the category on a new request; false, leaving things as they were, when
        /// there is no building to search in.
        /// </summary>
        public bool SetSearchCategory(SearchCategory category)
        {
            // Returns before anything changes, so the previous request, title and questions stay
            // as they were.
            if (category == null || BuildingService.Instance.SelectedBuilding == null)
                return false;

            SearchRequest = new SearchRequest() { SearchCategory = category.Type };
            PageTitle = category.Title;

            // Questions are always added in the order What, Who, When, Extra, whatever order the
            // category's flags are in.
            Questions.Clear();
            if (category.Questions.HasFlag(QuestionType.What))
                Questions.Add(new SearchQuestionWhatViewModel(SearchRequest));
            if (category.Questions.HasFlag(QuestionType.Who))
                Questions.Add(new SearchQuestionWhoViewModel(SearchRequest));
            if (category.Questions.HasFlag(QuestionType.When))
                Questions.Add(new SearchQuestionWhereWhenViewModel(SearchRequest));
            if (category.Questions.HasFlag(QuestionType.Extra))
                Questions.Add(new SearchQuestionExtraViewModel(SearchRequest));
            QuestionsCount = Questions.Count;

            // Must come after the new request is created, because AddColleague writes into
            // SearchRequest.SelectedColleagues.
            foreach (var email in _pendingColleagues)
                AddColleague(email);
            _pendingColleagues.Clear();

            // QuestionIndex may already be 0, in which case setting it raises nothing, so
            // CurrentQuestion is set directly here. With no questions it ends as null.
            CurrentQuestion = null;
            QuestionIndex = 0;
            CurrentQuestion = Questions.FirstOrDefault();
            return true;
        }

        /// <summary>
        /// Picks a colleague by email, as if chosen in the Who question; kept until the category is set.
        /// </summary>
        public void SetColleague(string email)
        {
            if (SearchRequest == null)
                _pendingColleagues.Add(email);
            else
                AddColleague(email);
        }

        private void AddColleague(string email)
        {
            // An email already picked, compared case-insensitively, is ignored; "A@x" and "a@x"
            // count as one colleague.
            if (SearchRequest.SelectedColleagues.Any(c => string.Equals(c.Email, email, StringComparison.InvariantCultureIgnoreCase)))
                return;
            var colleague = new AttendeeViewModel(new PersonModel(email));
            SearchRequest.SelectedColleagues.Add(colleague);
            // Not awaited: the colleague is listed at once by email and gets names only when the
            // directory replies.
            _ = FillColleagueAsync(colleague);
        }

        /// <summary>
        /// Names a colleague picked by email from the directory.
        /// </summary>
        private static async Task FillColleagueAsync(AttendeeViewModel colleague)
        {
            var response = await IBSSAPIService.GetUserSearchAsync(colleague.Email);
            // A null model or no exact email match leaves the colleague as it is.
            var person = response.Model?.FirstOrDefault(p => string.Equals(p.Email, colleague.Email, StringComparison.InvariantCultureIgnoreCase));
            if (person == null)
                return;
            colleague.FirstName = person.FirstName;
            colleague.LastName = person.LastName;
            colleague.DisplayName = person.DisplayName;
        }

        private async Task ContinueAsync()
        {
            // Looks for the next question not skipped and awaits its Update before moving the
            // index. For example, from index 0 with question 1 skipped, the index becomes 2.
            for (var next = QuestionIndex + 1; next < Questions.Count; next++)
            {
                if (Questions[next].ShouldSkip())
                    continue;
                await Questions[next].Update();
                QuestionIndex = next;
                return;
            }

            // There is no question left. A colleague search opens the colleagues' bookings; any
            // other category opens the space or equipment results.
            Page results = SearchRequest.SearchCategory == SearchType.Colleague
                ? (Page)new SearchColleagueResultsPage(SearchRequest)
                : new SearchResultsPage(SearchRequest);
            await Shell.Current.Navigation.PushAsync(results);
        }

        private async Task BackAsync()
        {
            // Goes to the nearest earlier question not skipped; if there is none, the loop ends
            // and the page is popped.
            for (var previous = QuestionIndex - 1; previous >= 0; previous--)
            {
                if (Questions[previous].ShouldSkip())
                    continue;
                QuestionIndex = previous;
                return;
            }
            await Shell.Current.Navigation.PopAsync();
        }
    }
}
