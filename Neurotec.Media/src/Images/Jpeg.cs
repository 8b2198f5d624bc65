/*
 * Loads and saves NImage objects through native NMedia Jpeg functions, using files, raw memory,
 * byte arrays, NBuffers or .NET Streams. Every save overload without a quality argument forwards
 * to its counterpart with DefaultQuality, and the counterpart makes the native call. The pointer
 * and array loads wrap their input in a temporary NBuffer and pass it to the NBuffer overload. A
 * native handle returned by a load or memory save is disposed if wrapping it fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	[Obsolete("Use NImage, NImageFormat.Jpeg and JpegInfo instead.")]
	public static class Jpeg
	{
		/// <summary>
		/// This is the quality used by the save overloads that take no quality argument, so
		/// SaveImage(image, fileName) behaves like SaveImage(image, 75, fileName).
		/// </summary>
		public const int DefaultQuality = 75;

		#region Native methods

		[DllImport("NMedia")]
		private static extern int JpegLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int JpegLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int JpegLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int JpegSaveImageToFileN(HNObject hImage, int quality, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int JpegSaveImageToMemoryN(HNObject hImage, int quality, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int JpegSaveImageToStream(HNObject hImage, int quality, HNObject hStream); 

		#endregion

		public static NImage LoadImage(string fileName)
		{
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(JpegLoadImageFromFileN((HNString)fileNameWrapper, out handle));
				try
				{
					return NObject.FromHandle<NImage>(handle);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
		}

		public static NImage LoadImage(IntPtr pBuffer, int bufferSize)
		{
			// The temporary NBuffer over the caller's memory is disposed once loading has
			// finished.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return LoadImage(buffer);
			}
		}

		public static NImage LoadImage(byte[] buffer)
		{
			using (NBuffer buf = new NBuffer(buffer))
			{
				return LoadImage(buf);
			}
		}

		public static NImage LoadImage(NBuffer buffer)
		{
			// The null check gives an ArgumentNullException before the cast and handle access
			// below could fail.
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			HNObject handle;
			NResult.Check(JpegLoadImageFromMemoryN(((NObject)buffer).SafeHandle, out handle));
			try
			{
				return NObject.FromHandle<NImage>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		public static NImage LoadImage(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject handle;
				NResult.Check(JpegLoadImageFromStream(nStream.SafeHandle, out handle));
				try
				{
					return NObject.FromHandle<NImage>(handle);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
		}

		public static void SaveImage(NImage image, string fileName)
		{
			SaveImage(image, DefaultQuality, fileName);
		}

		/// <summary>
		/// The quality value goes to the native encoder unchanged; no range is checked here.
		/// </summary>
		public static void SaveImage(NImage image, int quality, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				NResult.Check(JpegSaveImageToFileN(image.SafeHandle, quality, (HNString)fileNameWrapper));
			}
		}

		public static NBuffer SaveImage(NImage image)
		{
			return SaveImage(image, DefaultQuality);
		}

		/// <summary>
		/// Quality is passed through as given, and the encoded result comes back as a native buffer
		/// handle wrapped in an NBuffer.
		/// </summary>
		public static NBuffer SaveImage(NImage image, int quality)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			HNObject handle;
			NResult.Check(JpegSaveImageToMemoryN(image.SafeHandle, quality, out handle));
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
			SaveImage(image, DefaultQuality, stream);
		}

		public static void SaveImage(NImage image, int quality, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// The stream adapter exists only for the length of the native write and is disposed
			// afterwards.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(JpegSaveImageToStream(image.SafeHandle, quality, nStream.SafeHandle));
			}
		}
	}
}
