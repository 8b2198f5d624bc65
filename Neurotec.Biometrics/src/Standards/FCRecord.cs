using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An ISO/ANSI face image record; its face images are FcrFaceImage objects.
	/// </summary>
	public sealed class FCRecord : NObject
	{
		/// <summary>
		/// Read-only view of the record's face images, backed by the native list.
		/// </summary>
		public sealed class FaceImageCollection : NObjectReadOnlyCollection<FcrFaceImage>
		{
			[DllImport("NBiometrics")]
			private static extern int FCRecordGetFaceImageCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FCRecordGetFaceImage(HNObject hRecord, int index, out HNObject hValue);

			internal FaceImageCollection(FCRecord owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Only the count and per-index reads are bound for face images. No bulk read is
			/// overridden here, unlike the finger views of FMRecord.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return FCRecordGetFaceImage(handle, index, out hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FCRecordGetFaceImageCount(handle, out value);
			}
		}

		private readonly FaceImageCollection _faceImages;

		[DllImport("NBiometrics")]
		private static extern int FCRecordTypeOf(out HNObject hValue);

		static FCRecord()
		{
			// Lets a native handle be wrapped as FCRecord. The private constructor is only reached
			// through this factory.
			NTypeMap.Add(FCRecordTypeOf, typeof(FCRecord), h => new FCRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FCRecordTypeOf, true); } }

		private FCRecord(HNObject handle)
			: base(handle)
		{
			// Built once with this record as owner, so FaceImages always returns the same
			// collection instance.
			_faceImages = new FaceImageCollection(this);
		}

		public FaceImageCollection FaceImages { get { return _faceImages; } }
	}
}
