using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A pen vector of a Type-8 signature record: a point and the pen pressure there.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANPenVector
	{
		/// <summary>
		/// Sequential layout makes this field order and these sizes the layout. With default
		/// packing the struct is 6 bytes: x at 0, y at 2, pressure at 4, then one padding byte.
		/// </summary>
		private ushort x;
		private ushort y;
		private byte pressure;

		[DllImport("NBiometrics")]
		private static extern int ANPenVectorTypeOf(out HNObject hValue);

		static ANPenVector()
		{
			NTypeMap.Add(ANPenVectorTypeOf, typeof(ANPenVector));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANPenVectorTypeOf, true); } }

		public ANPenVector(ushort x, ushort y, byte pressure)
		{
			this.x = x;
			this.y = y;
			this.pressure = pressure;
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public byte Pressure { get { return pressure; } set { pressure = value; } }
	}
}
