using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Base of the native member descriptions (methods, properties, events, constants, object
	/// parts) that NType lists.
	/// </summary>
	public class NMemberInfo : NObject
	{
		[DllImport("NCore")]
		private static extern int NMemberInfoTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NMemberInfoGetNameN(HNObject hMemberInfo, out HNString hValue);

		static NMemberInfo()
		{
			NTypeMap.Add(NMemberInfoTypeOf, typeof(NMemberInfo), h => new NMemberInfo(h),
				typeof(NMethodInfo), typeof(NPropertyInfo), typeof(NEventInfo), typeof(NConstantInfo), typeof(NEnumConstantInfo), typeof(NObjectPartInfo));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NMemberInfoTypeOf, true); }
		}

		protected NMemberInfo(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The name the member is looked up by (NMethodInfo.NativeName is the native one).
		/// </summary>
		public string Name
		{
			get { return GetString(NMemberInfoGetNameN); }
		}
	}
}
