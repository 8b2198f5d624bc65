using System;
using System.Runtime.InteropServices;

namespace Neurotec.Drawing
{
	/// <summary>
	/// A rectangle with single precision coordinates, laid out as the native struct (four
	/// 32-bit floats).
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct RectangleF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public RectangleF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
