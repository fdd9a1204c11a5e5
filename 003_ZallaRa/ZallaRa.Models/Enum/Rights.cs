/*
 * Defines one [Flags] enum per rights area, each right a separate bit, so a user's rights in an
 * area can be combined with bitwise OR and tested with HasFlag or &.
 */
using System;

namespace ZallaRa.Enum
{
    // Rights arrive from the API as lists of these names (AppRightsModel). Full holds every right
    // of its area.

    [Flags]
    public enum BookingRights
    {
        BookSpace = 1,
        ViewIfReceiver = 2,
        ALL_DAY_BOOKING = 4,
        /// <summary>
        /// 1 | 2 | 4 = 7, so a value of 7 passes every HasFlag test of this enum; for example,
        /// (BookingRights)7 has ALL_DAY_BOOKING.
        /// </summary>
        Full = BookSpace | ViewIfReceiver | ALL_DAY_BOOKING
    }

    [Flags]
    public enum BookingPartyRights
    {
        AddAmendments = 1,
        Equipment = 2,
        EquipmentBlues = 4,
        Full = AddAmendments | Equipment | EquipmentBlues
    }

    [Flags]
    public enum BuildingKPIRights
    {
        /// <summary>
        /// Areas with only Full have a single bit, so the right is simply present or absent.
        /// </summary>
        Full = 1
    }

    [Flags]
    public enum DeviceRights
    {
        Full = 1
    }

    [Flags]
    public enum EquipmentRights
    {
        FavEquipment = 1,
        /// <summary>
        /// Full and FavEquipment share the value 1, so converting 1 back to a name may give either
        /// of the two.
        /// </summary>
        Full = FavEquipment
    }

    [Flags]
    public enum LockerRights
    {
        Full = 1
    }

    [Flags]
    public enum NodeRights
    {
        Full = 1
    }

    [Flags]
    public enum NotificationRights
    {
        View = 1,
        Full = View
    }

    [Flags]
    public enum SpaceCateringMenuRights
    {
        ViewCateringMenu = 1,
        Full = ViewCateringMenu
    }

    [Flags]
    public enum SpaceInformationRights
    {
        Full = 1
    }

    [Flags]
    public enum SpaceRights
    {
        IsFavourite = 1,
        /// <summary>
        /// IsFavourite and FAVORITES are separate bits, 1 and 2, and Full is 3.
        /// </summary>
        FAVORITES = 2,
        Full = IsFavourite | FAVORITES
    }

    [Flags]
    public enum SpaceStateRights
    {
        Full = 1
    }

    [Flags]
    public enum SpaceZoneRights
    {
        Full = 1
    }

    [Flags]
    public enum TaskRights
    {
        CORE_TSK = 1,
        Full = CORE_TSK
    }

    [Flags]
    public enum VisitRights
    {
        CORE_VIS = 1,
        VIS_CheckIn = 2,
        Add = 4,
        Delete = 8,
        EmployeeVisitorRegistration = 16,
        /// <summary>
        /// 1 + 2 + 4 + 8 + 16 = 31.
        /// </summary>
        Full = CORE_VIS | VIS_CheckIn | Add | Delete | EmployeeVisitorRegistration
    }

    [Flags]
    public enum UsersRights
    {
        Full = 1
    }

    [Flags]
    public enum WidgetsRights
    {
        QuickSearch = 1,
        Scanner = 2,
        PendingBooking = 4,
        Reports = 8,
        Kpis = 16,
        Map = 32,
        MapView = 64,
        AnnouncementsOrSafetyPrecautionCard = 128,
        SHOW_TASKS = 256,
        SHOW_VISOTORS = 512,
        /// <summary>
        /// Ten bits from 1 to 512, so Full is 1023.
        /// </summary>
        Full = QuickSearch | Scanner | PendingBooking | Reports | Kpis | Map | MapView | AnnouncementsOrSafetyPrecautionCard | SHOW_TASKS | SHOW_VISOTORS
    }
}
