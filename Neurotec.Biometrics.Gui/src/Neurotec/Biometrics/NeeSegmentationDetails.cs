using System.Drawing;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The legacy iris segmentation of an eye image, as NEView draws it: the outer and inner iris
	/// boundaries as closed outlines in image pixels, each only when available.
	/// </summary>
	public sealed class NeeSegmentationDetails
	{
		public bool OuterBoundaryAvailable { get; set; }
		public Point[] OuterBoundaryPoints { get; set; }
		public bool InnerBoundaryAvailable { get; set; }
		public Point[] InnerBoundaryPoints { get; set; }
	}
}
