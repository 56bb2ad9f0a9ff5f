/*
 * Keeps a column-by-row grid of MatrixCellUI wrappers around MatrixCell data, colors them from a
 * table of value ranges, tracks a selection and a drag selection, and paints the grid onto a
 * supplied Graphics in either a shape mode or a text mode. InitMatrixArray, reached through
 * MatrixSize, has to size the jagged array before SetCell fills it. SetCell also records each
 * MatrixCell in a reverse lookup that the selection methods use. The ordered column and row lists
 * translate display positions to matrix indexes, so selection ranges, hit testing and painting
 * follow display order while storage stays in matrix order. Changes mark cells with an Invalidated
 * flag, and the next DrawGrid repaints only those cells and clears the flag. Registered listeners
 * hear about size, scroll, zoom, color, matrix and selection changes through GridMessage values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Derives from nothing and draws only onto a Graphics passed to DrawGrid or GetBitmap, so a
    /// hosting window has to call into it for painting, hit testing and input. The third array
    /// dimension holds matrixdepth slots per cell, and only the selectedmatrixdepth slot is read or
    /// written here.
    /// </summary>
    public class MatrixGridCtrl
    {
        //##################################################################
        #region Public Types
        //-----------------------------------------
        public enum GridMessage
        {
            /// <summary>
            /// Posted by ShiftSelection right after SelectionChanged, with a null payload.
            /// </summary>
            SelectionShifted,
            HeaderColumnSelected,
            HeaderRowSelected,
            SelectionChanged,
            /// <summary>
            /// Payload is the MatrixCellUI concerned.
            /// </summary>
            CellSelected,
            /// <summary>
            /// Payload is this grid, so a listener serving several grids can tell which grid sent
            /// it.
            /// </summary>
            ClearMultiGridSelection,
            /// <summary>
            /// Posted by ClearSelection once for each cell in each group that holds it, with the
            /// cell as payload.
            /// </summary>
            CellDeselected,
            ScrollChanged,
            /// <summary>
            /// Payload is the Point passed to MoveToPosition; that call does not change
            /// ScrollPosition.
            /// </summary>
            ScrollToPoint,
            SizeChanged,
            ColorMatrixChanged,
            /// <summary>
            /// Payload is the boxed integer 1 from FitToWidth, ZoomIn and ZoomOut; the Zoom setter
            /// posts nothing.
            /// </summary>
            ZoomChanged,
            MatrixChanged
        };
        #endregion
        //##################################################################
        #region Public Methods

        //-----------------------------------------
        public MatrixGridCtrl()
        {
            // Gives the grid a color table and a non-null tableGenerator from the start; DrawCell
            // reads tableGenerator.InvalidColor and depends on the field being set.
            CreateDefaultColorTableFromGenerator();
        }

        //-----------------------------------------
        // Registered Listeners
        ArrayList listeners = new ArrayList();
        /// <summary>
        /// Duplicate registration is ignored by comparing references, so a listener registered
        /// twice still gets one copy of each message.
        /// </summary>
        public void AddListener(IMatrixGridCtrlListener listener)
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                IMatrixGridCtrlListener l = (IMatrixGridCtrlListener)listeners[i];
                if (l != null)
                {
                    if (l == listener)
                    {
                        return;
                    }
                }
            }
            // Listeners are kept in registration order, which is the order in which
            // AdviseListeners posts to them.
            listeners.Add(listener);
        }
        //-----------------------------------------
        void AdviseListeners(GridMessage msg, object obj)
        {
            // Calls PostMessage on each non-null listener in turn on the caller's thread, so
            // whatever a listener does inside PostMessage happens before the posting method
            // continues.
            for (int i = 0; i < listeners.Count; i++)
            {
                IMatrixGridCtrlListener l = (IMatrixGridCtrlListener)listeners[i];
                if (l != null)
                {
                    l.PostMessage(msg, obj);
                }
            }
        }

        //-----------------------------------------
        // visible area
        Rectangle visibleArea = new Rectangle();
        /// <summary>
        /// Stores the host's visible rectangle and posts SizeChanged on every assignment, whether
        /// or not the value changed.
        /// </summary>
        public Rectangle VisibleArea
        {
            get { return visibleArea; }
            set
            {
                visibleArea = value;
                AdviseListeners(GridMessage.SizeChanged, null);
            }
        }
        //-----------------------------------------
        // scroll position
        Point scrollPosition = new Point(0, 0);
        /// <summary>
        /// Assigning posts ScrollChanged even when the point is unchanged. No cell is invalidated,
        /// so any repaint caused by scrolling is up to the listeners.
        /// </summary>
        public Point ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                scrollPosition = value;
                AdviseListeners(GridMessage.ScrollChanged, null);
            }
        }

        //-----------------------------------------
        public void MoveToPosition(Point pt)
        {
            // Only asks listeners to scroll to pt; the stored ScrollPosition stays as it is until
            // someone assigns it.
            AdviseListeners(GridMessage.ScrollToPoint, pt);
        }

        //-----------------------------------------
        // the cell currently under the mouse
        protected MatrixCellUI hottrack = null;
        /// <summary>
        /// Plain accessor for the hot-tracked cell: setting it neither marks the old or the new
        /// cell for repaint nor posts a message.
        /// </summary>
        public MatrixCellUI HotTrackedWell
        {
            get { return hottrack; }
            set { hottrack = value; }
        }

        /// <summary>
        /// Owned by the grid for its whole life. AddEventHubContextItems and
        /// AppendToApplicationContextMenu add to it and ClearApplicationContextMenu empties it, so
        /// a host that rebuilds the menu on each right click has to clear it first.
        /// </summary>
        System.Windows.Forms.ContextMenuStrip contextMenuApplication = new ContextMenuStrip();
        //-----------------------------------------
        // the context menu that appears when
        // the user right clicks over the grid
        // items can be added to this ContextMenuStrip
        // (usually by the calling Winform)
        public ContextMenuStrip ContextMenuApplication
        {
            get { return contextMenuApplication; }
        }

        //-----------------------------------------
        public void ClearApplicationContextMenu()
        {
            // Removes all items, including merged copies and event items; the Click handlers stay
            // attached to the removed item objects.
            contextMenuApplication.Items.Clear();
        }

        //-----------------------------------------
        // this method parses the contents of the specified DataTree
        // and adds context menu items based these contents
        public void AddEventHubContextItems(Common.DataTree menutree)
        {
            // Only a root whose Data reads MENU in any letter case is accepted, for example Data
            // of Menu. Each child is handed to AddEventHubMenuItem against the top-level strip.
            if (menutree == null)
            {
                return;
            }
            //<item type="menu">
            if (menutree.Data.ToString().ToUpper() != "MENU")
            {
                return;
            }
            // the main node is the menu contents
            foreach (Common.DataTree child in menutree.ChildNodes)
            {
                // Items are appended after anything already in the strip, so calling this twice
                // without ClearApplicationContextMenu doubles the entries.
                AddEventHubMenuItem(contextMenuApplication, child);
            }
        }

        //-----------------------------------------
        // this method parses the contents of the specified DataTree
        // which represents a menu item AND ITS CHILDREN
        // and adds context menu items based these contents
        private void AddEventHubMenuItem(ContextMenuStrip target, Common.DataTree item)
        {
            // A null node adds nothing, which also ends the recursion for a null child.
            if (item == null)
            {
                return;
            }
            //<item type="seperator" />
            if (item.Data.ToString().ToUpper() == "SEPERATOR")
            {
                // A separator node adds one ToolStripSeparator, and any children it has are not
                // visited.
                target.Items.Add(new ToolStripSeparator());
                return;
            }
            //<item type="menu item">
            if (item.Data.ToString().ToUpper() != "MENU ITEM")
            {
                // Nodes of any other type are skipped together with all their children.
                return;
            }
            // get the event name
            string eventname = item.DataTable["Event"] as string;
            // The Event entry has to be a non-empty string. A value of another type becomes null
            // through the as cast, and the node is dropped together with its children.
            if (string.IsNullOrEmpty(eventname))
            {
                // if we dont have an event we cant
                // do anything with this item
                return;
            }
            // get the optional menu text
            string text = item.DataTable["Text"] as string;
            if (string.IsNullOrEmpty(eventname))
            {
                return;
            }
            // get the optional image
            Image image = item.DataTable["Image"] as Image;
            // add the context menu item
            ToolStripMenuItem cmsitem = new ToolStripMenuItem();
            // Text and Image may be null, which gives an item with no caption or no picture.
            cmsitem.Text = text;
            cmsitem.Image = image;
            // The event name is kept in Tag so the shared handler can read it back when the item
            // is clicked.
            cmsitem.Tag = eventname;
            cmsitem.Click += new EventHandler(EventHubMenuHandler);
            // The item is added before its children, so the strip shows the parent first.
            target.Items.Add(cmsitem);
            // process any sub items
            foreach (Common.DataTree child in item.ChildNodes)
            {
                // Sub-items go into the same strip rather than into the item's drop-down. A menu
                // item with two sub-items therefore becomes three consecutive top-level entries.
                AddEventHubMenuItem(target, child);
            }
        }
        //-----------------------------------------
        private void EventHubMenuHandler(object sender, EventArgs e)
        {
            // The cast to ToolStripItem holds because this handler is attached only to the
            // ToolStripMenuItem objects built above.
            ToolStripItem menuitem = (ToolStripItem)sender;
            string eventname = menuitem.Tag as string;
            if (!string.IsNullOrEmpty(eventname))
            {
                // Raises the named event through EventHub with the grid as sender and a null
                // EventArgs; an empty Tag fires nothing.
                EventHub.Fire(this, eventname, (EventArgs)null);
            }
        }

        //-----------------------------------------
        // this method appends the context menu items from
        // the supplied strip into our current set of menu items.
        // Since our standard menu items erase the current selection,
        // and given that some menu items act upon that selection, we need
        // to add this method that allows us to append menu items that act on
        // the CURRENT selection set rather than our new selection
        public void AppendToApplicationContextMenu(ContextMenuStrip strip)
        {
            // Null or empty strips are ignored, so no stray separator gets added.
            if (strip == null)
            {
                return;
            }
            if (strip.Items.Count == 0)
            {
                return;
            }
            // Items are copied, not moved, so the source strip keeps its own items and handlers.
            MergeContextMenus(contextMenuApplication, strip);
        }

        //-----------------------------------------
        // appends the specified context menu strip to the current strip
        private void MergeContextMenus(ContextMenuStrip target, ContextMenuStrip source)
        {
            if (source.Items.Count == 0)
            {
                return;
            }
            // A separator is added only when the target already has items, so merging into an
            // empty menu starts with the first copied item.
            if (target.Items.Count > 0)
            {
                target.Items.Add(new ToolStripSeparator());
            }
            // Only menu items and separators are carried over. Other ToolStripItem kinds are
            // skipped, and the drop-down children of a menu item are not copied.
            foreach (ToolStripItem item in source.Items)
            {
                ToolStripMenuItem menuitem = item as ToolStripMenuItem;
                if (menuitem == null)
                {
                    ToolStripSeparator separator = item as ToolStripSeparator;
                    if (separator != null)
                    {
                        // A new separator stands in for the source one, which leaves the source
                        // strip unchanged.
                        target.Items.Add(new ToolStripSeparator());
                    }
                    continue;
                }
                ToolStripMenuItem newitem = new ToolStripMenuItem();
                newitem.Text = menuitem.Text;
                newitem.Image = menuitem.Image;
                // Tag keeps the original item so DefaultClickEventHandler can forward the click to
                // it.
                newitem.Tag = item;
                newitem.Click += new EventHandler(DefaultClickEventHandler);
                target.Items.Add(newitem);
            }
        }
        //-----------------------------------------
        void DefaultClickEventHandler(object sender, EventArgs e)
        {
            ToolStripItem menuitem = (ToolStripItem)sender;
            ToolStripItem target = menuitem.Tag as ToolStripItem;
            if (target != null)
            {
                // PerformClick raises the original item's Click handlers, so the source strip's
                // actions run with whatever selection exists when the user picks the copy.
                target.PerformClick();
            }
        }
        #endregion
        //--------------------------------------------------------------------
        #region Zoom
        int zoom = 0;
        /// <summary>
        /// With the defaults, ZoomIn caps zoom at 10 × 10 = 100 extra pixels, which gives 110-pixel
        /// cells in shape mode.
        /// </summary>
        int maxZoom = 10;

        //--------------------------------------------------------------------
        public void ZoomScale(double dScale)
        {
        }

        //-----------------------------------------
        public int Zoom
        {
            // Zoom counts pixels added to the base cell width in shape mode. Text mode sizes cells
            // from BaseCellTextSize alone, so zoom has no visible effect there.
            get
            {
                return zoom;
            }
            set
            {
                // Setting Zoom directly skips the ZoomIn/ZoomOut clamp and does not invalidate or
                // notify listeners, unlike ZoomIn, ZoomOut and FitToWidth.
                zoom = value;
                CalculateCellSize();
            }
        }
        //-----------------------------------------
        public int MaxZoom
        {
            get { return maxZoom; }
            set
            {
                // Lowering the limit does not shrink a zoom that is already above it; only the
                // next ZoomIn compares against the new cap.
                maxZoom = value;
                CalculateCellSize();
            }
        }
        //--------------------------------------------------------------------
        Size baseCellTextSize = new Size(40, 40);
        /// <summary>
        /// Base cell size used while ShowCellText is true: its Width fixes the cell width, and the
        /// height follows its Height/Width ratio.
        /// </summary>
        public Size BaseCellTextSize
        {
            get
            {
                return baseCellTextSize;
            }
            set
            {
                baseCellTextSize = value;
                // Recomputes CellSize at once but does not mark cells for repaint or notify
                // listeners, so the host has to repaint.
                CalculateCellSize();
            }
        }

        Size baseCellSize = new Size(10, 10);
        /// <summary>
        /// Base cell size for shape mode: zoom is added to Width, and Height follows the
        /// Height/Width ratio.
        /// </summary>
        public Size BaseCellSize
        {
            get
            {
                return baseCellSize;
            }
            set
            {
                baseCellSize = value;
                CalculateCellSize();
            }
        }

        /// <summary>
        /// Derived size of one drawn cell, recomputed by CalculateCellSize. CalculateSize,
        /// GetBitmap, the draw methods and the zoom steps all read it.
        /// </summary>
        Size cellSize = new Size(10, 10);
        //-----------------------------------------
        public Size CellSize
        {
            get
            {
                return cellSize;
            }
            set
            {
                // A direct assignment is not clamped, and the next CalculateCellSize overwrites
                // it.
                cellSize = value;
            }
        }

        bool showCellText = false;
        // set to true to display cell text
        // false to color cell with label
        public bool ShowCellText
        {
            set
            {
                // Recomputes the size only on an actual change. DrawGrid picks the mode on each
                // call, but cells are not marked for repaint here.
                if (value != showCellText)
                {
                    showCellText = value;
                    CalculateCellSize();
                }
            }
            get
            {
                return showCellText;
            }
        }
        /// <summary>
        /// Column count in Width and row count in Height; these bound the loops over matrixarray.
        /// </summary>
        Size matrixsize = new Size(0, 0);
        //-----------------------------------------
        public Size MatrixSize
        {
            get
            {
                return matrixsize;
            }
            set
            {
                // Any assignment, even of the current size, rebuilds the array through
                // InitMatrixArray and drops all cells, names and the selection.
                matrixsize = value;
                InitMatrixArray(matrixsize.Width, matrixsize.Height);
            }
        }

        //-----------------------------------------
        public Size DrawMatrixSize
        {
            // Counts of displayed columns and rows. These can differ from MatrixSize when the
            // ordered lists leave out or repeat indexes.
            get { return new Size(orderedColumnList.Count, orderedRowList.Count); }
        }
        #region Ordered Lists

        /// <summary>
        /// Matrix indexes in the order they are to be shown; they take effect only while the
        /// matching useOrdered flag is true.
        /// </summary>
        List<int> orderedRows = new List<int>();
        List<int> orderedCols = new List<int>();
        bool useOrderedRows = false;
        bool useOrderedCols = false;
        /// <summary>
        /// Number of slots per cell in the third array dimension; InitMatrixArray sizes each cell
        /// array with it.
        /// </summary>
        int matrixdepth = 1;
        /// <summary>
        /// The slot through which all reads and writes here go.
        /// </summary>
        int selectedmatrixdepth = 0;
        /// <summary>
        /// Set by CalculateCellSize and cleared by DrawGridWithCellText after it refits the two
        /// text font sizes, so fonts are refit once per size change.
        /// </summary>
        bool updateCellTextSize = false;

        //-----------------------------------------
        public bool UseOrderedRows
        {
            get
            {
                return useOrderedRows;
            }
            set
            {
                useOrderedRows = value;
                // Each setter rebuilds the display lists and the redraw flags. The rebuild walks
                // matrixarray over MatrixSize, so it relies on InitMatrixArray having created the
                // array for that size.
                UpdateOrderedLists();
            }
        }

        //-----------------------------------------
        public bool UseOrderedCols
        {
            get
            {
                return useOrderedCols;
            }
            set
            {
                useOrderedCols = value;
                UpdateOrderedLists();
            }
        }
        //-----------------------------------------
        public List<int> OrderedRows
        {
            // The getter hands out the live list, but the display lists are copies, so edits made
            // through it show only after UpdateOrderedLists runs.
            get { return orderedRows; }
            set
            {
                orderedRows = value;
                UpdateOrderedLists();
            }
        }
        //-----------------------------------------
        public List<int> OrderedCols
        {
            get { return orderedCols; }
            set
            {
                orderedCols = value;
                UpdateOrderedLists();
            }
        }

        #endregion
        //-----------------------------------------

        //-----------------------------------------
        public void CalculateCellSize()
        {
            // In shape mode the width is the base width plus zoom, for example 10 + 5 = 15, and
            // the height is floor(15 × 10/10) = 15; with a 10×20 base the result is 15×30. Text
            // mode ignores zoom and keeps the text base width.
            int width = 0;
            int height = 0;
            if (showCellText)
            {
                width = baseCellTextSize.Width;
                height = (int)Math.Floor(width * ((float)baseCellTextSize.Height / (float)baseCellTextSize.Width));
            }
            else
            {
                width = baseCellSize.Width + zoom;
                height = (int)Math.Floor(width * ((float)baseCellSize.Height / (float)baseCellSize.Width));
            }
            // The setter writes the field, and then both sides are raised to at least one pixel,
            // so this path yields cells at least one pixel wide and high.
            CellSize = new Size(width, height);
            cellSize.Width = Math.Max(1, cellSize.Width);
            cellSize.Height = Math.Max(1, cellSize.Height);
            // Tells the text mode to refit its fonts on its next draw.
            updateCellTextSize = true;
        }
        //-----------------------------------------
        public int FitToHeight(int height)
        {
            // A zero height, or a grid with no rows, leaves zoom as it is and returns it.
            if (height == 0)
            {
                return zoom;
            }
            if (matrixsize.Height == 0)
            {
                return zoom;
            }
            // The height is converted to a width through the base aspect ratio and the ratio of
            // columns to rows (outside the 20 margin pixels), so the fit by columns gives cells
            // whose rows fill the height. The text-mode ratio replaces the shape ratio when text
            // is shown.
            int fitheight = (int)Math.Floor(height * ((float)baseCellSize.Height / (float)baseCellSize.Width));
            if (showCellText)
            {
                fitheight = (int)Math.Floor(height * ((float)baseCellTextSize.Height / (float)baseCellTextSize.Width));
            }
            // Example: height 420, a 10×10 base and 40 columns by 20 rows give (420 − 20) × 40/20
            // + 20 = 820. FitToWidth(820) then yields 20-pixel cells, so the 20 rows take 400
            // pixels plus the 20-pixel margin.
            return FitToWidth((int)Math.Floor((fitheight - 20) * (double)matrixsize.Width / matrixsize.Height) + 20);
        }
        //-----------------------------------------
        public int FitToWidth(int width)
        {
            // A zero width, or a grid with no columns, returns the current zoom untouched.
            if (width == 0)
            {
                return zoom;
            }
            if (matrixsize.Width == 0)
            {
                return zoom;
            }
            // Twenty pixels are kept as margin and the rest is split evenly. Width 1020 over 50
            // columns gives floor(1000/50) = 20, so zoom becomes 20 − 10 = 10 in shape mode.
            int cellwidth = (int)Math.Floor((double)(width - 20) / (double)matrixsize.Width);
            zoom = cellwidth - baseCellSize.Width;
            if (showCellText)
            {
                zoom = cellwidth - baseCellTextSize.Width;
            }
            // A window too narrow for base-size cells leaves zoom at 0, so cells keep their base
            // size rather than shrinking. No upper limit is applied here.
            if (zoom <= 0)
            {
                zoom = 0;
            }
            // Size first, then invalidation, then the message, so listeners that read CellSize or
            // draw in response see the new size.
            CalculateCellSize();
            InvalidateAllCells();
            AdviseListeners(GridMessage.ZoomChanged, 1);
            return zoom;
        }
        //-----------------------------------------
        public int ZoomIn()
        {
            int prevZoom = zoom;
            // A step is a tenth of the cell width, at least one pixel. Zoom stops at MaxZoom base
            // cell widths, so a fit's larger zoom can still grow. Listeners are told only when the
            // value actually changed.
            if (zoom >= maxZoom * baseCellSize.Width)
            {
                return zoom;
            }
            // Example: 25-pixel cells step by 2, while cells under 20 pixels step by 1; the result
            // is then cut back to the cap.
            zoom += Math.Max(1, cellSize.Width / 10);
            zoom = Math.Min(zoom, maxZoom * baseCellSize.Width);
            if (prevZoom == zoom)
            {
                return zoom;
            }
            CalculateCellSize();
            InvalidateAllCells();
            AdviseListeners(GridMessage.ZoomChanged, 1);
            return zoom;
        }
        //-----------------------------------------
        public int ZoomOut()
        {
            int prevZoom = zoom;
            // A step is a tenth of the cell width, at least one pixel. Zoom never goes below 0.
            if (zoom <= 0)
            {
                return zoom;
            }
            // Example: zoom 20 with a 10-pixel base gives 30-pixel cells, so the step is 3 and
            // zoom drops to 17. From zoom 1 the step of 1 lands on 0.
            zoom -= Math.Max(1, cellSize.Width / 10);
            zoom = Math.Max(zoom, 0);
            if (prevZoom == zoom)
            {
                return zoom;
            }
            CalculateCellSize();
            InvalidateAllCells();
            AdviseListeners(GridMessage.ZoomChanged, 1);
            return zoom;
        }
        #endregion
        //--------------------------------------------------------------------
        #region Properties
        Hashtable hashCellLookup = new Hashtable();

        /// <summary>
        /// Display names keyed by matrix column index. InitMatrixArray replaces the table with
        /// one-based numbers, so names set before a resize are lost.
        /// </summary>
        Hashtable columnNames = new Hashtable();
        //-----------------------------------------
        public Hashtable ColumnNames
        {
            get { return columnNames; }
            set
            {
                columnNames = value;
                // Replacing the table posts MatrixChanged; editing entries of the returned table
                // posts nothing.
                AdviseListeners(GridMessage.MatrixChanged, null);
            }
        }

        Hashtable rowNames = new Hashtable();
        //-----------------------------------------
        public Hashtable RowNames
        {
            get { return rowNames; }
            set
            {
                rowNames = value;
                AdviseListeners(GridMessage.MatrixChanged, null);
            }
        }
        /// <summary>
        /// Sample text of three equal lines that DrawGridWithCellText passes to FontFitter to
        /// choose the label font size; longer or more lines lead to a smaller font.
        /// </summary>
        string cellTextFitString = "XXXXXXXXXXXXXXXX\nXXXXXXXXXXXXXXXX\nXXXXXXXXXXXXXXXX";
        //-----------------------------------------
        public void SetCellTextFitString(string str)
        {
            // A null argument throws on Length, and an empty one is replaced by a shorter one-line
            // sample. The new text is used only at the next refit, which waits for
            // CalculateCellSize to set updateCellTextSize.
            if (str.Length == 0)
            {
                cellTextFitString = "XXXXXXXXXXXX";
                return;
            }
            cellTextFitString = str;
        }
        //-----------------------------------------
        public MatrixCellUI GetCell(int col, int row)
        {
            try
            {
                // A bad index, a missing array or an empty slot yields null, for example for
                // GetCell(-1, 0).
                MatrixCellUI cell = matrixarray[col][row][selectedmatrixdepth];
                return cell;
            }
            catch
            {
            }
            return null;

        }
        float validDataRangeMin = 0f;
        //-----------------------------------------
        public float ValidDataRangeMin
        {
            get { return validDataRangeMin; }
            set { validDataRangeMin = value; }
        }
        float validDataRangeMax = 40f;
        //-----------------------------------------
        public float ValidDataRangeMax
        {
            get { return validDataRangeMax; }
            set { validDataRangeMax = value; }
        }
        //-----------------------------------------
        public float GetMaximumCellValue()
        {
            // Starts from the most negative float, so a grid with no filled cells returns
            // Single.MinValue; for values 3, 7.5 and 2 it returns 7.5. Empty slots and wrappers
            // without data are skipped.
            float val = Single.MinValue;
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cell = matrixarray[col][row][selectedmatrixdepth];
                    if (cell == null) { continue; }
                    if (cell.Cell == null) { continue; }
                    if (cell.Cell.Value > val)
                    {
                        val = cell.Cell.Value;
                    }
                }
            }
            return val;
        }
        //-----------------------------------------
        public ArrayList GetValueArray()
        {
            // Values come out column by column in matrix order, not display order, and include
            // cells hidden by the ordered lists.
            ArrayList vals = new ArrayList();
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cell = matrixarray[col][row][selectedmatrixdepth];
                    if (cell == null) { continue; }
                    if (cell.Cell == null) { continue; }
                    vals.Add(cell.Cell.Value);
                }
            }
            return vals;
        }
        //-----------------------------------------
        public float GetMinimumCellValue()
        {
            // Mirror of GetMaximumCellValue: it returns Single.MaxValue when no cell has data.
            float val = Single.MaxValue;
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cell = matrixarray[col][row][selectedmatrixdepth];
                    if (cell == null) { continue; }
                    if (cell.Cell == null) { continue; }
                    if (cell.Cell.Value < val)
                    {
                        val = cell.Cell.Value;
                    }
                }
            }
            return val;
        }

        #endregion
        //--------------------------------------------------------------------
        #region Matrix Data Set Methods

        //-----------------------------------------
        public void InitMatrixArray(int columns, int rows)
        {
            // The selection is cleared first, while the old wrappers are still reachable through
            // it, so their Selected flags are reset and listeners get CellDeselected for them. The
            // reverse lookup and both name tables are then replaced.
            ClearSelection();
            hashCellLookup = new Hashtable();
            columnNames = new Hashtable();
            rowNames = new Hashtable();

            matrixsize.Width = columns;
            matrixsize.Height = rows;
            matrixarray = null;
            // Jagged layout [column][row][depth]. Three columns by two rows gives three arrays of
            // two rows each, every row a one-slot array, and every slot stays null until SetCell
            // fills it.
            matrixarray = new MatrixCellUI[matrixsize.Width][][];
            for (int col = 0; col < matrixsize.Width; col++)
            {
                // Names are one-based strings: column 0 is named 1.
                columnNames[col] = (col + 1).ToString();                
                matrixarray[col] = new MatrixCellUI[matrixsize.Height][];
                for (int row = 0; row < matrixsize.Height; row++)
                {
                    matrixarray[col][row] = new MatrixCellUI[matrixdepth];
                    // Row names are written inside the column loop, so a grid with zero columns
                    // gets no row names.
                    rowNames[row] = (row + 1).ToString();
                }
            }
            // The ordered lists and the cells' draw indexes are rebuilt for the new size before
            // listeners hear MatrixChanged.
            UpdateOrderedLists();
            AdviseListeners(GridMessage.MatrixChanged, null);
        }

        //-----------------------------------------
        public void UpdateCellColor(MatrixCellUI cellUI)
        {
            // Recolors one wrapper from the table. A value that matches no entry, or an exception
            // such as missing data, paints the cell white. The cell is not marked for repaint, so
            // the new color appears only when something else marks it.
            try
            {
                ColorLookup lookup = GetColorLookup(cellUI.Cell.Value);
                if (lookup != null)
                {
                    cellUI.CellColor = lookup.color;
                }
                else
                {
                    cellUI.CellColor = Color.White;
                }
            }
            catch
            {
                cellUI.CellColor = Color.White;
            }
        }

        //-----------------------------------------
        public void InvalidateCell(MatrixCellUI cellUI)
        {
            // Only sets the flag; DrawGrid repaints flagged cells on its next call and clears the
            // flag.
            cellUI.Invalidated = true;
        }
        //-----------------------------------------
        public void SetCell(int col, int row, MatrixCell cell)
        {
            // Before the array exists the call does nothing. Out-of-range indexes throw
            // ArgumentException, and a null cell throws when its Location is set.
            if (matrixarray == null)
            {
                return;
            }

            if (col < 0)
            {
                throw new ArgumentException("column < 0");
            }
            if (col >= matrixsize.Width)
            {
                throw new ArgumentException("column > Width");
            }

            if (row < 0)
            {
                throw new ArgumentException("row < 0");
            }
            if (row >= matrixsize.Height)
            {
                throw new ArgumentException("column > Width");
            }

            try
            {
                // A new wrapper is built on every call, so setting the same position twice
                // replaces the earlier wrapper in the array.
                MatrixCellUI cellUI = new MatrixCellUI(col, row);
                cellUI.Cell = cell;
                // Writes the matrix position back into the data object.
                cell.Location = new Point(col, row);
                // Draw indexes are −1 when the column or row is not in the display lists.
                cellUI.DrawColumn = GetDrawColumnIndex(col);
                cellUI.DrawRow = GetDrawRowIndex(row);
                // Marked so the next DrawGrid paints it.
                InvalidateCell(cellUI);
                try
                {
                    // The color comes from the table entry for the value, or is white when there
                    // is none.
                    ColorLookup lookup = GetColorLookup(cell.Value);
                    if (lookup != null)
                    {
                        cellUI.CellColor = lookup.color;
                        cellUI.Shape = cell.Shape;
                    }
                    else
                    {
                        cellUI.CellColor = Color.White;
                        cellUI.Shape = cell.Shape;
                    }
                }
                catch
                {
                    cellUI.CellColor = Color.White;
                }
                matrixarray[col][row][selectedmatrixdepth] = cellUI;
                // Reverse map from the MatrixCell object to its wrapper. SelectCell, SelectCells
                // and GetCellUI use it instead of scanning the grid.
                hashCellLookup[cell] = cellUI;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return;
        }

        //-----------------------------------------
        void UpdateCellColors()
        {
            // Recolors all filled cells in place without marking them for repaint or notifying;
            // RefreshCellColors and GenerateColorTable add the ColorMatrixChanged message.
            if (matrixarray == null)
            {
                return;
            }
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if ((cellUI != null) && (cellUI.Cell != null))
                    {
                        ColorLookup lookup = GetColorLookup(cellUI.Cell.Value);
                        if (lookup != null)
                        {
                            cellUI.CellColor = lookup.color;
                        }
                        else
                        {
                            cellUI.CellColor = Color.White;
                        }
                    }
                }
            }
        }
        #endregion
        //--------------------------------------------------------------------
        #region Color Table Methods
        //-----------------------------------------
        Hashtable colorCodes = new Hashtable();
        /// <summary>
        /// Table of ColorLookup entries keyed by int. The value lookup walks it in Hashtable
        /// enumeration order, which Hashtable does not fix, so overlapping ranges resolve
        /// unpredictably.
        /// </summary>
        public Hashtable ColorCodes
        {
            get
            {
                return colorCodes;
            }
        }
        //-----------------------------------------
        ColorLookupTableGenerator tableGenerator = null;
        //-----------------------------------------
        public ColorLookupTableGenerator TableGenerator
        {
            // Returns the generator behind the current table; after ResetColorTable it is a fresh
            // default one.
            get { return tableGenerator; }
        }

        //-----------------------------------------
        public bool SaveColorTableGenerator(string strFileName)
        {
            // Returns false without touching the file when there is no generator; otherwise
            // returns the generator's own result.
            if (tableGenerator == null)
            {
                return false;
            }
            return tableGenerator.SaveToFile(strFileName);
        }
        //-----------------------------------------
        public void SetColorTableFromGenerator(ColorLookupTableGenerator table)
        {
            // Resetting first gives the generator an empty table to fill and puts a new default
            // generator in the field. The generator passed in replaces it once it has generated,
            // and listeners get ColorMatrixChanged afterwards.
            ResetColorTable();
            table.GenerateColorLookups(this);
            tableGenerator = table;
            AdviseListeners(GridMessage.ColorMatrixChanged, null);
        }
        //-----------------------------------------
        public void CreateDefaultColorTableFromGenerator()
        {
            // Default range 1 to 40 with 16 colors; no message is posted.
            tableGenerator = new ColorLookupTableGenerator();
            tableGenerator.MinValue = 1f;
            tableGenerator.MaxValue = 40f;
            tableGenerator.NumberOfColors = 16;
            tableGenerator.GenerateColorLookups(this);
        }
        //-----------------------------------------
        public void SetColorLookup(int key, ColorLookup value)
        {
            // Recreates the table if it is null; an existing entry under the same key is
            // overwritten.
            if (colorCodes == null)
            {
                colorCodes = new Hashtable();
            }
            colorCodes[key] = value;
        }

        //-----------------------------------------
        public bool IsColorLookupDiscrete()
        {
            // Returns the discrete flag of the first non-null entry in enumeration order, and
            // false for a missing or empty table. A table that mixes both kinds reports whichever
            // entry comes first.
            if (colorCodes == null)
            {
                return false;
            }
            if (colorCodes.Values.Count < 1)
            {
                return false;
            }
            foreach (ColorLookup look in colorCodes.Values)
            {
                if (look == null)
                {
                    continue;
                }
                return look.discrete;
            }
            return false;
        }
        //-----------------------------------------
        public ColorLookup GetColorLookup(int key)
        {
            // Looks up by key, not by range: with a table from GenerateColorTable, key 3 returns
            // the entry covering [3, 4). A missing key gives null, and a value that is not a
            // ColorLookup fails the cast and also gives null.
            try
            {
                ColorLookup lookup = (ColorLookup)colorCodes[key];
                return lookup;
            }
            catch
            {
            }
            return null;
        }
        //-----------------------------------------
        public void RefreshCellColors()
        {
            // Recolors the cells and then posts ColorMatrixChanged, for use after entries were
            // changed through SetColorLookup or ColorCodes.
            UpdateCellColors();
            AdviseListeners(GridMessage.ColorMatrixChanged, null);
        }
        //-----------------------------------------
        public void ResetColorTable()
        {
            // Empties the table and installs a new default generator, which keeps tableGenerator
            // non-null for DrawCell. Cell colors are not updated here.
            colorCodes = new Hashtable();
            tableGenerator = new ColorLookupTableGenerator();
        }
        //-----------------------------------------
        public void GenerateColorTable(int nColorCount)
        {
            // Spreads the colors over the whole hue range, starting at hue 0.
            GenerateColorTable(nColorCount, 0f, 1f);
        }
        //-----------------------------------------
        public void GenerateColorTable(int nColorCount, float startinghue)
        {
            // Spreads the colors over the whole hue range, starting at the given hue.
            GenerateColorTable(nColorCount, startinghue, 1f);
        }

        //-----------------------------------------
        public ColorLookup GetColorLookup(float value)
        {
            // Discrete entries match when the value truncated to int equals discreteValue, so 2.9
            // matches 2 and −0.5 matches 0. Other entries match the half-open range [minimum,
            // maximum). The first match in enumeration order wins, and null means no entry
            // matched.
            foreach (DictionaryEntry entry in ColorCodes)
            {
                if (entry.Value == null) { continue; }
                ColorLookup colorlook = (ColorLookup)entry.Value;
                if (colorlook == null) { continue; }
                if (colorlook.discrete)
                {
                    if ((int)value != colorlook.discreteValue)
                    {
                        continue;
                    }
                    return colorlook;
                }
                // A value of 3.0 falls in [3, 4), not in [2, 3), because the maximum is excluded.
                if ((value < colorlook.minimum) || (value >= colorlook.maximum))
                {
                    continue;
                }
                return colorlook;
            }
            return null;
        }
        //-----------------------------------------
        // builds nColorCount entries with hues spread
        // evenly over the range from the starting hue
        public void GenerateColorTable(int nColorCount, float startinghue, float range)
        {
            // The old table is dropped before the count check, so a count of 0 leaves an empty
            // table and returns before recoloring. Cells then keep their colors until
            // RefreshCellColors runs.
            colorCodes = new Hashtable();
            if (nColorCount == 0) { return; }
            // Hues lie in [0, 1); a starting hue outside that is reset to 0.
            if (startinghue >= 1.0f)
            {
                startinghue = 0f;
            }
            if (startinghue < 0)
            {
                startinghue = 0f;
            }
            // Range is capped at 1, and a negative range is also turned into 1; a range of 0 gives
            // all entries the starting hue.
            if (range >= 1f)
            {
                range = 1f;
            }
            if (range < 0f)
            {
                range = 1f;
            }
            // Example: 4 colors from hue 0.5 over range 1 give interval 0.25 and hues 0.5, 0.75,
            // then 0 after wrapping at 1, then 0.25.
            float interval = (range) / (float)nColorCount;
            float hue = startinghue;
            for (int index = 0; index < nColorCount; index++)
            {
                AdobeColors.AdobeColors.HSL hsl = new AdobeColors.AdobeColors.HSL();
                hsl.H = hue;
                hsl.L = 1.0d;
                hsl.S = 1.0d;

                ColorLookup lookup = new ColorLookup();
                // Entries cover unit ranges [index, index + 1), so value 2.5 takes color 2. Values
                // below 0, or at or above nColorCount, match nothing and paint white.
                lookup.minimum = index;
                lookup.maximum = index + 1;
                lookup.color = AdobeColors.AdobeColors.HSL_to_RGB(hsl);
                lookup.label = index.ToString();
                colorCodes[index] = lookup;
                hue += interval;
                if (hue >= 1.0f)
                {
                    hue = 0f;
                }
            }
            // Existing cells are recolored before listeners hear of the change.
            UpdateCellColors();
            AdviseListeners(GridMessage.ColorMatrixChanged, null);
        }

        #endregion
        //--------------------------------------------------------------------
        #region Selection
        //-----------------------------------------
        ArrayList selection = new ArrayList();
        //-----------------------------------------
        // use this method to get all the currently selected cells
        public ArrayList Selection
        {
            // Builds a new flat list of the cells in all groups, in the order the groups were
            // added, skipping nulls and dropping repeats. Editing the list does not change the
            // selection. Repeats are found with Contains, so the cost grows with the square of the
            // selection size.
            get
            {
                ArrayList cells = new ArrayList();
                for (int createdindex = 0; createdindex < selection.Count; createdindex++)
                {
                    MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                    if (sel == null) { continue; }
                    for (int index = 0; index < sel.Cells.Count; index++)
                    {
                        MatrixCellUI cellUI = (MatrixCellUI)sel.Cells[index];
                        if (cellUI == null) { continue; }
                        if (cells.Contains(cellUI))
                        {
                            continue;
                        }
                        cells.Add(cellUI);
                    }
                }
                return cells;
            }
        }
        //-----------------------------------------
        //  NOTE: this method deselects all cells
        // and sets the selection to the cell using the offset 
        // for example: assume 3 selected cells in different areas,
        // but only one row contains all 3, using
        // shift left will select the cells in that row that are to the left of the selected
        // cells. Position 0 is the left hand column and position MatrixSize.Width - 1
        // is the last column
        // it returns the cell that is at the specified offset
        public MatrixCellUI ShiftSelection(Keys keyDown, bool append)
        {
            MatrixCellUI lastcell = null;
            Point pt = new Point();
            // The offsets are subtracted from the draw position, so Left moves one column left and
            // Down moves one row down; a cell at draw (4, 2) goes to (3, 2) on Left. Any other key
            // gives a zero offset and reselects the same cells.
            if (keyDown == Keys.Left)
            {
                pt = new Point(1, 0);
            }
            else if (keyDown == Keys.Right)
            {
                pt = new Point(-1, 0);
            }
            else if (keyDown == Keys.Down)
            {
                pt = new Point(0, -1);
            }
            else if (keyDown == Keys.Up)
            {
                pt = new Point(0, 1);
            }
            MatrixCellUISelection newsel = new MatrixCellUISelection();
            for (int createdindex = 0; createdindex < selection.Count; createdindex++)
            {
                MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                if (sel == null) { continue; }
                foreach(MatrixCellUI cursorcell in sel.Cells)
                {
                    MatrixCellUI newCursorCell = GetCellByDraw(cursorcell.DrawColumn - pt.X, cursorcell.DrawRow - pt.Y);
                    // If any cell would leave the displayed grid, the whole shift is abandoned: it
                    // returns null and leaves the selection untouched.
                    if (newCursorCell == null) { return null; }
                    lastcell = newCursorCell ;
                    newsel.AddCell(newCursorCell);
                    // With append the original cell joins the new group too, which grows the
                    // selection instead of moving it.
                    if (append)
                    {
                        newsel.AddCell(cursorcell);
                    }
                }
            }
            // An empty selection leaves nothing to shift.
            if (newsel.Cells.Count == 0)
            {
                return null;
            }
            // The old cells are marked for repaint before the selection is replaced by this single
            // group.
            InvalidateSelection();
            ClearSelection();
            selection.Add(newsel);
            foreach (MatrixCellUI cell in newsel.Cells)
            {
                // The new cells are flagged Selected and marked for repaint before listeners are
                // told.
                cell.Selected = true;
                InvalidateCell(cell);
            }
            AdviseListeners(GridMessage.SelectionChanged, null);
            AdviseListeners(GridMessage.SelectionShifted, null);
            // Returns the last moved cell in iteration order; for a single selected cell that is
            // its new position.
            return lastcell;
        }

        //-----------------------------------------
        // returns the screen coordinates of all the selection rectangles
        List<Rectangle> GetSelectionRects()
        {
            // One rectangle per selection group, taken from each group's LayoutRect, in the order
            // the groups were added.
            List<Rectangle> rects = new List<Rectangle>();
            for (int createdindex = 0; createdindex < selection.Count; createdindex++)
            {
                MatrixCellUISelection area = (MatrixCellUISelection)selection[createdindex];
                if (area == null) { continue; }
                rects.Add(area.LayoutRect);
            }
            return rects;
        }
        //-----------------------------------------
        // returns the lastselected cell
        public MatrixCellUI GetCurrentSelection()
        {
            // Takes the most recently added group and returns its first cell, or null when the
            // selection or that group is empty. After selecting A and then Ctrl-selecting B it
            // returns B.
            MatrixCellUI current = null;
            if (selection.Count == 0)
            {
                return current;
            }
            MatrixCellUISelection area = (MatrixCellUISelection)selection[selection.Count - 1];
            if (area == null) { return current; }
            if (area.Cells.Count == 0) { return current; }          
            current = (MatrixCellUI)area.Cells[0];
            return current;
        }
        //-----------------------------------------
        protected MatrixCellUI selectionanchor = null;
        public MatrixCellUI SelectionAnchor
        {            
            get { return selectionanchor;}
            // Setting the anchor, including to null, marks the old drag cells for repaint and
            // empties the drag list, so each drag starts clean.
            set
            {
                selectionanchor = value;
                InvalidateDragSelection();
                dragselection.Clear();
            }
        }
        /// <summary>
        /// Cells inside the current drag rectangle. They are only drawn highlighted until
        /// CommitDragSelection adds them to the selection, and the property returns this live list.
        /// </summary>
        ArrayList dragselection = new ArrayList();
        public ArrayList DragSelection
        {
            get
            {
                return dragselection;
            }
        }
        //-----------------------------------------
        public ArrayList GetCellsByTag(object Tag, MatrixCell.TagNumber tagnumber)
        {
            // Matches by reference equality on object, so two separately boxed equal numbers do
            // not match, and a null Tag returns an empty list. Cells come out in matrix order,
            // including those hidden by the ordered lists.
            ArrayList cellList = new ArrayList();
            if (Tag == null)
            {
                return cellList;
            }
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI == null) { continue; }
                    if (cellUI.Cell == null) { continue; }
                    switch (tagnumber)
                    {
                        case MatrixCell.TagNumber.Tag1:
                            if (cellUI.Cell.Tag == Tag)
                            {
                                cellList.Add(cellUI);
                            }
                            break;
                        case MatrixCell.TagNumber.Tag2:
                            if (cellUI.Cell.Tag2 == Tag)
                            {
                                cellList.Add(cellUI);
                            }
                            break;
                        case MatrixCell.TagNumber.Tag3:
                            if (cellUI.Cell.Tag3 == Tag)
                            {
                                cellList.Add(cellUI);
                            }
                            break;
                    }
                }
            }
            return cellList;
        }

        //-----------------------------------------
        // returns true if cell is deselected
        public bool DeselectCell(MatrixCellUI cell)
        {
            // Removes the cell from all groups holding it and then drops the groups left empty;
            // returns true if any group held it.
            bool anyDeselected = false;
            for (int createdindex = 0; createdindex < selection.Count; createdindex++)
            {
                MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                if (sel == null) { continue; }
                if (sel.RemoveCell(cell))
                {
                    anyDeselected = true;
                }
            }
            PurgeSelectionList();
            return anyDeselected;
        }

        //-----------------------------------------
        void PurgeSelectionList()
        {
            // Restarts the scan after each removal because removing an item shifts the later ones.
            // Groups sized 0, 2, 0 take three passes: two that remove a group and one that
            // confirms none is left.
            bool outerdone = false;
            while (!outerdone)
            {
                outerdone = true;
                for (int createdindex = 0; createdindex < selection.Count; createdindex++)
                {
                    MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                    if (sel == null) { continue; }
                    if (sel.Cells.Count == 0)
                    {
                        selection.Remove(sel);
                        outerdone = false;
                        break;
                    }
                }
            }
        }
        //-----------------------------------------
        public void SelectCells(ArrayList cells)
        {
            // Takes MatrixCell data objects and finds their wrappers through the reverse lookup,
            // skipping null or unknown entries. All found cells go into one new group added to the
            // existing selection, with no repaint marking and no message.
            MatrixCellUISelection sel = new MatrixCellUISelection();
            for (int index = 0; index < cells.Count; index++)
            {
                MatrixCell cell = (MatrixCell)cells[index];
                if (cell == null)
                {
                    continue;
                }
                MatrixCellUI cellui = (MatrixCellUI)hashCellLookup[cell];
                if (cellui == null)
                {
                    continue;
                }
                sel.AddCell(cellui);
            }
            if (sel.Cells.Count > 0)
            {
                selection.Add(sel);
            }
        }
        //-----------------------------------------
        // returns true if the cell is in the grid                
        public bool SelectCell(MatrixCell cell)
        {
            // Returns false for null, or for a cell never passed to SetCell. Otherwise it marks
            // the cell for repaint and adds a one-cell group unless the cell is already selected.
            // No message is posted.
            if (cell == null)
            {
                return false;
            }
            MatrixCellUI cellui = hashCellLookup[cell] as MatrixCellUI;
            if (cellui == null)
            {
                return false;
            }
            InvalidateCell(cellui);
            if (!Selection.Contains(cellui))
            {
                MatrixCellUISelection sel = new MatrixCellUISelection(cellui);
                selection.Add(sel);
            }
            return true;
        }
        //-----------------------------------------
        // Returns the number of matching cells
        public int SelectCellsByTag(object Tag, MatrixCell.TagNumber tagnumber)
        {
            // find all cells with this Tag
            ArrayList cellList = GetCellsByTag(Tag, tagnumber);
            if (cellList == null)
            {
                return 0;
            }
            for (int index = 0; index < cellList.Count; index++)
            {
                MatrixCellUI cellUI = (MatrixCellUI)cellList[index];
                if (cellUI == null) { continue; }
                InvalidateCell(cellUI);
                // Each match gets its own group added to the current selection. Listeners receive
                // CellSelected and SelectionChanged for each match, so three matches post six
                // messages. The returned count includes cells that were already selected.
                MatrixCellUISelection sel = new MatrixCellUISelection(cellUI);
                selection.Add(sel);
                AdviseListeners(GridMessage.CellSelected, cellUI);
                AdviseListeners(GridMessage.SelectionChanged, null);
            }
            return cellList.Count;
        }
        //-----------------------------------------
        public void Select(MatrixCellUI cell, bool ctrldown)
        {
            // A plain click sends ClearMultiGridSelection to listeners, clears this selection and
            // then selects the cell. A Ctrl click toggles: a cell that is already selected is
            // removed from all groups.
            if (cell == null)
            {
                return;
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            // The ClearMultiGridSelection message goes out before this grid clears its own
            // selection.
            if (!ctrldown)
            {
                ClearSelection();
            }
            InvalidateCell(cell);
            if (!Selection.Contains(cell))
            {
                MatrixCellUISelection sel = new MatrixCellUISelection(cell);
                selection.Add(sel);
            }
            else if (ctrldown)
            {
                DeselectCell(cell);
            }
            // CellSelected is posted in both toggle branches, including when the cell was just
            // deselected.
            AdviseListeners(GridMessage.CellSelected, cell);
            AdviseListeners(GridMessage.SelectionChanged, null);
        }

        //-----------------------------------------
        // returns true if cell is contained in the grid
        public bool ContainsCell(MatrixCell cell)
        {
            // Scans the grid for the same MatrixCell reference; GetCellUI answers a similar
            // question through the reverse lookup instead.
            if (cell == null)
            {
                return false;
            }
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI == null) { continue; }
                    if (cellUI.Cell == cell)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //-----------------------------------------
        public MatrixCellUI GetCellUI(MatrixCell cell)
        {
            if (cell == null)
            {
                return null;
            }
            MatrixCellUI cellui = hashCellLookup[cell] as MatrixCellUI;
            return cellui;
        }

        //-----------------------------------------
        public bool SelectRows(List<int> rows, bool ctrldown)
        {
            // Rows are taken as the matrix indexes given, while columns come from the display
            // list, so hidden columns are left out but hidden rows are not.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            // With no array, the selection has already been cleared and false is returned.
            if (matrixarray == null)
            {
                return false;
            }
            try
            {
                MatrixCellUISelection sel = new MatrixCellUISelection();
                List<int> dcolumns = DrawColumnList;
                foreach (int col in dcolumns)
                {
                    foreach (int row in rows)
                    {
                        // An out-of-range row throws here and the catch returns false. By then the
                        // earlier CellSelected messages have gone out, but no group has been
                        // added.
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if (cellUI == null)
                        {
                            continue;
                        }
                        sel.AddCell(cellUI);
                        AdviseListeners(GridMessage.CellSelected, cellUI);
                    }
                }
                if (sel.Cells.Count > 0)
                {
                    selection.Add(sel);
                }
                AdviseListeners(GridMessage.SelectionChanged, null);
                // SelectionChanged is posted first, then the header message.
                AdviseListeners(GridMessage.HeaderRowSelected, null);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //-----------------------------------------
        public bool SelectRow(int row, bool ctrldown)
        {
            // Same order as SelectRows for a plain click: clear, then post
            // ClearMultiGridSelection.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            if (matrixarray == null)
            {
                return false;
            }
            try
            {
                MatrixCellUISelection sel = new MatrixCellUISelection();
                List<MatrixCellUI> alreadySelected = new List<MatrixCellUI>();
                List<int> dcolumns = DrawColumnList;
                foreach (int col in dcolumns)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI == null)
                    {
                        continue;
                    }
                    sel.AddCell(cellUI);
                    // CellSelected goes out for each cell as it is gathered, even when the row
                    // then toggles off.
                    AdviseListeners(GridMessage.CellSelected, cellUI);
                    // if the row is already selected, we are toggling it
                    if (ctrldown)
                    {
                        // otherwise if we are holding down the control key, and this cell is already selected
                        if (Selection.Contains(cellUI))
                        {
                            alreadySelected.Add(cellUI);
                        }
                    }
                }
                // if we have added as many cells as there are columns
                // then the row is already selected, so toggle it
                if (alreadySelected.Count == dcolumns.Count)
                {
                    // Example: with five displayed columns and all five cells already selected, a
                    // Ctrl click deselects them, while four of five adds a new group for all five.
                    // A null slot in the row keeps the count short, so such a row never toggles
                    // off.
                    foreach (MatrixCellUI item in alreadySelected)
                    {
                        DeselectCell(item);
                    }
                }
                else
                {
                    if (sel.Cells.Count > 0)
                    {
                        selection.Add(sel);
                    }
                }
                AdviseListeners(GridMessage.SelectionChanged, null);
                AdviseListeners(GridMessage.HeaderRowSelected, null);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //-----------------------------------------
        public void SelectAll()
        {
            // Clears unconditionally, posts ClearMultiGridSelection, and puts all displayed cells
            // into one group. An exception is swallowed, and whatever was gathered so far is not
            // applied.
            ClearSelection();
            AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            try
            {
                MatrixCellUISelection sel = new MatrixCellUISelection();
                List<int> dcolumns = DrawColumnList;
                List<int> drows = DrawRowList;
                foreach (int col in dcolumns)
                {
                    foreach (int row in drows)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if (cellUI == null)
                        {
                            continue;
                        }
                        sel.AddCell(cellUI);
                        AdviseListeners(GridMessage.CellSelected, cellUI);
                    }
                }
                if (sel.Cells.Count > 0)
                {
                    selection.Add(sel);
                }

                AdviseListeners(GridMessage.SelectionChanged, null);
                // Ends with HeaderColumnSelected, the same header message that column selection
                // posts.
                AdviseListeners(GridMessage.HeaderColumnSelected, null);
            }
            catch
            {
            }
        }
        //-----------------------------------------
        public bool SelectColumns(List<int> columns, bool ctrldown)
        {
            // Mirror of SelectRows: columns are taken as the matrix indexes given, rows come from
            // the display list, and cells are gathered row by row.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            if (matrixarray == null)
            {
                return false;
            }
            try
            {
                MatrixCellUISelection sel = new MatrixCellUISelection();
                List<int> drows = DrawRowList;
                foreach (int row in drows)
                {
                    foreach (int col in columns)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if (cellUI == null)
                        {
                            continue;
                        }
                        sel.AddCell(cellUI);
                        AdviseListeners(GridMessage.CellSelected, cellUI);
                    }
                }
                if (sel.Cells.Count > 0)
                {
                    selection.Add(sel);
                }

                AdviseListeners(GridMessage.SelectionChanged, null);
                AdviseListeners(GridMessage.HeaderColumnSelected, null);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //-----------------------------------------
        public bool SelectColumn(int column, bool ctrldown)
        {
            // Mirror of SelectRow: with Ctrl, a column whose displayed cells are all selected is
            // toggled off; otherwise a new group is added.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            if (matrixarray == null)
            {
                return false;
            }
            try
            {
                MatrixCellUISelection sel = new MatrixCellUISelection();
                List<int> drows = DrawRowList;
                List<MatrixCellUI> alreadySelected = new List<MatrixCellUI>();
                foreach (int row in drows)
                {
                    // A column index outside the array throws here, and the catch returns false.
                    MatrixCellUI cellUI = matrixarray[column][row][selectedmatrixdepth];
                    if (cellUI == null)
                    {
                        continue;
                    }
                    sel.AddCell(cellUI);
                    AdviseListeners(GridMessage.CellSelected, cellUI);
                    // if the column is already selected, we are toggling it
                    if (ctrldown)
                    {
                        // otherwise if we are holding down the control key
                        // and this cell is already selected
                        if (Selection.Contains(cellUI))
                        {
                            alreadySelected.Add(cellUI);
                        }
                    }
                }

                // if we have added as many cells as there are rows
                // then the column is already selected, so toggle it
                if (alreadySelected.Count == drows.Count)
                {
                    foreach (MatrixCellUI item in alreadySelected)
                    {
                        DeselectCell(item);
                    }
                }
                else
                {
                    if (sel.Cells.Count > 0)
                    {
                        selection.Add(sel);
                    }

                }
                AdviseListeners(GridMessage.SelectionChanged, null);
                AdviseListeners(GridMessage.HeaderColumnSelected, null);
            }
            catch
            {
                return false;
            }
            return true;
        }
        //-----------------------------------------
        public List<int> GetColumnRange(int startColumn, int endColumn)
        {
            // Converts both ends to display positions, orders them, and returns the matrix indexes
            // displayed between them, inclusive. With display list 4, 0, 2, 7, GetColumnRange(2,
            // 4) finds positions 2 and 0 and returns 4, 0, 2. If either end is not displayed, its
            // position is −1 and the result is empty.
            List<int> columns = new List<int>();
            int start = GetDrawColumnIndex(startColumn);
            int end = GetDrawColumnIndex(endColumn);
            if (start > end)
            {
                int swap = start;
                start = end;
                end = swap;
            }
            List<int> variableColumns = DrawColumnList;
            bool started = false;
            for (int index = 0; index < variableColumns.Count;index++)
            {
                int item = variableColumns[index];
                if (start == index)
                {
                    started = true;
                }
                if (started)
                {
                    columns.Add(item);
                }
                if (end == index)
                {
                    started = false;
                }
            }
            return columns;
        }
        //-----------------------------------------
        public List<int> GetRowRange(int startRow, int endRow)
        {
            // Same walk as GetColumnRange, over the row display list.
            List<int> rows = new List<int>();
            int start = GetDrawRowIndex(startRow);
            int end = GetDrawRowIndex(endRow);
            if (start > end)
            {
                int swap = start;
                start = end;
                end = swap;
            }
            List<int> variableRows = DrawRowList;
            bool started = false;
            for (int index = 0; index < variableRows.Count; index++)
            {
                int item = variableRows[index];
                if (start == index)
                {
                    started = true;
                }
                if (started)
                {
                    rows.Add(item);
                }
                if (end == index)
                {
                    started = false;
                }
            }
            return rows;
        }
        //-----------------------------------------
        public void ClearSelection(bool bAdvise)
        {
            // Clears, and only when asked posts SelectionChanged; the parameterless overload posts
            // only the per-cell CellDeselected messages.
            ClearSelection();
            if (bAdvise)
            {
                AdviseListeners(GridMessage.SelectionChanged, null);
            }
        }
        //-----------------------------------------
        public void ClearSelection()
        {
            // Cells are marked for repaint before their flags are reset, so the next draw removes
            // the highlight. A cell held by two groups gets two CellDeselected messages.
            InvalidateSelection();
            for (int createdindex = 0; createdindex < selection.Count; createdindex++)
            {
                MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                if (sel == null) { continue; }
                for (int index = 0; index < sel.Cells.Count; index++)
                {
                    MatrixCellUI cellUI = (MatrixCellUI)sel.Cells[index];
                    if (cellUI == null) { continue; }
                    cellUI.Selected = false;
                    AdviseListeners(GridMessage.CellDeselected, cellUI);
                }
            }
            selection.Clear();
        }
        //-----------------------------------------
        private void InvalidateSelection()
        {
            for (int createdindex = 0; createdindex < selection.Count; createdindex++)
            {
                MatrixCellUISelection sel = (MatrixCellUISelection)selection[createdindex];
                if (sel == null) { continue; }
                for (int index = 0; index < sel.Cells.Count; index++)
                {
                    MatrixCellUI cellUI = (MatrixCellUI)sel.Cells[index];
                    if (cellUI == null) { continue; }
                    InvalidateCell(cellUI);
                }
            }
        }

        //-----------------------------------------
        private void InvalidateDragSelection()
        {
            for (int index = 0; index < dragselection.Count; index++)
            {
                MatrixCellUI cellUI = (MatrixCellUI)dragselection[index];
                if (cellUI == null) { continue; }
                InvalidateCell(cellUI);
            }
        }
        //-----------------------------------------
        public void CommitDragSelection(bool ctrldown)
        {
            // Turns the drag rectangle into a selection group: without Ctrl it replaces the
            // selection, and with Ctrl it adds to it.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            MatrixCellUISelection sel = new MatrixCellUISelection();
            for (int index = 0; index < dragselection.Count; index++)
            {
                MatrixCellUI cellUI = (MatrixCellUI)dragselection[index];

                if (cellUI == null) { continue; }
                if (!ctrldown)
                {
                    sel.AddCell(cellUI);
                }
                else
                {
                    sel.AddCell(cellUI);
                }
            }
            // The group is built before the anchor is reset, because resetting empties the drag
            // list.
            if (sel.Cells.Count > 0)
            {
                selection.Add(sel);
            }
            // Ends the drag: the anchor goes to null, and its setter marks the drag cells for
            // repaint and empties the list.
            SelectionAnchor = null;
            AdviseListeners(GridMessage.SelectionChanged, null);
        }

        //-----------------------------------------
        // select a range of cells between the
        // initial drag start position and this cell
        public void DragSelectRange(MatrixCellUI cell, bool ctrldown)
        {
            // Does nothing until SelectionAnchor has been set.
            if (cell == null)
            {
                return;
            }
            if (SelectionAnchor == null)
            {
                return;
            }
            // Without Ctrl, the committed selection is cleared on every drag step, not only at the
            // start.
            if (!ctrldown)
            {
                ClearSelection();
            }
            if (!ctrldown)
            {
                AdviseListeners(GridMessage.ClearMultiGridSelection, this);
            }
            int anchorcolumn;
            int anchorrow;
            // Both corners are turned into display positions, so the rectangle follows the
            // on-screen order.
            anchorcolumn = GetDrawColumnIndex(SelectionAnchor.Column);
            anchorrow = GetDrawRowIndex(SelectionAnchor.Row);

            int mycolumn;
            int myrow;
            mycolumn = GetDrawColumnIndex(cell.Column);
            myrow = GetDrawRowIndex(cell.Row);

            // Example: an anchor at display column 2, row 5 and a cell at column 4, row 1 give
            // columns 2 to 4 and rows 1 to 5, which is 15 cells.
            int cellleft = Math.Min(mycolumn, anchorcolumn);
            int cellright = Math.Max(mycolumn, anchorcolumn);

            int celltop = Math.Min(myrow, anchorrow);
            int cellbottom = Math.Max(myrow, anchorrow);

            // The previous drag cells are copied before the list is cleared, so cells still inside
            // the rectangle can be recognized.
            ArrayList oldselectionlist = new ArrayList();
            for (int index = 0; index < dragselection.Count; index++)
            {
                MatrixCellUI oldcell = (MatrixCellUI)dragselection[index];
                if (oldcell == null) { continue; }
                oldselectionlist.Add(oldcell);
            }
            InvalidateDragSelection();
            dragselection.Clear();
            try
            {
                List<int> dcolumns = DrawColumnList;
                List<int> drows = DrawRowList;
                for (int col = cellleft; col <= cellright; col++)
                {
                    // A corner outside the display lists has position −1. Indexing with it throws,
                    // the catch swallows the exception, and the drag list stays empty for this
                    // step.
                    int matrixcol = dcolumns[col];
                    for (int row = celltop; row <= cellbottom; row++)
                    {
                        int matrixrow = drows[row];
                        MatrixCellUI testcell = matrixarray[matrixcol][matrixrow][selectedmatrixdepth];
                        if (testcell == null)
                        {
                            continue;
                        }
                        bool oldSelectFound = false;
                        for (int oldselIndex = 0; oldselIndex < oldselectionlist.Count; oldselIndex++)
                        {
                            MatrixCellUI oldselection = (MatrixCellUI)oldselectionlist[oldselIndex];
                            if (oldselection == testcell)
                            {
                                oldSelectFound = true;
                                // A cell that was already highlighted is kept, and its Invalidated
                                // flag, set just above, is cleared so it is not repainted. Cells
                                // that left the rectangle stay flagged and repaint without the
                                // highlight, and newly covered cells are flagged through
                                // DragSelect.
                                testcell.Invalidated = false;
                                dragselection.Add(testcell);
                            }
                        }
                        if (!oldSelectFound)
                        {
                            DragSelect(testcell, ctrldown);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        //-----------------------------------------
        private void DragSelect(MatrixCellUI cell, bool ctrldown)
        {
            // Marks the cell for repaint and adds it to the drag list; the real selection is not
            // changed.
            InvalidateCell(cell); 
            dragselection.Add(cell);
        }
        //-----------------------------------------
        public bool IsDragSelected(MatrixCellUI cell)
        {
            // Linear search of the drag list; the draw passes call it for each repainted cell.
            if (dragselection.Contains(cell))
            {
                return true;
            }
            return false;
        }
        #endregion
        //--------------------------------------------------------------------
        #region GraphicsDisplay

        //-----------------------------------------
        Color gridlinescolor = Color.Black;
        /// <summary>
        /// Read by the shape mode for plain cell borders and by the selection and highlight insets;
        /// the text mode draws grid lines regardless of this value.
        /// </summary>
        bool drawgridLines = true;
        //-----------------------------------------
        public Size CalculateSize()
        {
            // Pixel size of the displayed cells only: 12 displayed columns of 15-pixel cells give
            // 180 pixels of width.
            List<int> dcolumns = DrawColumnList;
            List<int> drows = DrawRowList;
            return new Size(dcolumns.Count * cellSize.Width, drows.Count * cellSize.Height);
        }
        //-----------------------------------------
        public MatrixCellUI HitTest(Point pt)
        {
            // Tests each cell's LayoutRect, which this class sets only while painting that cell,
            // and returns the first match in display order.
            if (matrixarray == null)
            {
                return null;
            }
            Point point = new Point(pt.X, pt.Y);
            List<int> dcolumns = DrawColumnList;
            List<int> drows = DrawRowList;
            foreach (int col in dcolumns)
            {
                foreach (int row in drows)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI == null) { continue; }
                    if (cellUI.LayoutRect.Contains(point))
                    {
                        return cellUI;
                    }
                }
            }
            return null;
        }
        //-----------------------------------------
        public void InvalidateAllCells()
        {
            // Marks all filled cells for repaint; the pixels change only at the next DrawGrid.
            if (matrixarray == null)
            {
                return;
            }
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI != null)
                    {
                        InvalidateCell(cellUI);
                    }
                }
            }
        }
        //-----------------------------------------
        public void InvalidateCellsByColumn(int column)
        {
            if (matrixarray == null)
            {
                return;
            }
            // Columns past the end return early; a negative column throws inside the try and is
            // swallowed.
            if (column > (MatrixSize.Width -1))
            {
                return;
            }
            try
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[column][row][selectedmatrixdepth];
                    if (cellUI != null)
                    {
                        InvalidateCell(cellUI);
                    }
                }
            }
            catch { }
        }
        //-----------------------------------------
        // invalidates any cells that would intersect with the
        // clip rect
        public void InvalidateCells(Rectangle clip)
        {
            // The clip grows by two cells on each side, and a cell is marked when its rendered
            // top-left corner falls inside. With 10-pixel cells, clip (100, 100, 50, 50) becomes
            // (80, 80, 90, 90).
            if (matrixarray == null) { return; }
            // inflate the visible area by the cell size to make
            // sure we dont miss any cells
            clip.Inflate(cellSize.Width * 2, cellSize.Height * 2);
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI != null)
                    {
                        // if the cell is in the clip area
                        // invalidate it
                        if (clip.Contains(cellUI.RenderedRect.Location))
                        {
                            InvalidateCell(cellUI);
                        }
                    }
                }
            }
        }
        //-----------------------------------------
        public void DrawHeaderColumns(Graphics gc)
        {
            if (gc == null)
            {
                return;
            }
            if (matrixarray == null)
            {
                return;
            }
        }
        //-----------------------------------------
        public Color GridLineColor
        {
            get
            {
                return gridlinescolor;
            }
            set
            {
                gridlinescolor = value;
                // The style setters mark all cells for repaint, so the next draw applies the new
                // style everywhere.
                InvalidateAllCells();
            }
        }
        //-----------------------------------------
        public bool DrawGridLines
        {
            get
            {
                return drawgridLines;
            }
            set
            {
                drawgridLines = value;
                InvalidateAllCells();
            }
        }
        /// <summary>
        /// Painted behind circles, diamonds and color stripes. The grid does not dispose it
        /// anywhere, so a brush assigned here stays owned by the caller.
        /// </summary>
        Brush backgroundBrush = Brushes.LightGray;
        //-----------------------------------------
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                backgroundBrush = value;
                InvalidateAllCells();
            }
        }
        /// <summary>
        /// Border and translucent fill color for selected cells in both modes.
        /// </summary>
        Color selectbordercolor = Color.White;
        //-----------------------------------------
        public Color SelectBorderColor
        {
            get { return selectbordercolor; }
            set
            {
                selectbordercolor = value;
                InvalidateAllCells();
            }
        }
        /// <summary>
        /// Used in shape mode instead of the first selection color for cells whose SelectionBorder
        /// is above zero.
        /// </summary>
        Color selectbordercolor2 = Color.FromArgb(255, 0, 0, 255);
        //-----------------------------------------
        public Color SelectBorderColor2
        {
            get { return selectbordercolor2; }
            set
            {
                selectbordercolor2 = value;
                InvalidateAllCells();
            }
        }
        //-----------------------------------------
        public Bitmap GetBitmap(bool bHideSelection)
        {
            // One extra pixel each way makes room for the right and bottom edges, which
            // DrawRectangle places one pixel past a cell's width; 20 columns of 10-pixel cells
            // give a 201-pixel-wide bitmap. The sizes come from the display lists.
            Rectangle extents = new Rectangle(0, 0, ((cellSize.Width * orderedColumnList.Count) + 1), ((cellSize.Height * orderedRowList.Count) + 1));
            Bitmap bm = new Bitmap(extents.Width, extents.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics tmpgc = Graphics.FromImage(bm);
            // All cells are marked so the whole grid is painted. Painting clears the flags, so an
            // on-screen DrawGrid afterwards repaints only cells marked later.
            InvalidateAllCells();
            // Selection drawing is switched off for this render when asked, and set back to true
            // afterwards.
            bDrawSelection = !bHideSelection;
            DrawGrid(tmpgc);
            bDrawSelection = true;
            return bm;
        }

        bool bDrawSelection = true;
        /// <summary>
        /// When false, both modes skip the selection fill and border; the drag highlight is drawn
        /// either way.
        /// </summary>
        public bool DrawSelection
        {
            get { return bDrawSelection; }
            set { bDrawSelection = value; }
        }

        //-----------------------------------------
        // returns a list of integers that
        // tell us the ordering of the columns and
        // specifies what columns to ignore
        public List<int> DrawColumnList
        {
            // Live list mapping display position to matrix column. UpdateOrderedLists swaps in a
            // new list, so a reference taken earlier keeps the old order.
            get { return orderedColumnList; }
        }

        //-----------------------------------------
        // returns a list of integers that
        // tell us the ordering of the rowss and
        // specifies what rows to ignore
        public List<int> DrawRowList
        {
            get { return orderedRowList; }
        }

        /// <summary>
        /// The index is the display position and the value is the matrix index; UpdateOrderedLists
        /// rebuilds both lists.
        /// </summary>
        List<int> orderedColumnList = new List<int>();
        List<int> orderedRowList = new List<int>();
        //-----------------------------------------
        public void UpdateOrderedLists()
        {
            // Copies the ordered lists when enabled and otherwise lists 0 to size − 1, so the
            // display lists never share storage with OrderedRows or OrderedCols.
            orderedColumnList = new List<int>();
            if (useOrderedCols)
            {
                for (int tmp = 0; tmp < orderedCols.Count; tmp++)
                {
                    orderedColumnList.Add(orderedCols[tmp]);
                }
            }
            else
            {
                for (int tmp = 0; tmp < MatrixSize.Width; tmp++)
                {
                    orderedColumnList.Add(tmp);
                }
            }
            orderedRowList = new List<int>();
            if (useOrderedRows)
            {
                for (int tmp = 0; tmp < orderedRows.Count; tmp++)
                {
                    orderedRowList.Add(orderedRows[tmp]);
                }
            }
            else
            {
                for (int tmp = 0; tmp < MatrixSize.Height; tmp++)
                {
                    orderedRowList.Add(tmp);
                }
            }
            // update all the draw indexes
            for (int col = 0; col < MatrixSize.Width; col++)
            {
                for (int row = 0; row < MatrixSize.Height; row++)
                {
                    MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                    if (cellUI == null) { continue; }
                    // Each cell caches its display position, −1 when hidden; SetCell computes the
                    // same values for new cells.
                    cellUI.DrawColumn = GetDrawColumnIndex(col);
                    cellUI.DrawRow = GetDrawRowIndex(row);
                }
            }
            // Display positions may have moved, so all cells are marked for repaint.
            InvalidateAllCells();
        }

        //-----------------------------------------
        // returns the ACTUAL matrix cell
        // for the specifed coordinates on the displayed matrix
        private MatrixCellUI GetCellByDraw(int col, int row)
        {
            // Out-of-range display positions, including negative ones, return null through the
            // catch; ShiftSelection relies on this to stop at the grid edges.
            try
            {
                int itemcol = DrawColumnList[col];
                int itemrow = DrawRowList[row];
                MatrixCellUI cell = matrixarray[itemcol][itemrow][selectedmatrixdepth];
                return cell;
            }
            catch
            {
            }
            return null;
        }
        //-----------------------------------------
        // get the draw index of the specified column 
        // in the full matrix array
        private int GetDrawColumnIndex(int column)
        {
            // Linear search that returns the first display position showing the column, or −1.
            // With the list 4, 0, 2, column 2 gives 2 and column 3 gives −1.
            List<int> dcolumns = DrawColumnList;
            for (int index = 0; index < dcolumns.Count; index++)
            {
                if (column == dcolumns[index])
                {
                    return index;
                }
            }
            return -1;
        }

        //-----------------------------------------
        // get the draw index of the specified row 
        // in the full matrix array
        private int GetDrawRowIndex(int row)
        {
            // Row counterpart of GetDrawColumnIndex.
            List<int> drows = DrawRowList;
            for (int index = 0; index < drows.Count; index++)
            {
                if (row == drows[index])
                {
                    return index;
                }
            }
            return -1;
        }

        //-----------------------------------------
        public void DrawCellSelection(Graphics gc, MatrixCellUI cellUI, Brush brushSelection, Pen penOutset, Pen penInset, bool drawBorder, bool drawFill)
        {
            // Unselected cells, and renders with DrawSelection off, draw nothing.
            if (!cellUI.Selected)
            {
                return;
            }
            if (!bDrawSelection)
            {
                return;
            }
            Rectangle selectionRect = cellUI.RenderedRect;
            Rectangle fillRect = new Rectangle(selectionRect.Left, cellUI.RenderedRect.Top, cellUI.RenderedRect.Width, cellUI.RenderedRect.Height);
            // Fill and border are requested in separate calls, so borders can be drawn after all
            // the fills.
            if (drawFill)
            {
                gc.FillRectangle(brushSelection, fillRect);
            }
            // With text shown or grid lines on, the border sits on the cell rectangle. Otherwise
            // it is inset by one pixel and drawn only for cells at least 6 pixels wide; a 10-pixel
            // cell at (x, y) gets a border at (x + 1, y + 1, 8, 8).
            if (showCellText)
            {
                if (drawBorder)
                {
                    RectangleF outsetRect = new RectangleF(selectionRect.Left, cellUI.RenderedRect.Top, cellUI.RenderedRect.Width, cellUI.RenderedRect.Height);
                    gc.DrawRectangle(penOutset, outsetRect.Left,outsetRect.Top, outsetRect.Width, outsetRect.Height);
                    return   ;
                }
            }
            if (drawgridLines)
            {
                if (drawBorder)
                {
                    RectangleF outsetRect = new RectangleF(selectionRect.Left, cellUI.RenderedRect.Top, cellUI.RenderedRect.Width, cellUI.RenderedRect.Height);
                    
                    gc.DrawRectangle(penOutset, outsetRect.Left, outsetRect.Top, outsetRect.Width, outsetRect.Height);
                    return;
                }
            }
            if (drawBorder)
            {
                if (selectionRect.Width >= 6)
                {
                    RectangleF outsetRect = new RectangleF(selectionRect.Left + 1f, cellUI.RenderedRect.Top + 1f, cellUI.RenderedRect.Width - 2f, cellUI.RenderedRect.Height - 2f);
                    gc.DrawRectangle(penOutset, outsetRect.Left, outsetRect.Top, outsetRect.Width, outsetRect.Height);
                }
            }

        }

        //-----------------------------------------
        private void DrawGridWithCellText(Graphics gc)
        {
            // Each flagged cell is drawn as a color swatch in the top-left third, the value or its
            // label centered to its right, and the cell label across the lower two thirds. For a
            // 60×60 cell the swatch is 20×20, the value box is (20, 0, 40, 20) and the label box
            // is (2, 22, 56, 38) relative to the cell.
            if (gc == null)
            {
                return;
            }
            if (matrixarray == null)
            {
                return;
            }
            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Fonts are refit only after CalculateCellSize has flagged a size change. The sizes
            // are passed by reference for FontFitter to update, and a failed label fit falls back
            // to 3 points.
            if (updateCellTextSize)
            {
                FontFitter.FitFont(gc, "MS Reference San Serif", new Rectangle(0, 0, (cellSize.Width / 3) * 2, (cellSize.Height / 3) * 2), "000.00", 12f, 5f, ref cellTextNumberFontSize, false);
                if (!FontFitter.FitFont(gc, "MS Reference San Serif", new Rectangle(0, 0, cellSize.Width + 10, cellSize.Height - (cellSize.Height / 10)), cellTextFitString, 12f, 3f, ref cellTextFontSize, false))
                {
                    cellTextFontSize = 3f;
                }
                updateCellTextSize = false;
            }
            // Fonts, pens and brushes are created on each call and disposed at the end, after the
            // catch.
            Font cellTextNumberFont = new Font("MS Reference San Serif", cellTextNumberFontSize);
            Font cellTextFont = new Font("MS Reference San Serif", cellTextFontSize);
            Brush brushSelection = new SolidBrush(Color.FromArgb(64, selectbordercolor));
            Pen penSelection = new Pen(selectbordercolor);
            penSelection.Width = 0f;
            Pen penSilver = new Pen(Color.Silver);
            Pen penBlack = new Pen(Color.Black);
            Pen penGridline = new Pen(gridlinescolor);
            Pen penCheck = new Pen(Color.FromArgb(0xff, 0x00, 0xff, 0x00));
            Pen penCrossOut = null;
            if (tableGenerator != null)
            {
                // The cross color is the second of 50 steps from the invalid color toward white, 4
                // percent of the way.
                Color[] highblend = BlendColors(tableGenerator.InvalidColor, Color.White, 50);
                Color crosscolor = highblend[1];
                penCrossOut = new Pen(crosscolor, 2f);
            }
            else
            {
                penCrossOut = new Pen(Color.Black, 2f);
            }
            try
            {
                Size cellsize = new Size(cellSize.Width, cellSize.Height);
                int x = 0;
                int y = 0;
                int drawCol = 0;
                int drawRow = 0;
                List<int> dcolumns = DrawColumnList;
                List<int> drows = DrawRowList;
                // Selected cells are gathered so their borders can be drawn in a last pass, over
                // the fills.
                List<MatrixCellUI> selected = new List<MatrixCellUI>();
                foreach (int col in dcolumns)
                {
                    y = 0;
                    drawRow = 0;
                    foreach (int row in drows)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        // Empty slots still advance the position, so later cells keep their place
                        // in the layout.
                        if ((cellUI == null) || (cellUI.Cell == null))
                        {
                            y += cellsize.Height;
                            drawRow++;
                            continue;
                        }
                        if (cellUI.Selected)
                        {
                            selected.Add(cellUI);
                        }
                        cellUI.DrawLocation = new Point(drawCol, drawRow);
                        Rectangle rc = new Rectangle(x, y, cellsize.Width, cellsize.Height);
                        bool invalidate = cellUI.Invalidated;
                        // Cells that are not flagged are left as they already are on the Graphics,
                        // so this relies on the surface keeping earlier pixels or on the caller
                        // flagging cells first.
                        if (invalidate)
                        {
                            Color thecolor = cellUI.CellColor;
                            gc.FillRectangle(Brushes.WhiteSmoke, rc);
                            // draw the small cell values box
                            Rectangle renderbounds = new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
                            Rectangle cellselectrect = new Rectangle(renderbounds.Left, renderbounds.Top, renderbounds.Width / 3, renderbounds.Height / 3);
                            DrawCell(gc, cellUI, cellselectrect, false);
                            if (cellUI.Cell.ShowCross)
                            {
                                RectangleF outsetRect = cellselectrect;
                                // The cross is inset by a quarter of the swatch width on both
                                // axes.
                                float incrX = outsetRect.Width / 4.0f;
                                gc.DrawLine(penCrossOut, outsetRect.Left + incrX, outsetRect.Top + incrX, outsetRect.Right - incrX, outsetRect.Bottom - incrX);

                                gc.DrawLine(penCrossOut, outsetRect.Left + incrX, outsetRect.Bottom - incrX, outsetRect.Right - incrX, outsetRect.Top + incrX);
                            }
                            // draw the large cell label box
                            Rectangle cellvaluerect = new Rectangle(renderbounds.Left + renderbounds.Width / 3, renderbounds.Top, (renderbounds.Width) / 3 * 2, (renderbounds.Height) / 3);
                            StringFormat sft = new StringFormat(StringFormatFlags.NoWrap);
                            sft.LineAlignment = StringAlignment.Center;
                            sft.Alignment = StringAlignment.Center;
                            // A value label replaces the number; otherwise the value is shown with
                            // two decimals, for example 3.456 as 3.46.
                            if (string.IsNullOrEmpty(cellUI.Cell.ValueLabel))
                            {
                                gc.DrawString(cellUI.Cell.Value.ToString("0.00"), cellTextNumberFont, Brushes.Black, cellvaluerect, sft);
                            }
                            else
                            {
                                gc.DrawString(cellUI.Cell.ValueLabel, cellTextNumberFont, Brushes.Black, cellvaluerect, sft);
                            }
                            sft = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
                            sft.Trimming = StringTrimming.EllipsisCharacter;
                            sft.LineAlignment = StringAlignment.Near;
                            sft.Alignment = StringAlignment.Near;
                            cellvaluerect = new Rectangle(renderbounds.Left + 2, renderbounds.Top + renderbounds.Height / 3 + 2, renderbounds.Width - 4, renderbounds.Height / 3 * 2 - 2);
                            gc.DrawString(cellUI.Cell.Label, cellTextFont, Brushes.Black, cellvaluerect, sft);
                            // Cells covered by the drag get a white wash, stronger on the anchor
                            // (alpha 192) than on the rest (alpha 128).
                            if (IsDragSelected(cellUI))
                            {
                                Brush brushHighlight = null;
                                if (cellUI == SelectionAnchor)
                                {
                                    brushHighlight = new SolidBrush(Color.FromArgb(192, Color.White));
                                }
                                else
                                {
                                    brushHighlight = new SolidBrush(Color.FromArgb(128, Color.White));
                                }
                                Rectangle rcInflate = new Rectangle(renderbounds.Left, renderbounds.Top, renderbounds.Width - 1, renderbounds.Height - 1);
                                gc.FillRectangle(brushHighlight, rcInflate);
                                gc.DrawRectangle(penSilver, rcInflate);
                                brushHighlight.Dispose();
                            }
                            if (bDrawSelection)
                            {
                                if (cellUI.Selected)
                                {
                                    DrawCellSelection(gc, cellUI, brushSelection, penSelection, penSelection, false, true);
                                }
                            }
                            // Grid lines are drawn here regardless of DrawGridLines.
                            gc.DrawRectangle(penGridline, rc);
                            // The rectangles recorded here feed HitTest, InvalidateCells and the
                            // highlight pass, and the flag is cleared so the next draw skips the
                            // cell.
                            cellUI.LayoutRect = rc;
                            cellUI.RenderedRect = new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
                            cellUI.Invalidated = false;

                        }
                        y += cellsize.Height;
                        drawRow++;
                    }
                    x += cellsize.Width;
                    drawCol++;
                }
                // Outlines are drawn for all highlighted cells, flagged or not, using the
                // rectangles recorded on earlier draws.
                foreach (int col in dcolumns)
                {
                    foreach (int row in drows)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if ((cellUI == null))
                        {
                            continue;
                        }
                        if (cellUI.Highlighted)
                        {
                            Rectangle rcInflate = cellUI.LayoutRect;
                            rcInflate = new Rectangle(rcInflate.Left + 2, cellUI.LayoutRect.Top + 2, cellUI.LayoutRect.Width - 5, cellUI.LayoutRect.Height - 5);
                            if (drawgridLines)
                            {
                                rcInflate = new Rectangle(cellUI.RenderedRect.Left + 1, cellUI.RenderedRect.Top + 1, cellUI.RenderedRect.Width - 2, cellUI.RenderedRect.Height - 2);
                            }
                            gc.DrawRectangle(penBlack, rcInflate);
                        }
                    }
                }
                // Borders come last, so a neighbor's fill cannot cover them.
                foreach (MatrixCellUI cellUI in selected)
                {
                    DrawCellSelection(gc, cellUI, brushSelection, penSelection, penSelection, true, false);
                }
            }
            catch
            {
            }
            penSelection.Dispose();
            cellTextNumberFont.Dispose();
            cellTextFont.Dispose();
            penCheck.Dispose();
            penBlack.Dispose();
            penGridline.Dispose();
            penSilver.Dispose();
            brushSelection.Dispose();
            penCrossOut.Dispose();
        }
        //-----------------------------------------
        private void DrawGrid_NoCellText(Graphics gc)
        {

            // Three passes: the first paints the shapes of flagged cells and records their
            // rectangles, the second decorates the flagged cells and clears their flags, and the
            // third draws borders for all selected cells.
            if (gc == null)
            {
                return;
            }
            if (matrixarray == null)
            {
                return;
            }
            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            #region Local Variable Setup
            Brush selectBrush = new SolidBrush(Color.FromArgb(64, selectbordercolor));
            Pen selectPen = new Pen(selectbordercolor);
            selectPen.Width = 0f;
            Color highlightcolor = Color.Black;
            // GetBrightness gives 0 for black and 1 for white, so this picks white when the
            // selection color's brightness is under 0.5.
            if (Math.Abs(selectbordercolor.GetBrightness() - Color.Black.GetBrightness()) < Math.Abs(selectbordercolor.GetBrightness() - Color.White.GetBrightness()))
            {
                highlightcolor = Color.White;
            }
            Color nearcolor = ColorLookupTableGenerator.RGBCombine(selectbordercolor, highlightcolor, 0.25f);
            Pen selectPen2 = new Pen(nearcolor);
            // The second selection style uses a lighter fill, alpha 16 against 64, and an inset
            // pen.
            Brush select2Brush = new SolidBrush(Color.FromArgb(16, selectbordercolor2));
            Pen select2Pen = new Pen(selectbordercolor2);
            highlightcolor = Color.Black;
            if (Math.Abs(selectbordercolor2.GetBrightness() - Color.Black.GetBrightness()) < Math.Abs(selectbordercolor2.GetBrightness() - Color.White.GetBrightness()))
            {
                highlightcolor = Color.White;
            }
            nearcolor = ColorLookupTableGenerator.RGBCombine(selectbordercolor2, highlightcolor, 0.25f);
            Pen selectPen4 = new Pen(nearcolor);
            select2Pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            Pen penSilver = new Pen(Color.Silver);
            Pen penBlack = new Pen(Color.Black);
            Pen penGridline = new Pen(gridlinescolor);
            Pen penCheck = new Pen(Color.FromArgb(0xff, 0x00, 0xff, 0x00));
            Pen penCrossOut = null;
            if (tableGenerator != null)
            {
                Color[] highblend = BlendColors(tableGenerator.InvalidColor, Color.White, 50);
                Color crosscolor = highblend[1];
                penCrossOut = new Pen(crosscolor, 2f);
            }
            else
            {
                penCrossOut = new Pen(Color.Black, 2f);
            }
            #endregion
            Size cellsize;
            int x;
            int y;
            int drawCol;
            int drawRow;
            List<int> dcolumns = DrawColumnList;
            List<int> drows = DrawRowList;
            try
            {
                cellsize = new Size(cellSize.Width, cellSize.Height);
                x = 0;
                y = 0;
                drawCol = 0;
                drawRow = 0;

                foreach (int col in dcolumns)
                {
                    y = 0;
                    drawRow = 0;
                    foreach (int row in drows)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if ((cellUI == null) || (cellUI.Cell == null))
                        {
                            y += cellsize.Height;
                            drawRow++;
                            continue;
                        }
                        cellUI.DrawLocation = new Point(drawCol, drawRow);
                        Rectangle rc = new Rectangle(x, y, cellsize.Width, cellsize.Height);
                        if (cellUI.Invalidated)
                        {
                            Color thecolor = cellUI.CellColor;
                            DrawCell(gc, cellUI, rc, true);

                            if (cellUI.Cell.ShowCross)
                            {
                                RectangleF outsetRect = rc;
                                // This cross is inset by an eighth of the cell width, 2 pixels on
                                // a 16-pixel cell.
                                float incrX = outsetRect.Width * .125f;
                                
                                gc.DrawLine(penCrossOut, outsetRect.Left + incrX, outsetRect.Top + incrX, outsetRect.Right - incrX, outsetRect.Bottom - incrX);
                                gc.DrawLine(penCrossOut, outsetRect.Left + incrX, outsetRect.Bottom - incrX, outsetRect.Right - incrX, outsetRect.Top + incrX);
                            }
                            cellUI.LayoutRect = rc;
                            cellUI.RenderedRect = new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
                        }
                        y += cellsize.Height;
                        drawRow++;
                    }
                    x += cellsize.Width;
                    drawCol++;
                }
                // Selected cells are collected whether or not they were flagged, so borders are
                // redrawn on every call.
                List<MatrixCellUI> selected = new List<MatrixCellUI>();
                foreach (int col in dcolumns)
                {
                    foreach (int row in drows)
                    {
                        MatrixCellUI cellUI = matrixarray[col][row][selectedmatrixdepth];
                        if (cellUI == null)
                        {
                            continue;
                        }
                        if (cellUI.Selected)
                        {
                            selected.Add(cellUI);
                        }
                        // The flag is cleared only in this pass, so both passes see the same
                        // flagged cells.
                        if (cellUI.Invalidated)
                        {
                            cellUI.Invalidated = false;
                            Rectangle rc = cellUI.RenderedRect;
                            // The drag highlight takes priority over the selection fill, and plain
                            // grid lines are drawn only for cells that are neither dragged over
                            // nor selected.
                            if (IsDragSelected(cellUI))
                            {
                                Brush brushHighlight = null;
                                if (cellUI == SelectionAnchor)
                                {
                                    brushHighlight = new SolidBrush(Color.FromArgb(192, Color.White));
                                }
                                else
                                {
                                    brushHighlight = new SolidBrush(Color.FromArgb(128, Color.White));
                                }
                                Rectangle rcInflate = new Rectangle(rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                                gc.FillRectangle(brushHighlight, rcInflate);
                                gc.DrawRectangle(penSilver, rcInflate);
                                brushHighlight.Dispose();
                            }
                            else if (cellUI.Selected)
                            {
                                // A SelectionBorder above zero picks the second selection style.
                                if (cellUI.Cell.SelectionBorder > 0)
                                {
                                    DrawCellSelection(gc, cellUI, select2Brush, select2Pen, selectPen4, false, true);
                                }
                                else
                                {
                                    DrawCellSelection(gc, cellUI, selectBrush, selectPen, selectPen2, false, true);
                                }
                            }
                            else
                            {
                                if (drawgridLines)
                                {
                                    gc.DrawRectangle(penGridline, rc);
                                }
                            }
                            // Without grid lines the outline is inset by 2 and shrunk by 5, giving
                            // (x + 2, y + 2, 7, 7) on a 12-pixel cell. With grid lines it is inset
                            // by 1 and shrunk by 2, giving (x + 1, y + 1, 10, 10).
                            if (cellUI.Highlighted)
                            {
                                Rectangle rcInflate = cellUI.LayoutRect;
                                rcInflate = new Rectangle(rcInflate.Left + 2, cellUI.LayoutRect.Top + 2, cellUI.LayoutRect.Width - 5, cellUI.LayoutRect.Height - 5);
                                if (drawgridLines)
                                {
                                    rcInflate = new Rectangle(cellUI.RenderedRect.Left + 1, cellUI.RenderedRect.Top + 1, cellUI.RenderedRect.Width - 2, cellUI.RenderedRect.Height - 2);
                                }
                                gc.DrawRectangle(penBlack, rcInflate);
                            }
                        }
                    }
                }

                // Border pass for all selected cells, with the style picked the same way as for
                // the fill.
                foreach (MatrixCellUI cellUI in selected)
                {
                    if (cellUI.Cell.SelectionBorder > 0)
                    {
                        DrawCellSelection(gc, cellUI, select2Brush, select2Pen, selectPen4, true, false);
                    }
                    else
                    {
                        DrawCellSelection(gc, cellUI, selectBrush, selectPen, selectPen2, true, false);
                    }
                }
            }
            catch
            {
            }
            selectPen.Dispose();
            select2Pen.Dispose();
            selectPen2.Dispose();
            selectPen4.Dispose();
            selectBrush.Dispose();
            select2Brush.Dispose();
            penCheck.Dispose();
            penBlack.Dispose();
            penGridline.Dispose();
            penSilver.Dispose();
            penCrossOut.Dispose();

        }
        //-----------------------------------------
        float cellTextFontSize = 6.0f;
        /// <summary>
        /// Both font sizes stay at 6 points until the first text-mode draw refits them.
        /// </summary>
        float cellTextNumberFontSize = 6.0f;
        //-----------------------------------------
        public void DrawGrid(Graphics gc)
        {
            // Entry point for painting: picks the draw mode from ShowCellText and paints only
            // flagged cells.
            if (gc == null)
            {
                return;
            }
            if (matrixarray == null)
            {
                return;
            }
            if (showCellText)
            {
                DrawGridWithCellText(gc);
            }
            else
            {
                DrawGrid_NoCellText(gc);
            }
        }

        //-----------------------------------------
        public void DrawCell(Graphics gc, MatrixCellUI cell, Rectangle rc, bool fillRectFirst)
        {
            // Paints one cell's body into rc. With specified colors, the width is split into
            // vertical stripes, one per color, each drawn in the cell's shape. Otherwise the
            // cell's table color is used, with overrides for invalid and crossed cells.
            if (cell == null)
            {
                return;
            }
            if (cell.Cell == null)
            {
                return;
            }
            if (gc == null)
            {
                return;
            }
            bool highlighted = false;
            if (cell.Cell.ShowCross)
            {
                highlighted = true;
            }
            // The stripe path ignores InvalidOverride and the cross darkening.
            if (cell.Cell.UseSpecifiedColors)
            {
                int left = rc.Left;
                int width = rc.Width;
                // An odd width loses one pixel for the split, and the first stripe gets it back:
                // width 11 with two colors gives stripes of 6 and 5.
                if (width % 2 == 1)
                {
                    width -= 1;
                }
                if (fillRectFirst)
                {
                    gc.FillRectangle(backgroundBrush, rc);
                }
                for (int index = 0; index < cell.Cell.SpecifiedColors.Count; index++)
                {
                    Color thecolor = cell.Cell.SpecifiedColors[index];
                    int incr = width / cell.Cell.SpecifiedColors.Count;
                    if ((index == 0) && (rc.Width % 2 == 1))
                    {
                        incr++;
                    }
                    Brush brush = new SolidBrush(thecolor);
                    Rectangle colorrect = new Rectangle(left, rc.Top, incr, rc.Height);
                    left += incr;

                    if (cell.Shape == CellShape.Rect)
                    {
                        gc.FillRectangle(brush, colorrect);
                    }
                    else if (cell.Shape == CellShape.Circle)
                    {
                        Rectangle newrect = colorrect;
                        // Circles are inset by one pixel so that neighbors do not touch.
                        newrect.Inflate(-1, -1);
                        gc.FillEllipse(brush, newrect);
                    }
                    else if (cell.Shape == CellShape.Diamond)
                    {
                        // The diamond runs through the midpoints of the four edges.
                        System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                        gp.AddLine(colorrect.Left + colorrect.Width / 2, colorrect.Top, colorrect.Left, colorrect.Top + colorrect.Height / 2);
                        gp.AddLine(colorrect.Left, colorrect.Top + colorrect.Height / 2, colorrect.Left + colorrect.Width / 2, colorrect.Bottom);
                        gp.AddLine(colorrect.Left + colorrect.Width / 2, colorrect.Bottom, colorrect.Right, colorrect.Top + colorrect.Height / 2);
                        gp.AddLine(colorrect.Right, colorrect.Top + colorrect.Height / 2, colorrect.Left + colorrect.Width / 2, colorrect.Top);
                        gc.FillPath(brush, gp);
                    }
                    brush.Dispose();
                }
                return;
            }
            Color colForeground = cell.CellColor;
            if (cell.Cell.InvalidOverride)
            {
                // Invalid cells use the generator's invalid color; this depends on tableGenerator,
                // which the constructor and ResetColorTable assign.
                colForeground = tableGenerator.InvalidColor;
            }

            // Crossed cells that are not shown in the invalid color are darkened 10 percent toward
            // black, so a red channel of 200 becomes 180.
            if (highlighted && (colForeground != tableGenerator.InvalidColor))
            {
                Color[] highblend = BlendColors(colForeground, Color.Black, 20);
                colForeground = highblend[1];
            }

            SolidBrush brushForeground = new SolidBrush(colForeground);
            // Rectangles cover the whole cell, so no background is needed; circles and diamonds
            // fill the background first only when asked.
            if (cell.Shape == CellShape.Rect)
            {
                gc.FillRectangle(brushForeground, rc);
            }
            else if (cell.Shape == CellShape.Circle)
            {
                Rectangle newrect = rc;
                if (fillRectFirst)
                {
                    gc.FillRectangle(backgroundBrush, rc);
                }
                newrect.Inflate(-1, -1);
                gc.FillEllipse(brushForeground, newrect);
            }
            else if (cell.Shape == CellShape.Diamond)
            {
                if (fillRectFirst)
                {
                    gc.FillRectangle(backgroundBrush, rc);
                }
                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                gp.AddLine(rc.Left + rc.Width / 2, rc.Top, rc.Left, rc.Top + rc.Height / 2);
                gp.AddLine(rc.Left, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Bottom);
                gp.AddLine(rc.Left + rc.Width / 2, rc.Bottom, rc.Right, rc.Top + rc.Height / 2);
                gp.AddLine(rc.Right, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Top);
                gc.FillPath(brushForeground, gp);
            }
            brushForeground.Dispose();
            return;
        }

        /// <summary>
        /// Returns steps colors, the i-th being (i + 1)/steps of the way from start to end, so the
        /// last equals end and start itself is not included. Four steps from black to a channel of
        /// 200 give 50, 100, 150, 200. The callers here read index 1 and pass at least 20 steps.
        /// </summary>
        private Color[] BlendColors(Color start, Color end, int steps)
        {
            Color[] arr = new Color[steps];
            double total = 100;
            double dcolors = Convert.ToDouble(steps);
            double interval = total / dcolors / 100.0d;
            for (int i = 0; i < steps; ++i)
            {
                double iOverInterval = (i + 1) * interval;
                double oneMinusiOverInterval = (1.0d - iOverInterval);
                arr[i] = Color.FromArgb(0xff,
                    Math.Abs(Convert.ToInt32(end.R * iOverInterval + start.R * oneMinusiOverInterval)),
                    Math.Abs(Convert.ToInt32(end.G * iOverInterval + start.G * oneMinusiOverInterval)),
                    Math.Abs(Convert.ToInt32(end.B * iOverInterval + start.B * oneMinusiOverInterval)));
            }
            return arr;
        }
        #endregion
        //--------------------------------------------------------------------
        #region Data
        MatrixCellUI[][][] matrixarray = null;
        #endregion
    }
}
