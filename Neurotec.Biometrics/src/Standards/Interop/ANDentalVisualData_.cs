/*
 * Converts dental visual records, made of an image view code plus two description strings, between
 * the managed ANDentalVisualData and its native struct. Create wraps both strings for the span of
 * the native create call, ToStruct reads the handles back as managed strings, and Dispose passes
 * the struct to the native dispose function. Each native result goes through NResult.Check.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANDentalVisualData_
	{
		public ANDentalImageCode imageViewCode;
		public IntPtr hAdditionalDescription;
		public IntPtr hComparisonDescription;

		[DllImport("NBiometrics")]
		private static extern int ANDentalVisualDataCreateN(
			ANDentalImageCode imageViewCode,
			[In] HNString hAdditionalDescription,
			[In] HNString hComparisonDescription,
			[Out] out ANDentalVisualData_ theValue);

		[DllImport("NBiometrics")]
		private static extern int ANDentalVisualDataDispose(
			[In] ref ANDentalVisualData_ value);

		public static ANDentalVisualData ToStruct(ref ANDentalVisualData_ value)
		{
			return new ANDentalVisualData(
				value.imageViewCode,
				new HNString(value.hAdditionalDescription, false).ToString(),
				new HNString(value.hComparisonDescription, false).ToString());
		}

		public static void Create(ANDentalVisualData value, out ANDentalVisualData_ v)
		{
			// Both wrappers stay alive until the native call returns. Afterward, v holds only
			// native handles.
			using (NStringWrapper m_AdditionalDescription = new NStringWrapper(value.AdditionalDescription))
			using (NStringWrapper m_ComparisonDescription = new NStringWrapper(value.ComparisonDescription))
			{
				NResult.Check(ANDentalVisualDataCreateN(value.ImageViewCode, m_AdditionalDescription, m_ComparisonDescription, out v));
			}
		}

		public static void Dispose(ref ANDentalVisualData_ value)
		{
			NResult.Check(ANDentalVisualDataDispose(ref value));
		}
	}
}
