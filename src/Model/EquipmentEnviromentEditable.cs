/*
 * Exposes a device's network environment settings for editing in a property grid, and keeps an
 * immutable snapshot (Original) to compare against and roll back to. Each setter cleans and
 * validates its input. A rejected value shows a warning through MessageForm and returns without
 * changing anything. An accepted value is written into Info.Enviroment and raises
 * OnPropertyChanged. The ShouldSerializeX and ResetX pairs follow the System.ComponentModel naming
 * pattern, so a grid can mark values that differ from Original and restore them, with each reset
 * going back through the validating setter. AcceptChanges replaces the snapshot with the current
 * values, and RejectChanges replaces the current values with a copy of the snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Equipments.Properties;
using Keyence.LJNavigator.View;

namespace Keyence.LJNavigator.Model
{
    /// <summary>
    /// Provides the editable environment settings of a device. 
    /// </summary>
    public class EquipmentEnviromentEditable : EquipmentEnviroment
    {

        #region Define

        /// <summary>IP address lower limit value. </summary>
        public const String IPLimitLower = "0.0.0.1";

        /// <summary>IP address upper limit value. </summary>
        public const String IPLimitHigher = "223.255.255.255";

        /// <summary>Default gateway lower limit value.</summary>
        public const String GatewayLimitLower = "0.0.0.0";

        /// <summary>Default gateway upper limit value.</summary>
        public const String GatewayLimitHigher = "223.255.255.255";

        /// <summary>
        /// Names the setters hand to OnPropertyChanged. Each one equals the name of the property it
        /// reports, as do the public IP, SubnetMask and Gateway constants.
        /// </summary>
        private const String Property_Name = "Name";
        private const String Property_MAC = "MAC";
        private const String Property_BOOTP = "BOOTP";

        /// <summary>Property name of the IP address.</summary>
        public const String Property_IP = "IP";

        /// <summary>Property name of the subnet mask.</summary>
        public const String Property_SubnetMask = "SubnetMask";

        /// <summary>Property name of the default gateway.</summary>
        public const String Property_Gateway = "Gateway";

        /// <summary>
        /// Further change-notification names, for the port, rate limiting and MTU properties.
        /// </summary>
        private const String Property_TCPCommandPort = "TCPCommandPort";
        private const String Property_TCPFastPort = "TCPFastPort";
        private const String Property_UDPPort = "UDPPort";
        private const String Property_RateLimiting = "RateLimiting";
        private const String Property_MTU = "MTU";
        #endregion

        #region Property

        /// <summary>Indicates whether the value is modified.</summary>
        /// <value><c>true</c> if the value is modified; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public Boolean Modified
        {
            // Compares each live value with the snapshot. Ports and MTU are numbers here, so they
            // are turned into invariant-culture text first, because the snapshot exposes them as
            // strings. For example, an MTU edited from 1500 to 9000 compares "9000" with "1500",
            // so the property is true.
            get
            {
                // With no snapshot or no environment block there is nothing to compare, so the
                // settings count as unmodified.
                if (this.Original == null || this.Info.Enviroment == null) { return false; }
                return this.Name != this.Original.Name ||
                       this.MAC != this.Original.MAC ||
                       this.Info.Enviroment.IP != this.Original.IP ||
                       this.Info.Enviroment.BootMode != this.Original.BOOTP ||
                       this.Info.Enviroment.SubnetMask != this.Original.SubnetMask ||
                       this.Info.Enviroment.Gateway != this.Original.Gateway ||
                       this.Info.Enviroment.CommandTCPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.TCPCommandPort ||
                       this.Info.Enviroment.FastTCPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.TCPFastPort ||
                       this.Info.Enviroment.UDPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.UDPPort ||
                       this.Info.Enviroment.FastCommunicationRateLimiting != this.Original.RateLimiting ||
                       this.Info.Enviroment.MTU.ToString(CultureInfo.InvariantCulture) != this.Original.MTU;
            }
        }

        /// <summary>Indicates whether the Ethernet setting is modified.</summary>
        /// <value><c>true</c> if the Ethernet setting is modified; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public Boolean EtherSettingsModified
        {
            // Makes the same comparison as Modified but leaves out Name, so a rename alone does
            // not count as an Ethernet change.
            get
            {
                // A device that reports a system error counts as unchanged, whatever its values
                // are.
                if (this.Original == null || this.Info.IsSystemError) { return false; }
                return this.MAC != this.Original.MAC ||
                       this.IP != this.Original.IP ||
                       this.Info.Enviroment.BootMode != this.Original.BOOTP ||
                       this.Info.Enviroment.SubnetMask != this.Original.SubnetMask ||
                       this.Info.Enviroment.Gateway != this.Original.Gateway ||
                       this.Info.Enviroment.CommandTCPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.TCPCommandPort ||
                       this.Info.Enviroment.FastTCPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.TCPFastPort ||
                       this.Info.Enviroment.UDPPortNo.ToString(CultureInfo.InvariantCulture) != this.Original.UDPPort ||
                       this.Info.Enviroment.FastCommunicationRateLimiting != this.Original.RateLimiting ||
                       this.Info.Enviroment.MTU.ToString(CultureInfo.InvariantCulture) != this.Original.MTU;
            }
        }

        /// <summary> Gets the original environment settings of device.</summary>
        /// <value> Environment settings. (After applying has been done, a value of this property changes)</value>
        [Browsable(false)]
        public EquipmentEnviromentImmutable Original { get; set; }
        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="EquipmentEnviromentEditable" /> class.</summary>
        /// <param name="info">The information.</param>
        public EquipmentEnviromentEditable(DeviceInfoEx info)
            : base(info)
        {
            // The snapshot wraps a deep copy of the info, so later edits through this.Info are
            // compared against the values as they were.
            this.Original = new EquipmentEnviromentImmutable(this.Info.GetDeepCopy());
        }
        #endregion

        #region Method
        /// <summary>Rollback environment settings. </summary>
        public void RejectChanges()
        {
            // Copies the snapshot's info rather than sharing it. Later edits therefore can't alter
            // Original, and a second rollback restores the same values again. The base
            // AcceptChanges then runs on the restored data.
            this.Info = this.Original.Info.GetDeepCopy();
            base.AcceptChanges();
        }

        /// <summary>Accepts all environment settings(MAC address, IP address, property name).</summary>
        public new void AcceptChanges()
        {
            // Takes a fresh deep copy as the new baseline, so Modified and every ShouldSerializeX
            // return false right afterwards. This method hides the base one rather than overriding
            // it, so a call made through an EquipmentEnviroment reference runs only the base
            // version and leaves Original as it was.
            this.Original = new EquipmentEnviromentImmutable(this.Info.GetDeepCopy());
            base.AcceptChanges();
        }
        #endregion
        #region Common Common property

        /// <summary>Gets or sets the name.</summary>
        /// <value>Name. (Up to 32 bytes)</value>
        [LocalizedCategory("DefineCategoryBasicInfo")]
        [LocalizedDisplayName("DefineDisplayNameProductName")]
        [LocalizedDescription("DefineDescriptionProductName")]
        public String Name
        {
            get
            {
                // A device without an environment block falls back to the name from the basic
                // info, which the setter never changes.
                if (this.Info.Enviroment != null) { return this.Info.Enviroment.Name; }
                return this.Info.Name;
            }
            set
            {
                // With no environment block the assignment is dropped without any warning.
                if (this.Info.Enviroment != null)
                {
                    // Returns whether value of argument is invalid. 
                    if (value.GetByteCount() > 32)
                    {
                        // An over-long name is refused, not truncated. The previous name stays and
                        // no change notification is raised.
                        MessageForm.Show(LocalizeResource.WarningMsgNameIsShort, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    this.Info.Enviroment.Name = value;
                    this.OnPropertyChanged(Property_Name);
                }
            }
        }
        /// <summary>
        /// The grid shows Name as changed while it differs from the snapshot. ResetName restores it
        /// through the setter, so the 32-byte check runs again.
        /// </summary>
        private Boolean ShouldSerializeName() { return this.Name != this.Original.Name; }
        private void ResetName() { this.Name = this.Original.Name; }

        /// <summary>Gets the MAC address.</summary>
        /// <value>MAC address. </value>
        [LocalizedCategory("DefineCategoryBasicInfo")]
        [LocalizedDisplayName("DefineDisplayNameMAC")]
        [LocalizedDescription("DefineDescriptionMAC")]
        public MACAddress MAC
        {
            get
            {
                // The address from the System block wins when that block is present; otherwise the
                // MAC from the basic info is used.
                if (this.Info.System != null) { return this.Info.System.UniqueAddress; }
                return this.Info.MAC;
            }
        }
        /// <summary>
        /// MAC has no setter, so it has a ShouldSerialize method but no Reset, and the grid cannot
        /// restore it.
        /// </summary>
        private Boolean ShouldSerializeMAC() { return this.MAC != this.Original.MAC; }
        #endregion

        #region Ethernet Common property
        /// <summary>Establishes or gets the startup mode (static/dynamic). This property is either BOOTP or static IP.</summary>
        /// <value> Type of boot mode. </value>
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameBOOTP")]
        [LocalizedDescription("DefineDescriptionBOOTP")]
        public BootModeType BOOTP
        {
            // Unlike Name and IP, this has no fallback, so an environment block is required.
            get { return this.Info.Enviroment.BootMode; }
            set
            {
                // Any enum value is taken without validation. The property carries
                // RefreshProperties.All, so a grid re-reads every property after a change, and the
                // BOOTPIsStatic-based conditions on IP, SubnetMask and Gateway get evaluated
                // again.
                this.Info.Enviroment.BootMode = value;
                this.OnPropertyChanged(Property_BOOTP);
            }
        }
        private Boolean ShouldSerializeBOOTP() { return this.BOOTP != this.Original.BOOTP; }
        private void ResetBOOTP() { this.BOOTP = this.Original.BOOTP; }

        /// <summary>Gets a value indicating whether [bootp is static].</summary>
        /// <value><c>true</c> if [bootp is static]; otherwise, <c>false</c>.</value>
        [EnabledCondition]
        public Boolean BOOTPIsStatic { get { return this.BOOTP == BootModeType.Static; } }
        /// <summary>Establisheses the IP address or gets it.</summary>
        /// <value>IP address. </value>
        [EnabledCondition("BOOTPIsStatic")]
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameIP")]
        [LocalizedDescription("DefineDescriptionIP")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String IP
        {
            get
            {
                // Without an environment block, the address from the basic info is shown as text.
                if (this.Info.Enviroment != null) { return this.Info.Enviroment.IP; }
                return this.Info.IP.ToString();
            }
            set
            {
                // Nothing can be stored without an environment block, so the input is dropped
                // without a warning.
                if (this.Info.Enviroment == null) { return; }

                var ipAddress = CleansingIPAddressText(value);

                var ranges = new[] {
                    new IPRange{Low = 0, High = 223},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 255}};

                IPAddress tmpIP;
                // Exactly three dots are required because IPAddress.TryParse also accepts shorter
                // forms such as "10.1". Pieces dropped during cleansing also fail here:
                // "192.x.1.10" cleanses to "192.1.10".
                if (ipAddress.IndexListOf(".").Length != 3 ||
                    !IPAddress.TryParse(ipAddress, out tmpIP) || // Format check.
                    !tmpIP.IsInRange(ranges) || // Range check.
                    IPAddress.Any.Equals(tmpIP)) // IPN Check 0.0.0.0.
                {
                    // The warning quotes the raw input rather than the cleansed text, so the user
                    // sees what they typed.
                    MessageForm.Show(String.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgRangeError, value, EquipmentEnviromentEditable.IPLimitLower, EquipmentEnviromentEditable.IPLimitHigher), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The address must also be a usable host under the mask stored now. A later mask
                // change is checked against this address separately, in the SubnetMask setter.
                if (tmpIP.IsBroadcastAddress(IPAddress.Parse(this.SubnetMask))) // Broadcast address.
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidAddress, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A network address gets a different warning from a broadcast address, but both
                // leave the stored IP unchanged.
                if (tmpIP.IsNetworkAddress(IPAddress.Parse(this.SubnetMask))) // Network address.
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidHost, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                this.Info.Enviroment.IP = ipAddress;
                this.OnPropertyChanged(Property_IP);
            }
        }
        /// <summary>
        /// Splits the text on dots, keeps each piece that parses as an integer under the current
        /// culture, and joins the numbers back with dots. Leading zeros and surrounding spaces
        /// disappear, so " 010" becomes 10. Pieces that don't parse are dropped rather than
        /// rejected, which leaves the dot-count check to catch them. An empty input yields an empty
        /// string.
        /// </summary>
        private String CleansingIPAddressText(String ipAddress)
        {
            var ips = new List<Int32>();

            foreach (var address in ipAddress.Split('.'))
            {
                int ip;

                if (int.TryParse(address, NumberStyles.Integer, CultureInfo.CurrentCulture, out ip))
                    ips.Add(ip);
            }

            return String.Join(".", ips);
        }

        /// <summary>
        /// Each ShouldSerializeX and ResetX pair compares with Original or restores from it.
        /// Resetting IP goes through the setter, so the reset is refused if the original address is
        /// not a valid host under the mask now set.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId="System.String.Format(System.String,System.Object,System.Object,System.Object)")]
        private Boolean ShouldSerializeIP() { return this.IP != this.Original.IP; }
        private void ResetIP() { this.IP = this.Original.IP; }

        /// <summary>Establishes the Subnet mask or gets it. An input value that cannot be recognized is rejected with a warning. </summary>
        /// <value>Subnet mask.</value>
        [EnabledCondition("BOOTPIsStatic")]
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameSubnet")]
        [LocalizedDescription("DefineDescriptionSubnet")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String SubnetMask
        {
            get { return this.Info.Enviroment.SubnetMask; }
            set
            {
                var ranges = new[] {
                    new IPRange{Low = 128, High = 255},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 254} };

                var subnetMask = CleansingIPAddressText(value);
                IPAddress tmpSubnet;

                // The current IP and gateway are parsed up front, because the new mask must leave
                // both usable as host addresses.
                var ip = IPAddress.Parse(this.IP);
                var gateway = IPAddress.Parse(this.Gateway);

                if (subnetMask.IndexListOf(".").Length != 3 ||
                    !IPAddress.TryParse(subnetMask, out tmpSubnet) || // Format check.
                    !tmpSubnet.IsInRange(ranges) || // Range check.
                    !tmpSubnet.IsValidSubnet())
                {
                    MessageForm.Show(String.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgInvalidSubnet, value), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Broadcast Address
                if (!IPAddress.Any.Equals(ip) && ip.IsBroadcastAddress(tmpSubnet))
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidAddress, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Network Address
                if (!IPAddress.Any.Equals(ip) && ip.IsNetworkAddress(tmpSubnet))
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidHost, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Default Gateway
                if (!IPAddress.Any.Equals(gateway) && gateway.IsBroadcastAddress(tmpSubnet))
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidAddress, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Default Gateway
                if (!IPAddress.Any.Equals(gateway) && gateway.IsNetworkAddress(tmpSubnet))
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidHost, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                this.Info.Enviroment.SubnetMask = subnetMask;
                this.OnPropertyChanged(Property_SubnetMask);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId="System.String.Format(System.String,System.Object,System.Object,System.Object,System.Object)")]
        private Boolean ShouldSerializeSubnetMask() { return this.SubnetMask != this.Original.SubnetMask; }
        /// <summary>
        /// Restoring the original mask reruns every check against the current IP and gateway, so
        /// the reset is refused if those have since changed to addresses the old mask would not
        /// allow.
        /// </summary>
        private void ResetSubnetMask() { this.SubnetMask = this.Original.SubnetMask; }

        /// <summary>Establishes the Default Gateway or gets it.</summary>
        /// <value>Default gateway. (0.0.0.0 means no gateway)</value>
        [EnabledCondition("BOOTPIsStatic")]
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameGateway")]
        [LocalizedDescription("DefineDescriptionGateway")]
        [Editor(typeof(IPAddressEditor), typeof(UITypeEditor))]
        public String Gateway
        {
            get { return this.Info.Enviroment.Gateway; }
            set
            {
                var ranges = new[] {
                    new IPRange{Low = 0, High = 223},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 255},
                    new IPRange{Low = 0, High = 255}
                };

                var gateway = CleansingIPAddressText(value);

                IPAddress tmpIP;
                // Same dot-count and format checks as the IP setter. The warning quotes
                // GatewayLimitLower, which starts at 0.0.0.0.
                if (gateway.IndexListOf(".").Length != 3 ||
                    !IPAddress.TryParse(gateway, out tmpIP) || // Format check.
                    !tmpIP.IsInRange(ranges)) // Range check.
                {
                    MessageForm.Show(String.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgRangeError, value, EquipmentEnviromentEditable.GatewayLimitLower, EquipmentEnviromentEditable.GatewayLimitHigher), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Broadcast Address
                if (!IPAddress.Any.Equals(tmpIP) && tmpIP.IsBroadcastAddress(IPAddress.Parse(this.SubnetMask)))
                {
                    // Both host checks use the mask currently stored and skip 0.0.0.0.
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidAddress, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Network Address
                if (!IPAddress.Any.Equals(tmpIP) && tmpIP.IsNetworkAddress(IPAddress.Parse(this.SubnetMask)))
                {
                    MessageForm.Show(LocalizeResource.WarningMsgInvalidHost, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                this.Info.Enviroment.Gateway = gateway;
                this.OnPropertyChanged(Property_Gateway);
            }
        }
        private Boolean ShouldSerializeGateway() { return this.Gateway != this.Original.Gateway; }
        private void ResetGateway() { this.Gateway = this.Original.Gateway; }

        /// <summary>Establishes TCP command port or gets it.</summary>
        /// <value>TCPCommandPort. (Up to 1-65535)</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameTCPCommand")]
        [LocalizedDescription("DefineDescriptionTCPCommand")]
        public String TCPCommandPort
        {
            get { return this.Info.Enviroment.CommandTCPPortNo.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // UInt16.TryParse already rejects negatives, non-numbers and anything above 65535,
                // so only 0 needs the extra test. All of these cases share one warning.
                UInt16 port = 0;
                //Check format (numeric), check range (1 ~ 65535), check same port as fast port.
                if (!UInt16.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || (port < 1))
                {
                    this.ShowPortErrorMessage(value);
                    return;
                }
                // The command port may not equal the fast port currently stored, so swapping the
                // two values takes three steps. With command 100 and fast 200, setting command to
                // 200 is refused until fast has first been moved to some other port.
                if (this.Info.Enviroment.FastTCPPortNo == port)
                {
                    MessageForm.Show(LocalizeResource.WarningMsgDuplicatePort, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                this.Info.Enviroment.CommandTCPPortNo = port;
                this.OnPropertyChanged(Property_TCPCommandPort);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId="System.String.Format(System.String,System.Object,System.Object,System.Object)")]
        private void ShowPortErrorMessage(String value)
        {
            // Shows the raw input with the 1 to 65535 range; both TCP port setters use it.
            MessageForm.Show(String.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgRangeError,
                value, 1, UInt16.MaxValue), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private Boolean ShouldSerializeTCPCommandPort() { return this.TCPCommandPort != this.Original.TCPCommandPort; }
        private void ResetTCPCommandPort() { this.TCPCommandPort = this.Original.TCPCommandPort; }

        /// <summary>Establishes TCP fast port or gets it.</summary>
        /// <value> TCPFastPort. (Up to 1-65535)</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameTCPFast")]
        [LocalizedDescription("DefineDescriptionTCPFast")]
        public String TCPFastPort
        {
            get { return this.Info.Enviroment.FastTCPPortNo.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // Same parse and zero checks as TCPCommandPort, with the duplicate test mirrored
                // against the command port.
                UInt16 port = 0;
                //Check format (numeric), check range (1 ~ 65535), check same port as command port. 
                if (!UInt16.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || (port < 1))
                {
                    this.ShowPortErrorMessage(value);
                    return;
                }
                if (this.Info.Enviroment.CommandTCPPortNo == port)
                {
                    MessageForm.Show(LocalizeResource.WarningMsgDuplicatePort, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                this.Info.Enviroment.FastTCPPortNo = port;
                this.OnPropertyChanged(Property_TCPFastPort);
            }
        }
        private Boolean ShouldSerializeTCPFastPort() { return this.TCPFastPort != this.Original.TCPFastPort; }
        private void ResetTCPFastPort() { this.TCPFastPort = this.Original.TCPFastPort; }

        /// <summary>Gets the UDP port. </summary>
        /// <value>UDPPort. (Up to 1-65535)</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameUDPPort")]
        [LocalizedDescription("DefineDescriptionUDPPort")]
        public String UDPPort
        {
            get { return this.Info.Enviroment.UDPPortNo.ToString(CultureInfo.InvariantCulture); }
        }
        /// <summary>
        /// UDPPort has no setter and no reset, so the grid can mark it as changed but cannot
        /// restore it.
        /// </summary>
        private Boolean ShouldSerializeUDPPort() { return this.UDPPort != this.Original.UDPPort; }

        /// <summary>Establishes a communication rate limiting (turn off/1msec/2msec) or gets it. </summary>
        /// <value>Type of Rate Limiting. </value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameRateLimit")]
        [LocalizedDescription("DefineDescriptionRateLimit")]
        public RateLimitingType RateLimiting
        {
            get { return this.Info.Enviroment.FastCommunicationRateLimiting; }
            set
            {
                // Any enum value is accepted without checks.
                this.Info.Enviroment.FastCommunicationRateLimiting = value;
                this.OnPropertyChanged(Property_RateLimiting);
            }
        }

        private Boolean ShouldSerializeRateLimiting() { return this.RateLimiting != this.Original.RateLimiting; }
        private void ResetRateLimiting() { this.RateLimiting = this.Original.RateLimiting; }

        /// <summary>Establishes MTU (setting value that corresponds to the mode when the Jumbo Frame is enabled or disabled).</summary>
        /// <value>Jumbo Frame setting value that corresponds MTU. (Up to 1500-9216)</value>
        [LocalizedCategory("DefineCategoryEthernet")]
        [LocalizedDisplayName("DefineDisplayNameMTU")]
        [LocalizedDescription("DefineDescriptionMTU")]
        public String MTU
        {
            get { return this.Info.Enviroment.MTU.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // Non-numeric input and values above 65535 fail the parse; the separate test below
                // enforces the 1500 to 9216 span. Both failures show the same warning.
                UInt16 mtu;
                // Number representation.
                if (!UInt16.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out mtu))
                {
                    this.ShowErrorMessage(value);
                    return;
                }

                // Range check.
                if ((1500 > mtu) || (mtu > 9216))
                {
                    // The bounds are inclusive: 1500 and 9216 are accepted, while 1499 and 9217
                    // are refused. "70000" has already failed the parse above, with the same
                    // message.
                    this.ShowErrorMessage(value);
                    return;
                }
                // The MTU is stored as a number, so the getter may not echo the input exactly:
                // "09000" reads back as "9000".
                this.Info.Enviroment.MTU = mtu;
                this.OnPropertyChanged(Property_MTU);

            }
        }
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId="System.String.Format(System.String,System.Object,System.Object,System.Object)")]
        private void ShowErrorMessage(String value)
        {
            // Quotes the fixed 1500 to 9216 span, so this message only fits the MTU setter.
            MessageForm.Show(
                String.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgRangeError
                , value, 1500, 9216),
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
        private Boolean ShouldSerializeMTU() { return this.MTU != this.Original.MTU; }
        /// <summary>
        /// Resetting to the snapshot's MTU runs the parse and range checks again.
        /// </summary>
        private void ResetMTU() { this.MTU = this.Original.MTU; }
        #endregion
    }
}
