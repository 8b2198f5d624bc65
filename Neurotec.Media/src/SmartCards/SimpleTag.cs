/*
 * Wraps a single byte as a value type with equality, formatting and a validity check. Formatting
 * and validity are delegated to functions exported by the NMedia native library. The static
 * constructor registers the native type function with NTypeMap under typeof(SimpleTag) before the
 * type is first used. Equality, hashing and the == and != operators all compare only the stored
 * byte.
 */
using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

namespace Neurotec.SmartCards
{
	[Serializable]
	public struct SimpleTag : IFormattable, IEquatable<SimpleTag>
	{
        #region Static

        [DllImport("NMedia")]
        private static extern int SimpleTagTypeOf(out HNObject hValue);

        [DllImport("NMedia")]
        private static extern bool SimpleTagIsValid(byte value);

        [DllImport("NMedia")]
        private static extern int SimpleTagToStringN(byte value, HNString hFormat, out HNString hValue);

        static SimpleTag()
        {
            // Maps the native type to this struct so native type lookups can resolve to SimpleTag.
            NTypeMap.Add(SimpleTagTypeOf, typeof(SimpleTag));
        }

        #endregion

        #region Private fields

        /// <summary>
        /// default(SimpleTag) holds 0, whatever IsValid reports for it.
        /// </summary>
        private readonly byte _value;

        #endregion

        #region Public static properties

        public static NType NativeType
        {
            // Fetches the native type object through SimpleTagTypeOf each time the property is
            // read.
            get { return NObject.GetObject<NType>(SimpleTagTypeOf, true); }
        }

        #endregion

        #region Overloaded operators

        public static explicit operator byte(SimpleTag value)
        {
            return value._value;
        }

        /// <summary>
        /// The conversion does no validation. Any byte becomes a SimpleTag, so check IsValid where
        /// it matters.
        /// </summary>
        public static explicit operator SimpleTag(byte value)
        {
            return new SimpleTag(value);
        }

        public static bool operator ==(SimpleTag v1, SimpleTag v2)
        {
            return (v1._value == v2._value);
        }

        public static bool operator !=(SimpleTag v1, SimpleTag v2)
        {
            return (v1._value != v2._value);
        }

        #endregion

        #region Public constructors

        public SimpleTag(byte value)
        {
            _value = value;
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            // Boxed values of any other type, including a plain byte with the same value, compare
            // unequal.
            if (obj is SimpleTag)
            {
                SimpleTag v = (SimpleTag)obj;
                return _value == v._value;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(string format)
        {
            // The format string is wrapped for the native call, and the native result string is
            // disposed after being copied into a managed string. A null format goes through
            // ToString() this way.
            using (NStringWrapper nFormat = new NStringWrapper(format))
            {
                HNString hValue;
                // A failing native call throws through NResult.Check before any string is
                // returned.
                NResult.Check(SimpleTagToStringN(_value, nFormat, out hValue));
                using (hValue)
                {
                    return hValue.ToString();
                }
            }
        }

        #endregion

        #region Public properties

        public bool IsValid
        {
            get { return SimpleTagIsValid(_value); }
        }

        #endregion

        #region IFormattable Members

        #region ToString methods

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            // formatProvider is ignored; only the format string reaches the native formatter.
            return ToString(format);
        }

        #endregion

        #endregion

        #region IEquatable<SimpleTag> Members

        public bool Equals(SimpleTag other)
        {
            return (_value == other._value);
        }

        #endregion
    }
}
