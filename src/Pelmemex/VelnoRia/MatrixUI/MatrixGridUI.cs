/*
 * Hosts a matrix grid together with a toolbar, painted row, column and corner headers, a color
 * legend and optional minimap and ordering windows. The control runs either one MatrixGridLayout
 * or one MatrixMultiGrid, reached through matrixInterface. Settings that must survive a switch
 * between the two are written both to the grid and to the private CommonGridConfiguration, and the
 * Configure methods replay that configuration onto each new grid. Color tables from files, the
 * editor dialog or callers pass through SetColorLookupTable, which clamps them to the valid data
 * range and may apply an auto-ranged copy instead. Grid, minimap and tooltip notifications arrive
 * through the listener interfaces and are re-raised as this control's public events. The
 * constructor must run ConfigureSingleGridView before any member that touches cgc or
 * matrixInterface.
 */
namespace Pelmemex.VelnoRia.MatrixUI {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using System.IO;
    using Pelmemex.VelnoRia.Common;
    using Pelmemex.VelnoRia.UIControls;

    public partial class MatrixGridUI : UserControl, IMatrixGridCtrlListener, IMiniMapFormListener
    {
        /// <summary>
        /// Single tooltip window for the whole control. The constructor hooks its UpdateTooltip
        /// event and the single-grid layout registers it through AddTooltipControls, so hover
        /// content is filled by tooltip_UpdateTooltip.
        /// </summary>
        private TooltipForm tooltip = new TooltipForm();
        /// <summary>
        /// Screen position for the minimap window. It is computed once from the control's top-right
        /// corner on the first open, then taken from the window's location each time it reports
        /// closing, so reopening puts it back where the user left it.
        /// </summary>
        private Point ptMinimapPosition = new Point();
        /// <summary>
        /// Text painted centred in the column header strip by DrawHorizontalHeader and used as the
        /// title of the column order window. The row header text is painted vertically by
        /// DrawVerticalHeader and titles the row order window.
        /// </summary>
        private string columnHeader = "I'm the Column Header";
        private string rowHeader    = "I'm the Row Header";
        /// <summary>
        /// Labels for the two data directions, handed to the color editor dialog each time it
        /// opens.
        /// </summary>
        private string directionStringBi    = "Bi-Directional";
        private string directionStringUni   = "Uni-Directional";

        /// <summary>
        /// Folder handed to the color editor as its scheme path; it stays empty until a caller sets
        /// ColorSchemePaths.
        /// </summary>
        private string pathSchemes = "";

        /// <summary>
        /// Snapshot of grid settings shared by the single and multi views. It is created once from
        /// the first MatrixGridLayout's own values and replayed onto every grid built later, which
        /// is why most setters below write both here and to the live grid.
        /// </summary>
        private CommonGridConfiguration cgc;

        /// <summary>
        /// Static, so setting HeaderFont on one instance changes the header text font of every
        /// MatrixGridUI in the process.
        /// </summary>
        private static Font headerFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        /// <summary>
        /// Key for persisted preferences; while it is null nothing is read from or written to the
        /// registry.
        /// </summary>
        private Microsoft.Win32.RegistryKey regKey;

        /// <summary>
        /// Minimap window, created lazily by the Map button and set back to null when its Closed
        /// message arrives.
        /// </summary>
        private MiniMapForm minimap;
        /// <summary>
        /// Becomes true after the first minimap placement; from then on ptMinimapPosition is reused
        /// instead of recomputed.
        /// </summary>
        private bool bMinimapInitialized = false;

        /// <summary>
        /// Requested visibility of the four toolbar combo boxes. These flags are applied only in
        /// MatrixGridUI_Load, so they must be set before the control loads.
        /// </summary>
        private bool showCB1 = false;
        private bool showCB2 = false;
        private bool showCB3 = false;
        private bool showCB4 = false;
        
        /// <summary>
        /// Current state of the custom row and column ordering controls; it changes only while a
        /// single grid is configured.
        /// </summary>
        private bool showCustomViewControls = false;

        /// <summary>
        /// The grid currently shown, either the single layout or the multi grid. Almost every
        /// public member forwards to it, so it must never be null after construction.
        /// </summary>
        IMatrixGridInterface matrixInterface;
        /// <summary>
        /// At most one of matrixMultiGrid1 and matrixGridLayout1 is non-null at a time;
        /// IsSingleGrid and IsMultiGrid test them to tell which view is active.
        /// </summary>
        private MatrixMultiGrid matrixMultiGrid1;
        private MatrixGridLayout matrixGridLayout1;

        /// <summary>
        /// Ordering windows, each null while closed. Their FormClosed handlers reset these fields,
        /// so the toolbar buttons act as open and close toggles.
        /// </summary>
        private CustomOrderForm columnForm;
        private CustomOrderForm rowForm;

        /// <summary>
        /// Hides the nine main toolbar items: map, zoom in and out, fit, both option drop-downs,
        /// legend and two separators. The combo boxes, order buttons and save image button keep
        /// their state, and unlike HideButton this does not turn off auto range.
        /// </summary>
        public void HideAllButtons()
        {
            toolStripButton1.Visible = false;
            toolStripButton2.Visible = false;
            toolStripButton3.Visible = false;
            toolStripDropDownButton2.Visible = false;
            toolStripDropDownButton1.Visible = false;
            toolStripButton5.Visible = false;
            toolStripSeparator1.Visible = false;
            toolStripSeparator2.Visible = false;
            toolStripFitDropDown.Visible = false;
            
        }
        /// <summary>
        /// Reverses HideAllButtons for the same nine items only.
        /// </summary>
        public void ShowAllButtons()
        {
            toolStripButton1.Visible = true;
            toolStripButton2.Visible = true;
            toolStripButton3.Visible = true;
            toolStripDropDownButton1.Visible = true;
            toolStripDropDownButton2.Visible = true;
            toolStripButton5.Visible = true;
            toolStripSeparator1.Visible = true;
            toolStripSeparator2.Visible = true;
            toolStripFitDropDown.Visible = true;
            
        }
        /// <summary>
        /// Toolbar groups that HideButton and ShowButton toggle one at a time.
        /// </summary>
        public enum MatrixGridUIButtons
        {
            eColorSpectrumEditor,
            eZoomIn,
            eZoomOut,
            eFit
        }
        /// <summary>
        /// Hides one toolbar group. Hiding the color spectrum editor also clears
        /// enableAutoRangeFunctionality, so CreateAutoColorRangeTable refuses to build an
        /// auto-ranged table and LoadRegistryData forces the Auto Range item off. A value outside
        /// the enum matches no case and changes nothing.
        /// </summary>
        public void HideButton(MatrixGridUIButtons button)
        {
            switch (button)
            {
                case MatrixGridUIButtons.eColorSpectrumEditor:
                    {
                        enableAutoRangeFunctionality = false;
                        toolStripDropDownButton2.Visible = false;
                        break;
                    }
                case MatrixGridUIButtons.eZoomIn:
                    {
                        toolStripButton2.Visible = false;
                        break;
                    }
                case MatrixGridUIButtons.eZoomOut:
                    {
                        toolStripButton3.Visible = false;
                        break;
                    }
                case MatrixGridUIButtons.eFit:
                    {
                        toolStripFitDropDown.Visible = false;
                        break;
                    }

            }

        }
        /// <summary>
        /// Counterpart of HideButton. Showing the color editor group re-enables auto range, but the
        /// color table is not rebuilt until the next SetColorLookupTable or RefreshGrid.
        /// </summary>
        public void ShowButton(MatrixGridUIButtons button)
        {
            switch (button)
            {
                case MatrixGridUIButtons.eColorSpectrumEditor:
                    {
                        enableAutoRangeFunctionality = true;
                        toolStripDropDownButton2.Visible = true;
                        break;
                    }
                case MatrixGridUIButtons.eZoomIn:
                    {
                        toolStripButton2.Visible = true;
                        break;
                    }
                case MatrixGridUIButtons.eZoomOut:
                    {
                        toolStripButton3.Visible = true;
                        break;
                    }
                case MatrixGridUIButtons.eFit:
                    {
                        toolStripFitDropDown.Visible = true;
                        break;
                    }
            }
        }
        /// <summary>
        /// Keeps the legend button's check state in step with the legend panel, which is Panel2 of
        /// splitContainer3.
        /// </summary>
        public void ShowLegend()
        {
            toolStripButton5.Checked = true;
            splitContainer3.Panel2Collapsed = false;
        }
        public void HideLegend()
        {
            toolStripButton5.Checked = false ;
            splitContainer3.Panel2Collapsed = true;
        }

        /// <summary>
        /// Forwarded to the tooltip window; the constructor starts it at (50, 50).
        /// </summary>
        public Point ToolTipOffset
        {
            set
            {
                tooltip.Offset = value;
            }
            get
            {
                return tooltip.Offset;
            }
        }
        /// <summary>
        /// Delay before the tooltip appears, in milliseconds; the constructor sets 1000.
        /// </summary>
        public int ToolTipDelayMS
        {
            get
            {
                return tooltip.TipDelayMS;
            }
            set
            {
                tooltip.TipDelayMS = value;
            }
        }
        public Font HeaderFont
        {
            set
            {
                headerFont = value;
            }
            get
            {
                return headerFont;
            }
        }
        /// <summary>
        /// Fit commands change the live grid's zoom only. Unlike the Fit menu handlers, these
        /// public methods do not copy the resulting zoom into cgc, so a later view switch reapplies
        /// the zoom stored there.
        /// </summary>
        public void FitToHeight()
        {
            matrixInterface.FitToHeight();
        }
        public void FitToWidth()
        {
            matrixInterface.FitToWidth();
        }
        /// <summary>
        /// Each setter in this group writes both cgc and the live grid, so the value is kept when
        /// ConfigureSingleGridView or ConfigureMultiGridView builds a new grid. The getters read
        /// cgc, not the grid.
        /// </summary>
        public int Zoom
        {
            set
            {
                cgc.Zoom = value;
                matrixInterface.Zoom = value;
            }
            get
            {
                return cgc.Zoom;
            }
        }
        public int MaxZoom
        {
            set
            {
                cgc.MaxZoom = value;
                matrixInterface.MaxZoom = value;
            }
            get
            {
                return cgc.MaxZoom;
            }
        }
        /// <summary>
        /// Stored in cgc and the grid. The 10 by 10 and 40 by 40 initializers in cgc are replaced
        /// by the first layout's own values in the cgc constructor.
        /// </summary>
        public Size DefaultCellSize
        {
            set
            {
                cgc.BaseCellSize = value;
                matrixInterface.BaseCellSize = value;
            }
            get
            {
                return cgc.BaseCellSize;
            }
        }
        public Size DefaultCellTextSize
        {
            set
            {
                cgc.BaseCellTextSize = value;
                matrixInterface.BaseCellTextSize = value;
            }
            get
            {
                return cgc.BaseCellTextSize;
            }
        }

        /// <summary>
        /// Private, so header auto-fit can only be changed from inside this class.
        /// </summary>
        private bool AutoFitHeaders
        {
            set
            {
                cgc.AutoFitHeaders = value;
                matrixInterface.AutoFitHeaders = value;
            }
            get
            {
                return cgc.AutoFitHeaders;
            }
        }
        /// <summary>
        /// Changes only the text painted by this control. The single layout receives its own fixed
        /// header strings in ConfigureSingleGridView.
        /// </summary>
        public string ColumnHeader
        {
            set
            {
                columnHeader = value;
            }
            get
            {
                return columnHeader;
            }
        }
        public string RowHeader
        {
            set
            {
                rowHeader = value;
            }
            get
            {
                return rowHeader;
            }
        }
        public string DirectionString_BiDirectional
        {
            set
            {
                directionStringBi = value;
            }
            get
            {
                return directionStringBi;
            }
        }
        public string DirectionString_UniDirectional
        {
            set
            {
                directionStringUni = value;
            }
            get
            {
                return directionStringUni;
            }
        }
        public string ColorSchemePaths
        {
            set
            {
                pathSchemes = value;
            }
            get
            {
                return pathSchemes;
            }
        }
        /// <summary>
        /// Setting the key immediately calls LoadRegistryData, so the grid must already exist,
        /// which the constructor ensures. Read failures are swallowed and leave the earlier
        /// settings in place.
        /// </summary>
        public Microsoft.Win32.RegistryKey registryKey
        {
            set
            {
                regKey = value;
                LoadRegistryData();
            }
            get
            {
                return regKey;
            }
        }

