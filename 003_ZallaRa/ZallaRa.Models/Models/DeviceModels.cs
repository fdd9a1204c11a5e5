using System.Collections.Generic;

namespace ZallaRa.Models
{
    /// <summary>
    /// Branding and error texts the API sends for this device.
    /// </summary>
    public class DeviceInfoModel
    {
        public string Device_Auth_Error { get; set; }
        public string Device_General_Error { get; set; }
        public int Device_OEM_Mode { get; set; }
        public string Device_OEM_Client_ImageURI { get; set; }
        public string Device_OEM_Brand_ImageURI { get; set; }
    }

    /// <summary>
    /// The push registration of this device.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
    }
}
