/*
 * Exposes native RGB image operations as static methods over NImage: inversion, brightness and
 * contrast, color matrix transforms, alpha blending, rotation and scaling. Each method forwards to
 * a P/Invoke entry in the NMediaProc library. Most operations come in three forms: one returns a
 * new NImage built from a handle the native side hands back, one writes into a destination image
 * the caller supplies, and a Same form passes no destination at all. Every wrapper checks its
 * image arguments for null before the native call, and hands the native status code to
 * NResult.Check, so failures surface as exceptions rather than return values. The static
 * constructor registers the native type with NTypeMap.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Drawing.Drawing2D;
using Neurotec.Interop;

namespace Neurotec.Images.Processing
{
	public static class Nrgbip
	{
		#region Public static methods

		/// <summary>
		/// Maps the native type returned by NrgbipTypeOf to this class and to NImage. C# runs this
		/// once, before the first static member is accessed, so NativeType and every operation
		/// below see the registration.
		/// </summary>
		static Nrgbip()
		{
			NTypeMap.Add(NrgbipTypeOf, typeof(Nrgbip), typeof(NImage));
		}

		/// <summary>
		/// Looks up the native type object by passing NrgbipTypeOf to NObject.GetObject.
		/// </summary>
		public static NType NativeType { get { return NObject.GetObject<NType>(NrgbipTypeOf, true); } }

		/// <summary>
		/// Allocating form: the native call creates the result image and returns its handle through
		/// the out parameter, and NObject.FromHandle wraps that handle into the returned NImage.
		/// </summary>
		public static NImage Invert(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			// Starts as Zero so the catch block has a defined handle to dispose even when the
			// native call fails before filling it.
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipInvert(image.SafeHandle, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				// Releases the native result if NResult.Check or FromHandle throws after a handle
				// was produced, so the half-built image is not left without an owner. The bare
				// throw then rethrows the original exception with its stack intact.
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Destination form: the caller owns dstImage and receives the output there, and nothing is
		/// allocated or returned.
		/// </summary>
		public static void Invert(NImage image, NImage dstImage)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (dstImage == null) throw new ArgumentNullException("dstImage");

			NResult.Check(NrgbipInvertDst(image.SafeHandle, dstImage.SafeHandle));
		}

		/// <summary>
		/// Only this image's handle reaches native code, and the call returns nothing but a status
		/// code, so the image serves as both input and output.
		/// </summary>
		public static void InvertSame(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NrgbipInvertSame(image.SafeHandle));
		}

		/// <summary>
		/// Applies one brightness and contrast pair through a single native call. Both values are
		/// passed through unchanged, with no range check on this side.
		/// </summary>
		public static NImage AdjustBrightnessContrast(NImage image, double brightness, double contrast)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipAdjustBrightnessContrast(image.SafeHandle, brightness, contrast, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Writes the adjusted pixels into dstImage, which the caller keeps owning. Both images
		/// must be non-null.
		/// </summary>
		public static void AdjustBrightnessContrast(NImage image, NImage dstImage, double brightness, double contrast)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (dstImage == null) throw new ArgumentNullException("dstImage");

			NResult.Check(NrgbipAdjustBrightnessContrastDst(image.SafeHandle, dstImage.SafeHandle, brightness, contrast));
		}

		public static void AdjustBrightnessContrastSame(NImage image, double brightness, double contrast)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NrgbipAdjustBrightnessContrastSame(image.SafeHandle, brightness, contrast));
		}

		/// <summary>
		/// Per-channel overload: the six values arrive in red, green, blue order, one brightness
		/// and contrast pair per channel. They are forwarded in the same order to
		/// NrgbipAdjustChannelsBrightnessContrast.
		/// </summary>
		public static NImage AdjustBrightnessContrast(NImage image,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipAdjustChannelsBrightnessContrast(image.SafeHandle,
					redBrightness, redContrast,
					greenBrightness, greenContrast,
					blueBrightness, blueContrast, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Destination form of the per-channel adjustment. The six channel values keep the red,
		/// green, blue order.
		/// </summary>
		public static void AdjustBrightnessContrast(NImage image, NImage dstImage,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (dstImage == null) throw new ArgumentNullException("dstImage");

			NResult.Check(NrgbipAdjustChannelsBrightnessContrastDst(image.SafeHandle, dstImage.SafeHandle,
				redBrightness, redContrast,
				greenBrightness, greenContrast,
				blueBrightness, blueContrast));
		}

		/// <summary>
		/// In-place per-channel adjustment: no destination or result handle is passed.
		/// </summary>
		public static void AdjustBrightnessContrastSame(NImage image,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NrgbipAdjustChannelsBrightnessContrastSame(image.SafeHandle,
				redBrightness, redContrast,
				greenBrightness, greenContrast,
				blueBrightness, blueContrast));
		}

		/// <summary>
		/// Only image is null-checked here. colorMatrix goes to native code as the given double
		/// array, without any length check on this side.
		/// </summary>
		public static NImage ColorMatrixTransform(NImage image, double[] colorMatrix)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipColorMatrixTransform(image.SafeHandle, colorMatrix, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Same transform, written into resultImage, which the caller supplies and keeps owning.
		/// </summary>
		public static void ColorMatrixTransform(NImage image, NImage resultImage, double[] colorMatrix)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (resultImage == null) throw new ArgumentNullException("resultImage");

			NResult.Check(NrgbipColorMatrixTransformDst(image.SafeHandle, resultImage.SafeHandle, colorMatrix));
		}

		public static void ColorMatrixTransformSame(NImage image, double[] colorMatrix)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NrgbipColorMatrixTransformSame(image.SafeHandle, colorMatrix));
		}

		/// <summary>
		/// Blends imageA with imageB using one alpha weight. Both inputs must be non-null and are
		/// only read through their handles.
		/// </summary>
		public static NImage AlphaBlend(NImage imageA, NImage imageB, double alpha)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipAlphaBlend(imageA.SafeHandle, imageB.SafeHandle, alpha, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Writes the blend into resultImage. All three images must be non-null.
		/// </summary>
		public static void AlphaBlend(NImage imageA, NImage imageB, NImage resultImage, double alpha)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			if (resultImage == null) throw new ArgumentNullException("resultImage");

			NResult.Check(NrgbipAlphaBlendDst(imageA.SafeHandle, imageB.SafeHandle, resultImage.SafeHandle, alpha));
		}

		/// <summary>
		/// No destination or result handle is passed. The native call receives only the two inputs
		/// and the weight.
		/// </summary>
		public static void AlphaBlendSame(NImage imageA, NImage imageB, double alpha)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");

			NResult.Check(NrgbipAlphaBlendSame(imageA.SafeHandle, imageB.SafeHandle, alpha));
		}

		/// <summary>
		/// Color overload: r, g, b and a are forwarded to NrgbipAlphaBlendColor as four separate
		/// values, in that order.
		/// </summary>
		public static NImage AlphaBlend(NImage imageA, NImage imageB,
			double r, double g, double b, double a)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipAlphaBlendColor(imageA.SafeHandle, imageB.SafeHandle, r, g, b, a, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Destination form of the color blend. The four color values keep their r, g, b, a order
		/// after resultImage.
		/// </summary>
		public static void AlphaBlend(NImage imageA, NImage imageB, NImage resultImage,
			double r, double g, double b, double a)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			if (resultImage == null) throw new ArgumentNullException("resultImage");

			NResult.Check(NrgbipAlphaBlendColorDst(imageA.SafeHandle, imageB.SafeHandle, resultImage.SafeHandle, r, g, b, a));
		}

		public static void AlphaBlendSame(NImage imageA, NImage imageB,
			double r, double g, double b, double a)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");

			NResult.Check(NrgbipAlphaBlendColorSame(imageA.SafeHandle, imageB.SafeHandle, r, g, b, a));
		}

		/// <summary>
		/// Matrix overload of the blend. The array is routed unchanged to
		/// NrgbipAlphaBlendColorMatrix.
		/// </summary>
		public static NImage AlphaBlend(NImage imageA, NImage imageB, double[] colorMatrix)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipAlphaBlendColorMatrix(imageA.SafeHandle, imageB.SafeHandle, colorMatrix, out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Destination form of the matrix blend. Only the three images are null-checked, not
		/// colorMatrix.
		/// </summary>
		public static void AlphaBlend(NImage imageA, NImage imageB, NImage resultImage, double[] colorMatrix)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");
			if (resultImage == null) throw new ArgumentNullException("resultImage");

			NResult.Check(NrgbipAlphaBlendColorMatrixDst(imageA.SafeHandle, imageB.SafeHandle, resultImage.SafeHandle, colorMatrix));
		}

		public static void AlphaBlendSame(NImage imageA, NImage imageB, double[] colorMatrix)
		{
			if (imageA == null) throw new ArgumentNullException("imageA");
			if (imageB == null) throw new ArgumentNullException("imageB");

			NResult.Check(NrgbipAlphaBlendColorMatrixSame(imageA.SafeHandle, imageB.SafeHandle, colorMatrix));
		}

		/// <summary>
		/// Rotation exists only in this allocating form. The centre, angle, radii, background
		/// handling and the result's width, height and stride all go to NrgbipRotatedCopy.
		/// </summary>
		public static NImage RotatedCopy(NImage image, int centerX, int centerY,
			double angle, int radiusX, int radiusY,
			bool interpolateBackground, NRgb backgroundColor,
			uint resultWidth, uint resultHeight, long resultStride)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				// resultStride is a long, but the native side takes a UIntPtr.
				// checked((uint)resultStride) throws OverflowException for any value outside 0 to
				// uint.MaxValue, for example -1 or 4294967296. That exception is raised before the
				// native call, so the catch block then disposes a handle that is still Zero.
				NResult.Check(NrgbipRotatedCopy(image.SafeHandle, centerX, centerY, angle, radiusX, radiusY,
					interpolateBackground, backgroundColor, resultWidth, resultHeight, new UIntPtr(checked((uint)resultStride)),
					out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Takes the source rectangle at srcLeft, srcTop, sized srcWidth by srcHeight, and produces
		/// a new image of resultWidth by resultHeight using the given interpolation mode.
		/// </summary>
		public static NImage Scale(NImage image, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight, uint resultWidth,
			uint resultHeight, InterpolationMode interpolationMode)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject hResultImage = HNObject.Zero;
			try
			{
				NResult.Check(NrgbipScale(image.SafeHandle, srcLeft, srcTop, srcWidth, srcHeight, resultWidth, resultHeight, interpolationMode,
					out hResultImage));
				return NObject.FromHandle<NImage>(hResultImage);
			}
			catch
			{
				hResultImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Destination form of scaling: the source rectangle is drawn into the dstLeft, dstTop,
		/// dstWidth, dstHeight rectangle of dstImage, which the caller owns.
		/// </summary>
		public static void Scale(NImage image, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			NImage dstImage, uint dstLeft, uint dstTop, uint dstWidth, uint dstHeight,
			InterpolationMode interpolationMode)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (dstImage == null) throw new ArgumentNullException("dstImage");

			NResult.Check(NrgbipScaleDst(image.SafeHandle, srcLeft, srcTop, srcWidth, srcHeight, dstImage.SafeHandle, dstLeft, dstTop, dstWidth, dstHeight, interpolationMode));
		}

		#endregion

		#region Native Functions

		/// <summary>
		/// Every entry point below returns an int status code, and every wrapper above passes that
		/// code to NResult.Check. The out HNObject parameters carry newly created native objects.
		/// </summary>
		[DllImport("NMediaProc")]
		private static extern int NrgbipTypeOf(out HNObject hValue);

		[DllImport("NMediaProc")]
		private static extern int NrgbipInvert(HNObject hImage, out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipInvertDst(HNObject hImage, HNObject hDstImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipInvertSame(HNObject hImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustBrightnessContrast(HNObject hImage, double brightness, double contrast, out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustBrightnessContrastDst(HNObject hImage, HNObject hDstImage, double brightness, double contrast);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustBrightnessContrastSame(HNObject hImage, double brightness, double contrast);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustChannelsBrightnessContrast(HNObject hImage,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast,
			out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustChannelsBrightnessContrastDst(HNObject hImage, HNObject hDstImage,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAdjustChannelsBrightnessContrastSame(HNObject hImage,
			double redBrightness, double redContrast,
			double greenBrightness, double greenContrast,
			double blueBrightness, double blueContrast);

		[DllImport("NMediaProc")]
		private static extern int NrgbipColorMatrixTransform(HNObject hImage, double[] colorMatrix, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipColorMatrixTransformDst(HNObject hImage, HNObject hResultImage, double[] colorMatrix);

		[DllImport("NMediaProc")]
		private static extern int NrgbipColorMatrixTransformSame(HNObject hImage, double[] colorMatrix);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlend(HNObject hImageA, HNObject hImageB, double alpha, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendDst(HNObject hImageA, HNObject hImageB, HNObject hResultImage, double alpha);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendSame(HNObject hImageA, HNObject hImageB, double alpha);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColor(HNObject hImageA, HNObject hImageB,
			double r, double g, double b, double a, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColorDst(HNObject hImageA, HNObject hImageB, HNObject hResultImage,
			double r, double g, double b, double a);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColorSame(HNObject hImageA, HNObject hImageB,
			double r, double g, double b, double a);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColorMatrix(HNObject hImageA, HNObject hImageB, double[] cm, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColorMatrixDst(HNObject hImageA, HNObject hImageB, HNObject hResultImage, double[] cm);

		[DllImport("NMediaProc")]
		private static extern int NrgbipAlphaBlendColorMatrixSame(HNObject hImageA, HNObject hImageB, double[] cm);

		/// <summary>
		/// resultStride is a UIntPtr in this signature, which is why RotatedCopy narrows its long
		/// argument before passing it.
		/// </summary>
		[DllImport("NMediaProc")]
		private static extern int NrgbipRotatedCopy(HNObject hImage, int centerX, int centerY, double angle, int radiusX, int radiusY,
			bool interpolateBackground, NRgb backgroundColor,
			uint resultWidth, uint resultHeight, UIntPtr resultStride, out HNObject hResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipScale(HNObject hSrcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			uint resultWidth, uint resultHeight, InterpolationMode interpolationMode, out HNObject pHResultImage);

		[DllImport("NMediaProc")]
		private static extern int NrgbipScaleDst(HNObject hSrcImage, uint srcLeft, uint srcTop, uint srcWidth, uint srcHeight,
			HNObject hDstImage, uint dstLeft, uint dstTop, uint dstWidth, uint dstHeight, InterpolationMode interpolationMode);

		#endregion
	}
}
