using System;
using Ncore = Neurotec;

namespace Neurotec.DeviceManager
{
	#region IrisCamera
	/// <summary>
	/// The images are stored as given and no copy is made. Their lifetime is controlled by whoever
	/// raised the event.
	/// </summary>
	[Serializable]
	public class IrisCameraIrisesAcquiredEventArgs : EventArgs
	{
		#region Fields

		private Ncore.Images.NGrayscaleImage leftIris;
		private Ncore.Images.NGrayscaleImage rightIris;

		#endregion

		#region Construction

		public IrisCameraIrisesAcquiredEventArgs(Ncore.Images.NGrayscaleImage leftIris, Ncore.Images.NGrayscaleImage rightIris)
		{
			this.leftIris = leftIris;
			this.rightIris = rightIris;
		}

		#endregion

		#region Public properties

		public Ncore.Images.NGrayscaleImage LeftIris
		{
			get { return leftIris; }
		}

		public Ncore.Images.NGrayscaleImage RightIris
		{
			get { return rightIris; }
		}

		#endregion
	}
	#endregion
}
