using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary><see cref="NETemplate"/> is a sequence of records and together they compose a biometric reference.</summary>
	/// <remarks>
	/// <para><b>Version history:</b></para>
	/// <para>
	/// A new feature was added in version 12.4.
	/// With flag <see cref="FlagProcessFirstRecordOnly"/> creation of template can be optimized by processing only the first
	/// record when creating from buffer or when checking template properties.
	/// </para>
	/// <para>
	/// To check for before availability: \htmlinclude Availability-NETemplateFlagProcessFirstRecordOnly.htm
	/// </para>
	/// </remarks>
	/// <seealso cref="NTemplate"/>
	/// <seealso cref="NERecord"/>
	/// <seealso cref="NBuffer"/>
	/// <seealso cref="FlagProcessFirstRecordOnly"/>
	public sealed class NETemplate : NObject, ICloneable
	{
		/// <summary>Maximum record count stored in template.</summary>
		public const int MaxRecordCount = 255;

		/// <summary>
		/// If this flag is used template creation is optimized by skipping all records exept first when creating from buffer or when checking
		/// template properties like <see cref="NETemplate.GetSize(byte[])"/> or <see cref="GetRecordCount(byte[])"/>. For some templates which contain big number of records this will improve
		/// performance. To check for before availability: \htmlinclude Availability-NETemplateFlagProcessFirstRecordOnly.htm
		/// </summary>
		public const uint FlagProcessFirstRecordOnly = 0x100;

		#region Public methods
		/// <summary>
		/// Gets a native type that represents <see cref="NETemplate"/> class.
		/// </summary>
		/// <returns>An <see cref="NType"/> that represents <see cref="NETemplate"/> class.</returns>
		public new static NType NativeType
		{
			get { return GetObject<NType>(NETemplateTypeOf, true); }
		}
		#endregion

		/// <summary>
		/// Calculates required template size, that is capable of holding specified record sizes.
		/// </summary>
		/// <param name="recordSizes">Array of record sizes array.</param>
		/// <returns>Calculated template size.</returns>
		public static int CalculateSize(int[] recordSizes)
		{
			UIntPtr size;
			// The wrapper converts the int sizes to pointer-sized values for the native call and
			// must stay alive until the call returns, hence the using block around it.
			using (UIntPtrArray recordSizesWrapper = new UIntPtrArray(recordSizes))
				NResult.Check(NETemplateCalculateSize(recordSizesWrapper.Length, recordSizesWrapper.Ptr, out size));
			// The native size is pointer-sized; narrowing through uint then checked int throws
			// OverflowException rather than returning a negative or truncated size when it exceeds
			// int.MaxValue.
			return checked((int)(uint)size);
		}

		/// <summary>Checks if the buffer is a valid template buffer.</summary>
		/// <param name="buffer">The buffer to check.</param>
		public static void Check(byte[] buffer)
		{
			// A null array is passed as length 0, so validation of a null buffer is decided by the
			// native side rather than by an ArgumentNullException here.
			NResult.Check(NETemplateCheck(buffer, new UIntPtr(
				buffer != null ? (uint)buffer.Length : 0)));
		}

		/// <summary>Checks if the buffer is a valid template buffer.</summary>
		/// <param name="buffer">The buffer to check.</param>
		public static void Check(NBuffer buffer)
		{
			// Unlike the byte-array overload, the NBuffer overload rejects null before
			// dereferencing SafeHandle.
			if (buffer == null) throw new ArgumentNullException("buffer");
			NResult.Check(NETemplateCheckN(buffer.SafeHandle));
		}

		/// <summary>Gets the memory size of the buffer.</summary>
		/// <param name="buffer">Buffer to get the memory size of.</param>
		/// <returns>The memory size of the buffer.</returns>
		public static int GetSize(byte[] buffer)
		{
			UIntPtr value;
			// Same null-to-zero-length rule as Check(byte[]); a null buffer is reported through
			// NResult.Check, not thrown here.
			NResult.Check(NETemplateGetSizeMem(buffer, new UIntPtr(
				buffer != null ? (uint)buffer.Length : 0), out value));
			// Checked narrowing as in CalculateSize: sizes above int.MaxValue throw
			// OverflowException.
			return checked((int)(uint)value);
		}

		/// <summary>Gets the memory size of the buffer.</summary>
		/// <param name="buffer">Buffer to get the memory size of.</param>
		/// <returns>The memory size of the buffer.</returns>
		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			UIntPtr value;
			NResult.Check(NETemplateGetSizeMemN(buffer.SafeHandle, out value));
			return checked((int)(uint)value);
		}

		/// <summary>Gets the record count of the template.</summary>
		/// <param name="buffer">The buffer to get the record count of.</param>
		/// <returns>The record count of the template.</returns>
		public static int GetRecordCount(byte[] buffer)
		{
			int value;
			// A null array is sent with length 0, leaving its handling to the native function.
			NResult.Check(NETemplateGetRecordCountMem(buffer, new UIntPtr(
				buffer != null ? (uint)buffer.Length : 0), out value));
			return value;
		}

		/// <summary>Gets the record count of the template.</summary>
		/// <param name="buffer">The buffer to get the record count of.</param>
		/// <returns>The record count of the template.</returns>
		public static int GetRecordCount(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			int value;
			NResult.Check(NETemplateGetRecordCountMemN(buffer.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Flags are passed straight through; FlagProcessFirstRecordOnly is the flag defined on
		/// this class.
		/// </summary>
		private static HNObject Create(uint flags)
		{
			HNObject value;
			NResult.Check(NETemplateCreateEx(flags, out value));
			return value;
		}

		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		/// <summary>
		/// Size receives the number of bytes consumed from the buffer, which can be checked against
		/// the buffer length to detect trailing data.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			HNObject handle;
			UIntPtr pSize;
			// The native call hands back a handle even though the managed side may still fail; the
			// try block below owns that handle until it is returned.
			NResult.Check(NETemplateCreateFromMemoryN(buffer.SafeHandle, flags, out pSize, out handle));
			try
			{
				// If the byte count read from the buffer does not fit in an int, the checked cast
				// throws and the freshly created native template is disposed before the exception
				// propagates, so no handle leaks.
				size = checked((int)(uint)pSize);
				return handle;
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		private static HNObject Create(byte[] buffer)
		{
			HNObject handle;
			UIntPtr pSize;
			// Flags are always 0 here, so the byte-array path cannot request first-record-only
			// processing; the count of bytes read is discarded.
			NResult.Check(NETemplateCreateFromMemory(buffer, new UIntPtr(buffer != null ? (uint)buffer.Length : 0), 0, out pSize, out handle));
			try
			{
				return handle;
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Registers the native type with its factory so handles coming back from native code, such
		/// as records read from the collection, are wrapped as NETemplate; the type array lists the
		/// related types NTemplate and NERecord.
		/// </summary>
		static NETemplate()
		{
			NTypeMap.Add(NETemplateTypeOf, typeof(NETemplate), h => new NETemplate(h), new Type[] { typeof(NTemplate), typeof(NERecord) });
		}

		#region Public constructors
		/// <summary>
		/// Every public constructor funnels through here so the record collection is always created
		/// with this template as owner.
		/// </summary>
		private NETemplate(HNObject handle)
			: base(handle)
		{
			// The collection holds no records of its own; each operation goes through the owner's
			// native handle.
			_records = new RecordCollection(this);
		}

		/// <summary>Initializes a new empty instance of the <see cref="NETemplate"/> class.</summary>
		public NETemplate()
			: this(0)
		{
		}

		/// <summary>Initializes a new empty instance of the <see cref="NETemplate"/> class with the specified flags.</summary>
		public NETemplate(uint flags)
			: this(Create(flags))
		{
		}

		/// <summary>Initializes a new instance of the <see cref="NETemplate"/> class from the specified memory buffer.</summary>
		public NETemplate(byte[] buffer)
			: this(Create(buffer))
		{
		}

		/// <summary>Initializes a new instance of the <see cref="NETemplate"/> class from the specified buffer.</summary>
		public NETemplate(NBuffer buffer)
			: this(Create(buffer, 0))
		{
		}

		/// <summary>Initializes a new instance of the <see cref="NETemplate"/> class from the specified buffer with the specified flags.</summary>
		public NETemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>Initializes a new instance of the <see cref="NETemplate"/> class from the specified buffer with the specified flags and returns the number of bytes read.</summary>
		public NETemplate(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}
		#endregion

		#region Public properties
		public RecordCollection Records { get { return _records; } }
		#endregion

		#region Record collection

		/// <summary>
		/// A collection that represents a collection of <see cref="NERecord"/> objects.
		/// </summary>
		public sealed class RecordCollection : NObjectCollection<NERecord>
		{
			#region Internal constructors
			internal RecordCollection(NETemplate owner)
				: base(owner)
			{
			}
			#endregion

			#region Overrides

			/// <summary>
			/// Each override returns the raw native result code; the base collection is responsible
			/// for checking it.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NETemplateGetRecordEx(handle, index, out hValue);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NETemplateSetRecord(handle, index, hValue);
			}

			/// <summary>
			/// The native add reports the index the record landed at, which the base collection can
			/// return to callers.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NETemplateAddRecordEx(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NETemplateInsertRecord(handle, index, hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NETemplateGetRecordCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NETemplateGetRecordCapacity(handle, out value);
			}

			/// <summary>
			/// Capacity is a native reservation; the maximum number of records a template holds is
			/// MaxRecordCount, 255.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NETemplateSetRecordCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NETemplateRemoveRecordAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return NETemplateClearRecords(handle);
			}
			#endregion

			#region Unmanaged functions
			[DllImport("NBiometrics")]
			private static extern int NETemplateGetRecordCount(HNObject hFTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NETemplateGetRecordEx(HNObject hFTemplate, int index, out HNObject value);

			[DllImport("NBiometrics")]
			private static extern int NETemplateGetRecordCapacity(HNObject hTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NETemplateSetRecordCapacity(HNObject hTemplate, int value);

			[DllImport("NBiometrics")]
			private static extern int NETemplateSetRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NETemplateAddRecordEx(HNObject hTemplate, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NETemplateInsertRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NETemplateRemoveRecordAt(HNObject hTemplate, int index);

			[DllImport("NBiometrics")]
			private static extern int NETemplateClearRecords(HNObject hTemplate);
			#endregion
		}
		#endregion

		#region Private fields
		private readonly RecordCollection _records;
		#endregion

		#region Unmanaged functions
		[DllImport("NBiometrics")]
		private static extern int NETemplateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCalculateSize(int recordCount, IntPtr arRecordSizes, out UIntPtr size);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCheckN(HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCheck(byte[] buffer, UIntPtr bufferSize);

		[DllImport("NBiometrics")]
		private static extern int NETemplateGetSizeMemN(HNObject hBuffer, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int NETemplateGetSizeMem(byte[] buffer, UIntPtr bufferSize, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int NETemplateGetRecordCountMemN(HNObject hBuffer, out int value);

		[DllImport("NBiometrics")]
		private static extern int NETemplateGetRecordCountMem(byte[] buffer, UIntPtr bufferSize, out int value);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCreateEx(uint flags, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCreateFromMemoryN(HNObject hBuffer, uint flags, out UIntPtr pSize, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NETemplateCreateFromMemory(byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr pSize, out HNObject hFTemplate);
		#endregion
	}
}
