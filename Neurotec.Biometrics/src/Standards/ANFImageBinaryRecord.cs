/*
 * Wraps a native image record handle as a managed object and exposes its impression type and its
 * list of positions. The static constructor registers a factory with NTypeMap so that native
 * handles of this type are wrapped as ANFImageBinaryRecord. The internal constructor then builds
 * one PositionCollection bound to the record. Every read and write goes straight to the native
 * library through the record's SafeHandle and passes its status to NResult.Check, so no position
 * or impression data is held on the managed side.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public class ANFImageBinaryRecord: ANImageBinaryRecord
	{
		#region Nested types

		/// <summary>
		/// Live view of the record's position list. Each override that reaches native code forwards
		/// to one ANFImageBinaryRecord position function with the handle it is given, so reads
		/// reflect the native list as it is at that moment.
		/// </summary>
		public sealed class PositionCollection : ValueTypeCollection<BdifFPPosition>
		{
			#region Private Methods

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordGetPositionCount(HNObject hRecord, out int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordGetPosition(HNObject hRecord, int index, out BdifFPPosition value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordGetPositions(HNObject hRecord, out IntPtr arValue, out int valueCount);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordSetPosition(HNObject hRecord, int index, BdifFPPosition value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordAddPositionEx(HNObject hRecord, BdifFPPosition value, out int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordInsertPosition(HNObject hRecord, int index, BdifFPPosition value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordRemovePositionAt(HNObject hRecord, int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFImageBinaryRecordClearPositions(HNObject hRecord);

			/// <summary>
			/// Internal, so code outside the assembly reaches the collection only through the
			/// record's Positions property.
			/// </summary>
			internal PositionCollection(ANFImageBinaryRecord owner) : base(owner)
			{

			}

			#endregion

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Each override returns the raw native status code instead of checking it, which
			/// leaves the check to whoever calls the override.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out BdifFPPosition value)
			{
				return ANFImageBinaryRecordGetPosition(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Bulk reading uses the form where native code hands back an array pointer and its
			/// count in one call; SupportsGetAllOut is true to match, while SupportsGetAll is
			/// false.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return ANFImageBinaryRecordGetPositions(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, BdifFPPosition value)
			{
				return ANFImageBinaryRecordSetPosition(handle, index, value);
			}

			protected override int AddNative(HNObject handle, BdifFPPosition value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Adding uses the Ex native variant, which reports through index where the value was
			/// placed; SupportsAddWithOutIndex advertises this path.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, BdifFPPosition value, out int index)
			{
				return ANFImageBinaryRecordAddPositionEx(handle, value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, BdifFPPosition value)
			{
				return ANFImageBinaryRecordInsertPosition(handle, index, value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, BdifFPPosition value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANFImageBinaryRecordGetPositionCount(handle, out value);
			}

			/// <summary>
			/// Capacity is not exposed for positions: both capacity overrides throw
			/// NotSupportedException. ANField's collections, by contrast, forward capacity to
			/// native code.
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
				return ANFImageBinaryRecordRemovePositionAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANFImageBinaryRecordClearPositions(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// These flags state which optional native paths the collection offers: bulk reading
			/// only through the out-array form, and adding only through the variant that returns an
			/// index.
			/// </summary>
			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		#endregion

		public const int FieldImp = 3;
		public const int FieldFgp = 4;
		public const int FieldCA = 8;

		/// <summary>
		/// Declared for callers. The collection does not compare against it before calling native
		/// code.
		/// </summary>
		public const int MaxPositionCount = 6;

		/// <summary>
		/// Created once in the constructor and returned unchanged by Positions, so every caller
		/// shares the same collection object.
		/// </summary>
		private readonly PositionCollection _positions;

		#region Private Methods

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFImageBinaryRecordTypeOf(out HNObject hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFImageBinaryRecordGetImpressionType(HNObject hRecord, out BdifFPImpressionType value);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFImageBinaryRecordSetImpressionType(HNObject hRecord, BdifFPImpressionType value);

		static ANFImageBinaryRecord()
		{
			// Registers the native type-of function and a factory lambda so that a native handle
			// of this type can be wrapped as ANFImageBinaryRecord; the record types listed after
			// the factory are passed to the same registration. Because this is a static
			// constructor, it runs before any member of the class is first used.
			NTypeMap.Add(ANFImageBinaryRecordTypeOf, typeof(ANFImageBinaryRecord), h => new ANFImageBinaryRecord(h), typeof(ANType3Record), typeof(ANType4Record), typeof(ANType5Record), typeof(ANType6Record));
		}

		#endregion

		#region Public Static Properties

		public static NType NativeType
		{
			// Asks the native library for the type descriptor through the same type-of function
			// that the registration uses.
			get { return GetObject<NType>(ANFImageBinaryRecordTypeOf, true); }
		}

		#endregion

		#region Internal Constructors

		internal ANFImageBinaryRecord(HNObject handle) : base(handle)
		{
			// The base constructor has already taken the handle, so the collection is built over
			// an initialized record.
			_positions = new PositionCollection(this);
		}

		#endregion

		#region Public Properties

		public BdifFPImpressionType ImpressionType
		{
			get
			{
				BdifFPImpressionType value;
				// One native call per access; NResult.Check sees the status before the out value
				// is returned.
				NResult.Check(ANFImageBinaryRecordGetImpressionType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(ANFImageBinaryRecordSetImpressionType(SafeHandle, value));
			}
		}

		public PositionCollection Positions
		{
			get { return _positions; }
		}

		#endregion
	}
}
