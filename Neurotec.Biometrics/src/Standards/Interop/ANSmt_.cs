/*
 * Converts SMT records, a source, tattoo class and subclass plus a description, between the
 * managed ANSmt and its native struct. Create wraps the description for the native create call,
 * ToStruct reads it back, and Dispose passes the struct to the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANSmt_
	{
		/// <summary>
		/// The three enum codes are copied directly in both directions. Only the description
		/// travels as a string handle.
		/// </summary>
		public ANSmtSource source;
		public ANTattooClass tattooClass;
		public ANTattooSubclass tattooSubclass;
		public IntPtr hDescription;

		[DllImport("NBiometrics")]
		private static extern int ANSmtCreateN(
			ANSmtSource source,
			ANTattooClass tattooClass,
			ANTattooSubclass tattooSubclass,
			[In] HNString hDescription,
			[Out] out ANSmt_ value);

		[DllImport("NBiometrics")]
		private static extern int ANSmtDispose(
			[In] ref ANSmt_ value);

		public static ANSmt ToStruct(ref ANSmt_ value)
		{
			return new ANSmt(
				value.source,
				value.tattooClass,
				value.tattooSubclass,
				new HNString(value.hDescription, false).ToString());
		}

		public static void Create(ANSmt value, out ANSmt_ v)
		{
			using (NStringWrapper m_Description = new NStringWrapper(value.Description))
			{
				NResult.Check(ANSmtCreateN(value.Source, value.TattooClass, value.TattooSubclass, m_Description, out v));
			}
		}

		public static void Dispose(ref ANSmt_ value)
		{
			NResult.Check(ANSmtDispose(ref value));
		}
	}
}
