using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A face sample of a subject: its image and the NLAttributes objects found on it.
	/// </summary>
	public sealed class NFace : NBiometric
	{
		/// <summary>
		/// Read-only view of the face's attribute objects, backed by the native object list.
		/// </summary>
		public sealed class ObjectCollection : NObjectReadOnlyCollection<NLAttributes>
		{
			[DllImport("NBiometrics")]
			private static extern int NFaceGetObjectCount(HNObject hFace, out int value);

			[DllImport("NBiometrics")]
			private static extern int NFaceGetObject(HNObject hFace, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NFaceGetObjects(HNObject hFace, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NFaceAddObjectsCollectionChanged(HNObject hFace, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NFaceRemoveObjectsCollectionChanged(HNObject hFace, HNCallback hCallback);

			internal ObjectCollection(NFace owner)
				: base(owner)
			{
			}

			/// <summary>
			/// The cast is valid because the internal constructor takes only an NFace owner.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NFace)obj).Objects;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NFaceGetObject(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NFaceGetObjects(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFaceGetObjectCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NFaceAddObjectsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NFaceRemoveObjectsCollectionChanged(hObject, hCallback);
			}

			/// <summary>
			/// Both change notifications and the out-array bulk read are enabled, matching the
			/// imported Add/Remove and GetObjects functions.
			/// </summary>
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
		/// This is created once in the constructor, so Objects always returns the same instance.
		/// </summary>
		private readonly ObjectCollection _objects;

		[DllImport("NBiometrics")]
		private static extern int NFaceTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NFaceGetImage(HNObject hFace, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NFaceSetImage(HNObject hFace, HNObject hValue);

		static NFace()
		{
			// NLAttributes and NImage are registered as well, because Objects and Image hand out
			// wrappers of those types.
			NTypeMap.Add(NFaceTypeOf, typeof(NFace), h => new NFace(h), typeof(NLAttributes), typeof(NImage));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NFaceTypeOf, true); } }

		/// <summary>
		/// NFace has no public constructor, unlike NIris and NVoice, so faces come only from native
		/// handles through the factory.
		/// </summary>
		private NFace(HNObject handle)
			: base(handle)
		{
			_objects = new ObjectCollection(this);
		}

		/// <summary>
		/// The cache flag is passed straight to GetObject. The Image property always passes true;
		/// call this method to choose false.
		/// </summary>
		public NImage GetImage(bool cache)
		{
			return GetObject<NImage>(NFaceGetImage, cache);
		}

		public NImage Image
		{
			get { return GetImage(true); }
			// The value is handed to SetObject together with the native setter; the getter
			// re-reads the image through GetImage(true).
			set { SetObject<NImage>(NFaceSetImage, value); }
		}

		public ObjectCollection Objects
		{
			get { return _objects; }
		}
	}
}
