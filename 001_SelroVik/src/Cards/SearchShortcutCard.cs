using System.Collections.Generic;
using System.Threading.Tasks;
using ReactiveUI;
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Search;
using Xamarin.Forms;
using ZallaRa.Enum;
using ZallaRa.Resources;

namespace SelroVik.Cards
{
    /// <summary>
    /// Shortcuts into the guided search: one tile per search category.
    /// </summary>
    public class SearchShortcutCard : Card
    {
        private static readonly DataTemplate _template = new SearchShortcutCardTemplate();

        public override DataTemplate Template => _template;

        public SearchShortcutCard() : base(AppResources.Cards_LookingForSomethingElse)
        {
        }

        public IEnumerable<SearchCategory> Shortcuts => SearchCategory.SearchCategories;

        public override bool IsCardVisible => base.IsCardVisible && AppRights.CheckRight(WidgetsRights.QuickSearch);

        /// <summary>
        /// The categories don't depend on the building; only the rights may have changed.
        /// </summary>
        public override Task Update(BuildingViewModel selectedBuilding)
        {
            this.RaisePropertyChanged(nameof(IsCardVisible));
            return Task.CompletedTask;
        }
    }
}
