/*
 * Wraps a floor model for display, giving its node id, names and zones.
 */
using System.Collections.Generic;
using ZallaRa.Models;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// A floor of a building and its zones.
    /// </summary>
    public class FloorViewModel : ReactiveViewModel
    {
        public FloorViewModel(FloorModel model)
        {
            Model = model;
        }

        public FloorModel Model { get; }

        public int NodeId => Model.Node_Id;

        public string Name => Model.Node_Name;

        public string SortName => Model.Node_Sort_Name;

        /// <summary>
        /// Never null: a missing list is replaced by an empty one stored on the model, so items
        /// added through it stay.
        /// </summary>
        public List<ZoneModel> Zones => Model.Zones ?? (Model.Zones = new List<ZoneModel>());

        public override string ToString() => Name;
    }
}
