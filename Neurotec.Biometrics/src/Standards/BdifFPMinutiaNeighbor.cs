/*
 * Links a fingerprint minutia to a neighbor by index and ridge count, and formats the pair through
 * the native NBiometrics library by passing the struct itself by reference. The static constructor
 * sets Empty before it registers the type with NTypeMap.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifFPMinutiaNeighbor : IFormattable
	{
		/// <summary>
		/// Empty is index -1 with ridge count 255; it is not the all-zero default. Both new
		/// BdifFPMinutiaNeighbor() and default give index 0 and ridge count 0, which does not equal
		/// Empty. Test for Empty by comparing against this field, not against default.
		/// </summary>
		public static readonly BdifFPMinutiaNeighbor Empty;

		#region Private fields

		private int index;
		private byte ridgeCount;

		#region Interop

		static BdifFPMinutiaNeighbor()
		{
			Empty = new BdifFPMinutiaNeighbor(-1, 255);
			NTypeMap.Add(BdifFPMinutiaNeighborTypeOf, typeof(BdifFPMinutiaNeighbor));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifFPMinutiaNeighborTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifFPMinutiaNeighborToStringN([In] ref BdifFPMinutiaNeighbor value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifFPMinutiaNeighborTypeOf, true); }
		}

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public byte RidgeCount
		{
			get { return ridgeCount; }
			set { ridgeCount = value; }
		}

		#endregion

		#region Public constructors

		public BdifFPMinutiaNeighbor(int index, byte ridgeCount)
		{
			this.index = index;
			this.ridgeCount = ridgeCount;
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
				NResult.Check(BdifFPMinutiaNeighborToStringN(ref this, fFormat.Value, out hValue));
			}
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
