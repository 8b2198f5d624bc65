/*
 * Wraps a fingerprint minutiae record that lives in the native NBiometrics library, so every read
 * and write of its data is a P/Invoke call on the record's handle rather than a managed field. A
 * record comes from one of the static Create helpers. Each helper calls the native factory for its
 * source (empty, an NBuffer, a byte array, another record or an NFRecord) and passes the resulting
 * handle to the private constructor. That constructor builds five collection views over the same
 * handle: minutiae, the four- and eight-neighbor tables keyed by minutia index, cores and deltas.
 * Conversions out of the record (NFRecord, BerTlv, minutiae buffer, vendor data) wrap the handles
 * they get back and dispose them if wrapping fails.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.IO;
using Neurotec.Interop;
using Neurotec.SmartCards;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Every public constructor funnels into the private handle constructor, which is also the
	/// factory registered for this type in the static constructor.
	/// </summary>
	public sealed class FMCRecord : NObject, ICloneable
	{
		/// <summary>
		/// Each extern returns an int status that the wrapper hands to NResult.Check before any out
		/// value is used. The TypeOf functions supply the native type descriptors used by the
		/// NativeType properties and by the NTypeMap registration.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FMCRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int FmcrMinutiaFormatTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int FmcrMinutiaOrderTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int FmcrFeatureHandlingTypeOf(out HNObject hValue);

		/// <summary>
		/// The flags argument here and in the other factories takes the Flag constants declared
		/// below; constructor overloads without a flags argument pass 0.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FMCRecordCreate(BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags, out HNObject hRecord);

		/// <summary>
		/// There are two memory factories: this one takes an NBuffer handle, the next takes a
		/// managed array plus an explicit length as IntPtr. Both report a size through pSize.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FMCRecordCreateFromMemoryN(HNObject hBuffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags, out IntPtr pSize, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordCreateFromMemory(byte[] buffer, IntPtr bufferSize, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags, out IntPtr pSize, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordCreateFromFMCRecord(HNObject hSrcRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags, out HNObject hRecord);

		/// <summary>
		/// This is the only factory that also takes a minutia order.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FMCRecordCreateFromNFRecord(HNObject hNFRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, FmcrMinutiaOrder order, uint flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordToNFRecord(HNObject hRecord, uint flags, out HNObject hNFRecord);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordToBerTlv(HNObject hRecord, uint flags, out HNObject hBerTlv);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordSortMinutiae(HNObject hRecord, FmcrMinutiaOrder order);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetVersion(HNObject hRecord, out NVersion value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetStandard(HNObject hRecord, out BdifStandard value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetMinutiaFormat(HNObject hRecord, out FmcrMinutiaFormat value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetImpressionType(HNObject hRecord, out BdifFPImpressionType value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordSetImpressionType(HNObject hRecord, BdifFPImpressionType value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetVendorData(HNObject hRecord, out HNObject hBerTlv);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordSetVendorData(HNObject hRecord, HNObject hBerTlv);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordValidateMinutiaeUniqueness(HNObject hRecord, out bool value);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordSetMinutiaeBuffer(HNObject hRecord, HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int FMCRecordGetMinutiaeBuffer(HNObject hRecord, out HNObject hBuffer);

		/// <summary>
		/// These Create helpers exist because a constructor initializer such as this(...) accepts
		/// only an expression. A static method lets argument checks and the native call run before
		/// the handle reaches the private constructor and base(handle).
		/// </summary>
		static HNObject Create(BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
		{
			HNObject hRecord;
			NResult.Check(FMCRecordCreate(standard, version, minutiaFormat, flags, out hRecord));
			return hRecord;
		}

		static HNObject Create(NBuffer buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
		{
			// Rejecting null here keeps the next call from dereferencing buffer.SafeHandle on a
			// null reference, and it reports the parameter by name.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject hRecord;
			IntPtr size;
			NResult.Check(FMCRecordCreateFromMemoryN(buffer.SafeHandle, standard, version, minutiaFormat, flags, out size, out hRecord));
			try
			{
				return hRecord;
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}

		static HNObject Create(byte[] buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
		{
			HNObject hRecord;
			IntPtr size;
			// A null array is not rejected in managed code; it goes on with a length of zero,
			// leaving the outcome to the native call. For a 100-byte array the length passed is
			// new IntPtr(100).
			NResult.Check(FMCRecordCreateFromMemory(buffer, new IntPtr(buffer != null ? buffer.Length : 0), standard, version, minutiaFormat, flags, out size, out hRecord));
			try
			{
				return hRecord;
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}

		static HNObject Create(FMCRecord srcRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
		{
			// This is the conversion path: the source record's handle is read, and a separate
			// handle comes back for a new record in the requested standard, version and minutia
			// format.
			if (srcRecord == null) throw new ArgumentNullException("srcRecord");
			HNObject hRecord;
			NResult.Check(FMCRecordCreateFromFMCRecord(srcRecord.SafeHandle, standard, version, minutiaFormat, flags, out hRecord));
			return hRecord;
		}

		static HNObject Create(NFRecord nfRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, FmcrMinutiaOrder order, uint flags)
		{
			// The null check runs before nfRecord.SafeHandle is read, so a missing source surfaces
			// as ArgumentNullException naming nfRecord.
			if (nfRecord == null) throw new ArgumentNullException("nfRecord");
			HNObject hRecord;
			NResult.Check(FMCRecordCreateFromNFRecord(nfRecord.SafeHandle, standard, version, minutiaFormat, order, flags, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// These four properties ask the native library for a type descriptor through the matching
		/// TypeOf function on every get, via GetObject. The same functions are registered in
		/// NTypeMap by the static constructor.
		/// </summary>
		public static NType FmcrMinutiaFormatNativeType
		{
			get { return GetObject<NType>(FmcrMinutiaFormatTypeOf, true); }
		}

		public static NType FmcrMinutiaOrderNativeType
		{
			get { return GetObject<NType>(FmcrMinutiaOrderTypeOf, true); }
		}

		public static NType FmcrFeatureHandlingNativeType
		{
			get { return GetObject<NType>(FmcrFeatureHandlingTypeOf, true); }
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(FMCRecordTypeOf, true); }
		}

		/// <summary>
		/// The enroll minimum is 16 and the verify minimum 12, while both maxima are 60, so the
		/// enroll range 16..60 sits inside the verify range 12..60.
		/// </summary>
		public const int DefaultMinEnrollMC = 16;

		public const int DefaultMinVerifyMC = 12;

		public const int DefaultMaxEnrollMC = 60;

		public const int DefaultMaxVerifyMC = 60;

		/// <summary>
		/// Each skip flag is a single bit between 0x100 and 0x2000, so any subset can be OR-ed into
		/// a flags argument without overlap.
		/// </summary>
		public const uint FlagSkipFourNeighborsRidgeCounts = 0x000100U;
		public const uint FlagSkipEightNeighborsRidgeCounts = 0x000200U;
		public const uint FlagSkipCores = 0x000400U;
		public const uint FlagSkipDeltas = 0x000800U;
		public const uint FlagSkipImpressionType = 0x001000U;
		public const uint FlagSkipVendorData = 0x002000U;
		/// <summary>
		/// Composite masks: RidgeCounts is 0x100|0x200 = 0x300, and SingularPoints is 0x400|0x800 =
		/// 0xC00.
		/// </summary>
		public const uint FlagSkipRidgeCounts = FlagSkipFourNeighborsRidgeCounts | FlagSkipEightNeighborsRidgeCounts;
		public const uint FlagSkipSingularPoints = FlagSkipCores | FlagSkipDeltas;
		/// <summary>
		/// StandardExtendedData is 0x300|0xC00|0x1000 = 0x1F00. Adding the vendor bit gives
		/// AllExtendedData = 0x1F00|0x2000 = 0x3F00, so the vendor bit is the one skip bit kept out
		/// of the standard mask.
		/// </summary>
		public const uint FlagSkipStandardExtendedData = FlagSkipRidgeCounts | FlagSkipSingularPoints | FlagSkipImpressionType;
		public const uint FlagSkipAllExtendedData = FlagSkipStandardExtendedData | FlagSkipVendorData;
		/// <summary>
		/// These two flags occupy bits 25 and 26 (0x02000000 and 0x04000000), far above the skip
		/// bits, so they combine with any skip mask without colliding.
		/// </summary>
		public const uint FlagUseBiometricDataTemplate = 0x02000000U;
		public const uint FlagUseStandardBiometricDataObjects = 0x04000000U;

		public static readonly NVersion VersionIso20 = (NVersion)(ushort)0x0200; // 2.0
		public static readonly NVersion VersionIso30 = (NVersion)(ushort)0x0300; // 3.0
		/// <summary>
		/// VersionIsoCurrent reuses the VersionIso30 value rather than holding its own number, so
		/// changing the current version means repointing this one field.
		/// </summary>
		public static readonly NVersion VersionIsoCurrent = VersionIso30; // 3.0

		/// <summary>
		/// The collection views are readonly and are assigned once in the private constructor, so
		/// the public properties return the same view objects for the wrapper's whole lifetime.
		/// </summary>
		readonly MinutiaCollection _minutiae;
		readonly MinutiaFourNeighborsCollection _minutiaeFourNeighbors;
		readonly MinutiaEightNeighborsCollection _minutiaeEightNeighbors;
		readonly CoreCollection _cores;
		readonly DeltaCollection _deltas;

		/// <summary>
		/// Runs once, before the first instance is created or a non-constant static member is
		/// touched. It maps each native TypeOf function to its managed type. The FMCRecord entry
		/// also supplies h =&gt; new FMCRecord(h), so a handle of this native type can be wrapped
		/// through the private constructor, and lists BdifTypes, FmrMinutia, FmrCore, FmrDelta and
		/// NFRecord alongside it.
		/// </summary>
		static FMCRecord()
		{
			NTypeMap.Add(FmcrMinutiaFormatTypeOf, typeof(FmcrMinutiaFormat));
			NTypeMap.Add(FmcrMinutiaOrderTypeOf, typeof(FmcrMinutiaOrder));
			NTypeMap.Add(FmcrFeatureHandlingTypeOf, typeof(FmcrFeatureHandling));
			NTypeMap.Add(FMCRecordTypeOf, typeof(FMCRecord), h => new FMCRecord(h), typeof(BdifTypes), typeof(FmrMinutia), typeof(FmrCore), typeof(FmrDelta), typeof(NFRecord));
		}

		private FMCRecord(HNObject handle)
			: base(handle)
		{
			// _minutiae must be assigned before the two neighbor collections are built, because
			// they receive it as their base collection. Swapping the order would hand them the
			// field's default null.
			_minutiae = new MinutiaCollection(this);
			_minutiaeFourNeighbors = new MinutiaFourNeighborsCollection(this, _minutiae);
			_minutiaeEightNeighbors = new MinutiaEightNeighborsCollection(this, _minutiae);
			_cores = new CoreCollection(this);
			_deltas = new DeltaCollection(this);
		}

		/// <summary>
		/// Overloads without flags pass 0U, so no skip or option bit is set.
		/// </summary>
		public FMCRecord(BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat)
			: this(Create(standard, version, minutiaFormat, 0U))
		{
		}

		public FMCRecord(BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
			: this(Create(standard, version, minutiaFormat, flags))
		{
		}

		/// <summary>
		/// Parses a record from an NBuffer. A null buffer raises ArgumentNullException inside the
		/// Create helper, before base(handle) runs.
		/// </summary>
		public FMCRecord(NBuffer buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat)
			: this(Create(buffer, standard, version, minutiaFormat, 0U))
		{
		}

		public FMCRecord(NBuffer buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
			: this(Create(buffer, standard, version, minutiaFormat, flags))
		{
		}

		/// <summary>
		/// These are the byte array overloads; unlike the NBuffer form, null is passed on with
		/// length zero instead of being rejected here.
		/// </summary>
		public FMCRecord(byte[] buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat)
			: this(Create(buffer, standard, version, minutiaFormat, 0U))
		{
		}

		public FMCRecord(byte[] buffer, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
			: this(Create(buffer, standard, version, minutiaFormat, flags))
		{
		}

		/// <summary>
		/// Builds a new record converted from srcRecord into the given standard, version and
		/// format; srcRecord must be non-null.
		/// </summary>
		public FMCRecord(FMCRecord srcRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat)
			: this(Create(srcRecord, standard, version, minutiaFormat, 0U))
		{
		}

		public FMCRecord(FMCRecord srcRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, uint flags)
			: this(Create(srcRecord, standard, version, minutiaFormat, flags))
		{
		}

		/// <summary>
		/// Builds from an NFRecord, with order passed to the native factory alongside the format.
		/// </summary>
		public FMCRecord(NFRecord nfRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, FmcrMinutiaOrder order)
			: this(Create(nfRecord, standard, version, minutiaFormat, order, 0U))
		{
		}

		public FMCRecord(NFRecord nfRecord, BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat, FmcrMinutiaOrder order, uint flags)
			: this(Create(nfRecord, standard, version, minutiaFormat, order, flags))
		{
		}

		public NFRecord ToNFRecord()
		{
			return ToNFRecord(0);
		}

		/// <summary>
		/// The native call produces a new NFRecord handle, and FromHandle wraps it. If wrapping
		/// throws, the handle is disposed before rethrowing so it is not left without an owner.
		/// ToBerTlv, GetMinutiaeBuffer and the VendorData getter follow the same pattern.
		/// </summary>
		public NFRecord ToNFRecord(uint flags)
		{
			HNObject handle;
			NResult.Check(FMCRecordToNFRecord(SafeHandle, flags, out handle));
			try
			{
				return FromHandle<NFRecord>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		public BerTlv ToBerTlv()
		{
			return ToBerTlv(0);
		}

		/// <summary>
		/// Flags go straight to the native encoder; the parameterless overload passes 0, so no skip
		/// bit is set.
		/// </summary>
		public BerTlv ToBerTlv(uint flags)
		{
			HNObject handle;
			NResult.Check(FMCRecordToBerTlv(SafeHandle, flags, out handle));
			try
			{
				return FromHandle<BerTlv>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Reorders the minutiae inside the native record. Any minutia index a caller held from
		/// before the call, including a baseIndex used with the neighbor collections, may name a
		/// different minutia afterwards.
		/// </summary>
		public void SortMinutiae(FmcrMinutiaOrder order)
		{
			NResult.Check(FMCRecordSortMinutiae(SafeHandle, order));
		}

		/// <summary>
		/// Only the int status goes through NResult.Check; the uniqueness verdict itself comes back
		/// in the out bool and is returned as is.
		/// </summary>
		public bool ValidateMinutiaeUniqueness()
		{
			bool value;
			NResult.Check(FMCRecordValidateMinutiaeUniqueness(SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Passes buffer's handle to the native record as its minutiae data. buffer.SafeHandle is
		/// read directly, so buffer must be non-null.
		/// </summary>
		public void SetMinutiaeBuffer(NBuffer buffer)
		{
			NResult.Check(FMCRecordSetMinutiaeBuffer(SafeHandle, buffer.SafeHandle));
		}

		public NBuffer GetMinutiaeBuffer()
		{
			HNObject handle;
			NResult.Check(FMCRecordGetMinutiaeBuffer(SafeHandle, out handle));
			try
			{
				return FromHandle<NBuffer>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Standard, Version and MinutiaFormat are read from the native record on every access and
		/// have no setters here. To get a different combination, build a new record from this one
		/// through the srcRecord constructor.
		/// </summary>
		public BdifStandard Standard
		{
			get
			{
				BdifStandard value;
				NResult.Check(FMCRecordGetStandard(SafeHandle, out value));
				return value;
			}
		}

		public NVersion Version
		{
			get
			{
				NVersion value;
				NResult.Check(FMCRecordGetVersion(SafeHandle, out value));
				return value;
			}
		}

		public FmcrMinutiaFormat MinutiaFormat
		{
			get
			{
				FmcrMinutiaFormat value;
				NResult.Check(FMCRecordGetMinutiaFormat(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Nothing is cached on the managed side; each get and set is a separate native call on the
		/// record handle.
		/// </summary>
		public BdifFPImpressionType ImpressionType
		{
			get
			{
				BdifFPImpressionType value;
				NResult.Check(FMCRecordGetImpressionType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FMCRecordSetImpressionType(SafeHandle, value));
			}
		}

		/// <summary>
		/// The getter wraps the returned handle and disposes it if wrapping throws. The setter
		/// reads value.SafeHandle directly, so value must be non-null.
		/// </summary>
		public BerTlv VendorData
		{
			get
			{
				HNObject handle;
				NResult.Check(FMCRecordGetVendorData(SafeHandle, out handle));
				try
				{
					return FromHandle<BerTlv>(handle);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
			set
			{
				NResult.Check(FMCRecordSetVendorData(SafeHandle, value.SafeHandle));
			}
		}

		/// <summary>
		/// Returns the same view instance on every call, tied to this record's handle.
		/// </summary>
		public MinutiaCollection Minutiae
		{
			get { return _minutiae; }
		}

		/// <summary>
		/// The neighbor views address entries by minutia index through the shared Minutiae
		/// collection passed to them at construction.
		/// </summary>
		public MinutiaFourNeighborsCollection MinutiaeFourNeighbors
		{
			get { return _minutiaeFourNeighbors; }
		}

		public MinutiaEightNeighborsCollection MinutiaeEightNeighbors
		{
			get { return _minutiaeEightNeighbors; }
		}

		public CoreCollection Cores
		{
			get { return _cores; }
		}

		public DeltaCollection Deltas
		{
			get { return _deltas; }
		}

		/// <summary>
		/// Adapts the native minutia list to StructCollection&lt;FmrMinutia&gt;. Each override
		/// either forwards to one native call on the record handle or throws NotSupportedException.
		/// The Supports properties at the end tell the base class which route of each paired
		/// operation to take.
		/// </summary>
		public sealed class MinutiaCollection : StructCollection<FmrMinutia>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaCapacity(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetMinutiaCapacity(HNObject hRecord, int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutia(HNObject hRecord, int index, out FmrMinutia value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiae(HNObject hRecord, out IntPtr arMinutiae, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetMinutia(HNObject hRecord, int index, [In] ref FmrMinutia value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordAddMinutia(HNObject hRecord, [In] ref FmrMinutia value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordInsertMinutia(HNObject hRecord, int index, [In] ref FmrMinutia value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordRemoveMinutiaAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordClearMinutiae(HNObject hRecord);

			#endregion

			internal MinutiaCollection(FMCRecord owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Elements are FmrMinutia structs read through GetNative, so this object-conversion
			/// hook is not offered.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// index is the zero-based position in the native minutia list; GetCountNative supplies
			/// the upper bound.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out FmrMinutia value)
			{
				return FMCRecordGetMinutia(handle, index, out value);
			}

			/// <summary>
			/// Bulk reads into a caller-supplied buffer are not offered. SupportsGetAll is false
			/// and SupportsGetAllOut is true, steering the base class to GetAllOutNative, where the
			/// native side hands back an array pointer and its count.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FMCRecordGetMinutiae(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrMinutia value)
			{
				return FMCRecordSetMinutia(handle, index, ref value);
			}

			/// <summary>
			/// A plain add throws. SupportsAddWithOutIndex is true, so adds go through
			/// AddWithOutIndexNative, which also returns the new element's index.
			/// </summary>
			protected override int AddNative(HNObject handle, ref FmrMinutia value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref FmrMinutia value, out int index)
			{
				return FMCRecordAddMinutia(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrMinutia value)
			{
				return FMCRecordInsertMinutia(handle, index, ref value);
			}

			/// <summary>
			/// Removal by value is not offered; elements leave the list only by position through
			/// RemoveAtNative or all at once through ClearNative.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrMinutia value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FMCRecordGetMinutiaCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FMCRecordGetMinutiaCapacity(handle, out value);
			}

			/// <summary>
			/// Capacity can be both read and set, so a caller can reserve room before adding many
			/// minutiae.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FMCRecordSetMinutiaCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FMCRecordRemoveMinutiaAt(handle, index);
			}

			/// <summary>
			/// Multi-element removal throws, so a range has to be removed one index at a time,
			/// working from the highest index down to keep the lower positions stable.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FMCRecordClearMinutiae(handle);
			}

			/// <summary>
			/// This collection has no change notifications; both subscription hooks throw.
			/// </summary>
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

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Presents a fixed table of four neighbor entries per minutia. baseIndex picks the minutia
		/// in the shared minutia collection, and index picks the slot within its table. Only
		/// reading and overwriting slots reach native code; add, insert, remove, clear and capacity
		/// calls throw.
		/// </summary>
		public sealed class MinutiaFourNeighborsCollection : StructArrayCollection<BdifFPMinutiaNeighbor, FmrMinutia>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaFourNeighbor(HNObject hRecord, int minutiaIndex, int index, out BdifFPMinutiaNeighbor value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaFourNeighbors(HNObject hRecord, int minutiaIndex, out IntPtr arMinutiaNeighbors, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetMinutiaFourNeighbor(HNObject hRecord, int minutiaIndex, int index, [In] ref BdifFPMinutiaNeighbor value);

			#endregion

			internal MinutiaFourNeighborsCollection(FMCRecord owner, MinutiaCollection minutiaCollection)
				: base(owner, minutiaCollection)
			{
			}

			/// <summary>
			/// baseIndex goes to the native call as the minutia index and index as the slot. For
			/// example, baseIndex 5 with index 2 reads the third neighbor of the sixth minutia.
			/// </summary>
			protected override int GetNative(HNObject handle, int baseIndex, int index, out BdifFPMinutiaNeighbor value)
			{
				return FMCRecordGetMinutiaFourNeighbor(handle, baseIndex, index, out value);
			}

			protected override int GetAllNative(HNObject handle, int baseIndex, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Returns the whole four-entry table of one minutia as an array pointer and count from
			/// the native side.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount)
			{
				return FMCRecordGetMinutiaFourNeighbors(handle, baseIndex, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int baseIndex, int index, ref BdifFPMinutiaNeighbor value)
			{
				return FMCRecordSetMinutiaFourNeighbor(handle, baseIndex, index, ref value);
			}

			protected override int AddNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int baseIndex, int index, ref BdifFPMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The count is not asked of the native side. Every minutia reports exactly four slots,
			/// with 0 returned as the status in place of a native call, so the valid slot indexes
			/// are 0 through 3.
			/// </summary>
			protected override int GetCountNative(HNObject handle, int baseIndex, out int value)
			{
				value = 4;
				return 0;
			}

			/// <summary>
			/// With a fixed slot count, capacity has no meaning here and both capacity hooks throw.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, int baseIndex, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int baseIndex, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int baseIndex, int index)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle, int baseIndex)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			/// <summary>
			/// As in the other views, bulk reads take the out-array route, returning one minutia's
			/// whole neighbor table at a time.
			/// </summary>
			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Same shape as the four-neighbor view, but each minutia has eight slots served by the
		/// eight-neighbor native functions; only reading and overwriting slots are supported.
		/// </summary>
		public sealed class MinutiaEightNeighborsCollection : StructArrayCollection<BdifFPMinutiaNeighbor, FmrMinutia>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaEightNeighbor(HNObject hRecord, int minutiaIndex, int index, out BdifFPMinutiaNeighbor value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetMinutiaEightNeighbors(HNObject hRecord, int minutiaIndex, out IntPtr arMinutiaNeighbors, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetMinutiaEightNeighbor(HNObject hRecord, int minutiaIndex, int index, [In] ref BdifFPMinutiaNeighbor value);

			#endregion

			internal MinutiaEightNeighborsCollection(FMCRecord owner, MinutiaCollection minutiaCollection)
				: base(owner, minutiaCollection)
			{
			}

			/// <summary>
			/// baseIndex is the minutia index and index the slot, which here runs 0 through 7.
			/// </summary>
			protected override int GetNative(HNObject handle, int baseIndex, int index, out BdifFPMinutiaNeighbor value)
			{
				return FMCRecordGetMinutiaEightNeighbor(handle, baseIndex, index, out value);
			}

			protected override int GetAllNative(HNObject handle, int baseIndex, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount)
			{
				return FMCRecordGetMinutiaEightNeighbors(handle, baseIndex, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int baseIndex, int index, ref BdifFPMinutiaNeighbor value)
			{
				return FMCRecordSetMinutiaEightNeighbor(handle, baseIndex, index, ref value);
			}

			protected override int AddNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int baseIndex, int index, ref BdifFPMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, int baseIndex, ref BdifFPMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Fixed at eight slots per minutia, with no native call; this count bounds the index
			/// passed to GetNative and SetNative.
			/// </summary>
			protected override int GetCountNative(HNObject handle, int baseIndex, out int value)
			{
				value = 8;
				return 0;
			}

			protected override int GetCapacityNative(HNObject handle, int baseIndex, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int baseIndex, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int baseIndex, int index)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle, int baseIndex)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Adapts the native core list to StructCollection&lt;FmrCore&gt; with the same mix as the
		/// minutia list. Get, set, add with index, insert, remove at position, clear and capacity
		/// reach native code; the other operations and change notifications throw.
		/// </summary>
		public sealed class CoreCollection : StructCollection<FmrCore>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetCoreCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetCoreCapacity(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetCoreCapacity(HNObject hRecord, int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetCore(HNObject hRecord, int index, out FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetCores(HNObject hRecord, out IntPtr arCores, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetCore(HNObject hRecord, int index, [In] ref FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordAddCore(HNObject hRecord, [In] ref FmrCore value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordInsertCore(HNObject hRecord, int index, [In] ref FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordRemoveCoreAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordClearCores(HNObject hRecord);

			#endregion

			internal CoreCollection(FMCRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out FmrCore value)
			{
				return FMCRecordGetCore(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FMCRecordGetCores(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrCore value)
			{
				return FMCRecordSetCore(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref FmrCore value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Adding returns the new core's index through the out parameter; the base class takes
			/// this route because SupportsAddWithOutIndex is true.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref FmrCore value, out int index)
			{
				return FMCRecordAddCore(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrCore value)
			{
				return FMCRecordInsertCore(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrCore value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FMCRecordGetCoreCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FMCRecordGetCoreCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FMCRecordSetCoreCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FMCRecordRemoveCoreAt(handle, index);
			}

			/// <summary>
			/// Range removal throws, so cores are removed one position at a time or cleared
			/// together.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FMCRecordClearCores(handle);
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

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Adapts the native delta list to StructCollection&lt;FmrDelta&gt;, mirroring
		/// CoreCollection call for call with the delta functions in place of the core ones.
		/// </summary>
		public sealed class DeltaCollection : StructCollection<FmrDelta>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetDeltaCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetDeltaCapacity(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetDeltaCapacity(HNObject hRecord, int value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetDelta(HNObject hRecord, int index, out FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordGetDeltas(HNObject hRecord, out IntPtr arDeltas, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordSetDelta(HNObject hRecord, int index, [In] ref FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordAddDelta(HNObject hRecord, [In] ref FmrDelta value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordInsertDelta(HNObject hRecord, int index, [In] ref FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordRemoveDeltaAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int FMCRecordClearDeltas(HNObject hRecord);

			#endregion

			internal DeltaCollection(FMCRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out FmrDelta value)
			{
				return FMCRecordGetDelta(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bulk reads of deltas come back as an array pointer and count; the SupportsGetAllOut
			/// flag below makes the base class use this route.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FMCRecordGetDeltas(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrDelta value)
			{
				return FMCRecordSetDelta(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref FmrDelta value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref FmrDelta value, out int index)
			{
				return FMCRecordAddDelta(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrDelta value)
			{
				return FMCRecordInsertDelta(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrDelta value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FMCRecordGetDeltaCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FMCRecordGetDeltaCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FMCRecordSetDeltaCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FMCRecordRemoveDeltaAt(handle, index);
			}

			/// <summary>
			/// Range removal throws; deltas leave by position through RemoveAtNative or all
			/// together through ClearNative.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FMCRecordClearDeltas(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Together with the next two properties, this steers the base class to the
			/// add-with-index and out-array routes, the ones this class forwards to native code.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}
	}
}
