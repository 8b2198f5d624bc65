using System;
using System.Collections;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// Sorts list view items by the text of one column (SortColumn) in the given Order; None leaves
	/// the items unsorted.
	/// </summary>
	internal class ListViewColumnSorter : IComparer
	{
		public int SortColumn { get; set; }

		public SortOrder Order { get; set; }

		public int Compare(object x, object y)
		{
			if (Order == SortOrder.None) return 0;
			int result = string.Compare(GetText((ListViewItem)x), GetText((ListViewItem)y), StringComparison.CurrentCultureIgnoreCase);
			return Order == SortOrder.Ascending ? result : -result;
		}

		private string GetText(ListViewItem item)
		{
			return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : string.Empty;
		}
	}
}
