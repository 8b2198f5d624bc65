/*
 * Holds a quality score together with the vendor and algorithm identifiers that produced it, as a
 * plain value type whose layout is shared with the NBiometrics native library. The static
 * constructor registers the native type with NTypeMap before the struct is used. All text
 * formatting is handed to native code, which receives the struct by reference.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	[Serializable]
	public struct NBiometricQualityBlock : IFormattable
	{
		#region Private fields

		/// <summary>
		/// Field order and types make up the layout the native side reads through the by-reference
		/// parameter, so reordering or retyping these fields changes what it sees.
		/// </summary>
		private byte qualityScore;
		private ushort qualityAlgorithmVendorId;
		private ushort qualityAlgorithmId;

		#endregion

		#region Imports

		#region NBiometricQualityBlockTypeOf

		[DllImport("NBiometrics")]
		private static extern int NBiometricQualityBlockTypeOf(out HNObject hValue);

		#endregion

		#region NBiometricQualityBlockToStringN

		[DllImport("NBiometrics")]
		private static extern int NBiometricQualityBlockToStringN(
			[In] ref NBiometricQualityBlock value,
			HNString hFormat,
			out HNString hValue
		);

		#endregion

		#endregion

		static NBiometricQualityBlock()
		{
			NTypeMap.Add(NBiometricQualityBlockTypeOf, typeof(NBiometricQualityBlock));
		}

		#region Properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NBiometricQualityBlockTypeOf, true); } }
		#endregion

		#region Public constructors

		public NBiometricQualityBlock(
			byte qualityScore,
			ushort qualityAlgorithmVendorId,
			ushort qualityAlgorithmId
		)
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
			// The native call writes a new string handle into hValue, and its status goes through
			// NResult.Check before hValue is read.
			using (var hFormat = new NStringWrapper(format))
				NResult.Check(NBiometricQualityBlockToStringN(ref this, hFormat, out hValue));
			// Disposes the native string handle once it has been converted to a managed string.
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		#endregion

		#region Public properties
		public byte QualityScore { get { return qualityScore; } set { qualityScore = value; } }
		public ushort QualityAlgorithmVendorId { get { return qualityAlgorithmVendorId; } set { qualityAlgorithmVendorId = value; } }
		public ushort QualityAlgorithmId { get { return qualityAlgorithmId; } set { qualityAlgorithmId = value; } }

		#endregion

		#region IFormattable

		/// <summary>
		/// The format provider is ignored, and only the format string reaches the native formatter.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider) => ToString(format);

		#endregion
	}
}
