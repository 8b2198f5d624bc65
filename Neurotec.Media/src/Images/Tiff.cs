using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// This application programming interface provides methods to operate with TIFF (Tag Image File Format) images.
	/// </summary>
	[Obsolete("Use NImage, NImageFormat.Tiff and TiffInfo instead.")]
	public static class Tiff
	{
		#region Private static extern methods

		[DllImport("NMedia")]
		private static extern int TiffLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int TiffLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int TiffLoadImageFromStream(HNObject hStream, out HNObject hImage);

		#endregion

		#region Public static methods

		/// <summary>
		/// Loads an image from specified file.
		/// </summary>
		/// <param name="fileName">
		/// File name of file to be loaded.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(string fileName)
		{
			// Only loading is offered for this format; there are no save methods.
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				HNObject bufferHandle;
				// A failing status throws here, so the handle below is always valid.
				NResult.Check(TiffLoadImageFromFileN(stringFileName, out bufferHandle));
				try
				{
					// The handle holds an image despite its name; the returned NImage takes it
					// over.
					return NObject.FromHandle<NImage>(bufferHandle);
				}
				catch
				{
					// Without this dispose, a failure while wrapping would leak the native image.
					bufferHandle.Dispose();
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
			// The false flag leaves the memory owned by the caller; it must stay valid until the
			// call returns.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return LoadImage(buffer);
			}
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="buffer">
		/// Array containing a TIFF-format image.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(byte[] buffer)
		{
			using (NBuffer tempBuffer = new NBuffer(buffer))
			{
				// The temporary NBuffer is disposed whether or not decoding succeeds.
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
			// Gives a named ArgumentNullException instead of a failure on SafeHandle.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject bufferHandle;
			NResult.Check(TiffLoadImageFromMemoryN(buffer.SafeHandle, out bufferHandle));
			try
			{
				return NObject.FromHandle<NImage>(bufferHandle);
			}
			catch
			{
				// Releases the image handle if wrapping fails, then rethrows.
				bufferHandle.Dispose();
				throw;
			}
		}
		
		/// <summary>
		/// Loads an image from the stream.
		/// </summary>
		/// <param name="stream">The stream to read from.</param>
		public static NImage LoadImage(System.IO.Stream stream)
		{
			// The stream wrapper outlives the native load and is disposed afterwards.
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject imageHandle;
				NResult.Check(TiffLoadImageFromStream(nStream.SafeHandle, out imageHandle));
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
		#endregion
	}
}
