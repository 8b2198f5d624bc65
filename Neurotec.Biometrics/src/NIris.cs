using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A iris sample of a subject: its image and the NEAttributes objects found on it.
	/// </summary>
	public sealed class NIris : NBiometric
	{
		/// <summary>
		/// Read-only view of the iris's attribute objects, backed by the native object list.
		/// </summary>
		public sealed class ObjectCollection : NObjectReadOnlyCollection<NEAttributes>
		{
			[DllImport("NBiometrics")]
			private static extern int NIrisGetObjectCount(HNObject hIris, out int value);

			[DllImport("NBiometrics")]
			private static extern int NIrisGetObject(HNObject hIris, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NIrisGetObjects(HNObject hIris, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NIrisAddObjectsCollectionChanged(HNObject hIris, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NIrisRemoveObjectsCollectionChanged(HNObject hIris, HNCallback hCallback);

			internal ObjectCollection(NIris owner)
				: base(owner)
			{
			}

			/// <summary>
			/// The cast is valid because the internal constructor accepts only an NIris owner.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NIris)obj).Objects;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NIrisGetObject(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NIrisGetObjects(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NIrisGetObjectCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NIrisAddObjectsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NIrisRemoveObjectsCollectionChanged(hObject, hCallback);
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

		private readonly ObjectCollection _objects;

		[DllImport("NBiometrics")]
		private static extern int NIrisTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NIrisCreate(out HNObject hValue);

		/// <summary>
		/// NResult.Check runs before the handle reaches the constructor, so a failed native create
		/// throws before any wrapper or collection exists.
		/// </summary>
		private static HNObject Create()
		{
			HNObject ret;
			NResult.Check(NIrisCreate(out ret));
			return ret;
		}

		[DllImport("NBiometrics")]
		private static extern int NIrisGetImage(HNObject hIris, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NIrisSetImage(HNObject hIris, HNObject hValue);

		static NIris()
		{
			// NEAttributes and NImage are registered alongside NIris, because Objects and Image
			// return those types.
			NTypeMap.Add(NIrisTypeOf, typeof(NIris), h => new NIris(h), typeof(NEAttributes), typeof(NImage));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NIrisTypeOf, true); } }

		/// <summary>
		/// Every path, the factory and the public constructor alike, ends here, so _objects is
		/// always set.
		/// </summary>
		private NIris(HNObject handle)
			: base(handle)
		{
			_objects = new ObjectCollection(this);
		}

		/// <summary>
		/// Chains through Create() to get a fresh native iris, then through the private
		/// constructor.
		/// </summary>
		public NIris()
			: this(Create())
		{
		}

		/// <summary>
		/// The cache flag goes to GetObject unchanged, while Image always uses true.
		/// </summary>
		public NImage GetImage(bool cache)
		{
			return GetObject<NImage>(NIrisGetImage, cache);
		}

		public NImage Image
		{
			get { return GetImage(true); }
			set { SetObject<NImage>(NIrisSetImage, value); }
		}

		public ObjectCollection Objects
		{
			get { return _objects; }
		}
	}
}
