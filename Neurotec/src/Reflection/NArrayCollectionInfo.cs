using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of an array collection part (NArrayCollection) of a type.
	/// </summary>
	public sealed class NArrayCollectionInfo : NObjectPartInfo
	{
		[DllImport("NCore")]
		private static extern int NArrayCollectionInfoTypeOf(out HNObject hValue);

		static NArrayCollectionInfo()
		{
			NTypeMap.Add(NArrayCollectionInfoTypeOf, typeof(NArrayCollectionInfo), h => new NArrayCollectionInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NArrayCollectionInfoTypeOf, true); }
		}

		private NArrayCollectionInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
