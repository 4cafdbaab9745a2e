using System;
using System.Linq;

namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// A MAC address, compared by value.
    /// </summary>
    [Serializable]
    public struct MACAddress : IEquatable<MACAddress>
    {
        /// <summary>The empty address 00-00-00-00-00-00.</summary>
        public static readonly MACAddress Empty = new MACAddress();

        private readonly ulong _value;

        /// <summary>Initializes a new instance from its six bytes.</summary>
        /// <param name="bytes">The bytes, most significant first.</param>
        public MACAddress(byte[] bytes)
        {
            _value = bytes.Aggregate(0UL, (value, b) => (value << 8) | b);
        }

        /// <summary>Compares two addresses by value.</summary>
        public static bool operator ==(MACAddress left, MACAddress right)
        {
            return left._value == right._value;
        }

        /// <summary>Compares two addresses by value.</summary>
        public static bool operator !=(MACAddress left, MACAddress right)
        {
            return left._value != right._value;
        }

        /// <summary>Compares with another address by value.</summary>
        public bool Equals(MACAddress other)
        {
            return _value == other._value;
        }

        /// <summary>Compares with another object by value.</summary>
        public override bool Equals(object obj)
        {
            return obj is MACAddress && Equals((MACAddress)obj);
        }

        /// <summary>Gets the hash code of the value.</summary>
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <summary>Formats the address as 00-01-02-0A-0B-0C.</summary>
        public override string ToString()
        {
            var value = _value;
            return string.Join("-", Enumerable.Range(0, 6).Select(i => ((value >> (8 * (5 - i))) & 0xFF).ToString("X2")));
        }
    }
}
