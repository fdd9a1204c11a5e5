// Stand-in for Microsoft.AppCenter.Analytics.Analytics (App Center SDK): the app only names it as a service to start.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
