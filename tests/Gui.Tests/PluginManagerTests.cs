using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Neurotec.Devices;
using Neurotec.Gui;
using Neurotec.Plugins;
using Xunit;

namespace Gui.Tests
{
	public class PluginManagerTests
	{
		private static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		// U2: the dialog on the device manager's plugin manager (which finds the virtual devices
		// plugin beside it) lists the manager's plugins with module title, file name and state, titles
		// itself from the interface type and preselects the given plugin; after its Refresh button it
		// still lists exactly the manager's plugins.
		[Fact]
		public void PluginManagerBoxListsPlugins()
		{
			NPluginManager manager = NDeviceManager.PluginManager;
			NPlugin plugin = manager.Plugins.ToArray().Single(p => p.FileName == "libNdmVirtual.so");
			string[] row = null;
			string text = null;
			bool selected = false;
			Application.Idle += ReadDialog;
			try
			{
				PluginManagerBox.Show(manager, plugin);
			}
			finally
			{
				Application.Idle -= ReadDialog;
			}
			Assert.Equal("NDevices Plugin Manager", text);
			Assert.StartsWith(plugin.Module.Title + " (", row[0]);
			Assert.Contains("libNdmVirtual.so", row);
			Assert.Contains(plugin.State.ToString(), row);
			Assert.True(selected);

			void ReadDialog(object sender, EventArgs e)
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (form == null) return;
				Application.Idle -= ReadDialog;
				All(form).OfType<Button>().Single(b => b.Name == "refreshButton").PerformClick();
				Application.DoEvents();
				ListView list = All(form).OfType<ListView>().First(l => l.Items.Cast<ListViewItem>().Any(i => i.Tag == plugin));
				Assert.Equal(string.Join(",", manager.Plugins.Select(p => p.FileName).OrderBy(n => n)), string.Join(",", list.Items.Cast<ListViewItem>().Select(i => ((NPlugin)i.Tag).FileName).OrderBy(n => n)));
				ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => i.Tag == plugin);
				row = item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
				selected = item.Selected;
				text = form.Text;
				form.Close();
			}
		}

		// A null manager is refused before any window opens.
		[Fact]
		public void PluginManagerBoxRejectsNullManager()
		{
			Assert.Throws<ArgumentNullException>(() => PluginManagerBox.Show(null));
		}
	}
}
