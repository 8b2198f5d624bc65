/*
 * Loads images into NImage objects and saves them back through native NMedia calls, working with a
 * file name, a raw memory block, a byte array, an NBuffer or a .NET Stream. The pointer and
 * byte-array loads wrap their input in a temporary NBuffer and pass it to the NBuffer overload,
 * which makes the native call. GDI+ Bitmap and HBITMAP conversions are handed to NImage itself.
 * Each method that receives a new native handle disposes it if wrapping that handle fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	[Obsolete("Use NImage, NImageFormat.Bmp and BmpInfo instead.")]
	public static class Bmp
	{
		#region Native methods

		[DllImport("NMedia")]
		private static extern int BmpLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int BmpLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int BmpLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int BmpSaveImageToFileN(HNObject hImage, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int BmpSaveImageToMemoryN(HNObject hImage, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int BmpSaveImageToStream(HNObject hImage, HNObject hStream);

		#endregion

		/// <summary>
		/// The file name is wrapped in an NStringWrapper for the native call, and the wrapper is
		/// released when the using block ends, after the handle has been wrapped.
		/// </summary>
		public static NImage LoadImage(string fileName)
		{
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(BmpLoadImageFromFileN((HNString)fileNameWrapper, out handle));
				try
				{
					return NObject.FromHandle<NImage>(handle);
				}
				catch
				{
					// If turning the new handle into an NImage throws, the handle is disposed here
					// so the native image does not stay open with no owner, and the exception is
					// then rethrown.
					handle.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// The memory block is exposed to native code through an NBuffer that is disposed after
		/// loading. The decoding itself happens in the NBuffer overload.
		/// </summary>
		public static NImage LoadImage(IntPtr pBuffer, int bufferSize)
		{
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return LoadImage(buffer);
			}
		}

		/// <summary>
		/// The array takes the same route: it is wrapped in a short-lived NBuffer and loaded by the
		/// NBuffer overload.
		/// </summary>
		public static NImage LoadImage(byte[] buffer)
		{
			using (NBuffer buf = new NBuffer(buffer))
			{
				return LoadImage(buf);
			}
		}

		public static NImage LoadImage(NBuffer buffer)
		{
			// The check turns a null argument into an ArgumentNullException; without it, the cast
			// and the SafeHandle access below would fail with a less clear error.
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			HNObject handle;
			NResult.Check(BmpLoadImageFromMemoryN(((NObject)buffer).SafeHandle, out handle));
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
			// The .NET stream is adapted with NStream.FromStream so the native reader can use it.
			// The adapter is disposed once the image handle has been wrapped.
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject handle;
				NResult.Check(BmpLoadImageFromStream(nStream.SafeHandle, out handle));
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

		public static NImage LoadImageFromHBitmap(IntPtr hBitmap)
		{
			return NImage.FromHBitmap(hBitmap);
		}

		public static NImage LoadImageFromBitmap(Bitmap bitmap)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");

			// Negative resolutions reported by the bitmap are clamped to zero: a
			// HorizontalResolution of 96 stays 96, while -1 becomes 0.
			return LoadImageFromBitmap(bitmap, Math.Max(0f, bitmap.HorizontalResolution), Math.Max(0f, bitmap.VerticalResolution));
		}

		public static NImage LoadImageFromBitmap(Bitmap bitmap, float horzResolution, float vertResolution)
		{
			NImage image = NImage.FromBitmap(bitmap);
			// If setting any resolution property throws, the image already created by FromBitmap
			// is disposed before the exception is rethrown, so a half-configured image never
			// reaches the caller.
			try
			{
				image.HorzResolution = horzResolution;
				image.VertResolution = vertResolution;
				image.ResolutionIsAspectRatio = false;
				return image;
			}
			catch
			{
				image.Dispose();
				throw;
			}
		}

		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				NResult.Check(BmpSaveImageToFileN(image.SafeHandle, (HNString)fileNameWrapper));
			}
		}

		public static NBuffer SaveImage(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			HNObject handle;
			// The native call creates the encoded buffer. It is returned as an NBuffer, or the
			// handle is disposed if wrapping fails.
			NResult.Check(BmpSaveImageToMemoryN(image.SafeHandle, out handle));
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

			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(BmpSaveImageToStream(image.SafeHandle, nStream.SafeHandle));
			}
		}

		public static IntPtr SaveImageToHBitmap(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// Only the null check is added here; the conversion itself is done by NImage.
			return image.ToHBitmap();
		}

		public static Bitmap SaveImageToBitmap(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			return image.ToBitmap();
		}
	}
}
