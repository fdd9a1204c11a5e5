/*
 * Row for one cached notification: its id as key and the model as JSON.
 */
using SQLite;

namespace SelroVik.Data.CacheEntities
{
    [Table("NotificationCache")]
    public class NotificationModelCache
    {
        [PrimaryKey]
        public int NotificationId { get; set; }
        public string Json { get; set; }
    }
}
