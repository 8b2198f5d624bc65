/*
 * Packs a major.minor version into one ushort, with major in the high byte and minor in the low
 * byte. Equality, hashing and every ordering operator therefore reduce to comparing that single
 * number. The struct registers with the native NCore type map from its static constructor and
 * formats itself through a native call that takes the packed value directly. Explicit conversions
 * expose the raw ushort in both directions.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NVersion : IFormattable, IEquatable<NVersion>, IComparable<NVersion>, IComparable
    {
        public static readonly NVersion Empty;

        /// <summary>
        /// The high byte is major and the low byte minor, so version 2.5 is stored as 0x0205 (517).
        /// </summary>
        private readonly ushort _value;

        #region Native members

        [DllImport("NCore")]
        private static extern int NVersionTypeOf(out HNObject hValue);

        static NVersion()
        {
            Empty = new NVersion(0);
            NTypeMap.Add(NVersionTypeOf, typeof(NVersion));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NVersionTypeOf, true);
            }
        }
        #endregion

        #region Public constructors
        public static explicit operator ushort(NVersion value)
        {
            return value._value;
        }

        /// <summary>
        /// Any ushort is accepted here, unlike the (major, minor) constructor, since every 16-bit
        /// value splits into two valid bytes.
        /// </summary>
        public static explicit operator NVersion(ushort value)
        {
            return new NVersion(value);
        }

        public NVersion(ushort value)
        {
            _value = value;
        }

        #endregion

        #region Public constructors

        public NVersion(int major, int minor)
        {
            // Both parts must fit in a byte (0 to 255), or the shift and OR would overlap. For
            // example, major 2 and minor 5 give (2 << 8) | 5 = 517.
            if (major < 0 || major > 0xFF)
            {
                throw new ArgumentOutOfRangeException("major");
            }
            if (minor < 0 || minor > 0xFF)
            {
                throw new ArgumentOutOfRangeException("minor");
            }
            _value = (ushort)((major << 8) | minor);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Boxed NVersion values are compared by packed value; null and any other type give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is NVersion)
            {
                NVersion otherValue = (NVersion)obj;
                return _value == otherValue._value;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (_value).GetHashCode();
        }

        [DllImport("NCore")]
        private static extern int NVersionToStringN(ushort value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                // The packed ushort is passed by value, so native formatting decides how major and
                // minor are shown; format may be null.
                NResult.Check(NVersionToStringN(_value, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public int Major
        {
            // Shifting out the low byte recovers major: 517 >> 8 = 2.
            get { return (byte)(_value >> 8); }
        }

        public int Minor
        {
            // Casting to byte keeps the low eight bits: (byte)517 = 5.
            get { return (byte)_value; }
        }

        #endregion

        #region Operator definitions

        public static bool operator ==(NVersion v1, NVersion v2)
        {
            return v1._value == v2._value;
        }

        public static bool operator !=(NVersion v1, NVersion v2)
        {
            return v1._value != v2._value;
        }

        /// <summary>
        /// Because major sits above minor, 1.255 (511) compares below 2.0 (512).
        /// </summary>
        public static bool operator >(NVersion v1, NVersion v2)
        {
            return v1._value > v2._value;
        }

        public static bool operator <(NVersion v1, NVersion v2)
        {
            return v1._value < v2._value;
        }

        public static bool operator >=(NVersion v1, NVersion v2)
        {
            return v1._value >= v2._value;
        }

        public static bool operator <=(NVersion v1, NVersion v2)
        {
            return v1._value <= v2._value;
        }

        #endregion

        #region IFormattable Members

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #region IEquatable<NVersion> Members

        public bool Equals(NVersion other)
        {
            return _value == other._value;
        }

        #endregion

        #region IComparable<NVersion> Members

        public int CompareTo(NVersion other)
        {
            // Returns exactly -1, 0 or 1 rather than a difference of the values.
            if (_value < other._value)
            {
                return -1;
            }
            return _value > other._value ? 1 : 0;
        }

        #endregion

        #region IComparable Members

        int IComparable.CompareTo(object obj)
        {
            // A null or non-NVersion argument throws ArgumentException instead of sorting first.
            if (!(obj is NVersion))
            {
                throw new ArgumentException("obj is not a NVersion", "obj");
            }
            return CompareTo((NVersion)obj);
        }

        #endregion

        #endregion
    }
}
