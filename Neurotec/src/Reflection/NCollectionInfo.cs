using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a collection part (NCollection) of a type.
	/// </summary>
	public sealed class NCollectionInfo : NObjectPartInfo
	{
		[DllImport("NCore")]
		private static extern int NCollectionInfoTypeOf(out HNObject hValue);

		static NCollectionInfo()
		{
			NTypeMap.Add(NCollectionInfoTypeOf, typeof(NCollectionInfo), h => new NCollectionInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NCollectionInfoTypeOf, true); }
		}

		private NCollectionInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
