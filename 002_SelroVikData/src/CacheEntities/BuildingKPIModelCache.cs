/*
 * Row for one cached building KPI: its id as key, the building's id, and the model as JSON.
 */
using SQLite;

namespace SelroVik.Data.CacheEntities
{
    [Table("BuildingKPICache")]
    public class BuildingKPIModelCache
    {
        [PrimaryKey]
        public int BuildingKPIId { get; set; }
        public int BuildingId { get; set; }
        public string Json { get; set; }
    }
}
