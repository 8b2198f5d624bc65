/*
 * Pairs a finger position with an annotation code and formats the pair through the native
 * NBiometrics library. The static constructor registers the struct with NTypeMap against its
 * native type-of function, and NativeType looks that type up through the same function. ToString
 * with no arguments forwards a null format to ToString(string). That overload passes the struct by
 * reference to the native formatter and converts the returned string handle to a managed string.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifFPAnnotation : IFormattable
	{
		#region Private fields

		private BdifFPPosition fingerPosition;
		private BdifFPAnnotationCode annotationCode;
		
		#region Interop

		static BdifFPAnnotation()
		{
			NTypeMap.Add(BdifFPAnnotationTypeOf, typeof(BdifFPAnnotation));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifFPAnnotationTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifFPAnnotationToStringN([In] ref BdifFPAnnotation value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifFPAnnotationTypeOf, true); }
		}

		public BdifFPPosition FingerPosition
		{
			get { return fingerPosition; }
			set { fingerPosition = value; }
		}

		public BdifFPAnnotationCode AnnotationCode
		{
			get { return annotationCode; }
			set { annotationCode = value; }
		}

		#endregion

		#region Public constructors

		public BdifFPAnnotation(BdifFPPosition fingerPosition, BdifFPAnnotationCode annotationCode)
		{
			this.fingerPosition = fingerPosition;
			this.annotationCode = annotationCode;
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
				// The status code goes through NResult.Check before hValue is read. The format
				// wrapper stays alive until the native call has returned.
				NResult.Check(BdifFPAnnotationToStringN(ref this, fFormat.Value, out hValue));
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
