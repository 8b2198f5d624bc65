/*
 * Wraps a 32-bit pixel format code in an immutable value type and passes most questions about it
 * to native NMedia functions. The static constructor builds the named predefined formats from
 * fixed codes. It also registers NPixelFormat and NPixelType with NTypeMap, which the NativeType
 * getters rely on. Instance methods pass _value to a native call, hand any returned status to
 * NResult.Check, and wrap any returned code in a new struct, so the receiver is left as it was.
 * Channel, index, plane and byte-size properties are answered instead by NSampleFormat helpers
 * applied to the same code.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Media;

namespace Neurotec.Images
{
	/// <summary>
	/// Equals, GetHashCode and the == and != operators all compare only the raw code. Two formats
	/// are therefore equal exactly when their codes match, whether or not that code is valid.
	/// </summary>
	[Serializable]
	public struct NPixelFormat : INSampleFormat, IFormattable, IEquatable<NPixelFormat>
	{
		/// <summary>
		/// Undefined holds code 0, the same code a default(NPixelFormat) carries. An uninitialized
		/// field of this type therefore compares equal to Undefined.
		/// </summary>
		public static readonly NPixelFormat Undefined;
		public static readonly NPixelFormat Grayscale1U;
		public static readonly NPixelFormat Grayscale2U;
		public static readonly NPixelFormat Grayscale4U;
		public static readonly NPixelFormat Grayscale8U;
		public static readonly NPixelFormat Grayscale8S;
		public static readonly NPixelFormat GrayscaleA8U;
		public static readonly NPixelFormat GrayscaleA8S;
		public static readonly NPixelFormat GrayscalePA8U;
		public static readonly NPixelFormat GrayscalePA8S;
		public static readonly NPixelFormat Grayscale16U;
		public static readonly NPixelFormat Grayscale16S;
		public static readonly NPixelFormat GrayscaleA16U;
		public static readonly NPixelFormat GrayscaleA16S;
		public static readonly NPixelFormat GrayscalePA16U;
		public static readonly NPixelFormat GrayscalePA16S;
		public static readonly NPixelFormat Grayscale32U;
		public static readonly NPixelFormat Grayscale32S;
		public static readonly NPixelFormat GrayscaleA32U;
		public static readonly NPixelFormat GrayscaleA32S;
		public static readonly NPixelFormat GrayscalePA32U;
		public static readonly NPixelFormat GrayscalePA32S;
		public static readonly NPixelFormat Grayscale64U;
		public static readonly NPixelFormat Grayscale64S;
		public static readonly NPixelFormat GrayscaleA64U;
		public static readonly NPixelFormat GrayscaleA64S;
		public static readonly NPixelFormat GrayscalePA64U;
		public static readonly NPixelFormat GrayscalePA64S;
		public static readonly NPixelFormat Grayscale32F;
		public static readonly NPixelFormat GrayscaleA32F;
		public static readonly NPixelFormat GrayscalePA32F;
		public static readonly NPixelFormat Grayscale64F;
		public static readonly NPixelFormat GrayscaleA64F;
		public static readonly NPixelFormat GrayscalePA64F;
		public static readonly NPixelFormat Rgb8U;
		public static readonly NPixelFormat Rgb8S;
		public static readonly NPixelFormat RgbA8U;
		public static readonly NPixelFormat RgbA8S;
		public static readonly NPixelFormat RgbPA8U;
		public static readonly NPixelFormat RgbPA8S;
		public static readonly NPixelFormat Rgb16U;
		public static readonly NPixelFormat Rgb16S;
		public static readonly NPixelFormat RgbA16U;
		public static readonly NPixelFormat RgbA16S;
		public static readonly NPixelFormat RgbPA16U;
		public static readonly NPixelFormat RgbPA16S;
		public static readonly NPixelFormat Rgb32U;
		public static readonly NPixelFormat Rgb32S;
		public static readonly NPixelFormat RgbA32U;
		public static readonly NPixelFormat RgbA32S;
		public static readonly NPixelFormat RgbPA32U;
		public static readonly NPixelFormat RgbPA32S;
		public static readonly NPixelFormat Rgb64U;
		public static readonly NPixelFormat Rgb64S;
		public static readonly NPixelFormat RgbA64U;
		public static readonly NPixelFormat RgbA64S;
		public static readonly NPixelFormat RgbPA64U;
		public static readonly NPixelFormat RgbPA64S;
		public static readonly NPixelFormat Rgb32F;
		public static readonly NPixelFormat RgbA32F;
		public static readonly NPixelFormat RgbPA32F;
		public static readonly NPixelFormat Rgb64F;
		public static readonly NPixelFormat RgbA64F;
		public static readonly NPixelFormat RgbPA64F;
		public static readonly NPixelFormat Rgb8UIndexed1;
		public static readonly NPixelFormat Rgb8UIndexed2;
		public static readonly NPixelFormat Rgb8UIndexed4;
		public static readonly NPixelFormat Rgb8UIndexed8;
		public static readonly NPixelFormat RgbA8UIndexed1;
		public static readonly NPixelFormat RgbA8UIndexed2;
		public static readonly NPixelFormat RgbA8UIndexed4;
		public static readonly NPixelFormat RgbA8UIndexed8;

		/// <summary>
		/// The packed format code. Every property and native call reads it, and it is readonly, so
		/// an instance keeps its code for its whole life.
		/// </summary>
		private readonly uint _value;

		/// <summary>
		/// Runs before any static field is read or any constructor runs. The named formats are
		/// therefore assigned, and both type mappings registered, before callers can observe them.
		/// </summary>
		static NPixelFormat()
		{
			Undefined = new NPixelFormat(0u);
			Grayscale1U = new NPixelFormat(0x00001001u);
			Grayscale2U = new NPixelFormat(0x00101001u);
			Grayscale4U = new NPixelFormat(0x00201001u);
			Grayscale8U = new NPixelFormat(0x00301001u);
			Grayscale8S = new NPixelFormat(0x00311001u);
			GrayscaleA8U = new NPixelFormat(0x00302101u);
			GrayscaleA8S = new NPixelFormat(0x00312101u);
			GrayscalePA8U = new NPixelFormat(0x00302201u);
			GrayscalePA8S = new NPixelFormat(0x00312201u);
			Grayscale16U = new NPixelFormat(0x00401001u);
			Grayscale16S = new NPixelFormat(0x00411001u);
			GrayscaleA16U = new NPixelFormat(0x00402101u);
			GrayscaleA16S = new NPixelFormat(0x00412101u);
			GrayscalePA16U = new NPixelFormat(0x00402201u);
			GrayscalePA16S = new NPixelFormat(0x00412201u);
			Grayscale32U = new NPixelFormat(0x00501001u);
			Grayscale32S = new NPixelFormat(0x00511001u);
			GrayscaleA32U = new NPixelFormat(0x00502101u);
			GrayscaleA32S = new NPixelFormat(0x00512101u);
			GrayscalePA32U = new NPixelFormat(0x00502201u);
			GrayscalePA32S = new NPixelFormat(0x00512201u);
			Grayscale64U = new NPixelFormat(0x00601001u);
			Grayscale64S = new NPixelFormat(0x00611001u);
			GrayscaleA64U = new NPixelFormat(0x00602101u);
			GrayscaleA64S = new NPixelFormat(0x00612101u);
			GrayscalePA64U = new NPixelFormat(0x00602201u);
			GrayscalePA64S = new NPixelFormat(0x00612201u);
			Grayscale32F = new NPixelFormat(0x00521001u);
			GrayscaleA32F = new NPixelFormat(0x00522101u);
			GrayscalePA32F = new NPixelFormat(0x00522201u);
			Grayscale64F = new NPixelFormat(0x00621001u);
			GrayscaleA64F = new NPixelFormat(0x00622101u);
			GrayscalePA64F = new NPixelFormat(0x00622201u);
			Rgb8U = new NPixelFormat(0x00303003u);
			Rgb8S = new NPixelFormat(0x00313003u);
			RgbA8U = new NPixelFormat(0x00304103u);
			RgbA8S = new NPixelFormat(0x00314103u);
			RgbPA8U = new NPixelFormat(0x00304203u);
			RgbPA8S = new NPixelFormat(0x00314203u);
			Rgb16U = new NPixelFormat(0x00403003u);
			Rgb16S = new NPixelFormat(0x00413003u);
			RgbA16U = new NPixelFormat(0x00404103u);
			RgbA16S = new NPixelFormat(0x00414103u);
			RgbPA16U = new NPixelFormat(0x00404203u);
			RgbPA16S = new NPixelFormat(0x00414203u);
			Rgb32U = new NPixelFormat(0x00503003u);
			Rgb32S = new NPixelFormat(0x00513003u);
			RgbA32U = new NPixelFormat(0x00504103u);
			RgbA32S = new NPixelFormat(0x00514103u);
			RgbPA32U = new NPixelFormat(0x00504203u);
			RgbPA32S = new NPixelFormat(0x00514203u);
			Rgb64U = new NPixelFormat(0x00603003u);
			Rgb64S = new NPixelFormat(0x00613003u);
			RgbA64U = new NPixelFormat(0x00604103u);
			RgbA64S = new NPixelFormat(0x00614103u);
			RgbPA64U = new NPixelFormat(0x00604203u);
			RgbPA64S = new NPixelFormat(0x00614203u);
			Rgb32F = new NPixelFormat(0x00523003u);
			RgbA32F = new NPixelFormat(0x00524103u);
			RgbPA32F = new NPixelFormat(0x00524203u);
			Rgb64F = new NPixelFormat(0x00623003u);
			RgbA64F = new NPixelFormat(0x00624103u);
			RgbPA64F = new NPixelFormat(0x00624203u);
			Rgb8UIndexed1 = new NPixelFormat(0x01303003u);
			Rgb8UIndexed2 = new NPixelFormat(0x02303003u);
			Rgb8UIndexed4 = new NPixelFormat(0x03303003u);
			Rgb8UIndexed8 = new NPixelFormat(0x04303003u);
			RgbA8UIndexed1 = new NPixelFormat(0x01304103u);
			RgbA8UIndexed2 = new NPixelFormat(0x02304103u);
			RgbA8UIndexed4 = new NPixelFormat(0x03304103u);
			RgbA8UIndexed8 = new NPixelFormat(0x04304103u);
			// Associates the native NPixelType type getter with the managed NPixelType enum.
			NTypeMap.Add(NPixelTypeTypeOf, typeof(NPixelType));
			// Passes NSampleFormat as a second managed type next to NPixelFormat for the same
			// native type getter.
			NTypeMap.Add(NPixelFormatTypeOf, typeof(NPixelFormat), typeof(NSampleFormat));
		}

		/// <summary>
		/// Looks up the native type object through the NPixelFormatTypeOf getter, which the static
		/// constructor has already registered by the time this runs.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NPixelFormatTypeOf, true);
			}
		}

		/// <summary>
		/// Same lookup as NativeType, but through the NPixelType type getter.
		/// </summary>
		public static NType NPixelTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NPixelTypeTypeOf, true);
			}
		}

		[DllImport("NMedia")]
		private static extern int NPixelTypeTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern bool NPixelTypeIsValid(NPixelType value);
		/// <summary>
		/// No managed checks are made; the answer comes straight from native code.
		/// </summary>
		public static bool IsPixelTypeValid(NPixelType value)
		{
			return NPixelTypeIsValid(value);
		}

		[DllImport("NMedia")]
		private static extern bool NPixelTypeCanBeIndexed(NPixelType pixelType);
		/// <summary>
		/// As with IsPixelTypeValid, the decision is made entirely in native code.
		/// </summary>
		public static bool CanPixelTypeBeIndexed(NPixelType pixelType)
		{
			return NPixelTypeCanBeIndexed(pixelType);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NPixelFormatCalcRowSize(int bitsPerPixel, uint length, nuint alignment, out nuint value);
		/// <summary>
		/// Computes a row size natively from bitsPerPixel, length and alignment. A negative
		/// alignment is rejected here because the cast to nuint would otherwise turn it into a huge
		/// unsigned value; for example, -1 would become nuint.MaxValue. The native status is passed
		/// to NResult.Check before the out value is returned.
		/// </summary>
		public static nuint CalcRowNativeSize(int bitsPerPixel, uint length, int alignment)
		{
			if (alignment < 0) throw new ArgumentOutOfRangeException(nameof(alignment), $"{nameof(alignment)} is less than zero");
			nuint value;
			NResult.Check(NPixelFormatCalcRowSize(bitsPerPixel, length, (nuint)alignment, out value));
			return value;
		}
		/// <summary>
		/// Narrows through uint to int inside checked, so a result above int.MaxValue throws
		/// OverflowException instead of wrapping. For example, a 3,000,000,000-byte row fails here
		/// but fits CalcRowLongSize.
		/// </summary>
		public static int CalcRowSize(int bitsPerPixel, uint length, int alignment)
		{
			return checked((int)(uint)CalcRowNativeSize(bitsPerPixel, length, alignment));
		}
		/// <summary>
		/// Widens through ulong to long under checked, so only a native result above long.MaxValue
		/// can throw.
		/// </summary>
		public static long CalcRowLongSize(int bitsPerPixel, uint length, int alignment)
		{
			return checked((long)(ulong)CalcRowNativeSize(bitsPerPixel, length, alignment));
		}

		/// <summary>
		/// The overloads without an alignment pass 1, which the negative check accepts. For
		/// example, CalcRowNativeSize(24, 10) becomes CalcRowNativeSize(24, 10, 1).
		/// </summary>
		public static nuint CalcRowNativeSize(int bitsPerPixel, uint length)
		{
			return CalcRowNativeSize(bitsPerPixel, length, 1);
		}
		public static int CalcRowSize(int bitsPerPixel, uint length)
		{
			return CalcRowSize(bitsPerPixel, length, 1);
		}

		public static long CalcRowLongSize(int bitsPerPixel, uint length)
		{
			return CalcRowLongSize(bitsPerPixel, length, 1);
		}

		/// <summary>
		/// Stores any code without validation; IsValid asks native code whether the code is
		/// meaningful. The explicit conversion from uint goes through this constructor.
		/// </summary>
		public NPixelFormat(uint value)
		{
			this._value = value;
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatCreate(NPixelType pixelType, NExtraChannel extraChannel, int channelCount, NChannelFormat channelFormat, int bitsPerChannel, int bitsPerIndex, bool isSeparated, out uint value);
		/// <summary>
		/// Native code packs the components into a code written straight into _value through the
		/// out parameter. The returned status goes to NResult.Check.
		/// </summary>
		public NPixelFormat(NPixelType pixelType, NExtraChannel extraChannel, int channelCount, NChannelFormat channelFormat, int bitsPerChannel, int bitsPerIndex, bool isSeparated)
		{
			NResult.Check(NPixelFormatCreate(pixelType, extraChannel, channelCount, channelFormat, bitsPerChannel, bitsPerIndex, isSeparated, out _value));
		}

		/// <summary>
		/// Returns false for null and for any object that is not an NPixelFormat, including a boxed
		/// uint holding the same code.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is NPixelFormat)
			{
				var pf = (NPixelFormat)obj;
				return _value == pf._value;
			}
			return false;
		}

		public bool Equals(NPixelFormat other)
		{
			return _value == other._value;
		}

		/// <summary>
		/// Uses the code's bits as the hash, which matches Equals comparing only _value.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)_value;
		}

		/// <summary>
		/// Passes a null format, leaving the default text up to the native formatter.
		/// </summary>
		public override string ToString()
		{
			return ToString(null);
		}

		[DllImport("NMedia")]
		private static extern bool NPixelFormatIsValid(uint value);
		/// <summary>
		/// Recomputed by a native call on every read; nothing is cached.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return NPixelFormatIsValid(_value);
			}
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetIndexed(uint pixelFormat, int bitsPerIndex, out uint value);
		/// <summary>
		/// Returns a new format and leaves this one unchanged. Native code decides whether
		/// bitsPerIndex fits this format, and its status goes to NResult.Check.
		/// </summary>
		public NPixelFormat GetIndexed(int bitsPerIndex)
		{
			uint value;
			NResult.Check(NPixelFormatGetIndexed(_value, bitsPerIndex, out value));
			return new NPixelFormat(value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetNonIndexed(uint pixelFormat, out uint value);
		/// <summary>
		/// Like GetIndexed, this produces a separate struct from the native result and does not
		/// touch the receiver.
		/// </summary>
		public NPixelFormat GetNonIndexed()
		{
			uint value;
			NResult.Check(NPixelFormatGetNonIndexed(_value, out value));
			return new NPixelFormat(value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetSeparated(uint pixelFormat, out uint value);
		/// <summary>
		/// The native call derives the new code from _value alone; the result comes back as a new
		/// instance.
		/// </summary>
		public NPixelFormat GetSeparated()
		{
			uint value;
			NResult.Check(NPixelFormatGetSeparated(_value, out value));
			return new NPixelFormat(value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetNonSeparated(uint pixelFormat, out uint value);
		public NPixelFormat GetNonSeparated()
		{
			uint value;
			NResult.Check(NPixelFormatGetNonSeparated(_value, out value));
			return new NPixelFormat(value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetWithExtraChannel(uint pixelFormat, NExtraChannel extraChannel, out uint value);
		/// <summary>
		/// The extraChannel value is passed through unchecked; native code decides whether it
		/// applies to this format.
		/// </summary>
		public NPixelFormat GetWithExtraChannel(NExtraChannel extraChannel)
		{
			uint value;
			NResult.Check(NPixelFormatGetWithExtraChannel(_value, extraChannel, out value));
			return new NPixelFormat(value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetRowSize(uint pixelFormat, uint length, nuint alignment, out nuint value);
		/// <summary>
		/// Instance form of CalcRowNativeSize that sends this format's code instead of a
		/// caller-supplied bits-per-pixel. The negative-alignment guard exists for the same reason
		/// as in CalcRowNativeSize.
		/// </summary>
		public nuint GetRowNativeSize(uint length, int alignment)
		{
			if (alignment < 0) throw new ArgumentOutOfRangeException(nameof(alignment), $"{nameof(alignment)} is less than zero");
			nuint value;
			NResult.Check(NPixelFormatGetRowSize(_value, length, (nuint)alignment, out value));
			return value;
		}
		public int GetRowSize(uint length, int alignment)
		{
			// Same checked narrowing as CalcRowSize: a native size above int.MaxValue throws
			// OverflowException.
			return checked((int)(uint)GetRowNativeSize(length, alignment));
		}
		public long GetRowLongSize(uint length, int alignment)
		{
			return checked((long)(ulong)GetRowNativeSize(length, alignment));
		}

		/// <summary>
		/// Defaults alignment to 1, matching the static overloads.
		/// </summary>
		public nuint GetRowNativeSize(uint length)
		{
			return GetRowNativeSize(length, 1);
		}
		public int GetRowSize(uint length)
		{
			return GetRowSize(length, 1);
		}

		public long GetRowLongSize(uint length)
		{
			return GetRowLongSize(length, 1);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetPaletteSize(uint pixelFormat, int length, out nuint value);
		/// <summary>
		/// length goes to native code with no managed range check. The native size is narrowed to
		/// int under checked, so a value above int.MaxValue throws OverflowException.
		/// </summary>
		public int GetPaletteSize(int length)
		{
			nuint value;
			NResult.Check(NPixelFormatGetPaletteSize(_value, length, out value));
			return checked((int)(uint)value);
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatToStringN(uint pixelFormat, HNString hFormat, out HNString hValue);
		/// <summary>
		/// The format string is wrapped in an NStringWrapper, which is disposed as soon as the
		/// native call returns. hValue is declared outside that block so it can be converted and
		/// then disposed in the second using block.
		/// </summary>
		public string ToString(string format)
		{
			HNString hValue;
			using (var nsFormat = new NStringWrapper(format))
			{
				NResult.Check(NPixelFormatToStringN(_value, nsFormat, out hValue));
			}
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// formatProvider is ignored; only the format string reaches native code.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		[DllImport("NMedia")]
		private static extern NPixelType NPixelFormatGetPixelType(uint pixelFormat);
		/// <summary>
		/// This getter and BitsPerPixel return the native value directly, so there is no status for
		/// NResult.Check.
		/// </summary>
		public NPixelType PixelType
		{
			get
			{
				return NPixelFormatGetPixelType(_value);
			}
		}

		[DllImport("NMedia")]
		private static extern int NPixelFormatGetBitsPerPixel(uint pixelFormat);
		public int BitsPerPixel
		{
			get
			{
				return NPixelFormatGetBitsPerPixel(_value);
			}
		}

		[DllImport("NMedia")]
		private static extern nuint NPixelFormatGetBytesPerPixel(uint pixelFormat);
		/// <summary>
		/// Narrows the native size to int under checked, so an oversized value throws
		/// OverflowException rather than wrapping.
		/// </summary>
		public int BytesPerPixel
		{
			get
			{
				return checked((int)(uint)NPixelFormatGetBytesPerPixel(_value));
			}
		}

		/// <summary>
		/// Together with the conversion from uint, this round-trips exactly: (uint)(NPixelFormat)x
		/// == x for any x.
		/// </summary>
		public static explicit operator uint(NPixelFormat pixelFormat)
		{
			return pixelFormat._value;
		}

		public static explicit operator NPixelFormat(uint value)
		{
			return new NPixelFormat(value);
		}

		public static bool operator ==(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1._value == pixelFormat2._value;
		}

		public static bool operator !=(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1._value != pixelFormat2._value;
		}

		/// <summary>
		/// From here on, properties decode the code through NSampleFormat static helpers rather
		/// than the NPixelFormat native entry points.
		/// </summary>
		public NType GetChannelType()
		{
			return NSampleFormat.GetChannelType(_value);
		}

		public NExtraChannel ExtraChannel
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

		public bool IsIndexed
		{
			get { return NSampleFormat.IsIndexed(_value); }
		}

		public int BitsPerIndex
		{
			get { return NSampleFormat.GetBitsPerIndex(_value); }
		}

		public int MaxPaletteLength
		{
			get { return NSampleFormat.GetMaxPaletteLength(_value); }
		}

		public bool IsSeparated
		{
			get { return NSampleFormat.IsSeparated(_value); }
		}

		public int PlaneCount
		{
			get { return NSampleFormat.GetPlaneCount(_value); }
		}

		public int BitsPerValue
		{
			get { return NSampleFormat.GetBitsPerValue(_value); }
		}

		/// <summary>
		/// Reachable only through INSampleFormat, because it is an explicit interface
		/// implementation and not a public member of the struct.
		/// </summary>
		int INSampleFormat.BitsPerSample
		{
			get { return NSampleFormat.GetBitsPerSample(_value); }
		}

		public int BitsPerPaletteEntry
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

		/// <summary>
		/// Like BitsPerSample, this is visible only when the struct is used as INSampleFormat.
		/// </summary>
		int INSampleFormat.BytesPerSample
		{
			get { return NSampleFormat.GetBytesPerSample(_value); }
		}

		public int BytesPerPaletteEntry
		{
			get { return NSampleFormat.GetBytesPerPaletteEntry(_value); }
		}
	}
}
