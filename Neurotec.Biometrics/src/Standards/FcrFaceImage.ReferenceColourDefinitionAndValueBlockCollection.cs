/*
 * Lists the reference colour definition and value blocks of a native face image, where each
 * element pairs two NBuffer payloads. Unlike the other block lists, elements cross the native
 * boundary in a separate marshalling struct. For that reason the DisposableStructCollection base
 * is given three delegates: one converts the native form to the managed form, one builds the
 * native form from a managed element, and one releases a native form. Get, set, indexed add,
 * insert, remove-at, clear, count and capacity go to native imports, while all bulk reads,
 * by-value and range removal, and change notifications throw. Extra Add and Insert overloads build
 * an element from two buffers.
 */
using System;
using Neurotec.Collections.ObjectModel;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards
{
	public sealed partial class FcrFaceImage
	{
		/// <summary>
		/// The second type argument is the native marshalling struct from the Interop namespace.
		/// The hooks below take and return that form, never the managed element.
		/// </summary>
		public sealed class ReferenceColourDefinitionAndValueBlockCollection : DisposableStructCollection<FcrImageReferenceColourDefinitionAndValue, FcrImageReferenceColourDefinitionAndValue_>
		{
			#region Unmanaged Functions

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetReferenceColourDefinitionAndValueBlockCount")]
			private static extern int FcrFaceImageGetReferenceColourDefinitionAndValueBlockCount(Neurotec.Interop.HNObject hRecord, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetReferenceColourDefinitionAndValueBlockCapacity")]
			private static extern int FcrFaceImageGetReferenceColourDefinitionAndValueBlockCapacity(Neurotec.Interop.HNObject hFaceImage, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetReferenceColourDefinitionAndValueBlockCapacity")]
			private static extern int FcrFaceImageSetReferenceColourDefinitionAndValueBlockCapacity(Neurotec.Interop.HNObject hFaceImage, int value);

			/// <summary>
			/// Reading and writing a single block passes the underscore struct, not the managed
			/// FcrImageReferenceColourDefinitionAndValue.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetReferenceColourDefinitionAndValueBlock")]
			private static extern int FcrFaceImageGetReferenceColourDefinitionAndValueBlock(Neurotec.Interop.HNObject hRecord, int index, out FcrImageReferenceColourDefinitionAndValue_ value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetReferenceColourDefinitionAndValueBlock")]
			private static extern int FcrFaceImageSetReferenceColourDefinitionAndValueBlock(Neurotec.Interop.HNObject hRecord, int index, [System.Runtime.InteropServices.In]ref FcrImageReferenceColourDefinitionAndValue_ value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageAddReferenceColourDefinitionAndValueBlock")]
			private static extern int FcrFaceImageAddReferenceColourDefinitionAndValueBlock(Neurotec.Interop.HNObject hRecord, [System.Runtime.InteropServices.In]ref FcrImageReferenceColourDefinitionAndValue_ value, out int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageInsertReferenceColourDefinitionAndValueBlock")]
			private static extern int FcrFaceImageInsertReferenceColourDefinitionAndValueBlock(Neurotec.Interop.HNObject hRecord, int index, [System.Runtime.InteropServices.In]ref FcrImageReferenceColourDefinitionAndValue_ value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageRemoveReferenceColourDefinitionAndValueBlockAt")]
			private static extern int FcrFaceImageRemoveReferenceColourDefinitionAndValueBlockAt(Neurotec.Interop.HNObject hRecord, int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageClearReferenceColourDefinitionAndValueBlocks")]
			private static extern int FcrFaceImageClearReferenceColourDefinitionAndValueBlocks(Neurotec.Interop.HNObject hRecord);

			#endregion

			internal ReferenceColourDefinitionAndValueBlockCollection(FcrFaceImage owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Elements are struct pairs of buffers, not NObject instances, so this conversion is
			/// refused.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			#region DisposableStructCollection<FcrImageReferenceColourDefinitionAndValue, FcrImageReferenceColourDefinitionAndValue_> Members

			/// <summary>
			/// Gives the base the static converter that turns a native struct, such as one read by
			/// GetNative, into the managed element.
			/// </summary>
			protected override NTypes.NativeStructToStruct<FcrImageReferenceColourDefinitionAndValue, FcrImageReferenceColourDefinitionAndValue_> GetToStruct()
			{
				return FcrImageReferenceColourDefinitionAndValue_.ToStruct;
			}

			/// <summary>
			/// Gives the base the static factory that produces the native struct form of a managed
			/// element, which is the form SetNative, AddWithOutIndexNative and InsertNative
			/// receive.
			/// </summary>
			protected override NTypes.CreateNativeStruct<FcrImageReferenceColourDefinitionAndValue, FcrImageReferenceColourDefinitionAndValue_> GetCreate()
			{
				return FcrImageReferenceColourDefinitionAndValue_.Create;
			}

			/// <summary>
			/// Gives the base the static Dispose routine of the native struct type, used for native
			/// struct instances.
			/// </summary>
			protected override NTypes.DisposeNativeStruct<FcrImageReferenceColourDefinitionAndValue_> GetDispose()
			{
				return FcrImageReferenceColourDefinitionAndValue_.Dispose;
			}

			protected override int GetNative(Neurotec.Interop.HNObject handle, int index, out FcrImageReferenceColourDefinitionAndValue_ value)
			{
				return FcrFaceImageGetReferenceColourDefinitionAndValueBlock(handle, index, out value);
			}

			/// <summary>
			/// Neither bulk read is available here, so GetAllNative and GetAllOutNative both throw,
			/// and no SupportsGetAll or SupportsGetAllOut override is given.
			/// </summary>
			protected override int GetAllNative(Neurotec.Interop.HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(Neurotec.Interop.HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(Neurotec.Interop.HNObject handle, int index, ref FcrImageReferenceColourDefinitionAndValue_ value)
			{
				return FcrFaceImageSetReferenceColourDefinitionAndValueBlock(handle, index, ref value);
			}

			/// <summary>
			/// Plain add throws. SupportsAddWithOutIndex returns true, and AddWithOutIndexNative
			/// performs the append and reports the index.
			/// </summary>
			protected override int AddNative(Neurotec.Interop.HNObject handle, ref FcrImageReferenceColourDefinitionAndValue_ value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(Neurotec.Interop.HNObject handle, ref FcrImageReferenceColourDefinitionAndValue_ value, out int index)
			{
				return FcrFaceImageAddReferenceColourDefinitionAndValueBlock(handle, ref value, out index);
			}

			protected override int InsertNative(Neurotec.Interop.HNObject handle, int index, ref FcrImageReferenceColourDefinitionAndValue_ value)
			{
				return FcrFaceImageInsertReferenceColourDefinitionAndValueBlock(handle, index, ref value);
			}

			/// <summary>
			/// By-value removal, range removal and change notifications all throw for this list.
			/// </summary>
			protected override int RemoveWithOutIndexNative(Neurotec.Interop.HNObject handle, ref FcrImageReferenceColourDefinitionAndValue_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetReferenceColourDefinitionAndValueBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetReferenceColourDefinitionAndValueBlockCapacity(handle, out value);
			}

			protected override int SetCapacityNative(Neurotec.Interop.HNObject handle, int value)
			{
				return FcrFaceImageSetReferenceColourDefinitionAndValueBlockCapacity(handle, value);
			}

			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return FcrFaceImageRemoveReferenceColourDefinitionAndValueBlockAt(handle, index);
			}

			protected override int RemoveRangeNative(Neurotec.Interop.HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(Neurotec.Interop.HNObject handle)
			{
				return FcrFaceImageClearReferenceColourDefinitionAndValueBlocks(handle);
			}

			protected override int AddCollectionChangedNative(Neurotec.Interop.HNObject hObject, Neurotec.Interop.HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(Neurotec.Interop.HNObject hObject, Neurotec.Interop.HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get
				{
					return true;
				}
			}

			#endregion

			/// <summary>
			/// Wraps the two buffers in a new managed element and appends it through the base Add,
			/// returning the index that Add reports.
			/// </summary>
			public int Add(NBuffer definition, NBuffer value)
			{
				return Add(new FcrImageReferenceColourDefinitionAndValue(definition, value));
			}

			/// <summary>
			/// Builds the element the same way as Add, then hands it to the base Insert at the
			/// given index.
			/// </summary>
			public void Insert(int index, NBuffer definition, NBuffer value)
			{
				Insert(index, new FcrImageReferenceColourDefinitionAndValue(definition, value));
			}
		}
	}
}
