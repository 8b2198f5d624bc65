/*
 * Describes one feature point by a code, an x/y position and a confidence byte, as a value type
 * mirrored by the NBiometrics native library. Registration with NTypeMap happens in the static
 * constructor. Formatting hands the struct by reference to native code along with an optional
 * format string.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	[Serializable]
	public struct NLFeaturePoint : IFormattable
	{
		#region Private fields

		/// <summary>
		/// These four fields, in this order, form the layout the native formatter reads. X and Y
		/// are unsigned 16-bit values, so coordinates run from 0 to 65535.
		/// </summary>
		private ushort code;
		private ushort x;
		private ushort y;
		private byte confidence;

		#endregion

		#region Imports

		#region NLFeaturePointTypeOf

		[DllImport("NBiometrics")]
		private static extern int NLFeaturePointTypeOf(out HNObject hValue);

		#endregion

		#region NLFeaturePointToStringN

		[DllImport("NBiometrics")]
		private static extern int NLFeaturePointToStringN(
			[In] ref NLFeaturePoint value,
			HNString hFormat,
			out HNString hValue
		);

		#endregion

		#endregion

		static NLFeaturePoint()
		{
			NTypeMap.Add(NLFeaturePointTypeOf, typeof(NLFeaturePoint));
		}

		#region Properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NLFeaturePointTypeOf, true); } }
		#endregion

		#region Public constructors

		/// <summary>
		/// When confidence is omitted it is set to 254, so new NLFeaturePoint(1, 10, 20) has
		/// Confidence 254.
		/// </summary>
		public NLFeaturePoint(ushort code, ushort x, ushort y) : this(code, x, y, 254)
		{
		}

		public NLFeaturePoint(ushort code, ushort x, ushort y, byte confidence)
		{
			this.code = code;
			this.x = x;
			this.y = y;
			this.confidence = confidence;
		}
		#endregion

		#region Public methods

		public override string ToString()
		{
			// A null format is still wrapped and passed on, and the native side chooses the
			// resulting text.
			return ToString(null);
		}

		public string ToString(string format)
		{
			HNString hValue;
			using (var hFormat = new NStringWrapper(format))
				NResult.Check(NLFeaturePointToStringN(ref this, hFormat, out hValue));
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		#endregion

		#region Public properties
		public ushort Code { get { return code; } set { code = value; } }
		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public byte Confidence { get { return confidence; } set { confidence = value; } }

		#endregion

		#region IFormattable

		string IFormattable.ToString(string format, IFormatProvider formatProvider) => ToString(format);

		#endregion
	}
}
