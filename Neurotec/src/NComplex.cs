/*
 * Holds a complex number as two doubles and registers the struct with the native NCore type map
 * from its static constructor. Its text form comes from a native call that receives the struct
 * itself by reference. Zero, One and ImaginaryOne are set in that same constructor.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NComplex : IFormattable
    {
        public static readonly NComplex Zero;
        public static readonly NComplex One;
        public static readonly NComplex ImaginaryOne;

        /// <summary>
        /// Field order matters: ToString passes this struct by reference to native code, which
        /// reads real and then imaginary in the default sequential layout.
        /// </summary>
        private double real;
        private double imaginary;

        #region Native members

        [DllImport("NCore")]
        private static extern int NComplexTypeOf(out HNObject hValue);

        static NComplex()
        {
            Zero = new NComplex(0, 0);
            One = new NComplex(1, 0);
            ImaginaryOne = new NComplex(0, 1);
            // This only queues the registration, and NTypeMap stores it on its next Get.
            // NTypeMap's warm-up finds this constructor through the public static NativeType
            // property below.
            NTypeMap.Add(NComplexTypeOf, typeof(NComplex));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NComplexTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public NComplex(double real, double imaginary)
        {
            this.real = real;
            this.imaginary = imaginary;
        }

        #endregion
        #region Public methods

        [DllImport("NCore")]
        private static extern int NComplexToStringN([In] ref NComplex value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// A null format, as sent by ToString(), is wrapped like any other. The wrapper is disposed
        /// before the returned native string handle is read and released.
        /// </summary>
        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NComplexToStringN(ref this, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public double Real
        {
            get
            {
                return real;
            }
            set
            {
                real = value;
            }
        }

        public double Imaginary
        {
            get
            {
                return imaginary;
            }
            set
            {
                imaginary = value;
            }
        }

        #endregion

        #region IFormattable implementation

        /// <summary>
        /// formatProvider is not used; only format reaches the native call.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #endregion
    }
}
