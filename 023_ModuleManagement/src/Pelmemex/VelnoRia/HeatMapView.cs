using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ModuleManagement;
using ModuleManagement.Commands;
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
        protected MatrixGridUI m_Grid = new MatrixGridUI();
        private ChipRun m_Run;
        private Dictionary<string, MatrixCell> m_Cells = new Dictionary<string, MatrixCell>();

        public HeatMapView() : base("Heat Map")
        {
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Pelmemex\VelnoRia\HeatMap");
            m_Grid.ShowComboBox1 = m_Grid.ShowComboBox2 = m_Grid.ShowCB1Label = m_Grid.ShowCB2Label = true;
            m_Grid.TextCB1Label = "Data";
            m_Grid.TextCB2Label = "Probe";
            m_Grid.ComboBox1SelectionChanged += delegate { ShowData(); };
            m_Grid.ComboBox2SelectionChanged += delegate { ShowData(); };
            m_Grid.ShowLegend();
            m_Grid.CellSelectionChanged += delegate { FireSelection(SelectedKeys(m_Grid.GetSelection())); };
            Controls.Add(m_Grid);
        }

        protected override void LoadRun(ChipRun run)
        {
            m_Run = run;
            FillCombo(m_Grid.ComboBox1, Get(ChipRunEngine.CMD_GetHeatMapDataNames) as List<string>);
            FillCombo(m_Grid.ComboBox2, run == null ? null : new List<string>(run.GetProbeTypeNames()));
            ShowData();
        }

        // the choice stays while the list stays; a new list (Ct and quality after the analysis) starts at its first item
        internal static void FillCombo(ToolStripComboBox combo, List<string> items)
        {
            object selected = combo.SelectedItem;
            if (items == null || combo.Items.Count != items.Count || (items.Count > 0 && !items[0].Equals(combo.Items[0])))
            {
                selected = null;
            }
            combo.Items.Clear();
            if (items != null)
            {
                combo.Items.AddRange(items.ToArray());
            }
            combo.SelectedIndex = (selected != null && combo.Items.Contains(selected)) ? combo.Items.IndexOf(selected) : (combo.Items.Count > 0 ? 0 : -1);
        }

        // the data and probe type chosen in the combo boxes
        internal static string HeatMapKey(ToolStripComboBox data, ToolStripComboBox probe)
        {
            return (data.SelectedItem == null || probe.SelectedItem == null) ? null : data.SelectedItem + "|" + probe.SelectedItem;
        }

        private void ShowData()
        {
            string szKey = HeatMapKey(m_Grid.ComboBox1, m_Grid.ComboBox2);
            HeatMapData map = (m_Run == null || szKey == null) ? null : GetAt(ChipRunEngine.CMD_GetHeatMapData, szKey) as HeatMapData;
            m_Cells.Clear();
            if (map == null)
            {
                m_Grid.InitMatrixArray(0, 0);
                m_Grid.RefreshGrid();
                return;
            }
            HeatMapLayoutInfo layout = map.LayoutInfo;
            m_Grid.InitMatrixArray(layout.NumberOfColumns, layout.NumberOfRows);
            FillCells(map, m_Cells, (c, r, cell) => m_Grid.SetCell(c, r, cell));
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
            m_Grid.ValidDataRangeMin = (float)(double)map.DataRangeMin;
            m_Grid.ValidDataRangeMax = (float)(double)map.DataRangeMax;
            m_Grid.VisibleData = szKey;
            m_Grid.LoadColorTableFromGenerator(ColorTable(map));
            m_Grid.RefreshGrid();
            m_Grid.FitToHeight();
        }

        internal delegate void SetCellCall(int col, int row, MatrixCell cell);

        internal static void FillCells(HeatMapData map, Dictionary<string, MatrixCell> cells, SetCellCall setCell)
        {
            int columns = map.LayoutInfo.NumberOfColumns;
            for (int i = 0; i < map.HeatMapDataItems.Count; i++)
            {
                HeatMapDataItem item = map.HeatMapDataItems[i];
                MatrixCell cell = new MatrixCell();
                cell.Value = (float)(double)item.Value;
                cell.ValueLabel = item.ValueLabel as string;
                cell.InvalidOverride = !item.IsPassed;
                cell.Tag = item.Key;
                cell.Name = item.Key as string;
                cell.AddTooltip(item.Key + ": " + map.DataType + " " + item.ValueLabel);
                foreach (string label in item.Labels)
                {
                    cell.AddTooltip(label);
                }
                cells[cell.Name] = cell;
                setCell(i % columns, i / columns, cell);
            }
        }

        // ten bands over the run's range: low Ct (much target) red, high blue; for other data the other way round
        internal static ColorLookupTableGenerator ColorTable(HeatMapData map)
        {
            ColorLookupTableGenerator gen = new ColorLookupTableGenerator();
            gen.MinValue = (float)(double)map.DataRangeMin;
            gen.MaxValue = (float)(double)map.DataRangeMax;
            gen.NumberOfColors = 10;
            gen.TableName = map.DataType;
            gen.InvalidColor = Color.Black;
            Color[] colors = { Color.Blue, Color.Yellow, Color.Red };
            if (map.DataType == ChipRunEngine.DATA_CT)
            {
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
            m_Grid.ClearSelection();
            m_Grid.SelectCells(CellsOf(keys, m_Cells));
        }

        internal static ArrayList CellsOf(List<string> keys, Dictionary<string, MatrixCell> cells)
        {
            ArrayList list = new ArrayList();
            foreach (string key in keys)
            {
                if (cells.ContainsKey(key))
                {
                    list.Add(cells[key]);
                }
            }
            return list;
        }
    }
}
