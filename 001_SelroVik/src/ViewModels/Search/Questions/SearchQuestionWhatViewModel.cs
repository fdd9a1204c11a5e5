/*
 * Builds the "what" step of a search, listing the search types that match the request's category.
 * On construction it fills SearchTypeItems from whichever of the SearchRequest's four type lists
 * matches SearchRequest.SearchCategory. CanContinue reports true once the request holds a selected
 * type item. The step is never skipped, and Update has nothing to refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using SelroVik.ViewModels.Spaces;
using ReactiveUI;

namespace SelroVik.ViewModels.Search.Questions
{
    public class SearchQuestionWhatViewModel : ReactiveViewModel, IQuestion
    {
        public ObservableCollection<SearchTypeViewModel> SearchTypeItems { get; } = new ObservableCollection<SearchTypeViewModel>();
        public IObservable<bool> CanContinue { get; }
        public SearchRequest SearchRequest { get; }
        public ReactiveCommand<SearchTypeViewModel, Unit> SearchTypeItemSelected { get; }

        public SearchQuestionWhatViewModel(SearchRequest searchRequest) : base(null)
        {
            SearchRequest = searchRequest;

            // The property path is watched through SearchRequest, so a new value of
            // SearchRequest.SelectedSearchTypeItem re-emits; non-null gives true.
            CanContinue = this.WhenAnyValue(x => x.SearchRequest.SelectedSearchTypeItem)
                                                   .Select(x => x != null);

            SearchTypeItemSelected = ReactiveCommand.CreateFromTask<SearchTypeViewModel>(searchItem =>
            {
                return Task.CompletedTask;
            });

            // The list is filled only here, from the category the request holds at construction;
            // Update does not rebuild it.
            SetSearchTypeItems(searchRequest.SearchCategory);
        }

        public bool ShouldSkip()
        {
            return false;
        }

        public Task Update()
        {
            return Task.CompletedTask;
        }

        private void SetSearchTypeItems(SearchType searchCategoryType)
        {
            // Clearing first makes a repeat call replace the items rather than append. A category
            // outside the four cases leaves the list empty.
            this.SearchTypeItems.Clear();

            switch (searchCategoryType)
            {
                case SearchType.Workspace:
                    this.SearchTypeItems.AddRange(this.SearchRequest.SpaceTypes);
                    break;

                case SearchType.Amenity:
                    this.SearchTypeItems.AddRange(this.SearchRequest.AmenityTypes);
                    break;

                case SearchType.Equipment:
                    this.SearchTypeItems.AddRange(this.SearchRequest.EquipmentTypes);
                    break;

                case SearchType.CapitalPlant:
                    this.SearchTypeItems.AddRange(this.SearchRequest.CapitalPlantEquipmentTypes);
                    break;
            }
        }
    }
}
