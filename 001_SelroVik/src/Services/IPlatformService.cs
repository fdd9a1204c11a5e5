/*
 * Contract for platform actions that clear a cache and return an app hash string.
 */
namespace SelroVik.Services
{
    public interface IPlatformService
    {
        void ClearCache();

        string GetAppHash();
    }
}
