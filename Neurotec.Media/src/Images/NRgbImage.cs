using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// Defines color image. Pixels of the image are represented by tri-stimulus values (or color components)
	/// within standard RGB color space.
	/// </summary>
	[Obsolete("Use NImage instead.")]
	public sealed class NRgbImage : NImage
	{
		/// <summary>
		/// NRgb is listed as a dependent type, unlike the grayscale and monochrome images, because
		/// pixels and limits are NRgb structures.
		/// </summary>
		static NRgbImage()
		{
			NTypeMap.Add(NRgbImageTypeOf, typeof(NRgbImage), (h) => new NRgbImage(h), new Type[] { typeof(NRgb) });
		}

		#region Imports

		[DllImport("NMedia")]
		private static extern int NRgbImageTypeOf(out HNObject hValue);

		#endregion

		#region Public static properties

		/// <summary>
		/// Returns object type.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NRgbImageTypeOf, true);
			}
		}
		#endregion

		#region Private constructors

		private NRgbImage(HNObject handle) : base(handle) { }

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets an image's pixel value.
		/// </summary>
		public NRgb this[UInt32 x, UInt32 y]
		{
			get
			{
				NRgb value;
				NResult.Check(NRgbImageGetPixel(SafeHandle, x, y, out value));
				return value;
			}
			set
			{
				// The value is passed by ref to match the [In]ref import; it is only read by the
				// native side, so the caller's copy is not changed.
				NResult.Check(NRgbImageSetPixel(SafeHandle, x, y, ref value));
			}
		}

		/// <summary>
		/// Gets or sets an image's minimum possible value.
		/// </summary>
		public NRgb MinValue
		{
			get
			{
				NRgb value;
				NResult.Check(NRgbImageGetMinValue(SafeHandle, out value));
				return value;
			}
			set
			{
				// [In]ref passes the struct by reference as input only; a failing result code
				// throws.
				NResult.Check(NRgbImageSetMinValue(SafeHandle, ref value));
			}
		}

		/// <summary>
		/// Gets or sets an image's maximum possible value.
		/// </summary>
		public NRgb MaxValue
		{
			get
			{
				NRgb value;
				NResult.Check(NRgbImageGetMaxValue(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NRgbImageSetMaxValue(SafeHandle, ref value));
			}
		}
		#endregion

		#region Imports

		[DllImport("NMedia")]
		private static extern int NRgbImageGetPixel(HNObject handle, UInt32 x, UInt32 y, out NRgb value);

		/// <summary>
		/// [In] keeps the struct from being marshalled back after the call.
		/// </summary>
		[DllImport("NMedia")]
		private static extern int NRgbImageSetPixel(HNObject handle, UInt32 x, UInt32 y, [In]ref NRgb value);

		[DllImport("NMedia")]
		private static extern int NRgbImageGetMinValue(HNObject hImage, out NRgb value);

		[DllImport("NMedia")]
		private static extern int NRgbImageSetMinValue(HNObject hImage, [In]ref NRgb value);

		[DllImport("NMedia")]
		private static extern int NRgbImageGetMaxValue(HNObject hImage, out NRgb value);

		[DllImport("NMedia")]
		private static extern int NRgbImageSetMaxValue(HNObject hImage, [In]ref NRgb value);
		#endregion
	}
}
