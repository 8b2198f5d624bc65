/*
 * Describes one face feature point by type, code and x, y and z coordinates, and formats it
 * through the native NBiometrics library by passing the struct itself by reference. The static
 * constructor registers the struct with NTypeMap against its native type-of function. The two
 * shorter constructors chain into the five-argument one, so all field assignment happens in one
 * place.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifFaceFeaturePoint : IFormattable
	{
		#region Private fields

		private BdifFaceFeaturePointType type;
		private byte code;
		private uint x;
		private uint y;
		private uint z;

		#region Interop

		static BdifFaceFeaturePoint()
		{
			NTypeMap.Add(BdifFaceFeaturePointTypeOf, typeof(BdifFaceFeaturePoint));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifFaceFeaturePointTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifFaceFeaturePointToStringN([In] ref BdifFaceFeaturePoint value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifFaceFeaturePointTypeOf, true); }
		}

		public BdifFaceFeaturePointType Type
		{
			get { return type; }
			set { type = value; }
		}

		public byte Code
		{
			get { return code; }
			set { code = value; }
		}

		public uint X
		{
			get { return x; }
			set { x = value; }
		}

		public uint Y
		{
			get { return y; }
			set { y = value; }
		}

		public uint Z
		{
			get { return z; }
			set { z = value; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Fills in Point2D and a z of 0. For example, new BdifFaceFeaturePoint(5, 10, 20) gives
		/// type Point2D, code 5, x 10, y 20 and z 0.
		/// </summary>
		public BdifFaceFeaturePoint(byte code, uint x, uint y) : this(BdifFaceFeaturePointType.Point2D, code, x, y, 0)
		{
		}

		/// <summary>
		/// Sets z to 0 whatever type is given. A nonzero z must be set through Z afterwards or
		/// passed to the five-argument constructor.
		/// </summary>
		public BdifFaceFeaturePoint(BdifFaceFeaturePointType type, byte code, uint x, uint y) : this(type, code, x, y, 0)
		{
		}

		public BdifFaceFeaturePoint(BdifFaceFeaturePointType type, byte code, uint x, uint y, uint z)
		{
			this.type = type;
			this.code = code;
			this.x = x;
			this.y = y;
			this.z = z;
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
				NResult.Check(BdifFaceFeaturePointToStringN(ref this, fFormat.Value, out hValue));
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
