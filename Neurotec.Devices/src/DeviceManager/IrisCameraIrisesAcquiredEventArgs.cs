/*
 * Event data carrying the left and right iris images. It stores the references passed to its
 * constructor unchanged and exposes them through read-only properties, with no copying or disposal
 * here.
 */
using System;

namespace Neurotec.DeviceManager
{
	#region IrisCamera
	[Serializable]
	public class IrisCameraIrisesAcquiredEventArgs : EventArgs
	{
		#region Fields

		private Neurotec.Images.NGrayscaleImage leftIris;
		private Neurotec.Images.NGrayscaleImage rightIris;

		#endregion

		#region Construction

		public IrisCameraIrisesAcquiredEventArgs(Neurotec.Images.NGrayscaleImage leftIris, Neurotec.Images.NGrayscaleImage rightIris)
		{
			this.leftIris = leftIris;
			this.rightIris = rightIris;
		}

		#endregion

		#region Public properties

		public Neurotec.Images.NGrayscaleImage LeftIris
		{
			get { return leftIris; }
		}

		public Neurotec.Images.NGrayscaleImage RightIris
		{
			get { return rightIris; }
		}

		#endregion
	}
	#endregion
}
