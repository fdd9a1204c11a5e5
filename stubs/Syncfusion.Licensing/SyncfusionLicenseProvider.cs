// Stand-in for Syncfusion's licence registration: it takes the key it is given and grants nothing;
// the stand-in controls work the same with or without it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
