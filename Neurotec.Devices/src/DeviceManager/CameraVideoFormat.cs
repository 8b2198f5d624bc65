/*
 * Holds a frame size and frame rate exchanged with the native camera calls, and formats them as
 * text.
 */
using System;

namespace Neurotec.DeviceManager
{
	[Serializable]
	public struct CameraVideoFormat
	{
		private int frameWidth;
		private int frameHeight;
		private float frameRate;

		public int FrameWidth
		{
			get { return frameWidth; }
			set { frameWidth = value; }
		}
		public int FrameHeight
		{
			get { return frameHeight; }
			set { frameHeight = value; }
		}
		public float FrameRate
		{
			get { return frameRate; }
			set { frameRate = value; }
		}

		/// <summary>
		/// A rate above zero adds it with two decimals, so 640, 480 and 30 give "640x480 30.00
		/// fps"; a zero rate gives just "640x480".
		/// </summary>
		public override string ToString()
		{
			if (this.frameRate > 0)
			{
				return string.Format("{0:d}x{1:d} {2:f2} fps", this.frameWidth, this.frameHeight, this.frameRate);
			}
			return string.Format("{0:d}x{1:d}", this.frameWidth, this.frameHeight);
		}
	}
}
