/*
 * Keeps a local SQLite cache of building, building KPI and notification models, each stored as a
 * JSON string under its integer id, beside a one-row version table. The connection and the
 * initialized flag are static, so every CacheDatabase instance shares one connection to the cache
 * file and one start-up pass. InitializeAsync is the only place that creates the tables, so it
 * must run before the other calls. It wipes all cache tables through ClearCache when the stored
 * version differs from Constants.CacheVersion, then creates any table that is missing. Save
 * methods look the id up to choose between update and insert, and Get methods turn each row's JSON
 * back into a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Data.CacheEntities;
using ZallaRa.Models;
using Newtonsoft.Json;
using SQLite;
namespace SelroVik.Data
{
    public class CacheDatabase
    {
        /// <summary>
        /// The connection is built on the first read of Database, not when the type loads, so
        /// Constants.CacheDatabasePath is read only at that point; Lazy's default mode builds it
        /// once even when threads race.
        /// </summary>
        static readonly System.Lazy<SQLiteAsyncConnection> lazyInitializer = new System.Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(Constants.CacheDatabasePath, Constants.Flags);
        });
        static SQLiteAsyncConnection Database => lazyInitializer.Value;
        /// <summary>
        /// Set only after every table check in InitializeAsync has finished, so an exception part
        /// way leaves it false and the next call repeats the whole pass.
        /// </summary>
        static bool initialized = false;

        public CacheDatabase()
        {
        }

        /// <summary>
        /// TableMappings lists only the types this connection has already used, so in a fresh
        /// process every check below finds nothing and CreateTablesAsync runs; on an existing file
        /// that call keeps the table and its rows.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (!initialized)
            {
                // The version table must exist before its row can be read just below.
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(CacheVersionEntity).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(CacheVersionEntity) });
                }

                //handle version  migrations
                var version = await Database.Table<CacheVersionEntity>().FirstOrDefaultAsync();
                // A new file gets the current version written. A stored row with another value,
                // for example 9 against CacheVersion 10, drops every cache table before the checks
                // below recreate them empty.
                if (version == null)
                    await Database.InsertAsync(new CacheVersionEntity(Constants.CacheVersion));
                else if (version.Version != Constants.CacheVersion)
                {
                    //wipe cache
                    await ClearCache();
                }

                //check all the tables
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(BuildingModelCache).Name))
                {
                    // Reached after any wipe, so a table that ClearCache dropped is created again
                    // here, empty.
                    await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(BuildingModelCache) });
                }

                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(BuildingKPIModelCache).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(BuildingKPIModelCache) });
                }

                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(BuildingKPIModelCache).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(BuildingKPIModelCache) });
                }

                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(NotificationModelCache).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(NotificationModelCache) });
                }

                // From here on, later calls in this process skip every check.
                initialized = true;
            }
        }

        /// <summary>
        /// Drops the tables this connection has mapped and the cache tables, then writes the
        /// current version again so the next start-up will not wipe a second time.
        /// </summary>
        public async Task ClearCache()
        {
            //brutal, delete everything and recreate!
            var tables = Database.TableMappings.ToList();
            // At start-up only the version table is mapped yet, so the cache tables are named too.
            tables.AddRange(new[] { typeof(BuildingModelCache), typeof(BuildingKPIModelCache), typeof(NotificationModelCache) }.Select(t => new TableMapping(t)));
            // A table can appear twice in the list, once from TableMappings and once from the
            // added names; sqlite-net drops with IF EXISTS, so the second drop does nothing.
            foreach (var t in tables)
            {
                try
                {
                    // A failure on one table is swallowed, so the loop goes on to drop the rest.
                    await Database.DropTableAsync(t);
                }
                catch { }
            }

            //recreate the CacheVersion
            await Database.CreateTablesAsync(CreateFlags.None, new[] { typeof(CacheVersionEntity) });
            // The constructor fixes Id at 1, which keeps the version to the single row that
            // InitializeAsync reads with FirstOrDefaultAsync.
            await Database.InsertAsync(new CacheVersionEntity(Constants.CacheVersion));
        }

        #region Buildings

        /// <summary>
        /// Deserializes every row in storage order; an empty table gives an empty list, not null.
        /// </summary>
        public async Task<List<BuildingModel>> GetBuildingsAsync()
        {
            var cache = await Database.Table<BuildingModelCache>().ToListAsync();
            var buildings = new List<BuildingModel>();
            foreach (var c in cache)
            {
                buildings.Add(JsonConvert.DeserializeObject<BuildingModel>(c.Json));
            }
            return buildings;
        }

        public async Task<BuildingModel> GetBuildingAsync(int id)
        {
            // Matches on the Node_Id primary key, so at most one row is found; a missing id
            // returns null.
            var cache = await Database.Table<BuildingModelCache>().Where(i => i.Node_Id.Equals(id)).FirstOrDefaultAsync();
            if (cache != null)
                return JsonConvert.DeserializeObject<BuildingModel>(cache.Json);
            return null;
        }

        /// <summary>
        /// Returns the row count from sqlite-net, 1 when the row was written, not the building's
        /// id.
        /// </summary>
        public async Task<int> SaveBuildingAsync(BuildingModel item)
        {
            var cache = new BuildingModelCache
            {
                Node_Id = item.Node_Id,
                Json = JsonConvert.SerializeObject(item)
            };
            // The stored JSON is deserialized here only to learn whether the id already exists.
            var building = await GetBuildingAsync(item.Node_Id);
            if (building != null)
            {
                // UpdateAsync matches on the Node_Id primary key and replaces the whole Json
                // column.
                return await Database.UpdateAsync(cache);
            }
            else
            {
                return await Database.InsertAsync(cache);
            }
        }

        public async Task<int> DeleteBuildingAsync(BuildingModel item)
        {
            // Deletes by primary key alone, so only item.Node_Id matters; the table mapping is
            // looked up by type name among those this connection has used.
            return await Database.DeleteAsync(item.Node_Id, Database.TableMappings.FirstOrDefault(m => m.MappedType.Name == typeof(BuildingModelCache).Name));
        }

        public async Task ClearBuildingsAsync()
        {
            // Removes the rows but keeps the table, unlike ClearCache.
            await Database.DeleteAllAsync<BuildingModelCache>();
        }
        #endregion

        #region BuildingKPIs
        /// <summary>
        /// Same path as GetBuildingsAsync: every row is deserialized, and an empty table gives an
        /// empty list.
        /// </summary>
        public async Task<List<BuildingKPIModel>> GetBuildingKPIsAsync()
        {
            var cache = await Database.Table<BuildingKPIModelCache>().ToListAsync();
            var kpis = new List<BuildingKPIModel>();
            foreach (var c in cache)
            {
                kpis.Add(JsonConvert.DeserializeObject<BuildingKPIModel>(c.Json));
            }
            return kpis;
        }

        public async Task<BuildingKPIModel> GetBuildingKPIAsync(int id)
        {
            var cache = await Database.Table<BuildingKPIModelCache>().Where(i => i.BuildingKPIId.Equals(id)).FirstOrDefaultAsync();
            if (cache != null)
                return JsonConvert.DeserializeObject<BuildingKPIModel>(cache.Json);
            return null;
        }

        /// <summary>
        /// As with buildings, the result is a row count, and the row is keyed by BuildingKPIId.
        /// </summary>
        public async Task<int> SaveBuildingKPIAsync(BuildingKPIModel item)
        {
            // BuildingId takes the model's Node_Id and is stored beside the JSON; no method here
            // queries it.
            var cache = new BuildingKPIModelCache
            {
                BuildingKPIId = item.BuildingKPIId,
                BuildingId = item.Node_Id,
                Json = JsonConvert.SerializeObject(item)
            };
            var kpi = await GetBuildingKPIAsync(item.BuildingKPIId);
            if (kpi != null)
            {
                return await Database.UpdateAsync(cache);
            }
            else
            {
                return await Database.InsertAsync(cache);
            }
        }

        public async Task<int> DeleteBuildingKPIAsync(BuildingKPIModel item)
        {
            // Only item.BuildingKPIId is used to find the row.
            return await Database.DeleteAsync(item.BuildingKPIId, Database.TableMappings.FirstOrDefault(m => m.MappedType.Name == typeof(BuildingKPIModelCache).Name));
        }

        public async Task ClearBuildingKPIsAsync()
        {
            await Database.DeleteAllAsync<BuildingKPIModelCache>();
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Every cached notification is deserialized; an empty table gives an empty list.
        /// </summary>
        public async Task<List<NotificationModel>> GetNotificationsAsync()
        {
            var cache = await Database.Table<NotificationModelCache>().ToListAsync();
            var notifications = new List<NotificationModel>();
            foreach (var c in cache)
            {
                notifications.Add(JsonConvert.DeserializeObject<NotificationModel>(c.Json));
            }
            return notifications;
        }

        public async Task<NotificationModel> GetNotificationAsync(int id)
        {
            var cache = await Database.Table<NotificationModelCache>().Where(i => i.NotificationId.Equals(id)).FirstOrDefaultAsync();
            if (cache != null)
                return JsonConvert.DeserializeObject<NotificationModel>(cache.Json);
            return null;
        }

        public async Task<int> SaveNotificationAsync(NotificationModel item)
        {
            // The key comes from the model's Notification_Id, and a later save with the same id
            // overwrites the stored JSON.
            var cache = new NotificationModelCache
            {
                NotificationId = item.Notification_Id,
                Json = JsonConvert.SerializeObject(item)
            };
            var n = await GetNotificationAsync(item.Notification_Id);
            if (n != null)
            {
                return await Database.UpdateAsync(cache);
            }
            else
            {
                return await Database.InsertAsync(cache);
            }
        }

        public async Task<int> DeleteNotificationAsync(NotificationModel item)
        {
            // Deletes by item.Notification_Id alone.
            return await Database.DeleteAsync(item.Notification_Id, Database.TableMappings.FirstOrDefault(m => m.MappedType.Name == typeof(NotificationModelCache).Name));
        }

        public async Task ClearNotificationsAsync()
        {
            await Database.DeleteAllAsync<NotificationModelCache>();
        }
        #endregion
    }


    /// <summary>
    /// Holds the cache format number; sqlite-net builds rows it reads through the parameterless
    /// constructor.
    /// </summary>
    [Table("_CacheVersion")]
    public class CacheVersionEntity
    {
        public CacheVersionEntity() { }

        public CacheVersionEntity(int cacheVersion)
        {
            Id = 1;
            Version = cacheVersion;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public int Version { get; set; }
    }


    /// <summary>
    /// File names, paths, open flags and version numbers shared by both databases, which live in
    /// separate files.
    /// </summary>
    public static class Constants
    {
        public const int DatabaseMajorVersion = 1;
        public const int DatabaseMinorVersion = 0;
        public const string DatabaseFilename = "SelroVik.db3";
        /// <summary>
        /// Compared with the stored cache version at start-up; changing this value makes the next
        /// InitializeAsync wipe and rebuild every cache table.
        /// </summary>
        public const int CacheVersion = 10;
        public const string CacheDatabaseFilename = "SelroVik.Cache.db3";
        /// <summary>
        /// Read by DatabasePath, so it must be set before the first SQLiteLocalDatabase call builds
        /// its connection from that path.
        /// </summary>
        public static bool IsAndroid;

        public const SQLiteOpenFlags Flags =
            // open the database in read/write mode
            SQLiteOpenFlags.ReadWrite |
            // create the database if it doesn't exist
            SQLiteOpenFlags.Create |
            // enable multi-threaded database access
            SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// When IsAndroid is true the file sits directly in MyDocuments; otherwise the path goes up
        /// one level into a sibling Library folder, giving documents/../Library/SelroVik.db3.
        /// </summary>
        public static string DatabasePath
        {
            get
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (!IsAndroid)
                {
                    var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    basePath = System.IO.Path.Combine(documentsPath, "..", "Library");
                }
                return System.IO.Path.Combine(basePath, DatabaseFilename);
            }
        }

        /// <summary>
        /// Uses LocalApplicationData whatever IsAndroid holds.
        /// </summary>
        public static string CacheDatabasePath
        {
            get
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return System.IO.Path.Combine(basePath, CacheDatabaseFilename);
            }
        }
    }
}
