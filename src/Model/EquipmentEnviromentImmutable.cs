using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Net;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.View;

namespace Keyence.LJNavigator.Model
{
    /// <summary>
    /// Provides the read-only environment settings of a device. 
    /// </summary>
    public class EquipmentEnviromentImmutable : EquipmentEnviroment
    {
        #region Define

        private const String Property_TCPFastPort = "TCPFastPort";
        private const String Property_RateLimiting = "RateLimiting";
        private const String Property_JumboFrame = "JumboFrame";
        #endregion

        #region Constructors 

        /// <summary>Initializes a new instance of the <see cref="EquipmentEnviromentImmutable" /> class.</summary>
        /// <param name="info"> Device Info</param>
        public EquipmentEnviromentImmutable(DeviceInfoEx info)
            : base(info)
        {
        }
        #endregion

        #region Property

        /// <summary>Gets the Mac and name visible or not.</summary>
        /// <value> if the value exist return original value, 
        /// else return null (not visible)</value>
        [NullInvisible]
        public Object MacAndNameVisible
        {
            // The NullInvisible attribute hides the properties that point at this one by name
            // whenever it returns null.
            get
            {
                if (this.Info.System == null)
                {
                    if (this.Info.DeviceType == DeviceType.Controller && this.Info.IP.Equals(IPAddress.Any))
                        return this.Info.MAC;
                    else
                        return null;
                }
                else
                    return this.Info.MAC;
            }
        }

        /// <summary>Gets the IP and enviroment visible or not.</summary>
        /// <value>if the value exist return original value, 
        /// else return null (not visible) </value>
        [NullInvisible]
        public Object IPVisible
        {
            get
            {
                // When no environment block exists, the IP row is hidden only for an unknown
                // device type.
                if (this.Info.Enviroment == null)
                {
                    if (this.Info.DeviceType == DeviceType.Unknown)
                        return null;
                    else
                        return this.Info.IP;
                }
                else
                    return this.Info.IP;
            }
        }

        /// <summary>Gets the name.</summary>
        /// <value>Name. </value>
        [LocalizedCategory("DefineCategoryBasicInfo")]
        [LocalizedDisplayName("DefineDisplayNameProductName")]
        [LocalizedDescription("DefineDescriptionProductName")]
        [NullInvisible("MacAndNameVisible")]
        public String Name
        {
            // The same lookup order as the editable Name is used, so both grids show the same
            // value.
            get
            {
                if (this.Info.Enviroment != null) { return this.Info.Enviroment.Name; }
                return this.Info.Name;
            }
        }

        /// <summary>Gets the MAC address.</summary>
        /// <value>MAC address. </value>
        [LocalizedCategory("DefineCategoryBasicInfo")]
        [LocalizedDisplayName("DefineDisplayNameMAC")]
        [LocalizedDescription("DefineDescriptionMAC")]
        [NullInvisible("MacAndNameVisible")]
        public MACAddress MAC
        {
            get
            {
                if (this.Info.System != null) { return this.Info.System.UniqueAddress; }
                return this.Info.MAC;
            }
        }


        /// <summary>Gets the BOOTP setting (static/BOOTP/DHCP).  Get only</summary>
        /// <value> Type of boot mode. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameBOOTP")]
        [LocalizedDescription("DefineDescriptionBOOTP")]
        [NullInvisible("Enviroment")]
        public BootModeType BOOTP
        {
            // There is no null guard, so this relies on NullInvisible on Enviroment hiding the row
            // before it is read.
            get { return this.Info.Enviroment.BootMode; }
        }

        /// <summary>Gets the IP address. Get only. </summary>
        /// <value>IP address. </value>

        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameIP")]
        [LocalizedDescription("DefineDescriptionIP")]
        [NullInvisible("IPVisible")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String IP
        {
            get
            {
                if (this.Info.Enviroment != null) { return this.Info.Enviroment.IP; }
                return this.Info.IP.ToString();
            }
        }


        /// <summary>Gets the Subnet mask. Get only.</summary>
        /// <value>Subnet mask. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameSubnet")]
        [LocalizedDescription("DefineDescriptionSubnet")]
        [NullInvisible("Enviroment")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String SubnetMask { get { return this.Info.Enviroment.SubnetMask; } }

        /// <summary>Gets the Default Gateway. Get only</summary>
        /// <value> Default Gateway address. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameGateway")]
        [LocalizedDescription("DefineDescriptionGateway")]
        [NullInvisible("Enviroment")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String Gateway { get { return this.Enviroment.Gateway; } }

        /// <summary>Gets the TCP command port. Get only.</summary>
        /// <value> TCPCommandPort. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameTCPCommand")]
        [LocalizedDescription("DefineDescriptionTCPCommand")]
        [NullInvisible("Enviroment")]
        public String TCPCommandPort { get { return this.Enviroment.CommandTCPPortNo.ToString(); } }

        /// <summary>Gets the TCP fast port. Get only.</summary>
        /// <value> TCPFastPort.</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameTCPFast")]
        [LocalizedDescription("DefineDescriptionTCPFast")]
        [NullInvisible("Enviroment")]
        public String TCPFastPort { get { return this.Enviroment.FastTCPPortNo.ToString(); } }

        /// <summary>Gets the UDP port. Get only.</summary>
        /// <value>UDP Port.</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameUDPPort")]
        [LocalizedDescription("DefineDescriptionUDPPort")]
        [NullInvisible("Enviroment")]
        public String UDPPort { get { return this.Enviroment.UDPPortNo.ToString(); } }

        /// <summary>Gets the communication rate limiting (turn off/1msec/2msec). Get only.</summary>
        /// <value>Type of Rate Limiting. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameRateLimit")]
        [LocalizedDescription("DefineDescriptionRateLimit")]
        [NullInvisible("Enviroment")]
        public RateLimitingType RateLimiting { get { return this.Enviroment.FastCommunicationRateLimiting; } }

        /// <summary>Gets the MTU. Get only.</summary>
        /// <value>Jumbo Frame setting value that corresponds MTU. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameMTU")]
        [LocalizedDescription("DefineDescriptionMTU")]
        [NullInvisible("Enviroment")]
        public String MTU { get { return this.Enviroment.MTU.ToString(); } }

        /// <summary>Gets the original environment settings of device.</summary>
        /// <value> Environment settings. </value>
        [NullInvisible]
        public EnvironmentSettings Enviroment
        {
            // This property is the visibility key for most Ethernet rows: when it is null, those
            // rows are hidden rather than read.
            get { return this.Info.Enviroment; }
        }

        #endregion
    }
}
