/*
 * Holds the signed-in user's permissions as one flags value per area and answers permission checks
 * against them. Rights arrive as lists of name strings, either through the per-area Set methods or
 * all at once through SetRights, which reads every list from the Roamer part of an AppRightsModel.
 * CreateFullAccess instead grants the Full member in every area. Each area's names are parsed into
 * its enum and combined into a single field, and the CheckRight overloads, chosen by the enum type
 * of their argument, test those fields. All state is static, so the most recent setter call
 * decides the rights for the whole process.
 */
namespace SelroVik
{
    using System.Collections.Generic;
    using ZallaRa.Models;
    using System;
    using System.Linq;
    using ZallaRa.Enum;

    public static class AppRights
    {
        /// <summary>
        /// One flags field per area, each starting at default, the zero value, so before any setter
        /// runs every CheckRight with a nonzero argument returns false.
        /// </summary>
        private static BookingRights _bookingRights;
        private static BookingPartyRights _bookingPartyRights;
        private static BuildingKPIRights _buildingKpiRights;
        private static DeviceRights _deviceRights;
        private static EquipmentRights _equipmentRights;
        private static LockerRights _lockerRights;
        private static NodeRights _nodeRights;
        private static NotificationRights _notificationRights;
        private static SpaceCateringMenuRights _spaceCateringMenuRights;
        private static SpaceInformationRights _spaceInformationRights;
        private static SpaceRights _spaceRights;
        private static SpaceStateRights _spaceStateRights;
        private static SpaceZoneRights _spaceZoneRights;
        private static TaskRights _taskRights;
        private static VisitRights _visitRights;
        private static UsersRights _usersRights;
        private static WidgetsRights _widgetsRights;

        /// <summary>
        /// Rebuilds the booking rights from scratch: the field is zeroed, then each name that
        /// parses is OR-ed in. Names that match no member are skipped, and an empty sequence leaves
        /// no booking rights. Every Set method below follows this same pattern for its own area.
        /// </summary>
        public static void SetBookingRights(IEnumerable<string> rights)
        {
            _bookingRights = default;

            foreach (var right in rights)
            {
                // The true argument makes the match ignore case, and a comma-separated list of
                // member names in one string parses to their combination.
                if (Enum.TryParse(right, true, out BookingRights enumRight))
                    _bookingRights |= enumRight;
            }
        }

