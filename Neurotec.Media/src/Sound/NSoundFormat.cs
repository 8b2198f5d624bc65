/*
 * Represents a sound sample format as an opaque 32-bit value and exposes it through the
 * INSampleFormat interface. Named Mono and Stereo instances are built by the explicit uint cast.
 * The public constructor has native code pack a sound type, channel count, channel format and bits
 * per channel into the value. Validity, sound type, block sizes and formatting come from NMedia
 * calls, while the channel and byte-size properties decode the same uint through NSampleFormat
 * helpers. Equality and hashing compare the raw value.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Media;

namespace Neurotec.Sound
{
	[Serializable]
	public struct NSoundFormat : INSampleFormat, IFormattable, IEquatable<NSoundFormat>
	{
		#region Public static fields

		/// <summary>
		/// The zero value, equal to default(NSoundFormat). The hex values of the other instances
		/// are treated as opaque, so read their parts through ChannelCount, BitsPerChannel and
		/// similar members.
		/// </summary>
		public static readonly NSoundFormat Undefined = (NSoundFormat)0;

		public static readonly NSoundFormat Mono8U = (NSoundFormat)0x00301001;
		public static readonly NSoundFormat Mono8S = (NSoundFormat)0x00311001;
		public static readonly NSoundFormat Mono16U = (NSoundFormat)0x00401001;
		public static readonly NSoundFormat Mono16S = (NSoundFormat)0x00411001;
		public static readonly NSoundFormat Mono32U = (NSoundFormat)0x00501001;
		public static readonly NSoundFormat Mono32S = (NSoundFormat)0x00511001;
		public static readonly NSoundFormat Mono64U = (NSoundFormat)0x00601001;
		public static readonly NSoundFormat Mono64S = (NSoundFormat)0x00611001;
		public static readonly NSoundFormat Mono32F = (NSoundFormat)0x00521001;
		public static readonly NSoundFormat Mono64F = (NSoundFormat)0x00621001;

		/// <summary>
		/// The Stereo instances cover the same ten width and type suffixes as the Mono ones above
		/// and differ only in their packed values.
		/// </summary>
		public static readonly NSoundFormat Stereo8U = (NSoundFormat)0x00302002;
		public static readonly NSoundFormat Stereo8S = (NSoundFormat)0x00312002;
		public static readonly NSoundFormat Stereo16U = (NSoundFormat)0x00402002;
		public static readonly NSoundFormat Stereo16S = (NSoundFormat)0x00412002;
		public static readonly NSoundFormat Stereo32U = (NSoundFormat)0x00502002;
		public static readonly NSoundFormat Stereo32S = (NSoundFormat)0x00512002;
		public static readonly NSoundFormat Stereo64U = (NSoundFormat)0x00602002;
		public static readonly NSoundFormat Stereo64S = (NSoundFormat)0x00612002;
		public static readonly NSoundFormat Stereo32F = (NSoundFormat)0x00522002;
		public static readonly NSoundFormat Stereo64F = (NSoundFormat)0x00622002;

		#endregion

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int NSoundTypeTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern bool NSoundTypeIsValid(NSoundType value);

		[DllImport("NMedia")]
		private static extern int NSoundFormatTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NSoundFormatCalcBlockSize(int bitsPerSample, int length, out UIntPtr value);

		[DllImport("NMedia")]
		private static extern int NSoundFormatCreate(NSoundType soundType, int channelCount, NChannelFormat channelFormat, int bitsPerChannel, out uint value);

		[DllImport("NMedia")]
		private static extern bool NSoundFormatIsValid(uint value);

		[DllImport("NMedia")]
		private static extern int NSoundFormatGetBlockSize(uint soundFormat, int length, out UIntPtr value);

		[DllImport("NMedia")]
		private static extern int NSoundFormatToStringN(uint soundFormat, HNString hFormat, out HNString hValue);

		[DllImport("NMedia")]
		private static extern NSoundType NSoundFormatGetSoundType(uint soundFormat);

		static NSoundFormat()
		{
			NTypeMap.Add(NSoundTypeTypeOf, typeof(NSoundType));
			// The native sound format type is registered with NSampleFormat passed as a further
			// CLR type in the same call, next to the sound type enum registered just before.
			NTypeMap.Add(NSoundFormatTypeOf, typeof(NSoundFormat), typeof(NSampleFormat));
		}

		#endregion

		#region Public static methods

		public static bool IsSoundTypeValid(NSoundType value)
		{
			return NSoundTypeIsValid(value);
		}

		/// <summary>
		/// Computes a block size from a bit width and a length without a format instance. The
		/// native status is checked, and the result is pointer sized.
		/// </summary>
		public static UIntPtr CalcBlockNativeSize(int bitsPerSample, int length)
		{
			UIntPtr value;
			NResult.Check(NSoundFormatCalcBlockSize(bitsPerSample, length, out value));
			return value;
		}

		public static int CalcBlockSize(int bitsPerSample, int length)
		{
			// checked makes the uint-to-int step throw OverflowException instead of wrapping. For
			// example, a native result of 3,000,000,000 fails here but is returned by
			// CalcBlockLongSize.
			return checked((int)(uint)CalcBlockNativeSize(bitsPerSample, length));
		}

		public static long CalcBlockLongSize(int bitsPerSample, int length)
		{
			return checked((long)(ulong)CalcBlockNativeSize(bitsPerSample, length));
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NSoundFormatTypeOf, true); }
		}

		public static NType NSoundTypeNativeType
		{
			get { return NObject.GetObject<NType>(NSoundTypeTypeOf, true); }
		}

		#endregion

		/// <summary>
		/// The packed format bits; every member reads this value and none changes it.
		/// </summary>
		private readonly uint _value;

		/// <summary>
		/// Private: raw values enter only through the explicit uint cast, which does not validate
		/// them, so check IsValid.
		/// </summary>
		private NSoundFormat(uint value)
		{
			_value = value;
		}

		public NSoundFormat(NSoundType soundType, int channelCount, NChannelFormat channelFormat, int bitsPerChannel)
			: this()
		{
			// The : this() call zero-fills _value before NSoundFormatCreate writes the packed
			// result. Which combinations of the four inputs are accepted is decided natively.
			NResult.Check(NSoundFormatCreate(soundType, channelCount, channelFormat, bitsPerChannel, out _value));
		}

		#region Public methods

		public override bool Equals(object obj)
		{
			if (obj is NSoundFormat)
			{
				NSoundFormat format = (NSoundFormat)obj;
				return _value == format._value;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Reuses the raw bits as the hash. Under the default unchecked context, a value with
			// the top bit set becomes a negative int.
			return (int)_value;
		}

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(string format)
		{
			HNString hValue;
			using (var hFormat = new NStringWrapper(format))
			{
				NResult.Check(NSoundFormatToStringN(_value, hFormat, out hValue));
			}
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// Does the same calculation as CalcBlockNativeSize, but takes the bit width from this
		/// format natively. GetBlockSize and GetBlockLongSize narrow the result with the same
		/// overflow checks.
		/// </summary>
		public UIntPtr GetBlockNativeSize(int length)
		{
			UIntPtr value;
			NResult.Check(NSoundFormatGetBlockSize(_value, length, out value));
			return value;
		}

		public int GetBlockSize(int length)
		{
			return checked((int)(uint)GetBlockNativeSize(length));
		}

		public long GetBlockLongSize(int length)
		{
			return checked((long)(ulong)GetBlockNativeSize(length));
		}

		public bool IsValid
		{
			get { return NSoundFormatIsValid(_value); }
		}

		public NSoundType SoundType
		{
			get { return NSoundFormatGetSoundType(_value); }
		}

		#endregion

		#region Public operators

		public static explicit operator uint(NSoundFormat soundFormat)
		{
			return soundFormat._value;
		}

		public static explicit operator NSoundFormat(uint value)
		{
			return new NSoundFormat(value);
		}

		public static bool operator ==(NSoundFormat soundFormat1, NSoundFormat soundFormat2)
		{
			return soundFormat1._value == soundFormat2._value;
		}

		public static bool operator !=(NSoundFormat soundFormat1, NSoundFormat soundFormat2)
		{
			return soundFormat1._value != soundFormat2._value;
		}

		#endregion
		#region INSampleFormat Members

		/// <summary>
		/// The INSampleFormat members pass the raw uint to NSampleFormat static helpers, so a sound
		/// format is decoded by the same shared routines as other sample formats.
		/// </summary>
		public NType GetChannelType()
		{
			return NSampleFormat.GetChannelType(_value);
		}

		/// <summary>
		/// Explicit interface implementations like this one are reachable only through an
		/// INSampleFormat reference. This keeps the extra channel, index, palette and plane members
		/// off NSoundFormat's own public surface.
		/// </summary>
		NExtraChannel INSampleFormat.ExtraChannel
		{
			get { return NSampleFormat.GetExtraChannel(_value); }
		}

		public int ChannelCount
		{
			get { return NSampleFormat.GetChannelCount(_value); }
		}

		public NChannelFormat ChannelFormat
		{
			get { return NSampleFormat.GetChannelFormat(_value); }
		}

		public int BitsPerChannel
		{
			get { return NSampleFormat.GetBitsPerChannel(_value); }
		}

		bool INSampleFormat.IsIndexed
		{
			get { return NSampleFormat.IsIndexed(_value); }
		}

		int INSampleFormat.BitsPerIndex
		{
			get { return NSampleFormat.GetBitsPerIndex(_value); }
		}

		int INSampleFormat.MaxPaletteLength
		{
			get { return NSampleFormat.GetMaxPaletteLength(_value); }
		}

		bool INSampleFormat.IsSeparated
		{
			get { return NSampleFormat.IsSeparated(_value); }
		}

		int INSampleFormat.PlaneCount
		{
			get { return NSampleFormat.GetPlaneCount(_value); }
		}

		public int BitsPerValue
		{
			get { return NSampleFormat.GetBitsPerValue(_value); }
		}

		public int BitsPerSample
		{
			get { return NSampleFormat.GetBitsPerSample(_value); }
		}

		int INSampleFormat.BitsPerPaletteEntry
		{
			get { return NSampleFormat.GetBitsPerPaletteEntry(_value); }
		}

		public int BytesPerChannel
		{
			get { return NSampleFormat.GetBytesPerChannel(_value); }
		}

		public int BytesPerValue
		{
			get { return NSampleFormat.GetBytesPerValue(_value); }
		}

		public int BytesPerSample
		{
			get { return NSampleFormat.GetBytesPerSample(_value); }
		}

		int INSampleFormat.BytesPerPaletteEntry
		{
			get { return NSampleFormat.GetBytesPerPaletteEntry(_value); }
		}

		#endregion

		#region IFormattable Members

		/// <summary>
		/// Forwards only the format to ToString(string); formatProvider is not passed on.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion

		#region IEquatable<NSoundFormat> Members

		public bool Equals(NSoundFormat other)
		{
			return (_value == other._value);
		}

		#endregion
	}
}
