/*
 * Exposes the certification-ID blocks stored in a native face image as a managed list of
 * BdifCertificationBlock values. The class declares the NBiometrics entry points and connects them
 * to the StructCollection base through protected overrides. Those overrides cover reading one
 * block, reading all blocks through a natively allocated array, replacing, appending with a
 * returned index, inserting, removing by index, clearing, and getting or setting count and
 * capacity. Operations with no native counterpart throw NotSupportedException, and the Supports
 * properties report which of the alternative add and bulk-read hooks are implemented.
 */
using System;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics.Standards
{
	public sealed partial class FcrFaceImage
	{
		/// <summary>
		/// Sealed and created by the FcrFaceImage constructor, which makes one instance per face
		/// image and returns it from CertificationIdBlocks.
		/// </summary>
		public sealed class CertificationIdBlockCollection : StructCollection<BdifCertificationBlock>
		{
			#region Unmanaged Functions

			/// <summary>
			/// Every import returns an int status code, and the hooks below hand it back to the
			/// base unchanged instead of checking it here.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCertificationIdBlockCount")]
			private static extern int FcrFaceImageGetCertificationIdBlockCount(Neurotec.Interop.HNObject hFaceImage, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCertificationIdBlockCapacity")]
			private static extern int FcrFaceImageGetCertificationIdBlockCapacity(Neurotec.Interop.HNObject hFaceImage, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCertificationIdBlockCapacity")]
			private static extern int FcrFaceImageSetCertificationIdBlockCapacity(Neurotec.Interop.HNObject hFaceImage, int value);

			/// <summary>
			/// Fills arValues with a pointer to an array and valueCount with its length in one
			/// call. GetAllOutNative uses this bulk read; the caller-buffer form is refused by
			/// GetAllNative.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCertificationIdBlocks")]
			private static extern int FcrFaceImageGetCertificationIdBlocks(Neurotec.Interop.HNObject hFaceImage, out IntPtr arValues, out int valueCount);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCertificationIdBlock")]
			private static extern int FcrFaceImageGetCertificationIdBlock(Neurotec.Interop.HNObject hFaceImage, int index, out BdifCertificationBlock value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCertificationIdBlock")]
			private static extern int FcrFaceImageSetCertificationIdBlock(Neurotec.Interop.HNObject hFaceImage, int index, [System.Runtime.InteropServices.In] ref BdifCertificationBlock value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageAddCertificationIdBlock")]
			private static extern int FcrFaceImageAddCertificationIdBlock(Neurotec.Interop.HNObject hFaceImage, [System.Runtime.InteropServices.In] ref BdifCertificationBlock value, out int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageInsertCertificationIdBlock")]
			private static extern int FcrFaceImageInsertCertificationIdBlock(Neurotec.Interop.HNObject hFaceImage, int index, [System.Runtime.InteropServices.In] ref BdifCertificationBlock value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageRemoveCertificationIdBlockAt")]
			private static extern int FcrFaceImageRemoveCertificationIdBlockAt(Neurotec.Interop.HNObject hFaceImage, int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageClearCertificationIdBlocks")]
			private static extern int FcrFaceImageClearCertificationIdBlocks(Neurotec.Interop.HNObject hFaceImage);

			#endregion

			internal CertificationIdBlockCollection(FcrFaceImage owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Elements are plain structs, not NObject instances, so converting native objects into
			/// elements is refused.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			#region StructCollection<BdifCertificationBlock> Members

			protected override int GetNative(Neurotec.Interop.HNObject handle, int index, out BdifCertificationBlock value)
			{
				return FcrFaceImageGetCertificationIdBlock(handle, index, out value);
			}

			/// <summary>
			/// Bulk reads into a caller-supplied buffer are not provided, and SupportsGetAll
			/// returns false to match, which leaves GetAllOutNative as the bulk path.
			/// </summary>
			protected override int GetAllNative(Neurotec.Interop.HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(Neurotec.Interop.HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FcrFaceImageGetCertificationIdBlocks(handle, out arValues, out valueCount);
			}

			protected override int SetNative(Neurotec.Interop.HNObject handle, int index, ref BdifCertificationBlock value)
			{
				return FcrFaceImageSetCertificationIdBlock(handle, index, ref value);
			}

			/// <summary>
			/// Appending without an index output is refused. Additions go through
			/// AddWithOutIndexNative, which SupportsAddWithOutIndex reports as available.
			/// </summary>
			protected override int AddNative(Neurotec.Interop.HNObject handle, ref BdifCertificationBlock value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The native add writes the position of the new block into index, and the status code
			/// is returned to the base.
			/// </summary>
			protected override int AddWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifCertificationBlock value, out int index)
			{
				return FcrFaceImageAddCertificationIdBlock(handle, ref value, out index);
			}

			protected override int InsertNative(Neurotec.Interop.HNObject handle, int index, ref BdifCertificationBlock value)
			{
				return FcrFaceImageInsertCertificationIdBlock(handle, index, ref value);
			}

			/// <summary>
			/// Removing by value is not available, so a caller has to find the block's position and
			/// use RemoveAtNative.
			/// </summary>
			protected override int RemoveWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifCertificationBlock value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetCertificationIdBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetCertificationIdBlockCapacity(handle, out value);
			}

			protected override int SetCapacityNative(Neurotec.Interop.HNObject handle, int value)
			{
				return FcrFaceImageSetCertificationIdBlockCapacity(handle, value);
			}

			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return FcrFaceImageRemoveCertificationIdBlockAt(handle, index);
			}

			/// <summary>
			/// Range removal throws, so removing several blocks means calling RemoveAtNative once
			/// per block.
			/// </summary>
			protected override int RemoveRangeNative(Neurotec.Interop.HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(Neurotec.Interop.HNObject handle)
			{
				return FcrFaceImageClearCertificationIdBlocks(handle);
			}

			/// <summary>
			/// No native change-notification import is declared for this list, so subscribing and
			/// unsubscribing both throw.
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
			/// The three flags agree with which hooks throw: add-with-index and out-array reads are
			/// implemented, and the caller-buffer read is not.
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
