using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A minutia of an ISO/ANSI finger minutiae record; Angle is in the record's angle units.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct FmrMinutia
	{
		private ushort x;
		private ushort y;
		private BdifFPMinutiaType type;
		private byte angle;
		private byte quality;

		public FmrMinutia(ushort x, ushort y, BdifFPMinutiaType type, byte angle, byte quality)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.angle = angle;
			this.quality = quality;
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public BdifFPMinutiaType Type { get { return type; } set { type = value; } }
		public byte Angle { get { return angle; } set { angle = value; } }
		public byte Quality { get { return quality; } set { quality = value; } }
	}

	/// <summary>
	/// A core of an ISO/ANSI finger minutiae record.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct FmrCore
	{
		private ushort x;
		private ushort y;
		private int angle;

		public FmrCore(ushort x, ushort y, int angle)
		{
			this.x = x;
			this.y = y;
			this.angle = angle;
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public int Angle { get { return angle; } set { angle = value; } }
	}

	/// <summary>
	/// A delta of an ISO/ANSI finger minutiae record with its three directions.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct FmrDelta
	{
		private ushort x;
		private ushort y;
		private int angle1;
		private int angle2;
		private int angle3;

		public FmrDelta(ushort x, ushort y, int angle1, int angle2, int angle3)
		{
			this.x = x;
			this.y = y;
			this.angle1 = angle1;
			this.angle2 = angle2;
			this.angle3 = angle3;
		}

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public int Angle1 { get { return angle1; } set { angle1 = value; } }
		public int Angle2 { get { return angle2; } set { angle2 = value; } }
		public int Angle3 { get { return angle3; } set { angle3 = value; } }
	}
}
