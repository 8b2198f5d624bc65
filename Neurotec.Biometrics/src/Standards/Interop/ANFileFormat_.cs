/*
 * Converts file-format records between the managed ANFileFormat and a native struct that holds two
 * string handles. Create wraps both strings for the native create call, ToStruct reads them back,
 * and Dispose releases the struct through the native dispose function.
 */
using System;
using Neurotec.Interop;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANFileFormat_
	{
		/// <summary>
		/// The struct has no value fields. Its text lives on the native side until ToStruct copies
		/// it into managed strings.
		/// </summary>
		public IntPtr hFileType;
		public IntPtr hDecodingInstructions;

		[DllImport("NBiometrics")]
		private static extern int ANFileFormatCreateN(
			[In] HNString hFileType,
			[In] HNString hDecodingInstructions,
			[Out] out ANFileFormat_ value);

		[DllImport("NBiometrics")]
		private static extern int ANFileFormatDispose(
			[In] ref ANFileFormat_ value);

		public static ANFileFormat ToStruct(ref ANFileFormat_ value)
		{
			return new ANFileFormat(
				new HNString(value.hFileType, false).ToString(),
				new HNString(value.hDecodingInstructions, false).ToString());
		}

		public static void Create(ANFileFormat value, out ANFileFormat_ v)
		{
			using (NStringWrapper m_FileType = new NStringWrapper(value.FileType))
			using (NStringWrapper m_DecodingInstructions = new NStringWrapper(value.DecodingInstructions))
			{
				NResult.Check(ANFileFormatCreateN(m_FileType, m_DecodingInstructions, out v));
			}
		}

		public static void Dispose(ref ANFileFormat_ value)
		{
			NResult.Check(ANFileFormatDispose(ref value));
		}
	}
}
