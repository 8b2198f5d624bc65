/*
 * Wraps the native NMedia library for .NET. NMediaSource opens capture devices, files, URLs and
 * streams as native handles, and exposes their formats and properties. NMediaTypes and
 * NSampleFormat register native enum and format types and forward validation and sample-format
 * queries. The static constructors register each managed type with NTypeMap so native handles can
 * be mapped back to managed objects. Calls that return a status go through NResult.Check. Returned
 * handles are wrapped with FromHandle and disposed if wrapping throws, and returned handle arrays
 * are wrapped in NObjectArray.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Neurotec.Interop;

namespace Neurotec.Media
{
	#region NMediaSource

	public sealed class NMediaSource : NObject, IEquatable<NMediaSource>, ICloneable
	{
		/// <summary>
		/// Each flag is a distinct bit, so flags can be combined with OR; for example
		/// FlagDoNotUseDirectShow | FlagPreferVlc gives 0x101, which is passed as the flags
		/// argument of EnumDevices or the From methods.
		/// </summary>
		public const uint FlagDoNotUseDirectShow = 0x00000001;
		public const uint FlagDoNotUseWindowsMediaFoundation = 0x00000002;
		public const uint FlagPreferDirectShow = 0x00000004;
		public const uint FlagAllowDuplicateDevices = 0x00000008;
		public const uint FlagDoNotUseWindowsMedia = 0x00000010;
		public const uint FlagDoNotUseVlc = 0x00000020;
		public const uint FlagPreferWindowsMediaFoundation = 0x00000040;
		public const uint FlagPreferWindowsMedia = 0x00000080;
		public const uint FlagPreferVlc = 0x00000100;

		static NMediaSource()
		{
			// Registers the native type getter, the managed type and a factory that builds an
			// NMediaSource from a handle, with NMediaFormat passed as an associated type.
			NTypeMap.Add(new NObject.GetObjectPlain(NMediaSourceTypeOf), typeof(NMediaSource), new NObject.FromHandlePlain(handle => new NMediaSource(handle)), new[] { typeof(NMediaFormat) });
		}

		/// <summary>
		/// Private, so instances come only from the static factory methods and the type-map factory
		/// registered above.
		/// </summary>
		private NMediaSource(HNObject handle)
			: base(handle)
		{
		}

		public static NType NativeType { get { return GetObject<NType>(NMediaSourceTypeOf, true); } }

		[DllImport("NMedia")]
		private static extern int NMediaSourceTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NMediaSourceEnumDevices(NMediaType mediaType, uint flags, out IntPtr arhDevices, out int deviceCount);

		public static NMediaSource[] EnumDevices(NMediaType mediaType)
		{
			// Zero flags means no backend preference bits are set.
			return EnumDevices(mediaType, 0);
		}

		public static NMediaSource[] EnumDevices(NMediaType mediaType, uint flags)
		{
			IntPtr arhDevices = IntPtr.Zero;
			int deviceCount = 0;
			// The status is checked before the try block, so if the native call fails the finally
			// block never runs.
			NResult.Check(NMediaSourceEnumDevices(mediaType, flags, out arhDevices, out deviceCount));
			try
			{
				// The wrapper takes the native array. The locals are then zeroed, so the finally
				// block passes a null pointer and zero count once the wrapper owns it. If the
				// NObjectArray constructor throws, the locals still hold the original array and
				// the finally block releases it.
				using (NObjectArray<NMediaSource> harhDevices = new NObjectArray<NMediaSource>(arhDevices, deviceCount))
				{
					arhDevices = IntPtr.Zero;
					deviceCount = 0;
					// ToArray runs inside the using block, so the managed objects are built before
					// the wrapper is disposed.
					return harhDevices.ToArray();
				}
			}
			finally
			{
				UnrefArray(arhDevices, deviceCount);
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceCreateFromFileN(HNString hFileName, uint flags, out HNObject hSource);

		public static NMediaSource FromFile(string fileName)
		{
			return FromFile(fileName, 0);
		}

		public static NMediaSource FromFile(string fileName, uint flags)
		{
			// The wrapper turns the managed string into a native string handle that lives only for
			// the duration of the native call.
			using (NStringWrapper wrapperFileName = new NStringWrapper(fileName))
			{
				HNObject hSource;
				NResult.Check(NMediaSourceCreateFromFileN((HNString)wrapperFileName, flags, out hSource));
				try
				{
					// On success the returned object owns hSource. If wrapping throws, the handle
					// is disposed before rethrowing so the native object is not left unreferenced.
					return FromHandle<NMediaSource>(hSource);
				}
				catch
				{
					hSource.Dispose();
					throw;
				}
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceCreateFromUrlN(HNString hUrl, uint flags, out HNObject hSource);

		public static NMediaSource FromUrl(string url)
		{
			return FromUrl(url, 0);
		}

		public static NMediaSource FromUrl(string url, uint flags)
		{
			// Same ownership pattern as FromFile, with the URL text passed as a native string.
			using (NStringWrapper wrapperUrl = new NStringWrapper(url))
			{
				HNObject hSource;
				NResult.Check(NMediaSourceCreateFromUrlN((HNString)wrapperUrl, flags, out hSource));
				try
				{
					return FromHandle<NMediaSource>(hSource);
				}
				catch
				{
					hSource.Dispose();
					throw;
				}
			}
		}

		public static NMediaSource FromUrl(Uri url)
		{
			return FromUrl(url, 0);
		}

		public static NMediaSource FromUrl(Uri url, uint flags)
		{
			// Checked explicitly because the url.ToString() call below would otherwise throw a
			// NullReferenceException instead of naming the argument.
			if (url == null)
				throw new ArgumentNullException("url");
			return FromUrl(url.ToString(), flags);
		}

		#region NMediaSource Members

		[DllImport("NMedia")]
		private static extern int NMediaSourceCreateFromStream(HNObject hStream, uint flags, out HNObject hSource);

		public static NMediaSource FromStream(Neurotec.IO.NStream stream, uint flags)
		{
			// Checked here because stream.SafeHandle below would otherwise throw a
			// NullReferenceException.
			if (stream == null)
				throw new ArgumentNullException("stream");
			HNObject hSource;
			// Passes the stream's handle to the native call; on failure NResult.Check throws
			// before any handle is wrapped.
			NResult.Check(NMediaSourceCreateFromStream(stream.SafeHandle, flags, out hSource));
			try
			{
				return FromHandle<NMediaSource>(hSource);
			}
			catch
			{
				hSource.Dispose();
				throw;
			}
		}

		public static NMediaSource FromStream(Neurotec.IO.NStream stream)
		{
			return FromStream(stream, 0);
		}

		public override bool Equals(object obj)
		{
			// Equality and hashing both defer to NObject, so they stay consistent with each other
			// and with the == operator below.
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceGetFormats(HNObject hSource, NMediaType mediaType, out IntPtr arhFormats, out int formatCount);

		public NMediaFormat[] GetFormats(NMediaType mediaType)
		{
			IntPtr arhFormats = IntPtr.Zero;
			int formatCount = 0;
			// Uses the same array-ownership pattern as EnumDevices: the locals are zeroed after
			// wrapping, so the finally block releases the array only if wrapping failed.
			NResult.Check(NMediaSourceGetFormats(SafeHandle, mediaType, out arhFormats, out formatCount));
			try
			{
				using (NObjectArray<NMediaFormat> harhFormats = new NObjectArray<NMediaFormat>(arhFormats, formatCount))
				{
					arhFormats = IntPtr.Zero;
					formatCount = 0;
					return harhFormats.ToArray();
				}
			}
			finally
			{
				UnrefArray(arhFormats, formatCount);
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceGetCurrentFormat(HNObject hSource, NMediaType mediaType, out HNObject hFormat);

		/// <summary>
		/// Wraps the returned format handle and disposes it if wrapping throws, as in FromFile.
		/// </summary>
		public NMediaFormat GetCurrentFormat(NMediaType mediaType)
		{
			HNObject hFormat;
			NResult.Check(NMediaSourceGetCurrentFormat(SafeHandle, mediaType, out hFormat));
			try
			{
				return FromHandle<NMediaFormat>(hFormat);
			}
			catch
			{
				hFormat.Dispose();
				throw;
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceSetCurrentFormat(HNObject hSource, NMediaType mediaType, HNObject hFormat);

		public void SetCurrentFormat(NMediaType mediaType, NMediaFormat format)
		{
			// NObject.ToHandle converts the managed format to the handle the native setter
			// expects.
			NResult.Check(NMediaSourceSetCurrentFormat(SafeHandle, mediaType, NObject.ToHandle(format)));
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceGetIdN(HNObject hSource, out HNString hValue);

		public string Id
		{
			get
			{
				// GetString invokes the native getter with this object's handle and converts the
				// returned native string.
				return GetString(new NObject.GetStringWithHandleN(NMediaSourceGetIdN));
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceGetDisplayNameN(HNObject hSource, out HNString hValue);

		public string DisplayName
		{
			get
			{
				return GetString(new NObject.GetStringWithHandleN(NMediaSourceGetDisplayNameN));
			}
		}

		[DllImport("NMedia")]
		private static extern int NMediaSourceGetMediaType(HNObject hSource, out NMediaType value);

		public NMediaType MediaType
		{
			get
			{
				NMediaType value;
				// The getter returns a status, and the value arrives through the out parameter
				// only after NResult.Check passes.
				NResult.Check(NMediaSourceGetMediaType(SafeHandle, out value));
				return value;
			}
		}

		public static bool operator ==(NMediaSource value1, NMediaSource value2)
		{
			// object.Equals handles nulls: two nulls give true, a single null gives false, and
			// otherwise it calls value1.Equals(value2), which reaches NObject's equality.
			return object.Equals(value1, value2);
		}

		public static bool operator !=(NMediaSource value1, NMediaSource value2)
		{
			return !object.Equals(value1, value2);
		}

		public bool Equals(NMediaSource other)
		{
			// The cast selects the object overload in the base class, so this typed Equals does
			// not call itself.
			return base.Equals((object)other);
		}

		#endregion
	}

	#endregion

	#region NMediaTypes

	/// <summary>
	/// Registers the NMediaType, NMediaState and NVideoInterlaceMode enum types, and this class
	/// itself, with no associated types, and forwards their validity checks to native code.
	/// </summary>
	public static class NMediaTypes
	{
		static NMediaTypes()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NMediaTypeTypeOf), typeof(NMediaType), Type.EmptyTypes);
			NTypeMap.Add(new NObject.GetObjectPlain(NMediaStateTypeOf), typeof(NMediaState), Type.EmptyTypes);
			NTypeMap.Add(new NObject.GetObjectPlain(NVideoInterlaceModeTypeOf), typeof(NVideoInterlaceMode), Type.EmptyTypes);
			NTypeMap.Add(new NObject.GetObjectPlain(NMediaTypesTypeOf), typeof(NMediaTypes), Type.EmptyTypes);
		}

		[DllImport("NMedia")]
		private static extern int NMediaTypeTypeOf(out HNObject hValue);

		public static NType NMediaTypeNativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NMediaTypeTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern bool NMediaTypeIsValid(NMediaType value);

		[DllImport("NMedia")]
		private static extern bool NMediaTypeIsValidSingle(NMediaType value);

		[DllImport("NMedia")]
		private static extern int NMediaStateTypeOf(out HNObject hValue);

		public static NType NMediaStateNativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NMediaStateTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern int NVideoInterlaceModeTypeOf(out HNObject hValue);

		public static NType NVideoInterlaceModeNativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NVideoInterlaceModeTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern bool NVideoInterlaceModeIsValid(NVideoInterlaceMode value);

		[DllImport("NMedia")]
		private static extern int NMediaTypesTypeOf(out HNObject hValue);

		public static NType NativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NMediaTypesTypeOf), true); } }

		public static bool IsMediaTypeValid(NMediaType value)
		{
			return NMediaTypeIsValid(value);
		}

		/// <summary>
		/// Forwards to a separate native check from IsMediaTypeValid, and the two can give
		/// different answers for the same value.
		/// </summary>
		public static bool IsMediaTypeValidSingle(NMediaType value)
		{
			return NMediaTypeIsValidSingle(value);
		}

		public static bool IsVideoInterlaceModeValid(NVideoInterlaceMode value)
		{
			return NVideoInterlaceModeIsValid(value);
		}
	}

	#endregion

	#region NSampleFormat

	/// <summary>
	/// Queries that take a raw uint sample format are answered by native code. The internal helpers
	/// return native results without any managed checking.
	/// </summary>
	public static class NSampleFormat
	{
		/// <summary>
		/// Upper bound on channels in a sample format.
		/// </summary>
		public const int MaxChannelCount = 15;

		static NSampleFormat()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NExtraChannelTypeOf), typeof(NExtraChannel), Type.EmptyTypes);
			NTypeMap.Add(new NObject.GetObjectPlain(NChannelFormatTypeOf), typeof(NChannelFormat), Type.EmptyTypes);
			// Registers INSampleFormat under the native sample-format type, with NSoundFormat and
			// NPixelFormat as associated types.
			NTypeMap.Add(new NObject.GetObjectPlain(NSampleFormatTypeOf), typeof(INSampleFormat), new[] { typeof(Neurotec.Sound.NSoundFormat), typeof(Neurotec.Images.NPixelFormat) });
		}

		[DllImport("NMedia")]
		private static extern int NExtraChannelTypeOf(out HNObject hValue);

		public static NType NExtraChannelNativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NExtraChannelTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern bool NExtraChannelIsValid(NExtraChannel value);

		[DllImport("NMedia")]
		private static extern int NChannelFormatTypeOf(out HNObject hValue);

		public static NType NChannelFormatNativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NChannelFormatTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern bool NChannelFormatIsValid(NChannelFormat value);

		[DllImport("NMedia")]
		private static extern int NSampleFormatTypeOf(out HNObject hValue);

		public static NType NativeType { get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(NSampleFormatTypeOf), true); } }

		[DllImport("NMedia")]
		private static extern NExtraChannel NSampleFormatGetExtraChannel(uint sampleFormat);

		/// <summary>
		/// Helpers like this one return the native answer directly with no status check, so an
		/// invalid sampleFormat gets whatever value the native function returns.
		/// </summary>
		internal static NExtraChannel GetExtraChannel(uint sampleFormat)
		{
			return NSampleFormatGetExtraChannel(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetChannelCount(uint sampleFormat);

		internal static int GetChannelCount(uint sampleFormat)
		{
			return NSampleFormatGetChannelCount(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern NChannelFormat NSampleFormatGetChannelFormat(uint sampleFormat);

		internal static NChannelFormat GetChannelFormat(uint sampleFormat)
		{
			return NSampleFormatGetChannelFormat(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetBitsPerChannel(uint sampleFormat);

		internal static int GetBitsPerChannel(uint sampleFormat)
		{
			return NSampleFormatGetBitsPerChannel(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern bool NSampleFormatIsIndexed(uint sampleFormat);

		internal static bool IsIndexed(uint sampleFormat)
		{
			return NSampleFormatIsIndexed(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetBitsPerIndex(uint sampleFormat);

		internal static int GetBitsPerIndex(uint sampleFormat)
		{
			return NSampleFormatGetBitsPerIndex(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetMaxPaletteLength(uint sampleFormat);

		internal static int GetMaxPaletteLength(uint sampleFormat)
		{
			return NSampleFormatGetMaxPaletteLength(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern bool NSampleFormatIsSeparated(uint sampleFormat);

		internal static bool IsSeparated(uint sampleFormat)
		{
			return NSampleFormatIsSeparated(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetPlaneCount(uint sampleFormat);

		internal static int GetPlaneCount(uint sampleFormat)
		{
			return NSampleFormatGetPlaneCount(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetBitsPerValue(uint sampleFormat);

		internal static int GetBitsPerValue(uint sampleFormat)
		{
			return NSampleFormatGetBitsPerValue(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetBitsPerSample(uint sampleFormat);

		internal static int GetBitsPerSample(uint sampleFormat)
		{
			return NSampleFormatGetBitsPerSample(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetBitsPerPaletteEntry(uint sampleFormat);

		internal static int GetBitsPerPaletteEntry(uint sampleFormat)
		{
			return NSampleFormatGetBitsPerPaletteEntry(sampleFormat);
		}

		[DllImport("NMedia")]
		private static extern UIntPtr NSampleFormatGetBytesPerChannel(uint sampleFormat);

		internal static int GetBytesPerChannel(uint sampleFormat)
		{
			// The native function returns a pointer-sized unsigned count. The int conversion is
			// checked, so a value such as 0x80000000 after the uint step throws OverflowException
			// instead of becoming negative.
			return checked((int)(uint)NSampleFormatGetBytesPerChannel(sampleFormat));
		}

		[DllImport("NMedia")]
		private static extern UIntPtr NSampleFormatGetBytesPerValue(uint sampleFormat);

		internal static int GetBytesPerValue(uint sampleFormat)
		{
			// Same narrowing as GetBytesPerChannel.
			return checked((int)(uint)NSampleFormatGetBytesPerValue(sampleFormat));
		}

		[DllImport("NMedia")]
		private static extern UIntPtr NSampleFormatGetBytesPerSample(uint sampleFormat);

		internal static int GetBytesPerSample(uint sampleFormat)
		{
			// Same narrowing as GetBytesPerChannel.
			return checked((int)(uint)NSampleFormatGetBytesPerSample(sampleFormat));
		}

		[DllImport("NMedia")]
		private static extern UIntPtr NSampleFormatGetBytesPerPaletteEntry(uint sampleFormat);

		internal static int GetBytesPerPaletteEntry(uint sampleFormat)
		{
			// Same narrowing as GetBytesPerChannel.
			return checked((int)(uint)NSampleFormatGetBytesPerPaletteEntry(sampleFormat));
		}

		[DllImport("NMedia")]
		private static extern int NSampleFormatGetChannelType(uint sampleFormat, out HNObject hValue);

		internal static NType GetChannelType(uint sampleFormat)
		{
			HNObject hValue;
			// Unlike the other helpers, this one returns a status and the type arrives through an
			// out handle.
			NResult.Check(NSampleFormatGetChannelType(sampleFormat, out hValue));
			try
			{
				// If wrapping the NType throws, the handle is disposed before rethrowing.
				return NObject.FromHandle<NType>(hValue, true);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Public entry point for the private native validity check.
		/// </summary>
		public static bool IsExtraChannelValid(NExtraChannel value)
		{
			return NExtraChannelIsValid(value);
		}

		public static bool IsChannelFormatValid(NChannelFormat value)
		{
			return NChannelFormatIsValid(value);
		}

	}

	#endregion

}
