using System.Net;

namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// A device found on a connection.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>Gets or sets how the device is connected.</summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>Gets or sets the address the device answers at.</summary>
        public IPAddress IP { get; set; }

        /// <summary>Gets or sets the name of the device.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the MAC address of the device.</summary>
        public MACAddress MAC { get; set; }
    }
}
