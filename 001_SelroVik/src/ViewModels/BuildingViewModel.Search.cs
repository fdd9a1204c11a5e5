/*
 * Gives the building one search configuration, created on first use and then kept.
 */
using System.Linq;
using SelroVik.ViewModels.Search;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// What the building offers to search for.
    /// </summary>
    public partial class BuildingViewModel
    {
        private BuildingSearchConfig _searchConfig;

        /// <summary>
        /// The lists go in as callbacks, not snapshots; equipment counts as bookable when
        /// Meta_Bookable is above zero.
        /// </summary>
        public BuildingSearchConfig SearchConfig => _searchConfig ??= new BuildingSearchConfig(
            () => Spaces.Select(s => (s.SpaceTypeRaw, s.IsBookable)).ToList(),
            () => Equipment.Select(e => (e.Equip_Type, e.Meta_Bookable > 0)).ToList());
    }
}
