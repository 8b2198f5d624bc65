/*
 * Converts annotation records between the managed ANAnnotation and its native struct. Create wraps
 * the three strings only for the duration of the create call, ToStruct reads the handles back into
 * managed strings, and Dispose passes the struct to the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANAnnotation_
	{
		/// <summary>
		/// A DateTime tick count (100-nanosecond units since 0001-01-01). Create sends Gmt.Ticks
		/// and ToStruct rebuilds the value with DateTimeKind.Utc, so the caller's original Kind is
		/// not kept across a round trip.
		/// </summary>
		public Int64 gmt;
		public IntPtr hProcessingAlgorithmName;
		public IntPtr hAlgorithmOwner;
		public IntPtr hProcessDescription;

		[DllImport("NBiometrics")]
		private static extern int ANAnnotationCreateN(
			Int64 gmt,
			[In] HNString hProcessingAlgorithmName,
			[In] HNString hAlgorithmOwner,
			[In] HNString hProcessDescription,
			[Out] out ANAnnotation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANAnnotationDispose(
			[In] ref ANAnnotation_ value);

		public static ANAnnotation ToStruct(ref ANAnnotation_ value)
		{
			return new ANAnnotation(
				new DateTime(value.gmt, DateTimeKind.Utc),
				new HNString(value.hProcessingAlgorithmName, false).ToString(),
				new HNString(value.hAlgorithmOwner, false).ToString(),
				new HNString(value.hProcessDescription, false).ToString());
		}

		public static void Create(ANAnnotation value, out ANAnnotation_ v)
		{
			using (NStringWrapper m_ProcessingAlgorithmName = new NStringWrapper(value.ProcessingAlgorithmName))
			using (NStringWrapper m_AlgorithmOwner = new NStringWrapper(value.AlgorithmOwner))
			using (NStringWrapper m_ProcessDescription = new NStringWrapper(value.ProcessDescription))
			{
				NResult.Check(ANAnnotationCreateN(value.Gmt.Ticks, m_ProcessingAlgorithmName, m_AlgorithmOwner, m_ProcessDescription, out v));
			}
		}

		public static void Dispose(ref ANAnnotation_ value)
		{
			NResult.Check(ANAnnotationDispose(ref value));
		}
	}
}
