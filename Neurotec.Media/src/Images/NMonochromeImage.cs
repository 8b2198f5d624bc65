/*
 * Wraps a native monochrome image as an NImage subclass whose pixel, minimum and maximum values
 * are booleans. The static constructor registers the native type query with NTypeMap, together
 * with a factory lambda that builds this class from a handle. Because the only constructor is
 * private, instances come from that factory. Every accessor passes the object's SafeHandle to an
 * NMedia export and hands the returned status code to NResult.Check, so reads and writes go
 * straight to native memory with no managed copy kept.
 */
using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// Defines monochrome image. Each pixel of the image represented by boolean value.
	/// </summary>
	[Obsolete("Use NImage instead.")]
	public sealed class NMonochromeImage : NImage
	{
		static NMonochromeImage()
		{
			// The empty Type array registers no dependent types, whereas the RGB variant lists its
			// NRgb pixel struct.
			NTypeMap.Add(NMonochromeImageTypeOf, typeof(NMonochromeImage), (h) => new NMonochromeImage(h), new Type[0]);
		}

		#region Imports

		[DllImport("NMedia")]
		private static extern int NMonochromeImageTypeOf(out HNObject hValue);

		#endregion

		#region Public static properties

		/// <summary>
		/// Returns object type.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NMonochromeImageTypeOf, true);
			}
		}
		#endregion

		#region Private constructors

		private NMonochromeImage(HNObject handle) : base(handle) { }

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets an image's pixel value.
		/// </summary>
		public Boolean this[UInt32 x, UInt32 y]
		{
			get
			{
				Boolean value;
				// Coordinates are UInt32, so negative values cannot be passed; any other invalid
				// position can only surface through the status code that NResult.Check inspects.
				NResult.Check(NMonochromeImageGetPixel(SafeHandle, x, y, out value));
				return value;
			}
			set
			{
				NResult.Check(NMonochromeImageSetPixel(SafeHandle, x, y, value));
			}
		}

		/// <summary>
		/// Gets or sets an image's minimum possible value.
		/// </summary>
		public Boolean MinValue
		{
			get
			{
				Boolean value;
				NResult.Check(NMonochromeImageGetMinValue(SafeHandle, out value));
				return value;
			}
			set
			{
				// The setter writes immediately; a later MinValue read returns whatever the native
				// side then reports.
				NResult.Check(NMonochromeImageSetMinValue(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets or sets an image's maximum possible value.
		/// </summary>
		public Boolean MaxValue
		{
			get
			{
				Boolean value;
				NResult.Check(NMonochromeImageGetMaxValue(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NMonochromeImageSetMaxValue(SafeHandle, value));
			}
		}
		#endregion
        #region Imports

		[DllImport("NMedia")]
		private static extern int NMonochromeImageGetPixel(HNObject handle, UInt32 x, UInt32 y, out Boolean value);

		[DllImport("NMedia")]
		private static extern int NMonochromeImageSetPixel(HNObject handle, UInt32 x, UInt32 y, Boolean value);

		[DllImport("NMedia")]
		private static extern int NMonochromeImageGetMinValue(HNObject hImage, out Boolean value);

		[DllImport("NMedia")]
		private static extern int NMonochromeImageSetMinValue(HNObject hImage, Boolean value);

		[DllImport("NMedia")]
		private static extern int NMonochromeImageGetMaxValue(HNObject hImage, out Boolean value);

		[DllImport("NMedia")]
		private static extern int NMonochromeImageSetMaxValue(HNObject hImage, Boolean value);
        #endregion
	}
}
