/*
 * Records a quality score together with the vendor and algorithm IDs that produced it, and formats
 * the three values through the native NBiometrics library. The static constructor registers the
 * struct with NTypeMap, and NativeType reads the native type through the same type-of function.
 * ToString passes the struct itself by reference, so native code reads the byte-then-two-ushort
 * field layout as declared.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifQualityBlock : IFormattable
	{
		#region Private fields

		private byte qualityScore;
		private ushort qualityAlgorithmVendorId;
		private ushort qualityAlgorithmId;

		#region Interop

		static BdifQualityBlock()
		{
			NTypeMap.Add(BdifQualityBlockTypeOf, typeof(BdifQualityBlock));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifQualityBlockTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifQualityBlockToStringN([In] ref BdifQualityBlock value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifQualityBlockTypeOf, true); }
		}

		public byte QualityScore
		{
			get { return qualityScore; }
			set { qualityScore = value; }
		}

		public ushort QualityAlgorithmVendorId
		{
			get { return qualityAlgorithmVendorId; }
			set { qualityAlgorithmVendorId = value; }
		}

		public ushort QualityAlgorithmId
		{
			get { return qualityAlgorithmId; }
			set { qualityAlgorithmId = value; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Vendor and algorithm IDs are both ushort, so passing them in swapped order compiles
		/// silently. The score is a byte, so values above 255 do not fit without a cast.
		/// </summary>
		public BdifQualityBlock(byte qualityScore, ushort qualityAlgorithmVendorId, ushort qualityAlgorithmId)
		{
			this.qualityScore = qualityScore;
			this.qualityAlgorithmVendorId = qualityAlgorithmVendorId;
			this.qualityAlgorithmId = qualityAlgorithmId;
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
				NResult.Check(BdifQualityBlockToStringN(ref this, fFormat.Value, out hValue));
			}
			using (hValue)
				return hValue.ToString();
		}

		#endregion

		#region Explicit interface implementations

		/// <summary>
		/// Ignores formatProvider and forwards only the format string.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion
	}
}
