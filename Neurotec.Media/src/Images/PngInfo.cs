using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>Provides information about PNG images.</summary>
	/// <remarks>
	/// This object contains information about PNG images, such as the compression level.
	/// </remarks>
	public sealed class PngInfo : NImageInfo
	{
		/// <summary>Default compression level.</summary>
		public const Int32 DefaultCompressionLevel = 6;

		#region Private constructor

		/// <summary>
		/// Instances are created only by the type map factory from a native handle, never directly.
		/// </summary>
		private PngInfo(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Static constructor and fields

		[DllImport("NMedia")]
		private static extern int PngInfoTypeOf(out HNObject hValue);

		static PngInfo()
		{
			// Lets a native PNG info handle be wrapped as PngInfo when it is returned from the
			// library.
			NTypeMap.Add(PngInfoTypeOf, typeof(PngInfo), handle => { return new PngInfo(handle); });
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the type of the <see cref="PngInfo"/> object.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(PngInfoTypeOf, true);
			}
		}

		#endregion

		#region Functions

		[DllImport("NMedia")]
		private static extern int PngInfoGetCompressionLevel(HNObject hInfo, out Int32 value);

		[DllImport("NMedia")]
		private static extern int PngInfoSetCompressionLevel(HNObject hInfo, Int32 value);
		/// <summary>Gets or sets the compression level of the <see cref="PngInfo"/> object.</summary>
		/// <remarks>This is the compression level used by the encoder when encoding an image.</remarks>
		public Int32 CompressionLevel
		{
			get
			{
				Int32 value;
				// Range checking of the level happens natively; an out-of-range value makes
				// NResult.Check throw.
				NResult.Check(PngInfoGetCompressionLevel(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(PngInfoSetCompressionLevel(SafeHandle, value));
			}
		}

		#endregion
	}
}
