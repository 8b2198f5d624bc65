using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// Native name to value map. Values are set and read by name through NObject.SetProperty and
	/// GetProperty; the bag is passed to Invoke, CaptureProperties and the native calls that take
	/// parameters by name.
	/// </summary>
	public sealed class NPropertyBag : NObject
	{
		[DllImport("NCore")]
		private static extern int NPropertyBagTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyBagCreate(out HNObject hPropertyBag);

		static NPropertyBag()
		{
			NTypeMap.Add(NPropertyBagTypeOf, typeof(NPropertyBag), h => new NPropertyBag(h));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NPropertyBagTypeOf, true); }
		}

		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NPropertyBagCreate(out handle));
			return handle;
		}

		private NPropertyBag(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Creates an empty bag.
		/// </summary>
		public NPropertyBag()
			: this(Create())
		{
		}
	}
}
