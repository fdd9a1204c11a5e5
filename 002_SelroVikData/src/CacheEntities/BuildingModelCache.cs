/*
 * Row for one cached building: its Node_Id as key and the model as JSON.
 */
using SQLite;

namespace SelroVik.Data.CacheEntities
{
    [Table("BuildingCache")]
    public class BuildingModelCache
    {
        [PrimaryKey]
        public int Node_Id { get; set; }

        public string Json { get; set; }
    }
}
