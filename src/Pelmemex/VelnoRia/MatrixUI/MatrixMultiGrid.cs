/*
 * A scrollable control that lays out a rectangle of GridLayout tiles in a TableLayoutPanel and
 * presents them to callers as one matrix of cells. CreateGridMatrix builds the tiles row by row,
 * and InitMatrixArray then gives each tile its slice of the matrix. A matrix position maps to a
 * tile and a local cell by dividing by GridSize, and GlobalPosition maps back by multiplying. Most
 * settings are stored in a field and also pushed to every existing tile, and ApplySettings copies
 * those fields onto tiles created later. Tiles report selection changes back through PostMessage
 * and CellClicked, and this control raises its own events with matrix-wide column and row numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// A scrolled table of GridLayout tiles. Through IMatrixGridInterface the tiles act as one
    /// matrix: tile (tx, ty) holds the GridSize block of cells starting at column tx * GridSize.Width
    /// and row ty * GridSize.Height. Settings are applied to every tile; tile events are raised
    /// with matrix-wide column and row numbers.
    /// </summary>
    public class MatrixMultiGrid : UserControl, IMatrixGridInterface, IMatrixGridCtrlListener
    {
        /// <summary>
        /// Raised without details when a tile posts SelectionChanged; handlers read the combined
        /// Selection property to see what changed.
        /// </summary>
        public delegate void CellSelectionChangedEventHandler(object sender, EventArgs e);
        public event CellSelectionChangedEventHandler CellSelectionChanged;

        /// <summary>
        /// The column and row are matrix-wide positions built by GlobalPosition, and they stay -1
        /// when the cell's tile cannot be found.
        /// </summary>
        public class CellSelectedEventArgs : EventArgs
        {
            public MatrixCell HitCell;
            public int column = -1;
            public int row = -1;
        }
        public delegate void CellSelectedEventHandler(object sender, CellSelectedEventArgs e);
        public event CellSelectedEventHandler CellSelected;
        public event CellSelectedEventHandler CellDeselected;

        /// <summary>
        /// Here sender is the control the tooltip is shown for, taken from the TooltipForm event,
        /// while the handler's own sender is this control.
        /// </summary>
        public class CellTooltipUpdateEventArgs : EventArgs
        {
            public MatrixCell cell;
            public object sender;
        }
        public delegate void CellTooltipUpdateEventHandler(object sender, CellTooltipUpdateEventArgs e);
        public event CellTooltipUpdateEventHandler UpdateCellTooltip;

        /// <summary>
        /// Holds the tiles at column tx and row ty, and grows and shrinks with them.
        /// </summary>
        private TableLayoutPanel table = new TableLayoutPanel();
        /// <summary>
        /// Tiles in row-major order, so a tile's index is ty * gridMatrixSize.Width + tx. MapCell,
        /// GlobalPosition, InitMatrixArray, LayoutHeaders and DrawMatrixSize all depend on this
        /// order.
        /// </summary>
        private List<GridLayout> grids = new List<GridLayout>();
        /// <summary>
        /// A single tooltip form shared by all tiles through AddTooltipControls.
        /// </summary>
        private TooltipForm tooltip = new TooltipForm();
        /// <summary>
        /// Tiles across and down, as last passed to CreateGridMatrix.
        /// </summary>
        private Size gridMatrixSize = new Size(0, 0);
        private Size gridSize = new Size(20, 20);
        /// <summary>
        /// Matrix size in cells. CreateGridMatrix sets it to tile count times GridSize, and
        /// InitMatrixArray sets it to the size the caller asks for.
        /// </summary>
        private Size matrixSize = new Size(0, 0);
        private int numberOfGrids;
        /// <summary>
        /// Keys are matrix column indexes as ints, and values are header strings. LayoutHeaders
        /// slices this table into one table per tile.
        /// </summary>
        private Hashtable columnNames = new Hashtable();
        private Hashtable rowNames = new Hashtable();

        /// <summary>
        /// The fields below hold the view settings. Those copied in ApplySettings or in
        /// CreateGridMatrix also reach tiles made after the setting was changed.
        /// </summary>
        private int zoom;
        private int maxZoom = 10;
        private Size baseCellSize = new Size(10, 10);
        private Size baseCellTextSize = new Size(40, 40);
        private Size cellSize = new Size(10, 10);
        private float cellRatio = 1f;
        private bool autoFitHeaders = true;
        private bool drawGridLines = true;
        /// <summary>
        /// Each tile is handed this same list reference, and a null set through OrderedCols is
        /// replaced by an empty list.
        /// </summary>
        private List<int> orderedCols = new List<int>();
        private List<int> orderedRows = new List<int>();
        private bool useOrderedCols;
        private bool useOrderedRows;
        /// <summary>
        /// Passed to every tile as the valid value range, 0 to 40 by default.
        /// </summary>
        private float validDataRangeMin = 0f;
        private float validDataRangeMax = 40f;
        private Brush backgroundBrush = Brushes.LightGray;
        private Color gridLineColor = Color.Black;
        private Color selectBorderColor = Color.White;
        private Color selectBorderColor2 = Color.FromArgb(255, 0, 0, 255);
        private bool showCellText;
        private bool showHeaderLabels;
        private bool showColumnHeaders = true;
        private bool showPanelColumnHeaders = true;
        private bool showRowHeaders = true;
        private bool showTitles = true;
        private bool selectBlocks;
        private Color selectMatrixColor = Color.LightGreen;

        public MatrixMultiGrid()
        {
            // GrowAndShrink makes the table take exactly the size of its tiles, so this control's
            // client area shows the tiles with no spare table space.
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.BackColor = Color.Transparent;
            table.Location = new Point(0, 0);
            table.Margin = new Padding(0);
            Controls.Add(table);
            // Tooltip refreshes pass through tooltip_UpdateTooltip, which lets clients see the
            // hovered cell before the tooltip is filled.
            tooltip.UpdateTooltip += new TooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
        }

        #region Tiles

        /// <summary>
        /// The panel holding the tiles; its parent (this control) is the one that scrolls.
        /// </summary>
        public Control Table
        {
            get { return table; }
        }

        /// <summary>
        /// CreateGridMatrix sets this to the tile count, and ClearTiles sets it to 0.
        /// </summary>
        public int NumberOfGrids
        {
            get { return numberOfGrids; }
            set { numberOfGrids = value; }
        }

        /// <summary>
        /// Number of cells (columns, rows) in each tile.
        /// </summary>
        public Size GridSize
        {
            get { return gridSize; }
            set { gridSize = value; }
        }

        /// <summary>
        /// The index is in row-major order. An out-of-range index returns null instead of throwing,
        /// and MapCell and DrawMatrixSize depend on that.
        /// </summary>
        public GridLayout GetMatrixGrid(int index)
        {
            if (index < 0 || index >= grids.Count)
                return null;
            return grids[index];
        }

        /// <summary>
        /// Replaces the tiles by sz.Width columns and sz.Height rows of new tiles, each with the
        /// current settings and a GridSize cell array.
        /// </summary>
        public void CreateGridMatrix(Size sz)
        {
            // Old tiles are removed and disposed first, so tiles from an earlier call never stay
            // in grids.
            ClearTiles();
            gridMatrixSize = sz;
            table.SuspendLayout();
            // The table keeps at least one column and row even when sz has a zero side. In that
            // case the loops add no tiles.
            table.ColumnCount = Math.Max(1, sz.Width);
            table.RowCount = Math.Max(1, sz.Height);
            for (int ty = 0; ty < sz.Height; ty++)
            {
                for (int tx = 0; tx < sz.Width; tx++)
                {
                    GridLayout gl = new GridLayout();
                    gl.Margin = new Padding(2);
                    // Registering as listener routes the tile's messages to PostMessage, and
                    // CellClicked drives block selection.
                    gl.MatrixCtrl.AddListener(this);
                    gl.MatrixGrid.CellClicked += new MatrixGrid.CellClickedEventHandler(grid_CellClicked);
                    gl.MatrixGrid.SelectedColor = selectMatrixColor;
                    gl.MatrixGrid.Selectable = selectBlocks;
                    gl.AddTooltipControls(tooltip);
                    grids.Add(gl);
                    ApplySettings(gl);
                    // Each tile starts with a full GridSize cell array. A later InitMatrixArray
                    // trims the tiles on the right and bottom edges.
                    gl.MatrixCtrl.InitMatrixArray(gridSize.Width, gridSize.Height);
                    table.Controls.Add(gl, tx, ty);
                }
            }
            numberOfGrids = grids.Count;
            // For example, sz 3 by 2 with GridSize 20 by 20 gives 6 tiles and a 60 by 40 matrix.
            matrixSize = new Size(sz.Width * gridSize.Width, sz.Height * gridSize.Height);
            // Lays the table out once for all added tiles instead of once per tile.
            table.ResumeLayout(true);
        }

        /// <summary>
        /// Drops the client references (event handlers) and disposes the tiles.
        /// </summary>
        public void Clear()
        {
            // Subscribers are dropped before the tiles go, so clients must subscribe again after a
            // new CreateGridMatrix.
            CellSelectionChanged = null;
            CellSelected = null;
            CellDeselected = null;
            UpdateCellTooltip = null;
            ClearTiles();
        }

        private void ClearTiles()
        {
            // Tiles leave the table before they are disposed. gridMatrixSize and matrixSize keep
            // their values, but lookups fail because grids is empty.
            table.Controls.Clear();
            foreach (GridLayout gl in grids)
                gl.Dispose();
            grids.Clear();
            numberOfGrids = 0;
        }

        private void ApplySettings(GridLayout gl)
        {
            MatrixGridCtrl ctrl = gl.MatrixCtrl;
            ctrl.MaxZoom = maxZoom;
            ctrl.BaseCellSize = baseCellSize;
            ctrl.BaseCellTextSize = baseCellTextSize;
            ctrl.ShowCellText = showCellText;
            ctrl.Zoom = zoom;
            ctrl.DrawGridLines = drawGridLines;
            ctrl.ValidDataRangeMin = validDataRangeMin;
            ctrl.ValidDataRangeMax = validDataRangeMax;
            ctrl.BackgroundBrush = backgroundBrush;
            ctrl.GridLineColor = gridLineColor;
            ctrl.SelectBorderColor = selectBorderColor;
            ctrl.SelectBorderColor2 = selectBorderColor2;
            ctrl.OrderedCols = orderedCols;
            ctrl.OrderedRows = orderedRows;
            ctrl.UseOrderedCols = useOrderedCols;
            ctrl.UseOrderedRows = useOrderedRows;
            gl.ShowTitle = showTitles;
            gl.ShowColHeader(showColumnHeaders);
            gl.ShowRowHeader(showRowHeaders);
            gl.ShowHeaderLabels = showHeaderLabels;
        }

        /// <summary>
        /// Runs in tile index order and does nothing when there are no tiles.
        /// </summary>
        private void ForEachCtrl(Action<MatrixGridCtrl> action)
        {
            foreach (GridLayout gl in grids)
                action(gl.MatrixCtrl);
        }

        /// <summary>
        /// Finds the tile and its local cell for a matrix position; false when there is none.
        /// </summary>
        private bool MapCell(int col, int row, out GridLayout gl, out int localCol, out int localRow)
        {
            gl = null;
            localCol = localRow = -1;
            // Rejects negative positions and stops a division by zero when GridSize has a side of
            // 0 or less.
            if (col < 0 || row < 0 || gridSize.Width <= 0 || gridSize.Height <= 0)
                return false;
            // Example with GridSize 20 by 20 and 3 by 2 tiles: col 45, row 27 gives tx 2, ty 1,
            // tile index 5 and local cell (5, 7). Col 60 gives tx 3, which is rejected below.
            int tx = col / gridSize.Width;
            int ty = row / gridSize.Height;
            // Only the tile count bounds the position, so a position inside an edge tile's
            // GridSize block but past its trimmed size still maps, and that tile's MatrixCtrl
            // decides what happens.
            if (tx >= gridMatrixSize.Width || ty >= gridMatrixSize.Height)
                return false;
            gl = GetMatrixGrid(ty * gridMatrixSize.Width + tx);
            localCol = col % gridSize.Width;
            localRow = row % gridSize.Height;
            return gl != null;
        }

        private GridLayout FindTile(MatrixGridCtrl ctrl)
        {
            foreach (GridLayout gl in grids)
                if (gl.MatrixCtrl == ctrl)
                    return gl;
            return null;
        }

        /// <summary>
        /// Each tile is asked for the UI object of the cell, and the match is by reference, so the
        /// result is the tile that actually owns this MatrixCellUI.
        /// </summary>
        private GridLayout FindTile(MatrixCellUI cellui)
        {
            if (cellui == null || cellui.Cell == null)
                return null;
            foreach (GridLayout gl in grids)
                if (gl.MatrixCtrl.GetCellUI(cellui.Cell) == cellui)
                    return gl;
            return null;
        }

        /// <summary>
        /// The inverse of MapCell. Index 5 with 3 tiles across gives tx 2 and ty 1, and local (5,
        /// 7) becomes matrix (45, 27). Math.Max keeps an empty tile matrix from dividing by zero.
        /// </summary>
        private Point GlobalPosition(GridLayout gl, MatrixCellUI cellui)
        {
            int index = grids.IndexOf(gl);
            int tx = index % Math.Max(1, gridMatrixSize.Width);
            int ty = index / Math.Max(1, gridMatrixSize.Width);
            return new Point(tx * gridSize.Width + cellui.Column, ty * gridSize.Height + cellui.Row);
        }

        #endregion

        #region Tile messages and events

        /// <summary>
        /// Called by tiles as their listener. For ClearMultiGridSelection, obj is the sending
        /// tile's MatrixGridCtrl, which is skipped by reference so its new selection stays. Every
        /// other tile is cleared, unmarked and repainted.
        /// </summary>
        public void PostMessage(MatrixGridCtrl.GridMessage msg, object obj)
        {
            if (msg == MatrixGridCtrl.GridMessage.ClearMultiGridSelection)
            {
                foreach (GridLayout gl in grids)
                {
                    if (gl.MatrixCtrl == obj)
                        continue;
                    gl.MatrixCtrl.ClearSelection();
                    gl.MatrixGrid.Selected = false;
                    gl.MatrixGrid.Invalidate();
                }
            }
            else if (msg == MatrixGridCtrl.GridMessage.CellSelected || msg == MatrixGridCtrl.GridMessage.CellDeselected)
            {
                // For selection messages obj must be a MatrixCellUI that has a cell; anything else
                // is ignored.
                MatrixCellUI cellui = obj as MatrixCellUI;
                if (cellui == null || cellui.Cell == null)
                    return;
                GridLayout gl = FindTile(cellui);
                CellSelectedEventArgs args = new CellSelectedEventArgs();
                args.HitCell = cellui.Cell;
                if (gl != null)
                {
                    Point pt = GlobalPosition(gl, cellui);
                    args.column = pt.X;
                    args.row = pt.Y;
                }
                // One args object serves both events. The handler is copied to a local before the
                // null check.
                CellSelectedEventHandler handler = msg == MatrixGridCtrl.GridMessage.CellSelected ? CellSelected : CellDeselected;
                if (handler != null)
                    handler(this, args);
            }
            else if (msg == MatrixGridCtrl.GridMessage.SelectionChanged)
            {
                if (CellSelectionChanged != null)
                    CellSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With SelectBlocks a click selects the whole tile and marks it with SelectMatrixColor.
        /// </summary>
        private void grid_CellClicked(object sender, MatrixGrid.CellClickedEventArgs e)
        {
            if (!selectBlocks)
                return;
            // The cast holds because this handler is attached only to tiles' MatrixGrid objects in
            // CreateGridMatrix.
            MatrixGrid grid = (MatrixGrid)sender;
            grid.GridCtrl.SelectAll();
            grid.Selected = true;
        }

        private void tooltip_UpdateTooltip(object sender, TooltipForm.TooltipUpdateEventArgs e)
        {
            // Events without a sender, or with the mouse over no tile cell, leave the tooltip
            // unchanged.
            if (e == null || e.sender == null)
                return;
            MatrixCellUI hit = GetCellUnderMouse();
            if (hit == null)
                return;
            CellTooltipUpdateEventArgs args = new CellTooltipUpdateEventArgs();
            args.cell = hit.Cell;
            args.sender = e.sender;
            // Clients are notified first. The tooltip is then cleared and filled from the hovered
            // cell, so its content comes from PopulateTooltipControl.
            if (UpdateCellTooltip != null)
                UpdateCellTooltip(this, args);
            tooltip.ClearTooltip();
            hit.PopulateTooltipControl(tooltip);
        }

        #endregion

        #region Settings

        public int ToolTipDelayMS
        {
            get { return tooltip.TipDelayMS; }
            set { tooltip.TipDelayMS = value; }
        }

        public Point ToolTipOffset
        {
            get { return tooltip.Offset; }
            set { tooltip.Offset = value; }
        }

        /// <summary>
        /// Besides pushing to existing tiles, the field is read by grid_CellClicked and by
        /// CreateGridMatrix for new tiles.
        /// </summary>
        public bool SelectBlocks
        {
            get { return selectBlocks; }
            set
            {
                selectBlocks = value;
                foreach (GridLayout gl in grids)
                    gl.MatrixGrid.Selectable = value;
            }
        }

        public Color SelectMatrixColor
        {
            get { return selectMatrixColor; }
            set
            {
                selectMatrixColor = value;
                foreach (GridLayout gl in grids)
                    gl.MatrixGrid.SelectedColor = value;
            }
        }

        /// <summary>
        /// Kept for the designer; the tiles take their cell shape from BaseCellSize.
        /// </summary>
        public float CellRatio
        {
            get { return cellRatio; }
            set { cellRatio = value; }
        }

        public Size CellSize
        {
            // Reads the first tile's value when tiles exist, so the result reflects the tiles
            // rather than only the stored field.
            get { return grids.Count > 0 ? grids[0].MatrixCtrl.CellSize : cellSize; }
            set
            {
                cellSize = value;
                ForEachCtrl(c => c.CellSize = value);
            }
        }

        /// <summary>
        /// The field is also updated from the first tile by IncrementZoom, DecrementZoom and
        /// ApplyZoom.
        /// </summary>
        public int Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                ForEachCtrl(c => c.Zoom = value);
            }
        }

        public int MaxZoom
        {
            get { return maxZoom; }
            set { maxZoom = value; ForEachCtrl(c => c.MaxZoom = value); }
        }

        public Size BaseCellSize
        {
            get { return baseCellSize; }
            set { baseCellSize = value; ForEachCtrl(c => c.BaseCellSize = value); }
        }

        public Size BaseCellTextSize
        {
            get { return baseCellTextSize; }
            set { baseCellTextSize = value; ForEachCtrl(c => c.BaseCellTextSize = value); }
        }

        public bool AutoFitHeaders
        {
            get { return autoFitHeaders; }
            set { autoFitHeaders = value; }
        }

        public bool DrawGridLines
        {
            get { return drawGridLines; }
            // Followed by RefreshGrid so existing tiles redraw with the new setting at once.
            set { drawGridLines = value; ForEachCtrl(c => c.DrawGridLines = value); RefreshGrid(); }
        }

        public List<int> OrderedCols
        {
            get { return orderedCols; }
            // Null becomes an empty list, so tiles never receive null.
            set { orderedCols = value ?? new List<int>(); ForEachCtrl(c => c.OrderedCols = orderedCols); }
        }

        public List<int> OrderedRows
        {
            get { return orderedRows; }
            set { orderedRows = value ?? new List<int>(); ForEachCtrl(c => c.OrderedRows = orderedRows); }
        }

        public bool UseOrderedCols
        {
            get { return useOrderedCols; }
            set { useOrderedCols = value; ForEachCtrl(c => c.UseOrderedCols = value); }
        }

        public bool UseOrderedRows
        {
            get { return useOrderedRows; }
            set { useOrderedRows = value; ForEachCtrl(c => c.UseOrderedRows = value); }
        }

        public float ValidDataRangeMin
        {
            get { return validDataRangeMin; }
            set { validDataRangeMin = value; ForEachCtrl(c => c.ValidDataRangeMin = value); }
        }

        public float ValidDataRangeMax
        {
            get { return validDataRangeMax; }
            set { validDataRangeMax = value; ForEachCtrl(c => c.ValidDataRangeMax = value); }
        }

        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set { backgroundBrush = value; ForEachCtrl(c => c.BackgroundBrush = value); }
        }

        public Color GridLineColor
        {
            get { return gridLineColor; }
            set { gridLineColor = value; ForEachCtrl(c => c.GridLineColor = value); RefreshGrid(); }
        }

        public Color SelectBorderColor
        {
            get { return selectBorderColor; }
            set { selectBorderColor = value; ForEachCtrl(c => c.SelectBorderColor = value); RefreshGrid(); }
        }

        public Color SelectBorderColor2
        {
            get { return selectBorderColor2; }
            set { selectBorderColor2 = value; ForEachCtrl(c => c.SelectBorderColor2 = value); }
        }

        public bool ShowCellText
        {
            get { return showCellText; }
            // After the change LayoutHeaders rebuilds each tile's header names and layout.
            set { showCellText = value; ForEachCtrl(c => c.ShowCellText = value); LayoutHeaders(); }
        }

        public bool ShowHeaderLabels
        {
            get { return showHeaderLabels; }
            set
            {
                showHeaderLabels = value;
                foreach (GridLayout gl in grids)
                    gl.ShowHeaderLabels = value;
            }
        }

        public bool ShowColumnHeaders
        {
            get { return showColumnHeaders; }
            set
            {
                showColumnHeaders = value;
                foreach (GridLayout gl in grids)
                    gl.ShowColHeader(value);
            }
        }

        public bool ShowPanelColumnHeaders
        {
            get { return showPanelColumnHeaders; }
            set { showPanelColumnHeaders = value; }
        }

        public bool ShowRowHeaders
        {
            get { return showRowHeaders; }
            set
            {
                showRowHeaders = value;
                foreach (GridLayout gl in grids)
                    gl.ShowRowHeader(value);
            }
        }

        public bool ShowTitles
        {
            get { return showTitles; }
            set
            {
                showTitles = value;
                foreach (GridLayout gl in grids)
                    gl.ShowTitle = value;
            }
        }

        #endregion

        #region Matrix data

        public Size MatrixSize
        {
            get { return matrixSize; }
            // Goes through InitMatrixArray, so setting it also resets the column and row names to
            // numbers.
            set { InitMatrixArray(value.Width, value.Height); }
        }

        public Size DrawMatrixSize
        {
            get
            {
                Size size = new Size(0, 0);
                // Width is summed across the top row of tiles (indexes 0 to width-1). Height is
                // summed down the left column (indexes ty * width).
                for (int tx = 0; tx < gridMatrixSize.Width && tx < grids.Count; tx++)
                    size.Width += grids[tx].MatrixCtrl.DrawMatrixSize.Width;
                for (int ty = 0; ty < gridMatrixSize.Height; ty++)
                {
                    GridLayout gl = GetMatrixGrid(ty * gridMatrixSize.Width);
                    if (gl != null)
                        size.Height += gl.MatrixCtrl.DrawMatrixSize.Height;
                }
                return size;
            }
        }

        /// <summary>
        /// Sizes every tile to its share of a columns-by-rows matrix (tiles at the right and bottom
        /// edge may be smaller or empty).
        /// </summary>
        public void InitMatrixArray(int columns, int rows)
        {
            // The requested size is stored as is, even when it differs from what the tiles can
            // hold.
            matrixSize = new Size(columns, rows);
            columnNames = new Hashtable();
            rowNames = new Hashtable();
            for (int i = 0; i < grids.Count; i++)
            {
                int tx = i % Math.Max(1, gridMatrixSize.Width);
                int ty = i / Math.Max(1, gridMatrixSize.Width);
                // Example with GridSize 20 by 20 and 3 by 2 tiles: columns 50 gives tile tx 2
                // min(20, 50 - 40) = 10 columns. Columns 35 would give it max(0, -5) = 0, leaving
                // the tile empty.
                int cols = Math.Max(0, Math.Min(gridSize.Width, columns - tx * gridSize.Width));
                int rws = Math.Max(0, Math.Min(gridSize.Height, rows - ty * gridSize.Height));
                grids[i].MatrixCtrl.InitMatrixArray(cols, rws);
            }
            // Default names are 1-based numbers keyed by 0-based int index, so column 0 is named
            // "1".
            for (int col = 0; col < columns; col++)
                columnNames[col] = (col + 1).ToString();
            for (int row = 0; row < rows; row++)
                rowNames[row] = (row + 1).ToString();
        }

        public void SetCell(int col, int row, MatrixCell cell)
        {
            GridLayout gl;
            int lc, lr;
            // Positions outside the tile rectangle throw here, while GetCell returns null for
            // them.
            if (!MapCell(col, row, out gl, out lc, out lr))
                throw new ArgumentException("cell outside the grid matrix");
            gl.MatrixCtrl.SetCell(lc, lr, cell);
        }

        public MatrixCellUI GetCell(int col, int row)
        {
            GridLayout gl;
            int lc, lr;
            if (!MapCell(col, row, out gl, out lc, out lr))
                return null;
            return gl.MatrixCtrl.GetCell(lc, lr);
        }

        public MatrixCellUI GetCellUI(MatrixCell cell)
        {
            // Returns the first tile in index order that knows the cell.
            foreach (GridLayout gl in grids)
            {
                MatrixCellUI cellui = gl.MatrixCtrl.GetCellUI(cell);
                if (cellui != null)
                    return cellui;
            }
            return null;
        }

        public ArrayList GetValueArray()
        {
            ArrayList values = new ArrayList();
            // Values are appended tile after tile, so their order follows tile index, not matrix
            // rows.
            ForEachCtrl(c => values.AddRange(c.GetValueArray()));
            return values;
        }

        public Hashtable ColumnNames
        {
            // A replaced table reaches the tiles only at the next LayoutHeaders.
            get { return columnNames; }
            set { columnNames = value; }
        }

        public Hashtable RowNames
        {
            get { return rowNames; }
            set { rowNames = value; }
        }

        public void SetCellTextFitString(string str)
        {
            ForEachCtrl(c => c.SetCellTextFitString(str));
        }

        public void UpdateCellColor(MatrixCellUI cellUI)
        {
            // Only the tile that owns the cell's UI object is updated. A cell with no tile is
            // ignored.
            GridLayout gl = FindTile(cellUI);
            if (gl != null)
                gl.MatrixCtrl.UpdateCellColor(cellUI);
        }

        public void InvalidateAllCells()
        {
            ForEachCtrl(c => c.InvalidateAllCells());
        }

        #endregion

        #region Colour table

        /// <summary>
        /// Every tile gets the same generator. The reads below take the first tile as standing for
        /// all tiles.
        /// </summary>
        public void SetColorTableFromGenerator(ColorLookupTableGenerator table)
        {
            ForEachCtrl(c => c.SetColorTableFromGenerator(table));
        }

        public ColorLookupTableGenerator TableGenerator
        {
            get { return grids.Count > 0 ? grids[0].MatrixCtrl.TableGenerator : null; }
        }

        public ColorLookup GetColorLookup(int key)
        {
            return grids.Count > 0 ? grids[0].MatrixCtrl.GetColorLookup(key) : null;
        }

        public bool IsColorLookupDiscrete()
        {
            return grids.Count > 0 && grids[0].MatrixCtrl.IsColorLookupDiscrete();
        }

        public void ResetColorTable()
        {
            ForEachCtrl(c => c.ResetColorTable());
        }

        public Hashtable ColorCodes
        {
            // With no tiles this returns a fresh empty table, so changes made to it are kept
            // nowhere.
            get { return grids.Count > 0 ? grids[0].MatrixCtrl.ColorCodes : new Hashtable(); }
        }

        public void SetColorLookup(int key, ColorLookup value)
        {
            ForEachCtrl(c => c.SetColorLookup(key, value));
        }

        public bool SaveColorTableGenerator(string strFileName)
        {
            // Returns false when there are no tiles.
            return grids.Count > 0 && grids[0].MatrixCtrl.SaveColorTableGenerator(strFileName);
        }

        public void ClearColorCodes()
        {
            ForEachCtrl(c => c.ColorCodes.Clear());
        }

        #endregion

        #region Selection

        public ArrayList Selection
        {
            get
            {
                // A new list on each read, filled in tile order.
                ArrayList cells = new ArrayList();
                ForEachCtrl(c => cells.AddRange(c.Selection));
                return cells;
            }
        }

        public int SelectCellsByTag(object Tag, MatrixCell.TagNumber tagnumber)
        {
            int count = 0;
            // Each tile adds its own count, and RefreshGrid then repaints the tiles.
            ForEachCtrl(c => count += c.SelectCellsByTag(Tag, tagnumber));
            RefreshGrid();
            return count;
        }

        public void SelectCells(ArrayList cells)
        {
            ForEachCtrl(c => c.SelectCells(cells));
            RefreshGrid();
        }

        public bool SelectCell(MatrixCell cell)
        {
            bool found = false;
            // The result is true if any tile held and selected the cell.
            ForEachCtrl(c => found |= c.SelectCell(cell));
            RefreshGrid();
            return found;
        }

        public void ClearSelection(bool bAdvise)
        {
            // bAdvise is passed on to each tile unchanged.
            ForEachCtrl(c => c.ClearSelection(bAdvise));
            RefreshGrid();
        }

        public void ClearSelection()
        {
            ForEachCtrl(c => c.ClearSelection());
            RefreshGrid();
        }

        #endregion

        #region Context menu

        public void AddEventHubContextItems(DataTree menuItems)
        {
            // The same menu items and strip are given to each tile.
            ForEachCtrl(c => c.AddEventHubContextItems(menuItems));
        }

        public void ClearApplicationContextMenu()
        {
            ForEachCtrl(c => c.ClearApplicationContextMenu());
        }

        public void AppendToApplicationContextMenu(ContextMenuStrip strip)
        {
            ForEachCtrl(c => c.AppendToApplicationContextMenu(strip));
        }

        #endregion

        #region Layout, zoom and view

        public void LayoutHeaders()
        {
            // Each tile's names are cut from the matrix-wide tables by its position.
            for (int i = 0; i < grids.Count; i++)
            {
                GridLayout gl = grids[i];
                int tx = i % Math.Max(1, gridMatrixSize.Width);
                int ty = i / Math.Max(1, gridMatrixSize.Width);
                Hashtable cols = new Hashtable();
                Hashtable rows = new Hashtable();
                for (int c = 0; c < gl.MatrixCtrl.MatrixSize.Width; c++)
                    cols[c] = columnNames[tx * gridSize.Width + c] ?? (tx * gridSize.Width + c + 1).ToString();
                for (int r = 0; r < gl.MatrixCtrl.MatrixSize.Height; r++)
                    rows[r] = rowNames[ty * gridSize.Height + r] ?? (ty * gridSize.Height + r + 1).ToString();
                gl.MatrixCtrl.ColumnNames = cols;
                gl.MatrixCtrl.RowNames = rows;
                gl.LayoutHeaders();
            }
            // Makes the table measure the tiles again after their headers change.
            table.PerformLayout();
        }

        public void IncrementZoom()
        {
            foreach (GridLayout gl in grids)
                gl.IncrementZoom();
            // The field is read back from the first tile instead of being counted, so it matches
            // the tiles' value.
            if (grids.Count > 0)
                zoom = grids[0].MatrixCtrl.Zoom;
            table.PerformLayout();
        }

        public void DecrementZoom()
        {
            foreach (GridLayout gl in grids)
                gl.DecrementZoom();
            if (grids.Count > 0)
                zoom = grids[0].MatrixCtrl.Zoom;
            table.PerformLayout();
        }

        public void SetZoomScale(int zoom)
        {
            foreach (GridLayout gl in grids)
                gl.SetZoomScale(zoom);
        }

        /// <summary>
        /// Fits the first tile into its share of the width and gives every tile the same zoom.
        /// </summary>
        public void FitToWidth()
        {
            if (grids.Count == 0)
                return;
            GridLayout first = grids[0];
            int width = ClientSize.Width / Math.Max(1, gridMatrixSize.Width) - first.Margin.Horizontal - (first.Width - first.MatrixGrid.Width);
            first.FitToWidth(width);
            // Only the first tile is fitted. Its resulting zoom is then applied to every tile.
            ApplyZoom(first.MatrixCtrl.Zoom);
        }

        public void FitToHeight()
        {
            if (grids.Count == 0)
                return;
            GridLayout first = grids[0];
            int height = ClientSize.Height / Math.Max(1, gridMatrixSize.Height) - first.Margin.Vertical - (first.Height - first.MatrixGrid.Height);
            first.FitToHeight(height);
            ApplyZoom(first.MatrixCtrl.Zoom);
        }

        /// <summary>
        /// The Zoom setter pushes the value to every tile. Cells are then invalidated and headers
        /// laid out for the new size.
        /// </summary>
        private void ApplyZoom(int value)
        {
            Zoom = value;
            InvalidateAllCells();
            LayoutHeaders();
        }

        public void AutoFit()
        {
            // A wider client area fits width, and a square or taller one fits height.
            if (ClientSize.Width > ClientSize.Height)
                FitToWidth();
            else
                FitToHeight();
        }

        public void CenterViewOnCell(MatrixCellUI cellui)
        {
            GridLayout gl = FindTile(cellui);
            if (gl == null || cellui.DrawColumn < 0 || cellui.DrawRow < 0)
                return;
            Size cs = gl.MatrixCtrl.CellSize;
            // The cell centre comes from DrawColumn, DrawRow and CellSize in the tile's grid
            // coordinates, converted through screen coordinates to this control's client
            // coordinates.
            Point pt = PointToClient(gl.MatrixGrid.PointToScreen(new Point(cellui.DrawColumn * cs.Width + cs.Width / 2, cellui.DrawRow * cs.Height + cs.Height / 2)));
            // AutoScrollPosition reads as negative when scrolled but is set with positive values,
            // so subtracting it turns client coordinates into content coordinates. For example,
            // scrolled 100 down, with the cell at client y 350 and client height 400: 350 + 100 -
            // 200 = 250.
            AutoScrollPosition = new Point(pt.X - AutoScrollPosition.X - ClientSize.Width / 2, pt.Y - AutoScrollPosition.Y - ClientSize.Height / 2);
        }

        public void EnsureCellVisible(MatrixCellUI cellui)
        {
            GridLayout gl = FindTile(cellui);
            if (gl != null)
                ScrollControlIntoView(gl);
        }

        public void SetHeaderMinSize(string str)
        {
            foreach (GridLayout gl in grids)
                gl.SetHeaderMinSize(str);
        }

        public void RefreshGrid()
        {
            foreach (GridLayout gl in grids)
                gl.RefreshGrid();
        }

        public void DisableDoubleBufferDrawing()
        {
            foreach (GridLayout gl in grids)
                gl.MatrixGrid.DisableDoubleBufferDrawing();
        }

        public void EnableDoubleBufferDrawing()
        {
            foreach (GridLayout gl in grids)
                gl.MatrixGrid.EnableDoubleBufferDrawing();
        }

        public MatrixCellUI GetCellUnderMouse()
        {
            foreach (GridLayout gl in grids)
            {
                // Control.MousePosition is in screen coordinates, and the first tile whose grid
                // area holds it answers.
                Point pt = gl.MatrixGrid.PointToClient(Control.MousePosition);
                if (gl.MatrixGrid.ClientRectangle.Contains(pt))
                    return gl.GetCellUnderMouse();
            }
            return null;
        }

        public Bitmap GetBitmapFromScreen()
        {
            // Captures only the visible client area. Math.Max keeps the bitmap at least 1 by 1 so
            // a zero-size control still yields an image.
            Bitmap bitmap = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            DrawToBitmap(bitmap, ClientRectangle);
            return bitmap;
        }

        /// <summary>
        /// One image of all tiles at their places in the table.
        /// </summary>
        public Bitmap GetBitmap(bool bHideSelection)
        {
            if (grids.Count == 0 || table.Width <= 0 || table.Height <= 0)
                return null;
            // Sized to the whole table, so it includes tiles scrolled out of view.
            Bitmap bitmap = new Bitmap(table.Width, table.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // A transparent back colour becomes DarkGray, since the 24-bit image has no alpha
                // channel.
                g.Clear(BackColor == Color.Transparent ? Color.DarkGray : BackColor);
                foreach (GridLayout gl in grids)
                {
                    using (Bitmap tile = gl.GetBitmap(bHideSelection))
                    {
                        if (tile != null)
                            g.DrawImageUnscaled(tile, gl.Location);
                    }
                }
            }
            return bitmap;
        }

        public Bitmap GetFullBitmap(bool hideSelection)
        {
            // Gives the same image as GetBitmap.
            return GetBitmap(hideSelection);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The shared tooltip form is never added as a child control here, so it is disposed
            // explicitly. The tiles go with the table as child controls.
            if (disposing)
                tooltip.Dispose();
            base.Dispose(disposing);
        }
    }
}
