/*
 * Wraps one smart-card resource manager context. It passes reader, reader-group and card-type
 * management, status waits, card lookup and connections to SCardApi.Native with that context.
 * Connect creates each SCard with this manager as its owner, so an open card keeps a reference to
 * it. The two static provider-name methods pass HSCardContext.Empty instead of an established
 * context, so they need no instance.
 */
using System;
using Neurotec.SmartCards.Interop;

namespace Neurotec.SmartCards
{
	public sealed class SCardManager : NDisposable
	{
        #region Public constants

        /// <summary>
        /// Reader group name strings that can be passed to ListReaders and the group-management
        /// methods.
        /// </summary>
        public const string AllReadersGroup = "SCard$AllReaders";

        public const string DefaultReadersGroup = "SCard$DefaultReaders";

        public const string LocalReadersGroup = "SCard$LocalReaders";

        public const string SystemReadersGroup = "SCard$SystemReaders";

        #endregion

        #region Static methods

        /// <summary>
        /// Uses the empty context handle instead of one from EstablishContext, so no manager has to
        /// exist.
        /// </summary>
        public static string GetCardTypeProviderNameStatic(string cardName, SCardProvider provider)
        {
            return SCardApi.Native.GetCardTypeProviderName(HSCardContext.Empty, cardName, provider);
        }

        public static void SetCardTypeProviderNameStatic(string cardName, SCardProvider provider, string value)
        {
            SCardApi.Native.SetCardTypeProviderName(HSCardContext.Empty, cardName, provider, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Establishes a new context with the given scope. If the returned handle is invalid, the
        /// chained constructor throws.
        /// </summary>
        public SCardManager(SCardScope scope)
            : this(SCardApi.Native.EstablishContext(scope))
        {
        }

        public SCardManager(IntPtr handle, bool ownsHandle)
            : this(new HSCardContext(handle, ownsHandle))
        {
        }

        public SCardManager(HSCardContext handle)
        {
            if (handle == null)
            {
                throw new ArgumentNullException(nameof(handle));
            }
            if (handle.IsInvalid)
            {
                throw new ArgumentException("handle is invalid", nameof(handle));
            }
            this._handle = handle;
        }

        #endregion

        #region Private fields

        private readonly HSCardContext _handle;

        #endregion

        #region Overrides

        /// <summary>
        /// Only the explicit dispose path releases the context handle. During finalization, this
        /// override does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _handle.Dispose();
            }
        }

        #endregion

        #region Public methods

        public string[] ListReaderGroups()
        {
            return SCardApi.Native.ListReaderGroups(SafeHandle);
        }

        public string[] ListReaders(params string[] readerGroups)
        {
            return SCardApi.Native.ListReaders(SafeHandle, readerGroups);
        }

        public string[] ListReaders()
        {
            // null is passed as the whole readerGroups array, not as a single group name.
            return ListReaders(null);
        }

        public string[] ListCardTypes(byte[] atr, params Guid[] interfaces)
        {
            return SCardApi.Native.ListCards(SafeHandle, atr, interfaces);
        }

        public string[] ListCardTypes()
        {
            // Both filters are null: no ATR to match and no interface list.
            return ListCardTypes(null, null);
        }

        public Guid[] ListInterfaces(string card)
        {
            return SCardApi.Native.ListInterfaces(SafeHandle, card);
        }

        public Guid GetProviderId(string card)
        {
            return SCardApi.Native.GetProviderId(SafeHandle, card);
        }

        public string GetCardTypeProviderName(string cardName, SCardProvider provider)
        {
            return SCardApi.Native.GetCardTypeProviderName(SafeHandle, cardName, provider);
        }

        public void SetCardTypeProviderName(string cardName, SCardProvider provider, string value)
        {
            SCardApi.Native.SetCardTypeProviderName(SafeHandle, cardName, provider, value);
        }

        public void IntroduceReaderGroup(string groupName)
        {
            SCardApi.Native.IntroduceReaderGroup(SafeHandle, groupName);
        }

        public void ForgetReaderGroup(string groupName)
        {
            SCardApi.Native.ForgetReaderGroup(SafeHandle, groupName);
        }

        public void IntroduceReader(string readerName, string deviceName)
        {
            SCardApi.Native.IntroduceReader(SafeHandle, readerName, deviceName);
        }

        public void ForgetReader(string readerName)
        {
            SCardApi.Native.ForgetReader(SafeHandle, readerName);
        }

        public void AddReaderToGroup(string readerName, string groupName)
        {
            SCardApi.Native.AddReaderToGroup(SafeHandle, readerName, groupName);
        }

        public void RemoveReaderFromGroup(string readerName, string groupName)
        {
            SCardApi.Native.RemoveReaderFromGroup(SafeHandle, readerName, groupName);
        }