        /// <summary>
        /// Read only in MatrixGridUI_Load; changing it afterwards neither shows nor hides the combo
        /// box.
        /// </summary>
        public bool ShowComboBox1
        {
            set
            {
                showCB1 = value;
            }
            get
            {
                return showCB1;
            }
        }
        /// <summary>
        /// Exposes the toolbar combo box so callers can fill its items; selection changes come back
        /// through ComboBox1SelectionChanged.
        /// </summary>
        public ToolStripComboBox ComboBox1
        {
            get
            {
                return toolStripComboBox1;
            }
        }
        public bool ShowComboBox2
        {
            set
            {
                showCB2 = value;
            }
            get
            {
                return showCB2;
            }
        }
        public ToolStripComboBox ComboBox2
        {
            get
            {
                return toolStripComboBox2;
            }
        }
        public bool ShowComboBox3
        {
            set
            {
                showCB3 = value;
            }
            get
            {
                return showCB3;
            }
        }
        public ToolStripComboBox ComboBox3
        {
            get
            {
                return toolStripComboBox3;
            }
        }
        public bool ShowComboBox4
        {
            set
            {
                showCB4 = value;
            }
            get
            {
                return showCB4;
            }
        }
        public ToolStripComboBox ComboBox4
        {
            get
            {
                return toolStripComboBox4;
            }
        }

        /// <summary>
        /// Label in front of combo box 1, hidden by default in the designer. Unlike ShowComboBox1,
        /// this takes effect at once.
        /// </summary>
        public bool ShowCB1Label
        {
            set
            {
                toolStripLabel1.Visible = value;
            }
            get
            {
                return toolStripLabel1.Visible;
            }
        }
        public string TextCB1Label
        {
            set
            {
                toolStripLabel1.Text = value;
            }
            get
            {
                return toolStripLabel1.Text;
            }
        }
        public bool ShowCB2Label
        {
            set
            {
                toolStripLabel2.Visible = value;
            }
            get
            {
                return toolStripLabel2.Visible;
            }
        }
        public string TextCB2Label
        {
            set
            {
                toolStripLabel2.Text = value;
            }
            get
            {
                return toolStripLabel2.Text;
            }
        }
        /// <summary>
        /// Does not update the Show Grid menu check or the registry; those follow only the menu
        /// item and the Preferences dialog.
        /// </summary>
        public bool ShowGridLines
        {
            set
            {
                cgc.DrawGridLines = value;
                matrixInterface.DrawGridLines = value;
            }
            get
            {
                return cgc.DrawGridLines;
            }
        }
        /// <summary>
        /// In multi view the setter does nothing, and the getter keeps returning the last value set
        /// while a single grid was active. Turning it on shows the order buttons and makes the grid
        /// use its OrderedCols and OrderedRows lists.
        /// </summary>
        public bool ShowCustomViewControls
        {
            set
            {
                if (IsSingleGrid)
                {
                    showCustomViewControls = value;
                    this.toolStripColumnOrder.Visible = showCustomViewControls;
                    this.toolStripRowOrder.Visible = showCustomViewControls;
                    this.toolStripSeparatorOrder.Visible = showCustomViewControls;
                    this.matrixInterface.UseOrderedCols = showCustomViewControls;
                    this.matrixInterface.UseOrderedRows = showCustomViewControls;
                }
            }
            get
            {
                return showCustomViewControls;
            }
        }

        /// <summary>
        /// Null unless ConfigureMultiGridView has run and no later ConfigureSingleGridView has
        /// replaced it.
        /// </summary>
        public MatrixMultiGrid MultiGrid
        {
            get
            {
                return matrixMultiGrid1;
            }
        }

        /// <summary>
        /// Replaces the current grid with a new multi grid of gridMatrixSize panels, each gridSize
        /// large. The old grid is removed from the panel and both references are cleared. cgc is
        /// replayed onto the new grid before CreateGridMatrix, so the panels start with the shared
        /// settings. The grid's events are then wired to this control's handlers. The grid starts
        /// hidden; callers reveal it with MultiGridDisplayVisibility(true).
        /// </summary>
        public void ConfigureMultiGridView(Size gridMatrixSize, Size gridSize)
        {
            viewConfiguration = ViewConfiguration.Multi;
            // With matrixGridLayout1 cleared, IsSingleGrid turns false, so the Map button and
            // ShowCustomViewControls do nothing while this view is active.
            this.splitContainer2.Panel2.Controls.Clear();
            this.matrixGridLayout1 = null;
            this.matrixMultiGrid1 = null;
            this.matrixMultiGrid1 = new MatrixMultiGrid();
            matrixMultiGrid1.Visible = false;
            matrixMultiGrid1.GridSize = gridSize;
            // Relies on the cgc created by the constructor's ConfigureSingleGridView call.
            cgc.ApplyGridConfiguration(this.matrixMultiGrid1);
            this.matrixMultiGrid1.CreateGridMatrix(gridMatrixSize);

            this.matrixMultiGrid1.AutoScroll = true;
            this.matrixMultiGrid1.BackColor = System.Drawing.Color.DarkGray;
            this.matrixMultiGrid1.CellRatio = 1F;
            this.matrixMultiGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixMultiGrid1.Location = new System.Drawing.Point(0, 0);
            this.matrixMultiGrid1.Name = "matrixMultiGrid1";
            this.matrixMultiGrid1.SelectBlocks = false;
            this.matrixMultiGrid1.SelectMatrixColor = System.Drawing.Color.LightGreen;
            this.matrixMultiGrid1.Size = new System.Drawing.Size(336, 331);
            this.matrixMultiGrid1.TabIndex = 0;
            this.matrixMultiGrid1.ToolTipDelayMS = 1000;
            this.matrixMultiGrid1.ToolTipOffset = new System.Drawing.Point(0, 20);

            // Multi-grid events are re-raised as this control's own events, with this control as
            // the sender.
            this.matrixMultiGrid1.CellSelectionChanged += new MatrixMultiGrid.CellSelectionChangedEventHandler(this.matrixMultiGrid1_CellSelectionChanged);
            this.matrixMultiGrid1.CellDeselected += new MatrixMultiGrid.CellSelectedEventHandler(this.matrixMultiGrid1_CellDeselected);
            this.matrixMultiGrid1.CellSelected += new MatrixMultiGrid.CellSelectedEventHandler(this.matrixMultiGrid1_CellSelected);
            this.matrixMultiGrid1.UpdateCellTooltip += new MatrixMultiGrid.CellTooltipUpdateEventHandler(this.matrixMultiGrid1_UpdateCellTooltip);

            this.splitContainer2.Panel2.Controls.Add(this.matrixMultiGrid1);

            // Switched last, after the grid is fully built and inserted into the panel.
            matrixInterface = this.matrixMultiGrid1;
        }


        /// <summary>
        /// Re-raises a tooltip request from the multi grid. The original sender is kept inside the
        /// args, while the event's sender becomes this control.
        /// </summary>
        private void matrixMultiGrid1_UpdateCellTooltip(object sender, MatrixMultiGrid.CellTooltipUpdateEventArgs e)
        {
            CellTooltipUpdateEventArgs evt = new CellTooltipUpdateEventArgs();
            evt.cell = e.cell;
            evt.sender = sender;
            if (UpdateCellTooltip != null)
            {
                UpdateCellTooltip(this, evt);
            }
        }

        /// <summary>
        /// Copies the multi grid's selection args into this control's own args type and raises
        /// CellSelected; the deselect handler below does the same for CellDeselected.
        /// </summary>
        private void matrixMultiGrid1_CellSelected(object sender, MatrixMultiGrid.CellSelectedEventArgs e)
        {
            CellSelectedEventArgs evt = new CellSelectedEventArgs();
            evt.HitCell = e.HitCell;
            evt.column = e.column;
            evt.row = e.row;

            if (CellSelected != null)
            {
                CellSelected(this, evt);
            }
        }

        private void matrixMultiGrid1_CellDeselected(object sender, MatrixMultiGrid.CellSelectedEventArgs e)
        {
            CellSelectedEventArgs evt = new CellSelectedEventArgs();
            evt.HitCell = e.HitCell;
            evt.column = e.column;
            evt.row = e.row;

            if (CellDeselected != null)
            {
                CellDeselected(this, evt);
            }
        }

        private void matrixMultiGrid1_CellSelectionChanged(object sender, EventArgs e)
        {
            OnCellSelectionChanged();
        }

        /// <summary>
        /// True while the single layout is the active grid.
        /// </summary>
        private bool IsSingleGrid
        {
            get
            {
                return (matrixGridLayout1 != null);
            }
        }

        private bool IsMultiGrid
        {
            get
            {
                return (matrixMultiGrid1 != null);
            }
        }

        public enum ViewConfiguration
        {
            Single,
            Multi
        }

        /// <summary>
        /// Set by the two Configure methods; the View Options menu reads it to decide whether to
        /// show the multi-only items.
        /// </summary>
        private ViewConfiguration viewConfiguration = ViewConfiguration.Single;
        public ViewConfiguration CurrentConfiguration
        {
            get
            {
                return viewConfiguration;
            }
        }

        /// <summary>
        /// Builds a fresh MatrixGridLayout and makes it the active grid. cgc is created from this
        /// layout's values only when it is missing, so later switches keep settings changed
        /// earlier. The configuration is applied both before and after the fixed property block, so
        /// cgc's values are written last. The layout's grid control then gets this control, the
        /// legend and the tooltip as listeners.
        /// </summary>
        public void ConfigureSingleGridView()
        {
            viewConfiguration = ViewConfiguration.Single;
            this.splitContainer2.Panel2.Controls.Clear();
            this.matrixGridLayout1 = null;
            this.matrixMultiGrid1 = null;
            this.matrixGridLayout1 = new MatrixGridLayout();

            if (cgc == null)
            {
                cgc = new CommonGridConfiguration(matrixGridLayout1);
            }
            cgc.ApplyGridConfiguration(this.matrixGridLayout1);
            // 
            // this.matrixGridLayout1
            // 
            this.matrixGridLayout1.AutoSize = true;
            this.matrixGridLayout1.BackColor = System.Drawing.Color.DarkGray;
            this.matrixGridLayout1.CaliSelector = null;
            this.matrixGridLayout1.ColumnHeader = "I'm the Column Header";
            this.matrixGridLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridLayout1.GridTitle = "No Title";
            this.matrixGridLayout1.HeaderBackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.matrixGridLayout1.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.matrixGridLayout1.Location = new System.Drawing.Point(0, 0);
            this.matrixGridLayout1.Margin = new System.Windows.Forms.Padding(0);
            this.matrixGridLayout1.Name = "matrixGridLayout1";
            this.matrixGridLayout1.RowHeader = "I'm the Row Header";
            this.matrixGridLayout1.Size = new System.Drawing.Size(1020, 50);
            this.matrixGridLayout1.SyncHeaderSize = false;
            this.matrixGridLayout1.TabIndex = 0;
            cgc.ApplyGridConfiguration(this.matrixGridLayout1);
            
            this.splitContainer2.Panel2.Controls.Add(this.matrixGridLayout1);
            matrixGridLayout1.MatrixCtrl.AddListener(this);
            // Only the single view links the legend to a grid control; ConfigureMultiGridView
            // leaves this link as it is.
            this.matrixGridLegend1.GridCtrl = this.matrixGridLayout1.MatrixCtrl;
            this.matrixGridLayout1.MatrixCtrl.AddListener(this.matrixGridLegend1);
            this.matrixGridLayout1.AddTooltipControls(tooltip);
            matrixInterface = matrixGridLayout1;
        }

        /// <summary>
        /// Custom orders are read from and written to the active grid directly and are not stored
        /// in cgc, so a view switch does not carry them over.
        /// </summary>
        public List<int> CustomColumnOrder
        {
            get
            {
                return matrixInterface.OrderedCols;
            }
            set
            {
                matrixInterface.OrderedCols = value;
            }
        }
        public List<int> CustomRowOrder
        {
            get
            {
                return matrixInterface.OrderedRows;
            }
            set
            {
                matrixInterface.OrderedRows = value;
            }
        }


