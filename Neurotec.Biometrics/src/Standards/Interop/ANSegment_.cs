/*
 * Converts segment records, a byte position plus an internal file pointer string, between the
 * managed ANSegment and its native struct. Create wraps the string for the native create call,
 * ToStruct reads it back, and Dispose passes the struct to the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANSegment_
	{
		/// <summary>
		/// This field is a single byte, so positions range from 0 to 255.
		/// </summary>
		public Byte segmentPosition;
		public IntPtr hInternalFilePointer;

		[DllImport("NBiometrics")]
		private static extern int ANSegmentCreateN(
			Byte segmentPosition,
			[In] HNString hInternalFilePointer,
			[Out] out ANSegment_ value);

		[DllImport("NBiometrics")]
		private static extern int ANSegmentDispose(
			[In] ref ANSegment_ value);

		public static ANSegment ToStruct(ref ANSegment_ value)
		{
			return new ANSegment(
				value.segmentPosition,
				new HNString(value.hInternalFilePointer, false).ToString());
		}

		public static void Create(ANSegment value, out ANSegment_ v)
		{
			using (NStringWrapper m_InternalFilePointer = new NStringWrapper(value.InternalFilePointer))
			{
				NResult.Check(ANSegmentCreateN(value.SegmentPosition, m_InternalFilePointer, out v));
			}
		}

		public static void Dispose(ref ANSegment_ value)
		{
			NResult.Check(ANSegmentDispose(ref value));
		}
	}
}
