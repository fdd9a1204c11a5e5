/*
 * Holds the shared SearchRequest for the "where and when" step. CanContinue is a constant true
 * observable, so this step never blocks moving on, and it is never skipped.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace SelroVik.ViewModels.Search.Questions
{
    public class SearchQuestionWhereWhenViewModel : ReactiveViewModel, IQuestion
    {
        public SearchRequest SearchRequest { get; }
        public IObservable<bool> CanContinue { get; }

        public SearchQuestionWhereWhenViewModel(SearchRequest searchRequest) : base(null)
        {
            SearchRequest = searchRequest;
            CanContinue = Observable.Return(true);
        }

        public bool ShouldSkip()
        {
            return false;
        }

        public Task Update()
        {
            return Task.CompletedTask;
        }
    }
}
