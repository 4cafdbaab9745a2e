namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// A device with its environment settings and system configuration.
    /// </summary>
    public class DeviceInfoEx : DeviceInfo
    {
        /// <summary>Initializes a new instance from a found device.</summary>
        /// <param name="info">The device.</param>
        public DeviceInfoEx(DeviceInfo info)
        {
            this.DeviceType = info.DeviceType;
            this.IP = info.IP;
            this.Name = info.Name;
            this.MAC = info.MAC;
        }

        /// <summary>Gets or sets the environment settings, or null when they could not be read.</summary>
        public EnvironmentSettings Enviroment { get; set; }

        /// <summary>Gets or sets the system configuration, or null when it could not be read.</summary>
        public SystemConfig System { get; set; }

        /// <summary>Gets or sets whether the device reported a system error.</summary>
        public bool IsSystemError { get; set; }

        /// <summary>Gets the TCP command port of the settings.</summary>
        public ushort TCPCommandPort
        {
            get { return this.Enviroment.CommandTCPPortNo; }
        }

        /// <summary>Gets the TCP fast port of the settings.</summary>
        public ushort TCPFastPort
        {
            get { return this.Enviroment.FastTCPPortNo; }
        }

        /// <summary>Creates a copy that shares no settings or configuration with this one.</summary>
        /// <returns>The copy.</returns>
        public DeviceInfoEx GetDeepCopy()
        {
            return new DeviceInfoEx(this)
            {
                Enviroment = this.Enviroment == null ? null : this.Enviroment.Clone(),
                System = this.System == null ? null : this.System.Clone(),
                IsSystemError = this.IsSystemError,
            };
        }
    }
}
