using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// What can be searched for in a building: the types of its spaces and equipment, taken from the spaces and
    /// equipment it has. Bookable space types are workplaces and the others amenities; bookable equipment types
    /// are equipment and the others plant. Config holds the building's search settings (none: the defaults).
    /// </summary>
    public class BuildingSearchConfig
    {
        private readonly Func<IEnumerable<(string Type, bool Bookable)>> _spaceTypes;
        private readonly Func<IEnumerable<(string Type, bool Bookable)>> _equipmentTypes;
        private readonly Dictionary<string, SearchTypeViewModel> _types = new Dictionary<string, SearchTypeViewModel>(StringComparer.InvariantCultureIgnoreCase);

        public BuildingSearchConfig(Func<IEnumerable<(string Type, bool Bookable)>> spaceTypes, Func<IEnumerable<(string Type, bool Bookable)>> equipmentTypes)
        {
            _spaceTypes = spaceTypes;
            _equipmentTypes = equipmentTypes;
        }

        public SearchConfigModel Config { get; set; }

        public IEnumerable<SearchTypeViewModel> WorkplaceGroups => Groups("space", _spaceTypes(), true);

        public IEnumerable<SearchTypeViewModel> AmenityGroups => Groups("space", _spaceTypes(), false);

        public IEnumerable<SearchTypeViewModel> WorkplaceEquipmentGroups => Groups("equipment", _equipmentTypes(), true);

        public IEnumerable<SearchTypeViewModel> CapitalPlantEquipmentGroups => Groups("equipment", _equipmentTypes(), false);

        /// <summary>
        /// The icon of an equipment type: the image named after it in lower case.
        /// </summary>
        public ImageSource GetIconForEquipmentType(string equipType) =>
            string.IsNullOrEmpty(equipType) ? null : ImageSource.FromFile(equipType.ToLowerInvariant());

        /// <summary>
        /// A type keeps one view model for the building's life, so the one a page picks is the one every list holds.
        /// </summary>
        private IEnumerable<SearchTypeViewModel> Groups(string kind, IEnumerable<(string Type, bool Bookable)> items, bool bookable) =>
            items.Where(i => !string.IsNullOrEmpty(i.Type))
                 .GroupBy(i => i.Type, StringComparer.InvariantCultureIgnoreCase)
                 .Where(g => g.Any(i => i.Bookable) == bookable)
                 .OrderBy(g => g.Key, StringComparer.InvariantCultureIgnoreCase)
                 .Select(g => _types.TryGetValue(kind + "/" + g.Key, out var type) ? type
                     : _types[kind + "/" + g.Key] = new SearchTypeViewModel(new SearchTypeModel { Name = g.Key, Icon = g.Key.ToLowerInvariant() }))
                 .ToList();
    }

    /// <summary>
    /// A building's search settings: those of the guided search and those of the whole-building map.
    /// </summary>
    public class SearchConfigModel
    {
        public SearchConfigSettingsModel Config { get; set; }
        public SearchConfigMapSettingsModel Map { get; set; }
    }
}
