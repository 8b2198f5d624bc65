using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	#region NSTemplate

	/// <summary>
	/// Represents a biometric template with records for one object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="NSTemplate"/> class is a container for biometric records that contain information about one biometric object.
	/// A template can contain up to 255 records allocated into
	/// <see cref="Records"/> collection. To add or remove record from a template use respective methods of
	/// <see cref="NSTemplate.RecordCollection">Records</see> collection.
	/// </para>
	/// <para>
	/// <b>Records</b>
	/// </para>
	/// <para>
	/// Templates can contain different types of <see cref="NSRecord"/>. Biometric records are allocated into <see cref="Records"/> collection.
	/// </para>
	/// </remarks>
	/// <seealso cref="NSRecord"/>
	public sealed class NSTemplate : NObject, System.ICloneable
	{
		#region Public constants

		/// <summary>
		/// Maximum number of records in template.
		/// </summary>
		public const int MaxRecordCount = 255;

		/// <summary>
		/// Indicates that flags for multiple records will be ignored.
		/// </summary>
		public const uint FlagProcessFirstRecordOnly = 0x100;

		#endregion

		#region Public collection classes

		/// <summary>
		/// Represents a collection of <see cref="NSRecord">NSRecord</see> objects.
		/// </summary>
		public sealed class RecordCollection : Collections.ObjectModel.NObjectCollection<NSRecord>
		{
			#region NativeApi

			[DllImport("NBiometrics")]
			private static extern int NSTemplateGetRecordCount(HNObject hFTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateGetRecordEx(HNObject hFTemplate, int index, out HNObject value);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateGetRecordCapacity(HNObject hTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateSetRecordCapacity(HNObject hTemplate, int value);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateSetRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateAddRecordEx(HNObject hTemplate, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateInsertRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateRemoveRecordAt(HNObject hTemplate, int index);

			[DllImport("NBiometrics")]
			private static extern int NSTemplateClearRecords(HNObject hTemplate);

			#endregion

			#region Internal constructors

			/// <summary>
			/// The collection holds its owning template and reads and writes records through that
			/// template's native handle.
			/// </summary>
			internal RecordCollection(NSTemplate owner)
				: base(owner)
			{
			}

			#endregion

			#region Protected methods

			/// <summary>
			/// Method is not used.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				// Records are read one index at a time through GetNative, so this conversion hook
				// and the bulk getters below are never reached and throw if called.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets a collection item with specified index.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="index">The index of a collection item to get.</param>
			/// <param name="hValue">Variable that receives handle of the collection item.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateGetRecordEx native function.
			/// </remarks>
			/// <seealso cref="NSRecord"/>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSTemplateGetRecordEx(handle, index, out hValue);
			}

			/// <summary>
			/// Method is not used.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Method is not used.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Sets a collection item with specified index.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="index">The index of a collection item to set.</param>
			/// <param name="hValue">Handle of the collection item to set.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateSetRecord native function.
			/// </remarks>
			/// <seealso cref="NSRecord"/>
			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSTemplateSetRecord(handle, index, hValue);
			}

			/// <summary>
			/// Not used.
			/// </summary>
			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				// Adding goes through AddWithOutIndexNative, which also reports the index the
				// native code assigned to the new record.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Adds NSRecord to NSTemplate object.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="hValue">A handle to NRecord object.</param>
			/// <param name="index">Index where the object was added.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateAddRecordEx function.
			/// </remarks>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				// The native side enforces the limit of MaxRecordCount (255) records; adding
				// beyond it surfaces as a failing result code.
				return NSTemplateAddRecordEx(handle, hValue, out index);
			}

			/// <summary>
			/// Inserts item at a specified index.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="index">The index where the item must be inserted.</param>
			/// <param name="hValue">A handle to NRecord.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateInsertRecord native function.
			/// </remarks>
			/// <seealso cref="NSRecord"/>
			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSTemplateInsertRecord(handle, index, hValue);
			}

			/// <summary>
			/// Method is not used.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				// Removing by value is not available; records must be removed by index through
				// RemoveAtNative.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets count of items in the collection.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="value">Variable that receives value of items count.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateGetRecordCount native function.
			/// </remarks>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSTemplateGetRecordCount(handle, out value);
			}

			/// <summary>
			/// Gets capacity of items in the collection.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="value">Variable that receives value of capacity.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateGetRecordCapacity native function.
			/// </remarks>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSTemplateGetRecordCapacity(handle, out value);
			}

			/// <summary>
			/// Sets capacity of items in the collection.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="value">New collection capacity.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateSetRecordCapacity native function.
			/// </remarks>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSTemplateSetRecordCapacity(handle, value);
			}

			/// <summary>
			/// Removes item at specified index.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <param name="index">The index of a collection item that must be removed.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateRemoveRecordAt native function.
			/// </remarks>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSTemplateRemoveRecordAt(handle, index);
			}

			/// <summary>
			/// Method is not used.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				// Range removal is not supported; remove records one index at a time or use
				// ClearNative.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Clears all records from NSTemplate.
			/// </summary>
			/// <param name="handle">A handle to native NSTemplate object.</param>
			/// <returns>N-result code.</returns>
			/// <remarks>
			/// Calls NSTemplateClearRecords native function.
			/// </remarks>
			protected override int ClearNative(HNObject handle)
			{
				return NSTemplateClearRecords(handle);
			}

			/// <summary>
			/// Method is not supported.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// Native change notifications are not available for this collection, so
				// subscribing throws NotSupportedException.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Method is not supported.
			/// </summary>
			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion
		}

		#endregion

		#region Private fields

		/// <summary>
		/// This field is assigned only in the private constructor, which every public constructor
		/// reaches after the native handle is created.
		/// </summary>
		private readonly RecordCollection _records;

		#endregion
		
		#region Native api

		[DllImport("NBiometrics")]
		private static extern int NSTemplateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCalculateSize(int recordCount, IntPtr arRecordSizes, out UIntPtr size);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCheckN(HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCheck(byte[] buffer, UIntPtr bufferSize);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateGetSizeMemN(HNObject hBuffer, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateGetSizeMem(byte[] buffer, UIntPtr bufferSize, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateGetRecordCountMemN(HNObject hBuffer, out int value);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateGetRecordCountMem(byte[] buffer, UIntPtr bufferSize, out int value);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCreateEx(uint flags, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCreateFromMemoryN(HNObject hBuffer, uint flags, out UIntPtr size,
			out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int NSTemplateCreateFromMemory(byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr size,
			out HNObject hFTemplate);

		/// <summary>
		/// All template-creating paths funnel into NResult.Check, which throws on a failing native
		/// result code. A constructor therefore never receives a handle from a failed call.
		/// </summary>
		private static HNObject Create(uint flags)
		{
			HNObject hValue;
			NResult.Check(NSTemplateCreateEx(flags, out hValue));
			return hValue;
		}

		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			// The consumed size is discarded; the overload with an out parameter exists for
			// callers that need to know how many bytes the template occupied in the buffer.
			return Create(buffer, flags, out size);
		}

		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			// This is checked before touching SafeHandle, so a null buffer raises
			// ArgumentNullException. It never fails inside the native call.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject value;
			UIntPtr sz;
			NResult.Check(NSTemplateCreateFromMemoryN(buffer.SafeHandle, flags, out sz, out value));
			// A native template handle already exists at this point, and nothing else owns it yet.
			// If the size conversion throws, the handle is disposed here and the exception is
			// rethrown, so a failed conversion never leaks the native object.
			try
			{
				// UIntPtr is cast through uint first, so on a 64-bit process any size above
				// uint.MaxValue loses its high bits before the range check. The checked conversion
				// to int then throws OverflowException for sizes from 2^31 up to uint.MaxValue,
				// for example 0x80000000 bytes.
				size = checked((int)(uint)sz);
			}
			catch
			{
				// Only the freshly created handle is released; the caller's NBuffer is left
				// untouched and stays usable.
				value.Dispose();
				throw;
			}
			return value;
		}

		private static HNObject Create(byte[] buffer)
		{
			HNObject value;
			UIntPtr size;
			// A null array is passed as a length of zero instead of throwing
			// ArgumentNullException, so the native call reports the error through NResult.Check.
			// Flags are always 0 on this path, and the consumed size is discarded.
			NResult.Check(NSTemplateCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), 0, out size, out value));
			return value;
		}

		#endregion

		#region Static constructor

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Required for initialization")]
		static NSTemplate()
		{
			// Registers the native type with its managed wrapper so that handles of this type are
			// wrapped as NSTemplate. This must run before any NSTemplate handle is turned into a
			// managed object, which is why it sits in the static constructor. The two extra types
			// are registered alongside it.
			NTypeMap.Add(NSTemplateTypeOf, typeof(NSTemplate), h => new NSTemplate(h), typeof(NTemplate), typeof(NSRecord));
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			// The type object is looked up through the same NSTemplateTypeOf function that is
			// registered with NTypeMap.
			get { return GetObject<NType>(NSTemplateTypeOf, true); }
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Calculates necessary size for memory buffer to store NSTemplate with records of measure sizes.
		/// </summary>
		/// <param name="recordSizes">An array of each record size.</param>
		/// <returns>Calculated size for memory buffer to store NSTemplate with specified records.</returns>
		/// <remarks>Calls NSTemplateCalculateSize native function.</remarks>
		/// <seealso cref="NBuffer"/>
		public static int CalculateSize(int[] recordSizes)
		{
			UIntPtr size;
			// The int sizes are widened into a native UIntPtr array for the native call, and the
			// using block frees that array right after the call, even if NResult.Check throws.
			using (UIntPtrArray recordSizesNative = new UIntPtrArray(recordSizes))
				NResult.Check(NSTemplateCalculateSize(recordSizesNative.Length, recordSizesNative.Ptr, out size));
			// The total is checked the same way as the other sizes, so a result of 2^31 bytes or
			// more throws OverflowException rather than coming back negative.
			return checked((int)(uint)size);
		}

		/// <summary>
		/// Checks if byte buffer contains valid NSTemplate structure.
		/// </summary>
		/// <param name="buffer">Byte array to check for valid NSTemplate structure.</param>
		/// <remarks>Calls NSTemplateCheck native function.</remarks>
		/// <seealso cref="Check(NBuffer)"/>
		public static void Check(byte[] buffer)
		{
			// As with the other byte[] overloads, a null array becomes a zero length, and the
			// native check reports it as invalid data. It is not raised as an argument error.
			NResult.Check(NSTemplateCheck(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length))));
		}

		/// <summary>
		/// Checks if NBuffer contains valid NSTemplate structure.
		/// </summary>
		/// <param name="buffer">NBuffer to check for valid NSTemplate structure.</param>
		/// <remarks>Calls NSTemplateCheckN native function.</remarks>
		/// <seealso cref="NBuffer"/>
		/// <seealso cref="Check(byte[])"/>
		public static void Check(NBuffer buffer)
		{
			// The NBuffer overloads reject null up front, while the byte[] overloads defer to the
			// native code.
			if (buffer == null) throw new ArgumentNullException("buffer");
			NResult.Check(NSTemplateCheckN(buffer.SafeHandle));
		}

		/// <summary>
		/// Gets the size of saved NSTemplate from byte array.
		/// </summary>
		/// <param name="buffer">A byte array that contains saved NSTemplate.</param>
		/// <returns>The size of saved NSTemplate.</returns>
		/// <remarks>Calls NSTemplateGetSizeMem native function.</remarks>
		/// <seealso cref="GetSize(NBuffer)"/>
		public static int GetSize(byte[] buffer)
		{
			UIntPtr size;
			// The value returned is the size recorded in the saved template, which can be smaller
			// than buffer.Length when the array holds trailing data.
			NResult.Check(NSTemplateGetSizeMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out size));
			return checked((int)(uint)size);
		}

		/// <summary>
		/// Gets the size of saved NSTemplate from NBuffer.
		/// </summary>
		/// <param name="buffer">An NBuffer that contains saved NSTemplate.</param>
		/// <returns>The size of saved NSTemplate.</returns>
		/// <remarks>Calls NSTemplateGetSizeMemN native function.</remarks>
		/// <seealso cref="NBuffer"/>
		/// <seealso cref="GetSize(byte[])"/>
		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			UIntPtr size;
			NResult.Check(NSTemplateGetSizeMemN(buffer.SafeHandle, out size));
			return checked((int)(uint)size);
		}

		/// <summary>
		/// Gets the number of records in byte array.
		/// </summary>
		/// <param name="buffer">A byte array that contains NSTemplate in memory.</param>
		/// <returns>The number of records in NSTemplate stored in byte array.</returns>
		/// <remarks>Calls NSTemplateGetRecordCountMem native function.</remarks>
		public static int GetRecordCount(byte[] buffer)
		{
			int value;
			// A null array is sent as a zero-length buffer; any failure comes back through
			// NResult.Check.
			NResult.Check(NSTemplateGetRecordCountMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		/// <summary>
		/// Gets the number of records in NBuffer.
		/// </summary>
		/// <param name="buffer">An NBuffer that contains NSTemplate in memory.</param>
		/// <returns>The number of records in NSTemplate stored in NBuffer.</returns>
		/// <remarks>Calls NSTemplateGetRecordCountMemN native function.</remarks>
		/// <seealso cref="NBuffer"/>
		public static int GetRecordCount(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			int value;
			NResult.Check(NSTemplateGetRecordCountMemN(buffer.SafeHandle, out value));
			return value;
		}
		#endregion

		#region Public constructors

		/// <summary>
		/// Constructs a new default NSTemplate object.
		/// </summary>
		/// <remarks>Calls NSTemplateCreateEx native function with flags parameter equal to 0.</remarks>
		public NSTemplate()
			: this(0)
		{
		}

		/// <summary>
		/// Constructs a new NSTemplate object with specified flags.
		/// </summary>
		/// <param name="flags">Flags that should be used to create an object.</param>
		/// <remarks>Calls NSTemplateCreateEx native function.</remarks>
		public NSTemplate(uint flags)
			: this(Create(flags))
		{
		}

		/// <summary>
		/// Constructs a new NSTemplate object from a specified memory location.
		/// </summary>
		/// <param name="buffer">A byte array that contains NSTemplate.</param>
		/// <remarks>Calls NSTemplateCreateFromMemory native function with flags parameter 
		/// equal to 0.</remarks>
		public NSTemplate(byte[] buffer)
			: this(Create(buffer))
		{
		}

		/// <summary>
		/// Constructs a new NSTemplate object with the contents of specified NBuffer
		/// object.
		/// </summary>
		/// <param name="buffer">A reference to NBuffer object.</param>
		/// <remarks>Calls the NSTemplateCreateFromMemoryN native function with flags 
		/// value set to 0.</remarks>
		public NSTemplate(NBuffer buffer)
			: this(Create(buffer, 0))
		{
		}

		/// <summary>
		/// Constructs a new NSTemplate object with the specified flags and the contents of specified NBuffer object.
		/// </summary>
		/// <param name="buffer">An NBuffer reference.</param>
		/// <param name="flags">Flags that should be used to create an object.</param>
		/// <remarks>Calls native function NSTemplateCreateFromMemoryN.</remarks>
		public NSTemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>
		/// Constructs a new NSTemplate object with the specified flags and the contents of specified NBuffer object.
		/// </summary>
		/// <param name="buffer">An NBuffer reference.</param>
		/// <param name="flags">Flags that should be used to create an object.</param>
		/// <param name="size">The size of the template saved in memory.</param>
		/// <remarks>Calls native function NSTemplateCreateFromMemoryN.
		/// This function sets size parameter to a size of the template saved in
		/// memory.</remarks>
		public NSTemplate(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}

		private NSTemplate(HNObject handle)
			: base(handle)
		{
			// The collection is created once per wrapper and kept in a readonly field, so Records
			// always returns the same instance for this template.
			_records = new RecordCollection(this);
		}

		#endregion

		#region Public properties

		/// <summary>
		///  Gets a reference to collection of all NRecord objects within NSTemplate.
		/// </summary>
		public RecordCollection Records
		{
			get
			{
				return _records;
			}
		}

		#endregion
	}

	#endregion
}
