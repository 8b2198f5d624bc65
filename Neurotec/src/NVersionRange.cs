/*
 * Packs a range of two NVersion values into one uint, with From in the high 16 bits and To in the
 * low 16. Containment, overlap, intersection and formatting are done by native NCore calls.
 * Equality and hashing compare the packed value only, and no ordering is defined. Registration
 * with the native type map happens in the static constructor, and Empty packs 0, giving From and
 * To both 0.0.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NVersionRange : IFormattable, IEquatable<NVersionRange>
    {
        public static readonly NVersionRange Empty;

        /// <summary>
        /// Bits 31..16 hold From's packed ushort and bits 15..0 hold To's.
        /// </summary>
        private readonly uint _value;

        #region Native members

        [DllImport("NCore")]
        private static extern int NVersionRangeTypeOf(out HNObject hValue);

        static NVersionRange()
        {
            Empty = new NVersionRange(0);
            NTypeMap.Add(NVersionRangeTypeOf, typeof(NVersionRange));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NVersionRangeTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public static explicit operator uint(NVersionRange value)
        {
            return value._value;
        }

        public static explicit operator NVersionRange(uint value)
        {
            return new NVersionRange(value);
        }

        public static NVersionRange Intersect(NVersionRange value1, NVersionRange value2)
        {
            // The result comes straight from native NVersionRangeIntersect on the packed values;
            // the instance Intersect below forwards here.
            return new NVersionRange(NVersionRangeIntersect(value1._value, value2._value));
        }

        public NVersionRange(uint value)
        {
            _value = value;
        }

        public NVersionRange(NVersion from, NVersion to)
        {
            // The ushort of from is widened to uint before the 16-bit shift so its bits survive.
            // From 1.0 (256) and to 2.3 (515) give (256 << 16) | 515 = 16777731. The two are
            // stored as given, not reordered.
            _value = (uint)(ushort)from << 16 | (ushort)to;
        }

        #endregion

        #region Public methods

        public override bool Equals(object obj)
        {
            // null or a value of a different type yields false.
            if (obj is NVersionRange)
            {
                NVersionRange otherValue = (NVersionRange)obj;
                return _value == otherValue._value;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (_value).GetHashCode();
        }

        /// <summary>
        /// These imports take and return the packed values, so the range rules live in native code.
        /// </summary>
        [DllImport("NCore")]
        private static extern bool NVersionRangeContains(uint value, ushort version);

        [DllImport("NCore")]
        private static extern bool NVersionRangeContainsRange(uint value, uint versionRange);

        [DllImport("NCore")]
        private static extern bool NVersionRangeIntersectsWith(uint value, uint otherValue);

        [DllImport("NCore")]
        private static extern uint NVersionRangeIntersect(uint value1, uint value2);

        [DllImport("NCore")]
        private static extern int NVersionRangeToStringN(uint value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NVersionRangeToStringN(_value, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }

        public bool Contains(NVersion value)
        {
            // The version is passed as its raw ushort via the explicit conversion.
            return NVersionRangeContains(this._value, (ushort)value);
        }

        public bool Contains(NVersionRange value)
        {
            return NVersionRangeContainsRange(this._value, value._value);
        }

        public bool IntersectsWith(NVersionRange value)
        {
            return NVersionRangeIntersectsWith(this._value, value._value);
        }

        public NVersionRange Intersect(NVersionRange value)
        {
            return NVersionRange.Intersect(this, value);
        }

        #endregion

        #region Public properties

        public NVersion From
        {
            get
            {
                // Shifting right by 16 leaves From's bits: 16777731 >> 16 = 256, which is version
                // 1.0.
                return (NVersion)(ushort)(this._value >> 16);
            }
        }

        public NVersion To
        {
            get
            {
                // Truncating to ushort keeps the low 16 bits: 16777731 gives 515, which is version
                // 2.3.
                return (NVersion)(ushort)this._value;
            }
        }

        #endregion

        #region Operator definitions

        public static bool operator ==(NVersionRange v1, NVersionRange v2)
        {
            // Compares the packed value, so both From and To must match.
            return v1._value == v2._value;
        }

        public static bool operator !=(NVersionRange v1, NVersionRange v2)
        {
            return v1._value != v2._value;
        }

        #endregion

        #region IFormattable Members

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #region IEquatable<NVersionRange> Members

        public bool Equals(NVersionRange other)
        {
            return _value == other._value;
        }

        #endregion

        #endregion
    }
}
