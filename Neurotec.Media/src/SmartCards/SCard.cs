/*
 * Wraps one open smart-card handle and passes each card operation to SCardApi.Native with that
 * handle: reconnecting, transactions, raw and APDU transmission, reader control codes, and reading
 * or writing reader attributes. A card comes either from SCardManager.Connect, which records the
 * manager as owner, or from a handle the caller already has. The control codes and attribute tags
 * are computed once, at type initialization, by GetCtlCode and GetAttrValue, so callers pass plain
 * ints. Calls that report a byte count run the native result through NResult.Check and convert the
 * count with overflow checking.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Neurotec.Interop;
using Neurotec.IO;

using Neurotec.SmartCards.Interop;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Plain Dispose and finalization release the card with SCardAction.Reset. Disconnect lets the
	/// caller choose the disposition instead.
	/// </summary>
	public sealed class SCard : NDisposable
	{
        #region Private constants

        /// <summary>
        /// Device type that GetCtlCode shifts into bits 16 and up of every control code.
        /// </summary>
        private const int FILE_DEVICE_SMARTCARD = 0x00000031;

        private const int METHOD_BUFFERED = 0;

        /// <summary>
        /// The access and method values are both zero, so they add no bits. Only the device type
        /// and the function number shape each control code.
        /// </summary>
        private const int FILE_ANY_ACCESS = 0;

        #endregion

        #region Public constant

        /// <summary>
        /// Each control code below differs only in its function number shifted left by two. For
        /// example, function 1 gives (0x31 &lt;&lt; 16) | (1 &lt;&lt; 2) = 0x310004.
        /// </summary>
        public static readonly int CtlPower = GetCtlCode(1);

        public static readonly int CtlGetAttribute = GetCtlCode(2);

        public static readonly int CtlSetAttribute = GetCtlCode(3);

        public static readonly int CtlConfiscate = GetCtlCode(4);

        public static readonly int CtlTransmit = GetCtlCode(5);

        public static readonly int CtlEject = GetCtlCode(6);

        public static readonly int CtlSwallow = GetCtlCode(7);

        /// <summary>
        /// The function numbers jump from 7 to 10 and skip 13, so these codes are not consecutive.
        /// </summary>
        public static readonly int CtlIsPresent = GetCtlCode(10);

        public static readonly int CtlIsAbsent = GetCtlCode(11);

        public static readonly int CtlSetProtocol = GetCtlCode(12);

        public static readonly int CtlGetState = GetCtlCode(14);

        public static readonly int CtlGetLastError = GetCtlCode(15);

        public static readonly int CtlGetPerfCntr = GetCtlCode(16);

        public const int AtrLength = 33;

        public const int PAPowerDown = 0;

        public const int PAColdReset = 1;

        public const int PAWarmReset = 2;

        public const int T0HeaderLength = 7;

        public const int T0CmdLength = 5;

        public const int T1PrologueLength = 3;

        public const int T1EpilogueLength = 2;

        public const int T1MaxIfs = 254;

        /// <summary>
        /// Attribute class numbers. GetAttrValue places the class in the high 16 bits of each
        /// attribute tag.
        /// </summary>
        public const int ClassVendorInfo = 1;

        public const int ClassCommunications = 2;

        public const int ClassProtocol = 3;

        public const int ClassPowerMgmt = 4;

        public const int ClassSecurity = 5;

        public const int ClassMechanical = 6;

        public const int ClassVendorDefined = 7;

        public const int ClassIfdProtocol = 8;

        public const int ClassIccState = 9;

        /// <summary>
        /// The Perf and System classes sit at the top of the 15-bit range, well apart from the
        /// numbered classes 1 to 9.
        /// </summary>
        public const int ClassPerf = 0x7ffe;

        public const int ClassSystem = 0x7fff;

        /// <summary>
        /// Worked example: class 1 with tag 0x100 gives (1 &lt;&lt; 16) | 0x100 = 0x10100.
        /// </summary>
        public static readonly int AttrVendorName = GetAttrValue(ClassVendorInfo, 0x100);

        public static readonly int AttrVendorIfdType = GetAttrValue(ClassVendorInfo, 0x101);

        public static readonly int AttrVendorIfdVersion = GetAttrValue(ClassVendorInfo, 0x102);

        public static readonly int AttrVendorIfdSerialNo = GetAttrValue(ClassVendorInfo, 0x103);

        public static readonly int AttrChannelId = GetAttrValue(ClassCommunications, 0x110);

        public static readonly int AttrProtocolTypes = GetAttrValue(ClassProtocol, 0x120);

        public static readonly int AttrDefaultClk = GetAttrValue(ClassProtocol, 0x121);

        public static readonly int AttrMaxClk = GetAttrValue(ClassProtocol, 0x122);

        public static readonly int AttrDefaultDataRate = GetAttrValue(ClassProtocol, 0x123);

        public static readonly int AttrMaxDataRate = GetAttrValue(ClassProtocol, 0x124);

        public static readonly int AttrMaxIfsd = GetAttrValue(ClassProtocol, 0x125);

        public static readonly int AttrPowerMgmtSupport = GetAttrValue(ClassPowerMgmt, 0x131);

        public static readonly int AttrUserToCardAuthDevice = GetAttrValue(ClassSecurity, 0x140);

        public static readonly int AttrUserAuthInputDevice = GetAttrValue(ClassSecurity, 0x142);

        public static readonly int AttrCharacteristics = GetAttrValue(ClassMechanical, 0x150);

        /// <summary>
        /// Class 8 tags run from 0x201 to 0x20c. AttrCurrentProtocolType, for example, is (8
        /// &lt;&lt; 16) | 0x201 = 0x80201.
        /// </summary>
        public static readonly int AttrCurrentProtocolType = GetAttrValue(ClassIfdProtocol, 0x201);

        public static readonly int AttrCurrentClk = GetAttrValue(ClassIfdProtocol, 0x202);

        public static readonly int AttrCurrentF = GetAttrValue(ClassIfdProtocol, 0x203);

        public static readonly int AttrCurrentD = GetAttrValue(ClassIfdProtocol, 0x204);

        public static readonly int AttrCurrentN = GetAttrValue(ClassIfdProtocol, 0x205);

        public static readonly int AttrCurrentW = GetAttrValue(ClassIfdProtocol, 0x206);

        public static readonly int AttrCurrentIfsc = GetAttrValue(ClassIfdProtocol, 0x207);

        public static readonly int AttrCurrentIfsd = GetAttrValue(ClassIfdProtocol, 0x208);

        public static readonly int AttrCurrentBwt = GetAttrValue(ClassIfdProtocol, 0x209);

        public static readonly int AttrCurrentCwt = GetAttrValue(ClassIfdProtocol, 0x20a);

        public static readonly int AttrCurrentEbcEncoding = GetAttrValue(ClassIfdProtocol, 0x20b);

        public static readonly int AttrExtendedBwt = GetAttrValue(ClassIfdProtocol, 0x20c);

        public static readonly int AttrIccPresence = GetAttrValue(ClassIccState, 0x300);

        public static readonly int AttrIccInterfaceStatus = GetAttrValue(ClassIccState, 0x301);

        public static readonly int AttrCurrentIOState = GetAttrValue(ClassIccState, 0x302);

        public static readonly int AttrAtrString = GetAttrValue(ClassIccState, 0x303);

        public static readonly int AttrIccTypePerAtr = GetAttrValue(ClassIccState, 0x304);

        /// <summary>
        /// Vendor-defined tags start at 0xA000 within class 7. AttrEscReset, for example, is (7
        /// &lt;&lt; 16) | 0xA000 = 0x7A000.
        /// </summary>
        public static readonly int AttrEscReset = GetAttrValue(ClassVendorDefined, 0xA000);

        public static readonly int AttrEscCancel = GetAttrValue(ClassVendorDefined, 0xA003);

        public static readonly int AttrEscAuthRequest = GetAttrValue(ClassVendorDefined, 0xA005);

        public static readonly int AttrMaxInput = GetAttrValue(ClassVendorDefined, 0xA007);

        /// <summary>
        /// System-class tags land in the 0x7FFF0000 range. AttrDeviceUnit, for example, is
        /// 0x7FFF0001.
        /// </summary>
        public static readonly int AttrDeviceUnit = GetAttrValue(ClassSystem, 0x0001);

        public static readonly int AttrDeviceInUse = GetAttrValue(ClassSystem, 0x0002);

        public static readonly int AttrDeviceFriendlyName = GetAttrValue(ClassSystem, 0x0005);

        public static readonly int AttrDeviceSystemName = GetAttrValue(ClassSystem, 0x0006);

        public static readonly int AttrSupressT1IfsRequest = GetAttrValue(ClassSystem, 0x0007);

        /// <summary>
        /// Perf-class tags land in the 0x7FFE0000 range. PerfNumTransmissions, for example, is
        /// 0x7FFE0001.
        /// </summary>
        public static readonly int PerfNumTransmissions = GetAttrValue(ClassPerf, 0x0001);

        public static readonly int PerfBytesTransmitted = GetAttrValue(ClassPerf, 0x0002);

        public static readonly int PerfTransmissionTime = GetAttrValue(ClassPerf, 0x0003);

        #endregion

        #region Constructors

        /// <summary>
        /// The native connect runs before the handle-checking constructor. If it returns an invalid
        /// handle, that constructor throws, so _owner is only ever set on a usable card.
        /// </summary>
        internal SCard(SCardManager owner, string reader, SCardShare shareMode, SCardProtocols preferredProtocols, out SCardProtocols activeProtocol)
            : this(SCardApi.Native.Connect(owner.SafeHandle, reader, shareMode, preferredProtocols, out activeProtocol))
        {
            this._owner = owner;
        }

        /// <summary>
        /// Wraps a raw handle and passes ownsHandle to HSCard unchanged. No owner manager is
        /// recorded on this path.
        /// </summary>
        public SCard(IntPtr handle, bool ownsHandle)
            : this(new HSCard(handle, ownsHandle))
        {
        }

        public SCard(HSCard handle)
        {
            // Rejecting null and invalid handles here lets every other member use _handle without
            // further checks.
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

        #region Static methods

        /// <summary>
        /// Packs the device type (bits 16 and up), access (bit 14), function (from bit 2) and
        /// method (bits 0-1) into one int. A function above 0xFFF would spill into the access bits.
        /// </summary>
        public static int GetCtlCode(int function)
        {
            return ((FILE_DEVICE_SMARTCARD << 16) | (FILE_ANY_ACCESS << 14) | (function << 2) | METHOD_BUFFERED);
        }

        /// <summary>
        /// The class goes in the high 16 bits and the tag in the low 16. A tag of 0x10000 or more
        /// would overlap the class bits.
        /// </summary>
        public static int GetAttrValue(int cls, int tag)
        {
            return ((cls << 16) | tag);
        }

        #endregion

        #region Private fields

        private readonly HSCard _handle;

        /// <summary>
        /// Holds a reference to the manager that opened this card, keeping it reachable while the
        /// card is open. It is cleared on dispose.
        /// </summary>
        private SCardManager _owner;

        #endregion

        #region Private methods

        /// <summary>
        /// When disposing is true, the handle is released with the given disposition. GC.KeepAlive
        /// keeps the owner reachable until after that release, so the manager's context cannot be
        /// collected first. On the finalizer path, only the owner link is dropped.
        /// </summary>
        private void Dispose(SCardAction disposition, bool disposing)
        {
            if (disposing)
            {
                _handle.Dispose(disposition);
                GC.KeepAlive(_owner);
            }
            _owner = null;
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // Reset is the disposition used when the caller has not chosen one through Disconnect.
            Dispose(SCardAction.Reset, disposing);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Keeps the same handle and returns the protocol that is active after reconnecting.
        /// </summary>
        public SCardProtocols Reconnect(SCardShare shareMode, SCardProtocols preferredProtocols, SCardAction initialization)
        {
            return SCardApi.Native.Reconnect(SafeHandle, shareMode, preferredProtocols, initialization);
        }

        public void Disconnect(SCardAction disposition)
        {
            // Runs the same release path as Dispose, but with the caller's disposition.
            // SuppressFinalize then stops a second release pass through finalization.
            Dispose(disposition, true);
            GC.SuppressFinalize(this);
        }

        public void BeginTransaction()
        {
            SCardApi.Native.BeginTransaction(SafeHandle);
        }

        public void EndTransaction(SCardAction disposition)
        {
            SCardApi.Native.EndTransaction(SafeHandle, disposition);
        }

        public void CancelTransaction()
        {
            SCardApi.Native.CancelTransaction(SafeHandle);
        }

        public byte[] GetAtr()
        {
            return SCardApi.Native.GetAtr(SafeHandle);
        }

        public string[] GetReaderNames()
        {
            return SCardApi.Native.GetReaderNames(SafeHandle);
        }

        public int Transmit(SCardIORequest sendPci, NBuffer sendBuffer, NBuffer recvBuffer)
        {
            // Same as the four-argument overload, with no receive PCI.
            return Transmit(sendPci, sendBuffer, null, recvBuffer);
        }

        public int Transmit(SCardIORequest sendPci, NBuffer sendBuffer, SCardIORequest recvPci, NBuffer recvBuffer)
        {
            // The native layer reports the received byte count as a UIntPtr.
            UIntPtr rsSize;
            NResult.Check(SCardApi.Native.Transmit(SafeHandle, sendPci, sendBuffer, recvPci, recvBuffer, out rsSize));
            // The checked conversion throws OverflowException for a count above int.MaxValue
            // instead of returning a negative number.
            return checked((int)(uint)rsSize);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, NBuffer data, NBuffer responseData, out int nr)
        {
            // Picks extended mode when data exceeds 255 bytes or the response buffer exceeds 256
            // bytes, the short-APDU limits. For example, 300 data bytes select extended mode,
            // while 255 bytes with a 256-byte response stay short.
            return TransmitApdu(apduClass, instruction, p1, p2, (data != null && data.Size > 255) || (responseData != null && responseData.Size > 256), data, responseData, out nr);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, bool isExtended, NBuffer data)
        {
            int nr;
            return TransmitApdu(apduClass, instruction, p1, p2, isExtended, data, null, out nr);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, NBuffer data)
        {
            // Only the data size decides here: 256 data bytes select extended mode, 255 do not.
            return TransmitApdu(apduClass, instruction, p1, p2, data != null && data.Size > 255, data);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, bool isExtended, NBuffer responseData, out int nr)
        {
            return TransmitApdu(apduClass, instruction, p1, p2, isExtended, null, responseData, out nr);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, NBuffer responseData, out int nr)
        {
            // Only the response buffer size decides here: 256 bytes stay short, 257 select
            // extended mode.
            return TransmitApdu(apduClass, instruction, p1, p2, responseData != null && responseData.Size > 256, null, responseData, out nr);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2)
        {
            int nr;
            // With no data and no response buffer, the APDU is sent in short form and the byte
            // count is thrown away.
            return TransmitApdu(apduClass, instruction, p1, p2, false, null, null, out nr);
        }

        public ApduStatus TransmitApdu(ApduClass apduClass, ApduInstruction instruction, byte p1, byte p2, bool isExtended, NBuffer data, NBuffer responseData, out int nr)
        {
            ApduStatus apduStatus;
            UIntPtr rsSize;
            // NResult.Check covers only the native call's return code. The APDU status is returned
            // separately and is not checked here.
            NResult.Check(SCardApi.Native.TransmitApdu(SafeHandle, apduClass, instruction, p1, p2, isExtended, NObject.ToHandle(data), NObject.ToHandle(responseData), out rsSize, out apduStatus));
            // nr is the response byte count reported by the native call, converted with the same
            // overflow check as Transmit.
            nr = checked((int)(uint)rsSize);
            return apduStatus;
        }

        public void Control(int controlCode)
        {
            // Sends no input, passes no output buffer and discards the returned count.
            Control(controlCode, null, null);
        }

        public int Control(int controlCode, NBuffer inBuffer)
        {
            return Control(controlCode, inBuffer, null);
        }

        public int Control(int controlCode, NBuffer inBuffer, NBuffer outBuffer)
        {
            UIntPtr rsSize;
            // Returns how many bytes the native call reports in outBuffer.
            NResult.Check(SCardApi.Native.Control(SafeHandle, controlCode, NObject.ToHandle(inBuffer), NObject.ToHandle(outBuffer), out rsSize));
            return checked((int)(uint)rsSize);
        }

        public void Control(int controlCode, int inValue)
        {
            Control(controlCode, inValue, null);
        }

        /// <summary>
        /// Passes a single int as the control input instead of a buffer.
        /// </summary>
        public int Control(int controlCode, int inValue, NBuffer outBuffer)
        {
            UIntPtr rsSize;
            NResult.Check(SCardApi.Native.Control(SafeHandle, controlCode, inValue, NObject.ToHandle(outBuffer), out rsSize));
            return checked((int)(uint)rsSize);
        }

        /// <summary>
        /// The ControlAsDWord variants read the reply as one int instead of filling a buffer.
        /// </summary>
        public int ControlAsDWord(int controlCode)
        {
            return ControlAsDWord(controlCode, null);
        }

        public int ControlAsDWord(int controlCode, NBuffer inBuffer)
        {
            int outValue;
            NResult.Check(SCardApi.Native.Control(SafeHandle, controlCode, NObject.ToHandle(inBuffer), out outValue));
            return outValue;
        }

        public int ControlAsDWord(int controlCode, int inValue)
        {
            int outValue;
            NResult.Check(SCardApi.Native.Control(SafeHandle, controlCode, inValue, out outValue));
            return outValue;
        }

        /// <summary>
        /// Fills the caller's buffer and returns the attribute length reported by the native call.
        /// </summary>
        public int GetReaderCapabilities(int tag, NBuffer attr)
        {
            UIntPtr rsSize;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, NObject.ToHandle(attr), out rsSize));
            return checked((int)(uint)rsSize);
        }

        /// <summary>
        /// The native side creates the buffer object here, rather than filling the caller's buffer.
        /// </summary>
        public NBuffer GetReaderCapabilities(int tag)
        {
            HNObject handle;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, out handle));
            try
            {
                return NObject.FromHandle<NBuffer>(handle);
            }
            catch
            {
                handle.Dispose();
                throw;
            }
        }

        public string GetReaderCapabilitiesAsString(int tag)
        {
            string value;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, out value));
            return value;
        }

        public string[] GetReaderCapabilitiesAsStringArray(int tag)
        {
            string[] value;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, out value));
            return value;
        }

        public byte GetReaderCapabilitiesAsByte(int tag)
        {
            byte value;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, out value));
            return value;
        }

        public int GetReaderCapabilitiesAsDWord(int tag)
        {
            int value;
            NResult.Check(SCardApi.Native.GetAttrib(SafeHandle, tag, out value));
            return value;
        }

        public void SetReaderCapabilities(int tag)
        {
            // The cast picks the NBuffer overload, since a bare null would match the string and
            // string[] overloads as well.
            SetReaderCapabilities(tag, (NBuffer)null);
        }

        public void SetReaderCapabilities(int tag, NBuffer attr)
        {
            NResult.Check(SCardApi.Native.SetAttrib(SafeHandle, tag, NObject.ToHandle(attr)));
        }

        public void SetReaderCapabilities(int tag, string value)
        {
            NResult.Check(SCardApi.Native.SetAttrib(SafeHandle, tag, value));
        }

        public void SetReaderCapabilities(int tag, string[] value)
        {
            NResult.Check(SCardApi.Native.SetAttrib(SafeHandle, tag, value));
        }

        public void SetReaderCapabilities(int tag, byte value)
        {
            NResult.Check(SCardApi.Native.SetAttrib(SafeHandle, tag, value));
        }

        public void SetReaderCapabilities(int tag, int value)
        {
            NResult.Check(SCardApi.Native.SetAttrib(SafeHandle, tag, value));
        }

        #endregion

        #region Public properties

        public override bool IsDisposed
        {
            // Also reports disposed when the handle is missing, closed or invalid, for example
            // after Disconnect.
            get { return base.IsDisposed || _handle == null || _handle.IsClosed || _handle.IsInvalid; }
        }

        public HSCard SafeHandle
        {
            get { return _handle; }
        }

        public SCardState State
        {
            // Queried from the native layer on every read, never cached.
            get { return SCardApi.Native.GetState(SafeHandle); }
        }

        public SCardProtocols Protocol
        {
            get { return SCardApi.Native.GetProtocol(SafeHandle); }
        }

        #endregion
	}
}
