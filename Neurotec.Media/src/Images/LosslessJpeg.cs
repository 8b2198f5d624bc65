/*
 * Saves NImage objects through native NMedia LosslessJpeg functions to a file name, a new NBuffer
 * or a .NET Stream. This class has no load methods. Each overload rejects a null image, then makes
 * a single native call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	[Obsolete("Use NImage, NImageFormat.Jpeg and JpegInfo instead.")]
	public static class LosslessJpeg
	{
		#region Native methods

		[DllImport("NMedia")]
		private static extern int LosslessJpegSaveImageToFileN(HNObject hImage, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int LosslessJpegSaveImageToMemoryN(HNObject hImage, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int LosslessJpegSaveImageToStream(HNObject hImage, HNObject hStream);

		#endregion

		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// The file name wrapper is released as soon as the native save returns.
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				NResult.Check(LosslessJpegSaveImageToFileN(image.SafeHandle, (HNString)fileNameWrapper));
			}
		}

		public static NBuffer SaveImage(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			HNObject handle;
			NResult.Check(LosslessJpegSaveImageToMemoryN(image.SafeHandle, out handle));
			try
			{
				return NObject.FromHandle<NBuffer>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		public static void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// The .NET stream is adapted to an NStream only for the length of the write.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(LosslessJpegSaveImageToStream(image.SafeHandle, nStream.SafeHandle));
			}
		}
	}
}
