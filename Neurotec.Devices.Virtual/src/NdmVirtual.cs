/*
 * Exposes the native NdmVirtual library's module object to managed code by calling its exported
 * function through P/Invoke and wrapping the returned handle as an NModule.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using Neurotec;
using Neurotec.Interop;
using Neurotec.Devices;
using Neurotec.Biometrics;

namespace Neurotec.Devices.Virtual
{
	public static class NdmVirtual
	{
		#region Private static methods

		public const string DllName = "NdmVirtual";

		[DllImport(DllName, EntryPoint = "NdmVirtualModuleOf")]
		private static extern int NdmVirtualModuleOf(out HNObject hValue);

		#endregion

		#region Public static properties

		public static NModule NativeModule
		{
			get
			{
				// Nothing is cached here, so every read of the property makes a new native call.
				return NObject.GetObject<NModule>(new NObject.GetObjectPlain(NdmVirtualModuleOf), true);
			}
		}

		#endregion
	}
}
