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

    public class DataTests
    {
        public DataTests()
        {
            // As on the Android head, where the database goes in the app's own folder.
            Constants.IsAndroid = true;
        }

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
            // A cache file written by a build with another CacheVersion, holding one building.
            using (var file = new SQLiteConnection(Constants.CacheDatabasePath))
            {
                file.CreateTable<CacheVersionEntity>();
                file.InsertOrReplace(new CacheVersionEntity(Constants.CacheVersion - 1));
                file.CreateTable<BuildingModelCache>();
                file.InsertOrReplace(new BuildingModelCache { Node_Id = 1, Json = "{\"Node_Id\":1}" });
            }

            // The next start: the data layer and SQLite-net loaded afresh, as in a new process.
            var data = new NewProcess().LoadFromAssemblyName(new AssemblyName("SelroVik.Data"));
            dynamic cache = Activator.CreateInstance(data.GetType("SelroVik.Data.CacheDatabase"));
            await cache.InitializeAsync();
            List<BuildingModel> buildings = await cache.GetBuildingsAsync();

            Assert.Empty(buildings);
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
