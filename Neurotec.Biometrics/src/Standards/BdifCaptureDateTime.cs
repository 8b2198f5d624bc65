/*
 * Holds a capture date and time as separate year, month, day, hour, minute, second and millisecond
 * values, and asks the native NBiometrics library to format it. The static constructor registers
 * the struct with NTypeMap against its native type-of function. Every ToString overload ends in
 * one native call that receives the struct itself by reference. No value is range-checked here, so
 * a month of 13 or an hour of 99 is stored and passed on as given.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifCaptureDateTime : IFormattable
	{
		#region Private fields

		/// <summary>
		/// C# structs default to sequential layout, and ToString passes this struct by reference.
		/// The order and sizes of these fields are therefore what native code reads, and reordering
		/// or retyping them changes that view.
		/// </summary>
		private ushort year;
		private byte month;
		private byte day;
		private byte hour;
		private byte minute;
		private byte second;
		private ushort millisecond;

		#region Interop

		static BdifCaptureDateTime()
		{
			NTypeMap.Add(BdifCaptureDateTimeTypeOf, typeof(BdifCaptureDateTime));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifCaptureDateTimeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifCaptureDateTimeToStringN([In] ref BdifCaptureDateTime value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifCaptureDateTimeTypeOf, true); }
		}

		public ushort Year
		{
			get { return year; }
			set { year = value; }
		}

		public byte Month
		{
			get { return month; }
			set { month = value; }
		}

		public byte Day
		{
			get { return day; }
			set { day = value; }
		}

		public byte Hour
		{
			get { return hour; }
			set { hour = value; }
		}

		public byte Minute
		{
			get { return minute; }
			set { minute = value; }
		}

		public byte Second
		{
			get { return second; }
			set { second = value; }
		}

		public ushort Millisecond
		{
			get { return millisecond; }
			set { millisecond = value; }
		}

		#endregion

		#region Public constructors

		public BdifCaptureDateTime(ushort year, byte month, byte day, byte hour,
			byte minute, byte second, ushort millisecond)
		{
			this.year = year;
			this.month = month;
			this.day = day;
			this.hour = hour;
			this.minute = minute;
			this.second = second;
			this.millisecond = millisecond;
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(string format)
		{
			HNString hValue;

			using (NStringWrapper fFormat = new NStringWrapper(format))
			{
				NResult.Check(BdifCaptureDateTimeToStringN(ref this, fFormat.Value, out hValue));
			}
			// The format wrapper has already been disposed by this point. The returned handle is
			// released only after it has been copied into a managed string.
			using (hValue)
				return hValue.ToString();
		}

		#endregion

		#region Explicit interface implementations

		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion
	}
}
