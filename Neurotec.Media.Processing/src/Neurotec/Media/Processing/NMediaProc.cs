/*
 * Names the native library that every import in these files binds to, and exposes that library's
 * module object.
 */
using System.Runtime.InteropServices;
using System.Security;
using Neurotec.Interop;
namespace Neurotec.Media.Processing
{
	public static class NMediaProc
	{
		public const string DllName = "NMediaProc";

		[DllImport(DllName, EntryPoint = "NMediaProcModuleOf")]
		private static extern int NMediaProcModuleOf(out HNObject hValue);

		public static NModule NativeModule
		{
			get { return NObject.GetObject<NModule>(NMediaProcModuleOf); }
		}
	}
}
