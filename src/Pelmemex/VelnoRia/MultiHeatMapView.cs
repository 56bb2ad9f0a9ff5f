/*
 * Shows one heat map of a chip run as a set of tiles, one per chip block. LoadRun stores the run,
 * fills the Data combo with heat-map names from the engine and the Probe combo with the run's
 * probe types, then calls ShowData; any later change in either combo also calls ShowData. ShowData
 * fetches the map for the chosen pair and sizes the tiles from the block counts. It fills m_Cells
 * and m_Positions and sets headers, value range and colour table, then re-selects what was
 * selected before. Copy, paste, fail and pass act on the current grid selection through
 * HeatMapView helpers and are reachable from the toolbar items and the grid's context menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Toolbar;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.MatrixUI;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The run's results in a MatrixMultiGridUI, one tile per block of the chip.
    /// </summary>
    [ModuleIdentity(CommonCommand.GUID_MultiHeatMapView, "Block Heat Map", "Results of the chip run block by block", "VelnoRia", ModuleType.View)]
    public class MultiHeatMapView : ChipRunView
    {
        private MatrixMultiGridUI m_Grid = new MatrixMultiGridUI();
        private ChipRun m_Run;
        /// <summary>
        /// m_Cells is refilled by FillCells on every ShowData and is cleared first, while
        /// m_Positions is passed along without clearing. ShowSelection looks keys up in m_Cells
        /// through CellsOf.
        /// </summary>
        private Dictionary<string, MatrixCell> m_Cells = new Dictionary<string, MatrixCell>();
        private Dictionary<string, Point> m_Positions = new Dictionary<string, Point>();

        /// <summary>
        /// Each attribute names a command GUID and a handler method, and the constructor also
        /// assigns the same handler to the item's click.
        /// </summary>
        [ViewModuleToolbar2EditMenu(true, HeatMapView.GUID_Copy, "OnCopy")]
        protected VelnoRiaToolbar m_CopyItem = HeatMapView.EditItem("&Copy");
        [ViewModuleToolbar2EditMenu(true, HeatMapView.GUID_Paste, "OnPaste")]
        protected VelnoRiaToolbar m_PasteItem = HeatMapView.EditItem("&Paste Calls");
        [ViewModuleToolbar2EditMenu(true, HeatMapView.GUID_Fail, "OnFail")]
        protected VelnoRiaToolbar m_FailItem = HeatMapView.EditItem("&Fail Chambers");
        [ViewModuleToolbar2EditMenu(true, HeatMapView.GUID_Pass, "OnPass")]
        protected VelnoRiaToolbar m_PassItem = HeatMapView.EditItem("Pa&ss Chambers");

        public MultiHeatMapView() : base("Block Heat Map")
        {
            m_Grid.Dock = DockStyle.Fill;
            // CreateSubKey opens the key under the current user, or creates it when absent, before
            // handing it to the grid.
            m_Grid.registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Pelmemex\VelnoRia\MultiHeatMap");
            m_Grid.ColorSchemePaths = Common.DATA_FILE_PATH.DefaultColorLookupTableDirectory;
            m_Grid.ShowComboBox1 = m_Grid.ShowComboBox2 = m_Grid.ShowCB1Label = m_Grid.ShowCB2Label = true;
            m_Grid.TextCB1Label = "Data";
            m_Grid.TextCB2Label = "Probe";
            m_Grid.ComboBox1SelectionChanged += delegate { ShowData(); };
            m_Grid.ComboBox2SelectionChanged += delegate { ShowData(); };
            // Selection changes are reported through FireSelection as the keys of the selected
            // cells.
            m_Grid.CellSelectionChanged += delegate { FireSelection(HeatMapView.SelectedKeys(m_Grid.MultiGrid.Selection)); };
            m_CopyItem.click = OnCopy;
            m_PasteItem.click = OnPaste;
            m_FailItem.click = OnFail;
            m_PassItem.click = OnPass;
            Controls.Add(m_Grid);
        }

        protected override void LoadRun(ChipRun run)
        {
            m_Run = run;
            HeatMapView.FillCombo(m_Grid.ComboBox1, Get(ChipRunEngine.CMD_GetHeatMapDataNames) as List<string>);
            // With no run, a null list goes to FillCombo in place of probe names.
            HeatMapView.FillCombo(m_Grid.ComboBox2, run == null ? null : new List<string>(run.GetProbeTypeNames()));
            ShowData();
        }

        private void ShowData()
        {
            string szKey = HeatMapView.HeatMapKey(m_Grid.ComboBox1, m_Grid.ComboBox2);
            // No run, or no key from the two combos, leaves map null, which the code below treats
            // as nothing to show.
            HeatMapData map = (m_Run == null || szKey == null) ? null : GetAt(ChipRunEngine.CMD_GetHeatMapData, szKey) as HeatMapData;
            // The current selection is captured as keys before the cells are cleared and the grid
            // rebuilt, so it can be restored at the end.
            List<string> selected = HeatMapView.KeysOf(HeatMapView.SelectedKeys(m_Grid.MultiGrid.Selection));
            m_Cells.Clear();
            if (map == null)
            {
                // An empty 0x0 matrix clears the display. m_Cells stays empty, so later copy or
                // selection finds no cells.
                m_Grid.CreateGridMatrix(new Size(0, 0));
                return;
            }
            int columns = map.LayoutInfo.NumberOfColumns, rows = map.LayoutInfo.NumberOfRows;
            int blocksX = m_Run.chipDefinition.CamberInformation.NumOfBlocks.X, blocksY = m_Run.chipDefinition.CamberInformation.NumOfBlocks.Y;
            // For a camera rotated 90 or 270 degrees, the block counts are swapped so the tiles
            // follow the data's orientation.
            if (m_Run.IsCameraRotated90or270Degrees())
            {
                int t = blocksX;
                blocksX = blocksY;
                blocksY = t;
            }
            // Clamping to at least 1 prevents a division by zero below when the chip definition
            // reports no blocks.
            blocksX = System.Math.Max(1, blocksX);
            blocksY = System.Math.Max(1, blocksY);
            // Integer division sets the tile size: 48 columns over 4 blocks gives 12 per tile,
            // while 50 columns also gives 12 and drops the remainder from the tile size.
            m_Grid.MultiGrid.GridSize = new Size(columns / blocksX, rows / blocksY);
            m_Grid.CreateGridMatrix(new Size(blocksX, blocksY));
            m_Grid.MultiGrid.AppendToApplicationContextMenu(HeatMapView.EditContextMenu(m_CopyItem, m_PasteItem, m_FailItem, m_PassItem));
            // The value array spans the full map of columns by rows, while the tiles split it by
            // the GridSize set above.
            m_Grid.MultiGrid.InitMatrixArray(columns, rows);
            HeatMapView.FillCells(map, m_Cells, m_Positions, IsFailedByUser, m_Grid.MultiGrid.SetCell);
            for (int i = 0; i < m_Grid.NumberOfGrids; i++)
            {
                // Tiles are titled from 1 in the order of NumberOfGrids.
                m_Grid.MultiGrid.GetMatrixGrid(i).GridTitle = "Block " + (i + 1);
            }
            // Both header tables are keyed by the integer column or row index.
            Hashtable columnNames = new Hashtable(), rowNames = new Hashtable();
            for (int x = 0; x < columns; x++)
            {
                columnNames[x] = map.LayoutInfo.ColumnHeaderLabels[x];
            }
            for (int y = 0; y < rows; y++)
            {
                rowNames[y] = map.LayoutInfo.RowHeaderLabels[y];
            }
            m_Grid.MultiGrid.ColumnNames = columnNames;
            m_Grid.MultiGrid.RowNames = rowNames;
            m_Grid.ColumnHeader = map.LayoutInfo.ColumnName;
            m_Grid.RowHeader = map.LayoutInfo.RowName;
            // Each limit is converted to double and then narrowed to float for the grid.
            m_Grid.MultiGrid.ValidDataRangeMin = (float)(double)map.DataRangeMin;
            m_Grid.MultiGrid.ValidDataRangeMax = (float)(double)map.DataRangeMax;
            m_Grid.LoadColorTableFromGenerator(HeatMapView.ColorTable(map));
            m_Grid.MultiGrid.LayoutHeaders();
            m_Grid.MultiGrid.RefreshGrid();
            // The flag is true only while the earlier selection is restored, and finally clears it
            // even if ShowSelection throws.
            m_bReflecting = true;
            try
            {
                ShowSelection(selected);
            }
            finally
            {
                m_bReflecting = false;
            }
        }

        private void OnCopy(object sender, System.EventArgs e)
        {
            // Copy also receives the selected Data name and IsFailedByUser, along with the cell
            // maps and matrix size.
            HeatMapView.Copy(m_Grid.MultiGrid.Selection, m_Cells, m_Positions, m_Grid.MultiGrid.MatrixSize, m_Grid.ComboBox1.SelectedItem as string, IsFailedByUser);
        }

        private void OnPaste(object sender, System.EventArgs e)
        {
            HeatMapView.Paste(this, m_Grid.MultiGrid.Selection, m_Positions, m_Grid.MultiGrid.MatrixSize);
        }

        private void OnFail(object sender, System.EventArgs e)
        {
            // Fail sends false and Pass sends null to FireUserCall, with the same manual-quality
            // call and the keys of the current selection.
            FireUserCall(false, ChipRunEngine.CALL_MANUAL_QUALITY, HeatMapView.SelectedKeys(m_Grid.MultiGrid.Selection));
        }

        private void OnPass(object sender, System.EventArgs e)
        {
            FireUserCall(null, ChipRunEngine.CALL_MANUAL_QUALITY, HeatMapView.SelectedKeys(m_Grid.MultiGrid.Selection));
        }

        protected override void ShowSelection(List<string> keys)
        {
            // The old selection is cleared first, so only cells found for the given keys in
            // m_Cells end up selected.
            m_Grid.MultiGrid.ClearSelection();
            m_Grid.MultiGrid.SelectCells(HeatMapView.CellsOf(keys, m_Cells));
        }
    }
}
