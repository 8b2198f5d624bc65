/*
 * Opens a modal plugin-manager dialog for a given plugin manager; every overload forwards to the
 * four-argument Show, passing null for an omitted owner, title or selection. That method checks
 * the manager, fills a PluginManagerForm and shows it modally, returning once the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// Represents a standard dialog box that can be used to add and remove plugins.
	/// </summary>
	public static class PluginManagerBox
	{
		public static void Show(Plugins.NPluginManager pluginManager)
		{
			Show(null, pluginManager, null, null);
		}

		public static void Show(Plugins.NPluginManager pluginManager, string title)
		{
			Show(null, pluginManager, title, null);
		}

		public static void Show(Plugins.NPluginManager pluginManager, Plugins.NPlugin selectedPlugin)
		{
			Show(null, pluginManager, null, selectedPlugin);
		}

		public static void Show(Plugins.NPluginManager pluginManager, string title, Plugins.NPlugin selectedPlugin)
		{
			Show(null, pluginManager, title, selectedPlugin);
		}

		public static void Show(IWin32Window owner, Plugins.NPluginManager pluginManager)
		{
			Show(owner, pluginManager, null, null);
		}

		public static void Show(IWin32Window owner, Plugins.NPluginManager pluginManager, string title)
		{
			Show(owner, pluginManager, title, null);
		}

		public static void Show(IWin32Window owner, Plugins.NPluginManager pluginManager, Plugins.NPlugin selectedPlugin)
		{
			Show(owner, pluginManager, null, selectedPlugin);
		}

		public static void Show(IWin32Window owner, Plugins.NPluginManager pluginManager, string title, Plugins.NPlugin selectedPlugin)
		{
			// A null title or selection is allowed, but a null manager throws before any form is
			// created.
			if (pluginManager == null) throw new ArgumentNullException("pluginManager");
			PluginManagerForm dialog = new PluginManagerForm();
			// With no title, one is built from the manager's InterfaceType, so an InterfaceType
			// rendering as "X" gives "X Plugin Manager".
			dialog.Text = title ?? pluginManager.InterfaceType + " Plugin Manager";
			dialog.PluginManager  = pluginManager;
			dialog.SelectedPlugin = selectedPlugin;
			dialog.ShowDialog(owner);
		}
	}
}
