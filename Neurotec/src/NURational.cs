/*
 * An unsigned fraction held as two uint fields and registered with the native type map from its
 * static constructor. It is formatted by native code and converts explicitly to double by
 * division. Empty holds 0/0.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NURational : IFormattable
    {
        public static readonly NURational Empty;

        /// <summary>
        /// The field order numerator, denominator forms the layout that NURationalToStringN reads
        /// through its by-reference parameter.
        /// </summary>
        private uint numerator;
        private uint denominator;

        #region Native members

        [DllImport("NCore")]
        private static extern int NURationalTypeOf(out HNObject hValue);

        static NURational()
        {
            Empty = new NURational(0, 0);
            // Only queued here; the entry enters NTypeMap's lookup tables on its next Get.
            NTypeMap.Add(NURationalTypeOf, typeof(NURational));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NURationalTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public NURational(uint numerator, uint denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        #endregion
        #region Public methods

        [DllImport("NCore")]
        private static extern int NURationalToStringN([In] ref NURational value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Passes null through when called from ToString(). The returned HNString is disposed after
        /// its contents are copied to a managed string.
        /// </summary>
        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NURationalToStringN(ref this, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public uint Numerator
        {
            get
            {
                return numerator;
            }
            set
            {
                numerator = value;
            }
        }

        public uint Denominator
        {
            get
            {
                return denominator;
            }
            set
            {
                denominator = value;
            }
        }

        #endregion

        #region Operator definitions

        /// <summary>
        /// Widening to double before dividing keeps the fraction, so 3/4 gives 0.75 instead of 0.
        /// Values above int.MaxValue stay exact because any uint fits in a double. 0/0, as in
        /// Empty, gives NaN, and n/0 gives positive infinity.
        /// </summary>
        public static explicit operator double(NURational value)
        {
            return (double)value.numerator / (double)value.denominator;
        }

        #endregion
        #region IFormattable implementation

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #endregion
    }
}
