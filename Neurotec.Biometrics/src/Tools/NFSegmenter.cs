/*
 * Wraps native NBiometrics calls that locate finger segments in a grayscale image and cut them out
 * as separate images. The static constructor registers the native type, `NativeType` resolves it,
 * and the two bool properties read and write type-level parameters by id. `Locate` and
 * `CutMultiple` receive native arrays through out pointers and wrap them in `NObjectArray`. Once
 * the wrapper owns the handles, the pointer and count are zeroed, so the cleanup in `finally`
 * applies to the raw handles only when wrapping did not complete.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Interop;
using Neurotec.Images;

namespace Neurotec.Biometrics.Tools
{
	#region NFSegmenter

	[Obsolete("Use NBiometricEngine instead.")]
	public static class NFSegmenter
	{
		public const ushort ParameterRemoveBackground = 10001;
		public const ushort ParameterUseOld = 30001;

		// ==========================================================

		static NFSegmenter()
		{
			// Ties the native type handle to this class and to the managed types it works with,
			// before any member touches `NativeType`.
			NTypeMap.Add(NFSegmenterTypeOf, typeof(NFSegmenter), typeof(NFSegment), typeof(NImage));
		}

		// ==========================================================

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NFSegmenterTypeOf, true); }
		}

		public static bool RemoveBackground
		{
			// The null object and zero arguments address the parameter on the type itself, so the
			// setting is shared by every call through this class.
			get { return NativeType.GetParameter<bool>(null, 0, ParameterRemoveBackground); }
			set { NativeType.SetParameter(null, 0, ParameterRemoveBackground, value); }
		}

		public static bool UseOld
		{
			get { return NativeType.GetParameter<bool>(null, 0, ParameterUseOld); }
			set { NativeType.SetParameter(null, 0, ParameterUseOld, value); }
		}

		#region Methods

		public static NFSegment[] Locate(NGrayscaleImage image, NFPosition position, NFPosition[] missingFingers)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr ptrSegments;
			int count;
			// A null `missingFingers` is sent with a count of zero, so the two-argument overload
			// behaves as if no fingers are missing.
			NResult.Check(NFSegmenterLocateEx(image.SafeHandle, position, missingFingers, missingFingers != null ? missingFingers.Length : 0, out ptrSegments, out count));
			try
			{
				using (NObjectArray<NFSegment> array = new NObjectArray<NFSegment>(ptrSegments, count))
				{
					// From here the array wrapper owns the returned handles; with the pointer
					// cleared, `UnrefArray` in `finally` no longer refers to them after a
					// successful wrap.
					ptrSegments = IntPtr.Zero;
					count = 0;
					return array.ToArray();
				}
			}
			finally
			{
				NObject.UnrefArray(ptrSegments, count);
			}
		}

		public static NFSegment[] Locate(NGrayscaleImage image, NFPosition position)
		{
			return Locate(image, position, null);
		}

		public static NGrayscaleImage CutSingle(NGrayscaleImage image, NFSegment segment)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (segment == null) throw new ArgumentNullException("segment");
			HNObject hImage;
			NResult.Check(NFSegmenterCutSingle(image.SafeHandle, segment.SafeHandle, out hImage));
			try
			{
				return NObject.FromHandle<NGrayscaleImage>(hImage);
			}
			catch
			{
				// If wrapping the handle throws, the handle is released here so it is not leaked,
				// and the exception is rethrown.
				hImage.Dispose();
				throw;
			}
		}

		public static NGrayscaleImage[] CutMultiple(NGrayscaleImage image, NFSegment[] segments)
		{
			if (image == null) throw new ArgumentNullException("image");
			// Packs the managed segments into a native handle array for the call; the `using`
			// block frees that packing after the cut.
			using (NObjectArray<NFSegment> hSegments = new NObjectArray<NFSegment>(segments))
			{
				IntPtr ptrImages;
				NResult.Check(NFSegmenterCutMultiple(image.SafeHandle, hSegments.Ptr, hSegments.Length, out ptrImages));
				// The native call returns no image count, so the result is sized by the segments
				// passed in: one image per segment, for example 4 segments give 4 images.
				int count = hSegments.Length;
				try
				{
					using (NObjectArray<NGrayscaleImage> array = new NObjectArray<NGrayscaleImage>(ptrImages, count))
					{
						ptrImages = IntPtr.Zero;
						count = 0;
						return array.ToArray();
					}
				}
				finally
				{
					NObject.UnrefArray(ptrImages, count);
				}
			}
		}
		#endregion

		#region Native methods

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NFSegmenterTypeOf(out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NFSegmenterLocateEx(HNObject hImage, NFPosition position, NFPosition[] missingFingers, int missingFingerCount, out IntPtr arHSegments, out int pSegmentCount);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NFSegmenterCutSingle(HNObject hImage, HNObject hSegment, out HNObject pHImage);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NFSegmenterCutMultiple(HNObject hImage, IntPtr arhSegments, int segmentCount, out IntPtr arHImages);
		#endregion
	}

	#endregion
}
