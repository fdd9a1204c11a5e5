using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// The search tab's menu: a card per category; choosing one opens its guided search.
    /// </summary>
    public class SearchMenuViewModel : ReactiveViewModel
    {
        public SearchMenuViewModel()
        {
            this.WhenAnyValue(x => x.SelectedCategory)
                .WhereNotNull()
                .Subscribe(category => category.TapCommand.Execute(null));
        }

        public IReadOnlyList<SearchCategory> Categories => SearchCategory.SearchCategories;

        [Reactive] public SearchCategory SelectedCategory { get; set; }
    }
}
