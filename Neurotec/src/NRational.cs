/*
 * Stores a signed fraction as numerator and denominator ints and registers itself with the native
 * NCore type map. It formats through native code and converts to double by plain division. Empty
 * is the 0/0 value set up in the static constructor.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NRational : IFormattable
    {
        public static readonly NRational Empty;

        /// <summary>
        /// The declared order numerator, denominator is the layout native code reads when ToString
        /// passes the struct by reference.
        /// </summary>
        private int numerator;
        private int denominator;

        #region Native members

        [DllImport("NCore")]
        private static extern int NRationalTypeOf(out HNObject hValue);

        static NRational()
        {
            // Empty has a zero denominator, so converting it to double gives NaN rather than an
            // exception.
            Empty = new NRational(0, 0);
            NTypeMap.Add(NRationalTypeOf, typeof(NRational));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NRationalTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public NRational(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        #endregion
        #region Public methods

        [DllImport("NCore")]
        private static extern int NRationalToStringN([In] ref NRational value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// format may be null; the wrapper is disposed before the native string handle is converted
        /// and released.
        /// </summary>
        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NRationalToStringN(ref this, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public int Numerator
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

        public int Denominator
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
        /// Both parts are widened to double first, so no integer division takes place: 1/3 gives
        /// 0.333… and -3/2 gives -1.5. A zero denominator yields NaN or an infinity by IEEE rules
        /// instead of throwing.
        /// </summary>
        public static explicit operator double(NRational value)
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
