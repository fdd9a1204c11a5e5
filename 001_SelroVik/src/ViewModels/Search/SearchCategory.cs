using System.Collections.Generic;
using System.Windows.Input;
using SelroVik.Services;
using SelroVik.ViewModels.Search.Questions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// One kind of thing to search for (a card of the search menu and of the home shortcuts), with the
    /// questions the guided search asks for it.
    /// </summary>
    public class SearchCategory
    {
        /// <summary>
        /// Every category, in the order the menu shows them.
        /// </summary>
        public static IReadOnlyList<SearchCategory> SearchCategories { get; } = new List<SearchCategory>
        {
            new SearchCategory(SearchType.Workspace, "Search_Workspaces", "desk", QuestionType.What | QuestionType.When | QuestionType.Extra),
            new SearchCategory(SearchType.Amenity, "Search_Amenities", "amenity", QuestionType.What | QuestionType.When | QuestionType.Extra),
            new SearchCategory(SearchType.Colleague, "Favourite_Colleagues", "colleague", QuestionType.Who | QuestionType.When),
            new SearchCategory(SearchType.Equipment, "Favourite_Equipment", "equipment", QuestionType.What | QuestionType.When),
            new SearchCategory(SearchType.CapitalPlant, "Search_Plant", "plant", QuestionType.What)
        };

        public SearchCategory(SearchType type, string titleKey, string icon, QuestionType questions)
        {
            Type = type;
            Title = new LocalizedString(() => LocalizationResourceManager.Current[titleKey]);
            Icon = ImageSource.FromFile(icon);
            Questions = questions;
            TapCommand = new Command(async () =>
            {
                // The types asked for come from the building's spaces and equipment, so they are there before the questions.
                var building = BuildingService.Instance.SelectedBuilding;
                if (building != null)
                {
                    await building.LoadSpacesAsync();
                    if (building.Equipment.Count == 0)
                        await building.LoadEquipmentAsync();
                }
                await App.Navigate($"searchquestions?searchtype={Type}", true);
            });
        }

        public SearchType Type { get; }

        public LocalizedString Title { get; }

        public ImageSource Icon { get; }

        /// <summary>
        /// The steps of the guided search, asked in the order What, Who, When, Extra.
        /// </summary>
        public QuestionType Questions { get; }

        /// <summary>
        /// Opens the guided search for this category.
        /// </summary>
        public ICommand TapCommand { get; }
    }
}
