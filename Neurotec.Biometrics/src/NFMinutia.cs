using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A minutia of an NFRecord. RawAngle is the direction in 256 units of a full turn; Angle gives it in
	/// radians.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutia
	{
		#region Private fields

		private ushort x;
		private ushort y;
		private NFMinutiaType type;
		private byte rawAngle;
		private byte quality;
		private byte curvature;
		private byte g;

		#endregion

		public NFMinutia(ushort x, ushort y, NFMinutiaType type, byte rawAngle, byte quality, byte curvature, byte g)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.rawAngle = rawAngle;
			this.quality = quality;
			this.curvature = curvature;
			this.g = g;
		}

		public NFMinutia(ushort x, ushort y, NFMinutiaType type, byte rawAngle)
			: this(x, y, type, rawAngle, 0, 255, 255)
		{
		}

		#region Public properties

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public NFMinutiaType Type { get { return type; } set { type = value; } }
		public byte RawAngle { get { return rawAngle; } set { rawAngle = value; } }
		public double Angle { get { return NFCore.RawToRadians(rawAngle); } set { rawAngle = (byte)NFCore.RadiansToRaw(value); } }
		public byte Quality { get { return quality; } set { quality = value; } }
		public byte Curvature { get { return curvature; } set { curvature = value; } }
		public byte G { get { return g; } set { g = value; } }

		#endregion
	}

	/// <summary>
	/// A neighbor of a minutia: the neighbor's index in the record and the ridge count between them.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutiaNeighbor
	{
		private int index;
		private byte ridgeCount;

		public NFMinutiaNeighbor(int index, byte ridgeCount)
		{
			this.index = index;
			this.ridgeCount = ridgeCount;
		}

		public int Index { get { return index; } set { index = value; } }
		public byte RidgeCount { get { return ridgeCount; } set { ridgeCount = value; } }
	}

	/// <summary>
	/// A core of an NFRecord. RawAngle is in 256 units of a full turn, -1 when the direction is unknown.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFCore
	{
		private ushort x;
		private ushort y;
		private int rawAngle;

		public NFCore(ushort x, ushort y, int rawAngle)
		{
			this.x = x;
			this.y = y;
			this.rawAngle = rawAngle;
		}

		public NFCore(ushort x, ushort y)
			: this(x, y, -1)
		{
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public int RawAngle { get { return rawAngle; } set { rawAngle = value; } }
		public double Angle { get { return RawToRadians(rawAngle); } set { rawAngle = RadiansToRaw(value); } }

		internal static double RawToRadians(int raw)
		{
			return raw < 0 ? double.NaN : raw * Math.PI / 128;
		}

		internal static int RadiansToRaw(double value)
		{
			if (double.IsNaN(value)) return -1;
			int raw = (int)Math.Round(value * 128 / Math.PI) % 256;
			return raw < 0 ? raw + 256 : raw;
		}
	}

	/// <summary>
	/// A delta of an NFRecord with its three directions in 256 units of a full turn (-1 when unknown).
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFDelta
	{
		private ushort x;
		private ushort y;
		private int rawAngle1;
		private int rawAngle2;
		private int rawAngle3;

		public NFDelta(ushort x, ushort y, int rawAngle1, int rawAngle2, int rawAngle3)
		{
			this.x = x;
			this.y = y;
			this.rawAngle1 = rawAngle1;
			this.rawAngle2 = rawAngle2;
			this.rawAngle3 = rawAngle3;
		}

		public NFDelta(ushort x, ushort y)
			: this(x, y, -1, -1, -1)
		{
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public int RawAngle1 { get { return rawAngle1; } set { rawAngle1 = value; } }
		public int RawAngle2 { get { return rawAngle2; } set { rawAngle2 = value; } }
		public int RawAngle3 { get { return rawAngle3; } set { rawAngle3 = value; } }
		public double Angle1 { get { return NFCore.RawToRadians(rawAngle1); } set { rawAngle1 = NFCore.RadiansToRaw(value); } }
		public double Angle2 { get { return NFCore.RawToRadians(rawAngle2); } set { rawAngle2 = NFCore.RadiansToRaw(value); } }
		public double Angle3 { get { return NFCore.RawToRadians(rawAngle3); } set { rawAngle3 = NFCore.RadiansToRaw(value); } }
	}

	/// <summary>
	/// A double core (a whorl centre) of an NFRecord.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFDoubleCore
	{
		private ushort x;
		private ushort y;

		public NFDoubleCore(ushort x, ushort y)
		{
			this.x = x;
			this.y = y;
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
	}
}
