using System.Net;

namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// The connection the program opens to a device.
    /// </summary>
    public interface IDeviceOpenParameter
    {
        /// <summary>Gets how the device is connected.</summary>
        DeviceType DeviceType { get; }

        /// <summary>Gets the address of an Ethernet device.</summary>
        IPAddress IPAddress { get; }

        /// <summary>Gets the TCP command port of an Ethernet device.</summary>
        ushort CommandPort { get; }

        /// <summary>Gets the TCP fast port of an Ethernet device.</summary>
        ushort FastPort { get; }
    }

    /// <summary>
    /// A connection to a device.
    /// </summary>
    public class DeviceOpenParameter : IDeviceOpenParameter
    {
        /// <summary>Gets or sets how the device is connected.</summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>Gets or sets the address of an Ethernet device.</summary>
        public IPAddress IPAddress { get; set; }

        /// <summary>Gets or sets the TCP command port of an Ethernet device.</summary>
        public ushort CommandPort { get; set; }

        /// <summary>Gets or sets the TCP fast port of an Ethernet device.</summary>
        public ushort FastPort { get; set; }
    }

    /// <summary>
    /// The status a controller reports with its settings or its dump.
    /// </summary>
    public class ControllerStatusInfo
    {
        /// <summary>Gets or sets the operating status.</summary>
        public ControllerStatus ControllerStatus { get; set; }

        /// <summary>Gets or sets the number of the active program.</summary>
        public int ActiveProgramNo { get; set; }
    }
}
