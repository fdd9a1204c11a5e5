/*
 * Chooses the cell template for a search list item. The container's binding context decides first,
 * by people or equipment search mode or by the search category of a results view model. Only if
 * that gives no answer does the item's own type count, and anything left falls back to the space
 * template.
 */
using SelroVik.Templates.Search;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Search;
using Xamarin.Forms;

namespace SelroVik.DataTemplateSelectors
{
    public class SearchDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EquipmentSearchTemplate { get; } = new EquipmentSearchCellTemplate();

        public DataTemplate SpaceSearchTemplate { get; } = new SpaceSearchCellTemplate();

        public DataTemplate PeopleSearchTemplate { get; } = new PeopleSearchCellTemplate();

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var bindingContext = container.BindingContext;
            // The guarded cases are tried in order, so a SearchViewModel flagged for both people
            // and equipment gets the people template.
            switch (bindingContext)
            {
                case SearchViewModel vm when vm.IsPeopleSearch:
                    return PeopleSearchTemplate;
                
                case SearchViewModel vm when vm.IsEquipmentSearch:
                    return EquipmentSearchTemplate;
                
                case SearchResultsViewModel vm:
                    switch (vm.SearchRequest.SearchCategory)
                    {
                        case SearchType.Workspace:
                            return SpaceSearchTemplate;
                    
                        case SearchType.Colleague:
                            return PeopleSearchTemplate;
                    
                        case SearchType.Equipment:
                            return EquipmentSearchTemplate;
                    }
                    // A SearchResultsViewModel whose category is none of the three handled falls
                    // through to the item check below.
                    break;
            }
            
            switch (item)
            {
                case EquipmentViewModel vm:
                    return EquipmentSearchTemplate;
            }
            
            return SpaceSearchTemplate;
        }
    }
}
