/*
 * Pairs a certification authority ID with a certification scheme ID, both unsigned 16-bit values,
 * and formats the pair through the native NBiometrics library. A static constructor registers the
 * struct with NTypeMap. ToString hands the struct itself by reference to a native formatter, so
 * the declared field layout is what that code reads.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifCertificationBlock : IFormattable
	{
		#region Private fields

		private ushort certificationAuthorityId;
		private ushort certificationSchemeId;

		#region Interop

		static BdifCertificationBlock()
		{
			NTypeMap.Add(BdifCertificationBlockTypeOf, typeof(BdifCertificationBlock));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifCertificationBlockTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifCertificationBlockToStringN([In] ref BdifCertificationBlock value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifCertificationBlockTypeOf, true); }
		}

		public ushort CertificationAuthorityId
		{
			get { return certificationAuthorityId; }
			set { certificationAuthorityId = value; }
		}

		public ushort CertificationSchemeId
		{
			get { return certificationSchemeId; }
			set { certificationSchemeId = value; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Both arguments are ushort, so swapping authority and scheme compiles without error.
		/// Callers must keep the order: authority first, scheme second.
		/// </summary>
		public BdifCertificationBlock(ushort certificationAuthorityId, ushort certificationSchemeId)
		{
			this.certificationAuthorityId = certificationAuthorityId;
			this.certificationSchemeId = certificationSchemeId;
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
				NResult.Check(BdifCertificationBlockToStringN(ref this, fFormat.Value, out hValue));
			}
			using (hValue)
				return hValue.ToString();
		}

		#endregion

		#region Explicit interface implementations

		/// <summary>
		/// The format provider is not used; only the format string reaches the native formatter.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion
	}
}
