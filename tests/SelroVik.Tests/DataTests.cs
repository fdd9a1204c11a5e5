using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;
using SelroVik.Data;
using SelroVik.Data.CacheEntities;
using SelroVik.Data.Entities;
using SQLite;
using Xunit;
using ZallaRa.Models;

namespace SelroVik.Tests
{
    using Constants = SelroVik.Data.Constants;

    /// <summary>
    /// The local databases, on the device of the running app (the fixture has set its folders up): the accounts in the
    /// app's own file, rows of their own; the cache in a file of its own, so the app's cache stays as it is.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class DataTests
    {
        [Fact]
        public async Task SubscriptionIsStoredReadUpdatedAndDeleted()
        {
            var db = new SQLiteLocalDatabase();
            await db.InitializeAsync();

            var id = await db.CreateOrUpdateSubscriptionAsync(new SubscriptionEntity { ApiCode = "code-" + Guid.NewGuid(), Username = "ann@example.com", ProviderType = IdentityProviderType.Okta });
            var stored = await db.ReadSubscriptionAsync(id);
            Assert.Equal("ann@example.com", stored.Username);
            Assert.Equal(IdentityProviderType.Okta, stored.ProviderType);
            Assert.True(stored.FirstTimeLogin);

            stored.LastSelectedBuildingId = 7;
            stored.FirstTimeLogin = false;
            await db.UpdateSubscriptionAsync(stored);
            var updated = await db.ReadSubscriptionAsync(id);
            Assert.Equal(7, updated.LastSelectedBuildingId);
            Assert.False(updated.FirstTimeLogin);

            await db.DeleteSubscriptionAsync(updated);
            Assert.Null(await db.ReadSubscriptionAsync(id));
        }

        [Fact]
        public async Task CacheIsWipedWhenItsVersionChanges()
        {
            // A device of its own (its local application data folder), with a cache file written by a build with
            // another CacheVersion, holding one building.
            var device = Directory.CreateTempSubdirectory("selrovik-cache-").FullName;
            var appData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                using (var file = new SQLiteConnection(Path.Combine(device, Constants.CacheDatabaseFilename)))
                {
                    file.CreateTable<CacheVersionEntity>();
                    file.InsertOrReplace(new CacheVersionEntity(Constants.CacheVersion - 1));
                    file.CreateTable<BuildingModelCache>();
                    file.InsertOrReplace(new BuildingModelCache { Node_Id = 1, Json = "{\"Node_Id\":1}" });
                }

                // The next start: the data layer and SQLite-net loaded afresh, as in a new process, which opens its
                // cache file (in that folder) on first use.
                var data = new NewProcess().LoadFromAssemblyName(new AssemblyName("SelroVik.Data"));
                dynamic cache = Activator.CreateInstance(data.GetType("SelroVik.Data.CacheDatabase"));
                Task opening;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", device);
                try
                {
                    opening = cache.InitializeAsync();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData);
                }
                await opening;
                List<BuildingModel> buildings = await cache.GetBuildingsAsync();

                Assert.Empty(buildings);
            }
            finally
            {
                Directory.Delete(device, true);
            }
        }

        private class NewProcess : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                return name.Name == "SelroVik.Data" || name.Name == "SQLite-net" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }
    }
}
