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
	[Obsolete("Use NImage, NImageFormat.Jpeg2K and Jpeg2KInfo instead.")]
	public static class Jpeg2K
	{
		#region Public static fields and constants

		/// <summary>
		/// Specifies the default quality ratio for lossy save operation.
		/// </summary>
		public const float DefaultRatio = 10f;

		#endregion

		#region Private static extern methods

		[DllImport("NMedia")]
		private static extern int Jpeg2KLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int Jpeg2KLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int Jpeg2KLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToFileN(HNObject hImage, float ratio, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToMemoryN(HNObject hImage, float ratio, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToStream(HNObject hImage, float ratio, HNObject hStream);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToFileWithProfileN(HNObject hImage, Jpeg2KProfile profile,	HNString hFileName);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToMemoryWithProfileN(HNObject hImage, Jpeg2KProfile profile, 
			out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int Jpeg2KSaveImageToStreamWithProfile(HNObject hImage, Jpeg2KProfile profile, 
			HNObject hStream);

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
			// The wrapper only has to outlive the native call; its disposal at the end of the
			// block does not touch the loaded image, which has its own handle.
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				HNObject imageHandle;
				// NResult.Check throws on a failing status before the handle is wrapped, so no
				// partly built image is ever returned.
				NResult.Check(Jpeg2KLoadImageFromFileN(stringFileName, out imageHandle));
				// From here the raw handle is owned by this method until FromHandle takes it over,
				// so any failure in between must release it.
				try
				{
					return NObject.FromHandle<NImage>(imageHandle);
				}
				catch
				{
					// Without this dispose, a failure inside FromHandle would leak the native
					// image, since nothing else holds the handle.
					imageHandle.Dispose();
					// The bare throw rethrows the original exception with its stack trace intact.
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
			// The false flag marks memory the caller owns, so disposing this wrapper leaves the
			// caller's memory alone; the caller must keep it valid until the call returns.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				// The image is decoded before the using block disposes the temporary buffer, so
				// the returned image does not depend on it.
				return LoadImage(buffer);
			}
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="buffer">
		/// Array containing a JPEG 2000-format image.
		/// </param>
		/// <returns>
		/// See <see cref="NImage"/>.
		/// </returns>
		public static NImage LoadImage(byte[] buffer)
		{
			// The temporary NBuffer is disposed on return, whether decoding succeeds or throws.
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
			// Checked here because buffer.SafeHandle would otherwise throw NullReferenceException
			// instead of naming the argument.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject tempHandle;
			NResult.Check(Jpeg2KLoadImageFromMemoryN(buffer.SafeHandle, out tempHandle));
			try
			{
				// Ownership of the handle passes to the returned NImage; the caller must dispose
				// it.
				return NObject.FromHandle<NImage>(tempHandle);
			}
			catch
			{
				// Releases the native image if wrapping fails, as in the file overload.
				tempHandle.Dispose();
				throw;
			}
		}
		
		/// <summary>
		/// Loads an image from the stream.
		/// </summary>
		/// <param name="stream">The stream to read from.</param>
		public static NImage LoadImage(System.IO.Stream stream)
		{
			// The native reader works through this NStream; disposing it at the end of the block
			// happens only after the image has been fully loaded.
			using (NStream nStream = NStream.FromStream(stream))
			{
				HNObject imageHandle;
				NResult.Check(Jpeg2KLoadImageFromStream(nStream.SafeHandle, out imageHandle));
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
		/// Uses <see cref="DefaultRatio"/> compression ratio.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, string fileName)
		{
			// DefaultRatio is 10, so this matches calling the ratio overload with 10f.
			SaveImage(image, DefaultRatio, fileName);
		}

		/// <summary>
		/// Saves an image to specified file.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="ratio">
		/// Quality ratio parameter. For lossy compression values must be between 0 and 255.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, float ratio, string fileName)
		{
			// Checked before the file name is wrapped so a null image fails fast with a named
			// argument.
			if (image == null) throw new ArgumentNullException("image");
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				// The ratio reaches the native encoder unchanged; any range check happens there
				// and shows up as a failing status.
				NResult.Check(Jpeg2KSaveImageToFileN(image.SafeHandle, ratio, stringFileName));
			}
		}

		/// <summary>
		/// Saves an image to specified file.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="profile">JPEG2000 profile.
		/// </param>
		/// <param name="fileName">
		/// File name of file to save to.
		/// </param>
		public static void SaveImage(NImage image, Jpeg2KProfile profile, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStringWrapper stringFileName = new NStringWrapper(fileName))
			{
				// The profile replaces the ratio; this path never uses DefaultRatio.
				NResult.Check(Jpeg2KSaveImageToFileWithProfileN(image.SafeHandle, profile, stringFileName));
			}
		}

		/// <summary>
		/// Saves an image to buffer.
		/// Uses <see cref="DefaultRatio"/> compression ratio.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image)
		{
			// Same as the ratio overload with 10f.
			return SaveImage(image, DefaultRatio); 
		}

		/// <summary>
		/// Saves an image to buffer.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="ratio">
		/// Quality ratio parameter. For lossy compression values must be between 0 and 255.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image, float ratio)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject bufferHandle;
			NResult.Check(Jpeg2KSaveImageToMemoryN(image.SafeHandle, ratio, out bufferHandle));
			try
			{
				// The caller owns the returned buffer and must dispose it.
				return NObject.FromHandle<NBuffer>(bufferHandle);
			}
			catch
			{
				// Frees the native buffer if wrapping fails, so no encoded data leaks.
				bufferHandle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Saves an image to buffer.
		/// </summary>
		/// <param name="image">
		/// See <see cref="NImage"/>.
		/// </param>
		/// <param name="profile">JPEG2000 profile.
		/// </param>
		/// <returns>
		/// See <see cref="NBuffer"/>.
		/// </returns>
		public static NBuffer SaveImage(NImage image, Jpeg2KProfile profile)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject bufferHandle;
			NResult.Check(Jpeg2KSaveImageToMemoryWithProfileN(image.SafeHandle, profile, out bufferHandle));
			try
			{
				return NObject.FromHandle<NBuffer>(bufferHandle);
			}
			catch
			{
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
			// Same as the ratio overload with DefaultRatio.
			SaveImage(image, DefaultRatio, stream);
		}

		/// <summary>
		/// Saves an image to the stream.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="ratio">Ratio.</param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, float ratio, System.IO.Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			// The wrapper is disposed after the native write has returned.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(Jpeg2KSaveImageToStream(image.SafeHandle, ratio, nStream.SafeHandle));
			}
		}

		/// <summary>
		/// Saves an image to the stream.
		/// </summary>
		/// <param name="image">
		/// Image to save
		/// </param>
		/// <param name="profile">JPEG2000 profile.</param>
		/// <param name="stream">
		/// Stream to save to.
		/// </param>
		public static void SaveImage(NImage image, Jpeg2KProfile profile, System.IO.Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			// Profile-based writes share the same stream lifetime as the ratio overload.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(Jpeg2KSaveImageToStreamWithProfile(image.SafeHandle, profile, nStream.SafeHandle));
			}
		}
		#endregion
	}
}
