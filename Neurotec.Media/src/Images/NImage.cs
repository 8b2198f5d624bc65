/*
 * Exposes a native NMedia image object to .NET through P/Invoke: most members pass this object's
 * SafeHandle to a native entry point, send the returned status to NResult.Check and wrap any new
 * handle with FromHandle. Static factories build images from pixel buffers, plane arrays, other
 * images, files, memory, streams and video samples. Instance methods copy pixels in and out, save,
 * flip, rotate, crop and read or write pixels. Temporary NArray, NObjectArray and string wrappers
 * live for one native call, and a new handle that fails to wrap is disposed before the exception
 * is rethrown. Getters cache nothing; only the plane and palette views are built once per
 * instance.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Geometry;
using Neurotec.IO;
using Neurotec.Interop;
using Neurotec.Media;

namespace Neurotec.Images
{
	/// <summary>
	/// Keeps no pixel data, sizes or format in managed fields. Apart from the two helper
	/// collections, every value is fetched from the native object each time it is asked for, so two
	/// reads of Width each cross into native code.
	/// </summary>
	public class NImage : NObject, ICloneable
	{
		#region Public static fields

		/// <summary>
		/// FlagReadUnknownImage and FlagWriteUnknownImage are the same bit, 0x1, so a flags value
		/// alone cannot tell them apart; the call that receives the flags decides how the bit is
		/// read.
		/// </summary>
		public const uint FlagReadUnknownImage = 0x1;
		public const uint FlagWriteUnknownImage = 0x1;
		/// <summary>
		/// Destination bits sit at 0x100, 0x200 and 0x400 and source bits at 0x1000, 0x2000 and
		/// 0x4000. The two groups never overlap and can be OR-ed freely, e.g. FlagDstSwapChannels |
		/// FlagSrcBottomToTop = 0x4100.
		/// </summary>
		public const uint FlagDstSwapChannels = 0x100;
		public const uint FlagDstAlphaChannelFirst = 0x200;
		public const uint FlagDstBottomToTop = 0x400;
		public const uint FlagSrcSwapChannels = 0x1000;
		public const uint FlagSrcAlphaChannelFirst = 0x2000;
		public const uint FlagSrcBottomToTop = 0x4000;
		/// <summary>
		/// Covers the whole 0xF00 nibble, which also takes in the unnamed 0x800 bit. flags &amp;
		/// FlagAllDst keeps only the destination options, e.g. 0x4100 &amp; 0xF00 = 0x100.
		/// </summary>
		public const uint FlagAllDst = 0xF00;
		/// <summary>
		/// Likewise covers 0xF000, including the unnamed 0x8000 bit, so 0x4100 &amp; FlagAllSrc =
		/// 0x4000.
		/// </summary>
		public const uint FlagAllSrc = 0xF000;
		/// <summary>
		/// Evaluates to 0xFF00, which excludes bit 0x1. flags &amp; ~FlagAllDstAndSrc therefore
		/// strips every channel and row-order option while keeping the unknown-image bit.
		/// </summary>
		public const uint FlagAllDstAndSrc = FlagAllDst | FlagAllSrc;
		#endregion

		#region Private fields
		/// <summary>
		/// Built once in the constructor and handed out by Planes, so every read of Planes returns
		/// the same collection bound to this image. Its overrides query the native plane functions
		/// through the owner handle.
		/// </summary>
		private readonly PlaneCollection _planes;
		/// <summary>
		/// Built once alongside the plane collection and returned by Palette. Its overrides call
		/// the native palette functions on this image's handle.
		/// </summary>
		private readonly ImagePalette _palette;
		#endregion

		#region Private static methods
		// NImageTypeOf
		[DllImport("NMedia")]
		private static extern int NImageTypeOf(out HNObject hValue);

		// NImageCreateWrapperEx
		[DllImport("NMedia")]
		private static extern int NImageCreateWrapperExN(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, HNObject hPixels, uint flags, out HNObject hImage);

		// NImageCreateWrapperForPartEx
		[DllImport("NMedia")]
		private static extern int NImageCreateWrapperForPartExN(NPixelFormat pixelFormat, uint srcWidth, uint srcHeight, UIntPtr stride, HNObject hPixels, uint left, uint top, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateWrapperForPlanesPart
		[DllImport("NMedia")]
		private static extern int NImageCreateWrapperForPlanesPartN(NPixelFormat pixelFormat, uint srcWidth, uint srcHeight, UIntPtr stride, IntPtr arhPlanes, int planeCount, uint left, uint top, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateWrapperForImagePartEx2
		[DllImport("NMedia")]
		private static extern int NImageCreateWrapperForImagePartEx2(HNObject hSrcImage, uint left, uint top, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateEx
		[DllImport("NMedia")]
		private static extern int NImageCreateEx(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, uint flags, out HNObject hImage);

		// NImageCreateFromDataEx
		[DllImport("NMedia")]
		private static extern int NImageCreateFromDataExN(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, UIntPtr srcStride, HNObject hSrcPixels, uint flags, out HNObject hImage);

		// NImageCreateFromDataPartEx
		[DllImport("NMedia")]
		private static extern int NImageCreateFromDataPartExN(NPixelFormat pixelFormat, UIntPtr stride, uint srcWidth, uint srcHeight, UIntPtr srcStride, HNObject hSrcPixels, uint left, uint top, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateFromDataPlanesPart
		[DllImport("NMedia")]
		private static extern int NImageCreateFromDataPlanesPartN(NPixelFormat pixelFormat, UIntPtr stride, uint srcWidth, uint srcHeight, UIntPtr srcStride, IntPtr arhSrcPlanes, int srcPlaneCount, uint srcLeft, uint srcTop, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateFromImageEx2
		[DllImport("NMedia")]
		private static extern int NImageCreateFromImageEx2(NPixelFormat pixelFormat, UIntPtr stride, HNObject hSrcImage, uint flags, out HNObject hImage);

		// NImageCreateFromImagePartEx2
		[DllImport("NMedia")]
		private static extern int NImageCreateFromImagePartEx2(NPixelFormat pixelFormat, UIntPtr stride, HNObject hSrcImage, uint left, uint top, uint width, uint height, uint flags, out HNObject hImage);

		// NImageCreateFromFileEx
		[DllImport("NMedia")]
		private static extern int NImageCreateFromFileExN(HNString hFileName, HNObject hImageFormat, uint flags, IntPtr phInfo, out HNObject hImage);

		// NImageCreateFromMemoryEx
		[DllImport("NMedia")]
		private static extern int NImageCreateFromMemoryN(HNObject hBuffer, HNObject hImageFormat, uint flags, IntPtr pSize, IntPtr pHInfo, out HNObject hImage);

		// NImageCreateFromMemory
		[DllImport("NMedia")]
		private static extern int NImageCreateFromMemory(byte[] buffer, UIntPtr bufferSize, HNObject hImageFormat, uint flags, IntPtr pSize, IntPtr pHInfo, out HNObject hImage);

		// NImageCreateFromStreamEx
		[DllImport("NMedia")]
		private static extern int NImageCreateFromStream(HNObject hStream, HNObject hImageFormat, uint flags, IntPtr pHInfo, out HNObject hImage);

		// NImageGetSupportedVideoSubtypes
		[DllImport("NMedia")]
		private static extern int NImageGetSupportedVideoSubtypes(out IntPtr arValues, out int valueCount);

		// NImageIsVideoSubtypeSupported
		[DllImport("NMedia")]
		private static extern int NImageIsVideoSubtypeSupported(uint value, out bool result);

		// NImageIsVideoFormatSupported
		[DllImport("NMedia")]
		private static extern int NImageIsVideoFormatSupported(HNObject hFormat, out bool result);

		// NImageCreateFromVideoSampleN
		[DllImport("NMedia")]
		private static extern int NImageCreateFromVideoSampleN(HNObject hFormat, HNObject hSample, out HNObject hImage);

		// NImageCreateFromVideoSample
		[DllImport("NMedia")]
		private static extern int NImageCreateFromVideoSample(HNObject hFormat, [In] byte[] sample, UIntPtr sampleSize, out HNObject hImage);

		// NImageCopyDataPlanesEx
		[DllImport("NMedia")]
		private static extern int NImageCopyDataPlanesExN(NPixelFormat srcPixelFormat, HNObject hSrcMinValue, HNObject hSrcMaxValue, HNObject hSrcPalette, int srcPaletteLength, uint srcWidth, uint srcHeight, UIntPtr srcStride, IntPtr arhSrcPlanes, int srcPlaneCount, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, HNObject hDstMinValue, HNObject hDstMaxValue, HNObject hDstPalette, int dstPaletteLength, uint dstWidth, uint dstHeight, UIntPtr dstStride, IntPtr arhDstPlanes, int dstPlaneCount, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopyDataPlanes
		[DllImport("NMedia")]
		private static extern int NImageCopyDataPlanesN(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, UIntPtr srcStride, IntPtr arhSrcPlanes, int srcPlaneCount, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, UIntPtr dstStride, IntPtr arhDstPlanes, int dstPlaneCount, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopyData
		[DllImport("NMedia")]
		private static extern int NImageCopyDataN(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, UIntPtr srcStride, HNObject hSrcPixels, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, UIntPtr dstStride, HNObject hDstPixels, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopy
		[DllImport("NMedia")]
		private static extern int NImageCopy(HNObject hSrcImage, uint left, uint top, uint width, uint height, HNObject hDstImage, uint dstLeft, uint dstTop);

		// NImageCopyFromDataEx
		[DllImport("NMedia")]
		private static extern int NImageCopyFromDataN(HNObject hImage, NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, UIntPtr srcStride, HNObject hSrcPixels, uint left, uint top, uint flags);

		// NImageCopyFromDataPart
		[DllImport("NMedia")]
		private static extern int NImageCopyFromDataPartN(HNObject hImage, NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, UIntPtr srcStride, HNObject hSrcPixels, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags);

		// NImageCopyFromDataPlanesPart
		[DllImport("NMedia")]
		private static extern int NImageCopyFromDataPlanesPartN(HNObject hImage, NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, UIntPtr srcStride, IntPtr arhSrcPlanes, int srcPlaneCount, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags);

		// NImageCopyFromDataPlanesPartEx
		[DllImport("NMedia")]
		private static extern int NImageCopyFromDataPlanesPartExN(HNObject hImage, NPixelFormat srcPixelFormat, HNObject hSrcMinValue, HNObject hSrcMaxValue, HNObject hSrcPalette, int srcPaletteLength, uint srcWidth, uint srcHeight, UIntPtr srcStride, IntPtr arhSrcPlanes, int srcPlaneCount, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags);

		// NImageCopyFromYCbCrDataN
		[DllImport("NMedia")]
		private static extern int NImageCopyFromYCbCrDataN(HNObject hImage, HNObject hPlaneY, int rowStrideY, int pixelStrideY, HNObject hPlaneCb, int rowStrideCb, int pixelStrideCb, HNObject hPlaneCr, int rowStrideCr, int pixelStrideCr);

		// NImageCopyToDataEx
		[DllImport("NMedia")]
		private static extern int NImageCopyToDataN(HNObject hImage, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, UIntPtr dstStride, HNObject hDstPixels, uint dstLeft, uint dstTop, uint flags);

		// NImageCopyToDataPart
		[DllImport("NMedia")]
		private static extern int NImageCopyToDataPartN(HNObject hImage, uint left, uint top, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, UIntPtr dstStride, HNObject hDstPixels, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopyToDataPlanesPart
		[DllImport("NMedia")]
		private static extern int NImageCopyToDataPlanesPartN(HNObject hImage, uint left, uint top, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, UIntPtr dstStride, IntPtr arhDstPlanes, int dstPlaneCount, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopyToDataPlanesPartEx
		[DllImport("NMedia")]
		private static extern int NImageCopyToDataPlanesPartExN(HNObject hImage, uint left, uint top, NPixelFormat dstPixelFormat, HNObject hDstMinValue, HNObject hDstMaxValue, HNObject hDstPalette, int dstPaletteLength, uint dstWidth, uint dstHeight, UIntPtr dstStride, IntPtr arhDstPlanes, int dstPlaneCount, uint dstLeft, uint dstTop, uint width, uint height, uint flags);

		// NImageCopyTo
		[DllImport("NMedia")]
		private static extern int NImageCopyTo(HNObject hImage, HNObject hDstImage, uint dstLeft, uint dstTop);

		// NImageExportPalette
		[DllImport("NMedia")]
		private static extern int NImageExportPalette(HNObject hImage, NPixelFormat dstPixelFormat, HNObject hDstMinValue, HNObject hDstMaxValue, uint flags, out int paletteLength, out HNObject hPalette);

		// NImageSaveToFileEx
		[DllImport("NMedia")]
		private static extern int NImageSaveToFileExN(HNObject hImage, HNString hFileName, HNObject hImageFormat, HNObject hInfo, uint flags);

		// NImageSaveToMemoryEx
		[DllImport("NMedia")]
		private static extern int NImageSaveToMemoryN(HNObject hImage, HNObject hImageFormat, HNObject hInfo, uint flags, out HNObject hBuffer);

		// NImageSaveToStream
		[DllImport("NMedia")]
		private static extern int NImageSaveToStream(HNObject hImage, HNObject hStream, HNObject hImageFormat, HNObject hInfo, uint flags);

		// NImageFlipHorizontally
		[DllImport("NMedia")]
		private static extern int NImageFlipHorizontally(HNObject hImage);

		// NImageFlipVertically
		[DllImport("NMedia")]
		private static extern int NImageFlipVertically(HNObject hImage);

		// NImageFlipDiagonally
		[DllImport("NMedia")]
		private static extern int NImageFlipDiagonally(HNObject hImage);

		// NImageRotateFlip
		[DllImport("NMedia")]
		private static extern int NImageRotateFlip(HNObject hImage, NImageRotateFlipType rotateFlipType, out HNObject hResultImage);

		// NImageCrop
		[DllImport("NMedia")]
		private static extern int NImageCrop(HNObject hImage, uint left, uint top, uint width, uint height, out HNObject hResultImage);

		// NImageToHBitmap
		[DllImport("NMedia")]
		private static extern int NImageToHBitmap(HNObject hImage, out IntPtr hBitmap);

		// NImageGetPixelFormat
		[DllImport("NMedia")]
		private static extern int NImageGetPixelFormat(HNObject hImage, out NPixelFormat value);

		// NImageGetMinValue
		[DllImport("NMedia")]
		private static extern int NImageGetMinValue(HNObject hImage, out HNObject hValue);

		// NImageSetMinValue
		[DllImport("NMedia")]
		private static extern int NImageSetMinValue(HNObject hImage, HNObject hValue);

		// NImageGetMaxValue
		[DllImport("NMedia")]
		private static extern int NImageGetMaxValue(HNObject hImage, out HNObject hValue);

		// NImageSetMaxValue
		[DllImport("NMedia")]
		private static extern int NImageSetMaxValue(HNObject hImage, HNObject hValue);

		// NImageGetWidth
		[DllImport("NMedia")]
		private static extern int NImageGetWidth(HNObject hImage, out uint value);

		// NImageGetHeight
		[DllImport("NMedia")]
		private static extern int NImageGetHeight(HNObject hImage, out uint value);

		// NImageGetStride
		[DllImport("NMedia")]
		private static extern int NImageGetStride(HNObject hImage, out UIntPtr value);

		// NImageGetPlaneSize
		[DllImport("NMedia")]
		private static extern int NImageGetPlaneSize(HNObject hImage, out UIntPtr value);

		// NImageGetImageSize
		[DllImport("NMedia")]
		private static extern int NImageGetImageSize(HNObject hImage, out UIntPtr value);

		// NImageGetHorzResolution
		[DllImport("NMedia")]
		private static extern int NImageGetHorzResolution(HNObject hImage, out float value);

		// NImageSetHorzResolution
		[DllImport("NMedia")]
		private static extern int NImageSetHorzResolution(HNObject hImage, float value);

		// NImageGetVertResolution
		[DllImport("NMedia")]
		private static extern int NImageGetVertResolution(HNObject hImage, out float value);

		// NImageSetVertResolution
		[DllImport("NMedia")]
		private static extern int NImageSetVertResolution(HNObject hImage, float value);

		// NImageGetResolutionIsAspectRatio
		[DllImport("NMedia")]
		private static extern int NImageGetResolutionIsAspectRatio(HNObject hImage, out bool value);

		// NImageSetResolutionIsAspectRatio
		[DllImport("NMedia")]
		private static extern int NImageSetResolutionIsAspectRatio(HNObject hImage, bool value);

		// NImageGetPixel
		[DllImport("NMedia")]
		private static extern int NImageGetPixel(HNObject hImage, uint x, uint y, out HNObject hValue);

		// NImageSetPixel
		[DllImport("NMedia")]
		private static extern int NImageSetPixel(HNObject hImage, uint x, uint y, HNObject hValue);

		// NImageGetIndex
		[DllImport("NMedia")]
		private static extern int NImageGetIndex(HNObject hImage, uint x, uint y, out int value);

		// NImageSetIndex
		[DllImport("NMedia")]
		private static extern int NImageSetIndex(HNObject hImage, uint x, uint y, int value);

		// NImageGetPixels
		[DllImport("NMedia")]
		private static extern int NImageGetPixelsN(HNObject hImage, out HNObject hValue);

		// NImageGetInfo
		[DllImport("NMedia")]
		private static extern int NImageGetInfo(HNObject hImage, out HNObject hValue);
		#endregion

		#region Static constructor

		/// <summary>
		/// Runs once, before the first use of any NImage static member or instance. The type is
		/// therefore registered with NTypeMap before NativeType or any factory in this class can
		/// run.
		/// </summary>
		static NImage()
		{
			// Gives NTypeMap the native type query, the managed type, a factory that calls the
			// internal constructor with a handle, and a list of related managed types. This lambda
			// is the only place in this file that constructs an NImage directly.
			NTypeMap.Add(NImageTypeOf, typeof(NImage), handle => new NImage(handle), new Type[] { typeof(NPixelFormat), typeof(NImageFormat), typeof(NImageInfo), typeof(NGeometry), typeof(NGrayscaleImage), typeof(NRgbImage), typeof(NMonochromeImage) });
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			// Asks NImageTypeOf for the native type object through GetObject on each read; nothing
			// is stored in a static field here.
			get { return GetObject<NType>(NImageTypeOf, true); }
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Forwards with flags 0. The int stride widens to long, so a negative value reaches the
		/// checked conversion in the full overload and fails there with OverflowException.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, int stride, NBuffer pixels)
		{
			return GetWrapper(pixelFormat, width, height, stride, pixels, 0);
		}

		/// <summary>
		/// Only pixels is validated in managed code. Pixel format, width, height and flags reach
		/// NImageCreateWrapperExN unchecked, and stride is checked only for its sign.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, long stride, NBuffer pixels, uint flags)
		{
			if (pixels == null)
				throw new ArgumentNullException("pixels");

			HNObject hImage;
			// checked((ulong)stride) rejects a negative stride before the native call, e.g. -4
			// throws OverflowException. The native status goes through NResult.Check before hImage
			// is touched.
			NResult.Check(NImageCreateWrapperExN(pixelFormat, width, height, (UIntPtr)checked((ulong)stride), pixels.SafeHandle, flags, out hImage));
			// At this point hImage is a live native handle that no managed object owns yet. If
			// FromHandle throws, the catch disposes it so the native image is released, and the
			// bare throw keeps the original exception and stack trace. Every factory below repeats
			// this pattern.
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Wraps a sub-rectangle with flags 0. srcWidth, srcHeight and stride describe the whole
		/// buffer, while left, top, width and height pick the part.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint srcWidth, uint srcHeight, int stride, NBuffer pixels, uint left, uint top, uint width, uint height)
		{
			return GetWrapper(pixelFormat, srcWidth, srcHeight, stride, pixels, left, top, width, height, 0);
		}

		public static NImage GetWrapper(NPixelFormat pixelFormat, uint srcWidth, uint srcHeight, long stride, NBuffer pixels, uint left, uint top, uint width, uint height, uint flags)
		{
			if (pixels == null)
				throw new ArgumentNullException("pixels");

			HNObject hImage;
			// All nine geometry values go to NImageCreateWrapperForPartExN as given. This method
			// performs no range check of its own on left + width or top + height.
			NResult.Check(NImageCreateWrapperForPartExN(pixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)stride), pixels.SafeHandle, left, top, width, height, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Plane variant in which each NBuffer in planes is one plane of the source layout. Unlike
		/// the single-buffer overloads, it does no managed null check on the array, and no shorter
		/// overload supplies default flags.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint srcWidth, uint srcHeight, long stride, NBuffer[] planes, uint left, uint top, uint width, uint height, uint flags)
		{
			// The NObjectArray gathers the plane handles into a native array whose Ptr and Length
			// are passed. The using keeps it alive until both the native call and FromHandle have
			// finished, then disposes the temporary array.
			using (NObjectArray<NBuffer> arPlanes = new NObjectArray<NBuffer>(planes))
			{
				HNObject hImage;
				NResult.Check(NImageCreateWrapperForPlanesPartN(pixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)stride), arPlanes.Ptr, arPlanes.Length, left, top, width, height, flags, out hImage));
				try
				{
					return FromHandle<NImage>(hImage);
				}
				catch
				{
					hImage.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Wraps a rectangle of an existing image with flags 0.
		/// </summary>
		public static NImage GetWrapper(NImage srcImage, uint left, uint top, uint width, uint height)
		{
			return GetWrapper(srcImage, left, top, width, height, 0);
		}

		public static NImage GetWrapper(NImage srcImage, uint left, uint top, uint width, uint height, uint flags)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");

			HNObject hImage;
			// srcImage.SafeHandle is passed straight to NImageCreateWrapperForImagePartEx2. The
			// rectangle is not compared with srcImage.Width or Height here.
			NResult.Check(NImageCreateWrapperForImagePartEx2(srcImage.SafeHandle, left, top, width, height, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Forwards to NImageCreateEx's wrapper with flags 0; the int stride is widened and then
		/// checked for its sign in the long overload.
		/// </summary>
		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, int stride)
		{
			return Create(pixelFormat, width, height, stride, 0);
		}

		/// <summary>
		/// No buffer is supplied, so unlike GetWrapper and FromData there is nothing to null-check
		/// before the native call.
		/// </summary>
		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, long stride, uint flags)
		{
			HNObject hImage;
			NResult.Check(NImageCreateEx(pixelFormat, width, height, (UIntPtr)checked((ulong)stride), flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// srcStride is a uint here and widens to a non-negative long, so only the int stride can
		/// be negative and trip the checked conversion.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, int stride, uint srcStride, NBuffer srcPixels)
		{
			return FromData(pixelFormat, width, height, stride, srcStride, srcPixels, 0);
		}

		/// <summary>
		/// Takes two strides: stride is passed for the image being created and srcStride for the
		/// rows of srcPixels. Both must be non-negative, or the checked conversions throw before
		/// NImageCreateFromDataExN runs.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, long stride, long srcStride, NBuffer srcPixels, uint flags)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");

			HNObject hImage;
			NResult.Check(NImageCreateFromDataExN(pixelFormat, width, height, (UIntPtr)checked((ulong)stride), (UIntPtr)checked((ulong)srcStride), srcPixels.SafeHandle, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Note the argument order: stride comes before srcWidth and srcHeight here, whereas the
		/// whole-buffer FromData puts width and height first. Both int strides widen to long.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, int stride, uint srcWidth, uint srcHeight, int srcStride, NBuffer srcPixels, uint left, uint top, uint width, uint height)
		{
			return FromData(pixelFormat, stride, srcWidth, srcHeight, srcStride, srcPixels, left, top, width, height, 0);
		}

		public static NImage FromData(NPixelFormat pixelFormat, long stride, uint srcWidth, uint srcHeight, long srcStride, NBuffer srcPixels, uint left, uint top, uint width, uint height, uint flags)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");

			HNObject hImage;
			// Passes the source buffer's size and stride, together with the left, top, width and
			// height of the part, to NImageCreateFromDataPartExN. This method does no bounds
			// arithmetic of its own.
			NResult.Check(NImageCreateFromDataPartExN(pixelFormat, (UIntPtr)checked((ulong)stride), srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), srcPixels.SafeHandle, left, top, width, height, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Planar counterpart of the part overload. srcPlanes is marshalled through a temporary
		/// NObjectArray, srcLeft and srcTop choose the origin, and srcPlanes gets no managed null
		/// check.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, long stride, uint srcWidth, uint srcHeight, long srcStride, NBuffer[] srcPlanes, uint srcLeft, uint srcTop, uint width, uint height, uint flags)
		{
			using (NObjectArray<NBuffer> arSrcPlanes = new NObjectArray<NBuffer>(srcPlanes))
			{
				HNObject hImage;
				NResult.Check(NImageCreateFromDataPlanesPartN(pixelFormat, (UIntPtr)checked((ulong)stride), srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), arSrcPlanes.Ptr, arSrcPlanes.Length, srcLeft, srcTop, width, height, flags, out hImage));
				try
				{
					return FromHandle<NImage>(hImage);
				}
				catch
				{
					hImage.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Forwards with flags 0 after widening the int stride.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, int stride, NImage srcImage)
		{
			return FromImage(pixelFormat, stride, srcImage, 0);
		}

		public static NImage FromImage(NPixelFormat pixelFormat, long stride, NImage srcImage, uint flags)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");

			HNObject hImage;
			// Width and height are not parameters here: NImageCreateFromImageEx2 receives only the
			// pixel format, stride, source handle and flags.
			NResult.Check(NImageCreateFromImageEx2(pixelFormat, (UIntPtr)checked((ulong)stride), srcImage.SafeHandle, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Part variant that forwards with flags 0.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, int stride, NImage srcImage, uint left, uint top, uint width, uint height)
		{
			return FromImage(pixelFormat, stride, srcImage, left, top, width, height, 0);
		}

		public static NImage FromImage(NPixelFormat pixelFormat, long stride, NImage srcImage, uint left, uint top, uint width, uint height, uint flags)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");

			HNObject hImage;
			NResult.Check(NImageCreateFromImagePartEx2(pixelFormat, (UIntPtr)checked((ulong)stride), srcImage.SafeHandle, left, top, width, height, flags, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Passes a null format and flags 0. The null format goes through ToHandle in the full
		/// overload, so a null NImageFormat is an accepted input there.
		/// </summary>
		public static NImage FromFile(string fileName)
		{
			return FromFile(fileName, null, 0);
		}

		public static NImage FromFile(string fileName, NImageFormat imageFormat)
		{
			return FromFile(fileName, imageFormat, 0);
		}

		public static NImage FromFile(string fileName, NImageFormat imageFormat, uint flags)
		{
			// NStringWrapper turns fileName into a native string handle for this call only. The
			// using disposes it after the image handle has been wrapped or released.
			using (NStringWrapper hFileName = new NStringWrapper(fileName))
			{
				HNObject hImage;
				// IntPtr.Zero is passed for the info pointer, so no info is requested and none is
				// returned to the caller.
				NResult.Check(NImageCreateFromFileExN(hFileName, ToHandle(imageFormat), flags, IntPtr.Zero, out hImage));
				try
				{
					return FromHandle<NImage>(hImage);
				}
				catch
				{
					hImage.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Forwards with a null format.
		/// </summary>
		public static NImage FromMemory(byte[] buffer)
		{
			return FromMemory(buffer, null);
		}

		/// <summary>
		/// Unlike the NBuffer overloads, there is no null check here: a null buffer is sent with
		/// size 0. Flags are fixed at 0, and no overload changes them.
		/// </summary>
		public static NImage FromMemory(byte[] buffer, NImageFormat format)
		{
			HNObject hImage;
			// The size is buffer.Length cast to uint, e.g. a 1,048,576-byte array passes UIntPtr
			// 1048576. Both trailing pointers are IntPtr.Zero, so neither pSize nor pHInfo is
			// filled in.
			NResult.Check(NImageCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), ToHandle(format), 0, IntPtr.Zero, IntPtr.Zero, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Forwards with a null format and flags 0.
		/// </summary>
		public static NImage FromMemory(NBuffer buffer)
		{
			return FromMemory(buffer, null, 0);
		}

		public static NImage FromMemory(NBuffer buffer, NImageFormat imageFormat)
		{
			return FromMemory(buffer, imageFormat, 0);
		}

		public static NImage FromMemory(NBuffer buffer, NImageFormat imageFormat, uint flags)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			HNObject hImage;
			// buffer must be non-null here; as in the byte[] overload, the size and info pointers
			// are both zero.
			NResult.Check(NImageCreateFromMemoryN(buffer.SafeHandle, ToHandle(imageFormat), flags, IntPtr.Zero, IntPtr.Zero, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		public static NImage FromStream(NStream stream)
		{
			return FromStream(stream, null, 0);
		}

		public static NImage FromStream(NStream stream, NImageFormat imageFormat)
		{
			return FromStream(stream, imageFormat, 0);
		}

		/// <summary>
		/// Loads through the NStream handle passed to NImageCreateFromStream with a zero info
		/// pointer. This code neither disposes nor repositions the stream.
		/// </summary>
		public static NImage FromStream(NStream stream, NImageFormat imageFormat, uint flags)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			HNObject hImage;
			NResult.Check(NImageCreateFromStream(stream.SafeHandle, ToHandle(imageFormat), flags, IntPtr.Zero, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns the native subtype list as a managed uint[].
		/// </summary>
		public static uint[] GetSupportedVideoSubtypes()
		{
			IntPtr arValues;
			int valueCount;
			// The native call returns a pointer and a count that this method treats as its own to
			// release. Ownership moves to the ValueTypeArray once that object is constructed.
			NResult.Check(NImageGetSupportedVideoSubtypes(out arValues, out valueCount));
			try
			{
				using (ValueTypeArray<uint> values = new ValueTypeArray<uint>(arValues, valueCount))
				{
					// Zeroing the locals after the wrapper takes the pointer means the finally
					// block frees the native array itself only when the ValueTypeArray constructor
					// threw before taking it. Otherwise the using disposes the wrapper after
					// ToArray.
					arValues = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			finally
			{
				NCore.Free(arValues);
			}
		}

		/// <summary>
		/// A pure query with no managed validation: any uint value is passed to
		/// NImageIsVideoSubtypeSupported, and the bool comes back through the out parameter.
		/// </summary>
		public static bool IsVideoSubtypeSupported(uint value)
		{
			bool result;
			NResult.Check(NImageIsVideoSubtypeSupported(value, out result));
			return result;
		}

		/// <summary>
		/// Throws for a null format before asking NImageIsVideoFormatSupported.
		/// </summary>
		public static bool IsVideoFormatSupported(NVideoFormat format)
		{
			if (format == null)
				throw new ArgumentNullException("format");

			bool result;
			NResult.Check(NImageIsVideoFormatSupported(format.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// Both format and sample are required. The result wraps the handle that
		/// NImageCreateFromVideoSampleN produces from the format and sample handles.
		/// </summary>
		public static NImage FromVideoSample(NVideoFormat format, NBuffer sample)
		{
			if (format == null)
				throw new ArgumentNullException("format");

			if (sample == null)
				throw new ArgumentNullException("sample");

			HNObject hImage;
			NResult.Check(NImageCreateFromVideoSampleN(format.SafeHandle, sample.SafeHandle, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Byte-array variant. format is required but sample is not checked, so a null sample is
		/// sent with size 0; otherwise the size is sample.Length cast to uint.
		/// </summary>
		public static NImage FromVideoSample(NVideoFormat format, byte[] sample)
		{
			if (format == null)
				throw new ArgumentNullException("format");

			HNObject hImage;
			NResult.Check(NImageCreateFromVideoSample(format.SafeHandle, sample, new UIntPtr((uint)(sample == null ? 0 : sample.Length)), out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Full conversion copy between two planar layouts described only by parameters, with
		/// min/max value arrays and a palette on each side. Nothing here is tied to an NImage
		/// instance.
		/// </summary>
		public static void Copy(NPixelFormat srcPixelFormat, Array srcMinValue, Array srcMaxValue, NBuffer srcPalette, int srcPaletteLength, uint srcWidth, uint srcHeight, long srcStride, NBuffer[] srcPlanes, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, Array dstMinValue, Array dstMaxValue, NBuffer dstPalette, int dstPaletteLength, uint dstWidth, uint dstHeight, long dstStride, NBuffer[] dstPlanes, uint dstLeft, uint dstTop, uint width, uint height, uint flags)
		{
			// Each Array of min or max values is wrapped as an NArray and each plane list as an
			// NObjectArray. All six wrappers stay alive across the single native call and are
			// disposed afterwards in reverse order of creation.
			using (NArray arDstMinValue = NArray.FromArray(dstMinValue))
			using (NArray arDstMaxValue = NArray.FromArray(dstMaxValue))
			using (NArray arSrcMinValue = NArray.FromArray(srcMinValue))
			using (NArray arSrcMaxValue = NArray.FromArray(srcMaxValue))
			using (NObjectArray<NBuffer> arSrcPlanes = new NObjectArray<NBuffer>(srcPlanes))
			using (NObjectArray<NBuffer> arDstPlanes = new NObjectArray<NBuffer>(dstPlanes))
			{
				// Palettes go in as buffer handles with explicit lengths. Both strides pass
				// through the same checked non-negative conversion that the factories use.
				NResult.Check(NImageCopyDataPlanesExN(srcPixelFormat, ToHandle(arSrcMinValue), ToHandle(arSrcMaxValue), ToHandle(srcPalette), srcPaletteLength, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), arSrcPlanes.Ptr, arSrcPlanes.Length, srcLeft, srcTop, dstPixelFormat, ToHandle(arDstMinValue), ToHandle(arDstMaxValue), ToHandle(dstPalette), dstPaletteLength, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), arDstPlanes.Ptr, arDstPlanes.Length, dstLeft, dstTop, width, height, flags));
			}
		}

		/// <summary>
		/// Same planar copy without min/max values or palettes, so only the two plane arrays need
		/// temporary wrappers.
		/// </summary>
		public static void Copy(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, long srcStride, NBuffer[] srcPlanes, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, long dstStride, NBuffer[] dstPlanes, uint dstLeft, uint dstTop, uint width, uint height, uint flags)
		{
			using (NObjectArray<NBuffer> arSrcPlanes = new NObjectArray<NBuffer>(srcPlanes))
			using (NObjectArray<NBuffer> arDstPlanes = new NObjectArray<NBuffer>(dstPlanes))
			{
				NResult.Check(NImageCopyDataPlanesN(srcPixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), arSrcPlanes.Ptr, arSrcPlanes.Length, srcLeft, srcTop, dstPixelFormat, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), arDstPlanes.Ptr, arDstPlanes.Length, dstLeft, dstTop, width, height, flags));
			}
		}

		/// <summary>
		/// Single-buffer copy. Both buffers are null-checked before NImageCopyDataN, and the source
		/// and destination blocks share one width and height.
		/// </summary>
		public static void Copy(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, long srcStride, NBuffer srcPixels, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, long dstStride, NBuffer dstPixels, uint dstLeft, uint dstTop, uint width, uint height, uint flags)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");

			if (dstPixels == null)
				throw new ArgumentNullException("dstPixels");

			NResult.Check(NImageCopyDataN(srcPixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), srcPixels.SafeHandle, srcLeft, srcTop, dstPixelFormat, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), dstPixels.SafeHandle, dstLeft, dstTop, width, height, flags));
		}

		/// <summary>
		/// Forwards with flags 0; the int strides widen to long.
		/// </summary>
		public static void Copy(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, int srcStride, NBuffer srcPixels, uint srcLeft, uint srcTop, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, int dstStride, NBuffer dstPixels, uint dstLeft, uint dstTop, uint width, uint height)
		{
			Copy(srcPixelFormat, srcWidth, srcHeight, srcStride, srcPixels, srcLeft, srcTop, dstPixelFormat, dstWidth, dstHeight, dstStride, dstPixels, dstLeft, dstTop, width, height, 0);
		}

		/// <summary>
		/// Copies the left, top, width, height region of srcImage into dstImage at dstLeft, dstTop.
		/// The native NImageCopy takes no format or flags arguments.
		/// </summary>
		public static void Copy(NImage srcImage, uint left, uint top, uint width, uint height, NImage dstImage, uint dstLeft, uint dstTop)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");

			if (dstImage == null)
				throw new ArgumentNullException("dstImage");

			NResult.Check(NImageCopy(srcImage.SafeHandle, left, top, width, height, dstImage.SafeHandle, dstLeft, dstTop));
		}

		#endregion

		#region Internal constructors

		/// <summary>
		/// Internal, so images are constructed from handles only within this assembly, such as by
		/// the NTypeMap factory. The base constructor takes the handle first, and then the plane
		/// and palette views are bound to this instance.
		/// </summary>
		internal NImage(HNObject handle)
			: base(handle)
		{
			_planes = new PlaneCollection(this);
			_palette = new ImagePalette(this);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Forwards with flags 0.
		/// </summary>
		public void CopyFrom(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, int srcStride, NBuffer srcPixels, uint left, uint top)
		{
			CopyFrom(srcPixelFormat, srcWidth, srcHeight, srcStride, srcPixels, left, top, 0);
		}

		public void CopyFrom(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, long srcStride, NBuffer srcPixels, uint left, uint top, uint flags)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");

			// Copies from a whole source buffer into this image at left, top. srcWidth and
			// srcHeight give the source size, and no separate copy width or height is passed.
			NResult.Check(NImageCopyFromDataN(SafeHandle, srcPixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), srcPixels.SafeHandle, left, top, flags));
		}

		/// <summary>
		/// Part variant: srcLeft and srcTop pick the origin in the source buffer, left and top the
		/// origin in this image, and width and height the size of the copied block.
		/// </summary>
		public void CopyFrom(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, long srcStride, NBuffer srcPixels, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");

			NResult.Check(NImageCopyFromDataPartN(SafeHandle, srcPixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), srcPixels.SafeHandle, srcLeft, srcTop, left, top, width, height, flags));
		}

		/// <summary>
		/// Planar variant of the part copy. srcPlanes is not null-checked in managed code and is
		/// marshalled through a temporary NObjectArray.
		/// </summary>
		public void CopyFrom(NPixelFormat srcPixelFormat, uint srcWidth, uint srcHeight, long srcStride, NBuffer[] srcPlanes, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags)
		{
			using (NObjectArray<NBuffer> arSrcPlanes = new NObjectArray<NBuffer>(srcPlanes))
			{
				NResult.Check(NImageCopyFromDataPlanesPartN(SafeHandle, srcPixelFormat, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), arSrcPlanes.Ptr, arSrcPlanes.Length, srcLeft, srcTop, left, top, width, height, flags));
			}
		}

		/// <summary>
		/// Adds source min/max value arrays and a source palette with an explicit length to the
		/// planar part copy. The min and max values go through NArray wrappers that are disposed
		/// after the call.
		/// </summary>
		public void CopyFrom(NPixelFormat srcPixelFormat, Array srcMinValue, Array srcMaxValue, NBuffer srcPalette, int srcPaletteLength, uint srcWidth, uint srcHeight, long srcStride, NBuffer[] srcPlanes, uint srcLeft, uint srcTop, uint left, uint top, uint width, uint height, uint flags)
		{
			using (NArray arSrcMinValue = NArray.FromArray(srcMinValue))
			using (NArray arSrcMaxValue = NArray.FromArray(srcMaxValue))
			using (NObjectArray<NBuffer> arSrcPlanes = new NObjectArray<NBuffer>(srcPlanes))
			{
				NResult.Check(NImageCopyFromDataPlanesPartExN(SafeHandle, srcPixelFormat, ToHandle(arSrcMinValue), ToHandle(arSrcMaxValue), ToHandle(srcPalette), srcPaletteLength, srcWidth, srcHeight, (UIntPtr)checked((ulong)srcStride), arSrcPlanes.Ptr, arSrcPlanes.Length, srcLeft, srcTop, left, top, width, height, flags));
			}
		}

		/// <summary>
		/// Takes the planes in Y, Cr, Cb order, while NImageCopyFromYCbCrDataN expects Y, Cb, Cr.
		/// The call below maps them by name, so swapping argument positions at a call site would
		/// swap the two chroma planes.
		/// </summary>
		public void CopyFromYCbCrData(NBuffer planeY, int rowStrideY, int pixelStrideY, NBuffer planeCr, int rowStrideCr, int pixelStrideCr, NBuffer planeCb, int rowStrideCb, int pixelStrideCb)
		{
			if (planeY == null)
				throw new ArgumentNullException(nameof(planeY));
			if (planeCb == null)
				throw new ArgumentNullException(nameof(planeCb));
			if (planeCr == null)
				throw new ArgumentNullException(nameof(planeCr));

			// Each plane has its own row stride and pixel stride. Both are passed as int without
			// sign checks, unlike the UIntPtr strides of the other copy methods.
			NResult.Check(NImageCopyFromYCbCrDataN(SafeHandle, ToHandle(planeY), rowStrideY, pixelStrideY, ToHandle(planeCb), rowStrideCb, pixelStrideCb, ToHandle(planeCr), rowStrideCr, pixelStrideCr));
		}

		/// <summary>
		/// Forwards with flags 0.
		/// </summary>
		public void CopyTo(NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, int dstStride, NBuffer dstPixels, uint dstLeft, uint dstTop)
		{
			CopyTo(dstPixelFormat, dstWidth, dstHeight, dstStride, dstPixels, dstLeft, dstTop, 0);
		}

		public void CopyTo(NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, long dstStride, NBuffer dstPixels, uint dstLeft, uint dstTop, uint flags)
		{
			if (dstPixels == null)
				throw new ArgumentNullException("dstPixels");

			// Copies this whole image into dstPixels at dstLeft, dstTop, in a destination
			// described by dstWidth, dstHeight and dstStride.
			NResult.Check(NImageCopyToDataN(SafeHandle, dstPixelFormat, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), dstPixels.SafeHandle, dstLeft, dstTop, flags));
		}

		/// <summary>
		/// Part variant: left and top select the origin in this image, and width and height give
		/// the block copied to dstLeft, dstTop.
		/// </summary>
		public void CopyTo(uint left, uint top, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, long dstStride, NBuffer dstPixels, uint dstLeft, uint dstTop,uint width, uint height, uint flags)
		{
			if (dstPixels == null)
				throw new ArgumentNullException("dstPixels");

			NResult.Check(NImageCopyToDataPartN(SafeHandle, left, top, dstPixelFormat, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), dstPixels.SafeHandle, dstLeft, dstTop, width, height, flags));
		}

		/// <summary>
		/// Planar destination variant. dstPlanes is marshalled through a temporary NObjectArray and
		/// is not null-checked here.
		/// </summary>
		public void CopyTo(uint left, uint top, NPixelFormat dstPixelFormat, uint dstWidth, uint dstHeight, long dstStride, NBuffer[] dstPlanes, uint dstLeft, uint dstTop, uint width, uint height, uint flags)
		{
			using (NObjectArray<NBuffer> arDstPlanes = new NObjectArray<NBuffer>(dstPlanes))
			{
				NResult.Check(NImageCopyToDataPlanesPartN(SafeHandle, left, top, dstPixelFormat, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), arDstPlanes.Ptr, arDstPlanes.Length, dstLeft, dstTop, width, height, flags));
			}
		}

		/// <summary>
		/// Planar destination variant that also takes destination min/max arrays and a palette with
		/// an explicit length. Its temporary NArray and NObjectArray wrappers are disposed after
		/// the native call.
		/// </summary>
		public void CopyTo(uint left, uint top, NPixelFormat dstPixelFormat, Array dstMinValue, Array dstMaxValue, NBuffer dstPalette, int dstPaletteLength, uint dstWidth, uint dstHeight, long dstStride, NBuffer[] dstPlanes, uint dstLeft, uint dstTop, uint width, uint height, uint flags)
		{
			using (NArray arDstMinValue = NArray.FromArray(dstMinValue))
			using (NArray arDstMaxValue = NArray.FromArray(dstMaxValue))
			using (NObjectArray<NBuffer> arDstPlanes = new NObjectArray<NBuffer>(dstPlanes))
			{
				NResult.Check(NImageCopyToDataPlanesPartExN(SafeHandle, left, top, dstPixelFormat, ToHandle(arDstMinValue), ToHandle(arDstMaxValue), ToHandle(dstPalette), dstPaletteLength, dstWidth, dstHeight, (UIntPtr)checked((ulong)dstStride), arDstPlanes.Ptr, arDstPlanes.Length, dstLeft, dstTop, width, height, flags));
			}
		}

		public void CopyTo(NImage dstImage, uint dstLeft,  uint dstTop)
		{
			if (dstImage == null)
				throw new ArgumentNullException("dstImage");

			// Copies this whole image into dstImage at dstLeft, dstTop; NImageCopyTo receives no
			// width or height.
			NResult.Check(NImageCopyTo(SafeHandle, dstImage.SafeHandle, dstLeft, dstTop));
		}

		/// <summary>
		/// paletteLength is filled by the native call along with the returned buffer. The min/max
		/// arrays are wrapped as NArray for this call only.
		/// </summary>
		public NBuffer ExportPalette(NPixelFormat dstPixelFormat, Array dstMinValue, Array dstMaxValue, uint flags, out int paletteLength)
		{
			using (NArray arDstMinValue = NArray.FromArray(dstMinValue))
			using (NArray arDstMaxValue = NArray.FromArray(dstMaxValue))
			{
				HNObject hPalette;
				NResult.Check(NImageExportPalette(SafeHandle, dstPixelFormat, ToHandle(arDstMinValue), ToHandle(arDstMaxValue), flags, out paletteLength, out hPalette));
				try
				{
					// The palette buffer handle gets the same dispose-on-failure treatment as the
					// image factories.
					return FromHandle<NBuffer>(hPalette);
				}
				catch
				{
					hPalette.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Forwards with no format, no info and flags 0. Both go through ToHandle in the full
		/// overload, which receives null in this case.
		/// </summary>
		public void Save(string fileName)
		{
			Save(fileName, null, null, 0);
		}

		public void Save(string fileName, NImageFormat imageFormat)
		{
			Save(fileName, imageFormat, null, 0);
		}

		public void Save(string fileName, NImageInfo info)
		{
			Save(fileName, null, info, 0);
		}

		public void Save(string fileName, NImageFormat imageFormat, NImageInfo info, uint flags)
		{
			// The temporary native string for fileName lives only across NImageSaveToFileExN.
			using (NStringWrapper hFileName = new NStringWrapper(fileName))
			{
				NResult.Check(NImageSaveToFileExN(SafeHandle, hFileName, ToHandle(imageFormat), ToHandle(info), flags));
			}
		}

		/// <summary>
		/// Saves to a new NBuffer with the given format, no info and flags 0.
		/// </summary>
		public NBuffer Save(NImageFormat imageFormat)
		{
			return Save(imageFormat, null, 0);
		}

		/// <summary>
		/// Saves to a new NBuffer with no format, the given info and flags 0.
		/// </summary>
		public NBuffer Save(NImageInfo info)
		{
			return Save(null, info, 0);
		}

		public NBuffer Save(NImageFormat imageFormat, NImageInfo info, uint flags)
		{
			HNObject hBuffer;
			// The buffer comes back as a new handle through the out parameter. It is wrapped with
			// FromHandle and disposed on failure like any created handle.
			NResult.Check(NImageSaveToMemoryN(SafeHandle, ToHandle(imageFormat), ToHandle(info), flags, out hBuffer));
			try
			{
				return FromHandle<NBuffer>(hBuffer);
			}
			catch
			{
				hBuffer.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The stream overloads forward with either a null info or a null format, and flags 0.
		/// </summary>
		public void Save(NStream stream, NImageFormat imageFormat)
		{
			Save(stream, imageFormat, null, 0);
		}

		public void Save(NStream stream, NImageInfo info)
		{
			Save(stream, null, info, 0);
		}

		public void Save(NStream stream, NImageFormat imageFormat, NImageInfo info, uint flags)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			// Only stream is null-checked. The native call writes through the stream handle, and
			// this code neither flushes nor disposes it.
			NResult.Check(NImageSaveToStream(SafeHandle, stream.SafeHandle, ToHandle(imageFormat), ToHandle(info), flags));
		}

		/// <summary>
		/// FlipHorizontally, FlipVertically and FlipDiagonally act on this image's own handle and
		/// return nothing. RotateFlip and Crop instead return a new NImage built from a result
		/// handle.
		/// </summary>
		public void FlipHorizontally()
		{
			NResult.Check(NImageFlipHorizontally(SafeHandle));
		}

		public void FlipVertically()
		{
			NResult.Check(NImageFlipVertically(SafeHandle));
		}

		public void FlipDiagonally()
		{
			NResult.Check(NImageFlipDiagonally(SafeHandle));
		}

		/// <summary>
		/// Converts the image to a new System.Drawing bitmap (see GdiExtensions.WriteTo).
		/// </summary>
		public System.Drawing.Bitmap ToBitmap()
		{
			return this.WriteTo(null);
		}

		/// <summary>
		/// A GDI bitmap handle of a new bitmap holding this image; the caller frees it.
		/// </summary>
		public IntPtr ToHBitmap()
		{
			IntPtr hBitmap;
			// The returned value is a raw IntPtr with no SafeHandle or finalizer around it.
			NResult.Check(NImageToHBitmap(SafeHandle, out hBitmap));
			return hBitmap;
		}

		public static NImage FromBitmap(System.Drawing.Bitmap bitmap)
		{
			// Delegates entirely to GdiExtensions.FromBitmap, with no null check on bitmap here.
			return GdiExtensions.FromBitmap(bitmap);
		}

		/// <summary>
		/// The handle stays the caller's; the pixels are copied into a new image.
		/// </summary>
		public static NImage FromHBitmap(IntPtr hBitmap)
		{
			// Image.FromHbitmap builds a System.Drawing.Bitmap from the handle. The using disposes
			// that temporary Bitmap as soon as FromBitmap has returned.
			using (System.Drawing.Bitmap bitmap = System.Drawing.Image.FromHbitmap(hBitmap))
			{
				return FromBitmap(bitmap);
			}
		}

		public NImage RotateFlip(NImageRotateFlipType rotateFlipType)
		{
			HNObject hImage;
			// Returns the image built from NImageRotateFlip's result handle; the handle is
			// disposed if wrapping it fails.
			NResult.Check(NImageRotateFlip(SafeHandle, rotateFlipType, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		public NImage Crop(uint left, uint top, uint width, uint height)
		{
			HNObject hImage;
			// The crop rectangle is passed unchecked to NImageCrop, and the result is a separate
			// NImage wrapping the returned handle.
			NResult.Check(NImageCrop(SafeHandle, left, top, width, height, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns one pixel as a managed Array whose element type and length follow the NArray
		/// that the native call returns.
		/// </summary>
		public Array GetPixel(uint x, uint y)
		{
			HNObject hValue;
			NResult.Check(NImageGetPixel(SafeHandle, x, y, out hValue));
			try
			{
				// The NArray wrapper takes over hValue, and the using disposes it once ToArray has
				// produced the Array returned to the caller.
				using (NArray value = FromHandle<NArray>(hValue))
				{
					return value.ToArray();
				}
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Wraps value as an NArray only for the duration of NImageSetPixel. x and y are not
		/// range-checked here.
		/// </summary>
		public void SetPixel(uint x, uint y, Array value)
		{
			using (NArray valueArray = NArray.FromArray(value))
			{
				NResult.Check(NImageSetPixel(SafeHandle, x, y, ToHandle(valueArray)));
			}
		}

		/// <summary>
		/// Reads an int through NImageGetIndex at x, y; SetIndex writes through the matching native
		/// setter.
		/// </summary>
		public int GetIndex(uint x, uint y)
		{
			int value;
			NResult.Check(NImageGetIndex(SafeHandle, x, y, out value));
			return value;
		}

		public void SetIndex(uint x, uint y, int value)
		{
			NResult.Check(NImageSetIndex(SafeHandle, x, y, value));
		}

		public NBuffer GetPixels()
		{
			HNObject hValue;
			NResult.Check(NImageGetPixelsN(SafeHandle, out hValue));
			try
			{
				// Uses the two-argument FromHandle form, as Info and Palette.GetEntries do, unlike
				// the factories, which call FromHandle with the handle alone.
				return FromHandle<NBuffer>(hValue, true);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		#endregion

		#region Public properties

		public NPixelFormat PixelFormat
		{
			get
			{
				NPixelFormat value;
				// Each read calls NImageGetPixelFormat; the value is not cached.
				NResult.Check(NImageGetPixelFormat(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// The getter and setter convert between a managed Array and a temporary NArray, and each
		/// read produces a new Array.
		/// </summary>
		public Array MinValue
		{
			get
			{
				HNObject hValue;
				NResult.Check(NImageGetMinValue(SafeHandle, out hValue));
				try
				{
					using (NArray value = FromHandle<NArray>(hValue))
					{
						return value.ToArray();
					}
				}
				catch
				{
					// Unlike the other catch blocks, this one disposes hValue only when it is not
					// null.
					if (hValue != null) hValue.Dispose();
					throw;
				}
			}
			set
			{
				// The temporary NArray lives only until NImageSetMinValue returns.
				using (NArray minValue = NArray.FromArray(value))
				{
					NResult.Check(NImageSetMinValue(SafeHandle, ToHandle(minValue)));
				}
			}
		}

		/// <summary>
		/// Mirrors MinValue, using NImageGetMaxValue and NImageSetMaxValue.
		/// </summary>
		public Array MaxValue
		{
			get
			{
				HNObject hValue;
				NResult.Check(NImageGetMaxValue(SafeHandle, out hValue));
				try
				{
					using (NArray value = FromHandle<NArray>(hValue))
					{
						return value.ToArray();
					}
				}
				catch
				{
					if (hValue != null) hValue.Dispose();
					throw;
				}
			}
			set
			{
				using (NArray maxValue = NArray.FromArray(value))
				{
					NResult.Check(NImageSetMaxValue(SafeHandle, ToHandle(maxValue)));
				}
			}
		}

		public PlaneCollection Planes
		{
			get
			{
				// Returns the collection created in the constructor rather than a new one.
				return _planes;
			}
		}

		public ImagePalette Palette
		{
			get
			{
				// Returns the palette view created in the constructor.
				return _palette;
			}
		}

		/// <summary>
		/// Width and Height each cost one native call per read, so loops that use them repeatedly
		/// can read them into locals first.
		/// </summary>
		public uint Width
		{
			get
			{
				uint value;
				NResult.Check(NImageGetWidth(SafeHandle, out value));
				return value;
			}
		}

		public uint Height
		{
			get
			{
				uint value;
				NResult.Check(NImageGetHeight(SafeHandle, out value));
				return value;
			}
		}

		public int Stride
		{
			// The native UIntPtr is narrowed through uint to int in a checked context. A stride of
			// 3,000,000,000 therefore throws OverflowException here, while LongStride returns
			// 3000000000.
			get { return checked((int)(uint)NativeStride); }
		}

		public long LongStride
		{
			// Suits strides above int.MaxValue, since the checked ulong-to-long conversion fails
			// only above long.MaxValue.
			get { return checked((long)(ulong)NativeStride); }
		}

		/// <summary>
		/// The raw stride value, read through NImageGetStride on every access; Stride and
		/// LongStride are both derived from it.
		/// </summary>
		public UIntPtr NativeStride
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetStride(SafeHandle, out value));
				return value;
			}
		}

		public int PlaneSize
		{
			// Applies the same checked narrowing as Stride to NativePlaneSize. Values of 2^31 or
			// more throw OverflowException, so LongPlaneSize suits large planes.
			get { return checked((int)(uint)NativePlaneSize); }
		}

		public long LongPlaneSize
		{
			get { return (checked((long)(ulong)NativePlaneSize)); }
		}

		public UIntPtr NativePlaneSize
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetPlaneSize(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// ImageSize, LongImageSize and NativeImageSize follow the same three-way pattern as
		/// Stride, over NImageGetImageSize.
		/// </summary>
		public int ImageSize
		{
			get { return checked((int)(uint)NativeImageSize); }
		}

		public long LongImageSize
		{
			get { return checked((long)(ulong)NativeImageSize); }
		}

		public UIntPtr NativeImageSize
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetImageSize(SafeHandle, out value));
				return value;
			}
		}

		public float HorzResolution
		{
			get
			{
				float value;
				NResult.Check(NImageGetHorzResolution(SafeHandle, out value));
				return value;
			}
			// No managed range check: any float, including zero or a negative value, is handed to
			// NImageSetHorzResolution.
			set
			{
				NResult.Check(NImageSetHorzResolution(SafeHandle, value));
			}
		}

		/// <summary>
		/// Same pattern as HorzResolution, over the vertical native getter and setter.
		/// </summary>
		public float VertResolution
		{
			get
			{
				float value;
				NResult.Check(NImageGetVertResolution(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NImageSetVertResolution(SafeHandle, value));
			}
		}

		/// <summary>
		/// A plain bool round trip to the native object, read fresh on each get.
		/// </summary>
		public bool ResolutionIsAspectRatio
		{
			get
			{
				bool value;
				NResult.Check(NImageGetResolutionIsAspectRatio(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NImageSetResolutionIsAspectRatio(SafeHandle, value));
			}
		}

		public NImageInfo Info
		{
			get
			{
				HNObject hValue;
				NResult.Check(NImageGetInfo(SafeHandle, out hValue));
				try
				{
					// Wraps the info handle with the two-argument FromHandle form; a failed wrap
					// disposes the handle.
					return FromHandle<NImageInfo>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		#endregion

		/// <summary>
		/// Read-only view over this image's planes. It supplies the
		/// NObjectReadOnlyCollection&lt;NBuffer&gt; base with three overrides, each calling a
		/// native plane function on the handle it is given.
		/// </summary>
		public sealed class PlaneCollection : NObjectReadOnlyCollection<NBuffer>
		{
			#region Private static methods

			//NImageGetPlaneCount
			[DllImport("NMedia")]
			private static extern int NImageGetPlaneCount(HNObject hImage, out int value);

			//NImageGetPlane
			[DllImport("NMedia")]
			private static extern int NImageGetPlane(HNObject hImage, int index, out HNObject hValue);

			//NImageGetPlanes
			[DllImport("NMedia")]
			private static extern int NImageGetPlanes(HNObject hImage, IntPtr arhValues, int valuesLength);

			#endregion

			#region Internal constructors

			/// <summary>
			/// Passes the owning image to the base; the collection keeps no plane list of its own
			/// in this code.
			/// </summary>
			internal PlaneCollection(NImage owner)
				: base(owner)
			{

			}
			#endregion

			#region Protected methods

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				// Fetches one plane handle by index through NImageGetPlane and returns the raw
				// status rather than checking it here.
				return NImageGetPlane(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				// Bulk fetch: NImageGetPlanes fills arValues, a native array with valuesLength
				// handle slots.
				return NImageGetPlanes(handle, arValues, valuesLength);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count comes from NImageGetPlaneCount on every call.
				return NImageGetPlaneCount(handle, out value);
			}

			protected override bool SupportsGetAll
			{
				// Returning true declares that the bulk GetAllNative path is implemented.
				get { return true; }
			}
			#endregion
		}

		/// <summary>
		/// Fixed-size indexed view of the image palette. Entries can be read and replaced one at a
		/// time, or exchanged all at once through GetEntries and SetEntries, while the add, insert,
		/// remove, clear and capacity overrides all throw NotSupportedException.
		/// </summary>
		public sealed class ImagePalette : ArrayCollection
		{
			#region Private static methods

			// NImageGetPaletteLength
			[DllImport("NMedia")]
			private static extern int NImageGetPaletteLength(HNObject hImage, out int value);

			// NImageGetPaletteSize
			[DllImport("NMedia")]
			private static extern int NImageGetPaletteSize(HNObject hImage, out UIntPtr value);

			// NImageGetPaletteEntry
			[DllImport("NMedia")]
			private static extern int NImageGetPaletteEntry(HNObject hImage, int index, out HNObject hValue);

			// NImageSetPaletteEntry
			[DllImport("NMedia")]
			private static extern int NImageSetPaletteEntry(HNObject hImage, int index, HNObject hValue);

			// NImageGetPalette
			[DllImport("NMedia")]
			private static extern int NImageGetPalette(HNObject hImage, out HNObject hValue);

			// NImageSetPalette
			[DllImport("NMedia")]
			private static extern int NImageSetPaletteN(HNObject hImage, HNObject hPalette, int paletteLength);
			#endregion

			#region Internal constructors

			/// <summary>
			/// Passes the owning image to the ArrayCollection base.
			/// </summary>
			internal ImagePalette(NImage owner)
				: base(owner)
			{

			}

			#endregion

			#region Protected methods

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				// Reads one entry by index through NImageGetPaletteEntry and returns the status
				// unchecked.
				return NImageGetPaletteEntry(handle, index, out hValue);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				// Replaces one entry in place; this is the only per-entry write the palette
				// supports.
				return NImageSetPaletteEntry(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				// Throws NotSupportedException instead of returning a status, in line with
				// IsFixedSize returning true.
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count is the palette length from NImageGetPaletteLength, which is separate
				// from the size reported by NativeEntriesSize.
				return NImageGetPaletteLength(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				// Capacity can be neither read nor set for a palette; both capacity overrides
				// throw.
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				// Removing or clearing entries is refused in the same way.
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Returns all entries as one NBuffer using the two-argument FromHandle form; the
			/// handle is disposed if wrapping fails.
			/// </summary>
			public NBuffer GetEntries()
			{
				HNObject hValue;
				NResult.Check(NImageGetPalette(_owner.SafeHandle, out hValue));
				try
				{
					return FromHandle<NBuffer>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}

			public void SetEntries(NBuffer value, int length)
			{
				// Replaces the whole palette with length entries from value. value goes through
				// ToHandle without a managed null check, and length is sent as given.
				NResult.Check(NImageSetPaletteN(_owner.SafeHandle, ToHandle(value), length));
			}

			#endregion

			#region Public properties

			protected override bool IsFixedSize
			{
				get
				{
					// Always true, so the collection reports a fixed size.
					return true;
				}
			}

			public int EntriesSize
			{
				// Checked narrowing of NativeEntriesSize to int; a size of 2^31 or more throws
				// OverflowException.
				get { return checked((int)(uint)NativeEntriesSize); }
			}

			public UIntPtr NativeEntriesSize
			{
				get
				{
					UIntPtr value;
					// Queried from NImageGetPaletteSize on the owner's handle on each access, not
					// cached.
					NResult.Check(NImageGetPaletteSize(_owner.SafeHandle, out value));
					return value;
				}
			}
			#endregion
		}
	}
}
