/*
 * Converts acquisition-source records between the managed ANAcquisitionSource and a native struct
 * with sequential, ANSI-charset layout that is passed to the NBiometrics library. Create wraps
 * each of the three strings in an NStringWrapper that lives only for the native create call.
 * ToStruct reads the string handles back into managed strings, and Dispose passes the struct to
 * the native dispose function. NResult.Check checks the result code of every native call.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANAcquisitionSource_
	{
		public ANAcquisitionSourceType acquisitionSourceType;
		/// <summary>
		/// These hold native string handles, not characters. LayoutKind.Sequential fixes each
		/// offset by declaration order, so these fields must stay in the order of the native
		/// struct.
		/// </summary>
		public IntPtr hAnalogToDigital;
		public IntPtr hRadioTransmissionFormat;
		public IntPtr hSpecialCharacteristics;

		[DllImport("NBiometrics")]
		private static extern int ANAcquisitionSourceCreateN(
			ANAcquisitionSourceType acquisitionSourceType,
			[In] HNString hAnalogToDigital,
			[In] HNString hRadioTransmissionFormat,
			[In] HNString hSpecialCharacteristics,
			[Out] out ANAcquisitionSource_ value);

		[DllImport("NBiometrics")]
		private static extern int ANAcquisitionSourceDispose(
			[In] ref ANAcquisitionSource_ value);

		public static ANAcquisitionSource ToStruct(ref ANAcquisitionSource_ value)
		{
			return new ANAcquisitionSource(
				value.acquisitionSourceType,
				new HNString(value.hAnalogToDigital, false).ToString(),
				new HNString(value.hRadioTransmissionFormat, false).ToString(),
				new HNString(value.hSpecialCharacteristics, false).ToString());
		}

		public static void Create(ANAcquisitionSource value, out ANAcquisitionSource_ v)
		{
			using (NStringWrapper m_AnalogToDigital = new NStringWrapper(value.AnalogToDigital))
			using (NStringWrapper m_RadioTransmissionFormat = new NStringWrapper(value.RadioTransmissionFormat))
			using (NStringWrapper m_SpecialCharacteristics = new NStringWrapper(value.SpecialCharacteristics))
			{
				NResult.Check(ANAcquisitionSourceCreateN(value.AcquisitionSourceType, m_AnalogToDigital, m_RadioTransmissionFormat, m_SpecialCharacteristics, out v));
			}
		}

		public static void Dispose(ref ANAcquisitionSource_ value)
		{
			NResult.Check(ANAcquisitionSourceDispose(ref value));
		}
	}
}
