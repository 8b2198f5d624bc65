/*
 * Holds a red/green/blue color as a mutable three-byte value type and formats it to text through
 * native NMedia code. NRgbFormatter registers NRgb with NTypeMap in its static constructor and
 * performs the native string conversion. Every ToString overload of NRgb goes through it.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	internal static class NRgbFormatter
	{
		static NRgbFormatter()
		{
			NTypeMap.Add(NRgbTypeOf, typeof(NRgb));
		}

		[DllImport("NMedia")]
		private static extern int NRgbTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NRgbToStringN([In] ref NRgb value, HNString hFormat, out HNString hValue);
		/// <summary>
		/// value is already a copy of the caller's struct, so passing it by ref to native code
		/// cannot alter the caller's color.
		/// </summary>
		public static String ToString(NRgb value, String format)
		{
			HNString hValue;
			using (var nsFormat = new NStringWrapper(format))
			{
				NResult.Check(NRgbToStringN(ref value, nsFormat, out hValue));
			}
			using (hValue)
			{
				return hValue.ToString();
			}
		}
	}

	[Serializable]
	public struct NRgb : IFormattable
	{
		public override String ToString()
		{
			return ToString(null);
		}

		public String ToString(String format)
		{
			return NRgbFormatter.ToString(this, format);
		}

		String IFormattable.ToString(String format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		public NRgb(Byte red, Byte green, Byte blue)
		{
			this._red = red;
			this._green = green;
			this._blue = blue;
		}

		/// <summary>
		/// Requires exactly three bytes, in the order red, green, blue, the same order ToArray
		/// returns. Null throws ArgumentNullException; any other length throws ArgumentException.
		/// </summary>
		public NRgb(Byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (value.Length == 3)
			{
				this._red = value[0];
				this._green = value[1];
				this._blue = value[2];
			}
			else
			{
				throw new ArgumentException("Invalid value array length", "value");
			}
		}

		/// <summary>
		/// Builds a new array on each call, so changing it does not affect this color.
		/// </summary>
		public Byte[] ToArray()
		{
			return new Byte[] { _red, _green, _blue };
		}

		private Byte _red;
		public Byte Red
		{
			get { return _red; }
			set { _red = value; }
		}

		private Byte _green;
		public Byte Green
		{
			get { return _green; }
			set { _green = value; }
		}

		private Byte _blue;
		public Byte Blue
		{
			get { return _blue; }
			set { _blue = value; }
		}
	}
}
