using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A finger view of an FMRecord: its minutiae, cores and deltas (the record gives the size).
	/// </summary>
	public sealed class FmrFingerView : NObject
	{
		/// <summary>
		/// Editable list of the finger view's minutiae; every read and write goes to the native finger view.
		/// </summary>
		public sealed class MinutiaCollection : StructCollection<FmrMinutia>
		{
			/// <summary>
			/// Native entry points for the minutia list of the finger view whose handle is passed
			/// in.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetMinutiaCount(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetMinutiaCapacity(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetMinutiaCapacity(HNObject hFingerView, int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetMinutia(HNObject hFingerView, int index, out FmrMinutia value);

			/// <summary>
			/// Native side supplies the array and its count; nothing is preallocated by the caller.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetMinutiae(HNObject hFingerView, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetMinutia(HNObject hFingerView, int index, [In] ref FmrMinutia value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewAddMinutia(HNObject hFingerView, [In] ref FmrMinutia value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewInsertMinutia(HNObject hFingerView, int index, [In] ref FmrMinutia value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewRemoveMinutiaAt(HNObject hFingerView, int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewClearMinutiae(HNObject hFingerView);

			/// <summary>
			/// Created only by the owning finger view's constructor, one per finger view.
			/// </summary>
			internal MinutiaCollection(FmrFingerView owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Not supported: minutiae are struct values read through GetNative and
			/// GetAllOutNative, with no object factory.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Index is passed straight to the native call, which does any range check.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out FmrMinutia value)
			{
				return FmrFingerViewGetMinutia(handle, index, out value);
			}

			/// <summary>
			/// Never reached while SupportsGetAll is false; bulk reads go through GetAllOutNative.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Used because SupportsGetAllOut is true; the count comes from the native call, not
			/// from GetCountNative.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FmrFingerViewGetMinutiae(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrMinutia value)
			{
				return FmrFingerViewSetMinutia(handle, index, ref value);
			}

			/// <summary>
			/// Never reached while SupportsAddWithOutIndex is true; adds go through
			/// AddWithOutIndexNative, which also reports the new index.
			/// </summary>
			protected override int AddNative(HNObject handle, ref FmrMinutia value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref FmrMinutia value, out int index)
			{
				return FmrFingerViewAddMinutia(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrMinutia value)
			{
				return FmrFingerViewInsertMinutia(handle, index, ref value);
			}

			/// <summary>
			/// Removing by value is not supported; remove by index with RemoveAtNative.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrMinutia value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetMinutiaCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetMinutiaCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FmrFingerViewSetMinutiaCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FmrFingerViewRemoveMinutiaAt(handle, index);
			}

			/// <summary>
			/// No native range removal exists for minutiae.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FmrFingerViewClearMinutiae(handle);
			}

			/// <summary>
			/// No change notifications: the native list raises none, so edits made elsewhere are
			/// not signalled.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// These three flags pick which overrides the base calls. Changing one without
			/// supplying the matching native call routes reads or adds into a method that throws
			/// NotSupportedException.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Editable list of the finger view's cores; every read and write goes to the native finger view.
		/// </summary>
		public sealed class CoreCollection : StructCollection<FmrCore>
		{
			/// <summary>
			/// Same native pattern as the minutia list, for cores.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetCoreCount(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetCoreCapacity(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetCoreCapacity(HNObject hFingerView, int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetCore(HNObject hFingerView, int index, out FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetCores(HNObject hFingerView, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetCore(HNObject hFingerView, int index, [In] ref FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewAddCore(HNObject hFingerView, [In] ref FmrCore value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewInsertCore(HNObject hFingerView, int index, [In] ref FmrCore value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewRemoveCoreAt(HNObject hFingerView, int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewClearCores(HNObject hFingerView);

			internal CoreCollection(FmrFingerView owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Unsupported for the same reasons as in MinutiaCollection; only the natives with a
			/// core entry point are wired.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out FmrCore value)
			{
				return FmrFingerViewGetCore(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FmrFingerViewGetCores(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrCore value)
			{
				return FmrFingerViewSetCore(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref FmrCore value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref FmrCore value, out int index)
			{
				return FmrFingerViewAddCore(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrCore value)
			{
				return FmrFingerViewInsertCore(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrCore value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetCoreCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetCoreCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FmrFingerViewSetCoreCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FmrFingerViewRemoveCoreAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FmrFingerViewClearCores(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Must stay in step with the overrides above, as in MinutiaCollection.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Editable list of the finger view's deltas; every read and write goes to the native finger view.
		/// </summary>
		public sealed class DeltaCollection : StructCollection<FmrDelta>
		{
			/// <summary>
			/// Same native pattern as the minutia list, for deltas.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetDeltaCount(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetDeltaCapacity(HNObject hFingerView, out int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetDeltaCapacity(HNObject hFingerView, int value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetDelta(HNObject hFingerView, int index, out FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewGetDeltas(HNObject hFingerView, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewSetDelta(HNObject hFingerView, int index, [In] ref FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewAddDelta(HNObject hFingerView, [In] ref FmrDelta value, out int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewInsertDelta(HNObject hFingerView, int index, [In] ref FmrDelta value);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewRemoveDeltaAt(HNObject hFingerView, int index);

			[DllImport("NBiometrics")]
			private static extern int FmrFingerViewClearDeltas(HNObject hFingerView);

			internal DeltaCollection(FmrFingerView owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Unsupported for the same reasons as in MinutiaCollection; only the natives with a
			/// delta entry point are wired.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out FmrDelta value)
			{
				return FmrFingerViewGetDelta(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FmrFingerViewGetDeltas(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref FmrDelta value)
			{
				return FmrFingerViewSetDelta(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref FmrDelta value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref FmrDelta value, out int index)
			{
				return FmrFingerViewAddDelta(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref FmrDelta value)
			{
				return FmrFingerViewInsertDelta(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref FmrDelta value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetDeltaCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return FmrFingerViewGetDeltaCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return FmrFingerViewSetDeltaCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return FmrFingerViewRemoveDeltaAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return FmrFingerViewClearDeltas(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Must stay in step with the overrides above, as in MinutiaCollection.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Readonly: each wrapper keeps one instance of each collection, and the properties always
		/// return that instance.
		/// </summary>
		private readonly MinutiaCollection _minutiae;
		private readonly CoreCollection _cores;
		private readonly DeltaCollection _deltas;

		[DllImport("NBiometrics")]
		private static extern int FmrFingerViewTypeOf(out HNObject hValue);

		static FmrFingerView()
		{
			// Also lists FmrMinutia, FmrCore and FmrDelta, the element types of the three
			// collections.
			NTypeMap.Add(FmrFingerViewTypeOf, typeof(FmrFingerView), h => new FmrFingerView(h), typeof(FmrMinutia), typeof(FmrCore), typeof(FmrDelta));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FmrFingerViewTypeOf, true); } }

		/// <summary>
		/// Private: instances come only from the factory registered in the static constructor.
		/// </summary>
		private FmrFingerView(HNObject handle)
			: base(handle)
		{
			// The collections hold no copy of the data: every count, read and write goes to the
			// native finger view, so changes made through another wrapper of the same handle show
			// up here.
			_minutiae = new MinutiaCollection(this);
			_cores = new CoreCollection(this);
			_deltas = new DeltaCollection(this);
		}

		public MinutiaCollection Minutiae { get { return _minutiae; } }

		public CoreCollection Cores { get { return _cores; } }

		public DeltaCollection Deltas { get { return _deltas; } }
	}
}
