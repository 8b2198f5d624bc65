/*
 * Wraps a native record object from the NBiometrics library, exposing its transaction header
 * fields as .NET properties and offering static charset lookups. Each getter or setter calls one
 * P/Invoke entry point with the record's SafeHandle and passes the returned status code to
 * NResult.Check before any out value is used. Strings cross the boundary as HNString handles or
 * NStringWrapper objects that are disposed as soon as the call returns. Struct-valued fields go
 * through native mirror structs that are created, converted and disposed inside try/finally
 * blocks. Two nested collections, built once in the constructor, expose the record's charset and
 * application-profile lists through the same handle.
 */
using System;
using System.Runtime.InteropServices;

using Neurotec.Collections;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Sealed, with only a private constructor, so instances come from the factory that the static
	/// constructor registers.
	/// </summary>
	public sealed class ANType1Record : ANAsciiRecord
	{
		/// <summary>
		/// Field numbers, consecutive from 2 through 18. They are plain constants, and no member of
		/// this class reads them.
		/// </summary>
		public const int FieldVer = 2;
		public const int FieldCnt = 3;
		public const int FieldTot = 4;
		public const int FieldDat = 5;
		public const int FieldPry = 6;
		public const int FieldDai = 7;
		public const int FieldOri = 8;
		public const int FieldTcn = 9;
		public const int FieldTcr = 10;
		public const int FieldNsr = 11;
		public const int FieldNtr = 12;
		public const int FieldDom = 13;
		public const int FieldGmt = 14;
		public const int FieldDcs = 15;
		public const int FieldAps = 16;
		public const int FieldAnm = 17;
		public const int FieldGns = 18;
		/// <summary>
		/// Charset index constants. CharsetUnicode and CharsetUtf16 share the value 2, so both
		/// names denote one index. The span from CharsetUserDefinedFrom to CharsetUserDefinedTo
		/// covers 128 through 999.
		/// </summary>
		public const int CharsetAscii = 0;
		public const int CharsetLatin = 1;
		public const int CharsetUnicode = 2;
		public const int CharsetUtf16 = 2;
		public const int CharsetUtf8 = 3;
		public const int CharsetUtf32 = 4;
		public const int CharsetUserDefinedFrom = 128;
		public const int CharsetUserDefinedTo = 999;
		/// <summary>
		/// Resolution bounds typed uint to match NativeScanningResolution and
		/// NominalTransmittingResolution. No property in this class compares a value against them,
		/// so a caller that wants these limits must apply them itself.
		/// </summary>
		public const uint MaxResolution = 99990;
		public const uint MaxResolutionV4 = 999990;
		public const uint MinResolutionV5 = 19300;
		public const uint MinScanningResolution = 19690;
		public const uint MinNativeScanningResolution = 19490;
		public const uint MinNativeScanningResolutionV5 = 19300;
		public const uint MaxNativeScanningResolutionV50 = 38570;
		public const uint MinNominalResolutionV5 = 19300;
		public const uint MaxNominalResolutionV5 = 20080;
		public const uint MinLowTransmittingResolution = 9740;
		public const uint MaxLowTransmittingResolution = 10340;
		public const uint MinHighTransmittingResolution = 19490;
		public const uint MaxHighTransmittingResolution = 20670;
		/// <summary>
		/// Length bounds for transaction type text: the V4 pair allows lengths 3 to 4 and the V5
		/// pair allows 1 to 16. TransactionType's setter does not consult them.
		/// </summary>
		public const int MinTransactionTypeLengthV4 = 3;
		public const int MaxTransactionTypeLengthV4 = 4;
		public const int MinTransactionTypeLengthV5 = 1;
		public const int MaxTransactionTypeLengthV5 = 16;
		public const int MaxCharsetEncodingCountV5 = 1;
		/// <summary>
		/// Priority ceilings, 4 and 9. The Priority property passes its value to the native setter
		/// without comparing it to either constant.
		/// </summary>
		public const int MaxPriority = 4;
		public const int MaxPriorityV3 = 9;
		public const int MaxApplicationProfileCount = 99;
		/// <summary>
		/// The four Unknown constants hold the same literal text.
		/// </summary>
		public const string UnknownTypeOfTransaction = "Not specified";
		public const string UnknownDestinationAgency = "Not specified";
		public const string UnknownOriginatingAgency = "Not specified";
		public const string UnknownTransactionControl = "Not specified";
		/// <summary>
		/// Both collections are created once in the constructor and bound to this record. Charsets
		/// and ApplicationProfiles therefore return the same instance on every read.
		/// </summary>
		private readonly CharsetCollection _charsets;
		private readonly ApplicationProfileCollection _applicationProfiles;

		/// <summary>
		/// Each import returns an int status code. Within this class those codes go to
		/// NResult.Check before any out value is read, except in the collection hooks, which hand
		/// the code back to their base class.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordTypeOf")]
		private static extern int ANType1RecordTypeOf(out HNObject hValue);

		/// <summary>
		/// Called twice by GetStandardCharsetIndexes: first with IntPtr.Zero and length 0, then
		/// with a real buffer and its length.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetStandardCharsetIndexes")]
		private static extern int ANType1RecordGetStandardCharsetIndexes(NVersion version, IntPtr value, int valueLength);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordIsCharsetKnown")]
		private static extern int ANType1RecordIsCharsetKnown(NVersion version, int charsetIndex, out bool value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordIsCharsetStandard")]
		private static extern int ANType1RecordIsCharsetStandard(NVersion version, int charsetIndex, out bool value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordIsCharsetUserDefined")]
		private static extern int ANType1RecordIsCharsetUserDefined(NVersion version, int charsetIndex, out bool value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetStandardCharsetNameN")]
		private static extern int ANType1RecordGetStandardCharsetNameN(NVersion version, int charsetIndex, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetStandardCharsetDescriptionN")]
		private static extern int ANType1RecordGetStandardCharsetDescriptionN(NVersion version, int charsetIndex, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetStandardCharsetIndexByNameN")]
		private static extern int ANType1RecordGetStandardCharsetIndexByNameN(NVersion version, HNString hName, out int value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetTransactionTypeN")]
		private static extern int ANType1RecordGetTransactionTypeN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetTransactionTypeN")]
		private static extern int ANType1RecordSetTransactionTypeN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetDate")]
		private static extern int ANType1RecordGetDate(HNObject hRecord, out long value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetDate")]
		private static extern int ANType1RecordSetDate(HNObject hRecord, long value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetPriority")]
		private static extern int ANType1RecordGetPriority(HNObject hRecord, out int value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetPriority")]
		private static extern int ANType1RecordSetPriority(HNObject hRecord, int value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetDestinationAgencyN")]
		private static extern int ANType1RecordGetDestinationAgencyN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetDestinationAgencyN")]
		private static extern int ANType1RecordSetDestinationAgencyN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetOriginatingAgencyN")]
		private static extern int ANType1RecordGetOriginatingAgencyN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetOriginatingAgencyN")]
		private static extern int ANType1RecordSetOriginatingAgencyN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetTransactionControlN")]
		private static extern int ANType1RecordGetTransactionControlN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetTransactionControlN")]
		private static extern int ANType1RecordSetTransactionControlN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetTransactionControlReferenceN")]
		private static extern int ANType1RecordGetTransactionControlReferenceN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetTransactionControlReferenceN")]
		private static extern int ANType1RecordSetTransactionControlReferenceN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetNativeScanningResolution")]
		private static extern int ANType1RecordGetNativeScanningResolution(HNObject hRecord, out uint value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetNativeScanningResolution")]
		private static extern int ANType1RecordSetNativeScanningResolution(HNObject hRecord, uint value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetNativeScanningResolutionPpi")]
		private static extern int ANType1RecordSetNativeScanningResolutionPpi(HNObject hRecord, float value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetNominalTransmittingResolution")]
		private static extern int ANType1RecordGetNominalTransmittingResolution(HNObject hRecord, out uint value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetNominalTransmittingResolution")]
		private static extern int ANType1RecordSetNominalTransmittingResolution(HNObject hRecord, uint value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetNominalTransmittingResolutionPpi")]
		private static extern int ANType1RecordSetNominalTransmittingResolutionPpi(HNObject hRecord, float value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetDomain")]
		private static extern int ANType1RecordGetDomain(HNObject hRecord, out Neurotec.Biometrics.Standards.Interop.ANDomain_ value, out bool hasValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetDomainNameN")]
		private static extern int ANType1RecordGetDomainNameN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetDomainVersionN")]
		private static extern int ANType1RecordGetDomainVersionN(HNObject hRecord, out HNString hValue);

		/// <summary>
		/// Two overloads bind one entry point. The ref form sends a filled struct, and the IntPtr
		/// form lets the Domain setter pass IntPtr.Zero when the value is null.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetDomainEx")]
		private static extern int ANType1RecordSetDomainEx(HNObject hRecord, [In] ref Neurotec.Biometrics.Standards.Interop.ANDomain_ value);
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetDomainEx")]
		private static extern int ANType1RecordSetDomainEx(HNObject hRecord, IntPtr pValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetDomainN")]
		private static extern int ANType1RecordSetDomainN(HNObject hRecord, HNString hName, HNString hVersion);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetGmt")]
		private static extern int ANType1RecordGetGmt(HNObject hRecord, out long value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetGmt")]
		private static extern int ANType1RecordSetGmt(HNObject hRecord, long value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetAgencyNames")]
		private static extern int ANType1RecordGetAgencyNames(HNObject hRecord, out Neurotec.Biometrics.Standards.Interop.ANAgencyNames_ value, out bool hasValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetAgencyNamesDestinationAgencyN")]
		private static extern int ANType1RecordGetAgencyNamesDestinationAgencyN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetAgencyNamesOriginatingAgencyN")]
		private static extern int ANType1RecordGetAgencyNamesOriginatingAgencyN(HNObject hRecord, out HNString hValue);

		/// <summary>
		/// Same overload pair as for the domain: the AgencyNames setter uses the IntPtr form to
		/// send IntPtr.Zero for null.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetAgencyNamesEx")]
		private static extern int ANType1RecordSetAgencyNamesEx(HNObject hRecord, [In] ref Neurotec.Biometrics.Standards.Interop.ANAgencyNames_ value);
		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetAgencyNamesEx")]
		private static extern int ANType1RecordSetAgencyNamesEx(HNObject hRecord, IntPtr pValue);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetAgencyNamesN")]
		private static extern int ANType1RecordSetAgencyNamesN(HNObject hRecord, HNString hDestinationAgency, HNString hOriginatingAgency);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetGeographicNameSet")]
		private static extern int ANType1RecordGetGeographicNameSet(HNObject hRecord, out ANCountryCodeSet value);

		[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetGeographicNameSet")]
		private static extern int ANType1RecordSetGeographicNameSet(HNObject hRecord, ANCountryCodeSet pValue);

		/// <summary>
		/// Registers the native type getter, the managed type and a factory lambda that wraps a
		/// handle in a new record, listing ANCharset, ANDomain and ANAgencyNames alongside. As a
		/// static constructor, it runs once before the class is first used.
		/// </summary>
		static ANType1Record()
		{
			NTypeMap.Add(ANType1RecordTypeOf, typeof(ANType1Record), h => new ANType1Record(h), typeof(ANCharset), typeof(ANDomain), typeof(ANAgencyNames));
		}

		public static NType NativeType
		{
			get
			{
				// Resolves the type object through the same TypeOf import that the static
				// constructor registers.
				return NObject.GetObject<NType>(ANType1RecordTypeOf, true);
			}
		}

		/// <summary>
		/// Returns the standard charset indexes for a version in two native calls: the first sizes
		/// the buffer and the second fills it.
		/// </summary>
		public static int[] GetStandardCharsetIndexes(NVersion version)
		{
			// The checked result of the sizing call, made with a zero pointer and zero length,
			// becomes the element count of the temporary buffer.
			using (var value = new ValueTypeArray<int>(NResult.Check(ANType1RecordGetStandardCharsetIndexes(version, IntPtr.Zero, 0))))
			{
				// The second call writes into the buffer, and its checked return is the count
				// handed to ToArray. The using block disposes the buffer after the array is built.
				return value.ToArray(NResult.Check(ANType1RecordGetStandardCharsetIndexes(version, value.Ptr, value.Length)));
			}
		}

		/// <summary>
		/// IsCharsetKnown, IsCharsetStandard and IsCharsetUserDefined share this shape: the index
		/// is judged against the given version, and the out bool is returned only after the status
		/// check.
		/// </summary>
		public static bool IsCharsetKnown(NVersion version, int charsetIndex)
		{
			bool value;
			NResult.Check(ANType1RecordIsCharsetKnown(version, charsetIndex, out value));
			return value;
		}

		public static bool IsCharsetStandard(NVersion version, int charsetIndex)
		{
			bool value;
			NResult.Check(ANType1RecordIsCharsetStandard(version, charsetIndex, out value));
			return value;
		}

		public static bool IsCharsetUserDefined(NVersion version, int charsetIndex)
		{
			bool value;
			NResult.Check(ANType1RecordIsCharsetUserDefined(version, charsetIndex, out value));
			return value;
		}

		/// <summary>
		/// The HNString handle is disposed by the using block once ToString has produced the
		/// managed result. GetStandardCharsetDescription follows the same pattern.
		/// </summary>
		public static string GetStandardCharsetName(NVersion version, int charsetIndex)
		{
			HNString value;
			NResult.Check(ANType1RecordGetStandardCharsetNameN(version, charsetIndex, out value));
			using (value)
			{
				return value.ToString();
			}
		}

		public static string GetStandardCharsetDescription(NVersion version, int charsetIndex)
		{
			HNString value;
			NResult.Check(ANType1RecordGetStandardCharsetDescriptionN(version, charsetIndex, out value));
			using (value)
			{
				return value.ToString();
			}
		}

		/// <summary>
		/// The reverse of GetStandardCharsetName: the name is wrapped in an NStringWrapper for the
		/// duration of the call, and the index comes back as an out value.
		/// </summary>
		public static int GetStandardCharsetIndexByName(NVersion version, string name)
		{
			using (var hName = new NStringWrapper(name))
			{
				int value;
				NResult.Check(ANType1RecordGetStandardCharsetIndexByNameN(version, hName, out value));
				return value;
			}
		}

		/// <summary>
		/// The only caller in view is the factory lambda from the static constructor. The base
		/// constructor receives the handle before either collection is bound to this record.
		/// </summary>
		private ANType1Record(HNObject handle)
			: base(handle)
		{
			_charsets = new CharsetCollection(this);
			_applicationProfiles = new ApplicationProfileCollection(this);
		}

		/// <summary>
		/// Sets both domain parts in one native call, as an alternative to assigning Domain. The
		/// two wrappers stay alive until the call returns and are then disposed in reverse order of
		/// creation.
		/// </summary>
		public void SetDomain(string name, string version)
		{
			using (var hName = new NStringWrapper(name))
			using (var hVersion = new NStringWrapper(version))
			{
				NResult.Check(ANType1RecordSetDomainN(SafeHandle, hName, hVersion));
			}
		}

		/// <summary>
		/// Writes both agency names in one call through the AgencyNames entry point. This is a
		/// different entry point from the ones behind the DestinationAgency and OriginatingAgency
		/// properties.
		/// </summary>
		public void SetAgencyNames(string destinationAgency, string originatingAgency)
		{
			using (var hDestinationAgency = new NStringWrapper(destinationAgency))
			using (var hOriginatingAgency = new NStringWrapper(originatingAgency))
			{
				NResult.Check(ANType1RecordSetAgencyNamesN(SafeHandle, hDestinationAgency, hOriginatingAgency));
			}
		}

		/// <summary>
		/// The string properties in this class hand the matching import to the inherited GetString
		/// and SetString helpers instead of handling HNString themselves.
		/// </summary>
		public string TransactionType
		{
			get
			{
				return GetString(ANType1RecordGetTransactionTypeN);
			}

			set
			{
				SetString(ANType1RecordSetTransactionTypeN, value);
			}
		}

		/// <summary>
		/// Stored natively as a tick count. The setter sends value.Ticks whatever its Kind, and the
		/// getter builds a DateTime of Unspecified kind; for example, a stored 0 reads back as
		/// DateTime.MinValue. Unlike Gmt, this property has no -1 sentinel and no UTC conversion.
		/// </summary>
		public DateTime Date
		{
			get
			{
				long value;
				NResult.Check(ANType1RecordGetDate(SafeHandle, out value));
				return new DateTime(value);
			}

			set
			{
				NResult.Check(ANType1RecordSetDate(SafeHandle, value.Ticks));
			}
		}

		/// <summary>
		/// The value goes to the native setter unchanged, and MaxPriority and MaxPriorityV3 are not
		/// checked here.
		/// </summary>
		public int Priority
		{
			get
			{
				int value;
				NResult.Check(ANType1RecordGetPriority(SafeHandle, out value));
				return value;
			}

			set
			{
				NResult.Check(ANType1RecordSetPriority(SafeHandle, value));
			}
		}

		/// <summary>
		/// DestinationAgency and OriginatingAgency use their own entry points, separate from the
		/// AgencyNames pair below.
		/// </summary>
		public string DestinationAgency
		{
			get
			{
				return GetString(ANType1RecordGetDestinationAgencyN);
			}

			set
			{
				SetString(ANType1RecordSetDestinationAgencyN, value);
			}
		}

		public string OriginatingAgency
		{
			get
			{
				return GetString(ANType1RecordGetOriginatingAgencyN);
			}

			set
			{
				SetString(ANType1RecordSetOriginatingAgencyN, value);
			}
		}

		public string TransactionControl
		{
			get
			{
				return GetString(ANType1RecordGetTransactionControlN);
			}

			set
			{
				SetString(ANType1RecordSetTransactionControlN, value);
			}
		}

		public string TransactionControlReference
		{
			get
			{
				return GetString(ANType1RecordGetTransactionControlReferenceN);
			}

			set
			{
				SetString(ANType1RecordSetTransactionControlReferenceN, value);
			}
		}

		/// <summary>
		/// Reads and writes the resolution as an unsigned integer. The float input offered by
		/// NativeScanningResolutionPpi goes to a separate native setter.
		/// </summary>
		public uint NativeScanningResolution
		{
			get
			{
				uint value;
				NResult.Check(ANType1RecordGetNativeScanningResolution(SafeHandle, out value));
				return value;
			}

			set
			{
				NResult.Check(ANType1RecordSetNativeScanningResolution(SafeHandle, value));
			}
		}

		/// <summary>
		/// Write-only: there is no getter, and the float goes to its own native entry point rather
		/// than through the uint setter above.
		/// </summary>
		public float NativeScanningResolutionPpi
		{
			set
			{
				NResult.Check(ANType1RecordSetNativeScanningResolutionPpi(SafeHandle, value));
			}
		}

		/// <summary>
		/// Follows the same uint get/set pattern as NativeScanningResolution, with a write-only
		/// float companion below.
		/// </summary>
		public uint NominalTransmittingResolution
		{
			get
			{
				uint value;
				NResult.Check(ANType1RecordGetNominalTransmittingResolution(SafeHandle, out value));
				return value;
			}

			set
			{
				NResult.Check(ANType1RecordSetNominalTransmittingResolution(SafeHandle, value));
			}
		}

		public float NominalTransmittingResolutionPpi
		{
			set
			{
				NResult.Check(ANType1RecordSetNominalTransmittingResolutionPpi(SafeHandle, value));
			}
		}

		/// <summary>
		/// Nullable view of the native domain struct. The ExpandableObjectConverter lets property
		/// browsers expand it into its parts.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public ANDomain? Domain
		{
			get
			{
				Neurotec.Biometrics.Standards.Interop.ANDomain_ value;
				bool hasValue;
				// hasValue tells whether the record holds a domain; the getter returns null when
				// it is false.
				NResult.Check(ANType1RecordGetDomain(SafeHandle, out value, out hasValue));
				try
				{
					// The struct is converted only when hasValue is true. The finally block still
					// disposes it when hasValue is false or when ToStruct fails.
					return hasValue ? (ANDomain?)Neurotec.Biometrics.Standards.Interop.ANDomain_.ToStruct(ref value) : (ANDomain?)null;
				}
				finally
				{
					Neurotec.Biometrics.Standards.Interop.ANDomain_.Dispose(ref value);
				}
			}

			set
			{
				// A non-null value is turned into a native struct that lives only for the duration
				// of the call.
				if (value.HasValue)
				{
					Neurotec.Biometrics.Standards.Interop.ANDomain_ tmp;
					Neurotec.Biometrics.Standards.Interop.ANDomain_.Create(value.Value, out tmp);
					try
					{
						NResult.Check(ANType1RecordSetDomainEx(SafeHandle, ref tmp));
					}
					finally
					{
						// The native copy is released whether or not the native setter reports
						// success.
						Neurotec.Biometrics.Standards.Interop.ANDomain_.Dispose(ref tmp);
					}
				}
				else
				{
					// A null value is sent as IntPtr.Zero through the pointer overload.
					NResult.Check(ANType1RecordSetDomainEx(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Hidden from property browsers. It reads the name part of the domain through a dedicated
		/// entry point.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string DomainName
		{
			get
			{
				return GetString(ANType1RecordGetDomainNameN);
			}
		}

		/// <summary>
		/// Hidden from property browsers like DomainName. It reads the version part through its own
		/// entry point.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string DomainVersion
		{
			get
			{
				return GetString(ANType1RecordGetDomainVersionN);
			}
		}

		/// <summary>
		/// In the native field, -1 means no value. The getter maps -1 to null and any other tick
		/// count to a DateTime of Utc kind.
		/// </summary>
		public DateTime? Gmt
		{
			get
			{
				long value;
				NResult.Check(ANType1RecordGetGmt(SafeHandle, out value));
				return value != -1 ? new DateTime(value, DateTimeKind.Utc) : (DateTime?)null;
			}

			set
			{
				if (value != null)
				{
					// Only Local values are converted. A Utc or Unspecified value is sent
					// unchanged, so an Unspecified value reads back marked as Utc.
					if (value.Value.Kind == DateTimeKind.Local)
					{
						value = value.Value.ToUniversalTime();
					}
				}
				// null is written as -1, the same sentinel the getter tests for.
				NResult.Check(ANType1RecordSetGmt(SafeHandle, value != null ? value.Value.Ticks : -1));
			}
		}

		/// <summary>
		/// Follows the same nullable struct pattern as Domain, applied to the pair of agency names.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public ANAgencyNames? AgencyNames
		{
			get
			{
				Neurotec.Biometrics.Standards.Interop.ANAgencyNames_ value;
				bool hasValue;
				NResult.Check(ANType1RecordGetAgencyNames(SafeHandle, out value, out hasValue));
				try
				{
					// The struct is converted only when hasValue is true, and the finally block
					// disposes it in every case.
					return hasValue ? (ANAgencyNames?)Neurotec.Biometrics.Standards.Interop.ANAgencyNames_.ToStruct(ref value) : (ANAgencyNames?)null;
				}
				finally
				{
					Neurotec.Biometrics.Standards.Interop.ANAgencyNames_.Dispose(ref value);
				}
			}

			set
			{
				// A non-null value becomes a temporary native struct that is disposed after the
				// call. Null is sent as IntPtr.Zero.
				if (value.HasValue)
				{
					Neurotec.Biometrics.Standards.Interop.ANAgencyNames_ tmp;
					Neurotec.Biometrics.Standards.Interop.ANAgencyNames_.Create(value.Value, out tmp);
					try
					{
						NResult.Check(ANType1RecordSetAgencyNamesEx(SafeHandle, ref tmp));
					}
					finally
					{
						Neurotec.Biometrics.Standards.Interop.ANAgencyNames_.Dispose(ref tmp);
					}
				}
				else
				{
					NResult.Check(ANType1RecordSetAgencyNamesEx(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Hidden from property browsers. It reads the destination half of AgencyNames alone.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string AgencyNamesDestinationAgency
		{
			get
			{
				return GetString(ANType1RecordGetAgencyNamesDestinationAgencyN);
			}
		}

		/// <summary>
		/// Hidden from property browsers. It reads the originating half of AgencyNames alone.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string AgencyNamesOriginatingAgency
		{
			get
			{
				return GetString(ANType1RecordGetAgencyNamesOriginatingAgencyN);
			}
		}

		/// <summary>
		/// Passed by value in both directions, with the status checked on each call.
		/// </summary>
		public ANCountryCodeSet GeographicNameSet
		{
			get
			{
				ANCountryCodeSet value;
				NResult.Check(ANType1RecordGetGeographicNameSet(SafeHandle, out value));
				return value;
			}

			set
			{
				NResult.Check(ANType1RecordSetGeographicNameSet(SafeHandle, value));
			}
		}

		/// <summary>
		/// Returns the instance created in the constructor.
		/// </summary>
		public ApplicationProfileCollection ApplicationProfiles
		{
			get
			{
				return _applicationProfiles;
			}
		}

		public CharsetCollection Charsets
		{
			get
			{
				return _charsets;
			}
		}

		#region Nested Types

		/// <summary>
		/// Adapts the base struct collection to the owning record's charset list. It supplies
		/// conversion delegates and native hooks for get, set, add with index, insert, remove at
		/// position, clear and count. Every other hook throws NotSupportedException.
		/// </summary>
		public sealed class CharsetCollection : Neurotec.Collections.ObjectModel.DisposableStructCollection<ANCharset, Neurotec.Biometrics.Standards.Interop.ANCharset_>
		{
			[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetCharsetCount")]
			private static extern int ANType1RecordGetCharsetCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetCharset")]
			private static extern int ANType1RecordGetCharset(HNObject hRecord, int index, out Neurotec.Biometrics.Standards.Interop.ANCharset_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetCharset")]
			private static extern int ANType1RecordSetCharset(HNObject hRecord, int index, [In] ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordAddCharsetEx")]
			private static extern int ANType1RecordAddCharsetEx(HNObject hRecord, [In] ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value, out int index);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordInsertCharset")]
			private static extern int ANType1RecordInsertCharset(HNObject hRecord, int index, [In] ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordRemoveCharsetAt")]
			private static extern int ANType1RecordRemoveCharsetAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordClearCharsets")]
			private static extern int ANType1RecordClearCharsets(HNObject hRecord);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordContainsCharset")]
			private static extern int ANType1RecordContainsCharset(HNObject hRecord, int charsetIndex, out bool value);

			internal CharsetCollection(ANType1Record owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Charsets are structs, not native objects, so there is no object-to-item conversion.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// ToStruct, Create and Dispose are returned as delegates of the NTypes kinds the base
			/// class expects. They convert a native struct to ANCharset, build one from ANCharset,
			/// and release it.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANCharset, Neurotec.Biometrics.Standards.Interop.ANCharset_> GetToStruct()
			{
				return Neurotec.Biometrics.Standards.Interop.ANCharset_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANCharset, Neurotec.Biometrics.Standards.Interop.ANCharset_> GetCreate()
			{
				return Neurotec.Biometrics.Standards.Interop.ANCharset_.Create;
			}

			protected override NTypes.DisposeNativeStruct<Neurotec.Biometrics.Standards.Interop.ANCharset_> GetDispose()
			{
				return Neurotec.Biometrics.Standards.Interop.ANCharset_.Dispose;
			}

			/// <summary>
			/// Reads one entry by list position through the record handle the base class passes in.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out Neurotec.Biometrics.Standards.Interop.ANCharset_ value)
			{
				return ANType1RecordGetCharset(handle, index, out value);
			}

			/// <summary>
			/// Neither bulk read form is wired, so only per-index access is available.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value)
			{
				return ANType1RecordSetCharset(handle, index, ref value);
			}

			/// <summary>
			/// Plain add throws. Adds are wired through AddWithOutIndexNative, which also reports
			/// the new position.
			/// </summary>
			protected override int AddNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value, out int index)
			{
				return ANType1RecordAddCharsetEx(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value)
			{
				return ANType1RecordInsertCharset(handle, index, ref value);
			}

			/// <summary>
			/// Removing by value is not wired; removal works only by position through
			/// RemoveAtNative.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANCharset_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType1RecordGetCharsetCount(handle, out value);
			}

			/// <summary>
			/// The native list exposes no capacity, so both capacity hooks throw.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType1RecordRemoveCharsetAt(handle, index);
			}

			/// <summary>
			/// Range removal is not wired; entries must be removed one position at a time.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANType1RecordClearCharsets(handle);
			}

			/// <summary>
			/// No native change notification is wired for this list.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Returns true, consistent with AddWithOutIndexNative being implemented while
			/// AddNative throws.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			/// <summary>
			/// Builds an ANCharset from its three parts and returns the index from the inherited
			/// Add.
			/// </summary>
			public int Add(int charsetIndex, string name, string version)
			{
				return Add(new ANCharset(charsetIndex, name, version));
			}

			/// <summary>
			/// Builds an ANCharset and places it at the given list position through the inherited
			/// Insert.
			/// </summary>
			public void Insert(int index, int charsetIndex, string name, string version)
			{
				Insert(index, new ANCharset(charsetIndex, name, version));
			}

			/// <summary>
			/// The argument is matched as a charset index, not as a position in the list. The
			/// owner's handle is read from the base class's _owner field.
			/// </summary>
			public bool Contains(int charsetIndex)
			{
				bool value;
				NResult.Check(ANType1RecordContainsCharset(_owner.SafeHandle, charsetIndex, out value));
				return value;
			}
		}

		/// <summary>
		/// Uses the same adapter pattern as CharsetCollection for the application-profile list,
		/// with the same hooks wired and the rest throwing NotSupportedException. It has no
		/// Contains helper.
		/// </summary>
		public sealed class ApplicationProfileCollection : Neurotec.Collections.ObjectModel.DisposableStructCollection<ANApplicationProfile, Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_>
		{
			[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetApplicationProfileCount")]
			private static extern int ANType1RecordGetApplicationProfileCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordGetApplicationProfile")]
			private static extern int ANType1RecordGetApplicationProfile(HNObject hRecord, int index, out Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordSetApplicationProfile")]
			private static extern int ANType1RecordSetApplicationProfile(HNObject hRecord, int index, [In] ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordAddApplicationProfile")]
			private static extern int ANType1RecordAddApplicationProfile(HNObject hRecord, [In] ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value, out int index);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordInsertApplicationProfile")]
			private static extern int ANType1RecordInsertApplicationProfile(HNObject hRecord, int index, [In] ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordRemoveApplicationProfileAt")]
			private static extern int ANType1RecordRemoveApplicationProfileAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", EntryPoint = "ANType1RecordClearApplicationProfiles")]
			private static extern int ANType1RecordClearApplicationProfiles(HNObject hRecord);

			internal ApplicationProfileCollection(ANType1Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override NTypes.NativeStructToStruct<ANApplicationProfile, Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_> GetToStruct()
			{
				return Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANApplicationProfile, Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_> GetCreate()
			{
				return Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_.Create;
			}

			protected override NTypes.DisposeNativeStruct<Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_> GetDispose()
			{
				return Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value)
			{
				return ANType1RecordGetApplicationProfile(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value)
			{
				return ANType1RecordSetApplicationProfile(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The native add entry point returns the new position through its out parameter, which
			/// is why SupportsAddWithOutIndex is true below.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value, out int index)
			{
				return ANType1RecordAddApplicationProfile(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value)
			{
				return ANType1RecordInsertApplicationProfile(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref Neurotec.Biometrics.Standards.Interop.ANApplicationProfile_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType1RecordGetApplicationProfileCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removes by list position; removing by value is not wired.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType1RecordRemoveApplicationProfileAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANType1RecordClearApplicationProfiles(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			/// <summary>
			/// Builds an ANApplicationProfile from organization, profile name and version, and
			/// returns the index from the inherited Add.
			/// </summary>
			public int Add(string organization, string profileName, string version)
			{
				return Add(new ANApplicationProfile(organization, profileName, version));
			}

			/// <summary>
			/// Builds an ANApplicationProfile and places it at the given list position through the
			/// inherited Insert.
			/// </summary>
			public void Insert(int index, string organization, string profileName, string version)
			{
				Insert(index, new ANApplicationProfile(organization, profileName, version));
			}
		}

		#endregion
	}
}
