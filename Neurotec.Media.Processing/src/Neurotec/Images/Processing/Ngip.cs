/*
 * Wraps native image-processing routines (inversion, scaling, brightness/contrast, Fourier
 * transforms and rotation) as static methods over NImage. Most operations come in up to three
 * forms: one that returns a newly created image, a "Dst" form that writes into an image the caller
 * supplies, and a "Same" form that changes the given image in place. Each wrapper checks its
 * arguments for null, passes their SafeHandle values to the native call, and hands the status code
 * to NResult.Check. For a returned image, it then wraps the native handle in an NImage. The FFT
 * methods form a pipeline: FFT splits an image into real and imaginary spectrum images,
 * ApplyMaskToSpectrum and CreateMagnitudeFromSpectrum work on that pair, and IFFT combines the
 * pair back into one image.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Drawing.Drawing2D;
using Neurotec.Geometry;
using Neurotec.Interop;

namespace Neurotec.Images.Processing
{
	public static class Ngip
	{
		#region Native methods

		[DllImport("NMediaProc")]
		private static extern int NgipTypeOf(out HNObject hValue);

		[DllImport("NMediaProc")]
		private static extern int NgipInvert(HNObject hImage, out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NgipInvertDst(HNObject hImage, HNObject hDstImage);

		[DllImport("NMediaProc")]
		private static extern int NgipInvertSame(HNObject hImage);

		[DllImport("NMediaProc")]
		private static extern int NgipScale(HNObject hSrcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			uint dstWidth, uint dstHeight, InterpolationMode interpolationMode, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NgipScaleDst(HNObject hSrcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			HNObject hDstImage, uint dstLeft, uint dstTop, uint dstWidth, uint dstHeight, InterpolationMode interpolationMode);

		[DllImport("NMediaProc")]
		private static extern int NgipAdjustBrightnessContrast(HNObject hImage, double brightness, double contrast, out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NgipAdjustBrightnessContrastDst(HNObject hImage, HNObject hDstImage, double brightness, double contrast);

		[DllImport("NMediaProc")]
		private static extern int NgipAdjustBrightnessContrastSame(HNObject hImage, double brightness, double contrast);

		[DllImport("NMediaProc")]
		private static extern int NgipIFFT(HNObject srcReal, HNObject srcImaginary, out HNObject dst);

		[DllImport("NMediaProc")]
		private static extern int NgipFFT(HNObject src, out HNObject dstReal, out HNObject dstImaginary);

		[DllImport("NMediaProc")]
		private static extern int NgipApplyMaskToSpectrum(HNObject srcReal, HNObject srcImaginary, HNObject mask);

		[DllImport("NMediaProc")]
		private static extern int NgipCreateMagnitudeFromSpectrum(HNObject srcReal, HNObject srcImaginary, out HNObject magnitude);

		[DllImport("NMediaProc")]
		private static extern int NgipFFTGetOptimalSize(HNObject src, out uint width, out uint height);

		[DllImport("NMediaProc")]
		private static extern int NgipRotatedCopy(HNObject hImage, int centerX, int centerY, double angle, int radiusX,
			int radiusY, int backgroundColor, uint resultWidth, uint resultHeight, UIntPtr resultStride,
			out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NgipRotatedCopyDst(HNObject hImage, HNObject hDstImage, int centerX, int centerY, double angle,
			int radiusX, int radiusY, int backgroundColor);

		#endregion

		static Ngip()
		{
			// Registers the native type of this class with NTypeMap, together with the NImage and
			// NGeometry managed types.
			NTypeMap.Add(new NObject.GetObjectPlain(NgipTypeOf), typeof(Ngip), new Type[] { typeof(NImage), typeof(NGeometry) });
		}

		public static NType NativeType
		{
			get
			{
				// Asks the native library for its type object through the same NgipTypeOf entry
				// point that the static constructor registers.
				return NObject.GetObject<NType>(NgipTypeOf, true);
			}
		}

		public static NImage Invert(NImage image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			HNObject handle;
			// The native call creates the result image and returns only a raw handle; nothing owns
			// it until FromHandle wraps it.
			NResult.Check(NgipInvert(image.SafeHandle, out handle));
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

		public static void Invert(NImage image, NImage dstImage)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			if (dstImage == null)
			{
				throw new ArgumentNullException("dstImage");
			}

			NResult.Check(NgipInvertDst(image.SafeHandle, dstImage.SafeHandle));
		}

		/// <summary>
		/// Works in place: the pixels of the given image are replaced, and no new image is
		/// allocated.
		/// </summary>
		public static void InvertSame(NImage image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			NResult.Check(NgipInvertSame(image.SafeHandle));
		}

		/// <summary>
		/// The source rectangle (srcLeft, srcTop, srcWidth, srcHeight) selects the part of the
		/// source to resample into a new image of dstWidth by dstHeight.
		/// </summary>
		public static NImage Scale(NImage srcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			uint dstWidth, uint dstHeight, InterpolationMode interpolationMode)
		{
			if (srcImage == null)
			{
				throw new ArgumentNullException("srcImage");
			}

			HNObject handle;
			NResult.Check(NgipScale(srcImage.SafeHandle, srcLeft, srcTop, srcWidth, srcHeight, dstWidth, dstHeight, interpolationMode, out handle));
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

		/// <summary>
		/// Uses the whole source as the rectangle: for a 640x480 image, it scales the rectangle
		/// 0,0,640,480. The null check must come first, because Width and Height are read from
		/// srcImage.
		/// </summary>
		public static NImage Scale(NImage srcImage, uint dstWidth, uint dstHeight, InterpolationMode interpolationMode)
		{
			if (srcImage == null)
			{
				throw new ArgumentNullException("srcImage");
			}
			return Scale(srcImage, 0, 0, srcImage.Width, srcImage.Height, dstWidth, dstHeight, interpolationMode);
		}

		/// <summary>
		/// Scales the source rectangle into a rectangle of an existing destination image, so the
		/// rest of dstImage keeps its pixels.
		/// </summary>
		public static void Scale(NImage srcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight, NImage dstImage,
			uint dstLeft, uint dstTop, uint dstWidth, uint dstHeight, InterpolationMode interpolationMode)
		{
			if (srcImage == null)
			{
				throw new ArgumentNullException("srcImage");
			}
			if (dstImage == null)
			{
				throw new ArgumentNullException("dstImage");
			}

			NResult.Check(NgipScaleDst(srcImage.SafeHandle, srcLeft, srcTop, srcWidth, srcHeight, dstImage.SafeHandle, dstLeft, dstTop, dstWidth, dstHeight, interpolationMode));
		}

		/// <summary>
		/// Only srcImage is checked here, since its size is read; the overload it delegates to
		/// rejects a null dstImage.
		/// </summary>
		public static void Scale(NImage srcImage, NImage dstImage, uint dstLeft, uint dstTop, uint dstWidth, uint dstHeight,
			InterpolationMode interpolationMode)
		{
			if (srcImage == null)
			{
				throw new ArgumentNullException("srcImage");
			}
			Scale(srcImage, 0, 0, srcImage.Width, srcImage.Height, dstImage, dstLeft, dstTop, dstWidth, dstHeight, interpolationMode);
		}

		public static NImage AdjustBrightnessContrast(NImage image, double brightness, double contrast)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			HNObject handle;
			NResult.Check(NgipAdjustBrightnessContrast(image.SafeHandle, brightness, contrast, out handle));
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

		/// <summary>
		/// Writes the adjusted pixels into dstImage and leaves the source image as it was.
		/// </summary>
		public static void AdjustBrightnessContrast(NImage image, NImage dstImage, double brightness, double contrast)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			if (dstImage == null)
			{
				throw new ArgumentNullException("dstImage");
			}

			NResult.Check(NgipAdjustBrightnessContrastDst(image.SafeHandle, dstImage.SafeHandle, brightness, contrast));
		}

		public static void AdjustBrightnessContrastSame(NImage image, double brightness, double contrast)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			NResult.Check(NgipAdjustBrightnessContrastSame(image.SafeHandle, brightness, contrast));
		}

		/// <summary>
		/// Takes a real and an imaginary spectrum image, as FFT produces them, and passes back the
		/// combined result through dst.
		/// </summary>
		public static void IFFT(NImage srcReal, NImage srcImaginary, out NImage dst)
		{
			if (srcReal == null)
			{
				throw new ArgumentNullException("srcReal");
			}
			if (srcImaginary == null)
			{
				throw new ArgumentNullException("srcImaginary");
			}

			HNObject handle;
			NResult.Check(NgipIFFT(srcReal.SafeHandle, srcImaginary.SafeHandle, out handle));
			try
			{
				dst = NObject.FromHandle<NImage>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		public static void FFT(NImage src, out NImage dstReal, out NImage dstImaginary)
		{
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}

			// The out parameters are set to null before the native call, so they hold null if that
			// call fails.
			dstReal = null;
			dstImaginary = null;
			HNObject handleDstReal, handleDstImaginary;
			NResult.Check(NgipFFT(src.SafeHandle, out handleDstReal, out handleDstImaginary));
			try
			{
				dstReal = NObject.FromHandle<NImage>(handleDstReal);
				dstImaginary = NObject.FromHandle<NImage>(handleDstImaginary);
			}
			catch
			{
				handleDstReal.Dispose();
				handleDstImaginary.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns nothing and creates no image, so its result lands in the spectrum images that
		/// are passed in.
		/// </summary>
		public static void ApplyMaskToSpectrum(NImage srcReal, NImage srcImaginary, NImage mask)
		{
			if (srcReal == null)
			{
				throw new ArgumentNullException("srcReal");
			}
			if (srcImaginary == null)
			{
				throw new ArgumentNullException("srcImaginary");
			}
			if (mask == null)
			{
				throw new ArgumentNullException("mask");
			}

			NResult.Check(NgipApplyMaskToSpectrum(srcReal.SafeHandle, srcImaginary.SafeHandle, mask.SafeHandle));
		}

		/// <summary>
		/// Builds a new image from a real and an imaginary spectrum pair; the two input images are
		/// not replaced.
		/// </summary>
		public static NImage CreateMagnitudeFromSpectrum(NImage srcReal, NImage srcImaginary)
		{
			if (srcReal == null)
			{
				throw new ArgumentNullException("srcReal");
			}
			if (srcImaginary == null)
			{
				throw new ArgumentNullException("srcImaginary");
			}

			HNObject handle;
			NResult.Check(NgipCreateMagnitudeFromSpectrum(srcReal.SafeHandle, srcImaginary.SafeHandle, out handle));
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

		/// <summary>
		/// Asks the native library for a width and height for the FFT of this image; both are
		/// passed back through the out parameters.
		/// </summary>
		public static void FFTGetOptimalSize(NImage src, out uint width, out uint height)
		{
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}

			NResult.Check(NgipFFTGetOptimalSize(src.SafeHandle, out width, out height));
		}

		/// <summary>
		/// Rotates the region around (centerX, centerY), with radii radiusX and radiusY, into an
		/// existing dstImage; backgroundColor is passed to the native call as is.
		/// </summary>
		public static void RotatedCopy(NImage image, NImage dstImage, int centerX, int centerY, double angle, int radiusX,
			int radiusY, int backgroundColor)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			if (dstImage == null)
			{
				throw new ArgumentNullException("dstImage");
			}

			NResult.Check(NgipRotatedCopyDst(image.SafeHandle, dstImage.SafeHandle, centerX, centerY, angle, radiusX, radiusY, backgroundColor));
		}

		/// <summary>
		/// Widens an int stride to long so that a single overload performs the conversion to
		/// UIntPtr.
		/// </summary>
		public static NImage RotatedCopy(NImage image, int centerX, int centerY, double angle, int radiusX, int radiusY,
			int backgroundColor, uint resultWidth, uint resultHeight, int resultStride)
		{
			return RotatedCopy(image, centerX, centerY, angle, radiusX, radiusY, backgroundColor, resultWidth, resultHeight, (long)resultStride);
		}

		public static NImage RotatedCopy(NImage image, int centerX, int centerY, double angle, int radiusX, int radiusY,
			int backgroundColor, uint resultWidth, uint resultHeight, long resultStride)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			HNObject handle;
			// The checked cast rejects a negative stride: for resultStride = -1, it throws
			// OverflowException before the native call runs.
			NResult.Check(NgipRotatedCopy(image.SafeHandle, centerX, centerY, angle, radiusX, radiusY, backgroundColor, resultWidth, resultHeight, (UIntPtr)checked((ulong)resultStride), out handle));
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
}
