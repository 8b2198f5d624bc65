using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Neurotec.Interop;

namespace Neurotec.SmartCards.Interop
{
	/// <summary>
	/// Managed face of the PC/SC resource manager. Native is the implementation over PC/SC lite
	/// (libpcsclite.so.1), where DWORD and LONG are as wide as a pointer. A failing call throws
	/// Win32Exception with the PC/SC code and its text; calls that PC/SC lite does not offer (the
	/// card type database, LocateCards, CancelTransaction) fail with SCARD_E_UNSUPPORTED_FEATURE.
	/// The members that return int give 0 on success, for NResult.Check.
	/// </summary>
	public sealed class SCardApi
	{
		#region Native methods

		private const string PcscLibrary = "libpcsclite.so.1";

		/// <summary>
		/// These codes are 32-bit. They are compared against pointer-wide results through
		/// (nint)(uint), so the zero extension keeps them equal on 64-bit.
		/// </summary>
		private const int ErrorNoReadersAvailable = unchecked((int)0x8010002E);
		private const int ErrorUnsupportedFeature = unchecked((int)0x8010001F);
		private const int ErrorInsufficientBuffer = unchecked((int)0x80100008);
		/// <summary>
		/// Capacity of every ATR buffer and ATR field here. Longer ATR lengths reported by the
		/// resource manager are clamped to it.
		/// </summary>
		private const int MaxAtrSize = 33;

