// Stand-in for Syncfusion's licence registration: it keeps the key it is given and grants nothing;
// the stand-in controls work the same with or without it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>The key last registered, kept as given; nothing checks it.</summary>
        public static string RegisteredLicense { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            RegisteredLicense = licenseKey;
        }
    }
}
