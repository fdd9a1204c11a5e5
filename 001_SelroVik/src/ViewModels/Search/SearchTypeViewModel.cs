using ZallaRa.Models;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// A type of space, amenity, equipment or plant that a search can ask for.
    /// </summary>
    public class SearchTypeViewModel : ReactiveViewModel
    {
        public SearchTypeViewModel(SearchTypeModel model)
        {
            Model = model;
        }

        public SearchTypeModel Model { get; }

        /// <summary>
        /// The type's name as spaces and equipment carry it (their Space_Type or Equip_Type).
        /// </summary>
        public string NameRaw => Model.Name;

        public string Icon => Model.Icon;

        public override string ToString() => NameRaw;
    }

    /// <summary>
    /// A search type and the search settings that apply when it is chosen (none: the building's stay).
    /// </summary>
    public class SearchTypeModel
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public SearchConfigSettingsModel Config { get; set; }
    }
}
