using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Plugins
{
	/// <summary>
	/// A plugin library that a plugin manager found or was given: its state, load and plug times
	/// and error, and the actions that plug, unplug, enable and disable it. State changes are
	/// reported through PropertyChanged.
	/// </summary>
	public sealed class NPlugin : NObject
	{
		[DllImport("NCore")]
		private static extern int NPluginTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPluginGetState(HNObject hPlugin, out NPluginState value);

		[DllImport("NCore")]
		private static extern int NPluginGetError(HNObject hPlugin, out HNObject hValue);

		/// <summary>
		/// The value is in ticks of 100 ns, like TimeSpan.Ticks.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NPluginGetLoadTime(HNObject hPlugin, out long value);

		/// <summary>
		/// The value is in ticks of 100 ns, like TimeSpan.Ticks.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NPluginGetPlugTime(HNObject hPlugin, out long value);

		[DllImport("NCore")]
		private static extern int NPluginGetModule(HNObject hPlugin, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPluginGetSelectedInterfaceVersion(HNObject hPlugin, out NVersion value);

		[DllImport("NCore")]
		private static extern int NPluginGetFileNameN(HNObject hPlugin, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginPlug(HNObject hPlugin);

		[DllImport("NCore")]
		private static extern int NPluginUnplug(HNObject hPlugin);

		[DllImport("NCore")]
		private static extern int NPluginEnable(HNObject hPlugin);

		[DllImport("NCore")]
		private static extern int NPluginDisable(HNObject hPlugin);

		static NPlugin()
		{
			NTypeMap.Add(NPluginTypeOf, typeof(NPlugin), h => new NPlugin(h), typeof(NPluginModule));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NPluginTypeOf, true); }
		}

		private NPlugin(HNObject handle)
			: base(handle)
		{
		}

		public NPluginState State
		{
			get
			{
				NPluginState value;
				NResult.Check(NPluginGetState(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Why loading or plugging failed; null when it did not.
		/// </summary>
		public Exception Error
		{
			get
			{
				HNObject hError;
				NResult.Check(NPluginGetError(SafeHandle, out hError));
				using (hError)
				{
					return NError.Get(hError);
				}
			}
		}

		public TimeSpan LoadTime
		{
			get
			{
				long value;
				NResult.Check(NPluginGetLoadTime(SafeHandle, out value));
				return new TimeSpan(value);
			}
		}

		public TimeSpan PlugTime
		{
			get
			{
				long value;
				NResult.Check(NPluginGetPlugTime(SafeHandle, out value));
				return new TimeSpan(value);
			}
		}

		/// <summary>
		/// Null while the plugin's library is not loaded.
		/// </summary>
		public NPluginModule Module
		{
			get { return GetObject<NPluginModule>(NPluginGetModule, true); }
		}

		/// <summary>
		/// The interface version the manager uses with this plugin.
		/// </summary>
		public NVersion SelectedInterfaceVersion
		{
			get
			{
				NVersion value;
				NResult.Check(NPluginGetSelectedInterfaceVersion(SafeHandle, out value));
				return value;
			}
		}

		public string FileName
		{
			get { return GetString(NPluginGetFileNameN); }
		}

		public void Plug()
		{
			NResult.Check(NPluginPlug(SafeHandle));
		}

		public void Unplug()
		{
			NResult.Check(NPluginUnplug(SafeHandle));
		}

		public void Enable()
		{
			NResult.Check(NPluginEnable(SafeHandle));
		}

		public void Disable()
		{
			NResult.Check(NPluginDisable(SafeHandle));
		}
	}
}
