namespace ZallaRa.Models
{
    public enum IdentityProviderType
    {
        AzureAD,
        Okta,
        GoogleWorkspace
    }

    /// <summary>
    /// A sign-in provider configured for the tenant that the API code names.
    /// </summary>
    public class IdentityProviderModel
    {
        public string Name { get; set; }
        public IdentityProviderType SecurityProviderTypeId { get; set; }
        public string ClientId { get; set; }
        public string TenantId { get; set; }
        public string TenantDomain { get; set; }
    }
}
