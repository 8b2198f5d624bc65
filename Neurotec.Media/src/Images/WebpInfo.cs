/*
 * Wraps the native WebP image info object, exposing lossless mode, quality, method and preset
 * through its handle. The static constructor registers a factory with NTypeMap that builds
 * instances from native handles via the private constructor. Each getter and setter is a single
 * native call whose status goes to NResult.Check. No values are validated or cached on the managed
 * side.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	public sealed class WebPInfo : NImageInfo
	{
		public const float DefaultQuality = 75.0f;
		public const float DefaultMethod = 4.0f;

		private WebPInfo(HNObject handle)
			: base(handle)
		{
		}

		[DllImport("NMedia")]
		private static extern int WebPInfoTypeOf(out HNObject hValue);

		static WebPInfo()
		{
			NTypeMap.Add(WebPInfoTypeOf, typeof(WebPInfo), handle => { return new WebPInfo(handle); });
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(WebPInfoTypeOf, true);
			}
		}

		[DllImport("NMedia")]
		private static extern int WebPInfoIsLossless(HNObject hInfo, out bool value);

		[DllImport("NMedia")]
		private static extern int WebPInfoSetLossless(HNObject hInfo, bool value);
		/// <summary>
		/// Reads and writes go straight to the native object, so a value set here is seen by every
		/// wrapper that shares this handle.
		/// </summary>
		public bool IsLossless
		{
			get
			{
				bool value;
				NResult.Check(WebPInfoIsLossless(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(WebPInfoSetLossless(SafeHandle, value));
			}
		}

		[DllImport("NMedia")]
		private static extern int WebPInfoGetQuality(HNObject hInfo, out float value);

		[DllImport("NMedia")]
		private static extern int WebPInfoSetQuality(HNObject hInfo, float value);
		/// <summary>
		/// Any float is accepted here; native code alone decides whether the value is in range.
		/// </summary>
		public float Quality
		{
			get
			{
				float value;
				NResult.Check(WebPInfoGetQuality(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(WebPInfoSetQuality(SafeHandle, value));
			}
		}

		[DllImport("NMedia")]
		private static extern int WebPInfoGetMethod(HNObject hInfo, out int value);

		[DllImport("NMedia")]
		private static extern int WebPInfoSetMethod(HNObject hInfo, int value);
		/// <summary>
		/// Like Quality and Preset, any int is forwarded unchanged to native code.
		/// </summary>
		public int Method
		{
			get
			{
				int value;
				NResult.Check(WebPInfoGetMethod(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(WebPInfoSetMethod(SafeHandle, value));
			}
		}

		[DllImport("NMedia")]
		private static extern int WebPInfoGetPreset(HNObject hInfo, out int value);

		[DllImport("NMedia")]
		private static extern int WebPInfoSetPreset(HNObject hInfo, int value);
		public int Preset
		{
			get
			{
				int value;
				NResult.Check(WebPInfoGetPreset(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(WebPInfoSetPreset(SafeHandle, value));
			}
		}
	}
}
