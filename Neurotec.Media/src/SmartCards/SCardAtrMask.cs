/*
 * Stores an ATR and a same-length mask as private copies, for use when introducing card types or
 * locating cards by ATR. Every constructor and getter copies bytes, so callers never share the
 * stored arrays.
 */
using System;

namespace Neurotec.SmartCards
{
	[Serializable]
	public sealed class SCardAtrMask
	{
        #region Internal fields

        internal int length;

        internal byte[] atr;

        internal byte[] mask;

        #endregion

        #region Constructors

        /// <summary>
        /// With no mask supplied, every mask byte becomes 0xFF.
        /// </summary>
        public SCardAtrMask(byte[] atr)
            : this(atr, null)
        {
        }

        public SCardAtrMask(byte[] atr, byte[] mask)
        {
            if (atr == null)
            {
                throw new ArgumentNullException(nameof(atr));
            }
            this.length = atr.Length;
            // A mask whose length differs from the ATR is rejected. An empty ATR gives Length 0
            // and two empty arrays.
            if (mask != null && this.length != mask.Length)
            {
                throw new ArgumentException("atr and mask lengths do not match");
            }
            this.atr = new byte[this.length];
            Buffer.BlockCopy(atr, 0, this.atr, 0, this.length);
            this.mask = new byte[this.length];
            if (mask != null)
            {
                Buffer.BlockCopy(mask, 0, this.mask, 0, this.length);
            }
            else
            {
                for (int i = 0; i < this.length; i++)
                {
                    this.mask[i] = 0xFF;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Buffer.BlockCopy throws if buffer is null or has fewer than index + Length bytes.
        /// </summary>
        public void GetAtr(byte[] buffer, int index)
        {
            Buffer.BlockCopy(this.atr, 0, buffer, index, this.length);
        }

        public void GetMask(byte[] buffer, int index)
        {
            Buffer.BlockCopy(this.mask, 0, buffer, index, this.length);
        }

        public byte[] GetAtr()
        {
            byte[] buffer = new byte[this.length];
            Buffer.BlockCopy(this.atr, 0, buffer, 0, this.length);
            return buffer;
        }

        public byte[] GetMask()
        {
            byte[] buffer = new byte[this.length];
            Buffer.BlockCopy(this.mask, 0, buffer, 0, this.length);
            return buffer;
        }

        #endregion

        #region Public properties

        public int Length
        {
            get { return this.length; }
        }

        #endregion
	}
}
