/*
 * Wraps a native biometric record held in the NBiometrics library behind a managed NObject handle,
 * using P/Invoke for every operation. The static Check, GetSize and GetQuality methods inspect a
 * serialized record in a byte array or NBuffer without building an object. Each public constructor
 * first obtains a native handle from one of the private Create helpers and then chains to the
 * private handle constructor, which hands ownership to the NObject base. The Quality and
 * CbeffProductType properties read and write the live native record through SafeHandle. Every
 * native call returns a status code that is passed to NResult.Check before any output is used.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;
using NSizeType = System.UIntPtr;

namespace Neurotec.Biometrics
{
	public sealed class NLRecord : NObject, ICloneable
	{
		static NLRecord()
		{
			// Registers the native type with its managed class, plus the related types listed; the
			// lambda lets the map build an NLRecord from a bare handle through the private
			// constructor.
			NTypeMap.Add(NLRecordTypeOf, typeof(NLRecord), h => new NLRecord(h),
				typeof(NLTemplate),
				typeof(NBiometricTypes), typeof(NBiometricEngineTypes)
			);
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(NLRecordTypeOf, true); } }

		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int NLRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCheckN(HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCheck([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetSizeMemN(HNObject hBuffer, out NSizeType value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetSizeMem([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, out NSizeType value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetQualityMemN(HNObject hBuffer, out byte value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetQualityMem([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, out byte value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCreate(uint flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCreateFromMemoryN(HNObject hBuffer, uint flags, out NSizeType pSize, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCreateFromMemory([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, uint flags, out NSizeType pSize, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int NLRecordCreateFromNLRecord(HNObject hSrcRecord, NTemplateSize dstTemplateSize, uint flags, out HNObject hDstRecord);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetQuality(HNObject hRecord, out byte value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordSetQuality(HNObject hRecord, byte value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordGetCbeffProductType(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics")]
		private static extern int NLRecordSetCbeffProductType(HNObject hRecord, ushort value);

		#endregion

		/// <summary>
		/// Creates an empty native record; the public parameterless constructor reaches this with
		/// flags 0.
		/// </summary>
		private static HNObject Create(uint flags)
		{
			HNObject hRecord;
			NResult.Check(NLRecordCreate(flags, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Builds a new native record from the source record's handle, sized to dstTemplateSize, so
		/// the source object is left in place and the copy gets its own handle.
		/// </summary>
		private static HNObject Create(NLRecord hSrcRecord, NTemplateSize dstTemplateSize, uint flags)
		{
			HNObject hRecord;
			NResult.Check(NLRecordCreateFromNLRecord(hSrcRecord.SafeHandle, dstTemplateSize, flags, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Used by constructors that do not expose the consumed byte count, so the size is read and
		/// discarded.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		/// <summary>
		/// Parses a record from the start of the buffer and reports how many bytes it used, for
		/// example to step past this record when several are packed together.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject hRecord;
			NSizeType nSize;
			NResult.Check(NLRecordCreateFromMemoryN(buffer.SafeHandle, flags, out nSize, out hRecord));
			try
			{
				// A byte count above int.MaxValue, such as 3,000,000,000, fits in uint but fails
				// the checked int conversion and throws OverflowException.
				size = checked((int)(uint)nSize);
			}
			catch
			{
				// The native record already exists at this point, so it is released before
				// rethrowing rather than being left without an owner.
				hRecord.Dispose();
				throw;
			}

			return hRecord;
		}

		private static HNObject Create(byte[] buffer)
		{
			HNObject hRecord;
			NSizeType size;
			// A null array is sent with length 0 instead of throwing here, unlike the NBuffer
			// overloads, and flags are fixed at 0.
			NResult.Check(NLRecordCreateFromMemory(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), 0, out size, out hRecord));
			try
			{
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}

			return hRecord;
		}

		#region Public constructors

		/// <summary>
		/// Every public constructor ends here, so the base class takes ownership of a handle that
		/// has already passed NResult.Check.
		/// </summary>
		private NLRecord(HNObject handle)
			: base(handle)
		{
		}

		public NLRecord()
			: this(0)
		{
		}

		public NLRecord(uint flags)
			: this(Create(flags))
		{
		}

		public NLRecord(byte[] buffer)
			: this(Create(buffer))
		{
		}

		public NLRecord(NBuffer buffer)
			: this(Create(buffer, 0))
		{

		}

		public NLRecord(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{

		}

		public NLRecord(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{

		}

		public NLRecord(NLRecord record, NTemplateSize templateSize)
			: this(Create(record, templateSize, 0))
		{
		}

		public NLRecord(NLRecord record, NTemplateSize templateSize, uint flags)
			: this(Create(record, templateSize, flags))
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The byte-array form passes a null array on with length 0, while the NBuffer form throws
		/// ArgumentNullException before any native call.
		/// </summary>
		public static void Check(byte[] buffer)
		{
			NResult.Check(NLRecordCheck(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length)));
		}

		public static void Check(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			NResult.Check(NLRecordCheckN(buffer.SafeHandle));
		}

		/// <summary>
		/// Returns the record's byte length as stored in the buffer, converted with the same
		/// checked int conversion used when parsing.
		/// </summary>
		public static int GetSize(byte[] buffer)
		{
			NSizeType size;
			NResult.Check(NLRecordGetSizeMem(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), out size));
			return checked((int)(uint)size);
		}

		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			NSizeType size;
			NResult.Check(NLRecordGetSizeMemN(buffer.SafeHandle, out size));
			return checked((int)(uint)size);
		}

		/// <summary>
		/// Reads only the quality value out of the serialized data, so no NLRecord object or native
		/// handle is created.
		/// </summary>
		public static byte GetQuality(byte[] buffer)
		{
			byte value;
			NResult.Check(NLRecordGetQualityMem(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), out value));
			return value;
		}

		public static byte GetQuality(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			byte value;
			NResult.Check(NLRecordGetQualityMemN(buffer.SafeHandle, out value));
			return value;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Each get and set goes straight to the native record, so nothing is cached and a value
		/// set here is seen by any other wrapper of the same handle.
		/// </summary>
		public byte Quality
		{
			get
			{
				byte value;
				NResult.Check(NLRecordGetQuality(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NLRecordSetQuality(SafeHandle, value));
			}
		}

		/// <summary>
		/// Stored as a ushort in the native record; like Quality, every access is a native call
		/// checked through NResult.Check.
		/// </summary>
		public ushort CbeffProductType
		{
			get
			{
				ushort value;
				NResult.Check(NLRecordGetCbeffProductType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NLRecordSetCbeffProductType(SafeHandle, value));
			}
		}

		#endregion
	}
}
