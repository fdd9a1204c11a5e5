/*
 * Contract for async device registration with optional tags, refreshing that registration and
 * deregistering.
 */
using System.Threading.Tasks;

namespace SelroVik.Services
{
    public interface INotificationRegistrationService
    {
        Task DeregisterDeviceAsync();
        Task RegisterDeviceAsync(params string[] tags);
        Task RefreshRegistrationAsync();
    }
}
