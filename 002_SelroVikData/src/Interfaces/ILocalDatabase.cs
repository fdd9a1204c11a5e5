/*
 * Contract for storing SubscriptionEntity rows, implemented by SQLiteLocalDatabase, with one
 * start-up call followed by create, read, update and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SelroVik.Data.Entities;

namespace SelroVik.Data.Interfaces
{
    public interface ILocalDatabase
    {
        Task InitializeAsync();
        Task<int> CreateSubscriptionAsync(SubscriptionEntity item);
        /// <summary>
        /// SQLiteLocalDatabase returns item.Id here, not a row count.
        /// </summary>
        Task<int> CreateOrUpdateSubscriptionAsync(SubscriptionEntity item);
        Task<List<SubscriptionEntity>> ReadAllSubscriptionsAsync();
        Task<SubscriptionEntity> ReadSubscriptionAsync(int id);
        Task<int> UpdateSubscriptionAsync(SubscriptionEntity item);
        Task<int> DeleteSubscriptionAsync(SubscriptionEntity item);
        Task DeleteAllSubscriptions();
    }
}
