/*
 * Shows the plugins of an NPluginManager in a dialog and lets the user refresh, add, plug, unplug,
 * enable and disable them. Setting PluginManager first detaches the form's handlers from the old
 * manager. OnPluginManagerChanged then rebuilds the plugin list, subscribes to the manager's
 * Plugins and DisabledPlugins collection events, and AddPlugin subscribes each row to its plugin's
 * PropertyChanged. Those handlers post their work through BeginInvoke, so rows and labels are
 * changed on the form's thread. Selecting exactly one row fills the Activated, Error and
 * Properties tabs, and closing the form sets PluginManager to null, which releases every
 * subscription.
 */
using Neurotec.Collections.ObjectModel;
using Neurotec.Plugins;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Neurotec.Gui
{
    /// <summary>
    /// Plugin manager configuration form.
    /// </summary>
    internal class PluginManagerForm : Form
    {
        #region Private fields

        /// <summary>
        /// Plugin manager
        /// </summary>
        private NPluginManager _pluginManager;

        /// <summary>
        /// Plugin list view column sorter
        /// </summary>
        private readonly ListViewColumnSorter _pluginListViewColumnSorter;

        /// <summary>
        /// Activated list view column sorter
        /// </summary>
        private readonly ListViewColumnSorter _activatedListViewColumnSorter;

        #endregion

        #region Public constructors

        /// <summary>
        /// Creates instance of <see cref="PluginManagerForm" />
        /// </summary>
        public PluginManagerForm()
        {
            // Must come first: every later statement touches controls that InitializeComponent
            // creates.
            InitializeComponent();

            // Replaces the designer's default font for the form and for child controls that do not
            // set their own.
            Font = new Font("Segoe UI", 9);

            // Each list gets its own sorter so each keeps its own sort column and direction, and
            // both start ascending.
            _pluginListViewColumnSorter = new ListViewColumnSorter();
            _activatedListViewColumnSorter = new ListViewColumnSorter();
            _pluginListViewColumnSorter.Order = SortOrder.Ascending;
            _activatedListViewColumnSorter.Order = SortOrder.Ascending;
            // Once a sorter is assigned, the ListView keeps its items ordered by it, so rows added
            // later by AddPlugin land in sorted position rather than at the end.
            pluginListView.ListViewItemSorter = _pluginListViewColumnSorter;
            activatedListView.ListViewItemSorter = _activatedListViewColumnSorter;
            ActiveControl = pluginListView;

            // _pluginManager is still null here, so this clears the labels and disables the
            // manager-dependent controls until the PluginManager property is set.
            OnPluginManagerChanged();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets string representation of interface versions.
        /// </summary>
        private static string GetInterfaceVersionsString(IEnumerable<NVersionRange> versions)
        {
            StringBuilder sb = new StringBuilder();
            foreach (NVersionRange version in versions)
            {
                // The separator is written only before the second and later ranges, so ranges A
                // and B give "A, B" and an empty sequence gives an empty string.
                if (sb.Length != 0) sb.Append(", ");
                sb.Append(version);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Called on plugin search path changed.
        /// </summary>
        private void OnPluginSearchPathChanged()
        {
            // With no manager the text box is emptied.
            pluginSearchPathTextBox.Text = _pluginManager == null ? null : _pluginManager.PluginSearchPath;
        }

        /// <summary>
        /// Updates plugin state of list view item.
        /// </summary>
        /// <param name="listViewItem">List view item to update.</param>
        private void UpdatePluginState(ListViewItem listViewItem)
        {
            // AddPlugin stores the row's NPlugin in Tag, and every handler in this form reads the
            // plugin back from there.
            NPlugin plugin = (NPlugin)listViewItem.Tag;
            // State
            listViewItem.SubItems[pluginStateColumnHeader.Index].Text = plugin.State.ToString();
            // The tooltip shows the full exception text while the plugin has an error, and a null
            // text removes the tooltip.
            Exception error = plugin.Error;
            listViewItem.ToolTipText = error == null ? null : error.ToString();
            // A zero duration leaves the cell blank; otherwise the time is shown in seconds with
            // two decimals, so 1.234 s becomes "1.23 s" in the current culture's number format.
            listViewItem.SubItems[pluginLoadTimeColumnHeader.Index].Text = plugin.LoadTime == TimeSpan.Zero ? null : String.Format("{0:F2} s", plugin.LoadTime.TotalSeconds);
            listViewItem.SubItems[pluginPlugTimeColumnHeader.Index].Text = plugin.PlugTime == TimeSpan.Zero ? null : String.Format("{0:F2} s", plugin.PlugTime.TotalSeconds);
        }

        /// <summary>
        /// Updates total information label.
        /// </summary>
        private void UpdateTotalInfo()
        {
            // Without a manager the summary label is blank.
            if (_pluginManager == null)
            {
                totalInfoLabel.Text = null;
                return;
            }

            // Times and state counts are summed over the list rows, while the plugin total below
            // comes from the manager's collection, so the two can differ while an Add posted by
            // BeginInvoke has not yet run.
            TimeSpan loadTime = TimeSpan.Zero;
            TimeSpan plugTime = TimeSpan.Zero;
            int unplugged = 0;
            int unused = 0;
            foreach (ListViewItem item in pluginListView.Items)
            {
                NPlugin plugin = (NPlugin)item.Tag;
                loadTime += plugin.LoadTime;
                plugTime += plugin.PlugTime;
                // Only Unplugged and Unused are counted; every other state adds only its times.
                switch (plugin.State)
                {
                    case NPluginState.Unplugged:
                        unplugged++;
                        break;

                    case NPluginState.Unused:
                        unused++;
                        break;
                }
            }
            StringBuilder disabledInfo = new StringBuilder();
            // Loops over the array returned by ToArray rather than over the live collection.
            foreach (string disabled in _pluginManager.DisabledPlugins.ToArray())
            {
                // The first name is prefixed with ". Disabled: " and later ones with ", ".
                // Disabled names a and b give the suffix ". Disabled: a, b", and no disabled
                // plugins leave the suffix empty.
                disabledInfo.Append(disabledInfo.Length == 0 ? ". Disabled: " : ", ");
                disabledInfo.Append(disabled);
            }
            // Example: a load time of 1.5 s and a plug time of 0.25 s give "Total time: 1.75 s
            // (Load: 1.50 s. Plug: 0.25 s)".
            totalInfoLabel.Text = string.Format("Total time: {0:F2} s (Load: {1:F2} s. Plug: {2:F2} s). Total plugins: {3} (Unplugged: {4}. Unused: {5}){6}", (loadTime + plugTime).TotalSeconds,
                loadTime.TotalSeconds, plugTime.TotalSeconds, _pluginManager.Plugins.Count, unplugged, unused, disabledInfo);
        }

        /// <summary>
        /// Adds plugin to plugin list view.
        /// </summary>
        /// <param name="plugin">Plugin to add.</param>
        /// <returns>Added plugin list view item.</returns>
        private ListViewItem AddPlugin(NPlugin plugin)
        {
            // Module can be null. Then every module-derived cell stays empty, and only the
            // selected interface version and the file name are filled.
            NPluginModule module = plugin.Module;
            string[] subItems = new string[]
             {
                 module == null ? null : module.Title + " (" + module.Options + ")",
                 module == null ? null : module.Version.ToString(),
                 module == null ? null : module.Copyright,
                 null,
                 null,
                 null,
                 plugin.SelectedInterfaceVersion.ToString(),
                 module == null ? null : module.PluginName,
                 plugin.FileName,
                 module == null ? null : module.InterfaceType,
                 module == null ? null : GetInterfaceVersionsString(module.GetInterfaceVersions()),
                 module == null ? null : module.Priority.ToString(CultureInfo.InvariantCulture),
                 module == null ? null : module.IncompatiblePlugins
             };
            ListViewItem listViewItem = new ListViewItem(subItems) { Tag = plugin };
            // The PluginManager setter removes this handler by walking the rows of pluginListView,
            // so each subscription made here belongs to a row.
            plugin.PropertyChanged += plugin_PropertyChanged;
            // Fills the state, tooltip and time cells before the row becomes visible.
            UpdatePluginState(listViewItem);
            // With a sorter assigned, the item is placed in sorted order, so it is not necessarily
            // the last row.
            pluginListView.Items.Add(listViewItem);
            return listViewItem;
        }

        /// <summary>
        /// Called on plugin manager changed.
        /// </summary>
        private void OnPluginManagerChanged()
        {
            interfaceTypeValueLabel.Text = _pluginManager == null ? null : _pluginManager.InterfaceType;
            interfaceVersionsValueLabel.Text = _pluginManager == null ? null : GetInterfaceVersionsString(_pluginManager.GetInterfaceVersions());
            // Without a manager the list and the manager-wide controls are disabled; Unplug all
            // additionally requires AllowsUnplug.
            interfaceTypeLabel.Enabled = interfaceVersionsLabel.Enabled = pluginListView.Enabled = _pluginManager != null;
            pluginSearchPathLabel.Enabled = pluginSearchPathTextBox.Enabled = pluginSearchPathButton.Enabled = _pluginManager != null;
            unplugAllButton.Enabled = _pluginManager != null && _pluginManager.AllowsUnplug;
            addButton.Enabled = refreshButton.Enabled = plugAllButton.Enabled = _pluginManager != null;
            OnPluginSearchPathChanged();
            // BeginUpdate suppresses redraws during the rebuild, and the finally block makes sure
            // EndUpdate runs even if adding a row throws.
            pluginListView.BeginUpdate();
            try
            {
                // Clearing the rows does not detach their PropertyChanged handlers; the
                // PluginManager setter detaches them before it calls this method.
                pluginListView.Items.Clear();
                if (_pluginManager != null)
                {
                    foreach (NPlugin plugin in _pluginManager.Plugins.ToArray())
                    {
                        AddPlugin(plugin);
                    }
                    // The title and version columns are fitted to their content only when there
                    // are rows.
                    if (pluginListView.Items.Count != 0)
                    {
                        pluginTitleColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                        pluginVersionColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                    // These subscriptions are removed again by the PluginManager setter when the
                    // manager is replaced or cleared.
                    _pluginManager.Plugins.CollectionChanged += pluginManager_plugins_CollectionChanged;
                    _pluginManager.DisabledPlugins.CollectionChanged += pluginManager_disabledPlugins_CollectionChanged;
                }
                UpdateTotalInfo();
            }
            finally
            {
                pluginListView.EndUpdate();
            }
            // Clearing the rows dropped any selection, so the details tabs and per-plugin buttons
            // are reset to match.
            OnSelectedPluginChanged();
        }

        /// <summary>
        /// Called on selected plugin changed.
        /// </summary>
        private void OnSelectedPluginChanged()
        {
            // Details are shown only when exactly one row is selected. With several rows selected
            // the tabs stay empty, but the per-plugin buttons are still enabled.
            int selectedItemCount = pluginListView.SelectedIndices.Count;
            NPlugin plugin = selectedItemCount == 1 ? (NPlugin)pluginListView.SelectedItems[0].Tag : null;

            activatedListView.BeginUpdate();
            try
            {
                activatedListView.Items.Clear();
                if (plugin != null)
                {
                    NPluginModule module = plugin.Module;
                    if (module != null)
                    {
                        string activated = module.Activated;
                        // An empty Activated string adds no rows.
                        if (activated != string.Empty)
                        {
                            // Entries are comma-separated, each either "component:value" or just
                            // "value". For example, "A:yes, B:no" gives rows (A, yes) and (B, no),
                            // and "x" gives ("", x). With more than one colon, the first piece is
                            // the component and the last is the value.
                            foreach (string activatedString in activated.Split(','))
                            {
                                ListViewItem item = new ListViewItem();
                                string[] subItems = activatedString.Split(':');
                                item.Text = subItems.Length == 1 ? string.Empty : subItems[0].Trim();
                                item.SubItems.Add(subItems[subItems.Length - 1].Trim());
                                activatedListView.Items.Add(item);
                            }
                        }
                    }
                    // Rebuilds the error text on every call, so a plugin's new error appears when
                    // plugin_PropertyChanged refreshes the selected row.
                    Exception error = plugin.Error;
                    errorRichTextBox.Text = error == null ? null : error.ToString();
                }
                else
                {
                    errorRichTextBox.Text = null;
                }
            }
            finally
            {
                activatedListView.EndUpdate();
            }

            // The count check comes first, so AllowsUnplug is read only when rows are selected;
            // the list is disabled when there is no manager.
            unplugButton.Enabled = selectedItemCount > 0 && _pluginManager.AllowsUnplug;
            enableButton.Enabled = disableButton.Enabled = plugButton.Enabled = selectedItemCount > 0;
            // The property grid edits the single selected plugin, or shows nothing.
            propertyGrid.SelectedObject = plugin;
        }

        /// <summary>
        /// Called when plugins collection changed in plugin manager.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void pluginManager_plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled; every other action leaves the list as it is.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Posts the work to the form's thread and passes only the first of NewItems as the
                // lambda's argument.
                BeginInvoke(new Action<NPlugin>(plugin =>
                {
                    // Check if view contains plugin (might if two equal plugins added)
                    if (pluginListView.Items.Cast<ListViewItem>().Any(i => i.Tag.Equals(plugin))) return;

                    // The new row is selected and scrolled into view. Selecting it raises
                    // SelectedIndexChanged, which refreshes the details.
                    ListViewItem pluginItem = AddPlugin(plugin);
                    pluginItem.Selected = true;
                    pluginItem.EnsureVisible();
                    UpdateTotalInfo();
                }), e.NewItems[0]);
            }
        }

        /// <summary>
        /// Called when disabled plugins collection changed in plugin manager.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void pluginManager_disabledPlugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change to the disabled plugins only affects the summary label, which is recomputed
            // on the form's thread.
            BeginInvoke(new MethodInvoker(UpdateTotalInfo));
        }

        /// <summary>
        /// Called when property of a plugin changed.
        /// </summary>
        /// <param name="sender">Plugin.</param>
        /// <param name="e">Event arguments.</param>
        private void plugin_PropertyChanged(object sender, EventArgs e)
        {
            // The sender is the plugin itself. Only the first row whose Tag equals it is updated,
            // and the details are refreshed only if that row is selected.
            BeginInvoke(new Action<NPlugin>(plugin =>
            {
                foreach (ListViewItem item in pluginListView.Items)
                {
                    if (!item.Tag.Equals(plugin)) continue;

                    UpdatePluginState(item);
                    if (pluginListView.SelectedItems.Contains(item)) OnSelectedPluginChanged();
                    break;
                }
                UpdateTotalInfo();
            }), sender);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets plugin manager.
        /// </summary>
        /// <value>Plugin manager value.</value>
        public NPluginManager PluginManager
        {
            get { return _pluginManager; }
            set
            {
                // Assigning the same manager again does nothing, which avoids subscribing its
                // events twice.
                if (_pluginManager == value) return;

                // Detaches from the old manager and from every listed plugin before the rebuild.
                // Otherwise their events would keep posting updates into a list that shows another
                // manager.
                if (_pluginManager != null)
                {
                    _pluginManager.Plugins.CollectionChanged -= pluginManager_plugins_CollectionChanged;
                    _pluginManager.DisabledPlugins.CollectionChanged -= pluginManager_disabledPlugins_CollectionChanged;
                    foreach (ListViewItem item in pluginListView.Items)
                    {
                        ((NPlugin)item.Tag).PropertyChanged -= plugin_PropertyChanged;
                    }
                }
                _pluginManager = value;
                // Rebuilds everything for the new value, including null.
                OnPluginManagerChanged();
            }
        }

        /// <summary>
        /// Gets or sets selected plugin.
        /// </summary>
        /// <value>Selected plugin.</value>
        public NPlugin SelectedPlugin
        {
            get
            {
                // Returns null unless exactly one row is selected.
                return pluginListView.SelectedItems.Count == 1 ? (NPlugin)pluginListView.SelectedItems[0].Tag : null;
            }
            set
            {
                // Null clears the whole selection.
                if (value == null)
                {
                    pluginListView.SelectedItems.Clear();
                    return;
                }

                // Tag is compared by reference with the given plugin. Only the first match is
                // selected, other rows stay selected, and a plugin not in the list changes
                // nothing.
                foreach (ListViewItem item in pluginListView.Items)
                {
                    if (item.Tag != value) continue;

                    item.Selected = true;
                    break;
                }
            }
        }

        #endregion

        #region Private event handlers

        /// <summary>
        /// Handles <see cref="pluginListView_SelectedIndexChanged" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void pluginListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedPluginChanged();
        }

        /// <summary>
        /// Handles <see cref="refreshButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            // Passes this form as the second argument to NGui.InvokeAsync, as do Plug all and
            // Unplug all.
            NGui.InvokeAsync(_pluginManager.Refresh, this);
        }

        /// <summary>
        /// Handles <see cref="plugAllButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void plugAllButton_Click(object sender, EventArgs e)
        {
            NGui.InvokeAsync(_pluginManager.PlugAll, this);
        }

        /// <summary>
        /// Handles <see cref="unplugAllButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void unplugAllButton_Click(object sender, EventArgs e)
        {
            NGui.InvokeAsync(_pluginManager.UnplugAll, this);
        }

        /// <summary>
        /// Handles <see cref="plugButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void plugButton_Click(object sender, EventArgs e)
        {
            // The form stays disabled only while the loop issues the calls, and finally re-enables
            // it even if a call throws.
            Enabled = false;
            try
            {
                // Each selected row gets its own InvokeAsync call.
                foreach (ListViewItem item in pluginListView.SelectedItems)
                {
                    NPlugin plugin = (NPlugin)item.Tag;
                    NGui.InvokeAsync(plugin.Plug);
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Handles <see cref="unplugButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void unplugButton_Click(object sender, EventArgs e)
        {
            Enabled = false;
            try
            {
                foreach (ListViewItem item in pluginListView.SelectedItems)
                {
                    NPlugin plugin = (NPlugin)item.Tag;
                    NGui.InvokeAsync(plugin.Unplug);
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Handles <see cref="enableButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void enableButton_Click(object sender, EventArgs e)
        {
            Enabled = false;
            try
            {
                foreach (ListViewItem item in pluginListView.SelectedItems)
                {
                    NPlugin plugin = (NPlugin)item.Tag;
                    NGui.InvokeAsync(plugin.Enable);
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Handles <see cref="disableButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void disableButton_Click(object sender, EventArgs e)
        {
            Enabled = false;
            try
            {
                foreach (ListViewItem item in pluginListView.SelectedItems)
                {
                    NPlugin plugin = (NPlugin)item.Tag;
                    NGui.InvokeAsync(plugin.Disable);
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Handles <see cref="pluginSearchPathButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void pluginSearchPathButton_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current search path, and cancelling leaves the path
            // unchanged.
            pluginFolderBrowserDialog.SelectedPath = _pluginManager.PluginSearchPath;
            if (pluginFolderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            _pluginManager.PluginSearchPath = pluginFolderBrowserDialog.SelectedPath;
            // The text box is refreshed here because the form has no subscription to search path
            // changes.
            OnPluginSearchPathChanged();
        }

        /// <summary>
        /// Handles <see cref="addButton_Click" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void addButton_Click(object sender, EventArgs e)
        {
            // first usage starts in plugin search path, later ones in the last selected file's directory
            if (pluginOpenFileDialog.FileName == string.Empty) pluginOpenFileDialog.InitialDirectory = _pluginManager.PluginSearchPath;
            else
            {
                // Later uses start in the folder of the previously chosen file. FileName is
                // cleared so the dialog does not preselect that file.
                pluginOpenFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(pluginOpenFileDialog.FileName);
                pluginOpenFileDialog.FileName = null;
            }
            if (pluginOpenFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            Enabled = false;
            try
            {
                // Each chosen file is added by a separate InvokeAsync call. The resulting rows
                // appear through pluginManager_plugins_CollectionChanged, not through this loop.
                foreach (string fileName in pluginOpenFileDialog.FileNames)
                {
                    NGui.InvokeAsync(() => _pluginManager.Plugins.Add(fileName));
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Handles <see cref="PluginManagerForm_FormClosed" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void PluginManagerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs the setter's unsubscribe path, then clears the list and disables the
            // manager-dependent controls.
            PluginManager = null;
        }

        /// <summary>
        /// Handles <see cref="pluginListView_ColumnClick" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void pluginListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the current sort column toggles the direction, and clicking another column
            // sorts by it ascending. Clicking Title twice therefore sorts ascending, then
            // descending.
            if (e.Column == _pluginListViewColumnSorter.SortColumn)
            {
                _pluginListViewColumnSorter.Order =
                    _pluginListViewColumnSorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                _pluginListViewColumnSorter.SortColumn = e.Column;
                _pluginListViewColumnSorter.Order = SortOrder.Ascending;
            }
            // Re-sorts the rows with the updated column and direction.
            pluginListView.Sort();
        }

        /// <summary>
        /// Handles <see cref="activatedListView_ColumnClick" /> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void activatedListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Same toggle rule as the plugin list, applied to the Activated list's own sorter.
            if (e.Column == _activatedListViewColumnSorter.SortColumn)
            {
                _activatedListViewColumnSorter.Order =
                    _activatedListViewColumnSorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                _activatedListViewColumnSorter.SortColumn = e.Column;
                _activatedListViewColumnSorter.Order = SortOrder.Ascending;
            }
            activatedListView.Sort();
        }

        #endregion

        #region Windows Form Designer generated code

        private IContainer components;
        private ListView pluginListView;
        private ColumnHeader pluginTitleColumnHeader;
        private ColumnHeader pluginVersionColumnHeader;
        private ColumnHeader pluginCopyrightColumnHeader;
        private Button okButton;
        private Label interfaceTypeValueLabel;
        private Label interfaceVersionsValueLabel;
        private Label interfaceTypeLabel;
        private Label interfaceVersionsLabel;
        private Button refreshButton;
        private Button plugAllButton;
        private Button unplugAllButton;
        private Button plugButton;
        private Button unplugButton;
        private Button enableButton;
        private Button disableButton;
        private ColumnHeader pluginNameColumnHeader;
        private ColumnHeader pluginInterfaceTypeColumnHeader;
        private ColumnHeader pluginFileNameColumnHeader;
        private ColumnHeader pluginStateColumnHeader;
        private ColumnHeader pluginInterfaceVersionsColumnHeader;
        private ColumnHeader pluginSelectedInterfaceVersionColumnHeader;
        private ColumnHeader pluginIncompatiblePluginsColumnHeader;
        private ColumnHeader pluginPriorityColumnHeader;
        private ColumnHeader pluginLoadTimeColumnHeader;
        private ColumnHeader pluginPlugTimeColumnHeader;
        private Label totalInfoLabel;
        private Label pluginSearchPathLabel;
        private TextBox pluginSearchPathTextBox;
        private Button pluginSearchPathButton;
        private Button addButton;
        private FolderBrowserDialog pluginFolderBrowserDialog;
        private OpenFileDialog pluginOpenFileDialog;
        private Label pluginsLabel;
        private TabControl detailsTabControl;
        private TabPage activatedTabPage;
        private ListView activatedListView;
        private ColumnHeader activatedComponentColumnHeader;
        private ColumnHeader activatedValueColumnHeader;
        private TabPage errorTabPage;
        private RichTextBox errorRichTextBox;
        private TabPage propertiesTabPage;
        private PropertyGrid propertyGrid;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only during explicit disposal, then lets the base
            // class release the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires their events. The plugin column order set here
        /// must match the cell array built in AddPlugin. okButton is both AcceptButton and
        /// CancelButton and returns DialogResult.OK, so Enter and Escape both close the dialog with
        /// OK.
        /// </summary>
        private void InitializeComponent()
        {
            pluginListView = new ListView();
            pluginTitleColumnHeader = new ColumnHeader();
            pluginVersionColumnHeader = new ColumnHeader();
            pluginCopyrightColumnHeader = new ColumnHeader();
            pluginStateColumnHeader = new ColumnHeader();
            pluginLoadTimeColumnHeader = new ColumnHeader();
            pluginPlugTimeColumnHeader = new ColumnHeader();
            pluginSelectedInterfaceVersionColumnHeader = new ColumnHeader();
            pluginNameColumnHeader = new ColumnHeader();
            pluginFileNameColumnHeader = new ColumnHeader();
            pluginInterfaceTypeColumnHeader = new ColumnHeader();
            pluginInterfaceVersionsColumnHeader = new ColumnHeader();
            pluginPriorityColumnHeader = new ColumnHeader();
            pluginIncompatiblePluginsColumnHeader = new ColumnHeader();
            okButton = new Button();
            interfaceTypeValueLabel = new Label();
            interfaceVersionsValueLabel = new Label();
            interfaceTypeLabel = new Label();
            interfaceVersionsLabel = new Label();
            refreshButton = new Button();
            plugAllButton = new Button();
            unplugAllButton = new Button();
            plugButton = new Button();
            unplugButton = new Button();
            enableButton = new Button();
            disableButton = new Button();
            totalInfoLabel = new Label();
            pluginSearchPathLabel = new Label();
            pluginSearchPathTextBox = new TextBox();
            pluginSearchPathButton = new Button();
            addButton = new Button();
            pluginFolderBrowserDialog = new FolderBrowserDialog();
            pluginOpenFileDialog = new OpenFileDialog();
            pluginsLabel = new Label();
            detailsTabControl = new TabControl();
            errorTabPage = new TabPage();
            errorRichTextBox = new RichTextBox();
            activatedTabPage = new TabPage();
            activatedListView = new ListView();
            activatedComponentColumnHeader = new ColumnHeader();
            activatedValueColumnHeader = new ColumnHeader();
            propertiesTabPage = new TabPage();
            propertyGrid = new PropertyGrid();
            detailsTabControl.SuspendLayout();
            errorTabPage.SuspendLayout();
            activatedTabPage.SuspendLayout();
            propertiesTabPage.SuspendLayout();
            SuspendLayout();
            // 
            // pluginListView
            // 
            pluginListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pluginListView.Columns.AddRange(new ColumnHeader[] {
                pluginTitleColumnHeader,
                pluginVersionColumnHeader,
                pluginCopyrightColumnHeader,
                pluginStateColumnHeader,
                pluginLoadTimeColumnHeader,
                pluginPlugTimeColumnHeader,
                pluginSelectedInterfaceVersionColumnHeader,
                pluginNameColumnHeader,
                pluginFileNameColumnHeader,
                pluginInterfaceTypeColumnHeader,
                pluginInterfaceVersionsColumnHeader,
                pluginPriorityColumnHeader,
                pluginIncompatiblePluginsColumnHeader});
            pluginListView.FullRowSelect = true;
            pluginListView.HideSelection = false;
            pluginListView.Location = new Point(12, 98);
            pluginListView.Name = "pluginListView";
            pluginListView.ShowItemToolTips = true;
            pluginListView.Size = new Size(760, 261);
            pluginListView.TabIndex = 8;
            pluginListView.UseCompatibleStateImageBehavior = false;
            pluginListView.View = View.Details;
            pluginListView.ColumnClick += pluginListView_ColumnClick;
            pluginListView.SelectedIndexChanged += pluginListView_SelectedIndexChanged;
            // 
            // pluginTitleColumnHeader
            // 
            pluginTitleColumnHeader.Text = "Title";
            pluginTitleColumnHeader.Width = 300;
            // 
            // pluginVersionColumnHeader
            // 
            pluginVersionColumnHeader.Text = "Version";
            pluginVersionColumnHeader.Width = 100;
            // 
            // pluginCopyrightColumnHeader
            // 
            pluginCopyrightColumnHeader.Text = "Copyright";
            pluginCopyrightColumnHeader.Width = 200;
            // 
            // pluginStateColumnHeader
            // 
            pluginStateColumnHeader.Text = "State";
            pluginStateColumnHeader.Width = 100;
            // 
            // pluginLoadTimeColumnHeader
            // 
            pluginLoadTimeColumnHeader.Text = "Load time";
            // 
            // pluginPlugTimeColumnHeader
            // 
            pluginPlugTimeColumnHeader.Text = "Plug time";
            // 
            // pluginSelectedInterfaceVersionColumnHeader
            // 
            pluginSelectedInterfaceVersionColumnHeader.Text = "Selected interface version";
            // 
            // pluginNameColumnHeader
            // 
            pluginNameColumnHeader.Text = "Name";
            pluginNameColumnHeader.Width = 120;
            // 
            // pluginFileNameColumnHeader
            // 
            pluginFileNameColumnHeader.Text = "File name";
            pluginFileNameColumnHeader.Width = 100;
            // 
            // pluginInterfaceTypeColumnHeader
            // 
            pluginInterfaceTypeColumnHeader.Text = "Interface type";
            pluginInterfaceTypeColumnHeader.Width = 120;
            // 
            // pluginInterfaceVersionsColumnHeader
            // 
            pluginInterfaceVersionsColumnHeader.Text = "Interface versions";
            // 
            // pluginPriorityColumnHeader
            // 
            pluginPriorityColumnHeader.Text = "Priority";
            // 
            // pluginIncompatiblePluginsColumnHeader
            // 
            pluginIncompatiblePluginsColumnHeader.Text = "Incompatible plugins";
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Location = new Point(697, 527);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 15;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // interfaceTypeValueLabel
            // 
            interfaceTypeValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            interfaceTypeValueLabel.Location = new Point(116, 9);
            interfaceTypeValueLabel.Name = "interfaceTypeValueLabel";
            interfaceTypeValueLabel.Size = new Size(656, 13);
            interfaceTypeValueLabel.TabIndex = 1;
            interfaceTypeValueLabel.Text = "Type";
            // 
            // interfaceVersionsValueLabel
            // 
            interfaceVersionsValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            interfaceVersionsValueLabel.Location = new Point(116, 22);
            interfaceVersionsValueLabel.Name = "interfaceVersionsValueLabel";
            interfaceVersionsValueLabel.Size = new Size(656, 13);
            interfaceVersionsValueLabel.TabIndex = 3;
            interfaceVersionsValueLabel.Text = "Versions";
            // 
            // interfaceTypeLabel
            // 
            interfaceTypeLabel.AutoSize = true;
            interfaceTypeLabel.Location = new Point(12, 9);
            interfaceTypeLabel.Name = "interfaceTypeLabel";
            interfaceTypeLabel.Size = new Size(75, 13);
            interfaceTypeLabel.TabIndex = 0;
            interfaceTypeLabel.Text = "Interface type:";
            // 
            // interfaceVersionsLabel
            // 
            interfaceVersionsLabel.AutoSize = true;
            interfaceVersionsLabel.Location = new Point(12, 22);
            interfaceVersionsLabel.Name = "interfaceVersionsLabel";
            interfaceVersionsLabel.Size = new Size(94, 13);
            interfaceVersionsLabel.TabIndex = 2;
            interfaceVersionsLabel.Text = "Interface versions:";
            // 
            // refreshButton
            // 
            refreshButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            refreshButton.Location = new Point(536, 69);
            refreshButton.Name = "refreshButton";
            refreshButton.Size = new Size(75, 23);
            refreshButton.TabIndex = 10;
            refreshButton.Text = "&Refresh";
            refreshButton.UseVisualStyleBackColor = true;
            refreshButton.Click += refreshButton_Click;
            // 
            // plugAllButton
            // 
            plugAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            plugAllButton.Location = new Point(617, 69);
            plugAllButton.Name = "plugAllButton";
            plugAllButton.Size = new Size(75, 23);
            plugAllButton.TabIndex = 11;
            plugAllButton.Text = "&Plug all";
            plugAllButton.UseVisualStyleBackColor = true;
            plugAllButton.Click += plugAllButton_Click;
            // 
            // unplugAllButton
            // 
            unplugAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            unplugAllButton.Location = new Point(697, 69);
            unplugAllButton.Name = "unplugAllButton";
            unplugAllButton.Size = new Size(75, 23);
            unplugAllButton.TabIndex = 12;
            unplugAllButton.Text = "&Unplug all";
            unplugAllButton.UseVisualStyleBackColor = true;
            unplugAllButton.Click += unplugAllButton_Click;
            // 
            // plugButton
            // 
            plugButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            plugButton.Location = new Point(697, 372);
            plugButton.Name = "plugButton";
            plugButton.Size = new Size(75, 23);
            plugButton.TabIndex = 10;
            plugButton.Text = "P&lug";
            plugButton.UseVisualStyleBackColor = true;
            plugButton.Click += plugButton_Click;
            // 
            // unplugButton
            // 
            unplugButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            unplugButton.Location = new Point(697, 401);
            unplugButton.Name = "unplugButton";
            unplugButton.Size = new Size(75, 23);
            unplugButton.TabIndex = 11;
            unplugButton.Text = "U&nplug";
            unplugButton.UseVisualStyleBackColor = true;
            unplugButton.Click += unplugButton_Click;
            // 
            // enableButton
            // 
            enableButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            enableButton.Location = new Point(697, 430);
            enableButton.Name = "enableButton";
            enableButton.Size = new Size(75, 23);
            enableButton.TabIndex = 12;
            enableButton.Text = "&Enable";
            enableButton.UseVisualStyleBackColor = true;
            enableButton.Click += enableButton_Click;
            // 
            // disableButton
            // 
            disableButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            disableButton.Location = new Point(697, 459);
            disableButton.Name = "disableButton";
            disableButton.Size = new Size(75, 23);
            disableButton.TabIndex = 13;
            disableButton.Text = "&Disable";
            disableButton.UseVisualStyleBackColor = true;
            disableButton.Click += disableButton_Click;
            // 
            // totalInfoLabel
            // 
            totalInfoLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            totalInfoLabel.AutoEllipsis = true;
            totalInfoLabel.Location = new Point(12, 532);
            totalInfoLabel.Name = "totalInfoLabel";
            totalInfoLabel.Size = new Size(667, 13);
            totalInfoLabel.TabIndex = 14;
            totalInfoLabel.Text = "Total info";
            // 
            // pluginSearchPathLabel
            // 
            pluginSearchPathLabel.AutoSize = true;
            pluginSearchPathLabel.Location = new Point(12, 46);
            pluginSearchPathLabel.Name = "pluginSearchPathLabel";
            pluginSearchPathLabel.Size = new Size(98, 13);
            pluginSearchPathLabel.TabIndex = 4;
            pluginSearchPathLabel.Text = "Plugin &search path:";
            // 
            // pluginSearchPathTextBox
            // 
            pluginSearchPathTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pluginSearchPathTextBox.Location = new Point(119, 43);
            pluginSearchPathTextBox.Name = "pluginSearchPathTextBox";
            pluginSearchPathTextBox.ReadOnly = true;
            pluginSearchPathTextBox.Size = new Size(620, 20);
            pluginSearchPathTextBox.TabIndex = 5;
            // 
            // pluginSearchPathButton
            // 
            pluginSearchPathButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pluginSearchPathButton.Location = new Point(745, 41);
            pluginSearchPathButton.Name = "pluginSearchPathButton";
            pluginSearchPathButton.Size = new Size(27, 23);
            pluginSearchPathButton.TabIndex = 6;
            pluginSearchPathButton.Text = "...";
            pluginSearchPathButton.UseVisualStyleBackColor = true;
            pluginSearchPathButton.Click += pluginSearchPathButton_Click;
            // 
            // addButton
            // 
            addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            addButton.Location = new Point(455, 69);
            addButton.Name = "addButton";
            addButton.Size = new Size(75, 23);
            addButton.TabIndex = 9;
            addButton.Text = "&Add...";
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += addButton_Click;
            // 
            // pluginOpenFileDialog
            // 
            pluginOpenFileDialog.Multiselect = true;
            pluginOpenFileDialog.RestoreDirectory = true;
            // 
            // pluginsLabel
            // 
            pluginsLabel.AutoSize = true;
            pluginsLabel.Location = new Point(12, 82);
            pluginsLabel.Name = "pluginsLabel";
            pluginsLabel.Size = new Size(44, 13);
            pluginsLabel.TabIndex = 7;
            pluginsLabel.Text = "Plugins:";
            // 
            // detailsTabControl
            // 
            detailsTabControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            detailsTabControl.Controls.Add(errorTabPage);
            detailsTabControl.Controls.Add(activatedTabPage);
            detailsTabControl.Controls.Add(propertiesTabPage);
            detailsTabControl.Location = new Point(12, 372);
            detailsTabControl.Name = "detailsTabControl";
            detailsTabControl.SelectedIndex = 0;
            detailsTabControl.Size = new Size(667, 145);
            detailsTabControl.TabIndex = 9;
            // 
            // errorTabPage
            // 
            errorTabPage.Controls.Add(errorRichTextBox);
            errorTabPage.Location = new Point(4, 22);
            errorTabPage.Name = "errorTabPage";
            errorTabPage.Padding = new Padding(3);
            errorTabPage.Size = new Size(659, 119);
            errorTabPage.TabIndex = 1;
            errorTabPage.Text = "Error";
            errorTabPage.UseVisualStyleBackColor = true;
            // 
            // errorRichTextBox
            // 
            errorRichTextBox.Dock = DockStyle.Fill;
            errorRichTextBox.Location = new Point(3, 3);
            errorRichTextBox.Name = "errorRichTextBox";
            errorRichTextBox.ReadOnly = true;
            errorRichTextBox.Size = new Size(653, 113);
            errorRichTextBox.TabIndex = 21;
            errorRichTextBox.Text = "";
            errorRichTextBox.WordWrap = false;
            // 
            // activatedTabPage
            // 
            activatedTabPage.Controls.Add(activatedListView);
            activatedTabPage.Location = new Point(4, 22);
            activatedTabPage.Name = "activatedTabPage";
            activatedTabPage.Padding = new Padding(3);
            activatedTabPage.Size = new Size(659, 119);
            activatedTabPage.TabIndex = 0;
            activatedTabPage.Text = "Activated";
            activatedTabPage.UseVisualStyleBackColor = true;
            // 
            // activatedListView
            // 
            activatedListView.Columns.AddRange(new ColumnHeader[] {
                activatedComponentColumnHeader,
                activatedValueColumnHeader});
            activatedListView.Dock = DockStyle.Fill;
            activatedListView.FullRowSelect = true;
            activatedListView.GridLines = true;
            activatedListView.Location = new Point(3, 3);
            activatedListView.Name = "activatedListView";
            activatedListView.Size = new Size(653, 113);
            activatedListView.TabIndex = 15;
            activatedListView.UseCompatibleStateImageBehavior = false;
            activatedListView.View = View.Details;
            activatedListView.ColumnClick += activatedListView_ColumnClick;
            // 
            // activatedComponentColumnHeader
            // 
            activatedComponentColumnHeader.Text = "Component";
            activatedComponentColumnHeader.Width = 250;
            // 
            // activatedValueColumnHeader
            // 
            activatedValueColumnHeader.Text = "Value";
            activatedValueColumnHeader.Width = 50;
            // 
            // propertiesTabPage
            // 
            propertiesTabPage.Controls.Add(propertyGrid);
            propertiesTabPage.Location = new Point(4, 22);
            propertiesTabPage.Name = "propertiesTabPage";
            propertiesTabPage.Padding = new Padding(3);
            propertiesTabPage.Size = new Size(659, 119);
            propertiesTabPage.TabIndex = 2;
            propertiesTabPage.Text = "Properties";
            propertiesTabPage.UseVisualStyleBackColor = true;
            // 
            // propertyGrid
            // 
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.HelpVisible = false;
            propertyGrid.Location = new Point(3, 3);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new Size(653, 113);
            propertyGrid.TabIndex = 0;
            propertyGrid.ToolbarVisible = false;
            // 
            // PluginManagerForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            CancelButton = okButton;
            ClientSize = new Size(784, 562);
            Controls.Add(detailsTabControl);
            Controls.Add(pluginsLabel);
            Controls.Add(addButton);
            Controls.Add(pluginSearchPathButton);
            Controls.Add(pluginSearchPathTextBox);
            Controls.Add(pluginSearchPathLabel);
            Controls.Add(totalInfoLabel);
            Controls.Add(disableButton);
            Controls.Add(enableButton);
            Controls.Add(unplugButton);
            Controls.Add(plugButton);
            Controls.Add(unplugAllButton);
            Controls.Add(plugAllButton);
            Controls.Add(refreshButton);
            Controls.Add(interfaceVersionsLabel);
            Controls.Add(interfaceTypeLabel);
            Controls.Add(interfaceVersionsValueLabel);
            Controls.Add(interfaceTypeValueLabel);
            Controls.Add(okButton);
            Controls.Add(pluginListView);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(600, 400);
            Name = "PluginManagerForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Plugin Manager";
            FormClosed += PluginManagerForm_FormClosed;
            detailsTabControl.ResumeLayout(false);
            errorTabPage.ResumeLayout(false);
            activatedTabPage.ResumeLayout(false);
            propertiesTabPage.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