        public static void SetBookingPartyRights(IEnumerable<string> rights)
        {
            _bookingPartyRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out BookingPartyRights enumRight))
                    _bookingPartyRights |= enumRight;
            }
        }

        public static void SetBuildingKPIRights(IEnumerable<string> rights)
        {
            _buildingKpiRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out BuildingKPIRights enumRight))
                    _buildingKpiRights |= enumRight;
            }
        }

        public static void SetDeviceRights(IEnumerable<string> rights)
        {
            _deviceRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out DeviceRights enumRight))
                    _deviceRights |= enumRight;
            }
        }

        public static void SetEquipmentRights(IEnumerable<string> rights)
        {
            _equipmentRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out EquipmentRights enumRight))
                    _equipmentRights |= enumRight;
            }
        }

        public static void SetLockerRights(IEnumerable<string> rights)
        {
            _lockerRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out LockerRights enumRight))
                    _lockerRights |= enumRight;
            }
        }

        public static void SetNodeRights(IEnumerable<string> rights)
        {
            _nodeRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out NodeRights enumRight))
                    _nodeRights |= enumRight;
            }
        }

        public static void SetNotificationRights(IEnumerable<string> rights)
        {
            _notificationRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out NotificationRights enumRight))
                    _notificationRights |= enumRight;
            }
        }

        public static void SetSpaceCateringMenuRights(IEnumerable<string> rights)
        {
            _spaceCateringMenuRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out SpaceCateringMenuRights enumRight))
                    _spaceCateringMenuRights |= enumRight;
            }
        }

        public static void SetSpaceInformationRights(IEnumerable<string> rights)
        {
            _spaceInformationRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out SpaceInformationRights enumRight))
                    _spaceInformationRights |= enumRight;
            }
        }

        public static void SetSpaceRights(IEnumerable<string> rights)
        {
            _spaceRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out SpaceRights enumRight))
                    _spaceRights |= enumRight;
            }
        }
        public static void SetSpaceStateRights(IEnumerable<string> rights)
        {
            _spaceStateRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out SpaceStateRights enumRight))
                    _spaceStateRights |= enumRight;
            }
        }

        public static void SetSpaceZoneRights(IEnumerable<string> rights)
        {
            _spaceZoneRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out SpaceZoneRights enumRight))
                    _spaceZoneRights |= enumRight;
            }
        }

        public static void SetTaskRights(IEnumerable<string> rights)
        {
            _taskRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out TaskRights enumRight))
                    _taskRights |= enumRight;
            }
        }

        public static void SetVisitRights(IEnumerable<string> rights)
        {
            _visitRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out VisitRights enumRight))
                    _visitRights |= enumRight;
            }
        }

        public static void SetUsersRights(IEnumerable<string> rights)
        {
            _usersRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out UsersRights enumRight))
                    _usersRights |= enumRight;
            }
        }

        /// <summary>
        /// Fills the widgets field, the same field SetRights uses to decide its return value,
        /// though this method itself returns nothing.
        /// </summary>
        public static void SetWidgetRights(IEnumerable<string> rights)
        {
            _widgetsRights = default;

            foreach (var right in rights)
            {
                if (Enum.TryParse(right, true, out WidgetsRights enumRight))
                    _widgetsRights |= enumRight;
            }
        }

        /// <summary>
        /// Each overload tests its area's field with HasFlag, which is true only when every bit of
        /// the argument is set, so passing a combination of members requires all of them; a
        /// zero-valued argument always returns true.
        /// </summary>
        public static bool CheckRight(BookingRights right) => _bookingRights.HasFlag(right);
        public static bool CheckRight(BookingPartyRights right) => _bookingPartyRights.HasFlag(right);
        public static bool CheckRight(BuildingKPIRights right) => _buildingKpiRights.HasFlag(right);
        public static bool CheckRight(DeviceRights right) => _deviceRights.HasFlag(right);
        public static bool CheckRight(EquipmentRights right) => _equipmentRights.HasFlag(right);
        public static bool CheckRight(LockerRights right) => _lockerRights.HasFlag(right);
        public static bool CheckRight(NodeRights right) => _nodeRights.HasFlag(right);
        public static bool CheckRight(NotificationRights right) => _notificationRights.HasFlag(right);
        public static bool CheckRight(SpaceCateringMenuRights right) => _spaceCateringMenuRights.HasFlag(right);
        public static bool CheckRight(SpaceInformationRights right) => _spaceInformationRights.HasFlag(right);
        public static bool CheckRight(SpaceRights right) => _spaceRights.HasFlag(right);
        public static bool CheckRight(SpaceStateRights right) => _spaceStateRights.HasFlag(right);
        public static bool CheckRight(SpaceZoneRights right) => _spaceZoneRights.HasFlag(right);
        public static bool CheckRight(TaskRights right) => _taskRights.HasFlag(right);
        public static bool CheckRight(VisitRights right) => _visitRights.HasFlag(right);
        public static bool CheckRight(UsersRights right) => _usersRights.HasFlag(right);
        public static bool CheckRight(WidgetsRights right) => _widgetsRights.HasFlag(right);

        /// <summary>
        /// Overwrites, rather than adds to, every area with its Full member, replacing whatever
        /// rights were set earlier.
        /// </summary>
        public static void CreateFullAccess()
        {
            _bookingRights = BookingRights.Full;
            _bookingPartyRights = BookingPartyRights.Full;
            _buildingKpiRights = BuildingKPIRights.Full;
            _deviceRights = DeviceRights.Full;
            _equipmentRights = EquipmentRights.Full;
            _lockerRights = LockerRights.Full;
            _nodeRights = NodeRights.Full;
            _notificationRights = NotificationRights.Full;
            _spaceCateringMenuRights = SpaceCateringMenuRights.Full;
            _spaceInformationRights = SpaceInformationRights.Full;
            _spaceRights = SpaceRights.Full;
            _spaceStateRights = SpaceStateRights.Full;
            _spaceZoneRights = SpaceZoneRights.Full;
            _taskRights = TaskRights.Full;
            _visitRights = VisitRights.Full;
            _usersRights = UsersRights.Full;
            _widgetsRights = WidgetsRights.Full;
        }

        /// <summary>
        /// Replaces all rights from the model and reports success by the widgets area alone: true
        /// only when the widget names produce a nonzero value, whatever the other areas received.
        /// </summary>
        public static bool SetRights(AppRightsModel model)
        {
            // Clearing first means that when a null model or missing Roamer makes this return
            // false, no rights from an earlier call remain.
            ClearRights();

            // The property pattern rejects both a null model and a null Roamer, and binds the
            // non-null Roamer to roamerRights.
            if (model?.Roamer is not { } roamerRights)
                return false;

            // Each list is turned into an int by GetRightsFromList for the matching enum, and the
            // total is cast back to that enum before it is stored.
            _bookingRights = (BookingRights)GetRightsFromList<BookingRights>(roamerRights.Bookings);
            _bookingPartyRights = (BookingPartyRights)GetRightsFromList<BookingPartyRights>(roamerRights.BookingParties);
            _buildingKpiRights = (BuildingKPIRights)GetRightsFromList<BuildingKPIRights>(roamerRights.BuildingKPIs);
            _deviceRights = (DeviceRights)GetRightsFromList<DeviceRights>(roamerRights.Devices);
            _equipmentRights = (EquipmentRights)GetRightsFromList<EquipmentRights>(roamerRights.Equipment);
            _lockerRights = (LockerRights)GetRightsFromList<LockerRights>(roamerRights.Lockers);
            _nodeRights = (NodeRights)GetRightsFromList<NodeRights>(roamerRights.Nodes);
            _notificationRights = (NotificationRights)GetRightsFromList<NotificationRights>(roamerRights.Notifications);
            _spaceCateringMenuRights = (SpaceCateringMenuRights)GetRightsFromList<SpaceCateringMenuRights>(roamerRights.SpaceCateringMenu);
            _spaceInformationRights = (SpaceInformationRights)GetRightsFromList<SpaceInformationRights>(roamerRights.SpaceInformation);
            _spaceRights = (SpaceRights)GetRightsFromList<SpaceRights>(roamerRights.Spaces);
            _spaceStateRights = (SpaceStateRights)GetRightsFromList<SpaceStateRights>(roamerRights.SpaceStates);
            _spaceZoneRights = (SpaceZoneRights)GetRightsFromList<SpaceZoneRights>(roamerRights.SpaceZones);
            _taskRights = (TaskRights)GetRightsFromList<TaskRights>(roamerRights.Tasks);
            _visitRights = (VisitRights)GetRightsFromList<VisitRights>(roamerRights.Visits);
            _usersRights = (UsersRights)GetRightsFromList<UsersRights>(roamerRights.Users);
            _widgetsRights = (WidgetsRights)GetRightsFromList<WidgetsRights>(roamerRights.Widgets);
            // Example: with only Bookings populated and an empty Widgets list, the booking rights
            // are still stored but the method returns false.
            return _widgetsRights != 0;
        }

        /// <summary>
        /// Parses each name as a member of T and adds up the member values, counting any name that
        /// fails to parse as 0. For members that are distinct single bits the sum equals their
        /// bitwise OR: values 1 and 4 give 5, the same as 1 | 4. An empty list yields 0.
        /// </summary>
        private static int GetRightsFromList<T>(IEnumerable<string> list)
        {
            return list.Select(x => TryParse(typeof(T), x, out var value) ? (int)value : 0).Sum();
        }

        /// <summary>
        /// Enum.TryParse(Type, string, out object), which netstandard2.0 lacks.
        /// </summary>
        private static bool TryParse(Type type, string name, out object value)
        {
            // Only ArgumentException and OverflowException are turned into a false result; any
            // other exception from Enum.Parse still propagates to the caller.
            try
            {
                // Enum.Parse without an ignoreCase argument matches names by exact case, unlike
                // the Set methods. It also accepts numeric strings and comma-separated member
                // lists.
                value = Enum.Parse(type, name);
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is OverflowException)
            {
                // ArgumentException also covers ArgumentNullException, so a null, empty or unknown
                // name lands here. OverflowException comes from a numeric string outside the range
                // of the enum's underlying type.
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Sets every area to its zero value; SetRights calls this first so each call starts from
        /// no rights.
        /// </summary>
        private static void ClearRights()
        {
            _bookingRights = default;
            _bookingPartyRights = default;
            _buildingKpiRights = default;
            _deviceRights = default;
            _equipmentRights = default;
            _lockerRights = default;
            _nodeRights = default;
            _notificationRights = default;
            _spaceCateringMenuRights = default;
            _spaceInformationRights = default;
            _spaceRights = default;
            _spaceStateRights = default;
            _spaceZoneRights = default;
            _taskRights = default;
            _visitRights = default;
            _usersRights = default;
            _widgetsRights = default;
        }
    }
}
