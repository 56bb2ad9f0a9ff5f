/*
 * Shows one chip run's per-chamber values as a colour grid, with one column per sample and one row
 * per assay. The user picks the data set and the probe type in the grid's two combo boxes. The
 * user can also fail or pass chambers, copy and paste calls, and include or leave out calibrator
 * wells. LoadRun fills the combo boxes first, and then ShowData builds the cells through
 * FillCells. FillCells also records each chamber key's cell in m_Cells and its grid point in
 * m_Positions. Selection, copy, paste and the Fail/Pass commands all use those two maps to turn
 * grid cells into chamber keys and back. Every edit goes out through FireUserCall, where false
 * marks a chamber failed and null lifts the call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Toolbar;
using Pelmemex.VelnoRia.Common.CopyPasteManager;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.MatrixUI;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The run's results by sample (columns) and assay (rows) in a MatrixGridUI: data and probe type are chosen
    /// in the grid's two combo boxes; colours, legend, minimap, order and image saving are the grid's own.
    /// </summary>
    [ModuleIdentity(CommonCommand.GUID_HeatMapView, "Heat Map", "Results of the chip run by sample and assay", "VelnoRia", ModuleType.View)]
    public class HeatMapView : ChipRunView
    {
        /// <summary>
        /// Filled again on every ShowData; it is cleared to 0 by 0 when no data matches the combo
        /// boxes.
        /// </summary>
        protected MatrixGridUI m_Grid = new MatrixGridUI();
        /// <summary>
        /// Kept so that ShowData can reload when a combo box changes without the run being passed
        /// in again.
        /// </summary>
        private ChipRun m_Run;
        /// <summary>
        /// Chamber key to the cell now shown. It is cleared at the start of each ShowData, so keys
        /// from an earlier data set never linger.
        /// </summary>
        private Dictionary<string, MatrixCell> m_Cells = new Dictionary<string, MatrixCell>();
        /// <summary>
        /// Chamber key to its grid point (X = column, Y = row). FillCells clears and refills it,
        /// and Copy and Paste use it to index the clipboard table as [Y, X].
        /// </summary>
        private Dictionary<string, Point> m_Positions = new Dictionary<string, Point>();
        // the run's calibrator wells: a ticked row is included in the calibration (a user call, undoable)
        private MatrixCalibratorSelector m_Calibrators = new MatrixCalibratorSelector();
        /// <summary>
        /// Row y of m_Calibrators belongs to m_CalibratorKeys[y], which is also index y of its
        /// ListStates. The three must stay in the same order.
        /// </summary>
        private List<string> m_CalibratorKeys = new List<string>();

        public const string GUID_Copy = "5E0B7C1A-2F43-4D8E-9A61-0C3B8F2D7E11", GUID_Paste = "5E0B7C1A-2F43-4D8E-9A61-0C3B8F2D7E12";
        public const string GUID_Fail = "5E0B7C1A-2F43-4D8E-9A61-0C3B8F2D7E13", GUID_Pass = "5E0B7C1A-2F43-4D8E-9A61-0C3B8F2D7E14";
        // the column of a copied table that holds the chambers' calls
        internal const string CALL_LABEL = "Call", CALL_FAIL = "Fail", CALL_PASS = "Pass";

        /// <summary>
        /// Each attribute ties a toolbar item to the view's Edit menu by its GUID constant and
        /// handler name.
        /// </summary>
        [ViewModuleToolbar2EditMenu(true, GUID_Copy, "OnCopy")]
        protected VelnoRiaToolbar m_CopyItem = EditItem("&Copy");
        [ViewModuleToolbar2EditMenu(true, GUID_Paste, "OnPaste")]
        protected VelnoRiaToolbar m_PasteItem = EditItem("&Paste Calls");
        [ViewModuleToolbar2EditMenu(true, GUID_Fail, "OnFail")]
        protected VelnoRiaToolbar m_FailItem = EditItem("&Fail Chambers");
        [ViewModuleToolbar2EditMenu(true, GUID_Pass, "OnPass")]
        protected VelnoRiaToolbar m_PassItem = EditItem("Pa&ss Chambers");

        public HeatMapView() : base("Heat Map")
        {
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Pelmemex\VelnoRia\HeatMap");
            m_Grid.ColorSchemePaths = Common.DATA_FILE_PATH.DefaultColorLookupTableDirectory;
            // Combo box 1 holds the data names and combo box 2 holds the probe types; HeatMapKey
            // joins the two.
            m_Grid.ShowComboBox1 = m_Grid.ShowComboBox2 = m_Grid.ShowCB1Label = m_Grid.ShowCB2Label = true;
            m_Grid.TextCB1Label = "Data";
            m_Grid.TextCB2Label = "Probe";
            // Changing either combo box rebuilds the whole grid, and ShowData keeps the current
            // selection.
            m_Grid.ComboBox1SelectionChanged += delegate { ShowData(); };
            m_Grid.ComboBox2SelectionChanged += delegate { ShowData(); };
            m_Grid.ShowLegend();
            // A selection made in the grid is turned into chamber keys through the cells' Tag, so
            // only cells that ShowData built are reported.
            m_Grid.CellSelectionChanged += delegate { FireSelection(SelectedKeys(m_Grid.GetSelection())); };
            // The click handlers must be set before EditContextMenu below, because that method
            // copies each item's click at the time it builds the menu.
            m_CopyItem.click = OnCopy;
            m_PasteItem.click = OnPaste;
            m_FailItem.click = OnFail;
            m_PassItem.click = OnPass;
            m_Grid.AppendApplicationContextMenu(EditContextMenu(m_CopyItem, m_PasteItem, m_FailItem, m_PassItem));
            Controls.Add(m_Grid);
            m_Calibrators.Dock = DockStyle.Bottom;
            m_Calibrators.Height = 160;
            // Starts with an empty state list; ShowCalibrators replaces it once a run has
            // calibrators.
            m_Calibrators.ListStates = new System.ComponentModel.BindingList<System.Windows.Forms.VisualStyles.CheckBoxState>();
            Controls.Add(m_Calibrators);
        }

        /// <summary>
        /// The combo boxes are filled before ShowData because ShowData reads their current items.
        /// With a null run the probe list is emptied, HeatMapKey then returns null and the grid is
        /// cleared.
        /// </summary>
        protected override void LoadRun(ChipRun run)
        {
            m_Run = run;
            FillCombo(m_Grid.ComboBox1, Get(ChipRunEngine.CMD_GetHeatMapDataNames) as List<string>);
            FillCombo(m_Grid.ComboBox2, run == null ? null : new List<string>(run.GetProbeTypeNames()));
            ShowData();
            ShowCalibrators(run);
        }

        private void ShowCalibrators(ChipRun run)
        {
            Dictionary<string, System.Windows.Forms.VisualStyles.CheckBoxState> states = (run == null) ? null
                : Get(CommonCommand.CMD_GetCalibratorListStates) as Dictionary<string, System.Windows.Forms.VisualStyles.CheckBoxState>;
            // true.Equals gives false for a null or non-bool answer, so the panel shows only when
            // the engine returns exactly true and there are states to list.
            bool bShow = states != null && true.Equals(Get(CommonCommand.CMD_IsCalibratorAvailable));
            m_Calibrators.Visible = bShow;
            if (!bShow)
            {
                return;
            }
            Dictionary<string, string> labels = ChipRunEngine.CalibratorLabels(run);
            m_CalibratorKeys = new List<string>(states.Keys);
            // A Dictionary lists Keys and Values in the same order, so index y of ListStates
            // belongs to m_CalibratorKeys[y].
            m_Calibrators.ListStates = new System.ComponentModel.BindingList<System.Windows.Forms.VisualStyles.CheckBoxState>(new List<System.Windows.Forms.VisualStyles.CheckBoxState>(states.Values));
            m_Calibrators.CheckBoxListChanged += OnCalibratorChecked;
            // One column and one row per calibrator.
            m_Calibrators.InitMatrixArray(1, m_CalibratorKeys.Count);
            m_Calibrators.SetColumnLabel(0, "Calibration");
            for (int y = 0; y < m_CalibratorKeys.Count; y++)
            {
                bool bIncluded = states[m_CalibratorKeys[y]] == System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
                MatrixCell cell = new MatrixCell();
                cell.ValueLabel = bIncluded ? "Included" : "Left out";
                // A left-out calibrator is drawn as invalid, in the grid's invalid colour.
                cell.InvalidOverride = !bIncluded;
                m_Calibrators.SetCell(0, y, cell);
                // Each calibrator key must have an entry in the labels from CalibratorLabels.
                m_Calibrators.SetRowLabel(y, labels[m_CalibratorKeys[y]]);
            }
            m_Calibrators.RowHeader = "Calibrator";
            m_Calibrators.ShowHeaderLabels = true;
            m_Calibrators.Refresh();
        }

        // a ticked calibrator is included again (no call), an unticked one is left out
        private void OnCalibratorChecked(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // Only a changed check box counts, not a list reset or an added item, and its index
            // must fall within the current keys.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged && e.NewIndex < m_CalibratorKeys.Count)
            {
                bool bIncluded = m_Calibrators.ListStates[e.NewIndex] == System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
                // Ticked sends null, which lifts the calibrator call. Unticked sends false, which
                // leaves that one calibrator out.
                FireUserCall(bIncluded ? null : (object)false, ChipRunEngine.CALL_CALIBRATOR, new List<KeyData> { new KeyData(m_CalibratorKeys[e.NewIndex]) });
            }
        }

        // the choice stays while the list stays; a new list (Ct and quality after the analysis) starts at its first item
        internal static void FillCombo(ToolStripComboBox combo, List<string> items)
        {
            object selected = combo.SelectedItem;
            // The old choice is kept only when the new list has the same count and the same first
            // item. For example, [A, B] followed by [A, B] keeps "B" selected, but [A, B] followed
            // by [A, B, C] starts again at "A".
            if (items == null || combo.Items.Count != items.Count || (items.Count > 0 && !items[0].Equals(combo.Items[0])))
            {
                selected = null;
            }
            combo.Items.Clear();
            if (items != null)
            {
                combo.Items.AddRange(items.ToArray());
            }
            // If the kept item is no longer present, the first item is selected, or -1 when the
            // list is empty.
            combo.SelectedIndex = (selected != null && combo.Items.Contains(selected)) ? combo.Items.IndexOf(selected) : (combo.Items.Count > 0 ? 0 : -1);
        }

        // the data and probe type chosen in the combo boxes
        internal static string HeatMapKey(ToolStripComboBox data, ToolStripComboBox probe)
        {
            // For example, data "X" and probe "Y" give "X|Y". Null is returned until both boxes
            // have a choice, and ShowData then shows an empty grid.
            return (data.SelectedItem == null || probe.SelectedItem == null) ? null : data.SelectedItem + "|" + probe.SelectedItem;
        }

        private void ShowData()
        {
            string szKey = HeatMapKey(m_Grid.ComboBox1, m_Grid.ComboBox2);
            HeatMapData map = (m_Run == null || szKey == null) ? null : GetAt(ChipRunEngine.CMD_GetHeatMapData, szKey) as HeatMapData;
            // The selection is read as keys before the cells are cleared, so KeepSelection can
            // select the same chambers in the rebuilt grid.
            List<string> selected = KeysOf(SelectedKeys(m_Grid.GetSelection()));
            m_Cells.Clear();
            if (map == null)
            {
                m_Grid.InitMatrixArray(0, 0);
                m_Grid.RefreshGrid();
                return;
            }
            HeatMapLayoutInfo layout = map.LayoutInfo;
            // The layout's column and row counts must cover every data item, because FillCells
            // places item i at column i % columns, row i / columns.
            m_Grid.InitMatrixArray(layout.NumberOfColumns, layout.NumberOfRows);
            FillCells(map, m_Cells, m_Positions, IsFailedByUser, (c, r, cell) => m_Grid.SetCell(c, r, cell));
            for (int x = 0; x < layout.NumberOfColumns; x++)
            {
                m_Grid.SetColumnLabel(x, layout.ColumnHeaderLabels[x]);
            }
            for (int y = 0; y < layout.NumberOfRows; y++)
            {
                m_Grid.SetRowLabel(y, layout.RowHeaderLabels[y]);
            }
            m_Grid.ColumnHeader = layout.ColumnName;
            m_Grid.RowHeader = layout.RowName;
            m_Grid.ShowHeaderLabels = true;
            // The valid range goes to the grid and also to ColorTable, so the colour bands span
            // the run's range.
            m_Grid.ValidDataRangeMin = (float)(double)map.DataRangeMin;
            m_Grid.ValidDataRangeMax = (float)(double)map.DataRangeMax;
            // The visible data is named by the same key as the request, for example "X|Y".
            m_Grid.VisibleData = szKey;
            m_Grid.LoadColorTableFromGenerator(ColorTable(map));
            m_Grid.RefreshGrid();
            m_Grid.FitToHeight();
            KeepSelection(selected);
        }

        // the selection stays when an edit reloads the data
        private void KeepSelection(List<string> keys)
        {
            // The flag is held true only while ShowSelection runs. The finally block resets it
            // even if ShowSelection throws.
            m_bReflecting = true;
            try
            {
                ShowSelection(keys);
            }
            finally
            {
                m_bReflecting = false;
            }
        }

        private void OnCopy(object sender, System.EventArgs e)
        {
            // A null data name (nothing chosen) is stored by Copy under the column "Value".
            Copy(m_Grid.GetSelection(), m_Cells, m_Positions, m_Grid.MatrixGridSize, m_Grid.ComboBox1.SelectedItem as string, IsFailedByUser);
        }

        private void OnPaste(object sender, System.EventArgs e)
        {
            // Paste sends the calls as edits; the grid changes only when the run is reloaded.
            Paste(this, m_Grid.GetSelection(), m_Positions, m_Grid.MatrixGridSize);
        }

        private void OnFail(object sender, System.EventArgs e)
        {
            // False marks the selected chambers failed, so FillCells draws them as invalid.
            FireUserCall(false, ChipRunEngine.CALL_MANUAL_QUALITY, SelectedKeys(m_Grid.GetSelection()));
        }

        private void OnPass(object sender, System.EventArgs e)
        {
            // Null lifts the user's fail call on the selected chambers.
            FireUserCall(null, ChipRunEngine.CALL_MANUAL_QUALITY, SelectedKeys(m_Grid.GetSelection()));
        }

        internal static VelnoRiaToolbar EditItem(string szCaption)
        {
            VelnoRiaToolbar item = new VelnoRiaToolbar();
            item.Caption = szCaption;
            item.Enabled = true;
            return item;
        }

        // the grid's right-click menu offers the view's Edit menu items
        internal static ContextMenuStrip EditContextMenu(params VelnoRiaToolbar[] items)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (VelnoRiaToolbar item in items)
            {
                // The menu copies each item's caption and its click handler at build time, so
                // later changes to the item do not reach the menu.
                menu.Items.Add(item.Caption, null, item.click);
            }
            return menu;
        }

        // the selected chambers' shown values and calls as a table on the clipboard (CopyPasteHandler)
        internal static void Copy(ArrayList selection, Dictionary<string, MatrixCell> cells, Dictionary<string, Point> positions, Size size, string szData, System.Predicate<string> isFailed)
        {
            CopyPasteHandler handler = NewHandler(size);
            // The call column already exists because NewHandler adds it; only the value column is
            // added here.
            DataItem values = handler.AddDataItem(szData ?? "Value"), calls = handler.GetDataItem(CALL_LABEL);
            List<Point> points = new List<Point>();
            foreach (KeyData key in SelectedKeys(selection))
            {
                Point p = positions[key.Key];
                points.Add(p);
                // The table is row-major ([row, column]), so a chamber at column 3, row 1 fills
                // DataArray[1, 3].
                values.DataArray[p.Y, p.X] = cells[key.Key].ValueLabel;
                // The call written is the user's own call only. A chamber that failed in the data
                // but not by the user is copied as "Pass".
                calls.DataArray[p.Y, p.X] = isFailed(key.Key) ? CALL_FAIL : CALL_PASS;
            }
            // Only the selected points are put on the clipboard.
            handler.CopyDataItemsToClipboard(points);
        }

        // the calls of a copied table go to the chambers from the selection's corner on: one edit for the failed, one for the passed
        internal static void Paste(ChipRunView view, ArrayList selection, Dictionary<string, Point> positions, Size size)
        {
            CopyPasteHandler handler = NewHandler(size);
            List<Point> points = new List<Point>();
            // The selection's points tell the handler where in the grid the pasted table goes.
            foreach (KeyData key in SelectedKeys(selection))
            {
                points.Add(positions[key.Key]);
            }
            // Any result other than eSuccess (for example a cancelled or unreadable clipboard)
            // pastes nothing.
            if (handler.ProcessClipboard(points) != PasteHandlerResult.eSuccess)
            {
                return;
            }
            object[,] calls = handler.GetDataItem(CALL_LABEL).DataArray;
            List<KeyData> failed = new List<KeyData>(), passed = new List<KeyData>();
            // Every shown chamber is checked, not only the selected ones. A cell that is empty or
            // holds anything other than exactly "Fail" or "Pass" is skipped.
            foreach (KeyValuePair<string, Point> kv in positions)
            {
                object call = calls[kv.Value.Y, kv.Value.X];
                if (CALL_FAIL.Equals(call))
                {
                    failed.Add(new KeyData(kv.Key));
                }
                else if (CALL_PASS.Equals(call))
                {
                    passed.Add(new KeyData(kv.Key));
                }
            }
            // Both calls are sent even when a list is empty.
            view.FireUserCall(false, ChipRunEngine.CALL_MANUAL_QUALITY, failed);
            view.FireUserCall(null, ChipRunEngine.CALL_MANUAL_QUALITY, passed);
        }

        // a table of other columns than the call pastes nothing and asks nothing
        private static CopyPasteHandler NewHandler(Size size)
        {
            CopyPasteHandler handler = new CopyPasteHandler();
            // Clipboard tables are limited to the grid's size.
            handler.MaxDataGridSize = size;
            handler.PromptUserSelectUnknownDataItem = false;
            handler.AddDataItem(CALL_LABEL);
            return handler;
        }

        internal static List<string> KeysOf(List<KeyData> keys)
        {
            return keys.ConvertAll(k => k.Key);
        }

        internal delegate void SetCellCall(int col, int row, MatrixCell cell);

        // a chamber the user failed shows as invalid
        internal static void FillCells(HeatMapData map, Dictionary<string, MatrixCell> cells, Dictionary<string, Point> positions, System.Predicate<string> isFailed, SetCellCall setCell)
        {
            positions.Clear();
            int columns = map.LayoutInfo.NumberOfColumns;
            for (int i = 0; i < map.HeatMapDataItems.Count; i++)
            {
                HeatMapDataItem item = map.HeatMapDataItems[i];
                MatrixCell cell = new MatrixCell();
                // The cell value feeds the colour table; ValueLabel is the text shown and copied.
                cell.Value = (float)(double)item.Value;
                cell.ValueLabel = item.ValueLabel as string;
                // A chamber is drawn as invalid when the data did not pass it or the user failed
                // it.
                cell.InvalidOverride = !item.IsPassed || isFailed(item.Key as string);
                // Tag holds the chamber key, which SelectedKeys reads back.
                cell.Tag = item.Key;
                cell.Name = item.Key as string;
                cell.AddTooltip(item.Key + ": " + map.DataType + " " + item.ValueLabel);
                foreach (string label in item.Labels)
                {
                    cell.AddTooltip(label);
                }
                if (isFailed(cell.Name))
                {
                    cell.AddTooltip("Failed by the user");
                }
                cells[cell.Name] = cell;
                // Row-major placement: with 3 columns, item 7 goes to column 7 % 3 = 1 and row 7 /
                // 3 = 2.
                positions[cell.Name] = new Point(i % columns, i / columns);
                setCell(i % columns, i / columns, cell);
            }
        }

        // ten bands over the run's range: low Ct (much target) red, high blue; for other data the other way round
        internal static ColorLookupTableGenerator ColorTable(HeatMapData map)
        {
            ColorLookupTableGenerator gen = new ColorLookupTableGenerator();
            gen.MinValue = (float)(double)map.DataRangeMin;
            gen.MaxValue = (float)(double)map.DataRangeMax;
            // Ten colours are interpolated between the three anchor colours over the range from
            // MinValue to MaxValue.
            gen.NumberOfColors = 10;
            gen.TableName = map.DataType;
            // Cells marked InvalidOverride (failed by the data or by the user, or a left-out
            // calibrator) show in black.
            gen.InvalidColor = Color.Black;
            Color[] colors = { Color.Blue, Color.Yellow, Color.Red };
            if (map.DataType == ChipRunEngine.DATA_CT)
            {
                // The normal order is blue, yellow, red. For Ct data the order becomes red,
                // yellow, blue, so the first colour is red.
                System.Array.Reverse(colors);
            }
            foreach (Color c in colors)
            {
                gen.ColorArray.Add(new ColorLookupTableGenerator.SerializableColor(c));
            }
            return gen;
        }

        internal static List<KeyData> SelectedKeys(ArrayList cells)
        {
            List<KeyData> keys = new List<KeyData>();
            foreach (object o in cells)
            {
                // Items may be either MatrixCellUI wrappers or MatrixCell objects. Anything else,
                // or a cell without a Tag, is skipped.
                MatrixCell cell = (o is MatrixCellUI) ? ((MatrixCellUI)o).Cell : o as MatrixCell;
                if (cell != null && cell.Tag != null)
                {
                    keys.Add(new KeyData(cell.Tag.ToString()));
                }
            }
            return keys;
        }

        protected override void ShowSelection(List<string> keys)
        {
            // The old selection is cleared first, so the grid shows exactly the given keys.
            m_Grid.ClearSelection();
            m_Grid.SelectCells(CellsOf(keys, m_Cells));
        }

        internal static ArrayList CellsOf(List<string> keys, Dictionary<string, MatrixCell> cells)
        {
            ArrayList list = new ArrayList();
            foreach (string key in keys)
            {
                // Keys that are not in the data now shown are ignored.
                if (cells.ContainsKey(key))
                {
                    list.Add(cells[key]);
                }
            }
            return list;
        }
    }
}
