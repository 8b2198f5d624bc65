using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// This entity is EXPERIMENTAL.
	/// It may be changed, moved to another namespace, removed or renamed in future versions.
	/// Use it at your own risk.
	/// </summary>
	[Obsolete("Use NImage, NImageFormat.Wsq and WsqInfo instead.")]
	public static class Wsq
	{
		#region Public static fields and constants

		/// <summary>
		/// Specifies the default bit rate for lossy save operation.
		/// </summary>
		public const float DefaultBitRate = 0.75f;

		#endregion

		#region Private static extern methods

		[DllImport("NMedia")]
		private static extern int WsqLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int WsqLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int WsqLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int WsqSaveImageToFileN(HNObject hImage, float bitRate, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int WsqSaveImageToMemoryN(HNObject hImage, float bitRate, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int WsqSaveImageToStream(HNObject hImage, float bitRate, HNObject hStream);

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
			// The wrapper only needs to live through the native call.
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				HNObject bufferHandle;
				// A failing status throws before any handle is wrapped.
				NResult.Check(WsqLoadImageFromFileN(stringFileName, out bufferHandle));
				try
				{
					// The handle holds an image despite its name; the caller owns the returned
					// NImage.
					return NObject.FromHandle<NImage>(bufferHandle);
				}
				catch
				{
					// Prevents a native leak if FromHandle throws.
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
			// The false flag leaves ownership of the memory with the caller, who must keep it
			// valid during the call.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return LoadImage(buffer);
			}
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="buffer">
		/// Array containing a WSQ-format image.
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
			// Named null check before SafeHandle is dereferenced.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject bufferHandle;
			NResult.Check(WsqLoadImageFromMemoryN(buffer.SafeHandle, out bufferHandle));
			try
			{
				return NObject.FromHandle<NImage>(bufferHandle);
			}
			catch
			{
				// Releases the native image on a wrapping failure and keeps the original
				// exception.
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
			// The NStream is disposed after the native load returns.
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject bufferHandle;
				NResult.Check(WsqLoadImageFromStream(nStream.SafeHandle, out bufferHandle));
				try
				{
					return NObject.FromHandle<NImage>(bufferHandle);
				}
				catch
				{
					bufferHandle.Dispose();
					throw;
				}	
			}
		}

		/// <summary>
		/// Saves an image to specified file.
		/// Uses <see cref="DefaultBitRate"/> bit rate.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, string fileName)
		{
			// DefaultBitRate is 0.75, so this matches passing 0.75f to the bit rate overload.
			SaveImage(image, DefaultBitRate, fileName);
		}

		/// <summary>
		/// Saves an image to specified file.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="bitRate">Bit rate parameter.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, float bitRate, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				// The bit rate reaches the encoder unchanged; a bad value shows up as a failing
				// status.
				NResult.Check(WsqSaveImageToFileN(image.SafeHandle, bitRate, stringFileName));
			}
		}

		/// <summary>
		/// Saves an image to buffer.
		/// Uses <see cref="DefaultBitRate"/> bit rate.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image)
		{
			// Same as the bit rate overload with 0.75f.
			return SaveImage(image, DefaultBitRate); 
		}

		/// <summary>
		/// Saves an image to buffer.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="bitRate">Bit rate parameter.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image, float bitRate)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject bufferHandle;
			NResult.Check(WsqSaveImageToMemoryN(image.SafeHandle, bitRate, out bufferHandle));
			try
			{
				// The caller owns the returned buffer and must dispose it.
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
		/// Uses <see cref="DefaultBitRate"/> bit rate.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, System.IO.Stream stream)
		{
			// Same as the bit rate overload with 0.75f.
			SaveImage(image, DefaultBitRate, stream);
		}

		/// <summary>
		/// Saves an image to the stream.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="bitRate">Bit rate.</param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, float bitRate, System.IO.Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			// The wrapper is disposed after the native write has returned.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(WsqSaveImageToStream(image.SafeHandle, bitRate, nStream.SafeHandle));
			}
		}

		#endregion
	}
}
