using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa.Services;

namespace SelroVik.Services
{
    /// <summary>
    /// The app's sign-in for one API code: the shared sign-in service with this app's id (its package
    /// name, which the sign-in redirects name) and the hash of its signature.
    /// </summary>
    public class AuthService : SharedAuthService
    {
        public AuthService(string apiCode)
            : base(AppInfo.PackageName, DependencyService.Get<IPlatformService>()?.GetAppHash() ?? string.Empty, apiCode)
        {
        }
    }
}
