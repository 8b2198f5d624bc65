/*
 * Event data carrying one scanned grayscale image, stored and returned exactly as passed, null
 * included.
 */
using System;
using Neurotec.Images;

namespace Neurotec.DeviceManager
{
	[Serializable]
	public class FPScannerImageScannedEventArgs : EventArgs
	{
		#region Private fields

		private NGrayscaleImage image;

		#endregion

		#region Public constructor

		public FPScannerImageScannedEventArgs(NGrayscaleImage image)
		{
			this.image = image;
		}

		#endregion

		#region Public properties

		public NGrayscaleImage Image
		{
			get { return this.image; }
		}

		#endregion
	}
}