        /// <summary>
        /// When on, the exported bitmaps also leave out the headers, because ccLeft and ccTop are
        /// set to 0 there.
        /// </summary>
        private bool gridViewOnly = false;
        /// <summary>
        /// Turning it on collapses the corner and row header column, the column header strip and
        /// the legend. Turning it off restores the two header panels but leaves the legend panel as
        /// it is.
        /// </summary>
        public bool GridViewOnly
        {
            get
            {
                return gridViewOnly;
            }
            set
            {
                gridViewOnly = value;
                if (gridViewOnly)
                {
                    splitContainer1.Panel1Collapsed = true;
                    splitContainer2.Panel1Collapsed = true;
                    splitContainer3.Panel2Collapsed = true;
                }
                else
                {
                    splitContainer1.Panel1Collapsed = false;
                    splitContainer2.Panel1Collapsed = false;
                }
            }
        }
        private Color headerBackgroundColor = Color.WhiteSmoke;
        /// <summary>
        /// Used as the fill color of all three painted headers and as the back color of the three
        /// split containers.
        /// </summary>
        public Color HeaderBackgroundColor
        {
            get
            {
                return headerBackgroundColor;
            }
            set
            {
                headerBackgroundColor = value;
                splitContainer1.BackColor = value;
                splitContainer2.BackColor = value;
                splitContainer3.BackColor = value;
            }
        }

