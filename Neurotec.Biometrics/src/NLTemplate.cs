/*
 * Wraps a native template that holds an ordered list of NLRecord objects in the NBiometrics
 * library, using P/Invoke for every operation. Static methods compute the serialized size for a
 * set of record sizes, and they validate a serialized template or read its size or record count
 * from a byte array or NBuffer without building an object. Each public constructor creates or
 * parses a native handle through a private Create helper and chains to the private handle
 * constructor. That constructor also builds the Records collection, whose overrides map each list
 * operation onto one native call on the owning template's handle.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.IO;
using Neurotec.Interop;
using NSizeType = System.UIntPtr;

namespace Neurotec.Biometrics
{
	public sealed class NLTemplate : NObject, ICloneable
	{
		static NLTemplate()
		{
			// Registers the native type with its factory lambda and the related types listed, so
			// the map can wrap a bare handle through the private constructor.
			NTypeMap.Add(NLTemplateTypeOf, typeof(NLTemplate), h => new NLTemplate(h), typeof(NTemplate), typeof(NLRecord));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(NLTemplateTypeOf, true); } }

		/// <summary>
		/// 0xFF is 255, the largest value a single byte can hold.
		/// </summary>
		public const int MaxRecordCount = 0xFF;

		/// <summary>
		/// A single bit (0x100) that callers can OR into the flags passed to the constructors; this
		/// class only forwards it to native code.
		/// </summary>
		public const uint FlagProcessFirstRecordOnly = 0x00000100;

		#region Native functions

		[DllImport("NBiometrics")]
		private static extern int NLTemplateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCalculateSize(int recordCount, IntPtr arRecordSizes, out NSizeType size);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCheckN(HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCheck([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateGetSizeMemN(HNObject hBuffer, out NSizeType value);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateGetSizeMem([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, out NSizeType value);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateGetRecordCountMemN(HNObject hBuffer, out int value);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateGetRecordCountMem([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, out int value);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCreateEx(uint flags, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCreateFromMemoryN(HNObject hBuffer, uint flags, out NSizeType size, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NLTemplateCreateFromMemory([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, NSizeType bufferSize, uint flags, out NSizeType size, out HNObject hFTemplate);

		#endregion

		/// <summary>
		/// Uses the Ex creation function; the parameterless public constructor reaches this with
		/// flags 0.
		/// </summary>
		private static HNObject Create(uint flags)
		{
			HNObject hTemplate;
			NResult.Check(NLTemplateCreateEx(flags, out hTemplate));
			return hTemplate;
		}

		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		/// <summary>
		/// Parses a template from the buffer and reports the bytes consumed, so a caller can
		/// continue reading data that follows it.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject hRecord;
			NSizeType nSize;
			NResult.Check(NLTemplateCreateFromMemoryN(buffer.SafeHandle, flags, out nSize, out hRecord));
			try
			{
				size = checked((int)(uint)nSize);
			}
			catch
			{
				// The native template is already created when the size conversion fails, so it is
				// disposed before the exception propagates.
				hRecord.Dispose();
				throw;
			}

			return hRecord;
		}

		private static HNObject Create(byte[] buffer)
		{
			HNObject hTemplate;
			NSizeType size;
			// A null array is sent with length 0 rather than rejected here, and flags are fixed at
			// 0.
			NResult.Check(NLTemplateCreateFromMemory(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), 0, out size, out hTemplate));
			try
			{
			}
			catch
			{
				hTemplate.Dispose();
				throw;
			}

			return hTemplate;
		}

		#region Public static methods

		/// <summary>
		/// Each int size is copied into a native array of pointer-sized values; the using block
		/// frees that array as soon as the call returns, so arr.Ptr is valid only during the call.
		/// </summary>
		public static int CalculateSize(int[] recordSizes)
		{
			NSizeType size;
			using (UIntPtrArray arr = new UIntPtrArray(recordSizes))
			{
				NResult.Check(NLTemplateCalculateSize(arr.Length, arr.Ptr, out size));
			}
			// A total above int.MaxValue throws OverflowException instead of wrapping to a
			// negative size.
			return checked((int)(uint)size);
		}

		public static void Check(byte[] buffer)
		{
			NResult.Check(NLTemplateCheck(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length)));
		}

		public static void Check(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			NResult.Check(NLTemplateCheckN(buffer.SafeHandle));
		}

		/// <summary>
		/// The byte-array form sends a null array with length 0, whereas the NBuffer form throws
		/// ArgumentNullException first.
		/// </summary>
		public static int GetSize(byte[] buffer)
		{
			NSizeType size;
			NResult.Check(NLTemplateGetSizeMem(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), out size));
			return checked((int)(uint)size);
		}

		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			NSizeType size;
			NResult.Check(NLTemplateGetSizeMemN(buffer.SafeHandle, out size));
			return checked((int)(uint)size);
		}

		/// <summary>
		/// Reads the record count from the serialized header without parsing the records into
		/// objects.
		/// </summary>
		public static int GetRecordCount(byte[] buffer)
		{
			int value;
			NResult.Check(NLTemplateGetRecordCountMem(buffer, (UIntPtr)(uint)(buffer == null ? 0 : buffer.Length), out value));
			return value;
		}

		public static int GetRecordCount(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			int value;
			NResult.Check(NLTemplateGetRecordCountMemN(buffer.SafeHandle, out value));
			return value;
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Every public constructor chains here, so _records is always created once with this
		/// template as owner.
		/// </summary>
		private NLTemplate(HNObject handle)
			: base(handle)
		{
			this._records = new RecordCollection(this);
		}

		public NLTemplate()
			: this(0)
		{
		}

		public NLTemplate(uint flags)
			: this(Create(flags))
		{
		}

		public NLTemplate(byte[] buffer)
			: this(Create(buffer))
		{
		}

		public NLTemplate(NBuffer buffer)
			: this(Create(buffer, 0))
		{

		}

		public NLTemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{

		}

		public NLTemplate(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{

		}

		#endregion

		#region Public properties

		/// <summary>
		/// Readonly and set only in the private constructor, so Records returns the same collection
		/// for the template's lifetime.
		/// </summary>
		private readonly RecordCollection _records;
		public RecordCollection Records { get { return this._records; } }
		#endregion

		#region Record collection class

		/// <summary>
		/// Holds no records itself; the base collection passes the owner's handle to these
		/// overrides, and each one returns the raw native status.
		/// </summary>
		public sealed class RecordCollection : NObjectCollection<NLRecord>
		{
			#region Native functions

			[DllImport("NBiometrics")]
			private static extern int NLTemplateGetRecordCount(HNObject hFTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateGetRecordEx(HNObject hFTemplate, int index, out HNObject value);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateGetRecordCapacity(HNObject hTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateSetRecordCapacity(HNObject hTemplate, int value);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateSetRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateAddRecordEx(HNObject hTemplate, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateInsertRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateRemoveRecordAt(HNObject hTemplate, int index);

			[DllImport("NBiometrics")]
			private static extern int NLTemplateClearRecords(HNObject hTemplate);

			#endregion

			#region Constructors

			internal RecordCollection(NLTemplate owner)
				: base(owner)
			{
			}

			#endregion

			#region Methods

			/// <summary>
			/// Returns in hValue a handle to the record at the index inside the template.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NLTemplateGetRecordEx(handle, index, out hValue);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NLTemplateSetRecord(handle, index, hValue);
			}

			/// <summary>
			/// Appends at the end and reports the index assigned by native code, which is the
			/// previous count.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NLTemplateAddRecordEx(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NLTemplateInsertRecord(handle, index, hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NLTemplateGetRecordCount(handle, out value);
			}

			/// <summary>
			/// Capacity is how many records the native template can hold before growing, separate
			/// from the current count.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NLTemplateGetRecordCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NLTemplateSetRecordCapacity(handle, value);
			}

			/// <summary>
			/// Later records shift down by one, so their indexes change after this call.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NLTemplateRemoveRecordAt(handle, index);
			}

			/// <summary>
			/// Removes every record from the native template in one native call.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return NLTemplateClearRecords(handle);
			}

			#endregion
		}

		#endregion
	}
}
