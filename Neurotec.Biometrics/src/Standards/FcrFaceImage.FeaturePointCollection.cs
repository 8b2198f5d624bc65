/*
 * Presents the face feature points of a native face image as a list of BdifFaceFeaturePoint
 * structs by forwarding each list operation to an NBiometrics function. The StructCollection base
 * drives the work through protected hooks; each hook passes the handle it is given to one import
 * and returns that import's status code untouched. Single reads, replacement, indexed add, insert,
 * remove-at, clear, count, capacity and a natively allocated bulk read are wired. By-value
 * removal, range removal, caller-buffer reads and change notifications throw
 * NotSupportedException.
 */
using System;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics.Standards
{
	public sealed partial class FcrFaceImage
	{
		/// <summary>
		/// Created by the FcrFaceImage constructor and returned by its FeaturePoints property.
		/// </summary>
		public sealed class FeaturePointCollection : StructCollection<BdifFaceFeaturePoint>
		{
			#region Unmanaged Functions

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetFeaturePointCount")]
			private static extern int FcrFaceImageGetFeaturePointCount(Neurotec.Interop.HNObject hFingerView, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetFeaturePointCapacity")]
			private static extern int FcrFaceImageGetFeaturePointCapacity(Neurotec.Interop.HNObject hFingerView, out int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetFeaturePointCapacity")]
			private static extern int FcrFaceImageSetFeaturePointCapacity(Neurotec.Interop.HNObject hFingerView, int value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetFeaturePoint")]
			private static extern int FcrFaceImageGetFeaturePoint(Neurotec.Interop.HNObject hFingerView, int index, out BdifFaceFeaturePoint value);

			/// <summary>
			/// The Ex2 bulk read returns a pointer to a natively allocated array together with its
			/// element count. It is the only bulk read this class wires up.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetFeaturePointsEx2")]
			private static extern int FcrFaceImageGetFeaturePointsEx2(Neurotec.Interop.HNObject hFingerView, out IntPtr arFeaturePoints, out int valueCount);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetFeaturePoint")]
			private static extern int FcrFaceImageSetFeaturePoint(Neurotec.Interop.HNObject hFingerView, int index, [System.Runtime.InteropServices.In] ref BdifFaceFeaturePoint value);

			/// <summary>
			/// The add used here is the Ex variant, which also reports the index given to the new
			/// point.
			/// </summary>
			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageAddFeaturePointEx")]
			private static extern int FcrFaceImageAddFeaturePointEx(Neurotec.Interop.HNObject hFingerView, [System.Runtime.InteropServices.In] ref BdifFaceFeaturePoint value, out int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageInsertFeaturePoint")]
			private static extern int FcrFaceImageInsertFeaturePoint(Neurotec.Interop.HNObject hFingerView, int index, [System.Runtime.InteropServices.In] ref BdifFaceFeaturePoint value);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageRemoveFeaturePointAt")]
			private static extern int FcrFaceImageRemoveFeaturePointAt(Neurotec.Interop.HNObject hFingerView, int index);

			[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageClearFeaturePoints")]
			private static extern int FcrFaceImageClearFeaturePoints(Neurotec.Interop.HNObject hFingerView);

			#endregion

			internal FeaturePointCollection(FcrFaceImage owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Feature points are value structs with no NObject form, so this conversion is
			/// refused.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			#region StructCollection<BdifFaceFeaturePoint> Members

			protected override int GetNative(Neurotec.Interop.HNObject handle, int index, out BdifFaceFeaturePoint value)
			{
				return FcrFaceImageGetFeaturePoint(handle, index, out value);
			}

			/// <summary>
			/// Reads into a caller buffer of valuesLength elements are unsupported, and
			/// SupportsGetAll reports false accordingly.
			/// </summary>
			protected override int GetAllNative(Neurotec.Interop.HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(Neurotec.Interop.HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FcrFaceImageGetFeaturePointsEx2(handle, out arValues, out valueCount);
			}

			protected override int SetNative(Neurotec.Interop.HNObject handle, int index, ref BdifFaceFeaturePoint value)
			{
				return FcrFaceImageSetFeaturePoint(handle, index, ref value);
			}

			/// <summary>
			/// Plain add is unsupported. AddWithOutIndexNative performs every append and returns
			/// the new position through index.
			/// </summary>
			protected override int AddNative(Neurotec.Interop.HNObject handle, ref BdifFaceFeaturePoint value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifFaceFeaturePoint value, out int index)
			{
				return FcrFaceImageAddFeaturePointEx(handle, ref value, out index);
			}

			protected override int InsertNative(Neurotec.Interop.HNObject handle, int index, ref BdifFaceFeaturePoint value)
			{
				return FcrFaceImageInsertFeaturePoint(handle, index, ref value);
			}

			/// <summary>
			/// There is no by-value removal; a caller finds the point's index first and removes it
			/// with RemoveAtNative.
			/// </summary>
			protected override int RemoveWithOutIndexNative(Neurotec.Interop.HNObject handle, ref BdifFaceFeaturePoint value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetFeaturePointCount(handle, out value);
			}

			protected override int GetCapacityNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FcrFaceImageGetFeaturePointCapacity(handle, out value);
			}

			protected override int SetCapacityNative(Neurotec.Interop.HNObject handle, int value)
			{
				return FcrFaceImageSetFeaturePointCapacity(handle, value);
			}

			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return FcrFaceImageRemoveFeaturePointAt(handle, index);
			}

			/// <summary>
			/// Removing a range throws, so several points are removed one index at a time.
			/// </summary>
			protected override int RemoveRangeNative(Neurotec.Interop.HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(Neurotec.Interop.HNObject handle)
			{
				return FcrFaceImageClearFeaturePoints(handle);
			}

			/// <summary>
			/// Registering for native collection-changed callbacks is unsupported for feature
			/// points, and so is unregistering.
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
			/// SupportsGetAll is false and SupportsGetAllOut is true. This mirrors GetAllNative
			/// throwing while GetAllOutNative calls the native Ex2 read.
			/// </summary>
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

			protected override bool SupportsAddWithOutIndex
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
