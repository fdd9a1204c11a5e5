using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZallaRa.Models
{
    public class BuildingModel
    {
        public int Node_Id { get; set; }
    }

    public class FloorModel
    {
        public string Node_Name { get; set; }
    }

    public class BuildingKPIModel
    {
        [JsonProperty("BuildingKPI_Id")]
        public int BuildingKPIId { get; set; }
        public int Node_Id { get; set; }
    }

    public class BuildingKPIRefreshModel
    {
        public int BuildingKPI_Id { get; set; }
        public double BuildingKPI_Value { get; set; }
    }

    public class NotificationModel
    {
        public int Notification_Id { get; set; }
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
