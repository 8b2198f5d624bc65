/*
 * Wraps a native ANTemplate object from the NBiometrics library and gives managed code ways to
 * build, read, convert and save it. Each constructor first runs a static Create helper. That
 * helper calls one native factory: empty, from version and transaction strings, from a file,
 * stream, byte array or NBuffer, from an NTemplate or FMRecord, or by converting another
 * ANTemplate to a version. The raw handle then goes to the private constructor. Instance methods
 * and properties make one native call on SafeHandle each, and results are never cached. Wherever a
 * new handle must be wrapped (saved buffers, NTemplate conversion, added records), the handle is
 * disposed if wrapping throws. The nested RecordCollection reads records by index from the same
 * native template, and new records enter only through its typed AddTypeN methods.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Collections;
using Neurotec.Collections.ObjectModel;
using Neurotec.Images;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Sound;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// The only managed instance field is _records; the template's contents are read and written
	/// through native calls on the handle held by the NObject base.
	/// </summary>
	public sealed class ANTemplate : NObject, ICloneable
	{
		#region Class constants

		/// <summary>
		/// Each flag is a single bit, from 0x00020000 (bit 17) up to 0x00800000 (bit 23). They can
		/// be combined with bitwise OR into the uint flags argument of the constructors, Save and
		/// ToNTemplate. For example, FlagUseTwoDigitIdc | FlagUseTwoDigitFieldNumber gives
		/// 0x000C0000.
		/// </summary>
		public const uint FlagLeaveInvalidRecordsUnvalidated = 0x00020000;

		public const uint FlagUseTwoDigitIdc = 0x00040000;

		public const uint FlagUseTwoDigitFieldNumber = 0x00080000;

		public const uint FlagUseTwoDigitFieldNumberType1 = 0x00100000;

		public const uint FlagAllowOutOfBoundsResolution = 0x00200000;

		public const uint FlagSkipNistMinutiaNeighbors = 0x00400000;

		public const uint FlagConvertNotSupportedImages = 0x00800000;

		/// <summary>
		/// These limits are public for callers; no method in this class compares against them
		/// before calling the native Add functions.
		/// </summary>
		public const uint MaxAnrecordCount = 1000;

		public const uint MaxType8RecordCount = 2;

		#endregion

		#region Class constructor

		/// <summary>
		/// Runs once, before the class is first used. It assigns every readonly version field and
		/// then registers the class with NTypeMap.
		/// </summary>
		static ANTemplate()
		{
			// Each value puts in one ushort the pair shown in its field name. For example, 0x0502
			// for Version52 has high byte 0x05 and low byte 0x02. The cast to ushort comes first,
			// then the conversion to NVersion.
			Version20 = (NVersion)(ushort)0x0200;
			Version21 = (NVersion)(ushort)0x0201;
			Version30 = (NVersion)(ushort)0x0300;
			Version40 = (NVersion)(ushort)0x0400;
			Version50 = (NVersion)(ushort)0x0500;
			Version51 = (NVersion)(ushort)0x0501;
			Version52 = (NVersion)(ushort)0x0502;
			// VersionCurrent is assigned the same value as Version52, so code that compares a
			// template's Version against either field gets the same answer.
			VersionCurrent = Version52;

			// Binds the native type handle from ANTemplateTypeOf to this class. The lambda lets
			// the framework turn a raw handle into an ANTemplate through the private constructor.
			// The array lists the record, image and template types registered alongside it.
			NTypeMap.Add(ANTemplateTypeOf, typeof(ANTemplate), h => new ANTemplate(h),
				new Type[] { typeof(ANRecord), typeof(NTemplate), typeof(NImage), typeof(ANType1Record), typeof(ANType2Record), typeof(ANType3Record),
					typeof(ANType4Record), typeof(ANType5Record), typeof(ANType6Record), typeof(ANType7Record), typeof(ANType8Record), typeof(ANType9Record),
					typeof(ANType10Record), typeof(ANType11Record), typeof(ANType13Record), typeof(ANType14Record), typeof(ANType15Record),
					typeof(ANType16Record), typeof(ANType17Record), typeof(ANType20Record), typeof(ANType21Record), typeof(ANType99Record) });
		}

		#endregion

		#region Class fields

		/// <summary>
		/// Readonly statics, so after the static constructor has set them they cannot be
		/// reassigned.
		/// </summary>
		public static readonly NVersion Version20;
		public static readonly NVersion Version21;
		public static readonly NVersion Version30;
		public static readonly NVersion Version40;
		public static readonly NVersion Version50;
		public static readonly NVersion Version51;
		public static readonly NVersion Version52;
		public static readonly NVersion VersionCurrent;

		#endregion

		#region Class properties

		/// <summary>
		/// Each get asks the native library for the type through ANTemplateTypeOf.
		/// </summary>
		public static NType NativeType
		{
			get { return GetObject<NType>(ANTemplateTypeOf, true); }
		}

		#endregion

		#region Class methods

		/// <summary>
		/// GetArray supplies the buffer pointer and length that ANTemplateGetVersionsEx expects and
		/// returns the filled entries as an array.
		/// </summary>
		public static NVersion[] GetVersions()
		{
			return GetArray<NVersion>(ANTemplateGetVersionsEx);
		}

		/// <summary>
		/// The answer comes from the native library, not from the Version fields declared in this
		/// class.
		/// </summary>
		public static bool IsVersionSupported(NVersion version)
		{
			bool rv;
			NResult.Check(ANTemplateIsVersionSupported(version, out rv));
			return rv;
		}

		/// <summary>
		/// The name arrives as a native HNString handle. The using block releases that handle once
		/// ToString has produced the managed string, including when ToString throws.
		/// </summary>
		public static string GetVersionName(NVersion version)
		{
			HNString hValue;
			NResult.Check(ANTemplateGetVersionNameN(version, out hValue));
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Every public constructor reaches here with a handle from a static Create helper. Because
		/// Create runs while the constructor arguments are evaluated, null checks and native
		/// failures surface before any ANTemplate instance exists. The record collection is built
		/// around this instance, so it works on this template's handle.
		/// </summary>
		private ANTemplate(HNObject handle)
			: base(handle)
		{
			_records = new RecordCollection(this);
		}

		/// <summary>
		/// Empty template with flags 0; no version is passed, so ANTemplateCreate decides it.
		/// </summary>
		public ANTemplate()
			: this(Create(0))
		{
		}

		/// <summary>
		/// Same as the parameterless form, but the given flags go to ANTemplateCreate.
		/// </summary>
		public ANTemplate(uint flags)
			: this(Create(flags))
		{
		}

		/// <summary>
		/// Creates an empty template of a chosen version, for example ANTemplate.Version30; the
		/// overload without flags passes 0.
		/// </summary>
		public ANTemplate(NVersion version)
			: this(Create(version, 0))
		{
		}

		public ANTemplate(NVersion version, uint flags)
			: this(Create(version, flags))
		{
		}

		/// <summary>
		/// tot, dai, ori and tcn go as native strings to
		/// ANTemplateCreateWithTransactionInformationN along with the version. The overloads
		/// without flags pass 0.
		/// </summary>
		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn, uint flags)
			: this(Create(version, tot, dai, ori, tcn, flags))
		{
		}

		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn)
			: this(Create(version, tot, dai, ori, tcn, 0))
		{
		}

		/// <summary>
		/// Without a version argument these use ANTemplateCreateWithTransactionInformationExN,
		/// which has no version parameter at all.
		/// </summary>
		public ANTemplate(string tot, string dai, string ori, string tcn, uint flags)
			: this(Create(tot, dai, ori, tcn, flags))
		{
		}

		public ANTemplate(string tot, string dai, string ori, string tcn)
			: this(Create(tot, dai, ori, tcn, 0))
		{
		}

		/// <summary>
		/// Parses a whole managed byte array. The count of bytes the parser reports as used is
		/// discarded here; use the NBuffer overload with out size to get it.
		/// </summary>
		public ANTemplate(byte[] buffer, uint flags)
			: this(Create(buffer, flags))
		{

		}

		public ANTemplate(byte[] buffer)
			: this(Create(buffer, 0))
		{

		}

		/// <summary>
		/// A null stream is rejected with ArgumentNullException before any native call.
		/// </summary>
		public ANTemplate(NStream stream, uint flags)
			: this(Create(stream, flags))
		{
		}

		public ANTemplate(NStream stream)
			: this(Create(stream, 0))
		{
		}

		/// <summary>
		/// A single string plus optional flags means a file path to load. The four-string overloads
		/// instead build a new template from transaction fields.
		/// </summary>
		public ANTemplate(string fileName, uint flags)
			: this(Create(fileName, flags))
		{
		}

		public ANTemplate(string fileName)
			: this(Create(fileName, 0))
		{
		}

		/// <summary>
		/// size receives how many bytes of buffer the native parser reports as used, as an int.
		/// This lets a caller find where a following item in the same buffer starts.
		/// </summary>
		public ANTemplate(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}

		public ANTemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{

		}

		/// <summary>
		/// Same as the NBuffer overload with size, with flags 0 and the consumed size dropped.
		/// </summary>
		public ANTemplate(NBuffer buffer)
			: this(Create(buffer, 0))
		{
		}

		/// <summary>
		/// Converts an NTemplate into a new template of the given version. type9RecordFmtStd is
		/// forwarded unchanged to the native converter, and a null nTemplate throws
		/// ArgumentNullException.
		/// </summary>
		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn, bool type9RecordFmtStd, NTemplate nTemplate, uint flags)
			: this(Create(version, tot, dai, ori, tcn, type9RecordFmtStd, nTemplate, flags))
		{
		}

		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn, bool type9RecordFmtStd, NTemplate nTemplate)
			: this(Create(version, tot, dai, ori, tcn, type9RecordFmtStd, nTemplate, 0))
		{
		}

		/// <summary>
		/// Builds a template of the given version from an FMRecord plus the four transaction
		/// strings; a null fmRecord throws ArgumentNullException.
		/// </summary>
		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn, FMRecord fmRecord, uint flags)
			: this(Create(version, tot, dai, ori, tcn, fmRecord, flags))
		{
		}

		public ANTemplate(NVersion version, string tot, string dai, string ori, string tcn, FMRecord fmRecord)
			: this(Create(version, tot, dai, ori, tcn, fmRecord, 0))
		{
		}

		/// <summary>
		/// Makes a new native template from an existing one at the requested version. This wrapper
		/// does not dispose or replace the source object, which stays with the caller.
		/// </summary>
		public ANTemplate(ANTemplate anTemplate, NVersion version, uint flags)
			: this(Create(anTemplate, version, flags))
		{
		}

		public ANTemplate(ANTemplate anTemplate, NVersion version)
			: this(Create(anTemplate, version, 0))
		{
		}

		#endregion

		#region Private methods

		#region Native

		/// <summary>
		/// Every import binds to the NBiometrics library with the Winapi calling convention. Each
		/// returns an int result code that the callers hand to NResult.Check, and any produced
		/// object or value comes back through an out parameter.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreate(uint flags, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateEx2(NVersion version, uint flags, out HNObject hTemplate);

		/// <summary>
		/// Unlike the other queries, this one fills a caller-supplied block of memory of the given
		/// length rather than returning a handle.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateGetVersionsEx(IntPtr value, int valueLength);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateIsVersionSupported(NVersion version, out bool value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateGetVersionNameN(NVersion version, out HNString hValue);

		/// <summary>
		/// The N-suffixed imports take strings as HNString handles, which the callers produce with
		/// NStringWrapper.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateWithTransactionInformationN(NVersion version, HNString hTot, HNString hDai, HNString hOri, HNString hTcn, uint flags, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateWithTransactionInformationExN(HNString hTot, HNString hDai, HNString hOri, HNString hTcn, uint flags, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromFileEx2N(HNString hFileName, uint flags, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromStreamEx2(HNObject hStream, uint flags, out HNObject hTemplate);

		/// <summary>
		/// There are two memory entry points. This one reads from an NBuffer handle; the next takes
		/// a managed byte array (pinned by the marshaler for the call) with an explicit size. Both
		/// report the bytes used through pSize.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromMemoryEx2N(HNObject hBuffer, uint flags, out UIntPtr pSize, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromMemoryEx2(byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr pSize, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromNTemplateExN(NVersion version, HNString hTot, HNString hDai, HNString hOri, HNString hTcn, bool type9RecordFmtStd, HNObject hNTemplate, uint flags, out HNObject hTemplate);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromFMRecordN(NVersion version, HNString hTot, HNString hDai, HNString hOri, HNString hTcn, HNObject hFMRecord, uint flags, out HNObject hTemplate);

		/// <summary>
		/// The source is passed only as its handle; the new template comes back as a separate
		/// handle.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCreateFromANTemplate(HNObject hSrcTemplate, NVersion version, uint flags, out HNObject hTemplate);

		/// <summary>
		/// Both save entry points take a BdifEncodingType together with flags; one writes to a
		/// named file, the other returns a new buffer handle.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateSaveToFileExN(HNObject hTemplate, HNString hFileName, BdifEncodingType encodingType, uint flags);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateSaveToMemoryN(HNObject hTemplate, BdifEncodingType encodingType, uint flags, out HNObject hBuffer);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateToNTemplate(HNObject hTemplate, uint flags, out HNObject phNTemplate);

		/// <summary>
		/// Two separate validity queries, one per entry point. Both answer for the template handle
		/// passed in.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateIsValidated(HNObject hTemplate, out bool value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateCheckValidity(HNObject hTemplate, out bool value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
		private static extern int ANTemplateGetVersion(HNObject hTemplate, out NVersion value);

		#endregion

		#region Create

		/// <summary>
		/// Each Create helper returns the raw native handle for the private constructor and does
		/// not wrap it itself.
		/// </summary>
		private static HNObject Create(uint flags)
		{
			HNObject hValue;
			NResult.Check(ANTemplateCreate(flags, out hValue));
			return hValue;
		}

		private static HNObject Create(NVersion version, uint flags)
		{
			HNObject hValue;
			NResult.Check(ANTemplateCreateEx2(version, flags, out hValue));
			return hValue;
		}

		/// <summary>
		/// NStringWrapper turns each managed string into a native string handle that lives for the
		/// duration of the call. The four using blocks close only after the native call has
		/// returned, so rv is already filled when the wrappers are disposed.
		/// </summary>
		private static HNObject Create(NVersion version, string tot, string dai, string ori, string tcn, uint flags)
		{
			HNObject rv;
			using (var hTot = new NStringWrapper(tot))
			using (var hDai = new NStringWrapper(dai))
			using (var hOri = new NStringWrapper(ori))
			using (var hTcn = new NStringWrapper(tcn))
			{
				NResult.Check(ANTemplateCreateWithTransactionInformationN(version, hTot, hDai, hOri, hTcn, flags, out rv));
			}
			return rv;
		}

		/// <summary>
		/// Same as the versioned overload but calls the Ex entry point, which takes no version.
		/// </summary>
		private static HNObject Create(string tot, string dai, string ori, string tcn, uint flags)
		{
			HNObject rv;
			using (var hTot = new NStringWrapper(tot))
			using (var hDai = new NStringWrapper(dai))
			using (var hOri = new NStringWrapper(ori))
			using (var hTcn = new NStringWrapper(tcn))
			{
				NResult.Check(ANTemplateCreateWithTransactionInformationExN(hTot, hDai, hOri, hTcn, flags, out rv));
			}
			return rv;
		}

		/// <summary>
		/// The path is wrapped as a native string; the file is opened and read by the native call,
		/// not by managed code.
		/// </summary>
		private static HNObject Create(string fileName, uint flags)
		{
			using (var hFileName = new NStringWrapper(fileName))
			{
				HNObject rv;
				NResult.Check(ANTemplateCreateFromFileEx2N(hFileName, flags, out rv));
				return rv;
			}
		}

		/// <summary>
		/// The null check runs before stream.SafeHandle is read. A null argument therefore gives
		/// ArgumentNullException naming the parameter, not a NullReferenceException.
		/// </summary>
		private static HNObject Create(NStream stream, uint flags)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			HNObject hValue;
			NResult.Check(ANTemplateCreateFromStreamEx2(stream.SafeHandle, flags, out hValue));
			return hValue;
		}

		/// <summary>
		/// buffer.Length is cast to uint and wrapped in UIntPtr as the size. A zero-length array
		/// passes size 0, and the result is left to the native parser. The size the parser reports
		/// as used is received but not returned.
		/// </summary>
		private static HNObject Create(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject rv;
			UIntPtr size;
			NResult.Check(ANTemplateCreateFromMemoryEx2(buffer, new UIntPtr((uint)buffer.Length), flags, out size, out rv));
			try
			{
				return rv;
			}
			catch
			{
				rv.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The null check comes first, so no native call is made for a null buffer.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject rv;
			UIntPtr nSize;
			NResult.Check(ANTemplateCreateFromMemoryEx2N(buffer.SafeHandle, flags, out nSize, out rv));
			try
			{
				// The consumed size is narrowed to int in a checked context. For example, 1,500
				// becomes 1500, while 3,000,000,000 exceeds int.MaxValue and throws
				// OverflowException. The catch then disposes rv before rethrowing, so the new
				// native template is released rather than left without an owner.
				size = checked((int)(uint)nSize);
				return rv;
			}
			catch
			{
				rv.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Delegates to the size-reporting overload and drops the size.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		/// <summary>
		/// Fills in Version40 as the version and forwards to the versioned overload.
		/// </summary>
		private static HNObject Create(string tot, string dai, string ori, string tcn, bool type9RecordFmtStd, NTemplate nTemplate, uint flags)
		{
			return Create(Version40, tot, dai, ori, tcn, type9RecordFmtStd, nTemplate, flags);
		}

		private static HNObject Create(NVersion version, string tot, string dai, string ori, string tcn, bool type9RecordFmtStd, NTemplate nTemplate, uint flags)
		{
			// nTemplate is checked before any string wrapper is made, so a null argument allocates
			// nothing native.
			if (nTemplate == null) throw new ArgumentNullException("nTemplate");
			HNObject rv;
			using (var hTot = new NStringWrapper(tot))
			using (var hDai = new NStringWrapper(dai))
			using (var hOri = new NStringWrapper(ori))
			using (var hTcn = new NStringWrapper(tcn))
			{
				NResult.Check(ANTemplateCreateFromNTemplateExN(version, hTot, hDai, hOri, hTcn, type9RecordFmtStd,
					nTemplate.SafeHandle, flags, out rv));
			}
			return rv;
		}

		private static HNObject Create(NVersion version, string tot, string dai, string ori, string tcn, FMRecord fmRecord, uint flags)
		{
			// The same order applies here: null check first, then the string wrappers, then one
			// native call.
			if (fmRecord == null) throw new ArgumentNullException("fmRecord");
			HNObject rv;
			using (var hTot = new NStringWrapper(tot))
			using (var hDai = new NStringWrapper(dai))
			using (var hOri = new NStringWrapper(ori))
			using (var hTcn = new NStringWrapper(tcn))
			{
				NResult.Check(ANTemplateCreateFromFMRecordN(version, hTot, hDai, hOri, hTcn,
					fmRecord.SafeHandle, flags, out rv));
			}
			return rv;
		}

		/// <summary>
		/// The source template must be non-null because its SafeHandle is passed to the native
		/// converter.
		/// </summary>
		private static HNObject Create(ANTemplate anTemplate, NVersion version, uint flags)
		{
			if (anTemplate == null) throw new ArgumentNullException("anTemplate");
			HNObject rv;
			NResult.Check(ANTemplateCreateFromANTemplate(anTemplate.SafeHandle, version, flags, out rv));
			return rv;
		}

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// These Save overloads fill in BdifEncodingType.Traditional and flags 0 where the caller
		/// leaves them out, and end in the four-argument file form.
		/// </summary>
		public void Save(string fileName)
		{
			Save(fileName, BdifEncodingType.Traditional, 0);
		}

		public void Save(string fileName, uint flags)
		{
			Save(fileName, BdifEncodingType.Traditional, flags);
		}

		public void Save(string fileName, BdifEncodingType encodingType)
		{
			Save(fileName, encodingType, 0);
		}

		/// <summary>
		/// Writes this template to fileName through the native library. The wrapped path lives only
		/// until the call returns.
		/// </summary>
		public void Save(string fileName, BdifEncodingType encodingType, uint flags)
		{
			using (var hFileName = new NStringWrapper(fileName))
			{
				NResult.Check(ANTemplateSaveToFileExN(SafeHandle, hFileName, encodingType, flags));
			}
		}

		/// <summary>
		/// Saves to memory with flags 0.
		/// </summary>
		public NBuffer Save(BdifEncodingType encodingType)
		{
			return Save(encodingType, 0);
		}

		/// <summary>
		/// Returns a new NBuffer wrapping the native buffer handle. If FromHandle throws, the
		/// handle is disposed before the exception is rethrown, so the native buffer is not left
		/// without an owner.
		/// </summary>
		public NBuffer Save(BdifEncodingType encodingType, uint flags)
		{
			HNObject hValue;
			NResult.Check(ANTemplateSaveToMemoryN(SafeHandle, encodingType, flags, out hValue));
			try
			{
				return FromHandle<NBuffer>(hValue);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The same wrap-or-dispose pattern as Save to memory, giving a new NTemplate built by the
		/// native converter from this template's contents.
		/// </summary>
		public NTemplate ToNTemplate(uint flags)
		{
			HNObject hTemplate;
			NResult.Check(ANTemplateToNTemplate(SafeHandle, flags, out hTemplate));
			try
			{
				return FromHandle<NTemplate>(hTemplate);
			}
			catch
			{
				hTemplate.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Converts with flags 0.
		/// </summary>
		public NTemplate ToNTemplate()
		{
			return ToNTemplate(0);
		}

		/// <summary>
		/// Each call runs ANTemplateCheckValidity on this handle; the result is not stored in the
		/// managed object.
		/// </summary>
		public bool CheckValidity()
		{
			bool rv;
			NResult.Check(ANTemplateCheckValidity(SafeHandle, out rv));
			return rv;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Not cached: each get makes one native call to ANTemplateIsValidated.
		/// </summary>
		public bool IsValidated
		{
			get
			{
				bool rv;
				NResult.Check(ANTemplateIsValidated(SafeHandle, out rv));
				return rv;
			}
		}

		/// <summary>
		/// The version the native object reports for this template, which can be any supported
		/// version. Compare it with the Version fields or pass it to GetVersionName for a readable
		/// name.
		/// </summary>
		public NVersion Version
		{
			get
			{
				NVersion rv;
				NResult.Check(ANTemplateGetVersion(SafeHandle, out rv));
				return rv;
			}
		}

		#region Records

		/// <summary>
		/// Set once in the private constructor and never replaced, so Records returns the same
		/// collection instance for the template's whole lifetime.
		/// </summary>
		private readonly RecordCollection _records;

		public RecordCollection Records
		{
			get { return _records; }
		}

		/// <summary>
		/// A view of the native template's records built on NObjectCollection. Count, capacity,
		/// indexed reads, RemoveAt and Clear go to native calls. Set, generic Add, Insert, remove
		/// by value, RemoveRange, bulk reads and change notifications throw NotSupportedException.
		/// New records are created only through the typed AddTypeN methods, which return the new
		/// record wrapped as its concrete class.
		/// </summary>
		public sealed class RecordCollection : NObjectCollection<ANRecord>
		{
			#region Private methods

			/// <summary>
			/// Collection-level imports: record count, single record by index, capacity get and
			/// set, removal by index, and clearing all records.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateGetRecordCount(HNObject hTemplate, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateGetRecordEx(HNObject hTemplate, int index, out HNObject value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateGetRecordCapacity(HNObject hTemplate, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateSetRecordCapacity(HNObject hTemplate, int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateRemoveRecordAt(HNObject hTemplate, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateClearRecords(HNObject hTemplate);

			#region Add

			/// <summary>
			/// Each Add import appends a record to the native template and returns its handle in
			/// hRecord. The FromNImage variants take an NImage with encoding choices, and the
			/// FromImageData variants take the image as a buffer handle instead.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType2Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType3Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType3RecordFromNImage(HNObject hTemplate, bool isr, ANImageCompressionAlgorithm ca, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType3RecordFromImageDataN(HNObject hTemplate, bool isr, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType4Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType4RecordFromNImage(HNObject hTemplate, bool isr, ANImageCompressionAlgorithm ca, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType4RecordFromImageDataN(HNObject hTemplate, bool isr, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType5Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType5RecordFromNImage(HNObject hTemplate, bool isr, ANBinaryImageCompressionAlgorithm ca, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType6Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType6RecordFromNImage(HNObject hTemplate, bool isr, ANBinaryImageCompressionAlgorithm ca, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType7Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType8Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType8RecordFromNImage(HNObject hTemplate, ANSignatureType st, ANSignatureRepresentationType srt, bool isr, HNObject hImage, out HNObject hRecord);

			/// <summary>
			/// [In] marshals the pen vector array toward native code only; the count is passed
			/// separately as penVectorCount.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType8RecordFromVectors(HNObject hTemplate, ANSignatureType st, [In] ANPenVector[] penVectors, int penVectorCount, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType9Record(HNObject hTemplate, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType9RecordFromNFRecordEx(HNObject hTemplate, bool fmtStd, HNObject hNFRecord, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType9RecordFromNFRecord(HNObject hTemplate, HNObject hNFRecord, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType9RecordFromFMRecord(HNObject hTemplate, HNObject hFMRecord, byte fingerViewIndex, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType10Record(HNObject hTemplate, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType10RecordFromNImageN(HNObject hTemplate, ANImageType imt, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType10RecordFromImageDataN(HNObject hTemplate, ANImageType imt, HNString hSrc, HNObject hImageBuffer, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType11Record(HNObject hTemplate, uint flags, out HNObject hRecord);

			/// <summary>
			/// The acquisition source is passed by reference as the interop struct
			/// ANAcquisitionSource_, not as the public ANAcquisitionSource type.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType11RecordFromNSoundBufferN(HNObject hTemplate, HNString hSrc, [In] ref ANAcquisitionSource_ acquisitionSource, HNObject hSoundBuffer, uint flags, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType13Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType13RecordFromNImageN(HNObject hTemplate, BdifFPImpressionType imp, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType13RecordFromImageDataN(HNObject hTemplate, BdifFPImpressionType imp, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType14Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType14RecordFromNImageN(HNObject hTemplate, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType14RecordFromImageDataN(HNObject hTemplate, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType15Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType15RecordFromNImageN(HNObject hTemplate, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType15RecordFromImageDataN(HNObject hTemplate, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType16Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType16RecordFromNImageN(HNObject hTemplate, HNString hUdi, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType16RecordFromImageDataN(HNObject hTemplate, HNString hUdi, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType17Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType17RecordFromNImageN(HNObject hTemplate, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType17RecordFromImageDataN(HNObject hTemplate, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType20Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType20RecordFromNImageN(HNObject hTemplate, HNString hSrc, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, HNObject hImage, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType20RecordFromImageDataN(HNObject hTemplate, HNString hSrc, HNObject hImageBuffer, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType21Record(HNObject hTemplate, out HNObject hRecord);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
			private static extern int ANTemplateAddType99Record(HNObject hTemplate, out HNObject hRecord);

			#endregion

			#endregion

			#region Construction

			/// <summary>
			/// Internal: only ANTemplate constructs it, passing itself as owner.
			/// </summary>
			internal RecordCollection(ANTemplate owner)
				: base(owner)
			{
			}

			#endregion

			#region Protected overrided methods

			/// <summary>
			/// Throwing here turns off the base-class features that depend on this mapping for this
			/// collection.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Reads one record by index straight from the native template. Each access sees the
			/// native contents at that moment, including records added through AddTypeN.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return ANTemplateGetRecordEx(handle, index, out hValue);
			}

			/// <summary>
			/// Bulk reads are refused, so records are fetched one index at a time through
			/// GetNative.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Set, Add and Insert are refused, so records can enter only through the typed
			/// AddTypeN methods below, each of which picks the record type.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removal by value is refused; remove records by index with RemoveAt or drop them all
			/// with Clear.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The count is asked of the native template each time, so it reflects records added or
			/// removed through any path.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANTemplateGetRecordCount(handle, out value);
			}

			/// <summary>
			/// Capacity is read from and written to the native template, not managed storage.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return ANTemplateGetRecordCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return ANTemplateSetRecordCapacity(handle, value);
			}

			/// <summary>
			/// The only way here to drop some but not all records is one RemoveAt call per record.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANTemplateRemoveRecordAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removes every record through a single native call.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return ANTemplateClearRecords(handle);
			}

			/// <summary>
			/// Adding or removing collection-changed handlers throws, so this collection raises no
			/// change notifications.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region Public methods

			#region Add

			/// <summary>
			/// Every AddTypeN follows one pattern. It calls the native add on the owning template's
			/// handle, checks the result, and wraps the new handle with FromHandle as the concrete
			/// record type tied to Owner. If wrapping throws, the handle is disposed and the
			/// exception rethrown.
			/// </summary>
			public ANType2Record AddType2()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType2Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType2Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Empty type 3 record; its fields are set afterwards through the returned object.
			/// </summary>
			public ANType3Record AddType3()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType3Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType3Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// A null image is rejected first. isr and ca are forwarded unchanged to the native
			/// encoder together with the image handle.
			/// </summary>
			public ANType3Record AddType3(bool isr, ANImageCompressionAlgorithm ca, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType3RecordFromNImage(_owner.SafeHandle, isr, ca, image.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType3Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Takes the image as a buffer instead of an NImage; a null buffer is rejected before
			/// the native call.
			/// </summary>
			public ANType3Record AddType3(bool isr, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType3RecordFromImageDataN(_owner.SafeHandle, isr, imageBuffer.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType3Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType4Record AddType4()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType4Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType4Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Same shape as the type 3 overloads, but calls the type 4 native entry points.
			/// </summary>
			public ANType4Record AddType4(bool isr, ANImageCompressionAlgorithm ca, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType4RecordFromNImage(_owner.SafeHandle, isr, ca, image.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType4Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType4Record AddType4(bool isr, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType4RecordFromImageDataN(_owner.SafeHandle, isr, imageBuffer.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType4Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType5Record AddType5()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType5Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType5Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Types 5 and 6 take an ANBinaryImageCompressionAlgorithm, not the
			/// ANImageCompressionAlgorithm used by types 3 and 4.
			/// </summary>
			public ANType5Record AddType5(bool isr, ANBinaryImageCompressionAlgorithm bca, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType5RecordFromNImage(_owner.SafeHandle, isr, bca, image.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType5Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType6Record AddType6()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType6Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType6Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType6Record AddType6(bool isr, ANBinaryImageCompressionAlgorithm bca, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType6RecordFromNImage(_owner.SafeHandle, isr, bca, image.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType6Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType7Record AddType7()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType7Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType7Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType8Record AddType8()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType8Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType8Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// The signature type, representation type and isr flag are passed as given along with
			/// the image handle; the image must be non-null.
			/// </summary>
			public ANType8Record AddType8(ANSignatureType st, ANSignatureRepresentationType srt, bool isr, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				NResult.Check(ANTemplateAddType8RecordFromNImage(_owner.SafeHandle, st, srt, isr, image.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType8Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// A null penVectors array is passed with count 0 rather than rejected. Otherwise the
			/// count is the array length; for example, 25 vectors gives 25.
			/// </summary>
			public ANType8Record AddType8(ANSignatureType st, ANPenVector[] penVectors)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType8RecordFromVectors(_owner.SafeHandle, st, penVectors, penVectors == null ? 0 : penVectors.Length, out hRecord));
				try
				{
					return FromHandle<ANType8Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Type 9 and 10 adds take flags; the parameterless forms pass 0.
			/// </summary>
			public ANType9Record AddType9(uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType9Record(_owner.SafeHandle, flags, out hRecord));
				try
				{
					return FromHandle<ANType9Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType9Record AddType9()
			{
				return AddType9(0);
			}

			/// <summary>
			/// Uses the Ex entry point, which takes fmtStd.
			/// </summary>
			public ANType9Record AddType9(bool fmtStd, NFRecord nfRecord, uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType9RecordFromNFRecordEx(_owner.SafeHandle, fmtStd, nfRecord.SafeHandle, flags, out hRecord));
				try
				{
					return FromHandle<ANType9Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType9Record AddType9(bool fmtStd, NFRecord nfRecord)
			{
				return AddType9(fmtStd, nfRecord, 0);
			}

			/// <summary>
			/// The overloads without fmtStd call a different entry point,
			/// ANTemplateAddType9RecordFromNFRecord, rather than the Ex one with a default value
			/// filled in.
			/// </summary>
			public ANType9Record AddType9(NFRecord nfRecord, uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType9RecordFromNFRecord(_owner.SafeHandle, nfRecord.SafeHandle, flags, out hRecord));
				try
				{
					return FromHandle<ANType9Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType9Record AddType9(NFRecord nfRecord)
			{
				return AddType9(nfRecord, 0);
			}

			/// <summary>
			/// fingerViewIndex is forwarded as a byte to the native call, together with the
			/// FMRecord handle.
			/// </summary>
			public ANType9Record AddType9(FMRecord fmRecord, byte fingerViewIndex, uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType9RecordFromFMRecord(_owner.SafeHandle, fmRecord.SafeHandle, fingerViewIndex, flags, out hRecord));
				try
				{
					return FromHandle<ANType9Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType9Record AddType9(FMRecord fmRecord, byte fingerViewIndex)
			{
				return AddType9(fmRecord, fingerViewIndex, 0);
			}

			public ANType10Record AddType10(uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType10Record(_owner.SafeHandle, flags, out hRecord));
				try
				{
					return FromHandle<ANType10Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType10Record AddType10()
			{
				return AddType10(0);
			}

			/// <summary>
			/// The try block sits outside the using. The src wrapper is therefore already disposed
			/// when FromHandle runs, and only hRecord needs cleanup on failure.
			/// </summary>
			public ANType10Record AddType10(ANImageType imt, string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image, uint flags)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType10RecordFromNImageN(_owner.SafeHandle, imt, hSrc, slc, cga, image.SafeHandle, flags, out hRecord));
				}
				try
				{
					return FromHandle<ANType10Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType10Record AddType10(ANImageType imt, string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				return AddType10(imt, src, slc, cga, image, 0);
			}

			/// <summary>
			/// Same as the image overload, but the image comes from a buffer and no scale units or
			/// compression are given.
			/// </summary>
			public ANType10Record AddType10(ANImageType imt, string src, NBuffer imageBuffer, uint flags)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType10RecordFromImageDataN(_owner.SafeHandle, imt, hSrc, imageBuffer.SafeHandle, flags, out hRecord));
				}
				try
				{
					return FromHandle<ANType10Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType10Record AddType10(ANImageType imt, string src, NBuffer imageBuffer)
			{
				return AddType10(imt, src, imageBuffer, 0);
			}

			/// <summary>
			/// Empty type 11 record; the flags-less form passes 0.
			/// </summary>
			public ANType11Record AddType11(uint flags)
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType11Record(_owner.SafeHandle, flags, out hRecord));
				try
				{
					return FromHandle<ANType11Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType11Record AddType11()
			{
				return AddType11(0);
			}

			/// <summary>
			/// soundBuffer is handed over through ToHandle rather than SafeHandle as in the other
			/// overloads.
			/// </summary>
			public ANType11Record AddType11(string src, ANAcquisitionSource acquisitionSource, NSoundBuffer soundBuffer, uint flags)
			{
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					ANAcquisitionSource_ acquisitionSource_;
					// Converts the public acquisition source into its interop struct before the
					// native call that takes it by reference.
					ANAcquisitionSource_.Create(acquisitionSource, out acquisitionSource_);
					NResult.Check(ANTemplateAddType11RecordFromNSoundBufferN(_owner.SafeHandle, hSrc, ref acquisitionSource_, ToHandle(soundBuffer), flags, out hRecord));
				}
				try
				{
					return FromHandle<ANType11Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType11Record AddType11(string src, ANAcquisitionSource acquisitionSource, NSoundBuffer soundBuffer)
			{
				return AddType11(src, acquisitionSource, soundBuffer, 0);
			}

			public ANType13Record AddType13()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType13Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType13Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Type 13 adds take no flags argument, unlike types 9, 10 and 11. imp, src, slc and
			/// cga are forwarded unchanged with the image handle.
			/// </summary>
			public ANType13Record AddType13(BdifFPImpressionType imp, string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType13RecordFromNImageN(_owner.SafeHandle, imp, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType13Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// The buffer-based type 13 add needs only the impression type and src besides the
			/// image data.
			/// </summary>
			public ANType13Record AddType13(BdifFPImpressionType imp, string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType13RecordFromImageDataN(_owner.SafeHandle, imp, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType13Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Types 14, 15, 17 and 20 share one shape: an empty add, an add from an NImage with
			/// src, scale units and compression, and an add from an image buffer with src.
			/// </summary>
			public ANType14Record AddType14()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType14Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType14Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType14Record AddType14(string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType14RecordFromNImageN(_owner.SafeHandle, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType14Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType14Record AddType14(string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType14RecordFromImageDataN(_owner.SafeHandle, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType14Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType15Record AddType15()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType15Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType15Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType15Record AddType15(string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType15RecordFromNImageN(_owner.SafeHandle, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType15Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType15Record AddType15(string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType15RecordFromImageDataN(_owner.SafeHandle, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType15Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType16Record AddType16()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType16Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType16Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Type 16 adds a udi string ahead of src. Both are wrapped as native strings and stay
			/// alive until the native call returns.
			/// </summary>
			public ANType16Record AddType16(string udi, string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hUdi = new NStringWrapper(udi))
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType16RecordFromNImageN(_owner.SafeHandle, hUdi, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType16Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType16Record AddType16(string udi, string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				// The wrappers are created src first, but the arguments are matched by position,
				// so hUdi still goes to the udi parameter and hSrc to the src parameter.
				using (var hSrc = new NStringWrapper(src))
				using (var hUdi = new NStringWrapper(udi))
				{
					NResult.Check(ANTemplateAddType16RecordFromImageDataN(_owner.SafeHandle, hUdi, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType16Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType17Record AddType17()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType17Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType17Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType17Record AddType17(string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType17RecordFromNImageN(_owner.SafeHandle, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType17Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType17Record AddType17(string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType17RecordFromImageDataN(_owner.SafeHandle, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType17Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType20Record AddType20()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType20Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType20Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType20Record AddType20(string src, BdifScaleUnits slc, ANImageCompressionAlgorithm cga, NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType20RecordFromNImageN(_owner.SafeHandle, hSrc, slc, cga, image.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType20Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType20Record AddType20(string src, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
				HNObject hRecord;
				using (var hSrc = new NStringWrapper(src))
				{
					NResult.Check(ANTemplateAddType20RecordFromImageDataN(_owner.SafeHandle, hSrc, imageBuffer.SafeHandle, out hRecord));
				}
				try
				{
					return FromHandle<ANType20Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Types 21 and 99 offer only the empty-record form; their contents are filled in
			/// through the returned object.
			/// </summary>
			public ANType21Record AddType21()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType21Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType21Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			public ANType99Record AddType99()
			{
				HNObject hRecord;
				NResult.Check(ANTemplateAddType99Record(_owner.SafeHandle, out hRecord));
				try
				{
					return FromHandle<ANType99Record>(hRecord, true, Owner);
				}
				catch
				{
					hRecord.Dispose();
					throw;
				}
			}

			#endregion

			#endregion
		}

		#endregion

		#endregion
	}
}
