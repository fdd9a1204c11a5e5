using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace SelroVik.ViewModels.Search.Questions
{
    /// <summary>
    /// The step of further wishes (floor, zone, capacity, comfort and services); all are optional, so it never
    /// holds the wizard up.
    /// </summary>
    public class SearchQuestionExtraViewModel : ReactiveViewModel, IQuestion
    {
        public SearchRequest SearchRequest { get; }
        public IObservable<bool> CanContinue { get; }

        public SearchQuestionExtraViewModel(SearchRequest searchRequest)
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
