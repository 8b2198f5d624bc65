using System.Drawing;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// One face found by the legacy face detection, as NLView draws it: the face frame with its
	/// rotation and confidence, gender, and the eye, nose, mouth and other feature points (a point
	/// with confidence 0 is absent).
	/// </summary>
	public sealed class NleDetectionDetails
	{
		public bool FaceAvailable { get; set; }
		public NleFace Face { get; set; }
		public NGender Gender { get; set; }
		public byte GenderConfidence { get; set; }
		public NLFeaturePoint LeftEyeCenter { get; set; }
		public NLFeaturePoint RightEyeCenter { get; set; }
		public NLFeaturePoint NoseTip { get; set; }
		public NLFeaturePoint MouthCenter { get; set; }
		public NLFeaturePoint[] Points { get; set; } = new NLFeaturePoint[0];
	}

	/// <summary>A face frame in image pixels, turned by Rotation (degrees), and its detection confidence.</summary>
	public struct NleFace
	{
		public Rectangle Rectangle { get; set; }
		public NleRotation Rotation { get; set; }
		public double Confidence { get; set; }
	}

	/// <summary>Head rotation in degrees: Roll in the image plane, Yaw left (negative) or right.</summary>
	public struct NleRotation
	{
		public short Yaw { get; set; }
		public short Roll { get; set; }
	}
}
