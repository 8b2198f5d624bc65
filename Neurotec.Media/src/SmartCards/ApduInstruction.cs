/*
 * Wraps a single APDU instruction byte as an immutable value type and supplies named instances for
 * the instruction codes listed below. Each named instance is built by the explicit byte cast, so
 * it holds exactly the byte written beside it and compares equal to any ApduInstruction made from
 * that byte. Equality, hashing and conversions use the byte directly. Validity, whether the
 * command data is BER-TLV encoded, and text formatting are computed by native NMedia functions.
 * The static constructor registers the struct's native type in NTypeMap.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.SmartCards
{
	[Serializable]
	public struct ApduInstruction : IFormattable, IEquatable<ApduInstruction>
	{
		/// <summary>
		/// Static field initializers run before the static constructor body, so all these instances
		/// exist before NTypeMap registration. Building them only stores a byte and needs no native
		/// call.
		/// </summary>
		public static readonly ApduInstruction DeactivateFile = (ApduInstruction)0x04;
		public static readonly ApduInstruction DeactivateRecord = (ApduInstruction)0x06;
		public static readonly ApduInstruction AactivateRecord = (ApduInstruction)0x08;
		public static readonly ApduInstruction EraseRecord = (ApduInstruction)0x0C;
		public static readonly ApduInstruction EraseBinary = (ApduInstruction)0x0E;
		/// <summary>
		/// Every name ending in BerTlv is its plain partner's code plus one, for example
		/// EraseBinary 0x0E and EraseBinaryBerTlv 0x0F, or Verify 0x20 and VerifyBerTlv 0x21.
		/// </summary>
		public static readonly ApduInstruction EraseBinaryBerTlv = (ApduInstruction)0x0F;
		public static readonly ApduInstruction PerformScqlOperation = (ApduInstruction)0x10;
		public static readonly ApduInstruction PerformTransactionOperation = (ApduInstruction)0x12;
		public static readonly ApduInstruction PerformUserOperation = (ApduInstruction)0x14;
		public static readonly ApduInstruction Verify = (ApduInstruction)0x20;
		public static readonly ApduInstruction VerifyBerTlv = (ApduInstruction)0x21;
		public static readonly ApduInstruction ManageSecurityEnvironment = (ApduInstruction)0x22;
		public static readonly ApduInstruction ChangeReferenceData = (ApduInstruction)0x24;
		public static readonly ApduInstruction ChangeReferenceDataBerTlv = (ApduInstruction)0x25;
		public static readonly ApduInstruction DisableVerificationRequirement = (ApduInstruction)0x26;
		public static readonly ApduInstruction EnableVerificationRequirement = (ApduInstruction)0x28;
		public static readonly ApduInstruction PerformSecurityOperation = (ApduInstruction)0x2A;
		public static readonly ApduInstruction PerformSecurityOperationBerTlv = (ApduInstruction)0x2B;
		public static readonly ApduInstruction ResetRetryCounter = (ApduInstruction)0x2C;
		public static readonly ApduInstruction ResetRetryCounterBerTlv = (ApduInstruction)0x2D;
		public static readonly ApduInstruction PerformBiometricOperation = (ApduInstruction)0x2E;
		public static readonly ApduInstruction PerformBiometricOperationBerTlv = (ApduInstruction)0x2F;
		/// <summary>
		/// Some entries have no BerTlv-named partner, such as Compare, ManageChannel, GetChallenge
		/// and ManageData. Select 0xA4 and SelectData 0xA5 are adjacent values, but the second name
		/// does not end in BerTlv.
		/// </summary>
		public static readonly ApduInstruction Compare = (ApduInstruction)0x33;
		public static readonly ApduInstruction GetAttribute = (ApduInstruction)0x34;
		public static readonly ApduInstruction GetAttributeBerTlv = (ApduInstruction)0x35;
		public static readonly ApduInstruction ApplicationManagementRequest = (ApduInstruction)0x40;
		public static readonly ApduInstruction ApplicationManagementRequestBerTlv = (ApduInstruction)0x41;
		public static readonly ApduInstruction ActivateFile = (ApduInstruction)0x44;
		public static readonly ApduInstruction GenerateAsymmetricKeyPair = (ApduInstruction)0x46;
		public static readonly ApduInstruction GenerateAsymmetricKeyPairBerTlv = (ApduInstruction)0x47;
		/// <summary>
		/// ManageChannel stands alone between the 0x4x codes and the authentication codes, with no
		/// paired value.
		/// </summary>
		public static readonly ApduInstruction ManageChannel = (ApduInstruction)0x70;
		public static readonly ApduInstruction ExternalAuthenticate = (ApduInstruction)0x82;
		public static readonly ApduInstruction GetChallenge = (ApduInstruction)0x84;
		public static readonly ApduInstruction GeneralAuthenticate = (ApduInstruction)0x86;
		public static readonly ApduInstruction GeneralAuthenticateBerTlv = (ApduInstruction)0x87;
		public static readonly ApduInstruction InternalAuthenticate = (ApduInstruction)0x88;
		public static readonly ApduInstruction SearchBinary = (ApduInstruction)0xA0;
		public static readonly ApduInstruction SearchBinaryBerTlv = (ApduInstruction)0xA1;
		public static readonly ApduInstruction SearchRecord = (ApduInstruction)0xA2;
		public static readonly ApduInstruction Select = (ApduInstruction)0xA4;
		public static readonly ApduInstruction SelectData = (ApduInstruction)0xA5;
		/// <summary>
		/// ReadBinary 0xB0, ReadBinaryBerTlv 0xB1, ReadRecord 0xB2 and ReadRecordBerTlv 0xB3 show
		/// two plain/BerTlv pairs sitting back to back.
		/// </summary>
		public static readonly ApduInstruction ReadBinary = (ApduInstruction)0xB0;
		public static readonly ApduInstruction ReadBinaryBerTlv = (ApduInstruction)0xB1;
		public static readonly ApduInstruction ReadRecord = (ApduInstruction)0xB2;
		public static readonly ApduInstruction ReadRecordBerTlv = (ApduInstruction)0xB3;
		public static readonly ApduInstruction GetResponse = (ApduInstruction)0xC0;
		public static readonly ApduInstruction Envelope = (ApduInstruction)0xC2;
		public static readonly ApduInstruction EnvelopeBerTlv = (ApduInstruction)0xC3;
		public static readonly ApduInstruction GetData = (ApduInstruction)0xCA;
		public static readonly ApduInstruction GetDataBerTlv = (ApduInstruction)0xCB;
		public static readonly ApduInstruction GetNextData = (ApduInstruction)0xCC;
		public static readonly ApduInstruction GetNextDataBerTlv = (ApduInstruction)0xCD;
		public static readonly ApduInstruction ManageData = (ApduInstruction)0xCF;
		public static readonly ApduInstruction WriteBinary = (ApduInstruction)0xD0;
		public static readonly ApduInstruction WriteBinaryBerTlv = (ApduInstruction)0xD1;
		public static readonly ApduInstruction WriteRecord = (ApduInstruction)0xD2;
		public static readonly ApduInstruction UpdateBinary = (ApduInstruction)0xD6;
		public static readonly ApduInstruction UpdateBinaryBerTlv = (ApduInstruction)0xD7;
		public static readonly ApduInstruction PutNextData = (ApduInstruction)0xD8;
		public static readonly ApduInstruction PutNextDataBerTlv = (ApduInstruction)0xD9;
		public static readonly ApduInstruction PutData = (ApduInstruction)0xDA;
		public static readonly ApduInstruction PutDataBerTlv = (ApduInstruction)0xDB;
		public static readonly ApduInstruction UpdateRecord = (ApduInstruction)0xDC;
		public static readonly ApduInstruction UpdateRecordBerTlv = (ApduInstruction)0xDD;
		public static readonly ApduInstruction UpdateData = (ApduInstruction)0xDE;
		public static readonly ApduInstruction UpdateDataBerTlv = (ApduInstruction)0xDF;
		/// <summary>
		/// CreateFile through TerminateEF step by two with no BerTlv partners, for example
		/// CreateFile 0xE0 and AppendRecord 0xE2.
		/// </summary>
		public static readonly ApduInstruction CreateFile = (ApduInstruction)0xE0;
		public static readonly ApduInstruction AppendRecord = (ApduInstruction)0xE2;
		public static readonly ApduInstruction DeleteFile = (ApduInstruction)0xE4;
		public static readonly ApduInstruction TerminateDF = (ApduInstruction)0xE6;
		public static readonly ApduInstruction TerminateEF = (ApduInstruction)0xE8;
		public static readonly ApduInstruction LoadApplication = (ApduInstruction)0xEA;
		public static readonly ApduInstruction LoadApplicationBerTlv = (ApduInstruction)0xEB;
		public static readonly ApduInstruction DeleteData = (ApduInstruction)0xEE;
		/// <summary>
		/// The list is not in strict numeric order: DeleteData 0xEE comes before RemoveApplication
		/// 0xEC. Search by value rather than by position when looking for a code.
		/// </summary>
		public static readonly ApduInstruction RemoveApplication = (ApduInstruction)0xEC;
		public static readonly ApduInstruction RemoveApplicationBerTlv = (ApduInstruction)0xED;
		/// <summary>
		/// The named set does not limit what can be wrapped. Any other byte can still come in
		/// through the cast or the constructor, and only IsValid tells whether native code accepts
		/// it.
		/// </summary>
		public static readonly ApduInstruction TerminateCardUsage = (ApduInstruction)0xFE;

		/// <summary>
		/// Sole state. default(ApduInstruction) holds 0, which matches none of the named instances,
		/// since the lowest named code is 0x04.
		/// </summary>
		private readonly byte _value;

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int ApduInstructionTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern bool ApduInstructionIsValid(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduInstructionIsDataBerTlvEncoded(byte value);

		[DllImport("NMedia")]
		private static extern int ApduInstructionToStringN(byte value, HNString hFormat, out HNString hValue);

		/// <summary>
		/// Registers this struct's native type in NTypeMap so NativeType and native values map to
		/// ApduInstruction.
		/// </summary>
		static ApduInstruction()
		{
			NTypeMap.Add(ApduInstructionTypeOf, typeof(ApduInstruction));
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(ApduInstructionTypeOf, true); }
		}

		#endregion

		#region Public static operators

		public static explicit operator byte(ApduInstruction value)
		{
			return value._value;
		}

		/// <summary>
		/// No validation is done; unnamed and invalid bytes are wrapped as they are.
		/// </summary>
		public static explicit operator ApduInstruction(byte value)
		{
			return new ApduInstruction(value);
		}

		/// <summary>
		/// Compares raw bytes, so a named instance equals one cast from the same byte. For example,
		/// ApduInstruction.Select == (ApduInstruction)0xA4 is true.
		/// </summary>
		public static bool operator ==(ApduInstruction v1, ApduInstruction v2)
		{
			return v1._value == v2._value;
		}

		public static bool operator !=(ApduInstruction v1, ApduInstruction v2)
		{
			return v1._value != v2._value;
		}

		#endregion

		public ApduInstruction(byte value)
		{
			_value = value;
		}

		#region Public methods

		public override bool Equals(object obj)
		{
			if (obj is ApduInstruction)
			{
				var value = (ApduInstruction)obj;
				return _value == value._value;
			}
			return false;
		}

		/// <summary>
		/// Uses the byte's own hash, which agrees with the equality members, so equal instructions
		/// always hash alike as dictionary keys.
		/// </summary>
		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return ToString(null);
		}

		/// <summary>
		/// The format wrapper is disposed right after the native call, and the returned native
		/// string handle is disposed after conversion to a managed string. ToString() passes null
		/// as the format.
		/// </summary>
		public string ToString(string format)
		{
			HNString hValue;
			using (var hFormat = new NStringWrapper(format))
			{
				NResult.Check(ApduInstructionToStringN(_value, hFormat, out hValue));
			}
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// Decided natively from the byte alone; nothing is cached.
		/// </summary>
		public bool IsValid
		{
			get { return ApduInstructionIsValid(_value); }
		}

		/// <summary>
		/// Answered natively for any byte, named or not. The two members of a pair such as
		/// ReadBinary and ReadBinaryBerTlv differ by one and are each asked separately.
		/// </summary>
		public bool IsDataBerTlvEncoded
		{
			get { return ApduInstructionIsDataBerTlvEncoded(_value); }
		}

		#endregion

		#region IFormattable Members

		/// <summary>
		/// Forwards only the format to ToString(string); formatProvider is not passed on.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion

		#region IEquatable<ApduInstruction> Members

		public bool Equals(ApduInstruction other)
		{
			return _value == other._value;
		}

		#endregion
	}
}
