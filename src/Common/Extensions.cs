using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// The allowed range of one octet of an IPv4 address.
    /// </summary>
    public struct IPRange
    {
        /// <summary>Gets or sets the lowest value.</summary>
        public int Low { get; set; }

        /// <summary>Gets or sets the highest value.</summary>
        public int High { get; set; }
    }

    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>Gets the length of the text in UTF-8 bytes.</summary>
        /// <param name="text">The text.</param>
        /// <returns>The number of bytes.</returns>
        public static int GetByteCount(this string text)
        {
            return Encoding.UTF8.GetByteCount(text);
        }

        /// <summary>Gets the indexes at which a value occurs in the text.</summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value to find.</param>
        /// <returns>The indexes, in order.</returns>
        public static int[] IndexListOf(this string text, string value)
        {
            var list = new List<int>();
            for (var index = text.IndexOf(value, StringComparison.Ordinal); index >= 0; index = text.IndexOf(value, index + value.Length, StringComparison.Ordinal))
            {
                list.Add(index);
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// Extension methods for IPv4 addresses.
    /// </summary>
    public static class IPAddressExtensions
    {
        /// <summary>Gets whether every octet lies in its range.</summary>
        /// <param name="address">The address.</param>
        /// <param name="ranges">One range an octet.</param>
        /// <returns>true when every octet is in range.</returns>
        public static bool IsInRange(this IPAddress address, IPRange[] ranges)
        {
            var bytes = address.GetAddressBytes();
            return bytes.Length == ranges.Length && bytes.Select((b, i) => ranges[i].Low <= b && b <= ranges[i].High).All(inRange => inRange);
        }

        /// <summary>Gets whether the address is the broadcast address of its subnet: all host bits set.</summary>
        /// <param name="address">The address.</param>
        /// <param name="subnetMask">The subnet mask.</param>
        /// <returns>true for the broadcast address.</returns>
        public static bool IsBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            return (ToUInt32(address) | ToUInt32(subnetMask)) == uint.MaxValue;
        }

        /// <summary>Gets whether the address is the network address of its subnet: no host bit set.</summary>
        /// <param name="address">The address.</param>
        /// <param name="subnetMask">The subnet mask.</param>
        /// <returns>true for the network address.</returns>
        public static bool IsNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            return (ToUInt32(address) & ~ToUInt32(subnetMask)) == 0;
        }

        /// <summary>Gets whether the address is a subnet mask: ones followed by zeros.</summary>
        /// <param name="subnetMask">The address.</param>
        /// <returns>true for a contiguous mask.</returns>
        public static bool IsValidSubnet(this IPAddress subnetMask)
        {
            var hostBits = ~ToUInt32(subnetMask);
            return (hostBits & (hostBits + 1)) == 0;
        }

        private static uint ToUInt32(IPAddress address)
        {
            return address.GetAddressBytes().Aggregate(0U, (value, b) => (value << 8) | b);
        }
    }
}
