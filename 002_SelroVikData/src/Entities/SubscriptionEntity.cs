/*
 * Row that SQLiteLocalDatabase stores for each subscription, holding sign-in details, tokens,
 * identity provider settings and the last chosen building. Id is the primary key used for every
 * lookup. FirstTimeLogin is true on each newly constructed object, while rows read back take the
 * stored value.
 */
using ZallaRa.Models;
using SQLite;

namespace SelroVik.Data.Entities
{
    public class SubscriptionEntity
    {
        [PrimaryKey]
        public int Id { get; set; } 
        public string ApiCode { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public bool IsSSO { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public bool RememberPass { get; set; }
        public string Password { get; set; }
        public int LastSelectedBuildingId { get; set; }
        public IdentityProviderType ProviderType { get; set; }
        public string ClientId { get; set; }
        public string TenantDomain { get; set; }
        public string TenantId { get; set; }

        public bool FirstTimeLogin { get; set; } = true;
    }
}
