using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// Native part of an object (a collection, dictionary or array collection that the object
	/// exposes); NObjectPartInfo.GetObjectPart returns it.
	/// </summary>
	public class NObjectPart : NObject
	{
		[DllImport("NCore")]
		private static extern int NObjectPartTypeOf(out HNObject hValue);

		static NObjectPart()
		{
			// The concrete parts are related types, so a handle of one of them is wrapped as its
			// own class even when it is asked for as NObjectPart.
			NTypeMap.Add(NObjectPartTypeOf, typeof(NObjectPart), h => new NObjectPart(h),
				typeof(NCollection), typeof(NDictionary), typeof(NArrayCollection));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NObjectPartTypeOf, true); }
		}

		protected NObjectPart(HNObject handle)
			: base(handle)
		{
		}
	}
}
