/*
 * Converts patterned-injury records, a code and a descriptive text, between the managed
 * ANPatternedInjury and a native struct of two string handles. Create wraps both strings for the
 * native create call, ToStruct reads them back, and Dispose releases the struct natively.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANPatternedInjury_
	{
		/// <summary>
		/// Both fields are string handles, and the code is also a string here rather than an enum.
		/// </summary>
		public IntPtr hCode;
		public IntPtr hDescriptiveText;

		[DllImport("NBiometrics")]
		private static extern int ANPatternedInjuryCreateN(
			[In] HNString hCode,
			[In] HNString hDescriptiveText,
			[Out] out ANPatternedInjury_ theValue);

		[DllImport("NBiometrics")]
		private static extern int ANPatternedInjuryDispose(
			[In] ref ANPatternedInjury_ value);

		public static ANPatternedInjury ToStruct(ref ANPatternedInjury_ value)
		{
			return new ANPatternedInjury(
				new HNString(value.hCode, false).ToString(),
				new HNString(value.hDescriptiveText, false).ToString());
		}

		public static void Create(ANPatternedInjury value, out ANPatternedInjury_ v)
		{
			using (NStringWrapper m_Code = new NStringWrapper(value.Code))
			using (NStringWrapper m_DescriptiveText = new NStringWrapper(value.DescriptiveText))
			{
				NResult.Check(ANPatternedInjuryCreateN(m_Code, m_DescriptiveText, out v));
			}
		}

		public static void Dispose(ref ANPatternedInjury_ value)
		{
			NResult.Check(ANPatternedInjuryDispose(ref value));
		}
	}
}
