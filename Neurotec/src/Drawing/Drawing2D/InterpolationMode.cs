namespace Neurotec.Drawing.Drawing2D
{
	/// <summary>
	/// How image scaling computes a destination pixel from the source pixels.
	/// </summary>
	public enum InterpolationMode
	{
		NearestNeighbor = 0,
		Bilinear = 1
	}
}
