using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZallaRa.Models
{
    public class BuildingModel
    {
        public int Node_Id { get; set; }
        public string Node_Name { get; set; }
        public string Building_ImageURI { get; set; }
        public double Building_Latitude { get; set; }
        public double Building_Longitude { get; set; }
        public string Building_TimeZone { get; set; }
        public int Building_TimeZone_DST { get; set; }
        public float Env_Temp_Lo { get; set; }
        public float Env_Temp_Hi { get; set; }
        public string Catering_Currency { get; set; }
        public int Catering_PreBook_Days { get; set; }
        public TimeSpan Catering_PreBook_Time { get; set; }
        public int Catering_Cost_Code_Use_List { get; set; }
        /// <summary>
        /// The step, in minutes, of booking times in this building.
        /// </summary>
        public int Booking_Time_Min_Allowed { get; set; }
        public TimeSpan Work_Hours_Start { get; set; }
        public TimeSpan Work_Hours_End { get; set; }
        public List<FloorModel> Floors { get; set; }
    }

    public class FloorModel
    {
        public int Node_Id { get; set; }
        public string Node_Name { get; set; }
        public string Node_Sort_Name { get; set; }
        /// <summary>
        /// The address of the floor's plan, an SVG whose elements carry the ids of the spaces and equipment.
        /// </summary>
        public string Floor_MapURI { get; set; }
        public List<ZoneModel> Zones { get; set; }
    }

    public class ZoneModel
    {
        public int Node_Id { get; set; }
        public string Node_Name { get; set; }
    }

    public class BuildingKPIModel
    {
        [JsonProperty("BuildingKPI_Id")]
        public int BuildingKPIId { get; set; }
        public int Node_Id { get; set; }
        public string BuildingKPI_Name { get; set; }
        public string BuildingKPI_Units { get; set; }
        public string BuildingKPI_Icon { get; set; }
        /// <summary>
        /// "Queue" for a waiting time, "Tasks" for a figure of the building's tasks; empty for others.
        /// </summary>
        public string BuildingKPI_Type { get; set; }
        public double BuildingKPI_Min { get; set; }
        public double BuildingKPI_Max { get; set; }
    }

    public class BuildingKPIRefreshModel
    {
        public int BuildingKPI_Id { get; set; }
        public double BuildingKPI_Value { get; set; }
    }

    public class NotificationModel
    {
        public int Notification_Id { get; set; }
        public int Node_Id { get; set; }
        public string Classification { get; set; }
        public string Notification_Title { get; set; }
        public string Notification_Short_Message { get; set; }
        public string Notification_Message { get; set; }
        public DateTime Available_From { get; set; }
        public DateTime? Expiry_Date { get; set; }
        public string ImageURI { get; set; }
        public string ActionURI { get; set; }
        /// <summary>
        /// Kept on the device only: whether the user has opened the notification.
        /// </summary>
        public bool IsRead { get; set; }
    }

    public class CostCodeModel
    {
        public string Cost_Code { get; set; }
    }

    /// <summary>
    /// Readings of one environmental zone. The fields are kept as sent, since the floor map asks
    /// for them by the names its SVG holds.
    /// </summary>
    public class EnvZoneDataModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();

        /// <summary>
        /// The value of the named field, or null when the zone has no such field.
        /// </summary>
        public object GetPropertyValue(string property)
        {
            return property != null && Values.TryGetValue(property, out var value) ? (value as JValue)?.Value ?? value : null;
        }
    }

    public class SearchConfigSettingsModel
    {
        public string PageWhenDefaultTime { get; set; }
        public string PageWhenStartTime { get; set; }
        public string PageWhenEndTime { get; set; }
        public int PageWhenMinDuration { get; set; }
        public int? ShowPageExtra { get; set; }
        public int? PageExtraShowTemperature { get; set; }
        public int? PageExtraShowNoise { get; set; }
        public int? PageExtraShowCatering { get; set; }
        public int? PageExtraShowAV { get; set; }
        public int? PageExtraShowHearingAid { get; set; }
        public int? PageExtraShowPresentationAid { get; set; }
        public string DefaultSpaceId { get; set; }
        public string DefaultEquipId { get; set; }
    }

    public class SearchConfigMapSettingsModel
    {
        public string MapTimeMode { get; set; }
        public int MapEndTimeOffset { get; set; }
        public string MapDefaultType { get; set; }
    }
}
