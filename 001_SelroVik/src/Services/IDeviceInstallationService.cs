/*
 * Contract for platform code that supplies a device id, a push token and an installation record
 * built from optional tags.
 */
using ZallaRa.Models;

namespace SelroVik.Services
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }

        string GetDeviceId();

        bool NotificationsSupported { get; }

        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}
