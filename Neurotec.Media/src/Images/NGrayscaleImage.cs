using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// Defines grayscale image. Each pixel of the image represented by unsigned integer value in range from 0 to 255.
	/// </summary>
	[Obsolete("Use NImage instead.")]
	public sealed class NGrayscaleImage : NImage
	{
		/// <summary>
		/// Registers the native type with a factory so native handles of this type are wrapped as
		/// NGrayscaleImage; no extra dependent types are passed.
		/// </summary>
		static NGrayscaleImage()
		{
			NTypeMap.Add(NGrayscaleImageTypeOf, typeof(NGrayscaleImage), (h) => new NGrayscaleImage(h), new Type[0]);
		}

		#region Imports

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageTypeOf(out HNObject hValue);

		#endregion

		#region Public static properties

		/// <summary>
		/// Returns object type.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// The true argument is passed to GetObject as shown; the type handle comes from
				// NGrayscaleImageTypeOf.
				return NObject.GetObject<NType>(NGrayscaleImageTypeOf, true);
			}
		}
		#endregion

		#region Private constructors

		/// <summary>
		/// Private so instances come only from the factory registered in the static constructor.
		/// </summary>
		private NGrayscaleImage(HNObject handle) : base(handle) { }

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets an image's pixel value.
		/// </summary>
		public Byte this[UInt32 x, UInt32 y]
		{
			get
			{
				Byte value;
				// NResult.Check turns a failing native result code, such as coordinates outside
				// the image, into an exception, so value is returned only on success.
				NResult.Check(NGrayscaleImageGetPixel(SafeHandle, x, y, out value));
				return value;
			}
			set
			{
				// The pixel is written straight into the native image; a failing result code
				// throws and nothing is returned.
				NResult.Check(NGrayscaleImageSetPixel(SafeHandle, x, y, value));
			}
		}

		/// <summary>
		/// Gets or sets an image's minimum possible value.
		/// </summary>
		public Byte MinValue
		{
			get
			{
				Byte value;
				NResult.Check(NGrayscaleImageGetMinValue(SafeHandle, out value));
				return value;
			}
			set
			{
				// The minimum is stored in the native object; whether it must stay at or below
				// MaxValue is left to the native call.
				NResult.Check(NGrayscaleImageSetMinValue(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets or sets an image's maximum possible value.
		/// </summary>
		public Byte MaxValue
		{
			get
			{
				Byte value;
				NResult.Check(NGrayscaleImageGetMaxValue(SafeHandle, out value));
				return value;
			}
			set
			{
				// Same as MinValue: a failing native result code throws.
				NResult.Check(NGrayscaleImageSetMaxValue(SafeHandle, value));
			}
		}
		#endregion

		#region Imports

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageGetPixel(HNObject handle, UInt32 x, UInt32 y, out Byte value);

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageSetPixel(HNObject handle, UInt32 x, UInt32 y, Byte value);

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageGetMinValue(HNObject hImage, out Byte value);

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageSetMinValue(HNObject hImage, Byte value);

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageGetMaxValue(HNObject hImage, out Byte value);

		[DllImport("NMedia")]
		private static extern int NGrayscaleImageSetMaxValue(HNObject hImage, Byte value);
		#endregion
	}
}
