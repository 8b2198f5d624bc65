using System;
using System.Runtime.InteropServices;

namespace Neurotec.Drawing
{
	/// <summary>
	/// A point with integer coordinates, laid out as the native struct (two 32-bit ints).
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Point
	{
		public int X;
		public int Y;

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}
}
