/*
 * Wraps a native media library in managed classes that describe media formats, read audio and
 * video samples from a source, file, URL or stream, and play sound buffers. Each class pairs
 * private P/Invoke declarations with public members that call them on the object's SafeHandle and
 * pass every returned status code to NResult.Check. Each class's static constructor registers its
 * native type-of function and a factory lambda with NTypeMap, so handles can be turned into
 * managed objects of the matching class. Time values cross the boundary as 64-bit counts that
 * become TimeSpan ticks.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Sound;

namespace Neurotec.Media
{
	public static class NMedia
	{
		/// <summary>
		/// Every DllImport in the file names this constant, so all entry points bind to one native
		/// library.
		/// </summary>
		public const string DllName = "NMedia";

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaModuleOf(out HNObject hValue);

		public static NModule NativeModule
		{
			get
			{
				// Nothing is cached, so each read calls NMediaModuleOf again and wraps the handle
				// it returns.
				return NObject.GetObject<NModule>(NMediaModuleOf, true);
			}
		}

	}

	/// <summary>
	/// Equality is not defined here: both Equals overloads and GetHashCode defer to the base class.
	/// The operators below route through the same path, so ==, != and Equals always agree.
	/// </summary>
	public class NMediaFormat : NExpandableObject, IEquatable<NMediaFormat>
	{
		#region Native Methods

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaFormatTypeOf(out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaFormatGetMediaType(HNObject hFormat, out NMediaType value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaFormatGetMediaSubtype(HNObject hFormat, out UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaFormatSetMediaSubtype(HNObject hFormat, UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaFormatIsCompatibleWith(HNObject hFormat, HNObject hOtherFormat, out bool result);

		#endregion

		#region Constructors

		static NMediaFormat()
		{
			// The type-of function, the managed type and a factory lambda are registered together,
			// followed by the extra types listed here.
			NTypeMap.Add(NMediaFormat.NMediaFormatTypeOf, typeof(NMediaFormat), (h) => new NMediaFormat(h), typeof(NAudioFormat), typeof(NVideoFormat), typeof(NMediaTypes));
		}

		#endregion

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NMediaFormatTypeOf, true);
			}
		}

		/// <summary>
		/// Wraps a handle that already exists. The registered factory uses this constructor, and
		/// derived classes reach it through their own constructors.
		/// </summary>
		internal NMediaFormat(HNObject handle)
			: base(handle)
		{
		}

		#region Object

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The other format is turned into a handle with NObject.ToHandle. The answer comes
		/// entirely from the native side, and this method does no checks of its own.
		/// </summary>
		public bool IsCompatibleWith(NMediaFormat other)
		{
			bool result;
			NResult.Check(NMediaFormatIsCompatibleWith(SafeHandle, NObject.ToHandle(other), out result));
			return result;
		}

		#endregion

		#region Properties

		public NMediaType MediaType
		{
			get
			{
				NMediaType result;
				NResult.Check(NMediaFormatGetMediaType(SafeHandle, out result));
				return result;
			}
		}

		/// <summary>
		/// The native value is unsigned, while the property is int. In an unchecked context the
		/// getter reinterprets the bits: 0x80000000 comes back as -2147483648. The setter casts
		/// that value back to the same bits, so a get followed by a set leaves the value unchanged.
		/// </summary>
		public int MediaSubtype
		{
			get
			{
				UInt32 value;
				NResult.Check(NMediaFormatGetMediaSubtype(SafeHandle, out value));
				return (int)value;
			}
			set
			{
				NResult.Check(NMediaFormatSetMediaSubtype(SafeHandle, (UInt32)value));
			}
		}

		#endregion

		#region Operator Overloading

		/// <summary>
		/// The static Object.Equals returns true when both sides are null and false when only one
		/// is null. Otherwise it calls value1.Equals(value2), so comparing a format with null never
		/// throws.
		/// </summary>
		public static bool operator ==(NMediaFormat value1, NMediaFormat value2)
		{
			return Object.Equals(value1, value2);
		}

		public static bool operator !=(NMediaFormat value1, NMediaFormat value2)
		{
			// This is the exact negation of ==, including the null cases.
			return !Object.Equals(value1, value2);
		}

		#endregion

		#region IEquatable<NMediaFormat> Members

		public bool Equals(NMediaFormat other)
		{
			// The typed overload goes through base.Equals(object), the same path as
			// Equals(object), so both overloads give identical results.
			return base.Equals(other);
		}

		#endregion
	}

	/// <summary>
	/// The format is created natively with no arguments, and each property then reads or writes the
	/// native object directly. No value is stored on the managed side.
	/// </summary>
	public sealed class NAudioFormat : NMediaFormat
	{
		#region Constants

		/// <summary>
		/// These are plain int constants rather than an enum, so any int can still be assigned
		/// where a subtype is expected. The last two are written in hexadecimal and the rest in
		/// decimal.
		/// </summary>
		public const int Unknown = 0;
		public const int Pcm = 1;
		public const int Float = 3;
		public const int Dts = 8;
		public const int Drm = 9;
		public const int Msp1 = 10;
		public const int Mpeg = 80;
		public const int MP3 = 85;
		public const int DolbyAC3Spdif = 146;
		public const int RawAac1 = 255;
		public const int WMAudioV8 = 353;
		public const int WMAudioV9 = 354;
		public const int WMAudioLossless = 355;
		public const int WmaSpdif = 356;
		public const int Adts = 0x1600;
		public const int Aac = 0x1610;

		#endregion

		#region Native Methods

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatMediaSubtypeToStringN(Int32 value, HNString hFormat, out HNString hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatTypeOf(out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatCreate(out HNObject hAudioFormat);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatGetChannelCount(HNObject hAudioFormat, out Int32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatSetChannelCount(HNObject hAudioFormat, Int32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatGetSampleRate(HNObject hAudioFormat, out Int32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatSetSampleRate(HNObject hAudioFormat, Int32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatGetBitsPerChannel(HNObject hAudioFormat, out Int32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioFormatSetBitsPerChannel(HNObject hAudioFormat, Int32 value);

		#endregion

		#region Constructors

		/// <summary>
		/// The native object is created inside the constructor chain before the base constructor
		/// wraps it. If NResult.Check throws, no managed object is ever constructed.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hAudioFormat;
			NResult.Check(NAudioFormatCreate(out hAudioFormat));
			return hAudioFormat;
		}

		static NAudioFormat()
		{
			NTypeMap.Add(NAudioFormat.NAudioFormatTypeOf, typeof(NAudioFormat), (h) => new NAudioFormat(h));
		}

		#endregion

		/// <summary>
		/// Static properties cannot be overridden, so `new` hides the base member.
		/// NAudioFormat.NativeType and NMediaFormat.NativeType each return their own type, and the
		/// result depends on the static type named at the call site.
		/// </summary>
		public static new NType NativeType
		{
			get
			{
				return GetObject<NType>(NAudioFormatTypeOf, true);
			}
		}

		#region Methods

		public static string MediaSubtypeToString(int value)
		{
			// This overload forwards a null format string to the two-argument version.
			return MediaSubtypeToString(value, null);
		}

		public static string MediaSubtypeToString(int value, string format)
		{
			HNString hValue;
			// The wrapper lives only for the native call, because the format string is needed only
			// while the call runs.
			using (var formatU = new NStringWrapper(format))
			{
				NResult.Check(NAudioFormatMediaSubtypeToStringN(value, (HNString)formatU, out hValue));
			}
			// The returned native string is disposed right after it is converted to a managed
			// string. If NResult.Check threw earlier, this block is never reached.
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		#endregion

		#region Constructors

		private NAudioFormat(HNObject handle)
			: base(handle)
		{
		}

		public NAudioFormat()
			: this(Create())
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// There is no range check in managed code. ChannelCount, SampleRate and BitsPerChannel
		/// pass values straight through, and any rejection comes from the native status code.
		/// </summary>
		public int ChannelCount
		{
			get
			{
				Int32 value;
				NResult.Check(NAudioFormatGetChannelCount(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NAudioFormatSetChannelCount(SafeHandle, value));
			}
		}

		public int SampleRate
		{
			get
			{
				Int32 value;
				NResult.Check(NAudioFormatGetSampleRate(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NAudioFormatSetSampleRate(SafeHandle, value));
			}
		}

		public int BitsPerChannel
		{
			get
			{
				Int32 value;
				NResult.Check(NAudioFormatGetBitsPerChannel(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NAudioFormatSetBitsPerChannel(SafeHandle, value));
			}
		}

		#endregion
	}

	/// <summary>
	/// A reader is built from one of four inputs. After that, Start, Pause and Stop control it and
	/// State reports its state. Each read returns a new managed wrapper around a native handle.
	/// </summary>
	public sealed class NMediaReader : NObject
	{
		#region Native Methods

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderTypeOf(out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderCreate(HNObject hMediaSource, NMediaType mediaTypes, bool isLive, UInt32 flags, out HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderCreateFromFileN(HNString hFileName, NMediaType mediaTypes, bool isLive, UInt32 flags, out HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderCreateFromUrlN(HNString hUrl, NMediaType mediaTypes, bool isLive, UInt32 flags, out HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderCreateFromStream(HNObject hStream, NMediaType mediaTypes, bool isLive, UInt32 flags, out HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderStart(HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderStop(HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderPause(HNObject hReader);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderReadAudioSample(HNObject hReader, out Int64 timeStamp, out Int64 duration, out HNObject hSoundBuffer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderReadAudioSample(HNObject hReader, IntPtr pTimeStamp, IntPtr pDuration, out HNObject hSoundBuffer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderReadVideoSample(HNObject hReader, out Int64 timeStamp, out Int64 duration, out HNObject hImage);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderReadVideoSample(HNObject hReader, IntPtr pTimeStamp, IntPtr pDuration, out HNObject hImage);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderReadVideoSampleData(HNObject hReader, out HNObject hSample);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderGetSource(HNObject hReader, out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderIsLive(HNObject hReader, out bool value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderGetState(HNObject hReader, out NMediaState value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderGetLength(HNObject hReader, out Int64 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderGetPosition(HNObject hReader, out Int64 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMediaReaderSetPosition(HNObject hReader, Int64 value);

		#endregion

		#region Constructors

		private static HNObject Create(NMediaSource source, NMediaType mediaTypes, bool isLive, uint flags)
		{
			// The null check runs before the native call, so a null source raises
			// ArgumentNullException rather than a native error.
			if (source == null)
				throw new ArgumentNullException("source");
			HNObject hReader;
			NResult.Check(NMediaReaderCreate(source.SafeHandle, mediaTypes, isLive, flags, out hReader));
			return hReader;
		}

		private static HNObject Create(string fileNameOrUrl, bool isUrl, NMediaType mediaTypes, bool isLive, uint flags)
		{
			// One wrapped string serves both entry points. isUrl picks the URL function or the
			// file-name function, and the wrapper stays alive until that call returns.
			using (var urlOrPathU = new NStringWrapper(fileNameOrUrl))
			{
				HNObject hReader;
				NResult.Check(isUrl ? NMediaReaderCreateFromUrlN((HNString)urlOrPathU, mediaTypes, isLive, flags, out hReader)
					: NMediaReaderCreateFromFileN((HNString)urlOrPathU, mediaTypes, isLive, flags, out hReader));
				return hReader;
			}
		}

		private static HNObject Create(NStream stream, NMediaType mediaTypes, bool isLive, uint flags)
		{
			HNObject hReader;
			NResult.Check(NMediaReaderCreateFromStream(stream.SafeHandle, mediaTypes, isLive, flags, out hReader));
			return hReader;
		}

		/// <summary>
		/// The Uri constructors call this helper inside their constructor initializer. A null Uri
		/// is therefore rejected before any native work starts.
		/// </summary>
		private static string UrlToString(Uri url)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			return url.ToString();
		}

		static NMediaReader()
		{
			// Besides the reader itself, the registration lists the source, format, sound-buffer
			// and image types that the reader deals with.
			NTypeMap.Add(NMediaReader.NMediaReaderTypeOf, typeof(NMediaReader), (h) => new NMediaReader(h), typeof(NMediaSource), typeof(NMediaFormat), typeof(NSoundBuffer), typeof(NImage));
		}

		#endregion

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NMediaReaderTypeOf, true);
			}
		}

		private NMediaReader(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Each input kind has two overloads. One takes explicit flags, and the other passes 0.
		/// </summary>
		public NMediaReader(NMediaSource source, NMediaType mediaTypes, bool isLive, UInt32 flags)
			: this(Create(source, mediaTypes, isLive, flags))
		{
		}

		public NMediaReader(string fileName, NMediaType mediaTypes, bool isLive, UInt32 flags)
			: this(Create(fileName, false, mediaTypes, isLive, flags))
		{
		}

		public NMediaReader(Uri url, NMediaType mediaTypes, bool isLive, UInt32 flags)
			: this(Create(UrlToString(url), true, mediaTypes, isLive, flags))
		{
		}

		/// <summary>
		/// The same string is treated as a URL when isUrl is true and as a file name otherwise.
		/// </summary>
		public NMediaReader(string fileNameOrUrl, NMediaType mediaTypes, bool isLive, bool isUrl, UInt32 flags)
			: this(Create(fileNameOrUrl, isUrl, mediaTypes, isLive, flags))
		{
		}

		public NMediaReader(NMediaSource source, NMediaType mediaTypes, bool isLive)
			: this(Create(source, mediaTypes, isLive, 0))
		{
		}

		public NMediaReader(string fileName, NMediaType mediaTypes, bool isLive)
			: this(Create(fileName, false, mediaTypes, isLive, 0))
		{
		}

		public NMediaReader(Uri url, NMediaType mediaTypes, bool isLive)
			: this(Create(UrlToString(url), true, mediaTypes, isLive, 0))
		{
		}

		public NMediaReader(string fileNameOrUrl, NMediaType mediaTypes, bool isLive, bool isUrl)
			: this(Create(fileNameOrUrl, isUrl, mediaTypes, isLive, 0))
		{
		}

		public NMediaReader(NStream stream, NMediaType mediaTypes, bool isLive, uint flags)
			: this(Create(stream, mediaTypes, isLive, flags))
		{
		}

		public NMediaReader(NStream stream, NMediaType mediaTypes, bool isLive)
			: this(Create(stream, mediaTypes, isLive, 0))
		{
		}

		#region Methods

		/// <summary>
		/// Start, Stop and Pause only forward to native code. The effect of calling them in a
		/// particular order depends on the native state, which State reports.
		/// </summary>
		public void Start()
		{
			NResult.Check(NMediaReaderStart(SafeHandle));
		}

		public void Stop()
		{
			NResult.Check(NMediaReaderStop(SafeHandle));
		}

		public void Pause()
		{
			NResult.Check(NMediaReaderPause(SafeHandle));
		}

		/// <summary>
		/// Both values are read as TimeSpan ticks of 100 ns each. A native count of 10,000,000
		/// therefore becomes one second.
		/// </summary>
		public NSoundBuffer ReadAudioSample(out TimeSpan timeStamp, out TimeSpan duration)
		{
			Int64 nTimeStamp;
			Int64 nDuration;
			HNObject hSoundBuffer;
			NResult.Check(NMediaReaderReadAudioSample(SafeHandle, out nTimeStamp, out nDuration, out hSoundBuffer));
			try
			{
				timeStamp = new TimeSpan(nTimeStamp);
				duration = new TimeSpan(nDuration);
				// FromHandle takes over the raw handle. If it throws, the catch disposes the
				// handle so the native buffer is released, then rethrows the original exception.
				return NObject.FromHandle<NSoundBuffer>(hSoundBuffer);
			}
			catch
			{
				hSoundBuffer.Dispose();
				throw;
			}
		}

		public NSoundBuffer ReadAudioSample()
		{
			HNObject hSoundBuffer;
			// Zero pointers are passed instead of out locations for the timestamp and duration.
			// The overload declared with IntPtr parameters exists for this call.
			NResult.Check(NMediaReaderReadAudioSample(SafeHandle, IntPtr.Zero, IntPtr.Zero, out hSoundBuffer));
			try
			{
				return NObject.FromHandle<NSoundBuffer>(hSoundBuffer);
			}
			catch
			{
				hSoundBuffer.Dispose();
				throw;
			}
		}

		/// <summary>
		/// This mirrors ReadAudioSample, with the same tick conversion, but yields an NImage.
		/// </summary>
		public NImage ReadVideoSample(out TimeSpan timeStamp, out TimeSpan duration)
		{
			Int64 nTimeStamp;
			Int64 nDuration;
			HNObject hImage;
			NResult.Check(NMediaReaderReadVideoSample(SafeHandle, out nTimeStamp, out nDuration, out hImage));
			try
			{
				timeStamp = new TimeSpan(nTimeStamp);
				duration = new TimeSpan(nDuration);
				return NObject.FromHandle<NImage>(hImage);
			}
			catch
			{
				// The handle is disposed only when wrapping fails. On success the returned NImage
				// is responsible for it.
				hImage.Dispose();
				throw;
			}
		}

		public NImage ReadVideoSample()
		{
			HNObject hImage;
			NResult.Check(NMediaReaderReadVideoSample(SafeHandle, IntPtr.Zero, IntPtr.Zero, out hImage));
			try
			{
				return NObject.FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Only a sample handle is requested here, with no timestamp or duration outputs. It uses
		/// the same dispose-on-failure pattern as the other reads.
		/// </summary>
		public NVideoSample ReadVideoSampleData()
		{
			HNObject hSample;
			NResult.Check(NMediaReaderReadVideoSampleData(SafeHandle, out hSample));
			try
			{
				return NObject.FromHandle<NVideoSample>(hSample);
			}
			catch
			{
				hSample.Dispose();
				throw;
			}
		}

		#endregion

		#region Properties

		public NMediaSource Source
		{
			get
			{
				// The native getter is passed as a delegate, and GetObject wraps the handle it
				// produces.
				return GetObject<NMediaSource>(NMediaReaderGetSource, true);
			}
		}

		public bool IsLive
		{
			get
			{
				bool value;
				NResult.Check(NMediaReaderIsLive(SafeHandle, out value));
				return value;
			}
		}

		public NMediaState State
		{
			get
			{
				NMediaState value;
				NResult.Check(NMediaReaderGetState(SafeHandle, out value));
				return value;
			}
		}

		public TimeSpan Length
		{
			get
			{
				long value;
				NResult.Check(NMediaReaderGetLength(SafeHandle, out value));
				// The native length is taken as ticks, the same unit Position uses.
				return new TimeSpan(value);
			}
		}

		/// <summary>
		/// Get and set both use ticks, so values round-trip. For example, assigning
		/// TimeSpan.FromSeconds(2) sends 20,000,000 to native code.
		/// </summary>
		public TimeSpan Position
		{
			get
			{
				long value;
				NResult.Check(NMediaReaderGetPosition(SafeHandle, out value));
				return new TimeSpan(value);
			}
			set
			{
				NResult.Check(NMediaReaderSetPosition(SafeHandle, value.Ticks));
			}
		}

		#endregion
	}

	/// <summary>
	/// A player is created empty. A sound buffer is assigned through SoundBuffer, and Play, Pause
	/// and Stop are forwarded to native code. Its position is a double number of seconds, unlike
	/// the reader's TimeSpan values.
	/// </summary>
	public sealed class NAudioPlayer : NObject
	{
		#region Native Methods

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerTypeOf(out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerCreate(out HNObject hPlayer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerSetSoundBuffer(HNObject hPlayer, HNObject hSoundBuffer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerPlay(HNObject hPlayer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerPause(HNObject hPlayer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerStop(HNObject hPlayer);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerGetPositionSeconds(HNObject hPlayer, out double value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerSetPositionSeconds(HNObject hPlayer, double value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NAudioPlayerGetIsPlaying(HNObject hPlayer, out bool value);

		#endregion

		#region Constructors

		private static HNObject Create()
		{
			HNObject hPlayer;
			NResult.Check(NAudioPlayerCreate(out hPlayer));
			return hPlayer;
		}

		static NAudioPlayer()
		{
			NTypeMap.Add(NAudioPlayer.NAudioPlayerTypeOf, typeof(NAudioPlayer), (h) => new NAudioPlayer(h));
		}

		#endregion

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NAudioPlayerTypeOf, true);
			}
		}

		private NAudioPlayer(HNObject handle)
			: base(handle)
		{
		}

		public NAudioPlayer()
			: this(Create())
		{
		}

		#region Methods

		public void Play()
		{
			NResult.Check(NAudioPlayerPlay(SafeHandle));
		}

		public void Pause()
		{
			NResult.Check(NAudioPlayerPause(SafeHandle));
		}

		public void Stop()
		{
			NResult.Check(NAudioPlayerStop(SafeHandle));
		}

		#endregion

		#region Properties

		/// <summary>
		/// The property is write-only, because only a setter is declared. Reading value.SafeHandle
		/// dereferences value, so assigning null throws NullReferenceException before any native
		/// call.
		/// </summary>
		public NSoundBuffer SoundBuffer
		{
			set
			{
				NResult.Check(NAudioPlayerSetSoundBuffer(SafeHandle, value.SafeHandle));
			}
		}

		/// <summary>
		/// Seconds are passed as a double in both directions with no conversion. For example, 1.5
		/// means one and a half seconds.
		/// </summary>
		public double PositionSeconds
		{
			get
			{
				double value;
				NResult.Check(NAudioPlayerGetPositionSeconds(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NAudioPlayerSetPositionSeconds(SafeHandle, value));
			}
		}

		/// <summary>
		/// Each read asks the native player again, so the result can change between calls while
		/// playback runs.
		/// </summary>
		public bool IsPlaying
		{
			get
			{
				bool value;
				NResult.Check(NAudioPlayerGetIsPlaying(SafeHandle, out value));
				return value;
			}
		}

		#endregion
	}
}
