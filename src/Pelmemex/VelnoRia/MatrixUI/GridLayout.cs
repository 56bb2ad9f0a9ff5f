/*
 * Puts a title panel, a column header, a row header, a corner header and a matrix grid in a
 * two-column, three-row table, and gives all four matrix controls one shared MatrixGridCtrl,
 * created and registered with each as a listener in the constructor. Layout runs through
 * LayoutHeaders, which sizes the title row, sets the header row height and header column width,
 * and updates grid scrolling. Zoom, header-label and visibility changes all end in LayoutHeaders,
 * while grid scrolling copies its position into the shared controller and repaints the headers.
 * Bitmap capture changes drawing flags on the controller and the grid for one draw, then puts them
 * back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.MatrixUI
{
    public partial class GridLayout : UserControl
    {
        /// <summary>
        /// Created once in the constructor and never reassigned in this class, so the null checks
        /// in the zoom and hit-test methods do not trip after construction.
        /// </summary>
        private MatrixGridCtrl matrixctrl;
        /// <summary>
        /// Static, so one font is shared by every GridLayout; setting HeaderFont on one instance
        /// changes how the title is measured and drawn in all of them.
        /// </summary>
        private static Font headerFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        private Color headerBackgroundColor = Color.WhiteSmoke;
        private string gridTitle = "No Title";
        /// <summary>
        /// Starts false, so headers show numeric indexes (ShowNumericIndex true) until labels are
        /// turned on.
        /// </summary>
        private bool showHeaderLabels;
        private bool showTitle = true;

        #region Constructors

        public GridLayout()
        {
            InitializeComponent();
                    
            //-- setup the core grid matrix control
            //
            matrixctrl = new MatrixGridCtrl();
            // The matrix starts with zero rows and columns until a caller sizes the controller.
            matrixctrl.MatrixSize = new Size(0, 0);
            
            matrixGrid1.GridCtrl = matrixctrl;
            // The grid and each header are registered as listeners of the same controller, so one
            // controller change reaches all four views.
            matrixctrl.AddListener(matrixGrid1);


            matrixGridHeader1.GridCtrl = matrixctrl;
            matrixctrl.AddListener(matrixGridHeader1);
            // The designer sets all three headers to Vert; the orientations are set here at run
            // time, making the top header horizontal and the top-left cell the corner.
            matrixGridHeader1.Orientation = Pelmemex.VelnoRia.MatrixUI.MatrixGridHeader.OrientationEnum.Horz;


            matrixGridHeader2.GridCtrl = matrixctrl;
            matrixctrl.AddListener(matrixGridHeader2);
            matrixGridHeader2.Orientation = Pelmemex.VelnoRia.MatrixUI.MatrixGridHeader.OrientationEnum.Vert;


            matrixGridHeader3.GridCtrl = matrixctrl;
            matrixctrl.AddListener(matrixGridHeader3);
            matrixGridHeader3.Orientation = Pelmemex.VelnoRia.MatrixUI.MatrixGridHeader.OrientationEnum.Corner;


            // This overrides the designer's AutoScroll = true on the grid.
            matrixGrid1.AutoScroll = false;
            
            // Runs once during construction; the Load handler runs it again when header sizes are
            // known.
            LayoutHeaders();
        }

        #endregion Constructors

        #region MatrixCtrl Property

        public MatrixGridCtrl MatrixCtrl
        {
            get { return matrixctrl; }
        }

        #endregion


        /// <summary>
        /// Returns the matrix's grid control.
        /// </summary>
        public MatrixGrid MatrixGrid
        {
            get { return matrixGrid1; }
        }

        #region Properties

        public Color HeaderBackgroundColor
        {
            get { return headerBackgroundColor; }
            set { headerBackgroundColor = value; }
        }

        public string GridTitle
        {
            get
            {
                return gridTitle;
            }
            set
            {
                gridTitle = value;
                // A new title can wrap onto a different number of lines, so the title row height
                // is measured again.
                AdjustGridTitleSize();
            }
        }

        public bool ShowTitle
        {
            get
            {
                return showTitle;
            }
            set
            {
                showTitle = value;
                panelTitle.Visible = value;
                // With showTitle false, AdjustGridTitleSize collapses row 0 to zero height.
                AdjustGridTitleSize();
            }
        }

        /// <summary>
        /// Centers the drawing scroll window at the specified cell
        /// </summary>
        /// <param name="cellui">Cell on which to center the view</param>
        public void CenterViewOnCell(MatrixCellUI cellui)
        {
            matrixGrid1.CenterViewOnCell(cellui);
        }


        /// <summary>
        /// Scrolls (if necessary) so the specified cell is visible
        /// </summary>
        /// <param name="cellui">Cell to be visible</param>
        public void EnsureCellVisible(MatrixCellUI cellui)
        {
            matrixGrid1.EnsureCellVisible(cellui);
        }

        private void matrixGrid1_Scroll(object sender, ScrollEventArgs e)
        {
            // The grid's scroll position is copied into the shared controller first, and only then
            // are both headers repainted at once with Refresh, so they paint after the controller
            // holds the new offset.
            matrixctrl.ScrollPosition = matrixGrid1.AutoScrollPosition;
            matrixGridHeader1.Refresh();
            matrixGridHeader2.Refresh();
        }

        #endregion



        /// <summary>
        /// Measures the title with HeaderFont inside the panel's client size and estimates wrapped
        /// lines as round(textWidth / panelWidth + 0.5). For example, a 250-pixel title in a
        /// 100-pixel panel gives round(3.0) = 3 lines, so 13-pixel lines make row 0 45 pixels high
        /// (3 × 13 + 6). A ratio of exactly 2 gives 2.5, which Math.Round's default to-even
        /// rounding turns into 2.
        /// </summary>
        public void AdjustGridTitleSize()
        {
            //-- setup the height of the "Grid Title" control
            if (!showTitle)
            {
                tableLayoutPanel1.RowStyles[0].Height = 0;
                return;
            }

            Rectangle rcRect = panelTitle.ClientRectangle;
            Size size = TextRenderer.MeasureText(gridTitle, HeaderFont,
                new Size(rcRect.Width, rcRect.Height));

            int numRows = 1;
            if (size.Width > rcRect.Width)
            {
                numRows = (int)Math.Round((float)size.Width / (float)rcRect.Width + 0.5f);
            }
            if (numRows < 1)
            {
                numRows = 1;
            }

            int newHeight = numRows * size.Height;
            tableLayoutPanel1.RowStyles[0].Height = newHeight + 6;
        }

        /// <summary>
        /// Returns -1 while the title is hidden, and the setter does nothing then. A height set
        /// here stays only until the next AdjustGridTitleSize, which runs on every title change and
        /// every LayoutHeaders call.
        /// </summary>
        public int GridTitleSize
        {
            get
            {
                if (!showTitle)
                {
                    return -1;
                }
                return (int)tableLayoutPanel1.RowStyles[0].Height;
            }
            set
            {
                if (showTitle)
                {
                    tableLayoutPanel1.RowStyles[0].Height = value;
                }
            }
        }


        public void DisableAutoScroll()
        {
            matrixGrid1.AutoScroll = false;
            matrixGrid1.AutoScrollMargin = new Size(0, 0);
        }

        public void ShowRowHeader(bool show)
        {
            // LayoutHeaders checks Visible and collapses the header column to width 0 when the row
            // header is hidden.
            matrixGridHeader2.Visible = show;
            LayoutHeaders();
        }

        public void ShowColHeader(bool show)
        {
            // A hidden column header makes LayoutHeaders set the header row height to 0.
            matrixGridHeader1.Visible = show;
            LayoutHeaders();
        }

        /// <summary>
        /// Adds the absolute-sized title row, header row and header column to the controller's
        /// matrix size plus one pixel. For example, a 200×100 matrix with a 19-pixel title and
        /// 16-pixel headers gives 217×136. The auto-sized grid row and column are not read here.
        /// </summary>
        public Size GetDesiredSize()
        {
            Size matSize = matrixctrl.CalculateSize();
            int height = matSize.Height + 1;

            height += Convert.ToInt32(tableLayoutPanel1.RowStyles[0].Height);
            height += Convert.ToInt32(tableLayoutPanel1.RowStyles[1].Height); 

            int width = matSize.Width + 1;
            width += Convert.ToInt32(tableLayoutPanel1.ColumnStyles[0].Width);


            return new Size(width, height);
        }

        public MatrixCellUI GetCellUnderMouse()
        {
            if (matrixctrl == null)
            {
                return null;
            }

            Point posScreen = Control.MousePosition;

            Point posGrid = matrixGrid1.PointToClient(Control.MousePosition);

            // The screen mouse position is turned into grid client coordinates, then into grid
            // coordinates by GridPoint, and the controller hit-tests that point.
            Point posCell = matrixGrid1.GridPoint(posGrid);

            return matrixctrl.HitTest(posCell);
        }

        /// <summary>
        /// Only the matrix grid is added to the tooltip form, not the headers or the title; a null
        /// form is ignored.
        /// </summary>
        public void AddTooltipControls(TooltipForm form)
        {
            if (form != null)
            {
                form.AddControl(matrixGrid1);
            }
        }

        /// <summary>
        /// Draws the whole control, border included, as currently shown, into a 24-bit bitmap the
        /// size of the client area. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetBitmapFromScreen()
        {
            Bitmap bitmap;

            Rectangle rect = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
            bitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            
            this.DrawToBitmap(bitmap, this.ClientRectangle);
            return bitmap;
        }


        /// <summary>
        /// Grid lines are turned on and selection drawing is turned off in both the controller and
        /// the grid, then only the table panel is drawn, and the three saved flags are put back
        /// afterward.
        /// </summary>
        public Bitmap GetFullBitmap()
        {
            Bitmap bitmap;

            Rectangle rect = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
            bitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            bool showGridLines = matrixctrl.DrawGridLines;
            bool showGridSelection = matrixctrl.DrawSelection;
            bool drawGridSelection = matrixGrid1.DrawSelection;

            // some special settings for full graphics capture
            matrixctrl.DrawGridLines = true;
            matrixctrl.DrawSelection = false;
            matrixGrid1.DrawSelection = false;

            // DrawToBitmap() works for all windows (not just main ones),
            //  other methods (via Graphics) require an open window 

            tableLayoutPanel1.DrawToBitmap(bitmap, this.ClientRectangle);


            // restore settings
            matrixctrl.DrawGridLines = showGridLines;
            matrixctrl.DrawSelection = showGridSelection;
            matrixGrid1.DrawSelection = drawGridSelection;

            return bitmap;
        }


        /// <summary>
        /// Grid lines are hidden, the controller's selection is drawn only when bHideSelection is
        /// false, and the grid's own selection drawing is always off. If drawing throws, the partly
        /// made bitmap is disposed and null is returned, with the flags still put back.
        /// </summary>
        public Bitmap GetBitmap( bool bHideSelection )
        {
            bool showGridLines = matrixctrl.DrawGridLines;
            bool showGridSelection = matrixctrl.DrawSelection;
            bool drawGridSelection = matrixGrid1.DrawSelection;

            matrixctrl.DrawGridLines = false;
            matrixctrl.DrawSelection = !bHideSelection;
            matrixGrid1.DrawSelection = false;

            Bitmap bitmap = null;

            try
            {
                Rectangle rect = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
                bitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                tableLayoutPanel1.DrawToBitmap(bitmap, this.ClientRectangle);

            } catch
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                bitmap = null;
            }

            // restore
            matrixctrl.DrawGridLines = showGridLines;
            matrixctrl.DrawSelection = showGridSelection;
            matrixGrid1.DrawSelection = drawGridSelection;

            return bitmap;
        }




        #region ShowHeaderLabels Property

        /// <summary>
        /// Setting this reruns LayoutHeaders, which passes the inverse to both headers'
        /// ShowNumericIndex.
        /// </summary>
        public bool ShowHeaderLabels
        {
            set
            {
                showHeaderLabels = value;
                LayoutHeaders();
            }
            get { return showHeaderLabels; }
        }

        #endregion


        #region LayoutHeaders()

        /// <summary>
        /// Sizes the title row first, then uses the column header's splitter width, with a 16-pixel
        /// minimum, for both the header row height and the header column width. For example, a
        /// splitter width of 12 gives 16 and a width of 24 gives 24. Grid scrolling is updated last
        /// and the control repaints at once.
        /// </summary>
        public void LayoutHeaders()
        {
            AdjustGridTitleSize();

            matrixGridHeader1.ShowNumericIndex = !showHeaderLabels;
            int scrollWidth = matrixGridHeader1.CalculateSplitterWidth();
            int headerSize = 16;

            matrixGridHeader2.FontText = matrixGridHeader1.FontText;
            // The row header takes the column header's font and the opposite VertText setting.
            matrixGridHeader2.VertText = !matrixGridHeader1.VertText;

            if(!matrixGridHeader1.Visible)
            {
                tableLayoutPanel1.RowStyles[1].Height = 0;
            } else { 
               tableLayoutPanel1.RowStyles[1].Height = Math.Max(scrollWidth, headerSize);
            }
            matrixGridHeader1.Invalidate();


            matrixGridHeader2.ShowNumericIndex = !showHeaderLabels;

            if (!matrixGridHeader2.Visible)
            {
                tableLayoutPanel1.ColumnStyles[0].Width = 0;
            } else { 
                tableLayoutPanel1.ColumnStyles[0].Width = Math.Max(scrollWidth, headerSize);
            }
            matrixGridHeader2.Invalidate();

            matrixGrid1.UpdateAutoScroll();
            this.Refresh();

        }

        #endregion LayoutHeaders()


        #region SetMinHeaderSize()

        /// <summary>
        /// Both headers get the same FitString, then the header sizes are laid out again.
        /// </summary>
        public void SetHeaderMinSize(string str)
        {
            matrixGridHeader1.FitString = str;
            matrixGridHeader2.FitString = str;

            LayoutHeaders();
        }

        #endregion SetMinHeaderSize()


        #region SetZoomScale() ZoomIn() ZoomOut()

        /// <summary>
        /// Always relays out after zooming, while IncrementZoom and DecrementZoom relay out only
        /// when Zoom actually changed, so a zoom step that leaves Zoom unchanged skips the layout
        /// pass.
        /// </summary>
        public void SetZoomScale(int zoom)
        {
            if (matrixctrl == null)
            {
                return;
            }

            matrixctrl.ZoomScale( zoom );
            LayoutHeaders();

        }

        public void IncrementZoom()
        {
            if (matrixctrl == null)
            {
                return;
            }

            int Zoom = matrixctrl.Zoom;
            matrixctrl.ZoomIn();

            if (matrixctrl.Zoom != Zoom)
            {
                LayoutHeaders();
            }
        }


        public void FitToWidth(int width)
        {
            if (matrixctrl == null)
            {
                return;
            }

            // Unlike the zoom methods, no LayoutHeaders call follows here.
            matrixctrl.FitToWidth(width);
        }

        public void FitToHeight(int height)
        {
            if (matrixctrl == null)
            {
                return;
            }

            matrixctrl.FitToHeight(height);
        }


        public void DecrementZoom()
        {
            if (matrixctrl == null)
            {
                return;
            }

            int Zoom = matrixctrl.Zoom;
            matrixctrl.ZoomOut();

            if (matrixctrl.Zoom != Zoom)
            {
                LayoutHeaders();
            }
        }

        #endregion OnZoom()

        private void matrixGrid1_CellHotTracked(object sender, MatrixGrid.CellHotTrackedEventArgs e)
        {
            // Invalidate queues a later repaint of both headers when the hot-tracked cell changes,
            // instead of painting at once.
            matrixGridHeader1.Invalidate();
            matrixGridHeader2.Invalidate();
        }

        private void matrixGrid1_CellClicked(object sender, MatrixGrid.CellClickedEventArgs e)
        {
            MatrixCellUI cellui = e.CellClicked;
        }

        #region UserControl Overrides



        /// <summary>
        /// Leaving out the base call means the control's background is never erased.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void MatrixGridLayout_TabIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The grid is invalidated for a later repaint, while both headers are repainted at once.
        /// </summary>
        private void MatrixGridLayout_SizeChanged(object sender, EventArgs e)
        {
            matrixGrid1.Invalidate();
            matrixGridHeader1.Refresh();
            matrixGridHeader2.Refresh();
        }


        /// <summary>
        /// The proposed size is ignored; the size always comes from the matrix and header sizes in
        /// GetDesiredSize.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            return GetDesiredSize();
        }


        public void RefreshGrid()
        {
            matrixGrid1.Refresh();
        }

        private void MatrixGridLayout_Load(object sender, EventArgs e)
        {

            //-- do initial layout of headers - need to show valid headers first
            //-- however initial header size will be off.  Must do it after form is loaded and
            //-- headers determine their actual dimensions 
            LayoutHeaders();


        }

        private void MatrixGridLayout_ClientSizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills rcRect with light gray, draws a black outline and a dark gray outline inset by one
        /// pixel, then centers gridTitle with HeaderFont in both directions. headerBackgroundColor
        /// is not read here.
        /// </summary>
        public void DrawTitleHeader(System.Drawing.Graphics gc, PaintEventArgs e, Rectangle rcRect)
        {
            // Draw header
            Brush brHeader = new SolidBrush(Color.LightGray);

            RectangleF rect = new RectangleF((float)rcRect.Left, (float)rcRect.Top, (float)rcRect.Width, (float)rcRect.Height);
            gc.FillRectangle(brHeader, rect);

            gc.DrawRectangle(Pens.Black, rect.Left, rect.Top, rect.Width, rect.Height - 1);
            gc.DrawRectangle(Pens.DarkGray, rect.Left + 1, rect.Top + 1, rect.Width - 2, rect.Height - 3);

            //-- draw the text
            StringFormat stringFormat = new StringFormat( );
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;

            RectangleF textRect = new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height);
            gc.DrawString(gridTitle, HeaderFont, Brushes.Black, textRect, stringFormat);

            brHeader.Dispose( );
        }
        #endregion UserControl Overrides

        public Font HeaderFont
        {
            get
            {
                return headerFont;
            }
            set
            {
                // This replaces the static font for all instances, and the title height is not
                // measured again until AdjustGridTitleSize next runs.
                headerFont = value;
            }
        }



        private void panelTitle_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            // The title panel is painted with its own client rectangle, so the title box fills the
            // whole of row 0.
            DrawTitleHeader(gc, e, panelTitle.ClientRectangle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base disposal of the UserControl also disposes its child controls.
            base.Dispose(disposing);
        }


    }
}
