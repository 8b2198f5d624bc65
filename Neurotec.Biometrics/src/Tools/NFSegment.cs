using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Tools
{
	/// <summary>
	/// A finger found on a slap image by NFSegmenter.Locate.
	/// </summary>
	public sealed class NFSegment : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int NFSegmentTypeOf(out HNObject hValue);

		static NFSegment()
		{
			NTypeMap.Add(NFSegmentTypeOf, typeof(NFSegment), h => new NFSegment(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NFSegmentTypeOf, true); } }

		private NFSegment(HNObject handle)
			: base(handle)
		{
		}
	}
}
