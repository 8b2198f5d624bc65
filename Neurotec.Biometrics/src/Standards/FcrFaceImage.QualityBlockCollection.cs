/*
 * Wraps the quality blocks of a native face image as a list of BdifQualityBlock structs whose
 * storage lives in the native record. The native imports are declared privately and bound to
 * StructCollection hooks; each hook forwards the given handle and arguments to one import and
 * hands back its int status. Only hooks backed by a native function work, and the rest throw
 * NotSupportedException. The Supports overrides report add-with-index and out-array bulk reads as
 * available, and caller-buffer bulk reads as not.
 */
using System;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics.Standards
{
	public sealed partial class FcrFaceImage
	{
		/// <summary>
		/// Constructed by FcrFaceImage; its QualityBlocks property returns the instance made in its
		/// constructor.
		/// </summary>
		public sealed class QualityBlockCollection : StructCollection<BdifQualityBlock>
		{
			#region Unmanaged Functions

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetQualityBlockCount")]
			private static extern int FcrFaceImageGetQualityBlockCount(Neurotec.Interop.HNObject hFaceImage, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetQualityBlockCapacity")]
			private static extern int FcrFaceImageGetQualityBlockCapacity(Neurotec.Interop.HNObject hFaceImage, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetQualityBlockCapacity")]
			private static extern int FcrFaceImageSetQualityBlockCapacity(Neurotec.Interop.HNObject hFaceImage, int value);

			/// <summary>
			/// Returns every quality block at once as a native array pointer plus a count, which is
			/// the form GetAllOutNative exposes.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetQualityBlocks")]
			private static extern int FcrFaceImageGetQualityBlocks(Neurotec.Interop.HNObject hFaceImage, out IntPtr arValues, out int valueCount);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetQualityBlock")]
			private static extern int FcrFaceImageGetQualityBlock(Neurotec.Interop.HNObject hFaceImage, int index, out BdifQualityBlock value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetQualityBlock")]
			private static extern int FcrFaceImageSetQualityBlock(Neurotec.Interop.HNObject hFaceImage, int index, [System.Runtime.InteropServices.In] ref BdifQualityBlock value);

			/// <summary>
			/// Appends a block and writes its position to index. This is the only add this class
			/// performs, since AddNative throws.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageAddQualityBlock")]
			private static extern int FcrFaceImageAddQualityBlock(Neurotec.Interop.HNObject hFaceImage, [System.Runtime.InteropServices.In] ref BdifQualityBlock value, out int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageInsertQualityBlock")]
			private static extern int FcrFaceImageInsertQualityBlock(Neurotec.Interop.HNObject hFaceImage, int index, [System.Runtime.InteropServices.In] ref BdifQualityBlock value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageRemoveQualityBlockAt")]
			private static extern int FcrFaceImageRemoveQualityBlockAt(Neurotec.Interop.HNObject hFaceImage, int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageClearQualityBlocks")]
			private static extern int FcrFaceImageClearQualityBlocks(Neurotec.Interop.HNObject hFaceImage);

			#endregion

			internal QualityBlockCollection(FcrFaceImage owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Quality blocks are structs rather than native objects, so there is nothing to
			/// convert and the call throws.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			#region StructCollection<BdifQualityBlock> Members

			protected override int GetNative(Neurotec.Interop.HNObject handle, int index, out BdifQualityBlock value)
			{
				return FcrFaceImageGetQualityBlock(handle, index, out value);
			}

			/// <summary>
			/// The caller-buffer bulk read is not provided; bulk reads use the out-array form
			/// instead.
			/// </summary>
			protected override int GetAllNative(Neurotec.Interop.HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(Neurotec.Interop.HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FcrFaceImageGetQualityBlocks(handle, out arValues, out valueCount);
			}

			protected override int SetNative(Neurotec.Interop.HNObject handle, int index, ref BdifQualityBlock value)
			{
				return FcrFaceImageSetQualityBlock(handle, index, ref value);
			}

			/// <summary>
			/// Throws because appending goes through AddWithOutIndexNative, which returns the new
			/// index.
			/// </summary>
			protected override int AddNative(Neurotec.Interop.HNObject handle, ref BdifQualityBlock value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifQualityBlock value, out int index)
			{
				return FcrFaceImageAddQualityBlock(handle, ref value, out index);
			}

			protected override int InsertNative(Neurotec.Interop.HNObject handle, int index, ref BdifQualityBlock value)
			{
				return FcrFaceImageInsertQualityBlock(handle, index, ref value);
			}

			/// <summary>
			/// Removing a block by value is unsupported, so callers use the index-based removal.
			/// </summary>
			protected override int RemoveWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifQualityBlock value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetQualityBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetQualityBlockCapacity(handle, out value);
			}

			protected override int SetCapacityNative(Neurotec.Interop.HNObject handle, int value)
			{
				return FcrFaceImageSetQualityBlockCapacity(handle, value);
			}

			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return FcrFaceImageRemoveQualityBlockAt(handle, index);
			}

			/// <summary>
			/// There is no range removal; callers remove blocks one by one by index.
			/// </summary>
			protected override int RemoveRangeNative(Neurotec.Interop.HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(Neurotec.Interop.HNObject handle)
			{
				return FcrFaceImageClearQualityBlocks(handle);
			}

			/// <summary>
			/// No native callback registration is declared for this list, so both
			/// change-notification hooks throw.
			/// </summary>
			protected override int AddCollectionChangedNative(Neurotec.Interop.HNObject hObject, Neurotec.Interop.HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(Neurotec.Interop.HNObject hObject, Neurotec.Interop.HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Indexed add and the out-array bulk read are reported as available; the caller-buffer
			/// bulk read is not.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get
				{
					return true;
				}
			}

			protected override bool SupportsGetAll
			{
				get
				{
					return false;
				}
			}

			protected override bool SupportsGetAllOut
			{
				get
				{
					return true;
				}
			}

			#endregion
		}
	}
}
