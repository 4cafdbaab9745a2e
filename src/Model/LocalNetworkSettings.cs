using System.Net;

namespace Keyence.LJNavigator.Model
{
    /// <summary>
    /// An IPv4 address of a network adapter of this PC.
    /// </summary>
    public class LocalNetworkSettings
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="LocalNetworkSettings" /> class.</summary>
        /// <param name="name">The adapter's description.</param>
        /// <param name="address">The address.</param>
        /// <param name="subnetMask">The subnet mask.</param>
        public LocalNetworkSettings(string name, IPAddress address, IPAddress subnetMask)
        {
            this.Name = name;
            this.Address = address;
            this.SubnetMask = subnetMask;
        }
        #endregion

        #region Property

        /// <summary>Gets the adapter's description.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the address.</summary>
        public IPAddress Address { get; private set; }

        /// <summary>Gets the subnet mask.</summary>
        public IPAddress SubnetMask { get; private set; }
        #endregion
    }
}
