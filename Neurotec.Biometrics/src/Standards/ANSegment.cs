using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a segment of a Type-20 or Type-21 record; its vertices are kept by the record. The native side holds it as ANSegment_.
	/// </summary>
	[Serializable]
	public struct ANSegment
	{
		private byte _segmentPosition;
		private string _internalFilePointer;

		[DllImport("NBiometrics")]
		private static extern int ANSegmentTypeOf(out HNObject hValue);

		static ANSegment()
		{
			NTypeMap.AddDisposable(ANSegmentTypeOf, typeof(ANSegment), typeof(ANSegment_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentTypeOf, true); } }

		public ANSegment(byte segmentPosition, string internalFilePointer)
		{
			_segmentPosition = segmentPosition;
			_internalFilePointer = internalFilePointer;
		}

		public byte SegmentPosition { get { return _segmentPosition; } set { _segmentPosition = value; } }
		public string InternalFilePointer { get { return _internalFilePointer; } set { _internalFilePointer = value; } }
	}
}
