using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// This application programming interface provides methods to operate with PNG (Portable Network Graphics) images.
	/// </summary>
	[Obsolete("Use NImage, NImageFormat.Png and PngInfo instead.")]
	public static class Png
	{
		#region Public static fields and constants

		/// <summary>
		/// Specifies the default compression level for lossless save operation.
		/// </summary>
		public const int DefaultCompressionLevel = 6;

		#endregion

		#region Private static extern methods

		[DllImport("NMedia")]
		private static extern int PngLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int PngLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int PngLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int PngSaveImageToFileN(HNObject hImage, int compressionLevel, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int PngSaveImageToMemoryN(HNObject hImage, int compressionLevel, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int PngSaveImageToStream(HNObject hImage, int compressionLevel, HNObject hStream);

		#endregion

		#region Public static methods

		/// <summary>
		/// Loads an image from file.
		/// </summary>
		/// <param name="fileName">
		/// File name of file to be loaded.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(string fileName)
		{
			// The wrapper only has to live through the native call; the loaded image keeps its own
			// handle.
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				HNObject imageHandle;
				// A failing status throws here, before any handle needs to be released.
				NResult.Check(PngLoadImageFromFileN(stringFileName, out imageHandle));
				try
				{
					// The returned NImage takes over the handle and the caller must dispose it.
					return NObject.FromHandle<NImage>(imageHandle);
				}
				catch {
					// Without this, a failure while wrapping would leak the native image.
					imageHandle.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="pBuffer">Memory pointer.
		/// </param>
		/// <param name="bufferSize">Buffer size in bytes.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(IntPtr pBuffer, int bufferSize)
		{
			// The false flag leaves ownership of the memory with the caller, who must keep it
			// valid for the whole call.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				// Decoding finishes before the wrapper is disposed, so the image does not refer to
				// it.
				return LoadImage(buffer);
			}	
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="buffer">
		/// Array containing a PNG-format image.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(byte[] buffer)
		{
			// The temporary NBuffer is released on both success and failure.
			using (NBuffer tempBuffer = new NBuffer(buffer))
			{
				return LoadImage(tempBuffer);
			}
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="buffer">
		/// See <see cref="NBuffer"/>.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(NBuffer buffer)
		{
			// Checked early so a null gives ArgumentNullException rather than failing on
			// SafeHandle.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject imageHandle;
			NResult.Check(PngLoadImageFromMemoryN(buffer.SafeHandle, out imageHandle));
			try
			{
				return NObject.FromHandle<NImage>(imageHandle);
			}
			catch
			{
				// Releases the native image if FromHandle throws, then rethrows the original
				// exception.
				imageHandle.Dispose();
				throw;
			}
		}
		
		/// <summary>
		/// Loads an image from the stream.
		/// </summary>
		/// <param name="stream">The stream to read from.</param>
		public static NImage LoadImage(System.IO.Stream stream)
		{
			// The NStream stays alive until the native load returns and is disposed afterwards.
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject imageHandle;
				NResult.Check(PngLoadImageFromStream(nStream.SafeHandle, out imageHandle));
				try
				{
					return NObject.FromHandle<NImage>(imageHandle);
				}
				catch
				{
					imageHandle.Dispose();
					throw;
				}	
			}
		}

		/// <summary>
		/// Saves an image to specified file.
		/// Uses <see cref="DefaultCompressionLevel"/> compression level.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, string fileName)
		{
			// DefaultCompressionLevel is 6, so this matches passing 6 to the level overload.
			SaveImage(image, DefaultCompressionLevel, fileName);
		}

		/// <summary>
		/// Saves an image to specified file.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="compressionLevel">
		/// PNG compression level parameter.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, int compressionLevel, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				// The level is not checked here; the native encoder reports a bad value through
				// its status.
				NResult.Check(PngSaveImageToFileN(image.SafeHandle, compressionLevel, stringFileName));
			}
		}

		/// <summary>
		/// Saves an image to buffer.
		/// Uses <see cref="DefaultCompressionLevel"/> compression level.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image)
		{
			// Same as the level overload with 6.
			return SaveImage(image, DefaultCompressionLevel); 
		}

		/// <summary>
		/// Saves an image to buffer.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="compressionLevel">
		/// PNG compression level parameter.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image, int compressionLevel)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject bufferHandle;
			NResult.Check(PngSaveImageToMemoryN(image.SafeHandle, compressionLevel, out bufferHandle));
			try
			{
				// The caller owns the returned buffer.
				return NObject.FromHandle<NBuffer>(bufferHandle);
			}
			catch
			{
				// Frees the encoded native buffer if wrapping fails.
				bufferHandle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Saves an image to the stream.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, System.IO.Stream stream)
		{
			// Same as the level overload with 6.
			SaveImage(image, DefaultCompressionLevel, stream);
		}

		/// <summary>
		/// Saves an image to the stream.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="compressionLevel">Compression level.</param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, int compressionLevel, System.IO.Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			// The wrapper is disposed only after the native write has returned.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(PngSaveImageToStream(image.SafeHandle, compressionLevel, nStream.SafeHandle));
			}
		}

		#endregion
	}
}
