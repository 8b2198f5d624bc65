/*
 * Managed wrappers over the native "NBiometrics" library for handwritten signature data.
 * NPenVector is a plain value holding one pen sample: a position and a pressure. NSignature wraps
 * a native signature handle and exposes its image, a read-only collection of attribute objects and
 * an editable collection of pen vectors. Every collection operation forwards to a P/Invoke call on
 * the owner's handle. The static constructors register each managed type with NTypeMap against its
 * native type query, so native handles can be matched to the right wrapper.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using System;
using Neurotec.Images;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics
{
	[Serializable]
	public struct NPenVector
	{
		#region Private fields

		/// <summary>
		/// These fields are marshaled by value and by reference to native calls in declaration
		/// order, because a C# struct defaults to sequential layout; reordering or retyping them
		/// changes the layout the native side reads.
		/// </summary>
		private ushort x;
		private ushort y;
		private byte pressure;

		#endregion

		#region Private methods

		[DllImport("NBiometrics")]
		private static extern int NPenVectorTypeOf(out HNObject hValue);

		#endregion

		static NPenVector()
		{
			// Registers the struct against its native type with no dependent types and no handle
			// factory, since it is a value type rather than a handle wrapper.
			NTypeMap.Add(new NObject.GetObjectPlain(NPenVectorTypeOf), typeof(NPenVector), Array.Empty<Type>());
		}

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NPenVectorTypeOf), true); }
		}

		#endregion

		public NPenVector(UInt16 x, UInt16 y, byte pressure)
		{
			this.x = x;
			this.y = y;
			this.pressure = pressure;
		}

		public ushort X
		{
			get { return x; }
			set { x = value; }
		}

		public ushort Y
		{
			get { return y; }
			set { y = value; }
		}

		public byte Pressure
		{
			get { return pressure; }
			set { pressure = value; }
		}
	}

	/// <summary>
	/// Each instance owns one native signature handle, and both of its collections read and write
	/// through that handle rather than keeping managed copies.
	/// </summary>
	public sealed class NSignature : NBiometric
	{
		#region Nested types

		/// <summary>
		/// Read-only from managed code, but native additions and removals can be observed, since
		/// SupportsCollectionChanged reports true and the add/remove callback hooks are supplied.
		/// </summary>
		public sealed class ObjectCollection : NObjectReadOnlyCollection<NAAttributes>
		{
			#region NSignatureGetObjectCount

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetObjectCount(HNObject hSignature,
				[Out] out Int32 value);

			#endregion

			#region NSignatureGetObject

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetObject(HNObject hSignature, int index, out HNObject hValue);

			#endregion

			#region NSignatureGetObjects

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetObjects(HNObject hSignature,
				[Out] out IntPtr arhValues,
				[Out] out Int32 valueCount);

			#endregion

			#region NSignatureAddObjectsCollectionChanged

			[DllImport("NBiometrics")]
			private static extern int NSignatureAddObjectsCollectionChanged(HNObject hSignature, HNCallback hCallback);

			#endregion

			#region NSignatureRemoveObjectsCollectionChanged

			[DllImport("NBiometrics")]
			private static extern int NSignatureRemoveObjectsCollectionChanged(HNObject hSignature, HNCallback hCallback);

			#endregion

			internal ObjectCollection(NSignature owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// Maps an owning NSignature to its Objects collection; the cast assumes the owner
				// is always an NSignature.
				return obj => ((NSignature)obj).Objects;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSignatureGetObject(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				// Native code returns a pointer to an array of handles together with its length in
				// one call; SupportsGetAllOut below advertises this bulk path.
				return NSignatureGetObjects(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSignatureGetObjectCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSignatureAddObjectsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSignatureRemoveObjectsCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Vectors are stored natively; each get, set, add, insert, remove and capacity call
		/// crosses into the library with the owner's handle.
		/// </summary>
		public sealed class VectorCollection : StructCollection<NPenVector>
		{
			#region NSignatureGetVectorCount

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetVectorCount(HNObject hSignature,
				[Out] out Int32 value);

			#endregion

			#region NSignatureGetVector

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetVector(HNObject hSignature, int index, out NPenVector value);

			#endregion

			#region NSignatureGetVectors

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetVectors(HNObject hSignature,
				[Out] out IntPtr arValues,
				[Out] out Int32 valueCount);

			#endregion

			#region NSignatureSetVector

			/// <summary>
			/// The vector is passed by reference but marked In, so native code reads it and no
			/// changes are copied back.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int NSignatureSetVector(HNObject hSignature,
				int index,
				[In] ref NPenVector value);

			#endregion

			#region NSignatureAddVector

			[DllImport("NBiometrics")]
			private static extern int NSignatureAddVector(HNObject hSignature,
				[In] ref NPenVector value,
				[Out] out Int32 index);

			#endregion

			#region NSignatureInsertVector

			[DllImport("NBiometrics")]
			private static extern int NSignatureInsertVector(HNObject hSignature,
				int index,
				[In] ref NPenVector value);

			#endregion

			#region NSignatureRemoveVectorAt

			[DllImport("NBiometrics")]
			private static extern int NSignatureRemoveVectorAt(HNObject hSignature,
				int index);

			#endregion

			#region NSignatureClearVectors

			[DllImport("NBiometrics")]
			private static extern int NSignatureClearVectors(HNObject hSignature);

			#endregion

			#region NSignatureGetVectorCapacity

			[DllImport("NBiometrics")]
			private static extern int NSignatureGetVectorCapacity(HNObject hSignature,
				[Out] out Int32 value);

			#endregion

			#region NSignatureSetVectorCapacity

			[DllImport("NBiometrics")]
			private static extern int NSignatureSetVectorCapacity(HNObject hSignature,
				int value);

			#endregion

			internal VectorCollection(NSignature owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out NPenVector value)
			{
				return NSignatureGetVector(handle, index, out value);
			}

			/// <summary>
			/// Bulk read through a native-allocated array and count; this is the only bulk read
			/// offered, as GetAllNative into a caller buffer throws.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NSignatureGetVectors(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NPenVector value)
			{
				return NSignatureSetVector(handle, index, ref value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Plain add is not offered; additions go through AddWithOutIndexNative, which also
			/// reports the index the new vector landed at.
			/// </summary>
			protected override int AddNative(HNObject handle, ref NPenVector value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NPenVector value, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// For example, adding to a signature holding 3 vectors normally yields index 3, as
			/// reported by the native call.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref NPenVector value, out int index)
			{
				return NSignatureAddVector(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NPenVector value)
			{
				return NSignatureInsertVector(handle, index, ref value);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSignatureGetVectorCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSignatureGetVectorCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSignatureSetVectorCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSignatureRemoveVectorAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSignatureClearVectors(handle);
			}

			/// <summary>
			/// Reports false to match GetAllNative, which throws NotSupportedException.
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

		#region Private fields

		private readonly ObjectCollection _objects;
		/// <summary>
		/// Assigned once in the private constructor, like _objects.
		/// </summary>
		private VectorCollection _vectors;

		#endregion

		#region Private methods

		[DllImport("NBiometrics")]
		private static extern int NSignatureTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSignatureCreate(out HNObject hValue);

		/// <summary>
		/// Creates the native signature before any managed wrapper exists; NResult.Check inspects
		/// the returned result code before the handle is used.
		/// </summary>
		private static HNObject Create()
		{
			HNObject ret;
			NResult.Check(NSignatureCreate(out ret));
			return ret;
		}

		[DllImport("NBiometrics")]
		private static extern int NSignatureGetImage(HNObject hSignature, out HNObject hValue);

		/// <summary>
		/// The cache flag is passed straight to GetObject; the Image getter always passes true.
		/// </summary>
		private NImage GetImage(bool cache)
		{
			return GetObject<NImage>(new NObject.GetObjectWithHandle(NSignatureGetImage), cache);
		}

		[DllImport("NBiometrics")]
		private static extern int NSignatureSetImage(HNObject hSignature, HNObject hValue);

		#endregion

		static NSignature()
		{
			// The handle factory lets NTypeMap wrap a native signature handle as an NSignature
			// through the private constructor. The array lists the managed types this one depends
			// on: attributes, image and pen vector.
			NTypeMap.Add(new NObject.GetObjectPlain(NSignatureTypeOf),
				typeof(NSignature),
				new NObject.FromHandlePlain((HNObject h) => new NSignature(h)),
				new Type[] { typeof(NAAttributes), typeof(NImage), typeof(NPenVector) });
		}

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NSignatureTypeOf), true); }
		}

		#endregion

		/// <summary>
		/// Both collections are bound to this instance, so they act on the same native handle the
		/// base class holds.
		/// </summary>
		private NSignature(HNObject handle)
			: base(handle)
		{
			_objects = new ObjectCollection(this);
			_vectors = new VectorCollection(this);
		}

		/// <summary>
		/// Chains to the private constructor, so a new native signature is created first and then
		/// wrapped.
		/// </summary>
		public NSignature()
			: this(Create())
		{
		}

		public NImage Image
		{
			get { return GetImage(true); }
			// Replaces the native image through NSignatureSetImage rather than storing it in a
			// managed field.
			set { SetObject<NImage>(new NObject.SetObjectWithHandle(NSignatureSetImage), value); }
		}

		public ObjectCollection Objects
		{
			get { return _objects; }
		}

		public VectorCollection Vectors
		{
			get { return _vectors; }
		}
	}
}
