/*
 * Exposes the native TIFF image info object as an NImageInfo subclass with no settings of its own.
 * The static constructor registers a factory with NTypeMap that wraps a native handle through the
 * private constructor, the only way instances are created here.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>Provides information about TIFF images.</summary>
	public sealed class TiffInfo : NImageInfo
	{
		private TiffInfo(HNObject handle)
			: base(handle)
		{
		}

		#region Static constructor and fields

		[DllImport("NMedia")]
		private static extern int TiffInfoTypeOf(out HNObject hValue);

		static TiffInfo()
		{
			NTypeMap.Add(TiffInfoTypeOf, typeof(TiffInfo), handle => { return new TiffInfo(handle); });
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the type of <see cref="TiffInfo"/> object.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(TiffInfoTypeOf, true);
			}
		}

		#endregion
	}
}