        /// <summary>
        /// The SCardAtrMask constructor copies atr and atrMask and checks that their lengths match.
        /// A null atrMask gives an all-0xFF mask.
        /// </summary>
        public void IntroduceCardType(string cardName, byte[] atr, byte[] atrMask, Guid primaryProvider, params Guid[] interfaces)
        {
            IntroduceCardType(cardName, new SCardAtrMask(atr, atrMask), primaryProvider, interfaces);
        }

        public void IntroduceCardType(string cardName, SCardAtrMask atrMask, Guid primaryProvider, params Guid[] interfaces)
        {
            SCardApi.Native.IntroduceCardType(SafeHandle, cardName, primaryProvider, interfaces, atrMask);
        }

        public void IntroduceCardType(string cardName, byte[] atr, Guid primaryProvider, params Guid[] interfaces)
        {
            IntroduceCardType(cardName, new SCardAtrMask(atr), primaryProvider, interfaces);
        }

        public void IntroduceCardType(string cardName, byte[] atr, byte[] atrMask)
        {
            // Uses an empty provider Guid and a null interface array.
            IntroduceCardType(cardName, new SCardAtrMask(atr, atrMask), Guid.Empty, null);
        }

        public void IntroduceCardType(string cardName, SCardAtrMask atrMask)
        {
            IntroduceCardType(cardName, atrMask, Guid.Empty, null);
        }

        public void IntroduceCardType(string cardName, byte[] atr)
        {
            IntroduceCardType(cardName, new SCardAtrMask(atr));
        }

        public void ForgetCardType(string cardName)
        {
            SCardApi.Native.ForgetCardType(SafeHandle, cardName);
        }

        /// <summary>
        /// The timeout is in milliseconds. -1 is accepted and passed through, while any lower value
        /// throws before the native call. A null readerStates array is rejected up front.
        /// </summary>
        public void GetStatusChange(SCardReaderState[] readerStates, int timeout)
        {
            if (readerStates == null)
            {
                throw new ArgumentNullException(nameof(readerStates));
            }
            if (timeout < -1)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout), "timeout is less than -1");
            }
            SCardApi.Native.GetStatusChange(SafeHandle, timeout, readerStates);
        }

        public void GetStatusChange(SCardReaderState[] readerStates, TimeSpan timeout)
        {
            // Fractional milliseconds are truncated, so 1.9 ms becomes 1 and -1.5 ms becomes -1.
            // Anything truncating below -1 throws from the int overload.
            GetStatusChange(readerStates, (int)timeout.TotalMilliseconds);
        }

        /// <summary>
        /// At least one card name is required. A null or empty cards array throws before any native
        /// call.
        /// </summary>
        public void LocateCards(SCardReaderState[] readerStates, params string[] cards)
        {
            if (readerStates == null)
            {
                throw new ArgumentNullException(nameof(readerStates));
            }
            if (cards == null)
            {
                throw new ArgumentNullException(nameof(cards));
            }
            if (cards.Length == 0)
            {
                throw new ArgumentException("cards.Length is zero", nameof(cards));
            }
            SCardApi.Native.LocateCards(SafeHandle, cards, readerStates);
        }

        /// <summary>
        /// Applies the same argument rules as the name-based overload, but matches cards by ATR and
        /// mask through LocateCardsByATR.
        /// </summary>
        public void LocateCards(SCardReaderState[] readerStates, params SCardAtrMask[] atrMasks)
        {
            if (readerStates == null)
            {
                throw new ArgumentNullException(nameof(readerStates));
            }
            if (atrMasks == null)
            {
                throw new ArgumentNullException(nameof(atrMasks));
            }
            if (atrMasks.Length == 0)
            {
                throw new ArgumentException("atrMasks.Length is zero", nameof(atrMasks));
            }
            SCardApi.Native.LocateCardsByATR(SafeHandle, atrMasks, readerStates);
        }

        public void Cancel()
        {
            SCardApi.Native.Cancel(SafeHandle);
        }

        public SCard Connect(string reader, SCardShare shareMode, SCardProtocols preferredProtocols, out SCardProtocols activeProtocol)
        {
            // Passes this manager as the owner, so the new SCard holds it until the card is
            // disposed.
            return new SCard(this, reader, shareMode, preferredProtocols, out activeProtocol);
        }

        public SCard Connect(string reader, SCardShare shareMode, SCardProtocols preferredProtocols)
        {
            SCardProtocols protocol;
            // The active protocol is discarded.
            return Connect(reader, shareMode, preferredProtocols, out protocol);
        }

        #endregion

        #region Public properties

        public override bool IsDisposed
        {
            // Also reports disposed when the context handle is missing, closed or invalid.
            get { return base.IsDisposed || _handle == null || _handle.IsClosed || _handle.IsInvalid; }
        }

        public HSCardContext SafeHandle
        {
            get { return _handle; }
        }

        public bool IsValid
        {
            // Asks the native layer on every read, separately from the handle checks in
            // IsDisposed.
            get { return SCardApi.Native.IsValidContext(_handle); }
        }

        #endregion
    }
}
