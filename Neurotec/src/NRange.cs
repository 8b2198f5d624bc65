/*
 * Holds a from/to pair of ints as a mutable struct, registered with the native NCore type map
 * through its static constructor. Its text is produced by a native call that reads the struct by
 * reference.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NRange : IFormattable
    {
        /// <summary>
        /// Native code sees the fields in the order from, to. The constructor stores both as given,
        /// so from may exceed to.
        /// </summary>
        private int from;
        private int to;

        #region Native members

        [DllImport("NCore")]
        private static extern int NRangeTypeOf(out HNObject hValue);

        static NRange()
        {
            // The registration is queued; NTypeMap's warm-up runs this constructor when it sees
            // the public static NativeType property.
            NTypeMap.Add(NRangeTypeOf, typeof(NRange));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NRangeTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public NRange(int from, int to)
        {
            this.from = from;
            this.to = to;
        }

        #endregion
        #region Public methods

        [DllImport("NCore")]
        private static extern int NRangeToStringN([In] ref NRange value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Follows the same steps as the other value types: wrap format, call native code, check
        /// the status, then convert and dispose the returned handle.
        /// </summary>
        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NRangeToStringN(ref this, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public int From
        {
            get
            {
                return from;
            }
            set
            {
                from = value;
            }
        }

        public int To
        {
            get
            {
                return to;
            }
            set
            {
                to = value;
            }
        }

        #endregion

        #region IFormattable implementation

        /// <summary>
        /// formatProvider plays no part.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #endregion
    }
}
