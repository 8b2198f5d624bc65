using System;
using System.Runtime.InteropServices;

namespace Neurotec.Drawing
{
	/// <summary>
	/// A rectangle with integer coordinates, laid out as the native struct (four 32-bit ints).
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Rectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
