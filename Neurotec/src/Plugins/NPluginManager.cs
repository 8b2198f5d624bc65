using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Plugins
{
	/// <summary>
	/// Finds, loads and plugs the plugins of one interface type (for example the device plugins
	/// of the device manager). Plugins are looked for in PluginSearchPath; a plugin named in
	/// DisabledPlugins is not plugged.
	/// </summary>
	public sealed class NPluginManager : NObject
	{
		[DllImport("NCore")]
		private static extern int NPluginManagerTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPluginManagerGetInterfaceTypeN(HNObject hPluginManager, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginManagerGetInterfaceVersions(HNObject hPluginManager, out IntPtr arValues, out int valueCount);

		[DllImport("NCore")]
		private static extern int NPluginManagerGetAllowsUnplug(HNObject hPluginManager, out bool value);

		[DllImport("NCore")]
		private static extern int NPluginManagerGetPluginSearchPathN(HNObject hPluginManager, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginManagerSetPluginSearchPathN(HNObject hPluginManager, HNString hValue);

		[DllImport("NCore")]
		private static extern int NPluginManagerRefresh(HNObject hPluginManager);

		[DllImport("NCore")]
		private static extern int NPluginManagerPlugAll(HNObject hPluginManager);

		[DllImport("NCore")]
		private static extern int NPluginManagerUnplugAll(HNObject hPluginManager);

		private readonly PluginCollection _plugins;
		private readonly DisabledPluginCollection _disabledPlugins;

		static NPluginManager()
		{
			NTypeMap.Add(NPluginManagerTypeOf, typeof(NPluginManager), h => new NPluginManager(h), typeof(NPlugin));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NPluginManagerTypeOf, true); }
		}

		private NPluginManager(HNObject handle)
			: base(handle)
		{
			_plugins = new PluginCollection(this);
			_disabledPlugins = new DisabledPluginCollection(this);
		}

		public string InterfaceType
		{
			get { return GetString(NPluginManagerGetInterfaceTypeN); }
		}

		public NVersionRange[] GetInterfaceVersions()
		{
			return GetArray<NVersionRange>(NPluginManagerGetInterfaceVersions);
		}

		/// <summary>
		/// Whether plugged plugins may be unplugged again.
		/// </summary>
		public bool AllowsUnplug
		{
			get
			{
				bool value;
				NResult.Check(NPluginManagerGetAllowsUnplug(SafeHandle, out value));
				return value;
			}
		}

		public string PluginSearchPath
		{
			get { return GetString(NPluginManagerGetPluginSearchPathN); }
			set { SetString(NPluginManagerSetPluginSearchPathN, value); }
		}

		public PluginCollection Plugins
		{
			get { return _plugins; }
		}

		public DisabledPluginCollection DisabledPlugins
		{
			get { return _disabledPlugins; }
		}

		/// <summary>
		/// Looks in PluginSearchPath again and adds the plugins found there.
		/// </summary>
		public void Refresh()
		{
			NResult.Check(NPluginManagerRefresh(SafeHandle));
		}

		public void PlugAll()
		{
			NResult.Check(NPluginManagerPlugAll(SafeHandle));
		}

		public void UnplugAll()
		{
			NResult.Check(NPluginManagerUnplugAll(SafeHandle));
		}

		/// <summary>
		/// The manager's plugins; Add loads one more plugin from a file.
		/// </summary>
		public sealed class PluginCollection : NObjectReadOnlyCollection<NPlugin>
		{
			[DllImport("NCore")]
			private static extern int NPluginManagerGetPluginCount(HNObject hPluginManager, out int value);

			[DllImport("NCore")]
			private static extern int NPluginManagerGetPlugin(HNObject hPluginManager, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NPluginManagerGetPlugins(HNObject hPluginManager, out IntPtr arhValues, out int valueCount);

			[DllImport("NCore")]
			private static extern int NPluginManagerAddPluginN(HNObject hPluginManager, HNString hFileName, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NPluginManagerAddPluginsCollectionChanged(HNObject hPluginManager, HNCallback hCallback);

			[DllImport("NCore")]
			private static extern int NPluginManagerRemovePluginsCollectionChanged(HNObject hPluginManager, HNCallback hCallback);

			internal PluginCollection(NPluginManager owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NPluginManager)obj).Plugins;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NPluginManagerGetPlugin(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NPluginManagerGetPlugins(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NPluginManagerGetPluginCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NPluginManagerAddPluginsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NPluginManagerRemovePluginsCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}

			/// <summary>
			/// Loads the plugin in fileName and adds it to the manager.
			/// </summary>
			public NPlugin Add(string fileName)
			{
				using (NStringWrapper wFileName = new NStringWrapper(fileName))
				{
					HNObject hPlugin;
					NResult.Check(NPluginManagerAddPluginN(_owner.SafeHandle, wFileName, out hPlugin));
					try
					{
						return FromHandle<NPlugin>(hPlugin, true);
					}
					catch
					{
						hPlugin.Dispose();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Names of the plugins that are not plugged; NPlugin.Enable and Disable change it.
		/// </summary>
		public sealed class DisabledPluginCollection : StringReadOnlyCollection
		{
			[DllImport("NCore")]
			private static extern int NPluginManagerGetDisabledPluginCount(HNObject hPluginManager, out int value);

			[DllImport("NCore")]
			private static extern int NPluginManagerGetDisabledPluginN(HNObject hPluginManager, int index, out HNString hValue);

			[DllImport("NCore")]
			private static extern int NPluginManagerGetDisabledPluginsN(HNObject hPluginManager, out IntPtr arhValues, out int valueCount);

			[DllImport("NCore")]
			private static extern int NPluginManagerAddDisabledPluginsCollectionChanged(HNObject hPluginManager, HNCallback hCallback);

			[DllImport("NCore")]
			private static extern int NPluginManagerRemoveDisabledPluginsCollectionChanged(HNObject hPluginManager, HNCallback hCallback);

			internal DisabledPluginCollection(NPluginManager owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NPluginManager)obj).DisabledPlugins;
			}

			protected override int GetNative(HNObject handle, int index, out HNString hValue)
			{
				return NPluginManagerGetDisabledPluginN(handle, index, out hValue);
			}

			/// <summary>
			/// Never called: SupportsGetAll is false, ToArray and CopyTo use GetAllOutNative.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arhValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NPluginManagerGetDisabledPluginsN(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NPluginManagerGetDisabledPluginCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NPluginManagerAddDisabledPluginsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NPluginManagerRemoveDisabledPluginsCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}
	}
}