		[DllImport(PcscLibrary)]
		private static extern nint SCardEstablishContext(nuint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

		[DllImport(PcscLibrary)]
		private static extern nint SCardReleaseContext(IntPtr hContext);

		[DllImport(PcscLibrary)]
		private static extern nint SCardIsValidContext(IntPtr hContext);

		[DllImport(PcscLibrary)]
		private static extern nint SCardListReaders(IntPtr hContext, byte[] mszGroups, byte[] mszReaders, ref nuint pcchReaders);

		[DllImport(PcscLibrary)]
		private static extern nint SCardListReaderGroups(IntPtr hContext, byte[] mszGroups, ref nuint pcchGroups);

		[DllImport(PcscLibrary)]
		private static extern nint SCardGetStatusChange(IntPtr hContext, nuint dwTimeout, IntPtr rgReaderStates, nuint cReaders);

		[DllImport(PcscLibrary)]
		private static extern nint SCardCancel(IntPtr hContext);

		[DllImport(PcscLibrary)]
		private static extern nint SCardConnect(IntPtr hContext, byte[] szReader, nuint dwShareMode, nuint dwPreferredProtocols, out IntPtr phCard, out nuint pdwActiveProtocol);

		[DllImport(PcscLibrary)]
		private static extern nint SCardReconnect(IntPtr hCard, nuint dwShareMode, nuint dwPreferredProtocols, nuint dwInitialization, out nuint pdwActiveProtocol);

		[DllImport(PcscLibrary)]
		private static extern nint SCardDisconnect(IntPtr hCard, nuint dwDisposition);

		[DllImport(PcscLibrary)]
		private static extern nint SCardBeginTransaction(IntPtr hCard);

		[DllImport(PcscLibrary)]
		private static extern nint SCardEndTransaction(IntPtr hCard, nuint dwDisposition);

		[DllImport(PcscLibrary)]
		private static extern nint SCardStatus(IntPtr hCard, byte[] szReaderName, ref nuint pcchReaderLen, out nuint pdwState, out nuint pdwProtocol, byte[] pbAtr, ref nuint pcbAtrLen);

		[DllImport(PcscLibrary)]
		private static extern nint SCardTransmit(IntPtr hCard, IntPtr pioSendPci, IntPtr pbSendBuffer, nuint cbSendLength, IntPtr pioRecvPci, IntPtr pbRecvBuffer, ref nuint pcbRecvLength);

		[DllImport(PcscLibrary)]
		private static extern nint SCardControl(IntPtr hCard, nuint dwControlCode, IntPtr pbSendBuffer, nuint cbSendLength, IntPtr pbRecvBuffer, nuint cbRecvLength, out nuint lpBytesReturned);

		[DllImport(PcscLibrary)]
		private static extern nint SCardGetAttrib(IntPtr hCard, nuint dwAttrId, IntPtr pbAttr, ref nuint pcbAttrLen);

		[DllImport(PcscLibrary)]
		private static extern nint SCardSetAttrib(IntPtr hCard, nuint dwAttrId, IntPtr pbAttr, nuint cbAttrLen);

		[DllImport(PcscLibrary)]
		private static extern IntPtr pcsc_stringify_error(nint pcscError);

		[DllImport("NCore")]
		private static extern int NBufferCreate(UIntPtr size, out HNObject hBuffer);

		[DllImport("NCore")]
		private static extern int NBufferGetPtr(HNObject hBuffer, out IntPtr value);

		[DllImport("NCore")]
		private static extern int NBufferGetSize(HNObject hBuffer, out UIntPtr value);

		#endregion

		#region Private helpers

		private SCardApi()
		{
		}

		private static Exception Error(int code)
		{
			// (uint) zero-extends the code so it keeps its value when LONG is 64-bit. For example,
			// 0x8010002E is passed as 0x000000008010002E and is not sign-extended.
			string message = Marshal.PtrToStringAnsi(pcsc_stringify_error((nint)(uint)code));
			return new Win32Exception(code, message);
		}

		private static void Check(nint result)
		{
			// Only the low 32 bits are kept for Win32Exception, which matches the 32-bit constants
			// above.
			if (result != 0) throw Error(unchecked((int)result));
		}

		private static Exception Unsupported()
		{
			return Error(ErrorUnsupportedFeature);
		}

		private static byte[] ToMultiString(string[] values)
		{
			// A null or empty list becomes a null array, which is marshalled as a NULL pointer
			// rather than an empty multi-string.
			if (values == null || values.Length == 0) return null;
			// Names are joined by NUL and closed by a double NUL. For example, {"A","B"} becomes
			// "A\0B\0\0", which is 5 bytes.
			return Encoding.UTF8.GetBytes(string.Join("\0", values) + "\0\0");
		}

		/// <summary>
		/// Splits on NUL and drops empty pieces, so the closing double NUL adds no entry. A last
		/// piece without a terminator is still kept. For example, "A\0B\0\0" with length 5 gives
		/// {"A","B"}.
		/// </summary>
		private static string[] FromMultiString(byte[] value, int length)
		{
			var result = new List<string>();
			int start = 0;
			for (int i = 0; i < length; i++)
			{
				if (value[i] != 0) continue;
				if (i > start) result.Add(Encoding.UTF8.GetString(value, start, i - start));
				start = i + 1;
			}
			if (start < length) result.Add(Encoding.UTF8.GetString(value, start, length - start));
			return result.ToArray();
		}

		private static byte[] ToZString(string value)
		{
			// A null value becomes an empty, NUL-terminated string.
			return Encoding.UTF8.GetBytes((value ?? string.Empty) + "\0");
		}

		/// <summary>
		/// Pointer and size of an NBuffer handle; a null handle is an empty buffer.
		/// </summary>
		private static IntPtr GetBuffer(HNObject hBuffer, out nuint size)
		{
			size = 0;
			// A null or invalid handle gives a zero pointer with size 0, so callers pass NULL and
			// 0 to PC/SC.
			if (hBuffer == null || hBuffer.IsInvalid) return IntPtr.Zero;
			IntPtr ptr;
			UIntPtr value;
			NResult.Check(NBufferGetPtr(hBuffer, out ptr));
			NResult.Check(NBufferGetSize(hBuffer, out value));
			size = value;
			return ptr;
		}

		/// <summary>
		/// SCARD_IO_REQUEST: the protocol and the length of the structure, two DWORDs.
		/// </summary>
		private static IntPtr AllocPci(SCardProtocols protocol)
		{
			// There are two fields, each as wide as a pointer, because DWORD is pointer-sized
			// here. On 64-bit this is 16 bytes, and the length field holds 16.
			IntPtr pci = Marshal.AllocHGlobal(2 * IntPtr.Size);
			Marshal.WriteIntPtr(pci, (IntPtr)(long)protocol);
			Marshal.WriteIntPtr(pci, IntPtr.Size, (IntPtr)(2 * IntPtr.Size));
			return pci;
		}

		private static nint Transmit(HSCard hCard, SCardProtocols sendProtocol, IntPtr pSend, nuint sendSize, IntPtr pRecv, ref nuint recvSize)
		{
			IntPtr sendPci = AllocPci(sendProtocol);
			try
			{
				// No receive PCI is passed.
				return SCardTransmit(hCard.DangerousGetHandle(), sendPci, pSend, sendSize, IntPtr.Zero, pRecv, ref recvSize);
			}
			finally
			{
				Marshal.FreeHGlobal(sendPci);
			}
		}

		private static byte[] GetAttrib(HSCard hCard, int tag)
		{
			nuint length = 0;
			// The first call passes a NULL buffer and only asks for the length. The second call
			// fills the buffer, and the array is then trimmed to the length actually written.
			Check(SCardGetAttrib(hCard.DangerousGetHandle(), (nuint)(uint)tag, IntPtr.Zero, ref length));
			byte[] value = new byte[(int)length];
			// The array is pinned so the GC cannot move it while native code writes into it.
			GCHandle pin = GCHandle.Alloc(value, GCHandleType.Pinned);
			try
			{
				Check(SCardGetAttrib(hCard.DangerousGetHandle(), (nuint)(uint)tag, pin.AddrOfPinnedObject(), ref length));
			}
			finally
			{
				pin.Free();
			}
			Array.Resize(ref value, (int)length);
			return value;
		}

		private static int SetAttrib(HSCard hCard, int tag, byte[] value)
		{
			GCHandle pin = GCHandle.Alloc(value, GCHandleType.Pinned);
			try
			{
				Check(SCardSetAttrib(hCard.DangerousGetHandle(), (nuint)(uint)tag, pin.AddrOfPinnedObject(), (nuint)value.Length));
				// Always 0 on success, for NResult.Check. Failures have already thrown.
				return 0;
			}
			finally
			{
				pin.Free();
			}
		}

		private static int Control(HSCard hCard, int controlCode, IntPtr pIn, nuint inSize, IntPtr pOut, nuint outSize, out UIntPtr size)
		{
			nuint returned;
			Check(SCardControl(hCard.DangerousGetHandle(), (nuint)(uint)controlCode, pIn, inSize, pOut, outSize, out returned));
			size = returned;
			return 0;
		}

		private struct Status
		{
			public string[] ReaderNames;
			public SCardState State;
			public SCardProtocols Protocol;
			public byte[] Atr;
		}

		private static Status GetStatus(HSCard hCard)
		{
			// The reader length starts at 0 to ask for its size. The ATR length starts at the
			// buffer capacity.
			nuint readerLength = 0, atrLength = MaxAtrSize;
			nuint state, protocol;
			byte[] atr = new byte[MaxAtrSize];
			Check(SCardStatus(hCard.DangerousGetHandle(), null, ref readerLength, out state, out protocol, atr, ref atrLength));
			byte[] readers = new byte[(int)readerLength];
			// The second call writes the state, protocol and ATR again, so only its values are
			// used.
			Check(SCardStatus(hCard.DangerousGetHandle(), readers, ref readerLength, out state, out protocol, atr, ref atrLength));
			Array.Resize(ref atr, (int)atrLength);
			return new Status { ReaderNames = FromMultiString(readers, (int)readerLength), State = (SCardState)(int)state, Protocol = (SCardProtocols)(int)protocol, Atr = atr };
		}

		internal static bool ReleaseContext(IntPtr hContext)
		{
			// Failure is reported as false and not thrown.
			return SCardReleaseContext(hContext) == 0;
		}

		internal static bool Disconnect(IntPtr hCard, SCardAction disposition)
		{
			return SCardDisconnect(hCard, (nuint)(int)disposition) == 0;
		}

		#endregion

		public static readonly SCardApi Native = new SCardApi();

		#region Context

		public HSCardContext EstablishContext(SCardScope scope)
		{
			IntPtr hContext;
			Check(SCardEstablishContext((nuint)(int)scope, IntPtr.Zero, IntPtr.Zero, out hContext));
			return new HSCardContext(hContext, true);
		}

		public bool IsValidContext(HSCardContext hContext)
		{
			return SCardIsValidContext(hContext.DangerousGetHandle()) == 0;
		}

		public void Cancel(HSCardContext hContext)
		{
			Check(SCardCancel(hContext.DangerousGetHandle()));
		}

		/// <summary>
		/// No reader attached gives an empty list rather than an error.
		/// </summary>
		public string[] ListReaders(HSCardContext hContext, string[] readerGroups)
		{
			byte[] groups = ToMultiString(readerGroups);
			nuint length = 0;
			nint result = SCardListReaders(hContext.DangerousGetHandle(), groups, null, ref length);
			// The no-readers code is mapped to an empty list. It is tested on both calls because
			// readers can disappear between them.
			if (result == unchecked((nint)(uint)ErrorNoReadersAvailable)) return new string[0];
			Check(result);
			byte[] readers = new byte[(int)length];
			result = SCardListReaders(hContext.DangerousGetHandle(), groups, readers, ref length);
			if (result == unchecked((nint)(uint)ErrorNoReadersAvailable)) return new string[0];
			Check(result);
			return FromMultiString(readers, (int)length);
		}

		public string[] ListReaderGroups(HSCardContext hContext)
		{
			nuint length = 0;
			Check(SCardListReaderGroups(hContext.DangerousGetHandle(), null, ref length));
			byte[] groups = new byte[(int)length];
			Check(SCardListReaderGroups(hContext.DangerousGetHandle(), groups, ref length));
			return FromMultiString(groups, (int)length);
		}

		/// <summary>
		/// SCARD_READERSTATE: reader name, user data, current state, event state and ATR length
		/// (pointer-sized each), then the ATR bytes; the array is built by hand and the event
		/// state and ATR are copied back into the reader states.
		/// </summary>
		public void GetStatusChange(HSCardContext hContext, int timeout, SCardReaderState[] readerStates)
		{
			int p = IntPtr.Size;
			// Five pointer-sized fields plus the ATR bytes, rounded up to a multiple of the
			// pointer size. On 64-bit, 40 + 33 = 73 becomes 80. On 32-bit, 20 + 33 = 53 becomes
			// 56.
			int size = (5 * p + MaxAtrSize + p - 1) / p * p;
			IntPtr states = Marshal.AllocHGlobal(size * readerStates.Length);
			var names = new IntPtr[readerStates.Length];
			try
			{
				for (int i = 0; i < readerStates.Length; i++)
				{
					byte[] name = ToZString(readerStates[i].reader);
					names[i] = Marshal.AllocHGlobal(name.Length);
					Marshal.Copy(name, 0, names[i], name.Length);
					IntPtr state = states + i * size;
					// Zeroing the entry makes the user data, event state and ATR fields start at
					// 0.
					for (int j = 0; j < size; j++) Marshal.WriteByte(state, j, 0);
					Marshal.WriteIntPtr(state, names[i]);
					// The current state goes at offset 2p, after the name pointer and the user
					// data.
					Marshal.WriteIntPtr(state, 2 * p, (IntPtr)(int)readerStates[i].currentState);
				}
				// A negative timeout is sent as 0xFFFFFFFF, which is the PC/SC infinite wait.
				Check(SCardGetStatusChange(hContext.DangerousGetHandle(), timeout < 0 ? uint.MaxValue : (nuint)timeout, states, (nuint)readerStates.Length));
				for (int i = 0; i < readerStates.Length; i++)
				{
					IntPtr state = states + i * size;
					readerStates[i].eventState = (SCardStates)(int)(long)Marshal.ReadIntPtr(state, 3 * p);
					// Clamping keeps the copy inside the ATR field of this entry.
					readerStates[i].atrLength = Math.Min((int)(long)Marshal.ReadIntPtr(state, 4 * p), MaxAtrSize);
					readerStates[i].atr = new byte[readerStates[i].atrLength];
					Marshal.Copy(state + 5 * p, readerStates[i].atr, 0, readerStates[i].atrLength);
				}
			}
			finally
			{
				// Entries that were never allocated are still IntPtr.Zero, and FreeHGlobal ignores
				// those. This lets a partial setup be freed safely.
				foreach (IntPtr name in names) Marshal.FreeHGlobal(name);
				Marshal.FreeHGlobal(states);
			}
		}

		public HSCard Connect(HSCardContext hContext, string reader, SCardShare shareMode, SCardProtocols preferredProtocols, out SCardProtocols activeProtocol)
		{
			IntPtr hCard;
			nuint protocol;
			Check(SCardConnect(hContext.DangerousGetHandle(), ToZString(reader), (nuint)(int)shareMode, (nuint)(int)preferredProtocols, out hCard, out protocol));
			activeProtocol = (SCardProtocols)(int)protocol;
			return new HSCard(hCard, true);
		}

		#endregion

		#region Card type database (not offered by PC/SC lite)

		public string[] ListCards(HSCardContext hContext, byte[] atr, Guid[] interfaces) { throw Unsupported(); }

		public Guid[] ListInterfaces(HSCardContext hContext, string card) { throw Unsupported(); }

		public Guid GetProviderId(HSCardContext hContext, string card) { throw Unsupported(); }

		public string GetCardTypeProviderName(HSCardContext hContext, string cardName, SCardProvider provider) { throw Unsupported(); }

		public void SetCardTypeProviderName(HSCardContext hContext, string cardName, SCardProvider provider, string value) { throw Unsupported(); }

		public void IntroduceReaderGroup(HSCardContext hContext, string groupName) { throw Unsupported(); }

		public void ForgetReaderGroup(HSCardContext hContext, string groupName) { throw Unsupported(); }

		public void IntroduceReader(HSCardContext hContext, string readerName, string deviceName) { throw Unsupported(); }

		public void ForgetReader(HSCardContext hContext, string readerName) { throw Unsupported(); }

		public void AddReaderToGroup(HSCardContext hContext, string readerName, string groupName) { throw Unsupported(); }

		public void RemoveReaderFromGroup(HSCardContext hContext, string readerName, string groupName) { throw Unsupported(); }

		public void IntroduceCardType(HSCardContext hContext, string cardName, Guid primaryProvider, Guid[] interfaces, SCardAtrMask atrMask) { throw Unsupported(); }

		public void ForgetCardType(HSCardContext hContext, string cardName) { throw Unsupported(); }

		public void LocateCards(HSCardContext hContext, string[] cards, SCardReaderState[] readerStates) { throw Unsupported(); }

		public void LocateCardsByATR(HSCardContext hContext, SCardAtrMask[] atrMasks, SCardReaderState[] readerStates) { throw Unsupported(); }

		public void CancelTransaction(HSCard hCard) { throw Unsupported(); }

		#endregion

		#region Card

		public SCardProtocols Reconnect(HSCard hCard, SCardShare shareMode, SCardProtocols preferredProtocols, SCardAction initialization)
		{
			nuint protocol;
			Check(SCardReconnect(hCard.DangerousGetHandle(), (nuint)(int)shareMode, (nuint)(int)preferredProtocols, (nuint)(int)initialization, out protocol));
			return (SCardProtocols)(int)protocol;
		}

		public void BeginTransaction(HSCard hCard)
		{
			Check(SCardBeginTransaction(hCard.DangerousGetHandle()));
		}

		public void EndTransaction(HSCard hCard, SCardAction disposition)
		{
			Check(SCardEndTransaction(hCard.DangerousGetHandle(), (nuint)(int)disposition));
		}

		public byte[] GetAtr(HSCard hCard)
		{
			// Each of these getters makes a full SCardStatus round trip, which is two native
			// calls.
			return GetStatus(hCard).Atr;
		}

		public string[] GetReaderNames(HSCard hCard)
		{
			return GetStatus(hCard).ReaderNames;
		}

		public SCardState GetState(HSCard hCard)
		{
			return GetStatus(hCard).State;
		}

		public SCardProtocols GetProtocol(HSCard hCard)
		{
			return GetStatus(hCard).Protocol;
		}

		/// <summary>
		/// The receive protocol information is not returned by PC/SC lite and is left as it is.
		/// </summary>
		public int Transmit(HSCard hCard, SCardIORequest sendPci, Neurotec.IO.NBuffer sendBuffer, SCardIORequest recvPci, Neurotec.IO.NBuffer recvBuffer, out UIntPtr size)
		{
			// sendPci is required because its protocol builds the send PCI. recvPci is not read.
			if (sendPci == null) throw new ArgumentNullException("sendPci");
			nuint sendSize, recvSize;
			IntPtr pSend = GetBuffer(NObject.ToHandle(sendBuffer), out sendSize);
			// recvSize goes in as the receive buffer capacity and comes back as the number of
			// bytes received.
			IntPtr pRecv = GetBuffer(NObject.ToHandle(recvBuffer), out recvSize);
			Check(Transmit(hCard, sendPci.Protocol, pSend, sendSize, pRecv, ref recvSize));
			size = recvSize;
			return 0;
		}

		/// <summary>
		/// Builds the command APDU (ISO/IEC 7816-4): header, then Lc and the data when there is
		/// data, then Le when a response is expected (its buffer size; 256 and 65536 encode as 0).
		/// The extended form has a three-byte Lc (or Le without data) and a two-byte Le. The last
		/// two response bytes are the status word; the rest goes to responseData.
		/// </summary>
		public int TransmitApdu(HSCard hCard, ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, bool isExtended, HNObject hData, HNObject hResponseData, out UIntPtr size, out ApduStatus status)
		{
			nuint dataSize, responseSize;
			IntPtr pData = GetBuffer(hData, out dataSize);
			IntPtr pResponse = GetBuffer(hResponseData, out responseSize);
			int nc = (int)dataSize, ne = (int)responseSize;
			// Lc can be at most 255 in the short form and 65535 in the extended form.
			if (nc > (isExtended ? 65535 : 255)) throw new ArgumentException("Command data is too long", "data");
			// Ne is clamped to the largest encodable value. The byte casts then turn 256 into 00
			// and 65536 into 00 00.
			if (ne > (isExtended ? 65536 : 256)) ne = isExtended ? 65536 : 256;
			var apdu = new List<byte> { (byte)apduClass, (byte)instruction, p1, p2 };
			if (nc > 0)
			{
				// The extended Lc is a zero byte followed by the length in big-endian order. For
				// example, nc = 300 gives 00 01 2C.
				if (isExtended) apdu.AddRange(new byte[] { 0, (byte)(nc >> 8), (byte)nc });
				else apdu.Add((byte)nc);
				byte[] data = new byte[nc];
				Marshal.Copy(pData, data, 0, nc);
				apdu.AddRange(data);
			}
			if (ne > 0)
			{
				if (isExtended)
				{
					// Without data, the extended Le takes the leading zero byte itself and becomes
					// three bytes.
					if (nc == 0) apdu.Add(0);
					apdu.AddRange(new byte[] { (byte)(ne >> 8), (byte)ne });
				}
				else apdu.Add((byte)ne);
			}
			byte[] command = apdu.ToArray();
			// Two extra bytes hold the status word SW1 SW2.
			byte[] response = new byte[ne + 2];
			nuint recvSize = (nuint)response.Length;
			GCHandle commandPin = GCHandle.Alloc(command, GCHandleType.Pinned);
			GCHandle responsePin = GCHandle.Alloc(response, GCHandleType.Pinned);
			try
			{
				// The protocol is read from a fresh status query on every call.
				Check(Transmit(hCard, GetProtocol(hCard), commandPin.AddrOfPinnedObject(), (nuint)command.Length, responsePin.AddrOfPinnedObject(), ref recvSize));
			}
			finally
			{
				commandPin.Free();
				responsePin.Free();
			}
			// Fewer than two received bytes means there is no status word.
			int nr = (int)recvSize - 2;
			if (nr < 0) throw new InvalidOperationException("Response APDU has no status word");
			// nr never exceeds ne, and ne is at most the size of responseData.
			if (nr > 0) Marshal.Copy(response, 0, pResponse, nr);
			// The status word is the last two received bytes.
			status = new ApduStatus(response[nr], response[nr + 1]);
			size = (UIntPtr)(uint)nr;
			return 0;
		}

		public int Control(HSCard hCard, int controlCode, HNObject hInBuffer, HNObject hOutBuffer, out UIntPtr size)
		{
			nuint inSize, outSize;
			IntPtr pIn = GetBuffer(hInBuffer, out inSize);
			IntPtr pOut = GetBuffer(hOutBuffer, out outSize);
			return Control(hCard, controlCode, pIn, inSize, pOut, outSize, out size);
		}

		public int Control(HSCard hCard, int controlCode, int inValue, HNObject hOutBuffer, out UIntPtr size)
		{
			nuint outSize;
			IntPtr pOut = GetBuffer(hOutBuffer, out outSize);
			unsafe
			{
				// Points at the parameter's own storage, so exactly 4 bytes of input are sent.
				return Control(hCard, controlCode, (IntPtr)(&inValue), sizeof(int), pOut, outSize, out size);
			}
		}

		public int Control(HSCard hCard, int controlCode, HNObject hInBuffer, out int outValue)
		{
			nuint inSize;
			IntPtr pIn = GetBuffer(hInBuffer, out inSize);
			UIntPtr size;
			int value = 0;
			unsafe
			{
				// The returned size is ignored. If the driver writes fewer than 4 bytes, the rest
				// of the value stays 0.
				Control(hCard, controlCode, pIn, inSize, (IntPtr)(&value), sizeof(int), out size);
			}
			outValue = value;
			return 0;
		}

		public int Control(HSCard hCard, int controlCode, int inValue, out int outValue)
		{
			UIntPtr size;
			int value = 0;
			unsafe
			{
				Control(hCard, controlCode, (IntPtr)(&inValue), sizeof(int), (IntPtr)(&value), sizeof(int), out size);
			}
			outValue = value;
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, HNObject hAttr, out UIntPtr size)
		{
			nuint attrSize;
			IntPtr pAttr = GetBuffer(hAttr, out attrSize);
			nint result = SCardGetAttrib(hCard.DangerousGetHandle(), (nuint)(uint)tag, pAttr, ref attrSize);
			// With a NULL buffer, an insufficient-buffer result is accepted as a size query, and
			// attrSize returns the needed length.
			if (result != 0 && !(pAttr == IntPtr.Zero && result == unchecked((nint)(uint)ErrorInsufficientBuffer))) Check(result);
			size = attrSize;
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, out HNObject hValue)
		{
			byte[] value = GetAttrib(hCard, tag);
			// The new buffer has exactly the attribute's length.
			NResult.Check(NBufferCreate((UIntPtr)(uint)value.Length, out hValue));
			nuint size;
			IntPtr ptr = GetBuffer(hValue, out size);
			if (value.Length > 0) Marshal.Copy(value, 0, ptr, value.Length);
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, out string value)
		{
			byte[] bytes = GetAttrib(hCard, tag);
			// The string stops at the first NUL. If there is no NUL, all bytes are used.
			int length = Array.IndexOf(bytes, (byte)0);
			value = Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, out string[] value)
		{
			byte[] bytes = GetAttrib(hCard, tag);
			value = FromMultiString(bytes, bytes.Length);
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, out byte value)
		{
			byte[] bytes = GetAttrib(hCard, tag);
			// A missing byte is reported with the PC/SC insufficient-buffer code.
			if (bytes.Length < 1) throw Error(ErrorInsufficientBuffer);
			value = bytes[0];
			return 0;
		}

		public int GetAttrib(HSCard hCard, int tag, out int value)
		{
			byte[] bytes = GetAttrib(hCard, tag);
			if (bytes.Length < 4) throw Error(ErrorInsufficientBuffer);
			// Read in machine byte order, the same order SetAttrib(int) uses to write.
			value = BitConverter.ToInt32(bytes, 0);
			return 0;
		}

		public int SetAttrib(HSCard hCard, int tag, HNObject hAttr)
		{
			nuint size;
			IntPtr ptr = GetBuffer(hAttr, out size);
			Check(SCardSetAttrib(hCard.DangerousGetHandle(), (nuint)(uint)tag, ptr, size));
			return 0;
		}

		public int SetAttrib(HSCard hCard, int tag, string value)
		{
			// ToZString adds the terminating NUL, and null is sent as an empty string.
			return SetAttrib(hCard, tag, ToZString(value));
		}

		public int SetAttrib(HSCard hCard, int tag, string[] value)
		{
			// A null or empty list is sent as a lone double NUL, which is an empty multi-string.
			return SetAttrib(hCard, tag, ToMultiString(value) ?? new byte[] { 0, 0 });
		}

		public int SetAttrib(HSCard hCard, int tag, byte value)
		{
			return SetAttrib(hCard, tag, new byte[] { value });
		}

		public int SetAttrib(HSCard hCard, int tag, int value)
		{
			return SetAttrib(hCard, tag, BitConverter.GetBytes(value));
		}

		#endregion
	}
}
