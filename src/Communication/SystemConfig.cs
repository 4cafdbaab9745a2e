using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// The system configuration of a controller: its unique address and its units.
    /// </summary>
    public class SystemConfig
    {
        /// <summary>Gets or sets the unique (MAC) address of the controller.</summary>
        public MACAddress UniqueAddress { get; set; }

        /// <summary>Gets or sets the units of the controller.</summary>
        public List<SystemInfo> InfoList { get; set; } = new List<SystemInfo>();

        /// <summary>Creates a copy that shares no unit list with this one.</summary>
        /// <returns>The copy.</returns>
        public SystemConfig Clone()
        {
            return new SystemConfig { UniqueAddress = this.UniqueAddress, InfoList = this.InfoList.ToList() };
        }

        /// <summary>Gets the unit list as the device-environment part of a controller dump.</summary>
        /// <returns>One "ID,TypeName" line a unit, UTF-8 encoded.</returns>
        public byte[] GetDeviceEnvironmentBytes()
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", this.InfoList.Select(info => info.ID + "," + info.TypeName)));
        }
    }

    /// <summary>
    /// One unit of a controller system.
    /// </summary>
    public class SystemInfo
    {
        /// <summary>Gets or sets the kind of unit.</summary>
        public DeviceID ID { get; set; }

        /// <summary>Gets or sets the firmware version, e.g. 10203 for 1.02.03.</summary>
        public int Version { get; set; }

        /// <summary>Gets or sets the type name.</summary>
        public string TypeName { get; set; }

        /// <summary>Gets or sets the serial number.</summary>
        public string SerialNo { get; set; }
    }
}
