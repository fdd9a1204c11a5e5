/*
 * Mirrors the rights payload as plain string lists under a single Roamer group, with one list per
 * area, named like the enums in Rights (Bookings for BookingRights, Widgets for WidgetsRights and
 * so on).
 */
using System.Collections.Generic;

namespace ZallaRa.Models
{
    /// <summary>
    /// The user's rights in one building, each area a list of right names.
    /// </summary>
    public class AppRightsModel
    {
        /// <summary>
        /// The only group. It is null if the payload lacks it, and every list inside may likewise
        /// be null because none is initialised.
        /// </summary>
        public AppRightsGroupModel Roamer { get; set; }
    }

    public class AppRightsGroupModel
    {
        public List<string> Bookings { get; set; }
        public List<string> BookingParties { get; set; }
        public List<string> BuildingKPIs { get; set; }
        public List<string> Devices { get; set; }
        public List<string> Equipment { get; set; }
        public List<string> Lockers { get; set; }
        public List<string> Nodes { get; set; }
        public List<string> Notifications { get; set; }
        public List<string> SpaceCateringMenu { get; set; }
        public List<string> SpaceInformation { get; set; }
        public List<string> Spaces { get; set; }
        public List<string> SpaceStates { get; set; }
        public List<string> SpaceZones { get; set; }
        public List<string> Tasks { get; set; }
        public List<string> Visits { get; set; }
        public List<string> Users { get; set; }
        public List<string> Widgets { get; set; }
    }
}
