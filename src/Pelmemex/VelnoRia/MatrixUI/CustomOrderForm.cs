/*
 * Lets the user choose which columns or rows of a matrix grid are drawn, and in what order, using
 * two list boxes: the visible list holds the drawn order and the hidden list holds the rest. The
 * constructor fills both lists from the grid's current draw list. Each edit (sorting, moving items
 * between lists, moving them up or down) rewrites a list box and then calls UpdateControl.
 * UpdateControl pushes the visible indices into the grid's ordered column or row list, redraws the
 * grid and raises ChangeApplied. The reflection flag keeps a selection in only one list at a time.
 * The replicate toggle widens a hide or show to every item whose name matches after the first
 * colon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.MatrixUI
{
	public partial class CustomOrderForm : Form
	{
		/// <summary>
		/// Pairs a grid index with its display name; ToString returns the name, so the list boxes
		/// show names while the form works with indices.
		/// </summary>
		class Item
		{
			/// <summary>
			/// Compares only the part of each name from the first ':' onward, colon included, and
			/// breaks ties by index. For example, "A:x" at index 5 and "B:x" at index 2 both reduce
			/// to ":x", so index 2 sorts first. Names without a colon are compared whole.
			/// </summary>
			public class SortAscItemByName : Comparer<Item>
			{
				public override int Compare(Item x, Item y)
				{
					string a = x.name;
					string b = y.name;
					int i = a.IndexOf(':');
					int j = b.IndexOf(':');
					if (i >= 0)
						a = a.Substring(i);
					if (j >= 0)
						b = b.Substring(j);
					int out1 = a.CompareTo(b);
					if (out1 == 0)
						return x.index.CompareTo(y.index);
					else
						return out1;
				}
			}
			/// <summary>
			/// Exact reverse of the ascending comparer: names are compared b-to-a, and ties are
			/// broken by descending index.
			/// </summary>
			public class SortDescItemByName : Comparer<Item>
			{
				public override int Compare(Item x, Item y)
				{
					string a = x.name;
					string b = y.name;
					int i = a.IndexOf(':');
					int j = b.IndexOf(':');
					if (i >= 0) a = a.Substring(i);
					if (j >= 0) b = b.Substring(j);
					int out1 = b.CompareTo(a);
					if (out1 == 0)
						return y.index.CompareTo(x.index);
					else
						return out1;
				}
			}
			/// <summary>
			/// Orders by grid index, which gives the grid's natural order.
			/// </summary>
			public class SortAscItemByIndex : Comparer<Item>
			{
				public override int Compare(Item x, Item y)
				{
					return x.index.CompareTo(y.index);
				}
			}
			public class SortDescItemByIndex : Comparer<Item>
			{
				public override int Compare(Item x, Item y)
				{
					return y.index.CompareTo(x.index);
				}
			}

			/// <summary>
			/// True when both names match from their first ':' onward, for example "R1:Gene" and
			/// "R2:Gene"; names with no colon must match whole. This uses ordinal equality, while
			/// the name sorters use culture-aware CompareTo.
			/// </summary>
			public bool IsNameReplicate(string test)
			{
				string myname = name;
				string mytest = test;

				int i = myname.IndexOf(':');
				int j = mytest.IndexOf(':');
				if (i >= 0) myname = myname.Substring(i);
				if (j >= 0) mytest = mytest.Substring(j);
				if (myname == mytest)
					return true;
				return false;
			}

			public string name;
			public override string ToString()
			{
				return name;
			}
			public int index;
		}

		public enum OrderType
		{
			Rows = 0,
			Columns = 1
		}

		/// <summary>
		/// Raised with null event args at the end of every UpdateControl. No handler can be
		/// attached during the constructor's call, so subscribers see only later edits.
		/// </summary>
		public event EventHandler ChangeApplied;

		/// <summary>
		/// Picks which grid list (columns or rows) the whole form reads and writes; it is fixed by
		/// the constructor.
		/// </summary>
		private OrderType orderType = OrderType.Columns;

		/// <summary>
		/// gridlayout must be set before the Load methods read from it, and InitializeComponent
		/// must run first so the list boxes exist. The closing UpdateControl switches the grid to
		/// ordered mode at once, even if the user changes nothing.
		/// </summary>
		public CustomOrderForm(MatrixGridLayout layout, OrderType type, String title)
		{
			orderType = type;
			gridlayout = layout;
			InitializeComponent();
			if (type == OrderType.Columns)
			{
				LoadDefaultColumns();
				Text = "Column Order";
			}
			else
			{
				LoadDefaultRows();
				Text = "Row Order";
			}
			if (!String.IsNullOrEmpty(title))
			{
				Text = Text + " [" + title + "]";
			}
			// Replaces the designer's label text so the label lists both shortcuts.
			label1.Text = "[Ctrl] + [Up] or [Down] = Move Selection" + "\n" + "[Delete] = Toggle Visiblity";
			UpdateControl();
		}

		/// <summary>
		/// The visible list keeps the order the grid draws (DrawColumnList). Every index in [0, Width)
		/// that is missing from it goes to the hidden list. For example, Width 4 and drawn columns
		/// {2,0} give visible 2,0 and hidden 1,3.
		/// </summary>
		private void LoadDefaultColumns()
		{
			// Clearing first drops the placeholder entries the designer puts into the hidden list.
			listBoxHidden.Items.Clear();
			listBoxVisible.Items.Clear();
			foreach (int key in gridlayout.MatrixCtrl.DrawColumnList)
			{
				Item i = new Item();
				i.name = gridlayout.MatrixCtrl.ColumnNames[key] as string;
				i.index = key;
				listBoxVisible.Items.Add(i);
			}
			for (int x = 0; x < gridlayout.MatrixCtrl.MatrixSize.Width; x++)
			{
				bool foundit = false;
				foreach (int key in gridlayout.MatrixCtrl.DrawColumnList)
				{
					if (x == key)
					{
						foundit = true;
						break;
					}

				}
				if (foundit == false)
				{
					Item i = new Item();
					i.name = gridlayout.MatrixCtrl.ColumnNames[x] as string;
					i.index = x;
					listBoxHidden.Items.Add(i);
				}
			}
		}

		/// <summary>
		/// Same as LoadDefaultColumns, but reads DrawRowList and RowNames and walks indices below
		/// MatrixSize.Height.
		/// </summary>
		private void LoadDefaultRows()
		{
			listBoxHidden.Items.Clear();
			listBoxVisible.Items.Clear();
			foreach (int key in gridlayout.MatrixCtrl.DrawRowList)
			{
				Item i = new Item();
				i.name = gridlayout.MatrixCtrl.RowNames[key] as string;
				i.index = key;
				listBoxVisible.Items.Add(i);
			}
			for (int x = 0; x < gridlayout.MatrixCtrl.MatrixSize.Height; x++)
			{
				bool foundit = false;
				foreach (int key in gridlayout.MatrixCtrl.DrawRowList)
				{
					if (x == key)
					{
						foundit = true;
						break;
					}

				}
				if (foundit == false)
				{
					Item i = new Item();
					i.name = gridlayout.MatrixCtrl.RowNames[x] as string;
					i.index = x;
					listBoxHidden.Items.Add(i);
				}
			}
		}

		/// <summary>
		/// Hidden items are left out of the index list sent to the grid; that is what hides them.
		/// The visible list's order becomes the draw order.
		/// </summary>
		private void UpdateControl()
		{
			if (orderType == OrderType.Columns)
			{
				gridlayout.MatrixCtrl.UseOrderedCols = true;
				gridlayout.MatrixCtrl.ClearSelection(true);
				List<int> list = new List<int>();
				foreach (Item i in listBoxVisible.Items)
				{
					list.Add(i.index);
				}
				gridlayout.MatrixCtrl.OrderedCols = list;
			}
			else
			{
				gridlayout.MatrixCtrl.UseOrderedRows = true;
				gridlayout.MatrixCtrl.ClearSelection(true);
				List<int> list = new List<int>();
				foreach (Item i in listBoxVisible.Items)
				{
					list.Add(i.index);
				}
				gridlayout.MatrixCtrl.OrderedRows = list;
			}
			// Headers are laid out again before the cells are invalidated and the grid refreshed,
			// so headers and cells follow the new order together.
			gridlayout.LayoutHeaders();
			gridlayout.MatrixCtrl.InvalidateAllCells();
			gridlayout.Refresh();
			if (ChangeApplied != null)
			{
				ChangeApplied(this, null);
			}
		}

		/// <summary>
		/// A list box cannot be sorted with a custom comparer, so the items are copied out, sorted,
		/// and added back. This works only on the visible list, which has no Sorted flag and
		/// therefore keeps the order as added.
		/// </summary>
		private void toolStripButtonSortDesc_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxVisible.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortDescItemByName());

			listBoxVisible.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonSortAsc_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxVisible.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortAscItemByName());

			listBoxVisible.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		/// <summary>
		/// Selected items are copied before any move, because removing items from the list changes
		/// SelectedItems. With the replicate toggle on, every visible item is checked against every
		/// selected one, and Contains stops duplicates. For example, selecting "A:x" also hides
		/// "B:x". The hidden list is Sorted, so moved items land in alphabetical place.
		/// </summary>
		private void MakeSelectionInvisible()
		{
			List<Item> temp = new List<Item>();
			foreach (Item i in listBoxVisible.SelectedItems)
			{
				temp.Add(i);
			}
			if (checkBoxToggleReplicate.Checked)
			{
				foreach (Item i in listBoxVisible.SelectedItems)
				{
					foreach (Item x in listBoxVisible.Items)
					{
						if (i.IsNameReplicate(x.name))
						{
							if (temp.Contains(x) == false)
							{
								temp.Add(x);
							}
						}
					}
				}
			}
			foreach (Item i in temp)
			{
				listBoxVisible.Items.Remove(i);
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			MakeSelectionInvisible();
		}

		/// <summary>
		/// A snapshot is taken because removing from Items while enumerating it would fail.
		/// </summary>
		private void toolStripButtonAddAll_Click(object sender, EventArgs e)
		{
			List<Item> temp = new List<Item>();
			foreach (Item i in listBoxVisible.Items)
			{
				temp.Add(i);
			}
			foreach (Item i in temp)
			{
				listBoxVisible.Items.Remove(i);
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonSortDesc2_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxHidden.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortDescItemByName());

			listBoxHidden.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonSortAsc2_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxHidden.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortAscItemByName());

			listBoxHidden.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonSortAscNumber_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxHidden.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortAscItemByIndex());

			listBoxHidden.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonNumericDesc_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxHidden.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortDescItemByIndex());

			listBoxHidden.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxHidden.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonNumAsc_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxVisible.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortAscItemByIndex());

			listBoxVisible.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonNumericDesc2_Click(object sender, EventArgs e)
		{
			List<Item> templist = new List<Item>();
			foreach (Item i in listBoxVisible.Items)
			{
				templist.Add(i);
			}
			templist.Sort(new Item.SortDescItemByIndex());

			listBoxVisible.Items.Clear();
			foreach (Item i in templist)
			{
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		/// <summary>
		/// Mirror of MakeSelectionInvisible. Shown items are appended to the end of the visible
		/// list, so the grid draws them last.
		/// </summary>
		private void MakeSelectionVisible()
		{
			List<Item> temp = new List<Item>();
			foreach (Item i in listBoxHidden.SelectedItems)
			{
				temp.Add(i);
			}
			if (checkBoxToggleReplicate.Checked)
			{
				foreach (Item i in listBoxHidden.SelectedItems)
				{
					foreach (Item x in listBoxHidden.Items)
					{
						if (i.IsNameReplicate(x.name))
						{
							if (temp.Contains(x) == false)
							{
								temp.Add(x);
							}
						}
					}
				}
			}
			foreach (Item i in temp)
			{
				listBoxHidden.Items.Remove(i);
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		private void toolStripButtonMoveLeft_Click(object sender, EventArgs e)
		{
			MakeSelectionVisible();
		}


		private void toolStripButtonMoveLeftAll_Click(object sender, EventArgs e)
		{
			List<Item> temp = new List<Item>();
			foreach (Item i in listBoxHidden.Items)
			{
				temp.Add(i);
			}
			foreach (Item i in temp)
			{
				listBoxHidden.Items.Remove(i);
				listBoxVisible.Items.Add(i);
			}
			UpdateControl();
		}

		/// <summary>
		/// The ascending selected indices are copied before any swap changes the list. They are
		/// processed top-down so a selected block moves as one: with {3,4}, item 3 moves to 2 and
		/// then item 4 moves to 3.
		/// </summary>
		private void MoveSelectionUp()
		{
			List<int> selectedItems = new List<int>();
			for (int s = 0; s < listBoxVisible.SelectedIndices.Count; s++)
			{
				selectedItems.Add(listBoxVisible.SelectedIndices[s]);
			}

			List<object> selected = new List<object>();
			for (int i = 0; i < selectedItems.Count; i++)
			{
				int index = selectedItems[i];
				// An item already at the top, or in a selected block there, stays put and is not reselected.
				if (index != i)
				{
					// record the selected item before it is moved
					selected.Add(listBoxVisible.Items[index]);

					object o = listBoxVisible.Items[index - 1];
					listBoxVisible.Items[index - 1] = listBoxVisible.Items[index];
					listBoxVisible.Items[index] = o;
				}
			}

			// clear selected items and add the moved ones back in
			listBoxVisible.SelectedItems.Clear();
			foreach (object o in selected)
			{
				listBoxVisible.SelectedItems.Add(o);
			}
			UpdateControl();
		}

		private void toolStripButtonMoveUp_Click_1(object sender, EventArgs e)
		{
			MoveSelectionUp();
		}


		/// <summary>
		/// bottom is the first slot of a selected block packed at the end of the list. Indices are
		/// walked from the last selected one upward. For example, with 6 items and {2,5} selected,
		/// bottom is 4: index 5 equals 4+1 and stays, while index 2 swaps with 3.
		/// </summary>
		private void MoveSelectionDown()
		{
			List<object> selected = new List<object>();
			int bottom = listBoxVisible.Items.Count - listBoxVisible.SelectedIndices.Count;
			for (int s = listBoxVisible.SelectedIndices.Count - 1; s >= 0; s--)
			{
				int index = listBoxVisible.SelectedIndices[s];
				// The last item, or one in a selected block there, stays put and is not reselected.
				if (index != bottom + s)
				{
					// record the selected item before it is moved
					selected.Add(listBoxVisible.Items[index]);

					// move the item
					object o2 = listBoxVisible.Items[index + 1];
					listBoxVisible.Items[index + 1] = listBoxVisible.Items[index];
					listBoxVisible.Items[index] = o2;
				}
			}

			// clear selected items and add the moved ones back in
			listBoxVisible.SelectedItems.Clear();
			// Only items that actually moved are selected again, so repeated presses act on a
			// shrinking set.
			foreach (object o in selected)
			{
				listBoxVisible.SelectedItems.Add(o);
			}
			UpdateControl();
		}

		private void toolStripButtonMoveDown_Click(object sender, EventArgs e)
		{
			MoveSelectionDown();
		}

		/// <summary>
		/// The grid host whose MatrixCtrl supplies names and sizes and receives the new order.
		/// </summary>
		private MatrixGridLayout gridlayout;
		/// <summary>
		/// Set while one list's handler clears the other list's selection, so that list's own
		/// SelectedIndexChanged does not clear the first list in turn.
		/// </summary>
		private bool reflection = false;

		private void CustomOrderForm_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Selecting in the visible list clears the hidden list's selection, so at most one list
		/// shows a selection.
		/// </summary>
		private void listBoxVisible_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (reflection == false)
			{
				reflection = true;
				listBoxHidden.SelectedItem = null;
				reflection = false;
			}
		}

		private void listBoxHidden_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (reflection == false)
			{
				reflection = true;
				listBoxVisible.SelectedItem = null;
				reflection = false;
			}
		}

		private void listBoxVisible_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		/// <summary>
		/// Ctrl+Up and Ctrl+Down reorder the visible list and Delete hides the selection. Handled
		/// is set so the list box does not also act on the key.
		/// </summary>
		private void listBoxVisible_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.Up)
			{
				MoveSelectionUp();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.Down)
			{
				MoveSelectionDown();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				MakeSelectionInvisible();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Delete in the hidden list shows the selection again, so Delete toggles visibility in
		/// both lists.
		/// </summary>
		private void listBoxHidden_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				MakeSelectionVisible();
				e.Handled = true;
			}
		}
	}
}
