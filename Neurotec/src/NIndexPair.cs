/*
 * Pairs two int indexes in a mutable struct that registers itself with the native NCore type map
 * on first use. Its text form is built by native code, which receives the struct by reference.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    [Serializable]
    public struct NIndexPair : IFormattable
    {
        /// <summary>
        /// The order index1 then index2 is the layout native code reads when ToString passes the
        /// struct by reference.
        /// </summary>
        private int index1;
        private int index2;

        #region Native members

        [DllImport("NCore")]
        private static extern int NIndexPairTypeOf(out HNObject hValue);

        static NIndexPair()
        {
            // The registration is queued in NTypeMap, not stored yet; the pending entry is taken
            // up on the map's next Get.
            NTypeMap.Add(NIndexPairTypeOf, typeof(NIndexPair));
        }

        public static NType NativeType
        {
            get
            {
                return NObject.GetObject<NType>(NIndexPairTypeOf, true);
            }
        }
        #endregion

        #region Public constructors

        public NIndexPair(int index1, int index2)
        {
            this.index1 = index1;
            this.index2 = index2;
        }

        #endregion
        #region Public methods

        [DllImport("NCore")]
        private static extern int NIndexPairToStringN([In] ref NIndexPair value, HNString hFormat, out HNString hValue);

        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// The format wrapper is released right after the native call. The returned status goes to
        /// NResult.Check before the string handle is converted, and that handle is disposed once
        /// converted.
        /// </summary>
        public string ToString(string format)
        {
            HNString hValue;
            using (NStringWrapper hFormat = new NStringWrapper(format))
            {
                NResult.Check(NIndexPairToStringN(ref this, (HNString)hFormat, out hValue));
            }
            using (hValue)
            {
                return hValue.ToString();
            }
        }
        #endregion

        #region Public properties

        public int Index1
        {
            get
            {
                return index1;
            }
            set
            {
                index1 = value;
            }
        }

        public int Index2
        {
            get
            {
                return index2;
            }
            set
            {
                index2 = value;
            }
        }

        #endregion

        #region IFormattable implementation

        /// <summary>
        /// Ignores formatProvider and forwards format alone.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return ToString(format);
        }

        #endregion
    }
}
