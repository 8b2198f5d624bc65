using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Text
{
	/// <summary>
	/// Registers the native type of the NEncoding enumeration, so encodings can travel in values
	/// and properties.
	/// </summary>
	public static class NEncodingEx
	{
		[DllImport("NCore")]
		private static extern int NEncodingTypeOf(out HNObject hValue);

		static NEncodingEx()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NEncodingTypeOf), typeof(NEncoding));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NEncodingTypeOf, true); }
		}
	}
}
