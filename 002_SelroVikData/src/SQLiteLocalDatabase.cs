/*
 * Stores SubscriptionEntity rows in the main SQLite file at Constants.DatabasePath through one
 * static connection that is built on first use. InitializeAsync creates the table when the
 * connection has no mapping for it yet, and a static flag stops later calls from doing that again.
 * The other methods hand their work to sqlite-net; CreateOrUpdateSubscriptionAsync first reads by
 * Id to choose between insert and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using SelroVik.Data.Entities;
using SelroVik.Data.Interfaces;

namespace SelroVik.Data
{
    public class SQLiteLocalDatabase : ILocalDatabase
    {
        static readonly Lazy<SQLiteAsyncConnection> _lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(Constants.DatabasePath, Constants.Flags);
        });

        static SQLiteAsyncConnection _db => _lazyInitializer.Value;
        static bool _initialized = false;

        public SQLiteLocalDatabase()
        {
        }

        public async Task InitializeAsync()
        {
            if (!_initialized)
            {
                if (_db.TableMappings.All(m => m.MappedType.Name != "SubscriptionEntity"))
                {
                    // AutoIncPK marks the integer Id primary key as auto-increment in the table it
                    // creates.
                    await _db.CreateTablesAsync(CreateFlags.AutoIncPK, typeof(SubscriptionEntity));
                }

                _initialized = true;
            }
        }

        #region Database Methods

        public Task<int> CreateSubscriptionAsync(SubscriptionEntity item)
        {
            return _db.InsertAsync(item);
        }

        public async Task<int> CreateOrUpdateSubscriptionAsync(SubscriptionEntity item)
        {
            var existing = await ReadSubscriptionAsync(item.Id);
            if (existing == null)
                await _db.InsertAsync(item);
            else
                await _db.UpdateAsync(item);
            // Returns item.Id whichever branch ran, unlike the row counts from
            // CreateSubscriptionAsync and UpdateSubscriptionAsync.
            return item.Id;
        }

        public Task<List<SubscriptionEntity>> ReadAllSubscriptionsAsync()
        {
            return _db.Table<SubscriptionEntity>().ToListAsync();
        }

        public Task<SubscriptionEntity> ReadSubscriptionAsync(int id)
        {
            // A missing id gives null.
            return _db.Table<SubscriptionEntity>().Where(i => i.Id.Equals(id)).FirstOrDefaultAsync();
        }

        public Task<int> UpdateSubscriptionAsync(SubscriptionEntity item)
        {
            return _db.UpdateAsync(item);
        }

        public Task<int> DeleteSubscriptionAsync(SubscriptionEntity item)
        {
            return _db.DeleteAsync(item);
        }
        public Task DeleteAllSubscriptions()
        {
            // The mapping exists only once this connection has created or queried the table;
            // without it the task completes and nothing is deleted.
            var table = _db.TableMappings.FirstOrDefault(m => m.MappedType.Name == "SubscriptionEntity");
            return table != null ? _db.DeleteAllAsync(table) : Task.CompletedTask;
        }

       
        #endregion
    }
}
