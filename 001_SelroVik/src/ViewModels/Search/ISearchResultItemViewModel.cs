/*
 * Search result display modes and searched item kinds; List is value zero, so it is the default
 * mode.
 */
using SelroVik.Helpers;
using System.Collections.Generic;
using System.Reactive;

namespace SelroVik.ViewModels.Search
{
    public enum SearchResultMode
    {
        List,
        Map
    }
    public enum SearchType
    {
        Workspace,
        Amenity,
        Colleague,
        Equipment,
        CapitalPlant
    }
}
