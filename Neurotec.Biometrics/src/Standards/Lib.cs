using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// The native library and call settings that the ANField and ANFImageBinaryRecord imports name.
	/// </summary>
	internal static class Lib
	{
		public const string Name = "NBiometrics";
		public const CallingConvention Convention = CallingConvention.Cdecl;
		public const CharSet Charset = CharSet.Ansi;
	}
}
