using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A voice sample of a subject and the NSAttributes objects found in it.
	/// </summary>
	public sealed class NVoice : NBiometric
	{
		/// <summary>
		/// Read-only view of the voice's attribute objects, backed by the native object list.
		/// </summary>
		public sealed class ObjectCollection : NObjectReadOnlyCollection<NSAttributes>
		{
			[DllImport("NBiometrics")]
			private static extern int NVoiceGetObjectCount(HNObject hVoice, out int value);

			[DllImport("NBiometrics")]
			private static extern int NVoiceGetObject(HNObject hVoice, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NVoiceGetObjects(HNObject hVoice, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NVoiceAddObjectsCollectionChanged(HNObject hVoice, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NVoiceRemoveObjectsCollectionChanged(HNObject hVoice, HNCallback hCallback);

			internal ObjectCollection(NVoice owner)
				: base(owner)
			{
			}

			/// <summary>
			/// The cast always holds, because the internal constructor accepts only an NVoice.
			/// </summary>
			public new NVoice Owner
			{
				get { return (NVoice)base.Owner; }
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// The cast is valid for the same reason as in Owner: only NVoice owners reach this
				// collection.
				return obj => ((NVoice)obj).Objects;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NVoiceGetObject(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NVoiceGetObjects(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NVoiceGetObjectCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NVoiceAddObjectsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NVoiceRemoveObjectsCollectionChanged(hObject, hCallback);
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
		private static extern int NVoiceTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NVoiceCreate(out HNObject hValue);

		/// <summary>
		/// NResult.Check runs before the handle is wrapped, so a failed create throws before any
		/// NVoice exists.
		/// </summary>
		private static HNObject Create()
		{
			HNObject ret;
			NResult.Check(NVoiceCreate(out ret));
			return ret;
		}

		static NVoice()
		{
			// NSAttributes is registered with the type because Objects returns it. NVoice has no
			// image property, so NImage is not registered.
			NTypeMap.Add(NVoiceTypeOf, typeof(NVoice), h => new NVoice(h), typeof(NSAttributes));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NVoiceTypeOf, true); } }

		/// <summary>
		/// Both the factory and the public constructor end here, so _objects is always initialised.
		/// </summary>
		private NVoice(HNObject handle)
			: base(handle)
		{
			_objects = new ObjectCollection(this);
		}

		public NVoice()
			: this(Create())
		{
		}

		public ObjectCollection Objects
		{
			get { return _objects; }
		}
	}
}
