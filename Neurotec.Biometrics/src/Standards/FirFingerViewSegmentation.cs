/*
 * Wraps a native segmentation object owned by a finger view, exposing its status, algorithm
 * identifiers, quality value and a list of finger segments. Each property getter and setter
 * forwards to a matching NBiometrics export through SafeHandle and passes the returned int code to
 * NResult.Check, so values live in native memory and are read fresh on every get. The nested
 * FingerSegmentCollection plugs the segment exports into the NObjectCollection hooks. Its Add and
 * Insert have the native side create new segments. Instances are built from native handles by the
 * lambda registered in the static constructor, the only caller of the private constructor.
 */
using Neurotec.Collections.ObjectModel;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// All data sits in the native object behind the handle; the only managed state is the segment
	/// collection built in the constructor.
	/// </summary>
	public sealed class FirFingerViewSegmentation : NObject
	{
		#region Private fields

		/// <summary>
		/// Created once per wrapper and never replaced, so every read of FingerSegments returns
		/// this same collection, which reaches the segments through this object's handle.
		/// </summary>
		private readonly FingerSegmentCollection _fingerSegments;

		#endregion

		#region Static constructor

		static FirFingerViewSegmentation()
		{
			// Registers the type with the type map so a native handle of this type is wrapped as a
			// FirFingerViewSegmentation; FirFingerView, its owner type, is registered with it. This
			// runs once, before first use of the class, so handles handed back by the native
			// library can be turned into this wrapper.
			NTypeMap.Add(FirFingerViewSegmentationTypeOf, typeof(FirFingerViewSegmentation), h => new FirFingerViewSegmentation(h), new Type[] { typeof(FirFingerView) });
		}

		#endregion

		#region Public static properties

		/// <summary>
		/// Passes the FirFingerViewSegmentationTypeOf export to GetObject to obtain the native type
		/// descriptor; the result describes the type as a whole, not any one instance.
		/// </summary>
		public static NType NativeType
		{
			get { return GetObject<NType>(FirFingerViewSegmentationTypeOf, true); }
		}

		#endregion

		#region Private constructors

		/// <summary>
		/// The base constructor takes the handle first, so by the time the collection is built this
		/// object is a valid owner whose SafeHandle the collection's Add and Insert can use.
		/// </summary>
		private FirFingerViewSegmentation(Neurotec.Interop.HNObject handle) : base(handle)
		{
			this._fingerSegments = new FingerSegmentCollection(this);
		}

		#endregion

		#region Public properties

		#region Property Owner

		/// <summary>
		/// Casts the base owner to FirFingerView; a null owner gives null, while an owner of
		/// another type would throw InvalidCastException.
		/// </summary>
		public FirFingerView Owner { get { return ((FirFingerView)base.Owner); } }
		#endregion

		#region Property Status

		/// <summary>
		/// Nothing is cached: the getter asks the native object on every read, and the setter also
		/// hands the native result code to NResult.Check instead of ignoring it.
		/// </summary>
		public BdifFPSegmentationStatus Status
		{
			get
			{
				BdifFPSegmentationStatus value;
				// The out value is returned only after NResult.Check has been called on the result
				// code; the same order holds in every getter below.
				NResult.Check(FirFingerViewSegmentationGetStatus(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetStatus(SafeHandle, value));
			}
		}
		#endregion

		#region Property AlgorithmOwnerId

		/// <summary>
		/// Stored as a 16-bit unsigned value, so only 0 through 65535 can be passed; it follows the
		/// same checked get/set pattern as Status.
		/// </summary>
		public ushort AlgorithmOwnerId
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewSegmentationGetAlgorithmOwnerId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetAlgorithmOwnerId(SafeHandle, value));
			}
		}
		#endregion

		#region Property AlgorithmId

		/// <summary>
		/// Read and written independently of AlgorithmOwnerId, each through its own pair of native
		/// exports.
		/// </summary>
		public ushort AlgorithmId
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewSegmentationGetAlgorithmId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetAlgorithmId(SafeHandle, value));
			}
		}
		#endregion

		#region Property AlgorithmQuality

		/// <summary>
		/// The byte type limits values to 0 through 255; the setter passes the value to the native
		/// side unchanged.
		/// </summary>
		public byte AlgorithmQuality
		{
			get
			{
				byte value;
				NResult.Check(FirFingerViewSegmentationGetAlgorithmQuality(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetAlgorithmQuality(SafeHandle, value));
			}
		}
		#endregion

		#region Property FingerImageQualityAlgorithmOwnerId

		/// <summary>
		/// Kept apart from AlgorithmOwnerId and AlgorithmId, with its own export pair; like them it
		/// holds 0 through 65535.
		/// </summary>
		public ushort FingerImageQualityAlgorithmOwnerId
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewSegmentationGetFingerImageQualityAlgorithmOwnerId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetFingerImageQualityAlgorithmOwnerId(SafeHandle, value));
			}
		}
		#endregion

		#region Property FingerImageQualityAlgorithmId

		public ushort FingerImageQualityAlgorithmId
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewSegmentationGetFingerImageQualityAlgorithmId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(FirFingerViewSegmentationSetFingerImageQualityAlgorithmId(SafeHandle, value));
			}
		}
		#endregion

		#region Property FingerSegments

		/// <summary>
		/// Hands out the cached collection rather than a copy, so changes made through it go
		/// straight to the native segment list via the hooks below.
		/// </summary>
		public FingerSegmentCollection FingerSegments
		{
			get { return this._fingerSegments; }
		}
		#endregion

		#endregion

		/// <summary>
		/// Maps each NObjectCollection hook onto one segmentation export, so the base class's list
		/// operations act on the native segment list of the owning segmentation.
		/// </summary>
		public sealed class FingerSegmentCollection : NObjectCollection<FirFingerViewSegment>
		{
			#region Internal FingerSegmentCollection constructors

			/// <summary>
			/// Internal so that only the owning segmentation creates it; the base class keeps the
			/// owner, which Add and Insert read back as _owner.
			/// </summary>
			internal FingerSegmentCollection(FirFingerViewSegmentation owner) : base(owner)
			{
			}
			#endregion

			#region Protected Interface

			#region Native functions

			/// <summary>
			/// Each hook returns the raw native result code unchecked; none of these overrides
			/// throws on a failed call itself.
			/// </summary>
			protected override int GetNative(Neurotec.Interop.HNObject handle, int index, out Neurotec.Interop.HNObject hValue)
			{
				return FirFingerViewSegmentationGetFingerSegment(handle, index, out hValue);
			}

			/// <summary>
			/// Fetches every segment in one native call as an array pointer plus its count, instead
			/// of one call per index.
			/// </summary>
			protected override int GetAllOutNative(Neurotec.Interop.HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return FirFingerViewSegmentationGetFingerSegments(handle, out arValues, out valueCount);
			}

			/// <summary>
			/// Replaces the segment at index with an already existing segment handle.
			/// </summary>
			protected override int SetNative(Neurotec.Interop.HNObject handle, int index, Neurotec.Interop.HNObject hValue)
			{
				return FirFingerViewSegmentationSetFingerSegment(handle, index, hValue);
			}

			/// <summary>
			/// The native side reports through the out index the position where the added segment
			/// was stored.
			/// </summary>
			protected override int AddWithOutIndexNative(Neurotec.Interop.HNObject handle, Neurotec.Interop.HNObject hValue, out int index)
			{
				return FirFingerViewSegmentationAddFingerSegment(handle, hValue, out index);
			}

			protected override int InsertNative(Neurotec.Interop.HNObject handle, int index, Neurotec.Interop.HNObject hValue)
			{
				return FirFingerViewSegmentationInsertFingerSegment(handle, index, hValue);
			}

			/// <summary>
			/// Count is the number of stored segments; capacity, from the next two hooks, is a
			/// separate native value.
			/// </summary>
			protected override int GetCountNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FirFingerViewSegmentationGetFingerSegmentCount(handle, out value);
			}

			protected override int GetCapacityNative(Neurotec.Interop.HNObject handle, out int value)
			{
				return FirFingerViewSegmentationGetFingerSegmentCapacity(handle, out value);
			}

			protected override int SetCapacityNative(Neurotec.Interop.HNObject handle, int value)
			{
				return FirFingerViewSegmentationSetFingerSegmentCapacity(handle, value);
			}

			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return FirFingerViewSegmentationRemoveFingerSegmentAt(handle, index);
			}

			/// <summary>
			/// Empties the native list in a single call rather than removing one index at a time.
			/// </summary>
			protected override int ClearNative(Neurotec.Interop.HNObject handle)
			{
				return FirFingerViewSegmentationClearFingerSegments(handle);
			}
			#endregion
			#endregion

			#region Additional specification functions

			/// <summary>
			/// Unlike InsertNative, which takes an existing segment handle, this has the native
			/// side create a new segment at index and returns a wrapper for it.
			/// </summary>
			public FirFingerViewSegment Insert(int index)
			{
				Neurotec.Interop.HNObject hValue;
				// A failing result code reaches NResult.Check before any handle is wrapped.
				NResult.Check(FirFingerViewSegmentationInsertFingerSegmentEx(_owner.SafeHandle, index, out hValue));
				try
				{
					return NObject.FromHandle<FirFingerViewSegment>(hValue, true);
				}
				catch
				{
					// If wrapping fails, nothing else holds the freshly returned handle, so it is
					// disposed here to release the native reference before the bare throw rethrows
					// the original exception with its stack trace.
					hValue.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Appends a natively created segment at the end of the list and returns its wrapper,
			/// with the same dispose-on-failure handling as Insert.
			/// </summary>
			public FirFingerViewSegment Add()
			{
				Neurotec.Interop.HNObject hValue;
				// Same order as Insert: the result code is checked first, and only then is the
				// handle wrapped.
				NResult.Check(FirFingerViewSegmentationAddFingerSegmentEx(_owner.SafeHandle, out hValue));
				try
				{
					return NObject.FromHandle<FirFingerViewSegment>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}

			#endregion
		}
		#region P-Invoke

		#region FirFingerViewSegmentationTypeOf

		/// <summary>
		/// Supplies the native type handle used both by NativeType and by the type-map registration
		/// in the static constructor.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationTypeOf(out Neurotec.Interop.HNObject hValue);
		#endregion

		#region FirFingerViewSegmentationGetStatus

		/// <summary>
		/// The enum is marshalled as its underlying integer type; every export in this class uses
		/// Cdecl and returns an int result code.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetStatus(Neurotec.Interop.HNObject hSegmentation, out BdifFPSegmentationStatus value);
		#endregion

		#region FirFingerViewSegmentationSetStatus

		/// <summary>
		/// CharSet, BestFitMapping and ThrowOnUnmappableChar affect only string marshalling, and
		/// none of the signatures in this class passes a string.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetStatus(Neurotec.Interop.HNObject hSegmentation, BdifFPSegmentationStatus value);
		#endregion

		#region FirFingerViewSegmentationGetAlgorithmOwnerId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetAlgorithmOwnerId(Neurotec.Interop.HNObject hSegmentation, out ushort value);
		#endregion

		#region FirFingerViewSegmentationSetAlgorithmOwnerId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetAlgorithmOwnerId(Neurotec.Interop.HNObject hSegmentation, ushort value);
		#endregion

		#region FirFingerViewSegmentationGetAlgorithmId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetAlgorithmId(Neurotec.Interop.HNObject hSegmentation, out ushort value);
		#endregion

		#region FirFingerViewSegmentationSetAlgorithmId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetAlgorithmId(Neurotec.Interop.HNObject hSegmentation, ushort value);
		#endregion

		#region FirFingerViewSegmentationGetAlgorithmQuality

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetAlgorithmQuality(Neurotec.Interop.HNObject hSegmentation, out byte value);
		#endregion

		#region FirFingerViewSegmentationSetAlgorithmQuality

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetAlgorithmQuality(Neurotec.Interop.HNObject hSegmentation, byte value);
		#endregion

		#region FirFingerViewSegmentationGetFingerImageQualityAlgorithmOwnerId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerImageQualityAlgorithmOwnerId(Neurotec.Interop.HNObject hSegmentation, out ushort value);
		#endregion

		#region FirFingerViewSegmentationSetFingerImageQualityAlgorithmOwnerId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetFingerImageQualityAlgorithmOwnerId(Neurotec.Interop.HNObject hSegmentation, ushort value);
		#endregion

		#region FirFingerViewSegmentationGetFingerImageQualityAlgorithmId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerImageQualityAlgorithmId(Neurotec.Interop.HNObject hSegmentation, out ushort value);
		#endregion

		#region FirFingerViewSegmentationSetFingerImageQualityAlgorithmId

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetFingerImageQualityAlgorithmId(Neurotec.Interop.HNObject hSegmentation, ushort value);
		#endregion

		#region FirFingerViewSegmentationGetFingerSegmentCount

		/// <summary>
		/// Backs GetCountNative; the number of segments comes back through the out parameter.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerSegmentCount(Neurotec.Interop.HNObject hSegmentation, out int value);
		#endregion

		#region FirFingerViewSegmentationGetFingerSegmentCapacity

		/// <summary>
		/// Capacity is read and written through its own pair of exports, separate from the count.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerSegmentCapacity(Neurotec.Interop.HNObject hSegmentation, out int value);
		#endregion
		#region FirFingerViewSegmentationSetFingerSegmentCapacity

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetFingerSegmentCapacity(Neurotec.Interop.HNObject hSegmentation, int value);
		#endregion

		#region FirFingerViewSegmentationGetFingerSegments

		/// <summary>
		/// Returns the whole list as a native pointer and a count, consumed by GetAllOutNative.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerSegments(Neurotec.Interop.HNObject hSegmentation, out IntPtr arValues, out int valueCount);
		#endregion

		#region FirFingerViewSegmentationGetFingerSegment

		/// <summary>
		/// Returns the handle of the segment at index for GetNative.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationGetFingerSegment(Neurotec.Interop.HNObject hSegmentation, int index, out Neurotec.Interop.HNObject hValue);
		#endregion

		#region FirFingerViewSegmentationSetFingerSegment

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationSetFingerSegment(Neurotec.Interop.HNObject hSegmentation, int index, Neurotec.Interop.HNObject hValue);
		#endregion

		#region FirFingerViewSegmentationAddFingerSegment

		/// <summary>
		/// Takes an existing segment handle and returns the position it was stored at through
		/// index.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationAddFingerSegment(Neurotec.Interop.HNObject hSegmentation, Neurotec.Interop.HNObject hValue, out int index);
		#endregion

		#region FirFingerViewSegmentationInsertFingerSegment

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationInsertFingerSegment(Neurotec.Interop.HNObject hSegmentation, int index, Neurotec.Interop.HNObject hValue);
		#endregion

		#region FirFingerViewSegmentationRemoveFingerSegmentAt

		/// <summary>
		/// Removes by position; the handle-based exports above are not needed for removal.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationRemoveFingerSegmentAt(Neurotec.Interop.HNObject hSegmentation, int index);
		#endregion

		#region FirFingerViewSegmentationClearFingerSegments

		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationClearFingerSegments(Neurotec.Interop.HNObject hSegmentation);
		#endregion

		#region Additional specification functions

		#region FirFingerViewSegmentationAddFingerSegmentEx

		/// <summary>
		/// The Ex variants create the segment natively and return its handle, which Add and Insert
		/// must either wrap or dispose.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationAddFingerSegmentEx(Neurotec.Interop.HNObject hSegmentation, out Neurotec.Interop.HNObject hValue);
		#endregion

		#region FirFingerViewSegmentationInsertFingerSegmentEx

		/// <summary>
		/// Same as the Add variant but with a target index, used by Insert.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int FirFingerViewSegmentationInsertFingerSegmentEx(Neurotec.Interop.HNObject hSegmentation, int index, out Neurotec.Interop.HNObject hValue);
		#endregion

		#endregion

		#endregion
	}
}
