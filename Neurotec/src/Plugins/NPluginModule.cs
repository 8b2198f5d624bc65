using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Plugins
{
	/// <summary>
	/// The module of a plugin library: what it plugs into (interface type and versions), its
	/// priority and the plugins it cannot work with.
	/// </summary>
	public sealed class NPluginModule : NModule
	{
		[DllImport("NCore")]
		private static extern int NPluginModuleTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetPluginNameN(HNObject hPluginModule, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetInterfaceTypeN(HNObject hPluginModule, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetInterfaceVersions(HNObject hPluginModule, out IntPtr arValues, out int valueCount);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetPriority(HNObject hPluginModule, out int value);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetIncompatiblePluginsN(HNObject hPluginModule, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginModuleGetActivatedN(HNObject hPluginModule, out HNString hValue);

		static NPluginModule()
		{
			NTypeMap.Add(NPluginModuleTypeOf, typeof(NPluginModule), h => new NPluginModule(h));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NPluginModuleTypeOf, true); }
		}

		private NPluginModule(HNObject handle)
			: base(handle)
		{
		}

		public string PluginName
		{
			get { return GetString(NPluginModuleGetPluginNameN); }
		}

		public string InterfaceType
		{
			get { return GetString(NPluginModuleGetInterfaceTypeN); }
		}

		public NVersionRange[] GetInterfaceVersions()
		{
			return GetArray<NVersionRange>(NPluginModuleGetInterfaceVersions);
		}

		/// <summary>
		/// Order among plugins that serve the same thing.
		/// </summary>
		public int Priority
		{
			get
			{
				int value;
				NResult.Check(NPluginModuleGetPriority(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Comma-separated names of the plugins this one cannot be plugged together with.
		/// </summary>
		public string IncompatiblePlugins
		{
			get { return GetString(NPluginModuleGetIncompatiblePluginsN); }
		}

		/// <summary>
		/// Comma-separated "component:state" entries telling which licensed components are
		/// activated for the plugin.
		/// </summary>
		public string Activated
		{
			get { return GetString(NPluginModuleGetActivatedN); }
		}
	}
}
