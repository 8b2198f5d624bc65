using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Plugins;

namespace Neurotec
{
	/// <summary>
	/// A native library module (the NativeModule of each library, NType.Module) and its
	/// description.
	/// </summary>
	public class NModule : NObject
	{
		[DllImport("NCore")]
		private static extern int NModuleTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NModuleGetTitleN(HNObject hModule, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NModuleGetOptions(HNObject hModule, out NModuleOptions value);

		[DllImport("NCore")]
		private static extern int NModuleGetVersion(HNObject hModule, out NVersion value);

		[DllImport("NCore")]
		private static extern int NModuleGetCopyrightN(HNObject hModule, out HNString hValue);

		static NModule()
		{
			NTypeMap.Add(NModuleTypeOf, typeof(NModule), h => new NModule(h), typeof(NPluginModule));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NModuleTypeOf, true); }
		}

		protected NModule(HNObject handle)
			: base(handle)
		{
		}

		public string Title
		{
			get { return GetString(NModuleGetTitleN); }
		}

		public NModuleOptions Options
		{
			get
			{
				NModuleOptions value;
				NResult.Check(NModuleGetOptions(SafeHandle, out value));
				return value;
			}
		}

		public NVersion Version
		{
			get
			{
				NVersion value;
				NResult.Check(NModuleGetVersion(SafeHandle, out value));
				return value;
			}
		}

		public string Copyright
		{
			get { return GetString(NModuleGetCopyrightN); }
		}
	}
}
