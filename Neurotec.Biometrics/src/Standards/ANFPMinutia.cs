using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A minutia of a Type-9 record in the standard format; Theta is its direction in radians.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANFPMinutia
	{
		private uint x;
		private uint y;
		private double theta;
		private BdifFPMinutiaType type;

		public ANFPMinutia(uint x, uint y, double theta, BdifFPMinutiaType type)
		{
			this.x = x;
			this.y = y;
			this.theta = theta;
			this.type = type;
		}

		public uint X { get { return x; } set { x = value; } }
		public uint Y { get { return y; } set { y = value; } }
		public double Theta { get { return theta; } set { theta = value; } }
		public BdifFPMinutiaType Type { get { return type; } set { type = value; } }
	}

	/// <summary>
	/// A core of a Type-9 record in the standard format.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANFCore
	{
		private uint x;
		private uint y;

		public ANFCore(uint x, uint y)
		{
			this.x = x;
			this.y = y;
		}

		public uint X { get { return x; } set { x = value; } }
		public uint Y { get { return y; } set { y = value; } }
	}

	/// <summary>
	/// A delta of a Type-9 record in the standard format.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANFDelta
	{
		private uint x;
		private uint y;

		public ANFDelta(uint x, uint y)
		{
			this.x = x;
			this.y = y;
		}

		public uint X { get { return x; } set { x = value; } }
		public uint Y { get { return y; } set { y = value; } }
	}

	/// <summary>
	/// A finger segment of a Type-14 record: the finger position and its bounding box in pixels.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANFSegment
	{
		private BdifFPPosition position;
		private int left;
		private int top;
		private int right;
		private int bottom;

		public ANFSegment(BdifFPPosition position, int left, int top, int right, int bottom)
		{
			this.position = position;
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public BdifFPPosition Position { get { return position; } set { position = value; } }
		public int Left { get { return left; } set { left = value; } }
		public int Top { get { return top; } set { top = value; } }
		public int Right { get { return right; } set { right = value; } }
		public int Bottom { get { return bottom; } set { bottom = value; } }
	}
}
