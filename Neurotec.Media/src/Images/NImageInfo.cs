using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// Information a file format keeps about an image (read with it or used when saving it); the
	/// format-specific info classes derive from it. Transform is the rotation and flip that the
	/// file asks to apply when the image is shown.
	/// </summary>
	public class NImageInfo : NExpandableObject
	{
		#region Constructors

		/// <summary>
		/// Created by the type map factory, or by a derived info class, from a native handle.
		/// </summary>
		protected NImageInfo(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Static constructor and fields

		[DllImport("NMedia")]
		private static extern int NImageInfoTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageInfoGetTransform(HNObject hInfo, out NImageRotateFlipType value);

		[DllImport("NMedia")]
		private static extern int NImageInfoSetTransform(HNObject hInfo, NImageRotateFlipType value);

		static NImageInfo()
		{
			// Formats without an info class of their own hand back plain NImageInfo objects.
			NTypeMap.Add(NImageInfoTypeOf, typeof(NImageInfo), handle => { return new NImageInfo(handle); }, typeof(NImageRotateFlipType), typeof(PngInfo), typeof(TiffInfo), typeof(WebPInfo));
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Rewrites a transform so that its rotation is None or Rotate90: a half turn equals a
		/// horizontal and a vertical flip together, so 180 and 270 degrees move into the flips.
		/// </summary>
		public static NImageRotateFlipType MinimizeImageRotateFlipTypeRotation(NImageRotateFlipType value)
		{
			NImageRotateFlipType rotateType = GetImageRotateFlipTypeRotateType(value);
			NImageRotateFlipType flipType = GetImageRotateFlipTypeFlipType(value);
			if (rotateType >= NImageRotateFlipType.Rotate180)
			{
				rotateType -= NImageRotateFlipType.Rotate180;
				flipType ^= NImageRotateFlipType.FlipHorizontal | NImageRotateFlipType.FlipVertical;
			}
			return rotateType | flipType;
		}

		/// <summary>
		/// The rotation part alone: None, Rotate90, Rotate180 or Rotate270.
		/// </summary>
		public static NImageRotateFlipType GetImageRotateFlipTypeRotateType(NImageRotateFlipType value)
		{
			return value & NImageRotateFlipType.Rotate270;
		}

		/// <summary>
		/// The flip part alone: None, FlipHorizontal, FlipVertical or both.
		/// </summary>
		public static NImageRotateFlipType GetImageRotateFlipTypeFlipType(NImageRotateFlipType value)
		{
			return value & (NImageRotateFlipType.FlipHorizontal | NImageRotateFlipType.FlipVertical);
		}

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NImageInfoTypeOf, true);
			}
		}

		public NImageRotateFlipType Transform
		{
			get
			{
				NImageRotateFlipType value;
				NResult.Check(NImageInfoGetTransform(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NImageInfoSetTransform(SafeHandle, value));
			}
		}

		#endregion
	}
}
