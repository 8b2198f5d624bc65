using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Geometry
{
	/// <summary>
	/// Registers the native geometry types; image and image processing classes list it as a
	/// related type.
	/// </summary>
	public static class NGeometry
	{
		[DllImport("NCore")]
		private static extern int NGeometryTypeOf(out HNObject hValue);

		static NGeometry()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NGeometryTypeOf), typeof(NGeometry));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NGeometryTypeOf, true); }
		}
	}
}
