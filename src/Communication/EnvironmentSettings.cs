namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// The network settings stored in a controller.
    /// </summary>
    public class EnvironmentSettings
    {
        /// <summary>Gets or sets the controller name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the IP address as "a.b.c.d".</summary>
        public string IP { get; set; }

        /// <summary>Gets or sets the subnet mask as "a.b.c.d".</summary>
        public string SubnetMask { get; set; }

        /// <summary>Gets or sets the default gateway as "a.b.c.d".</summary>
        public string Gateway { get; set; }

        /// <summary>Gets or sets the startup mode.</summary>
        public BootModeType BootMode { get; set; }

        /// <summary>Gets or sets the TCP command port.</summary>
        public ushort CommandTCPPortNo { get; set; }

        /// <summary>Gets or sets the TCP fast port.</summary>
        public ushort FastTCPPortNo { get; set; }

        /// <summary>Gets or sets the UDP port.</summary>
        public ushort UDPPortNo { get; set; }

        /// <summary>Gets or sets the MTU.</summary>
        public ushort MTU { get; set; }

        /// <summary>Gets or sets the rate limiting of the fast communication.</summary>
        public RateLimitingType FastCommunicationRateLimiting { get; set; }

        /// <summary>Creates a copy of the settings.</summary>
        /// <returns>The copy.</returns>
        public EnvironmentSettings Clone()
        {
            return (EnvironmentSettings)this.MemberwiseClone();
        }
    }
}