        /// <summary>
        /// Returns the row of the first cell in the grid's selection list, or -1 when the list is
        /// null or empty. The column getter below follows the same rule.
        /// </summary>
        public int FirstSelectedCellRowIndex
        {
            get
            {
                ArrayList lstSelected = matrixInterface.Selection;
                
                if (lstSelected != null)
                {
                    if (lstSelected.Count > 0)
                    {
                        MatrixCellUI w = (MatrixCellUI)lstSelected[0];
                        return w.Row;
                    }
                }

                return -1;
            }
        }
        public int FirstSelectedCellColumnIndex
        {
            get
            {
                ArrayList lstSelected = matrixInterface.Selection;

                if (lstSelected != null)
                {
                    if (lstSelected.Count > 0)
                    {
                        MatrixCellUI w = (MatrixCellUI)lstSelected[0];
                        return w.Column;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Passed to the minimap only when its window is created, so a change while the minimap is
        /// open takes effect only after it is reopened.
        /// </summary>
        private Color viewRectangleColor = Color.Blue;
        /// <summary>
        /// Gets or sets the color of the frame in the Minimap where the current view is positionned.
        /// </summary>
        public Color ViewRectangleColor
        {
            set
            {
                viewRectangleColor = value;
            }
            get
            {
                return viewRectangleColor;
            }
        }

        private int viewRectangleTransparency = 64;
        public int ViewRectangleTransparency
        {
            set
            {
                viewRectangleTransparency = value;
            }
            get
            {
                return viewRectangleTransparency;
            }
        }


        /// <summary>
        /// Cleared by HideButton(eColorSpectrumEditor); while it is false, auto range never
        /// produces a table.
        /// </summary>
        private bool enableAutoRangeFunctionality = true;
        /// <summary>
        /// Passed to the grid by GetBitmap(int) to control whether the selection outline appears in
        /// the exported image.
        /// </summary>
        private bool hideSelectionOnBitmap = true;

        /// <summary>
        /// InitializeComponent must come first so the panels exist to hold the grid.
        /// ConfigureSingleGridView must follow before anything touches cgc or matrixInterface.
        /// </summary>
        public MatrixGridUI()
        {
            InitializeComponent();
            ConfigureSingleGridView();
            tooltip.UpdateTooltip += new TooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
            tooltip.TipDelayMS = 1000;
            tooltip.Offset = new Point(50, 50);
            
        }
        /// <summary>
        /// Applies the combo box flags set before loading; the separator after the fit menu shows
        /// only if at least one combo box does. The legend panel follows the legend button, and the
        /// grid headers are then laid out.
        /// </summary>
        private void MatrixGridUI_Load(object sender, EventArgs e)
        {
            if (showCB1 || showCB2 || showCB3 || showCB4)
            {
                toolStripSeparator1.Visible = true;
            }
            else
            {
                toolStripSeparator1.Visible = false;
            }

            this.toolStripComboBox1.Visible = showCB1;
            this.toolStripComboBox2.Visible = showCB2;
            this.toolStripComboBox3.Visible = showCB3;
            this.toolStripComboBox4.Visible = showCB4;

           if (toolStripButton5.Checked)
            {
                splitContainer3.Panel2Collapsed = false;
            }
            else
            {
                splitContainer3.Panel2Collapsed = true;
            }

            matrixInterface.LayoutHeaders();
        }

        /// <summary>
        /// Reads SelectBorderColor and GridLineColor as ARGB integers, the format ShowPreferences
        /// writes. If either value is missing, the cast of null to int throws, the outer catch
        /// returns false and the remaining values are skipped. DrawGridLines and AutoColorRange are
        /// optional, and unreadable values there are ignored. Auto range is forced off while
        /// enableAutoRangeFunctionality is false. The method returns true when the key is null.
        /// </summary>
        private bool LoadRegistryData()
        {
            try
            {
                if (registryKey != null)
                {

                    int nIntValue = (int)registryKey.GetValue("SelectBorderColor");
                    matrixInterface.SelectBorderColor =  Color.FromArgb((int)nIntValue);
                    cgc.SelectBorderColor = Color.FromArgb((int)nIntValue);
                    nIntValue = (int)registryKey.GetValue("GridLineColor");
                    matrixInterface.GridLineColor = Color.FromArgb((int)nIntValue);
                    cgc.GridLineColor = Color.FromArgb((int)nIntValue);

                    object oDrawGridLines = registryKey.GetValue("DrawGridLines");
                    if (oDrawGridLines != null)
                    {
                        try
                        {
                            matrixInterface.DrawGridLines = Convert.ToBoolean(oDrawGridLines);
                            cgc.DrawGridLines = Convert.ToBoolean(oDrawGridLines);
                        }
                        catch
                        {
                        }
                    }
                    // Changing Checked raises the menu item's CheckedChanged, which writes
                    // DrawGridLines back to the registry and redraws the grid.
                    showGridToolStripMenuItem.Checked = matrixInterface.DrawGridLines;

                    object oAutoRange = registryKey.GetValue("AutoColorRange");
                    if (oAutoRange != null)
                    {
                        try
                        {
                            // A change of Checked runs autoRangeToolStripMenuItem_CheckedChanged,
                            // which rebuilds the color table and stores the value back.
                            autoRangeToolStripMenuItem.Checked = Convert.ToBoolean(oAutoRange);
                            if (!enableAutoRangeFunctionality)
                            {
                                autoRangeToolStripMenuItem.Checked = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Fills rcRect with the header color, draws a black outline and a dark gray inner outline,
        /// and centres columnHeader in the whole rectangle. The sizes shrink by 2 and 4 because a
        /// one-pixel pen draws a rectangle one pixel wider and taller than its size, which keeps
        /// both outlines inside rcRect.
        /// </summary>
        public void DrawHorizontalHeader(Graphics gc, System.Windows.Forms.PaintEventArgs e, Rectangle rcRect)
        {
            Brush clrbr = new SolidBrush(HeaderBackgroundColor);
            RectangleF rcR = new RectangleF(rcRect.Left, rcRect.Top, rcRect.Width, rcRect.Height);
            gc.FillRectangle(clrbr, rcR);
            gc.DrawRectangle(Pens.Black, rcR.Left, rcR.Top, rcR.Width - 2, rcR.Height - 2);
            gc.DrawRectangle(Pens.DarkGray, rcR.Left + 1, rcR.Top + 1, rcR.Width - 4, rcR.Height - 4);
            // Draw the text in the center of the header
            StringFormat sfrmt = new StringFormat();
            sfrmt.Alignment = StringAlignment.Center;
            sfrmt.LineAlignment = StringAlignment.Center;
            RectangleF rcText = new RectangleF(rcR.Left, rcR.Top, rcR.Width, rcR.Height);
            gc.DrawString(columnHeader, this.HeaderFont, Brushes.Black, rcText, sfrmt);
            clrbr.Dispose();
        }
        /// <summary>
        /// Paints the column header strip above the grid.
        /// </summary>
        private void splitContainer2_Panel1_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            DrawHorizontalHeader(gc, e, splitContainer2.Panel1.ClientRectangle);
        }

        private void splitContainer5_Panel1_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            DrawCornerHeader(gc, e, splitContainer5.Panel1.ClientRectangle);
        }
        /// <summary>
        /// Draws the same frame as the other headers but no text; it fills the corner above the row
        /// header.
        /// </summary>
        public void DrawCornerHeader(Graphics gc, PaintEventArgs e, Rectangle rcRect)
        {
            Brush clrbr = new SolidBrush(HeaderBackgroundColor);
            RectangleF rcR = new RectangleF(rcRect.Left, rcRect.Top, rcRect.Width, rcRect.Height);
            gc.FillRectangle(clrbr, rcR);
            gc.DrawRectangle(Pens.Black, rcR.Left, rcR.Top, rcR.Width - 2, rcR.Height - 2);
            gc.DrawRectangle(Pens.DarkGray, rcR.Left + 1, rcR.Top + 1, rcR.Width - 4, rcR.Height - 4);
            clrbr.Dispose();
        }
        /// <summary>
        /// Draws rowHeader with StringFormatFlags.DirectionVertical so the text runs top to bottom;
        /// the text box is 3 pixels narrower than the frame.
        /// </summary>
        public void DrawVerticalHeader(Graphics gc, PaintEventArgs e, Rectangle rcRect)
        {
            Brush clrbr = new SolidBrush(HeaderBackgroundColor);
            RectangleF rcR = new RectangleF(rcRect.Left, rcRect.Top, rcRect.Width, rcRect.Height);
            gc.FillRectangle(clrbr, rcR);
            gc.DrawRectangle(Pens.Black, rcR.Left, rcR.Top, rcR.Width - 2, rcR.Height - 2);
            gc.DrawRectangle(Pens.DarkGray, rcR.Left + 1, rcR.Top + 1, rcR.Width - 4, rcR.Height - 4);
            // Draw the text in the center of the header
            StringFormat sfrmt = new StringFormat(StringFormatFlags.DirectionVertical);
            sfrmt.Alignment = StringAlignment.Center;
            sfrmt.LineAlignment = StringAlignment.Center;
            RectangleF rcText = new RectangleF(rcR.Left, rcR.Top, rcR.Width - 3, rcR.Height);
            gc.DrawString(rowHeader, this.HeaderFont, Brushes.Black, rcText, sfrmt);
            clrbr.Dispose();
        }
        private void splitContainer5_Panel2_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            DrawVerticalHeader(gc, e, splitContainer5.Panel2.ClientRectangle);
        }
        /// <summary>
        /// Map button toggle. The first open lines the window's right edge up with the control's
        /// right edge, converted to screen coordinates; later opens reuse the location saved on
        /// close. The minimap is registered as a listener of the grid control so it receives the
        /// grid's messages. Unchecking the button closes the window.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // If there is no single grid configured, the minimap is never displayed.
            if (!IsSingleGrid)
            {
                return;
            }

            if (toolStripButton1.Checked)
            {
                if (minimap == null)
                {
                    minimap = new MiniMapForm();
                    minimap.AddListener(this);
                    minimap.MiniMapCtrl.GridCtrl = matrixGridLayout1.MatrixCtrl;
                    minimap.MiniMapCtrl.ViewRectangleColor = viewRectangleColor;
                    minimap.AdjustSize();
                    matrixGridLayout1.MatrixCtrl.AddListener(minimap.MiniMapCtrl);
                    if (!bMinimapInitialized)
                    {
                        bMinimapInitialized = true;
                        ptMinimapPosition = PointToScreen(new Point(ClientRectangle.Right - minimap.Width, ClientRectangle.Top));
                    }
                    minimap.Location = ptMinimapPosition;
                }
                minimap.Show();
            }
            else
            {
                if (minimap != null)
                {
                    minimap.Close();
                }
            }
        }
        /// <summary>
        /// The zoom buttons step the grid's zoom, then copy the resulting value into cgc so a later
        /// view switch restores it.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Zoom In
            matrixInterface.IncrementZoom();
            cgc.Zoom = matrixInterface.Zoom;
        }
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // Zoom Out
            matrixInterface.DecrementZoom();
            cgc.Zoom = matrixInterface.Zoom;
        }
        /// <summary>
        /// Despite the name, this returns true when any of the minimap, row order or column order
        /// windows is visible.
        /// </summary>
        public bool IsMapVisible()
        {
            bool bVisible = false;
            if (minimap != null)
            {
                if (minimap.Visible)
                {
                    bVisible = true;
                }
            }
            if (rowForm != null)
            {
                if (rowForm.Visible)
                {
                    bVisible = true;
                }
            }
            if (columnForm != null)
            {
                if (columnForm.Visible)
                {
                    bVisible = true;
                }
            }
            return bVisible;
        }
        /// <summary>
        /// Closes all three floating windows; the ordering windows' FormClosed handlers then reset
        /// their references and uncheck their buttons.
        /// </summary>
        public void CloseMap()
        {
            if (minimap != null)
            {
                minimap.Close();
            }
            if (rowForm != null)
            {
                rowForm.Close();
            }
            if (columnForm != null)
            {
                columnForm.Close();
            }
        }
        public bool HideSelectionOnBitmap
        {
            set
            {
                hideSelectionOnBitmap = value;
            }
            get
            {
                return hideSelectionOnBitmap;
            }
        }
        /// <summary>
        /// Swaps the default legend for a caller's control. The built-in legend is removed and
        /// hidden either way. With a non-null control the splitter moves so the legend panel fits
        /// it; for example, an 1096-wide container and an 80-wide control give SplitterDistance
        /// 1011, leaving an 84-wide panel after the 1-pixel splitter. The bitmap exports still draw
        /// matrixGridLegend1.
        /// </summary>
        public void SetLegend(UserControl userCtrl)
        {
            splitContainer3.Panel2.Controls.Remove(matrixGridLegend1);
            matrixGridLegend1.Hide();
            if (userCtrl != null)
            {
                splitContainer3.Panel2.Controls.Add(userCtrl);
                splitContainer3.SplitterDistance = splitContainer3.Width - userCtrl.Width - 5;
                userCtrl.Dock = DockStyle.Fill;
                userCtrl.Show();
            }
        }
        /// <summary>
        /// Builds an image of what the grid currently shows on screen, scaled to width, with
        /// headers and legend. It uses the same layout as GetBitmap(int) but leaves the zoom
        /// unchanged. It returns null when the grid gives no image or one of zero width.
        /// </summary>
        public Bitmap GetBitmapOfScreen(int width)
        {
            Bitmap b = matrixInterface.GetBitmapFromScreen();
            if (b == null)
            {
                return null;
            }
            if (b.Width <= 0)
            {
                return null;
            }
            // Height follows the capture's aspect ratio; for example, a 200 by 100 capture at
            // width 400 gives a ratio of 0.5 and an hImage of 200.
            float fHeightWidth = ((float)(b.Height) / (float)(b.Width));
            int hImage = (int)((float)width * fHeightWidth);
            // Header thickness comes from the corner panel: its width is the row header width and
            // its height the column header height.
            int ccLeft = this.splitContainer5.Panel1.Width;
            int ccTop = this.splitContainer5.Panel1.Height;
            if (gridViewOnly)
            {
                ccLeft = 0;
                ccTop = 0;
            }
            int nSpaceWidth        = 4;
            int nLegendWidth       = this.splitContainer3.Panel2.Width;
            int nLegendPlusSpacing = nLegendWidth + nSpaceWidth;

            // Layout from left to right is row headers, grid, a 4-pixel gap and legend; from top
            // to bottom it is column header, then grid. With a 25 by 25 corner, a 75-wide legend,
            // width 400 and hImage 200, the bitmap is 504 by 225.
            Bitmap bmPeptideMap = new Bitmap(width + ccLeft + nLegendPlusSpacing, hImage + ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics bmgraphics = Graphics.FromImage(bmPeptideMap);
            // The light gray background shows through in the gap and around a legend shorter than
            // the image.
            bmgraphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 0, bmPeptideMap.Width, bmPeptideMap.Height));
            Rectangle rcSrcRect = new Rectangle(0, 0, b.Width, b.Height);
            Rectangle rcDstRect = new Rectangle(ccLeft, ccTop, bmPeptideMap.Width - ccLeft - nLegendPlusSpacing, bmPeptideMap.Height - ccTop);
            // Scales the whole capture into the grid area of the final bitmap.
            bmgraphics.DrawImage(b, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
            b.Dispose();

            // Each header is drawn into its own bitmap of the target size and then copied in, so
            // the header painters always draw a rectangle that starts at the origin.
            if (!gridViewOnly)
            {
                // Need to Add the Headers
                Rectangle rcSrcClipRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcDstRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcSrcRect = new Rectangle(0, 0, ccLeft, ccTop);
                PaintEventArgs e = new PaintEventArgs(bmgraphics, rcSrcRect);
                Bitmap bSrc = new Bitmap(ccLeft, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics gc = Graphics.FromImage(bSrc);
                DrawCornerHeader(gc, e, rcSrcClipRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                // now do Horiztonal header
                rcSrcClipRect = new Rectangle(0, 0, width, ccTop);
                rcDstRect = new Rectangle(ccLeft, 0, width, ccTop);
                rcSrcRect = new Rectangle(0, 0, width, ccTop);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(width, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawHorizontalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                rcSrcClipRect = new Rectangle(0, 0, ccLeft, hImage);
                rcDstRect = new Rectangle(0, ccTop, ccLeft, hImage);
                rcSrcRect = new Rectangle(0, 0, ccLeft, hImage);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(ccLeft, hImage, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawVerticalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();
            }

            // True only when the legend panel's width is positive.
            if (nLegendPlusSpacing > nSpaceWidth)
            {
                Bitmap bmLegend;
                Rectangle rcDstLgndRect;
                // The legend is rendered for the full image height. A taller result is squeezed
                // into that height; a shorter one is centred vertically, so a 225 total height and
                // a 125-high legend give a shift of 50.
                bmLegend = this.matrixGridLegend1.GetBitmap(new Size(nLegendWidth, hImage + ccTop));

                if (bmLegend.Height > hImage + ccTop)
                {
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, 0, nLegendWidth, hImage + ccTop);
                }
                else
                {
                    int nShift = (hImage + ccTop - bmLegend.Height) / 2;
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, nShift, nLegendWidth, bmLegend.Height);
                }

                rcSrcRect = new Rectangle(0, 0, bmLegend.Width, bmLegend.Height);
                bmgraphics.DrawImage(bmLegend, rcDstLgndRect, rcSrcRect, GraphicsUnit.Pixel);
                bmLegend.Dispose();
            }

            return bmPeptideMap;
        }
        /// <summary>
        /// Renders the whole grid rather than only the visible part: the zoom scale is forced to 1
        /// while the grid draws its bitmap, then restored. The selection is left out when
        /// HideSelectionOnBitmap is true. The composition then matches GetBitmapOfScreen: scaled to
        /// width, headers unless GridViewOnly is set, and the legend on the right.
        /// </summary>
        public Bitmap GetBitmap(int width)
        {
            int saveZoom = matrixInterface.Zoom;

            // Make sure we return the full image
            matrixInterface.SetZoomScale(1);

            bool hideSel = hideSelectionOnBitmap;
            Bitmap b = matrixInterface.GetBitmap(hideSel);
            if (b == null)
            {
                return null;
            }
            if (b.Width <= 0)
            {
                return null;
            }
            float fHeightWidth = ((float)(b.Height) / (float)(b.Width));
            int hImage = (int)((float)width * fHeightWidth);
            int ccLeft = this.splitContainer5.Panel1.Width;
            int ccTop = this.splitContainer5.Panel1.Height;
            if (gridViewOnly)
            {
                ccLeft = 0;
                ccTop = 0;
            }
            int nSpaceWidth = 4;
            int nLegendWidth = this.splitContainer3.Panel2.Width;
            int nLegendPlusSpacing = nLegendWidth + nSpaceWidth;

            Bitmap bmPeptideMap = new Bitmap(width + ccLeft + nLegendPlusSpacing, hImage + ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics bmgraphics = Graphics.FromImage(bmPeptideMap);
            bmgraphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 0, bmPeptideMap.Width, bmPeptideMap.Height));
            Rectangle rcSrcRect = new Rectangle(0, 0, b.Width, b.Height);
            Rectangle rcDstRect = new Rectangle(ccLeft, ccTop, bmPeptideMap.Width - ccLeft - nLegendPlusSpacing, bmPeptideMap.Height - ccTop);
            bmgraphics.DrawImage(b, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
            b.Dispose();

            if (!gridViewOnly)
            {
                // Need to Add the Headers
                Rectangle rcSrcClipRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcDstRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcSrcRect = new Rectangle(0, 0, ccLeft, ccTop);
                PaintEventArgs e = new PaintEventArgs(bmgraphics, rcSrcRect);
                Bitmap bSrc = new Bitmap(ccLeft, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics gc = Graphics.FromImage(bSrc);
                DrawCornerHeader(gc, e, rcSrcClipRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                // now do Horiztonal header
                rcSrcClipRect = new Rectangle(0, 0, width, ccTop);
                rcDstRect = new Rectangle(ccLeft, 0, width, ccTop);
                rcSrcRect = new Rectangle(0, 0, width, ccTop);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(width, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawHorizontalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                rcSrcClipRect = new Rectangle(0, 0, ccLeft, hImage);
                rcDstRect = new Rectangle(0, ccTop, ccLeft, hImage);
                rcSrcRect = new Rectangle(0, 0, ccLeft, hImage);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(ccLeft, hImage, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawVerticalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();
            }

            if (nLegendPlusSpacing > nSpaceWidth)
            {
                Bitmap bmLegend;
                Rectangle rcDstLgndRect;
                bmLegend = this.matrixGridLegend1.GetBitmap(new Size(nLegendWidth, hImage + ccTop));

                if (bmLegend.Height > hImage + ccTop)
                {
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, 0, nLegendWidth, hImage + ccTop);
                }
                else
                {
                    int nShift = (hImage + ccTop - bmLegend.Height) / 2;
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, nShift, nLegendWidth, bmLegend.Height);
                }

                rcSrcRect = new Rectangle(0, 0, bmLegend.Width, bmLegend.Height);
                bmgraphics.DrawImage(bmLegend, rcDstLgndRect, rcSrcRect, GraphicsUnit.Pixel);
                bmLegend.Dispose();
            }

            // Restore the zoom
            matrixInterface.SetZoomScale(saveZoom);

            return bmPeptideMap;
        }
        /// <summary>
        /// Uses the control's current client width as the output width.
        /// </summary>
        public Bitmap GetBitmap()
        {
            return GetBitmap(ClientRectangle.Width);
        }
        /// <summary>
        /// Like GetBitmap(int), but the grid bitmap keeps its own size and the zoom is not changed.
        /// Width and hImage therefore come from the bitmap, no scaling happens, and the headers and
        /// legend are sized to match. SaveImageToDisk uses this method and treats any failure here
        /// as an image that is too large.
        /// </summary>
        public Bitmap GetFullBitmap(bool hideSelection)
        {
            Bitmap b = matrixInterface.GetBitmap(hideSelection);
            if (b == null)
            {
                return null;
            }
            if (b.Width <= 0)
            {
                return null;
            }
            int ccLeft = this.splitContainer5.Panel1.Width;
            int ccTop = this.splitContainer5.Panel1.Height;
            if (gridViewOnly)
            {
                ccLeft = 0;
                ccTop = 0;
            }
            int nSpaceWidth = 4;

            int nLegendWidth = this.splitContainer3.Panel2.Width;
            int nLegendPlusSpacing = nLegendWidth + nSpaceWidth;

            Bitmap bmPeptideMap;
            int width = b.Width;
            int hImage = b.Height;
            bmPeptideMap = new Bitmap(width + ccLeft + nLegendPlusSpacing, hImage + ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics bmgraphics = Graphics.FromImage(bmPeptideMap);
            bmgraphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 0, bmPeptideMap.Width, bmPeptideMap.Height));
            Rectangle rcSrcRect = new Rectangle(0, 0, b.Width, b.Height);
            Rectangle rcDstRect = new Rectangle(ccLeft, ccTop, bmPeptideMap.Width - ccLeft - nLegendPlusSpacing, bmPeptideMap.Height - ccTop);
            bmgraphics.DrawImage(b, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
            b.Dispose();

            if (!gridViewOnly)
            {
                // Need to Add the Headers
                Rectangle rcSrcClipRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcDstRect = new Rectangle(0, 0, ccLeft, ccTop);
                rcSrcRect = new Rectangle(0, 0, ccLeft, ccTop);
                PaintEventArgs e = new PaintEventArgs(bmgraphics, rcSrcRect);
                Bitmap bSrc = new Bitmap(ccLeft, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics gc = Graphics.FromImage(bSrc);
                DrawCornerHeader(gc, e, rcSrcClipRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                // now do Horiztonal header
                rcSrcClipRect = new Rectangle(0, 0, width, ccTop);
                rcDstRect = new Rectangle(ccLeft, 0, width, ccTop);
                rcSrcRect = new Rectangle(0, 0, width, ccTop);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(width, ccTop, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawHorizontalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();

                rcSrcClipRect = new Rectangle(0, 0, ccLeft, hImage);
                rcDstRect = new Rectangle(0, ccTop, ccLeft, hImage);
                rcSrcRect = new Rectangle(0, 0, ccLeft, hImage);
                e = new PaintEventArgs(bmgraphics, rcSrcRect);
                bSrc = new Bitmap(ccLeft, hImage, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                gc = Graphics.FromImage(bSrc);
                this.DrawVerticalHeader(gc, e, rcSrcRect);
                bmgraphics.DrawImage(bSrc, rcDstRect, rcSrcRect, GraphicsUnit.Pixel);
                bSrc.Dispose();
            }

            if (nLegendPlusSpacing > nSpaceWidth)
            {
                Bitmap bmLegend;
                Rectangle rcDstLgndRect;
                bmLegend = this.matrixGridLegend1.GetBitmap(new Size(nLegendWidth, hImage + ccTop));

                if (bmLegend.Height > hImage + ccTop)
                {
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, 0, nLegendWidth, hImage + ccTop);
                }
                else
                {
                    int nShift = (hImage + ccTop - bmLegend.Height) / 2;
                    rcDstLgndRect = new Rectangle(width + ccLeft + nSpaceWidth, nShift, nLegendWidth, bmLegend.Height);
                }

                rcSrcRect = new Rectangle(0, 0, bmLegend.Width, bmLegend.Height);
                bmgraphics.DrawImage(bmLegend, rcDstLgndRect, rcSrcRect, GraphicsUnit.Pixel);
                bmLegend.Dispose();
            }

            return bmPeptideMap;
        }
        /// <summary>
        /// Forwarded to the grid; the returned number is whatever the grid reports.
        /// </summary>
        public int SelectCellsByTag(object Tag, MatrixCell.TagNumber tagnumber)
        {
            return matrixInterface.SelectCellsByTag(Tag, tagnumber);
        }
        public void SetHeaderMinSize(string str)
        {
            matrixInterface.SetHeaderMinSize(str);
        }
        public void SetCellTextFitString(string str)
        {
            matrixInterface.SetCellTextFitString(str);
        }
        public bool ShowHeaderLabels
        {
            set
            {
                cgc.ShowHeaderLabels = value;
                matrixInterface.ShowHeaderLabels = value;
            }
            get
            {
                return cgc.ShowHeaderLabels;
            }
        }
        /// <summary>
        /// A null list is ignored instead of being passed on to the grid.
        /// </summary>
        public void SelectCells(ArrayList cells)
        {
            if (cells == null) return;
            matrixInterface.SelectCells(cells);
        }
        public void SelectCell(MatrixCell cell)
        {
            matrixInterface.SelectCell(cell);
        }

        /// <summary>
        /// Grid line and select border colors also go to cgc. The second select border color goes
        /// only to the grid, so a view switch restores cgc's SelectBorderColor2.
        /// </summary>
        public void SetGridLineColor(System.Drawing.Color clr)
        {
            cgc.GridLineColor = clr;
            matrixInterface.GridLineColor = clr;
        }
        public void SetSelectedBorder2Color(System.Drawing.Color clr)
        {
            matrixInterface.SelectBorderColor2 = clr;
        }
        public void SetSelectedBorderColor(System.Drawing.Color clr)
        {
            cgc.SelectBorderColor = clr;
            matrixInterface.SelectBorderColor = clr;
        }
        /// <summary>
        /// A null brush is ignored, and the brush is not stored in cgc.
        /// </summary>
        public void SetBackgroundBrush(System.Drawing.Brush brush)
        {
            if (brush == null)
            {
                return;
            }
            matrixInterface.BackgroundBrush = brush;
        }
        /// <summary>
        /// Takes row then column, while the grid's GetCell expects column then row, so the call
        /// passes them in the grid's order. A position with no cell is ignored.
        /// </summary>
        public void CenterViewOnCell(int row, int column)
        {
            MatrixCellUI cell = matrixInterface.GetCell(column, row);
            if (cell == null) return;
            matrixInterface.CenterViewOnCell(cell);
        }
        /// <summary>
        /// Looks up the UI cell that shows this data cell; nothing happens if the grid does not
        /// display it.
        /// </summary>
        public void CenterViewOnCell(MatrixCell cell)
        {
            MatrixCellUI cellUI = matrixInterface.GetCellUI(cell);
            if (cellUI == null) return;
            matrixInterface.CenterViewOnCell(cellUI);
        }
        public void EnsureCellVisible(int row, int column)
        {
            MatrixCellUI cell = matrixInterface.GetCell(column, row);
            if (cell == null) return;
            matrixInterface.EnsureCellVisible(cell);
        }
        public void EnsureCellVisible(MatrixCell cell)
        {
            MatrixCellUI cellUI = matrixInterface.GetCellUI(cell);
            if (cellUI == null) return;
            matrixInterface.EnsureCellVisible(cellUI);
        }
        /// <summary>
        /// Copies only the data cell's shape onto its UI cell and has the grid recolor that cell;
        /// other changes to the data cell are not picked up here.
        /// </summary>
        public void UpdateUICellDisplayProperty(MatrixCell cell)
        {
            MatrixCellUI cellUI = matrixInterface.GetCellUI(cell);
            if (cellUI == null) return;
            cellUI.Shape = cell.Shape;
            matrixInterface.UpdateCellColor(cellUI);
        }
        public void ClearSelection()
        {
            matrixInterface.ClearSelection();
        }
        /// <summary>
        /// Returns the data cells behind the grid's selected UI cells, in the grid's selection
        /// order, skipping null entries.
        /// </summary>
        public ArrayList GetSelection()
        {
            ArrayList selCell         = new ArrayList();
            ArrayList lstSelected     = matrixInterface.Selection;
            int       nNumberSelected = lstSelected.Count;
            for (int index = 0; index < nNumberSelected; index++)
            {
                MatrixCellUI selectedUICell = (MatrixCellUI)(lstSelected[index]);
                if (selectedUICell != null)
                    selCell.Add(selectedUICell.Cell);
            }

            return selCell;
        }

        /// <summary>
        /// Same walk as GetSelection, but returns the UI cells themselves.
        /// </summary>
        public ArrayList GetCellUISelection()
        {
            ArrayList selCellUI = new ArrayList();
            ArrayList lstSelected = matrixInterface.Selection;
            int nNumberSelected = lstSelected.Count;
            for (int index = 0; index < nNumberSelected; index++)
            {
                MatrixCellUI selectedUICell = (MatrixCellUI)(lstSelected[index]);
                if (selectedUICell != null)
                    selCellUI.Add(selectedUICell);
            }

            return selCellUI;
        }

        /// <summary>
        /// Returns null both when no UI cell exists at that position and when the grid throws.
        /// </summary>
        public MatrixCell GetCell(int col, int row)
        {
            try
            {
                MatrixCellUI selectedUICell = matrixInterface.GetCell(col, row);
                if (selectedUICell == null)
                {
                    return null;
                }
                return selectedUICell.Cell;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Keyed color lookups live only in the grid and are not stored in cgc.
        /// </summary>
        public void SetColorLookup(int key, ColorLookup value)
        {
            matrixInterface.SetColorLookup(key, value);
        }

        public void ClearColorLookup()
        {
            matrixInterface.ClearColorCodes();
        }

        public ColorLookup GetColorLookup(int key)
        {
            ColorLookup cl = matrixInterface.GetColorLookup(key);
            return cl;
        }

        public bool IsColorLookupDiscrete()
        {
            return matrixInterface.IsColorLookupDiscrete();
        }

        /// <summary>
        /// Color tables edited in the dialog, cached under "visibleData::TableName" so each data
        /// set keeps its own version of a named table. For example, data "Intensity" and table
        /// "Heat" give the key "Intensity::Heat".
        /// </summary>
        Hashtable colorLookupHashTable = new Hashtable();
        string visibleData = string.Empty;

        /// <summary>
        /// Chooses and applies a color table. A cached edited table for the current VisibleData and
        /// the generator's name takes priority over the generator itself. The chosen object becomes
        /// sourceColorTable, and its range is clamped in place to the grid's valid range. With auto
        /// range on, an auto-ranged copy is applied instead. A null generator changes nothing.
        /// </summary>
        private void SetColorLookupTable(ColorLookupTableGenerator generator)
        {
            if (generator == null)
            {
                return;
            }
            string key = string.Format("{0}::{1}", visibleData, generator.TableName);
            if (colorLookupHashTable.ContainsKey(key))
            {
                sourceColorTable = (ColorLookupTableGenerator)(colorLookupHashTable[key]);
            }
            else
            {
                sourceColorTable = generator;
            }
            // Clamp example with a valid range of 0 to 100: a min of -5 becomes 0 and a max of 200
            // becomes 100. If a min of 60 and a max of 40 remain, both are reset to 0 and 100.
            if (sourceColorTable.MinValue < matrixInterface.ValidDataRangeMin || sourceColorTable.MinValue > matrixInterface.ValidDataRangeMax)
            {
                sourceColorTable.MinValue = matrixInterface.ValidDataRangeMin;
            }
            if (sourceColorTable.MaxValue < matrixInterface.ValidDataRangeMin || sourceColorTable.MaxValue > matrixInterface.ValidDataRangeMax)
            {
                sourceColorTable.MaxValue = matrixInterface.ValidDataRangeMax;
            }
            if (sourceColorTable.MaxValue < sourceColorTable.MinValue)
            {
                sourceColorTable.MinValue = matrixInterface.ValidDataRangeMin;
                sourceColorTable.MaxValue = matrixInterface.ValidDataRangeMax;
            }
            // With auto range on, a table is applied only when no auto table exists yet and one
            // can be built. If building fails because auto range is disabled or there are no
            // values, nothing is applied. Callers that need a rebuild clear autoColorTable first,
            // as the Auto Range handler does.
            if (autoRangeToolStripMenuItem.Checked)
            {
                if (autoColorTable == null)
                {
                    CreateAutoColorRangeTable(sourceColorTable);
                    if (autoColorTable != null)
                    {
                        matrixInterface.SetColorTableFromGenerator(autoColorTable);
                        return;
                    }
                }
            }
            else
            {
                matrixInterface.SetColorTableFromGenerator(sourceColorTable);
            }
        }

        /// <summary>
        /// The table chosen by the user or a caller, before any auto ranging; both the editor and
        /// auto range start from it.
        /// </summary>
        private ColorLookupTableGenerator sourceColorTable;
        /// <summary>
        /// Copy of sourceColorTable with its range fitted to the current values; it is set to null
        /// whenever it must be rebuilt.
        /// </summary>
        private ColorLookupTableGenerator autoColorTable;		
		/// <summary>
		/// Always returns true; clamping and auto ranging happen in SetColorLookupTable.
		/// </summary>
		public bool LoadColorTableFromGenerator(ColorLookupTableGenerator generator)
		{
		      SetColorLookupTable(generator);
		      return true;
		}

		/// <summary>
		/// Returns the generator the grid holds, which may be the auto-ranged copy rather than
		/// sourceColorTable.
		/// </summary>
		public ColorLookupTableGenerator GetColorLookupTableGenerator()
        {
		return matrixInterface.TableGenerator;
        }

        /// <summary>
        /// Returns false if the dialog is cancelled or the file cannot be read into a generator.
        /// </summary>
        public bool LoadColorTableFromGeneratorWithDialog()
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                ColorLookupTableGenerator gen = ColorLookupTableGenerator.ReadFromFile(openFileDialog1.FileName);
                if (gen != null)
                {
                    SetColorLookupTable(gen);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Despite its name, this overload shows no dialog and saves the grid's current generator
        /// straight to FileName.
        /// </summary>
        public bool SaveColorTableGeneratorWithDialog(string FileName)
        {
            return matrixInterface.SaveColorTableGenerator(FileName);
        }

        public bool SaveColorTableGeneratorWithDialog()
        {
            if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                return matrixInterface.SaveColorTableGenerator(saveFileDialog1.FileName);
            }
            return false;
        }
        /// <summary>
        /// Replaces the label table. Labels are keyed by column index in a Hashtable, and setting a
        /// label overwrites any earlier one for the same index; row labels work the same way.
        /// </summary>
        public void ResetColumnLabels()
        {
            matrixInterface.ColumnNames = new Hashtable();
        }

        public void SetColumnLabel(int col, string label)
        {
            matrixInterface.ColumnNames[col] = label;
        }

        public void ResetRowLabels()
        {
            matrixInterface.RowNames = new Hashtable();
        }

        public void SetRowLabel(int row, string label)
        {
            matrixInterface.RowNames[row] = label;
        }
        public void ResetColorTable()
        {
            matrixInterface.ResetColorTable();
        }
        /// <summary>
        /// Picks a color map for the current data: bi-directional when the valid range straddles
        /// zero (for example -1 to 1), otherwise uni-directional (for example 0 to 10). The first
        /// *.xml file in strPath that loads and matches that direction is applied; files that fail
        /// to load or have the other direction are skipped. An empty path, any exception such as a
        /// missing folder, or no match returns false.
        /// </summary>
        public bool LoadDefaultColorMapFromDirectory(string strPath)
        {
            if (strPath.Length == 0)
            {
                return false;
            }
            ColorLookupTableGenerator.Direction eDir = ColorLookupTableGenerator.Direction.Uni_Directional;
            if (matrixInterface.ValidDataRangeMin < 0 && matrixInterface.ValidDataRangeMax > 0)
            {
                eDir = ColorLookupTableGenerator.Direction.Bi_Directional;
            }
            try
            {
                string[] strFiles = System.IO.Directory.GetFiles(strPath, "*.xml");
                foreach (string strFile in strFiles)
                {
                    ColorLookupTableGenerator tableGen = ColorLookupTableGenerator.ReadFromFile(strFile);
                    if (tableGen != null)
                    {
                        if (tableGen.DataDirection != eDir)
                        {
                            continue;
                        }
                        return LoadColorTableFromGenerator(tableGen);
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Size in cells, as reported by the grid.
        /// </summary>
        public Size MatrixGridSize
        {
            get
            {
                return matrixInterface.MatrixSize;
            }
        }
        public Size MatrixGridDrawSize
        {
            get
            {
                return matrixInterface.DrawMatrixSize;
            }
        }

        /// <summary>
        /// Sizes the grid's cell array. When both counts are positive, the legend is shown unless
        /// GridViewOnly is set, in which case it is hidden. Zero or negative counts leave the
        /// legend as it was. Any exception from the grid returns false.
        /// </summary>
        public bool InitMatrixArray(int columns, int rows)
        {
            try
            {
                matrixInterface.InitMatrixArray(columns, rows);
                if (columns > 0 && rows > 0)
                {
                    if (gridViewOnly)
                    {
                        toolStripButton5.Checked = false;
                        splitContainer3.Panel2Collapsed = true;
                    }
                    else
                    {
                        toolStripButton5.Checked = true;
                        splitContainer3.Panel2Collapsed = false;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When auto range is on, rebuilds the auto-ranged table from the current values so the
        /// range fits the data now in the cells. It then lays out the headers again, invalidates
        /// and redraws every cell, and repaints the three header panels this control paints.
        /// </summary>
        public void RefreshGrid()
        {
            if (autoRangeToolStripMenuItem.Checked)
            {
                // Called without clearing autoColorTable first, because CreateAutoColorRangeTable
                // resets it itself.
                CreateAutoColorRangeTable(sourceColorTable);
                if (autoColorTable != null)
                {
                    matrixInterface.SetColorTableFromGenerator(autoColorTable);
                }
            }

            matrixInterface.LayoutHeaders();
            matrixInterface.InvalidateAllCells();
            matrixInterface.RefreshGrid();
            splitContainer5.Panel1.Refresh();
            splitContainer5.Panel2.Refresh();
            splitContainer2.Panel1.Refresh();
        }

        /// <summary>
        /// Returns false instead of throwing when the grid rejects the position or the cell.
        /// </summary>
        public bool SetCell(int col, int row, MatrixCell cell)
        {
            try
            {
                matrixInterface.SetCell(col, row, cell);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Names the data currently shown. It forms the first part of the color table cache key, so
        /// a new value makes SetColorLookupTable look for a different cached table. A changed value
        /// also sets visibleDataChanged.
        /// </summary>
        public string VisibleData
        {
            set
            {
                if (visibleData != value)
                {
                    visibleDataChanged = true;
                }
                visibleData = value;
            }
            get
            {
                return visibleData;
            }
        }
        private bool visibleDataChanged = false;
        private bool setColorLookupRange = false;
        /// <summary>
        /// The valid data range lives in the grid, not in cgc, and a change of either bound sets
        /// setColorLookupRange. SetColorLookupTable, the color editor and the auto range dialog all
        /// clamp to or start from this range.
        /// </summary>
        public float ValidDataRangeMin
        {
            set
            {
                if (value != matrixInterface.ValidDataRangeMin)
                {
                    setColorLookupRange = true;
                }
                matrixInterface.ValidDataRangeMin = value;
            }
            get
            {
                return matrixInterface.ValidDataRangeMin;
            }
        }
        public float ValidDataRangeMax
        {
            set
            {
                if (value != matrixInterface.ValidDataRangeMax)
                {
                    setColorLookupRange = true;
                }
                
                matrixInterface.ValidDataRangeMax = value;
            }
            get
            {
                return matrixInterface.ValidDataRangeMax;
            }            
        }

        /// <summary>
        /// Column and row default to -1 when the raiser does not fill them in.
        /// </summary>
        public delegate void CellSelectedEventHandler(object sender, CellSelectedEventArgs e);
        public event CellSelectedEventHandler CellSelected;
        public class CellSelectedEventArgs : EventArgs
        {
            public MatrixCell HitCell;
            public int column = -1;
            public int row = -1;
        }
        public delegate void CellDeselectedEventHandler(object sender, CellSelectedEventArgs e);
        public event CellSelectedEventHandler CellDeselected;
        public delegate void CellSelectionChangedEventHandler(object sender, EventArgs e);
        public event CellSelectionChangedEventHandler CellSelectionChanged;

        /// <summary>
        /// Raises CellSelected for a UI cell; a null UI cell or one that shows no data raises
        /// nothing. OnCellDeselected below follows the same rule.
        /// </summary>
        public virtual void OnCellSelected(MatrixCellUI well)
        {
            if (well == null)
            {
                return;
            }
            if (well.Cell == null)
            {
                return;
            }
            CellSelectedEventArgs evt = new CellSelectedEventArgs();
            evt.HitCell = well.Cell;
            evt.column = well.Column;
            evt.row = well.Row;
            if (CellSelected != null)
            {
                CellSelected(this, evt);
            }
        }

        /// <summary>
        /// Raises CellSelectionChanged with empty args; handlers can read the selection through
        /// GetSelection.
        /// </summary>
        public virtual void OnCellSelectionChanged()
        {
            EventArgs evt = new EventArgs();
            if (CellSelectionChanged != null)
            {
                CellSelectionChanged(this, evt);
            }
        }

        public virtual void OnCellDeselected(MatrixCellUI well)
        {
            if (well == null)
            {
                return;
            }
            if (well.Cell == null)
            {
                return;
            }
            CellSelectedEventArgs evt = new CellSelectedEventArgs();
            evt.HitCell = well.Cell;
            evt.column = well.Column;
            evt.row = well.Row;
            if (CellDeselected != null)
            {
                CellDeselected(this, evt);
            }
        }

        /// <summary>
        /// Raised only after the color editor dialog is accepted, carrying the edited source table.
        /// </summary>
        public delegate void ColorLookupTableChangedEventHandler(object sender, ColorLookupTableChangedEvents e);
        public event ColorLookupTableChangedEventHandler ColorLookupTableChanged;

        public class ColorLookupTableChangedEvents : EventArgs
        {
            public ColorLookupTableGenerator generator;
        }

        private void OnColorLookupTableChanged(ColorLookupTableGenerator generator)
        {
            ColorLookupTableChangedEvents evt = new ColorLookupTableChangedEvents();
            evt.generator = generator;
            if (ColorLookupTableChanged != null)
            {
                ColorLookupTableChanged(this, evt);
            }
        }

        /// <summary>
        /// All four combo box events share one delegate type. The args class, despite its name,
        /// carries the selected index, the item's ToString text (empty when nothing is selected)
        /// and the item itself.
        /// </summary>
        public delegate void ComboBox1SelectionChangedEventHandler(object sender, ComboBoxSelectionChangedEventHandler e);
        public event ComboBox1SelectionChangedEventHandler ComboBox1SelectionChanged;
        public event ComboBox1SelectionChangedEventHandler ComboBox2SelectionChanged;
        public event ComboBox1SelectionChangedEventHandler ComboBox3SelectionChanged;
        public event ComboBox1SelectionChangedEventHandler ComboBox4SelectionChanged;

        public class ComboBoxSelectionChangedEventHandler : EventArgs
        {
            public int Index = 0;
            public string Text = "";
            public object Object;
        }

        /// <summary>
        /// When the selection is cleared the index is -1, the text stays empty and the object is
        /// null.
        /// </summary>
        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChangedEventHandler evt = new ComboBoxSelectionChangedEventHandler();
            evt.Index = ComboBox1.SelectedIndex;
            if (ComboBox1.SelectedItem != null)
            {
                evt.Text = ComboBox1.SelectedItem.ToString();
            }
            evt.Object = ComboBox1.SelectedItem;
            if (ComboBox1SelectionChanged != null)
            {
                ComboBox1SelectionChanged(this, evt);
            }
        }

        private void ComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChangedEventHandler evt = new ComboBoxSelectionChangedEventHandler();
            evt.Index = ComboBox2.SelectedIndex;
            if (ComboBox2.SelectedItem != null)
            {
                evt.Text = ComboBox2.SelectedItem.ToString();
            }
            evt.Object = ComboBox2.SelectedItem;
            if (ComboBox2SelectionChanged != null)
            {
                ComboBox2SelectionChanged(this, evt);
            }
        }

        private void ComboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChangedEventHandler evt = new ComboBoxSelectionChangedEventHandler();
            evt.Index = ComboBox3.SelectedIndex;
            if (ComboBox3.SelectedItem != null)
            {
                evt.Text = ComboBox3.SelectedItem.ToString();
            }
            evt.Object = ComboBox3.SelectedItem;
            if (ComboBox3SelectionChanged != null)
            {
                ComboBox3SelectionChanged(this, evt);
            }
        }

        private void ComboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChangedEventHandler evt = new ComboBoxSelectionChangedEventHandler();
            evt.Index = ComboBox4.SelectedIndex;
            if (ComboBox4.SelectedItem != null)
            {
                evt.Text = ComboBox4.SelectedItem.ToString();
            }
            evt.Object = ComboBox4.SelectedItem;
            if (ComboBox4SelectionChanged != null)
            {
                ComboBox4SelectionChanged(this, evt);
            }
        }

        /// <summary>
        /// Designer hook that forwards to the matching ComboBox handler above; the other three
        /// hooks do the same.
        /// </summary>
        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox1_SelectedIndexChanged(sender, e);
        }

        private void toolStripComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox2_SelectedIndexChanged(sender, e);
        }

        private void toolStripComboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox3_SelectedIndexChanged(sender, e);
        }

        private void toolStripComboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox4_SelectedIndexChanged(sender, e);
        }

        #region "IMatrixGridCtrlListener Members"
        /// <summary>
        /// Grid control messages from the single layout arrive here and become this control's
        /// public events. Selected and deselected messages with a null object are dropped, and obj
        /// must otherwise be a MatrixCellUI.
        /// </summary>
        public void PostMessage(MatrixGridCtrl.GridMessage msg, object obj)
        {
            if (msg == MatrixGridCtrl.GridMessage.CellSelected)
            {
                if (obj != null)
                {
                    OnCellSelected((MatrixCellUI)obj);
                }
            }
            if (msg == MatrixGridCtrl.GridMessage.CellDeselected)
            {
                if (obj != null)
                {
                    OnCellDeselected((MatrixCellUI)obj);
                }
            }
            if (msg == MatrixGridCtrl.GridMessage.SelectionChanged)
            {
                OnCellSelectionChanged();
            }
        }
        #endregion
        #region IMiniMapFormListener Members

        /// <summary>
        /// The minimap reports its closing here. The Map button is unchecked and the window's last
        /// location is kept for the next open before the reference is dropped.
        /// </summary>
        public void PostMessage(MiniMapForm.MiniMapFormMessage msg, object obj)
        {
            if (msg == MiniMapForm.MiniMapFormMessage.Closed)
            {
                this.toolStripButton1.Checked = false;
                ptMinimapPosition = minimap.Location;
                minimap = null;
            }
        }
        #endregion

        /// <summary>
        /// Opens the color editor with the valid range, the grid's values, the scheme folder and,
        /// when a source table exists, all its settings, with SerializableColor entries unwrapped
        /// to plain Colors. Unchecking Auto Range first runs its CheckedChanged handler, which
        /// reapplies the plain source table. On OK the edits are written back, creating a source
        /// table if there was none; the table is then applied, cached under
        /// "visibleData::TableName" and announced through ColorLookupTableChanged.
        /// </summary>
        private void ShowColorLookupEditor()
        {
            autoRangeToolStripMenuItem.Checked = false;
            
            ColorLookupGenerator color_gen = new ColorLookupGenerator();
            {
                color_gen.MinValidValue = matrixInterface.ValidDataRangeMin;
                color_gen.MaxValidValue = matrixInterface.ValidDataRangeMax;
                ColorLookupTableGenerator tableGen = sourceColorTable;
                color_gen.Values = matrixInterface.GetValueArray();
                color_gen.Path = this.ColorSchemePaths;
                color_gen.DirectionString_BiDirectional = directionStringBi;
                color_gen.DirectionString_UniDirectional = directionStringUni;
                if (tableGen != null)
                {
                    color_gen.TableName = tableGen.TableName;
                    color_gen.MaxValue = tableGen.MaxValue;
                    color_gen.MinValue = tableGen.MinValue;
                    color_gen.ColorInvalid = tableGen.InvalidColor;
                    color_gen.NumberOfColors = tableGen.NumberOfColors;
                    color_gen.InterpolationMode = tableGen.Interpolation;
                    color_gen.Direction = tableGen.DataDirection;
                    color_gen.ColorArray = new ArrayList();
                    for (int i = 0; i < tableGen.ColorArray.Count; i++)
                    {
                        ColorLookupTableGenerator.SerializableColor color = (ColorLookupTableGenerator.SerializableColor)(tableGen.ColorArray[i]);
                        color_gen.ColorArray.Add(color.color);
                    }
                }
                if (color_gen.ShowDialog(this) == DialogResult.OK)
                {
                    if (tableGen == null)
                    {
                        tableGen = new ColorLookupTableGenerator();
                        sourceColorTable = tableGen;
                    }
                    tableGen.TableName = color_gen.TableName;
                    tableGen.MaxValue = color_gen.MaxValue;
                    tableGen.MinValue = color_gen.MinValue;
                    tableGen.Interpolation = color_gen.InterpolationMode;
                    tableGen.InvalidColor = color_gen.ColorInvalid;
                    tableGen.NumberOfColors = color_gen.NumberOfColors;
                    tableGen.ColorArray = new ArrayList();
                    tableGen.DataDirection = color_gen.Direction;
                    tableGen.FilePath = color_gen.FilePath;
                    for (int i = 0; i < color_gen.ColorArray.Count; i++)
                    {
                        ColorLookupTableGenerator.SerializableColor color = new ColorLookupTableGenerator.SerializableColor();
                        color.color = (Color)(color_gen.ColorArray[i]);
                        tableGen.ColorArray.Add(color);
                    }

					// Applied before caching, so the cache stores the generator the grid now
					// holds.
					matrixInterface.SetColorTableFromGenerator(sourceColorTable);
                    string key = string.Format("{0}::{1}", visibleData, tableGen.TableName);
                    colorLookupHashTable[key] = matrixInterface.TableGenerator;
                    OnColorLookupTableChanged(sourceColorTable);
                }
            }
        }

        /// <summary>
        /// Edits the grid line color, selection color and grid visibility. On OK each value goes to
        /// the grid and cgc, and the Show Grid item is updated to match. All three values are also
        /// saved to the registry, with the colors stored as ARGB integers that LoadRegistryData
        /// reads back. Registry errors are ignored.
        /// </summary>
        private void ShowPreferences()
        {
            Preferences prefsDlg = new Preferences(); ;
            {
                prefsDlg.colorGrid = matrixInterface.GridLineColor;
                prefsDlg.colorSelection = matrixInterface.SelectBorderColor;
                prefsDlg.ShowGrid = matrixInterface.DrawGridLines;
                if (prefsDlg.ShowDialog(this) == DialogResult.OK)
                {
                    matrixInterface.SelectBorderColor = prefsDlg.colorSelection;
                    cgc.SelectBorderColor = prefsDlg.colorSelection;
                    matrixInterface.GridLineColor = prefsDlg.colorGrid;
                    cgc.GridLineColor = prefsDlg.colorGrid;
                    matrixInterface.DrawGridLines = prefsDlg.ShowGrid;
                    cgc.DrawGridLines = prefsDlg.ShowGrid;
                    showGridToolStripMenuItem.Checked = matrixInterface.DrawGridLines;


                    try
                    {
                        if (registryKey != null)
                        {

                            registryKey.SetValue("SelectBorderColor", matrixInterface.SelectBorderColor.ToArgb());
                            registryKey.SetValue("GridLineColor", matrixInterface.GridLineColor.ToArgb());
                            registryKey.SetValue("DrawGridLines", matrixInterface.DrawGridLines);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// The legend button is CheckOnClick, so Checked already holds the new state when this
        /// runs.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            if (toolStripButton5.Checked)
            {
                splitContainer3.Panel2Collapsed = false;
            }
            else
            {
                splitContainer3.Panel2Collapsed = true;
            }
        }

        /// <summary>
        /// Runs when the tooltip window asks for content. It finds the cell under the mouse, raises
        /// UpdateCellTooltip so callers can react, then clears the tooltip and lets the cell fill
        /// it. Nothing happens when no cell is under the mouse.
        /// </summary>
        private void tooltip_UpdateTooltip(object sender, TooltipForm.TooltipUpdateEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.sender == null)
            {
                return;
            }
            Point pt = Control.MousePosition;
            MatrixCellUI hitWell = matrixInterface.GetCellUnderMouse();
            if (hitWell != null)
            {
                if (hitWell != null)
                {
                    OnCellTooltipUpdate(this, hitWell);
                    tooltip.ClearTooltip();
                    hitWell.PopulateTooltipControl(tooltip);
                }
            }
        }

        #region IMatrixListener Members

        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);
        public event TooltipUpdateEventHandler UpdateTooltip;

        public class TooltipUpdateEventArgs : EventArgs
        {
            public MatrixCell cell;
            public ListBox listbox;
            public Image image;
            public Color valuecolor                     = Color.Black;
        }

        /// <summary>
        /// Clears the tooltip and passes the tooltip's list box in the args so UpdateTooltip
        /// handlers can add lines to it. An image set by a handler becomes the tooltip picture.
        /// </summary>
        public virtual void OnTooltipUpdate(MatrixCellUI cell)
        {
            if (cell == null)
            {
                return;
            }
            tooltip.ClearTooltip();
            TooltipUpdateEventArgs evt = new TooltipUpdateEventArgs();
            {
                evt.cell    = cell.Cell;
                evt.valuecolor = cell.CellColor;
                evt.listbox = tooltip.TipListBox;
            }
            if (UpdateTooltip != null)
            {
                UpdateTooltip(this, evt);
            }
            if (evt.image != null)
            {
                tooltip.TipImage = evt.image;
            }
        }

        public delegate void CellTooltipUpdateEventHandler(object sender, CellTooltipUpdateEventArgs e);
        public event CellTooltipUpdateEventHandler UpdateCellTooltip;

        public class CellTooltipUpdateEventArgs : EventArgs
        {
            public MatrixCell cell;
            public object sender;
        }

        /// <summary>
        /// Expects a non-null cell; its caller in this class checks for null first.
        /// </summary>
        public virtual void OnCellTooltipUpdate(object sender, MatrixCellUI cell)
        {
            CellTooltipUpdateEventArgs evt = new CellTooltipUpdateEventArgs();
            evt.cell = cell.Cell;
            evt.sender = sender;
            if (UpdateCellTooltip != null)
            {
                UpdateCellTooltip(this, evt);
            }
        }

        #endregion
        public void ClearApplicationContextMenu()
        {
            matrixInterface.ClearApplicationContextMenu();
        }
        /// <summary>
        /// Null menu data is ignored instead of being passed on to the grid.
        /// </summary>
        public void AddEventHubContextItems(DataTree menuItems)
        {
            if (menuItems == null)
            {
                return;
            }
            matrixInterface.AddEventHubContextItems(menuItems);
        }

        public void AppendApplicationContextMenu(ContextMenuStrip strip)
        {
            matrixInterface.AppendToApplicationContextMenu(strip);
        }

        /// <summary>
        /// Widens the drop-down list to fit the widest item, measured in this control's font, plus
        /// a 10-pixel margin; a width of 130 and a 170-pixel item give 180. Every item must be a
        /// string, because the loop casts each one.
        /// </summary>
        private void toolStripComboBox1_DropDown(object sender, EventArgs e)
        {
            int nWidthRightMargin = 10;
            int nWidthMax = toolStripComboBox1.DropDownWidth;
            foreach(string str in this.toolStripComboBox1.Items)
            {
                int nWidth = TextRenderer.MeasureText(str, this.Font).Width;
                if (nWidth > nWidthMax)
                {
                    nWidthMax = nWidth;
                }
            }
            this.toolStripComboBox1.DropDownWidth = nWidthMax + nWidthRightMargin;
        }

        /// <summary>
        /// Asks for a file, renders the full-size image with the selection hidden, and saves it in
        /// the format chosen by the extension, compared case-insensitively: png, tiff, gif or bmp,
        /// and JPEG for anything else. Any exception, including GetFullBitmap returning null, drops
        /// the image and shows the size error message. Cancelling the dialog does nothing.
        /// </summary>
        public void SaveImageToDisk()
        {
            DialogResult result = this.saveFileDialogImage.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                Image image = null;
                string strExt = null;
                try
                {
                    image = GetFullBitmap(true);
                    strExt = System.IO.Path.GetExtension(saveFileDialogImage.FileName).TrimStart('.');
                    if (strExt.ToUpper() == "PNG")
                    {
                        image.Save(this.saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    else if (strExt.ToUpper() == "TIFF")
                    {
                        image.Save(this.saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Tiff);
                    }
                    else if (strExt.ToUpper() == "GIF")
                    {
                        image.Save(this.saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Gif);
                    }
                    else if (strExt.ToUpper() == "BMP")
                    {
                        image.Save(this.saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                    else
                    {
                        image.Save(this.saveFileDialogImage.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                catch
                {
                    if (image != null)
                    {
                        image.Dispose();
                    }
                    image = null;
                }
                if (image == null)
                {
                    System.Windows.Forms.MessageBox.Show("The resulting image was too large to generate.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }

        }

        private void toolStripButtonSaveImage_Click(object sender, EventArgs e)
        {
            SaveImageToDisk();
        }

        /// <summary>
        /// Toggles the column order window, opening it 10 pixels right of and below the mouse or
        /// closing it if it is open. Its ChangeApplied raises CustomLayoutChanged, and its
        /// FormClosed clears the reference and unchecks the button. It works on matrixGridLayout1,
        /// the single-view layout; the row order button works the same way.
        /// </summary>
        private void toolStripColumnOrder_Click(object sender, EventArgs e)
        {
            if (columnForm == null)
            {
                columnForm = new CustomOrderForm(matrixGridLayout1, CustomOrderForm.OrderType.Columns, columnHeader);
                columnForm.Location = new Point(Control.MousePosition.X + 10, Control.MousePosition.Y + 10);
                columnForm.FormClosed += new FormClosedEventHandler(columnForm_FormClosed);
                columnForm.ChangeApplied += new EventHandler(columnForm_ChangeApplied);
                columnForm.Show(this);
            }
            else
            {
                columnForm.Close();
            }
        }

        void columnForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            columnForm = null;
            this.toolStripColumnOrder.Checked = false;
        }

        private void toolStripRowOrder_Click(object sender, EventArgs e)
        {
            if (rowForm == null)
            {
                rowForm = new CustomOrderForm(matrixGridLayout1, CustomOrderForm.OrderType.Rows, rowHeader);
                rowForm.Location = new Point(Control.MousePosition.X + 10, Control.MousePosition.Y + 10);
                rowForm.FormClosed += new FormClosedEventHandler(rowForm_FormClosed);
                rowForm.ChangeApplied += new EventHandler(rowForm_ChangeApplied);
                rowForm.Show(this);
            }
            else
            {
                rowForm.Close();
            }
        }

        public delegate void CustomLayoutChangedEventHandler(object sender, CustomLayoutEventArgs e);
        public event CustomLayoutChangedEventHandler CustomLayoutChanged;
        public class CustomLayoutEventArgs : EventArgs
        {
            public List<int> columnOrder;
            public List<int> rowOrder;
        }

        /// <summary>
        /// Both order handlers send the grid's current column and row orders together, whichever
        /// window applied the change.
        /// </summary>
        void rowForm_ChangeApplied(object sender, EventArgs e)
        {
            CustomLayoutEventArgs evt = new CustomLayoutEventArgs();
            evt.columnOrder = matrixInterface.OrderedCols;
            evt.rowOrder = matrixInterface.OrderedRows;
            
            if (CustomLayoutChanged != null)
            {
                CustomLayoutChanged(this, evt);
            }            
        }

        void columnForm_ChangeApplied(object sender, EventArgs e)
        {
            CustomLayoutEventArgs evt = new CustomLayoutEventArgs();
            evt.columnOrder = matrixInterface.OrderedCols;
            evt.rowOrder = matrixInterface.OrderedRows;

            if (CustomLayoutChanged != null)
            {
                CustomLayoutChanged(this, evt);
            }   
        }

        void rowForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            rowForm = null;
            this.toolStripRowOrder.Checked = false;
        }

        /// <summary>
        /// Builds autoColorTable for the current values. It starts by clearing the field and
        /// returns false when auto range is disabled, the source is null or the grid has no values.
        /// AutoSelectValueRangeDlg is used without being shown: given the values, the valid range
        /// and the source's direction, its MinValue and MaxValue become the range of a copy made
        /// with the copy constructor, so the source keeps its own range.
        /// </summary>
        private bool CreateAutoColorRangeTable(ColorLookupTableGenerator source)
        {
            autoColorTable = null;
            if (!enableAutoRangeFunctionality)
            {
                return false;
            }
            if (source == null)
            {
                return false;
            }
            AutoSelectValueRangeDlg rangeDlg = new AutoSelectValueRangeDlg();
            {
                rangeDlg.Values = matrixInterface.GetValueArray();
                if (rangeDlg.Values.Count == 0)
                {
                    return false;
                }
                rangeDlg.MinValidValue = matrixInterface.ValidDataRangeMin;
                rangeDlg.MaxValidValue = matrixInterface.ValidDataRangeMax;
                rangeDlg.Direction = source.DataDirection;
                ColorLookupTableGenerator tableGen = new ColorLookupTableGenerator(source);
                tableGen.MaxValue = rangeDlg.MaxValue;
                tableGen.MinValue = rangeDlg.MinValue;
                if (autoColorTable == null)
                {
                    autoColorTable = tableGen;
                    return true;
                }
                else
                {
                    if (tableGen.MaxValue == autoColorTable.MaxValue &&
                        tableGen.MinValue == autoColorTable.MinValue)
                    {
                        return false;
                    }
                    autoColorTable = tableGen;
                    return true;
                }
            }            
        }
        /// <summary>
        /// Showing cell text disables the zoom, fit and Show Grid controls and turns off
        /// double-buffered drawing; hiding it reverses both. The value is stored in cgc and the
        /// grid, then RefreshGrid redraws everything.
        /// </summary>
        public bool ShowCellText
        {
            set
            {
                cgc.ShowCellText = value;

                EnableZoomControls(!value);

                if (value)
                {
                    matrixInterface.DisableDoubleBufferDrawing();
                }
                else
                {
                    matrixInterface.EnableDoubleBufferDrawing();
                }
                matrixInterface.ShowCellText = value;

                // Refresh
                RefreshGrid();
            }
            get 
            { 
                return cgc.ShowCellText;    
            }
        }

        private void EnableZoomControls(bool enable)
        {
            toolStripButton2.Enabled = enable;
            toolStripButton3.Enabled = enable;
            toolStripFitDropDown.Enabled = enable;
            showGridToolStripMenuItem.Enabled = enable;
        }

        private void ediToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowColorLookupEditor();
        }

        private void autoRangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the auto table so that SetColorLookupTable rebuilds it when auto range is now on,
        /// or applies the plain source table when it is off. The new state is then saved to the
        /// registry.
        /// </summary>
        private void autoRangeToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            autoColorTable = null;
            SetColorLookupTable(sourceColorTable);
            if (registryKey != null)
            {
                registryKey.SetValue("AutoColorRange", autoRangeToolStripMenuItem.Checked);
            }
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowPreferences();
        }

        private void showCellTextToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            ShowCellText = this.showCellTextToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Show Grid is CheckOnClick; the new state goes to cgc, the grid and the registry before
        /// the grid is redrawn.
        /// </summary>
        private void showGridToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            cgc.DrawGridLines = showGridToolStripMenuItem.Checked;
            matrixInterface.DrawGridLines = cgc.DrawGridLines; 
            if (registryKey != null)
            {
                registryKey.SetValue("DrawGridLines", matrixInterface.DrawGridLines);
            }
            matrixInterface.RefreshGrid();
        }

        /// <summary>
        /// Each fit command lets the grid choose a zoom and copies it into cgc, so view switches
        /// keep it.
        /// </summary>
        private void autoToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            matrixInterface.AutoFit();
            cgc.Zoom = matrixInterface.Zoom;
        }

        private void widghtToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            matrixInterface.FitToWidth();
            cgc.Zoom = matrixInterface.Zoom;

        }

        private void heightToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            matrixInterface.FitToHeight();
            cgc.Zoom = matrixInterface.Zoom;
        }

        /// <summary>
        /// Multi grids are created hidden; this shows or hides the current one and does nothing in
        /// single view.
        /// </summary>
        public void MultiGridDisplayVisibility(bool visible)
        {
            if (matrixMultiGrid1 == null)
            {
                return;
            }
            matrixMultiGrid1.Visible = visible;
        }

        /// <summary>
        /// True while the View Options menu copies grid state into its check items, so their
        /// CheckedChanged handlers do not push the same values back and redraw the grid.
        /// </summary>
        private bool updatingCheck = false;
        /// <summary>
        /// Before the menu opens, updates two check items from the grid and shows them only in
        /// multi view.
        /// </summary>
        private void toolStripDropDownButton1_DropDownOpening(object sender, EventArgs e)
        {
            // Update Check values
            updatingCheck = true;
            this.showPanelColumnHeadersToolStripMenuItem.Checked = matrixInterface.ShowPanelColumnHeaders;
            this.sToolStripMenuItem.Checked = matrixInterface.ShowTitles;
            updatingCheck = false;

            // Hide the column header for single grid display
            if (viewConfiguration == ViewConfiguration.Multi)
            {
                showPanelColumnHeadersToolStripMenuItem.Visible = true;
                sToolStripMenuItem.Visible = true;
            }
            else
            {
                showPanelColumnHeadersToolStripMenuItem.Visible = false;
                sToolStripMenuItem.Visible = false;
            }
        }

        /// <summary>
        /// Ignored while the menu is updating its check items; otherwise the new state goes to cgc
        /// and the grid, and the grid is redrawn.
        /// </summary>
        private void showPanelColumnHeadersToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingCheck)
            {
                return;
            }
            cgc.ShowPanelColumnHeaders = this.showPanelColumnHeadersToolStripMenuItem.Checked;
            matrixInterface.ShowPanelColumnHeaders = cgc.ShowPanelColumnHeaders;
            matrixInterface.RefreshGrid();
        }

        private void sToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void sToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingCheck)
            {
                return;
            }
            cgc.ShowTitles = this.sToolStripMenuItem.Checked;
            matrixInterface.ShowTitles = cgc.ShowTitles;
            matrixInterface.RefreshGrid();
        }

        /// <summary>
        /// Settings that must outlive a grid when the view changes. The constructor copies them
        /// from a grid, replacing the field initializers, and ApplyGridConfiguration writes them
        /// onto another grid.
        /// </summary>
        private class CommonGridConfiguration
        {
            public Size BaseCellSize                    = new Size(10, 10);
            public Size BaseCellTextSize                = new Size(40, 40);
            public bool ShowCellText;
            public int Zoom;
            public bool DrawGridLines                   = true;
            public bool AutoFitHeaders                  = true;
            public bool ShowHeaderLabels;
            public Color GridLineColor                  = Color.Black;
            public int MaxZoom                          = 20;
            public Color SelectBorderColor              = Color.FromArgb(0, 0, 255);
            public Color SelectBorderColor2             = Color.FromArgb(0, 0, 255);
            public bool ShowColumnHeaders               = true;
            public bool ShowRowHeaders                  = true;
            public bool ShowTitles                      = true;
            public bool ShowPanelColumnHeaders          = true;
            public CommonGridConfiguration(IMatrixGridInterface iGrid)
            {
                this.ShowCellText                       = iGrid.ShowCellText;
                this.BaseCellSize                       = iGrid.BaseCellSize;
                this.BaseCellTextSize                   = iGrid.BaseCellTextSize;
                this.DrawGridLines                      = iGrid.DrawGridLines;
                this.AutoFitHeaders                     = iGrid.AutoFitHeaders;
                this.GridLineColor                      = iGrid.GridLineColor;
                this.MaxZoom                            = iGrid.MaxZoom;
                this.SelectBorderColor                  = iGrid.SelectBorderColor;
                this.SelectBorderColor2                 = iGrid.SelectBorderColor2;
                this.ShowColumnHeaders                  = iGrid.ShowColumnHeaders;
                this.ShowPanelColumnHeaders             = iGrid.ShowPanelColumnHeaders;
                this.ShowRowHeaders                     = iGrid.ShowRowHeaders;
                this.ShowHeaderLabels                   = iGrid.ShowHeaderLabels;
                this.ShowTitles                         = iGrid.ShowTitles;
                this.Zoom                               = iGrid.Zoom; 
            }
            /// <summary>
            /// Writes every stored setting to iGrid. MaxZoom is set before Zoom, so a grid that
            /// limits zoom by its maximum sees the new maximum first.
            /// </summary>
            public void ApplyGridConfiguration(IMatrixGridInterface iGrid)
            {
                iGrid.ShowCellText                      = this.ShowCellText;
                iGrid.BaseCellSize                      = this.BaseCellSize;
                iGrid.BaseCellTextSize                  = this.BaseCellTextSize;
                iGrid.DrawGridLines                     = this.DrawGridLines;
                iGrid.AutoFitHeaders                    = this.AutoFitHeaders;
                iGrid.GridLineColor                     = this.GridLineColor;
                iGrid.MaxZoom                           = this.MaxZoom;
                iGrid.SelectBorderColor                 = this.SelectBorderColor;
                iGrid.SelectBorderColor2                = this.SelectBorderColor2;
                iGrid.ShowColumnHeaders                 = this.ShowColumnHeaders;
                iGrid.ShowRowHeaders                    = this.ShowColumnHeaders;
                iGrid.ShowHeaderLabels                  = this.ShowHeaderLabels;
                iGrid.ShowTitles                        = this.ShowTitles;
                iGrid.Zoom                              = this.Zoom;
                iGrid.ShowPanelColumnHeaders            = this.ShowPanelColumnHeaders;
            }
        }
    }
}
