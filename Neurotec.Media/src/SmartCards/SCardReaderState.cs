/*
 * Describes one reader for status queries: its name, its current and event state flags, and an ATR
 * buffer. The fields are internal, so code in this assembly can set them, while callers can only
 * read them through the properties and GetAtr.
 */
using System;

namespace Neurotec.SmartCards
{
	[Serializable]
	public sealed class SCardReaderState
	{
        #region Internal fields

        internal string reader;

        internal SCardStates currentState;

        internal SCardStates eventState;

        internal int atrLength;

        internal byte[] atr;

        #endregion

        #region Constructors

        /// <summary>
        /// Both states start as Unaware and the ATR starts empty with atrLength 0, so GetAtr
        /// returns an empty array until atrLength is set.
        /// </summary>
        public SCardReaderState(string reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }
            this.reader = reader;
            this.currentState = SCardStates.Unaware;
            this.eventState = SCardStates.Unaware;
            this.atr = new byte[0];
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Copies only the first atrLength bytes, which can be fewer than the atr array holds.
        /// </summary>
        public void GetAtr(byte[] buffer, int index)
        {
            Buffer.BlockCopy(this.atr, 0, buffer, index, this.atrLength);
        }

        public byte[] GetAtr()
        {
            byte[] buffer = new byte[this.atrLength];
            Buffer.BlockCopy(this.atr, 0, buffer, 0, this.atrLength);
            return buffer;
        }

        #endregion

        #region Public properties

        public string Reader
        {
            get { return this.reader; }
        }

        public SCardStates CurrentState
        {
            get { return this.currentState; }
        }

        public SCardStates EventState
        {
            get { return this.eventState; }
        }

        public int AtrLength
        {
            get { return this.atrLength; }
        }

        #endregion
    }
}
