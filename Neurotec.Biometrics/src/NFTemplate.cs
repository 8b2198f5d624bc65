/*
 * Wraps a native finger or palm template object from the NBiometrics library through P/Invoke,
 * holding its handle in the NObject base. Every constructor first obtains a native handle, either
 * as a new empty template or parsed from a byte array or NBuffer, and then funnels into one
 * private constructor that builds the record collection. RecordCollection forwards each list
 * operation to a matching NFTemplate* record function. Static helpers inspect serialized template
 * bytes without building an object. Every native result code passes through NResult.Check, and the
 * static constructor registers the class with NTypeMap so native handles can be turned into
 * NFTemplate instances.
 */
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Represents a finger or palm template.
	/// </summary>
	public sealed class NFTemplate : NObject, ICloneable
	{
		#region Constants

		/// <summary>
		/// Maximum record count.
		/// </summary>
		public const int MaxRecordCount = 255;

		/// <summary>
		/// Flag to create template with first record only.
		/// </summary>
		public const uint FlagProcessFirstRecordOnly = 256;

		#endregion Constants

		#region Public Classes

		/// <summary>
		/// Provides read/write access to record at specified index.
		/// </summary>
		public sealed class RecordCollection : NObjectCollection<NFRecord>
		{
			#region Internal Constructors

			/// <summary>
			/// Only the template's private constructor creates this collection, passing itself as
			/// owner, so each instance is tied to exactly one template.
			/// </summary>
			internal
			RecordCollection(NFTemplate owner)
				: base(owner)
			{
			}

			#endregion

			#region Overrides

			#region Native methods

			#region Native declarations

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateGetRecordCount(HNObject hFTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateGetRecordEx(HNObject hFTemplate, int index, out HNObject value);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateGetRecordCapacity(HNObject hTemplate, out int value);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateSetRecordCapacity(HNObject hTemplate, int value);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateSetRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateAddRecordEx(HNObject hTemplate, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateInsertRecord(HNObject hTemplate, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateRemoveRecordAt(HNObject hTemplate, int index);

			[DllImport("NBiometrics")]
			private static extern int
				NFTemplateClearRecords(HNObject hTemplate);

			#endregion

			/// <summary>
			/// Each override receives a native handle and an index or value, calls one NFTemplate*
			/// record function, and returns its raw result code unchecked for the base class to
			/// handle.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NFTemplateGetRecordEx(handle, index, out hValue);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NFTemplateSetRecord(handle, index, hValue);
			}

			/// <summary>
			/// The native add call reports the index at which it placed the record through the out
			/// parameter.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NFTemplateAddRecordEx(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NFTemplateInsertRecord(handle, index, hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFTemplateGetRecordCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NFTemplateGetRecordCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFTemplateSetRecordCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFTemplateRemoveRecordAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFTemplateClearRecords(handle);
			}

			#endregion

			#endregion
		}

		#endregion

		#region Private Fields
		/// <summary>
		/// Created once in the private constructor, so Records returns the same collection object
		/// for the template's whole lifetime.
		/// </summary>
		private readonly RecordCollection _records;
		#endregion

		#region Private Native Methods

		#region Native declaration

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateTypeOf(out HNObject hValue);
		/// <summary>
		/// The record sizes arrive as a pointer to a native array of pointer-sized values, with
		/// recordCount giving its length.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCalculateSize(bool isPalm, int recordCount, IntPtr arRecordSizes, out UIntPtr size);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCheckN(HNObject hBuffer);

		/// <summary>
		/// SizeParamIndex = 1 tells the marshaler that bufferSize holds the array's length; the
		/// other byte[] imports below follow the same pattern.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCheck([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, UIntPtr bufferSize);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateGetSizeMemN(HNObject hBuffer, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateGetSizeMem([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, UIntPtr bufferSize, out UIntPtr value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateIsPalmMemN(HNObject hBuffer, out bool value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateIsPalmMem([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, UIntPtr bufferSize, out bool value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateGetRecordCountMemN(HNObject hBuffer, out int value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateGetRecordCountMem([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, UIntPtr bufferSize, out int value);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCreateEx(bool isPalm, uint flags, out HNObject hFTemplate);

		/// <summary>
		/// pSize receives a size value from the native parser, which Create(NBuffer, uint, out int)
		/// hands back to callers.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCreateFromMemoryN(HNObject hBuffer, uint flags, out UIntPtr pSize, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateCreateFromMemory([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr pSize, out HNObject hFTemplate);

		[DllImport("NBiometrics")]
		private static extern int
			NFTemplateIsPalm(HNObject hTemplate, out bool value);

		#endregion

		/// <summary>
		/// Shared by all constructors that start from an empty template; flags are passed through
		/// unchanged, for example FlagProcessFirstRecordOnly or 0.
		/// </summary>
		private static HNObject Create(bool isPalm, uint flags)
		{
			HNObject handle;
			NResult.Check(NFTemplateCreateEx(isPalm, flags, out handle));
			return handle;
		}

		/// <summary>
		/// Calls the three-argument overload and discards the size it reports.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			HNObject handle;
			UIntPtr valueSize;
			NResult.Check(NFTemplateCreateFromMemoryN(buffer.SafeHandle, flags, out valueSize, out handle));
			try
			{
				// The size reported through pSize is narrowed from UIntPtr to int; a value such as
				// 3,000,000,000 fits in uint but not in int, so the checked cast throws. The
				// handle is then disposed before rethrowing, so the native template does not
				// outlive the failed constructor call.
				size = checked((int)(uint)valueSize);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
			return handle;
		}

		private static HNObject Create(byte[] buffer)
		{
			HNObject handle;
			UIntPtr size;
			// A null array is passed with length 0, leaving rejection to the native call; flags
			// are fixed at 0 and the reported size is discarded.
			NResult.Check(NFTemplateCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), 0, out size, out handle));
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
		#endregion Private Native Methods

		#region Static Constructor

		static NFTemplate()
		{
			// Registers the native type getter and a factory that wraps a handle via the private
			// constructor, listing NTemplate and NFRecord with the registration.
			NTypeMap.Add(new GetObjectPlain(NFTemplateTypeOf), typeof(NFTemplate),
				new FromHandlePlain(handle => new NFTemplate(handle)),
				new Type[] { typeof(NTemplate), typeof(NFRecord) });
		}

		#endregion

		#region Public Static Properties

		public static NType NativeType
		{
			get
			{
				// Looked up through NFTemplateTypeOf on every access rather than cached here.
				return GetObject<NType>(new GetObjectPlain(NFTemplateTypeOf), true);
			}
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Calculates the size of a finger template with records of the given sizes.
		/// </summary>
		public static int CalculateSize(int[] recordSizes)
		{
			// Passes false for isPalm, so the calculation is for a finger template.
			return CalculateSize(false, recordSizes);
		}

		/// <summary>
		/// Calculates the size of a template with records of the given sizes.
		/// </summary>
		public static int CalculateSize(bool isPalm, int[] recordSizes)
		{
			UIntPtr size;
			// UIntPtrArray converts the int sizes into a native-width array; its pointer is used
			// only inside the using block, before disposal. For sizes {100, 200}, the call
			// receives a length of 2.
			using (UIntPtrArray sizes = new UIntPtrArray(recordSizes))
			{
				NResult.Check(NFTemplateCalculateSize(isPalm, sizes.Length, sizes.Ptr, out size));
			}
			// Throws OverflowException if the native total exceeds int.MaxValue.
			return checked((int)(uint)size);
		}

		public static void Check(byte[] buffer)
		{
			// Returns nothing on success; an invalid buffer can only surface through
			// NResult.Check. As in the other byte[] helpers, a null array is sent with length 0.
			NResult.Check(NFTemplateCheck(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length))));
		}

		/// <summary>
		/// The NBuffer overloads reject null with ArgumentNullException before any native call,
		/// unlike the byte[] overloads.
		/// </summary>
		public static void Check(NBuffer buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			NResult.Check(NFTemplateCheckN(buffer.SafeHandle));
		}

		public static bool IsPalmTemplate(byte[] buffer)
		{
			bool value;
			NResult.Check(NFTemplateIsPalmMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static bool IsPalmTemplate(NBuffer buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			bool value;
			NResult.Check(NFTemplateIsPalmMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static int GetSize(byte[] buffer)
		{
			UIntPtr value;
			NResult.Check(NFTemplateGetSizeMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			// Same checked narrowing as CalculateSize, so a size above int.MaxValue throws.
			return checked((int)(uint)value);
		}

		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			UIntPtr value;
			NResult.Check(NFTemplateGetSizeMemN(buffer.SafeHandle, out value));
			return checked((int)(uint)value);
		}

		public static int GetRecordCount(byte[] buffer)
		{
			int value;
			NResult.Check(NFTemplateGetRecordCountMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static int GetRecordCount(NBuffer buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			int value;
			NResult.Check(NFTemplateGetRecordCountMemN(buffer.SafeHandle, out value));
			return value;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// All public constructors and the NTypeMap factory end here, so every instance gets its
		/// RecordCollection.
		/// </summary>
		private NFTemplate(HNObject handle)
			: base(handle)
		{
			_records = new RecordCollection(this);
		}

		/// <summary>
		/// Defaults to a finger template with flags 0.
		/// </summary>
		public NFTemplate()
			: this(false, 0)
		{
		}

		public NFTemplate(uint flags)
			: this(false, flags)
		{
		}

		public NFTemplate(bool isPalm)
			: this(isPalm, 0)
		{
		}

		public NFTemplate(bool isPalm, uint flags)
			: this(Create(isPalm, flags))
		{
		}

		/// <summary>
		/// Always uses flags 0 and discards the parsed size; pass an NBuffer to supply flags or
		/// receive the size.
		/// </summary>
		public NFTemplate(byte[] buffer)
			: this(Create(buffer))
		{
		}

		public NFTemplate(NBuffer buffer)
			: this(Create(buffer, 0))
		{
		}

		public NFTemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>
		/// size receives the value reported by the native parser, already checked to fit in an int.
		/// </summary>
		public NFTemplate(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets whether the template holds palm records.
		/// </summary>
		public bool IsPalm
		{
			get
			{
				bool value;
				// Queried from the native object on every access; it is not stored in a field.
				NResult.Check(NFTemplateIsPalm(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Gets the records of the template.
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
}
