/*
 * Loads and saves NImage objects through native NMedia IHead functions, using a file name, raw
 * memory, a byte array, an NBuffer or a .NET Stream. The pointer and array loads build a temporary
 * NBuffer and pass it to the NBuffer overload, which makes the native call. File and stream calls
 * wrap their argument in a disposable adapter that lives only for the length of the call. A newly
 * returned native handle is disposed if it cannot be wrapped.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	[Obsolete("Use NImage, NImageFormat.IHead and IHeadInfo instead.")]
	public static class IHead
	{
		#region Native methods

		[DllImport("NMedia")]
		private static extern int IHeadLoadImageFromFileN(HNString hFileName, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int IHeadLoadImageFromMemoryN(HNObject hBuffer, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int IHeadLoadImageFromStream(HNObject hStream, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int IHeadSaveImageToFileN(HNObject hImage, HNString hFileName);

		[DllImport("NMedia")]
		private static extern int IHeadSaveImageToMemoryN(HNObject hImage, out HNObject hBuffer);

		[DllImport("NMedia")]
		private static extern int IHeadSaveImageToStream(HNObject hImage, HNObject hStream); 

		#endregion

		public static NImage LoadImage(string fileName)
		{
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(IHeadLoadImageFromFileN((HNString)fileNameWrapper, out handle));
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

		/// <summary>
		/// The NBuffer over the caller's memory is disposed after loading, so the memory only has
		/// to stay valid for the length of this call.
		/// </summary>
		public static NImage LoadImage(IntPtr pBuffer, int bufferSize)
		{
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
			// This rejects null before the cast and SafeHandle access below can fail on it.
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			HNObject handle;
			NResult.Check(IHeadLoadImageFromMemoryN(((NObject)buffer).SafeHandle, out handle));
			try
			{
				return NObject.FromHandle<NImage>(handle);
			}
			catch
			{
				// The handle is released here because it has not yet been given to a managed
				// wrapper; the exception is then rethrown.
				handle.Dispose();
				throw;
			}
		}

		public static NImage LoadImage(Stream stream)
		{
			// The NStream adapter lets native code read the .NET stream and is disposed after the
			// result handle has been wrapped.
			using (NStream nstream = NStream.FromStream(stream))
			{
				HNObject handle;
				NResult.Check(IHeadLoadImageFromStream(nstream.SafeHandle, out handle));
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
			// A null image is rejected before its SafeHandle is read.
			if (image == null)
				throw new ArgumentNullException("image");

			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				NResult.Check(IHeadSaveImageToFileN(image.SafeHandle, (HNString)fileNameWrapper));
			}
		}

		public static NBuffer SaveImage(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			HNObject handle;
			// The output buffer is created by the native encoder and returned to the caller
			// wrapped as an NBuffer.
			NResult.Check(IHeadSaveImageToMemoryN(image.SafeHandle, out handle));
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

			// The image is written through an NStream adapter that is disposed when the write call
			// returns.
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(IHeadSaveImageToStream(image.SafeHandle, nStream.SafeHandle));
			}
		}
	}
}
