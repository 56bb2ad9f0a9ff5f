/*
 * Hosts a grid of cells with a column header strip, a row header strip, a corner header and an
 * optional title strip, all placed in nested SplitContainers. The constructor creates one
 * MatrixGridCtrl, gives it to the grid and to all three headers as GridCtrl, and registers each of
 * them as a listener. LayoutHeaders then sizes the header panels from font measurements taken by
 * the headers. Most public members forward directly to that shared controller, but the zoom and
 * fit methods also re-run LayoutHeaders so the header strips follow the new cell size. Grid
 * scrolling and hot tracking push state into the controller or repaint the headers, and GetBitmap
 * stitches the title, headers and grid into a single image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Collections;
using Pelmemex.VelnoRia.UIControls;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.MatrixUI
{
	public partial class MatrixGridLayout : UserControl, IMatrixGridInterface
	{
		/// <summary>
		/// The field is static, so setting HeaderFont on any instance changes the title font for
		/// every MatrixGridLayout.
		/// </summary>
		static Font headerFont = new Font (SystemFonts.DefaultFont, FontStyle.Bold);
		private MatrixGridCtrl matrixctrl;
		private string columnHeader = "I'm the Column Header";
		private string rowHeader = "I'm the Row Header";
		private Color headerBackgroundColor = Color.WhiteSmoke;
		private string gridTitle = "No Title";
		/// <summary>
		/// LayoutHeaders copies this value into the AutoFit flag of all three headers.
		/// </summary>
		private bool autoFitHeaders = true;
		/// <summary>
		/// When true, LayoutHeaders gives both header strips the larger of their two measured
		/// thicknesses.
		/// </summary>
		private bool syncHeaders = false;
		/// <summary>
		/// May be null; the checkbox methods then fall back to a fixed state or do nothing.
		/// </summary>
		private MatrixCalibratorSelector mcs;
		/// <summary>
		/// Inverted into the headers' ShowNumericIndex flag, so while this is false the row and
		/// column headers show numeric indices.
		/// </summary>
		private bool showHeaderLabels = false;
		private bool showColumnHeaders = true;
		private bool showPanelColumnHeaders = true;
		private bool showRowHeaders = true;
		private bool showTitles = true;

		#region properties

		/// <summary>
		/// The title strip height is not measured again when this changes; that happens only in
		/// AdjustGridTitleSize or LayoutHeaders.
		/// </summary>
		public Font HeaderFont {
			get { return headerFont; }
			set { headerFont = value; }
		}

		public string ColumnHeader {
			get { return columnHeader; }
			set { columnHeader = value; }
		}

		public string RowHeader {
			get { return rowHeader; }
			set { rowHeader = value; }
		}

		public Color HeaderBackgroundColor {
			get { return headerBackgroundColor; }
			set { headerBackgroundColor = value; }
		}

		/// <summary>
		/// The one controller shared by the grid and all three headers, created in the constructor
		/// and never replaced.
		/// </summary>
		public MatrixGridCtrl MatrixCtrl {
			get { return matrixctrl; }
		}

		public MatrixGrid MatrixGrid {
			get { return matrixGrid1; }
		}

		#endregion

		#region init

		public MatrixGridLayout ()
		{
			InitializeComponent ();
			// The controller has to exist before the children are wired, because each child
			// receives it as GridCtrl and is also added as a listener.
			matrixctrl = new MatrixGridCtrl ();
			matrixctrl.MatrixSize = new Size (0, 0);
			matrixGrid1.GridCtrl = matrixctrl;
			matrixctrl.AddListener (matrixGrid1);
			matrixGridHeader1.GridCtrl = matrixctrl;
			matrixctrl.AddListener (matrixGridHeader1);
			// The designer marks all three headers Vert; here the column header becomes Horz and
			// the corner header becomes Corner.
			matrixGridHeader1.Orientation = MatrixGridHeader.OrientationEnum.Horz;
			matrixGridHeader2.GridCtrl = matrixctrl;
			matrixctrl.AddListener (matrixGridHeader2);
			matrixGridHeader2.Orientation = MatrixGridHeader.OrientationEnum.Vert;
			// Only the row header is given a back reference to this layout.
			matrixGridHeader2.GridLayout = this;
			matrixGridHeader3.GridCtrl = matrixctrl;
			matrixctrl.AddListener (matrixGridHeader3);
			matrixGridHeader3.Orientation = MatrixGridHeader.OrientationEnum.Corner;
			// Runs once now and again in the Load handler.
			LayoutHeaders ();
		}

		/// <summary>
		/// Setting the title re-measures the title strip height but does not repaint the strip.
		/// </summary>
		public string GridTitle {
			get { return gridTitle; }
			set {
				gridTitle = value;
				AdjustGridTitleSize ();
			}

		}

		/// <summary>
		/// The title strip is splitContainer3.Panel1, which the designer starts collapsed, so no
		/// title shows until this is set to true.
		/// </summary>
		public bool ShowTitle {
			get { return !splitContainer3.Panel1Collapsed; }
			set { splitContainer3.Panel1Collapsed = !value; }
		}

		/// <summary>
		/// Computes how many lines of width the title needs and sets the title strip height to that
		/// many text heights plus 8 pixels. For example, a text width of 450 in a 200 pixel panel
		/// gives 2.25 + 0.5 = 2.75, which rounds to 3, so a 13 pixel line height yields 39 + 8 =
		/// 47. Math.Round rounds half to even, so a 400 pixel title in a 200 pixel panel gives 2.5
		/// and rounds to 2.
		/// </summary>
		public void AdjustGridTitleSize ()
		{
			Rectangle clientRectangle = splitContainer3.Panel1.ClientRectangle;
			// A panel that has no width yet leaves the splitter distance unchanged.
			if (clientRectangle.Width <= 0)
				return;
			Size textSize = TextRenderer.MeasureText (this.gridTitle, this.HeaderFont, new Size (clientRectangle.Width, clientRectangle.Height));
			int i = 1;
			if (textSize.Width > clientRectangle.Width) {
				i = (int)Math.Round ((float)textSize.Width / (float)clientRectangle.Width + 0.5f);
			}
			if (i < 1)
				i = 1;
			int h = i * textSize.Height;
			splitContainer3.SplitterDistance = h + 8;
		}

		#endregion

		#region methods

		/// <summary>
		/// Stop the scolling behavior.
		/// </summary>
		public void DisableAutoScroll ()
		{
			matrixGrid1.AutoScroll = false;
			matrixGrid1.AutoScrollMargin = new Size (0, 0);
		}

		public void HideRowHeader (bool hide)
		{
			// splitContainer1.Panel1 holds both the corner and the row header, so hiding the row
			// header also removes the corner.
			splitContainer1.Panel1Collapsed = hide;
		}

		public void HideColHeader (bool hide)
		{
			// This collapses only the column header; the corner stays in place above the row
			// header.
			splitContainer2.Panel1Collapsed = hide;
		}

		/// <summary>
		/// Height is cell height times row count plus 4, plus the title strip and its splitter when
		/// the title is shown. Width is cell width times column count plus 4. For example, 20x16
		/// cells in a 10 column by 8 row matrix give 204 by 132 without a title. Header strips are
		/// not counted.
		/// </summary>
		public Size GetDesiredSize ()
		{
			Size dsize = new Size ();
			Size sizCell = matrixctrl.CellSize;
			dsize.Height = sizCell.Height * matrixctrl.MatrixSize.Height + 4;
			if (!splitContainer3.Panel1Collapsed) {
				dsize.Height += splitContainer3.Panel1.Height;
				dsize.Height += splitContainer3.SplitterWidth;
			}
			sizCell = matrixctrl.CellSize;
			dsize.Width = (sizCell.Width * matrixctrl.MatrixSize.Width + 4);
			return dsize;
		}

		/// <summary>
		/// A null form is ignored, and only the grid itself is registered with the form.
		/// </summary>
		public void AddTooltipControls (TooltipForm form)
		{
			if (form != null) {
				form.AddControl (matrixGrid1);
			}
		}

		public bool AutoFitHeaders {
			get { return autoFitHeaders; }
			set {
				autoFitHeaders = value;
				LayoutHeaders ();
			}
		}

		/// <summary>
		/// Unlike AutoFitHeaders, setting this does not re-lay out; it takes effect at the next
		/// LayoutHeaders call.
		/// </summary>
		public bool SyncHeaderSize {
			get { return syncHeaders; }
			set { syncHeaders = value; }
		}

		/// <summary>
		/// The title height is adjusted first. AutoFit and numeric index flags are then pushed into
		/// the headers before any measuring, so the measurements reflect them.
		/// </summary>
		public void LayoutHeaders ()
		{
			AdjustGridTitleSize ();
			// Despite its name, this value is used as the minimum thickness in pixels of both
			// header strips.
			const int MIN_FONT_SIZE = 16;
			matrixGridHeader1.AutoFit = autoFitHeaders;
			matrixGridHeader2.AutoFit = autoFitHeaders;
			matrixGridHeader3.AutoFit = autoFitHeaders;
			matrixGridHeader1.ShowNumericIndex = !showHeaderLabels;
			matrixGridHeader2.ShowNumericIndex = !showHeaderLabels;
			/*
			 * Use the larger font between the two, and adjust both headers to use the same size
			 */
			// There are two passes. Calls with true settle each header's font size. After both
			// headers get the larger size, calls with false return the pixel size of the header
			// strip for that shared font. Swapping the order would size the panels for fonts that
			// are then changed.
			matrixGridHeader1.CalculateSplitterWidthNew (true);
			float fontSizeHoriz = matrixGridHeader1.FontSize;
			matrixGridHeader2.CalculateSplitterWidthNew (true);
			float fontSizeVert = matrixGridHeader2.FontSize;
			// For example, measured font sizes of 9 for the column header and 11 for the row
			// header give both headers size 11.
			float fs = Math.Max (fontSizeVert, fontSizeHoriz);
			matrixGridHeader1.FontSize = fs;
			matrixGridHeader2.FontSize = fs;
			int horzHeaderHeight = matrixGridHeader1.CalculateSplitterWidthNew (false);
			int vertHeaderWidth = matrixGridHeader2.CalculateSplitterWidthNew (false);
			if (syncHeaders) {
				// For example, a column header height of 20 and a row header width of 35 make both
				// 35.
				int maxHeaderSize = Math.Max (horzHeaderHeight, vertHeaderWidth);
				horzHeaderHeight = vertHeaderWidth = maxHeaderSize;
			}
			// A measured thickness of 10 is raised to 16.
			horzHeaderHeight = Math.Max (MIN_FONT_SIZE, horzHeaderHeight);
			vertHeaderWidth = Math.Max (MIN_FONT_SIZE, vertHeaderWidth);
			// The minimum size and the splitter distance get the same value, so the user cannot
			// drag the column header strip thinner than its measured height.
			splitContainer2.Panel1MinSize = horzHeaderHeight;
			splitContainer2.SplitterDistance = horzHeaderHeight;
			// splitContainer7 stacks the corner above the row header, so this matches the corner's
			// height to the column header strip.
			splitContainer7.Panel1MinSize = horzHeaderHeight;
			splitContainer7.SplitterDistance = horzHeaderHeight;
			// splitContainer1's left panel is the row header column, so its width becomes the
			// measured row header width.
			splitContainer1.Panel1MinSize = vertHeaderWidth;
			splitContainer1.SplitterDistance = vertHeaderWidth;
			matrixGridHeader1.Invalidate ();
			matrixGridHeader2.Invalidate ();
			matrixGridHeader3.Invalidate ();
			// The grid's scroll range is updated after the header panels have resized the space it
			// has.
			matrixGrid1.UpdateAutoScroll ();
			Refresh ();
		}

		#endregion

		#region overrides

		/// <summary>
		/// Background painting is skipped entirely; splitContainer3 fills the client area.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs e)
		{
		}

		#endregion

		#region event handlers
		/// <summary>
		/// The grid's AutoScrollPosition is copied into the shared controller, and both headers are
		/// repainted right away so they can follow the scroll offset.
		/// </summary>
		private void matrixGrid1_Scroll (object sender, ScrollEventArgs e)
		{
			matrixctrl.ScrollPosition = matrixGrid1.AutoScrollPosition;
			matrixGridHeader1.Refresh (); 
			matrixGridHeader2.Refresh (); 
		}

		/// <summary>
		/// The headers are only invalidated here, so they repaint on the next paint pass.
		/// </summary>
		private void matrixGrid1_CellHotTracked (object sender, MatrixGrid.CellHotTrackedEventArgs e)
		{
			matrixGridHeader1.Invalidate ();
			matrixGridHeader2.Invalidate ();
		}

		private void matrixGrid1_CellClicked (object sender, MatrixGrid.CellClickedEventArgs e)
		{
			if (e.CellClicked != null)
				;

		}

		private void MatrixGridLayout_TabIndexChanged (object sender, EventArgs e)
		{

		}

		/// <summary>
		/// The grid is invalidated, while both headers are refreshed immediately.
		/// </summary>
		private void MatrixGridLayout_SizeChanged (object sender, EventArgs e)
		{
			matrixGrid1.Invalidate ();
			matrixGridHeader1.Refresh ();
			matrixGridHeader2.Refresh ();
		}


		#endregion
		/// <summary>
		/// The proposed size is ignored; the result comes only from cell size, matrix size and the
		/// title strip.
		/// </summary>
		public override System.Drawing.Size GetPreferredSize (System.Drawing.Size proposedSize)
		{
			return GetDesiredSize ();
		}

		private void MatrixGridLayout_Load (object sender, System.EventArgs e)
		{
			// Header layout runs again once the control is loaded.
			LayoutHeaders ();
		}

		private void MatrixGridLayout_ClientSizeChanged (object sender, System.EventArgs e)
		{
		}

		private void splitContainer2_SplitterMoved (object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			// When the user drags the column header splitter, the corner height in splitContainer7
			// follows so the corner stays lined up with the column header.
			splitContainer7.SplitterDistance = splitContainer2.SplitterDistance;
		}

		/// <summary>
		/// Fills the rectangle in light gray, draws a black frame and then a dark gray frame one
		/// pixel inside it, and centers the title in HeaderFont. It is shared by the on-screen
		/// title paint and by GetBitmap.
		/// </summary>
		public void DrawTitleHeader (Graphics gc, System.Windows.Forms.PaintEventArgs e, Rectangle rcRect)
		{
			Brush hdrshadowbrush = new SolidBrush (System.Drawing.Color.LightGray);
			RectangleF hdrHead;
			hdrHead = new RectangleF (rcRect.Left, rcRect.Top, rcRect.Width, rcRect.Height);
			gc.FillRectangle (hdrshadowbrush, hdrHead);
			gc.DrawRectangle (Pens.Black, hdrHead.Left, hdrHead.Top, hdrHead.Width - 2, hdrHead.Height - 2);
			gc.DrawRectangle (Pens.DarkGray, hdrHead.Left + 1, hdrHead.Top + 1, hdrHead.Width - 4, hdrHead.Height - 4);
			StringFormat sf = new StringFormat ();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			RectangleF rcText = new RectangleF (hdrHead.Left, hdrHead.Top, hdrHead.Width, hdrHead.Height);
			gc.DrawString (this.gridTitle, this.HeaderFont, Brushes.Black, rcText, sf);
			hdrshadowbrush.Dispose ();
		}
		private void splitContainer3_Panel1_Paint (object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics gc = e.Graphics;
			DrawTitleHeader (gc, e, splitContainer3.Panel1.ClientRectangle);
		}

		private void MatrixGridLayout_KeyUp (object sender, System.Windows.Forms.KeyEventArgs e)
		{

		}

		public CheckBoxState GetCheckStateForCalibrator (int nRow)
		{
			// MixedHot is returned when no calibrator selector has been assigned.
			if (mcs == null) {
				return CheckBoxState.MixedHot; 
			}
			return mcs.GetCheckStateForCalibrator (nRow);
		}

		/// <summary>
		/// Without a selector nothing happens; otherwise the selector toggles the row and the whole
		/// layout repaints.
		/// </summary>
		public void ChangeCheckBoxState (int nRow)
		{
			if (mcs == null) {
				return;
			}
			mcs.ChangeCheckBoxState (nRow);
			Refresh ();
		}

		public MatrixCalibratorSelector CaliSelector {
			get { return mcs; }
			set { mcs = value; }
		}

		/// <summary>
		/// Setting Zoom directly does not call LayoutHeaders, unlike IncrementZoom, DecrementZoom
		/// and SetZoomScale.
		/// </summary>
		public int Zoom {
			get { return matrixctrl.Zoom; }
			set { matrixctrl.Zoom = value; }
		}

		public int MaxZoom {
			get { return matrixctrl.MaxZoom; }
			set { matrixctrl.MaxZoom = value; }
		}

		public Size BaseCellSize {
			get { return matrixctrl.BaseCellSize; }
			set { matrixctrl.BaseCellSize = value; }
		}

		public Size BaseCellTextSize {
			get { return matrixctrl.BaseCellTextSize; }
			set { matrixctrl.BaseCellTextSize = value; }
		}

		public bool DrawGridLines {
			get { return matrixctrl.DrawGridLines; }
			set { matrixctrl.DrawGridLines = value; }
		}

		public List<int> OrderedCols {
			get { return matrixctrl.OrderedCols; }
			set { matrixctrl.OrderedCols = value; }
		}

		public List<int> OrderedRows {
			get { return matrixctrl.OrderedRows; }
			set { matrixctrl.OrderedRows = value; }
		}

		public void AddEventHubContextItems (DataTree menuItems)
		{
			matrixctrl.AddEventHubContextItems (menuItems);
		}

		public void ClearApplicationContextMenu ()
		{
			matrixctrl.ClearApplicationContextMenu ();
		}

		public void AppendToApplicationContextMenu (ContextMenuStrip strip)
		{
			matrixctrl.AppendToApplicationContextMenu (strip);
		}

		public bool UseOrderedCols {
			get { return matrixctrl.UseOrderedCols; }
			set { matrixctrl.UseOrderedCols = value; }
		}

		public bool UseOrderedRows {
			get { return matrixctrl.UseOrderedRows; }
			set { matrixctrl.UseOrderedRows = value; }
		}

		public Size DrawMatrixSize {
			get { return matrixctrl.DrawMatrixSize; }
		}

		public Size MatrixSize {
			get { return matrixctrl.MatrixSize; }
			set { matrixctrl.MatrixSize = value; }
		}

		/// <summary>
		/// Forwards to the controller only; header sizes are not recalculated here.
		/// </summary>
		public void InitMatrixArray (int columns, int rows)
		{
			matrixctrl.InitMatrixArray (columns, rows);
		}

		public void SetColorTableFromGenerator (ColorLookupTableGenerator table)
		{
			matrixctrl.SetColorTableFromGenerator (table);
		}

		public void InvalidateAllCells ()
		{
			matrixctrl.InvalidateAllCells ();
		}

		public float ValidDataRangeMin {
			get { return matrixctrl.ValidDataRangeMin; }
			set { matrixctrl.ValidDataRangeMin = value; }
		}

		public float ValidDataRangeMax {
			get { return matrixctrl.ValidDataRangeMax; }
			set { matrixctrl.ValidDataRangeMax = value; }
		}

		public void SetCell (int col, int row, MatrixCell cell)
		{
			matrixctrl.SetCell (col, row, cell);
		}

		public void SetCellTextFitString (string str)
		{
			matrixctrl.SetCellTextFitString (str);
		}

		public int SelectCellsByTag (object Tag, MatrixCell.TagNumber tagnumber)
		{
			return matrixctrl.SelectCellsByTag (Tag, tagnumber);
		}

		public Brush BackgroundBrush {
			get { return matrixctrl.BackgroundBrush; }
			set { matrixctrl.BackgroundBrush = value; }
		}

		/// <summary>
		/// Same as the parameterless overload, except the caller decides the bAdvise flag passed to
		/// the controller.
		/// </summary>
		public void ClearSelection (bool bAdvise)
		{
			matrixctrl.ClearSelection (bAdvise);
		}

		public void UpdateCellColor (MatrixCellUI cellUI)
		{
			matrixctrl.UpdateCellColor (cellUI);
		}

		public ColorLookupTableGenerator TableGenerator {
			get { return matrixctrl.TableGenerator; }
		}

		public ColorLookup GetColorLookup (int key)
		{
			return matrixctrl.GetColorLookup (key);
		}

		public ArrayList GetValueArray ()
		{
			return matrixctrl.GetValueArray ();
		}

		public Color GridLineColor {
			get { return matrixctrl.GridLineColor; }
			set { matrixctrl.GridLineColor = value; }
		}

		public Color SelectBorderColor {
			get { return matrixctrl.SelectBorderColor; }
			set { matrixctrl.SelectBorderColor = value; }
		}

		public bool IsColorLookupDiscrete ()
		{
			return matrixctrl.IsColorLookupDiscrete ();
		}

		public MatrixCellUI GetCellUI (MatrixCell cell)
		{
			return matrixctrl.GetCellUI (cell);
		}

		public MatrixCellUI GetCell (int col, int row)
		{
			return matrixctrl.GetCell (col, row);
		}

		public void SelectCells (ArrayList cells)
		{
			matrixctrl.SelectCells (cells);
		}

		public Hashtable ColumnNames {
			get { return matrixctrl.ColumnNames; }
			set { matrixctrl.ColumnNames = value; }
		}

		public Hashtable RowNames {
			get { return matrixctrl.RowNames; }
			set { matrixctrl.RowNames = value; }
		}

		public void ResetColorTable ()
		{
			matrixctrl.ResetColorTable ();
		}

		public ArrayList Selection {
			get { return matrixctrl.Selection; }
		}

		public Hashtable ColorCodes {
			get { return matrixctrl.ColorCodes; }
		}

		public void SetColorLookup (int key, ColorLookup value)
		{
			matrixctrl.SetColorLookup (key, value);
		}

		public bool SaveColorTableGenerator (string strFileName)
		{
			return matrixctrl.SaveColorTableGenerator (strFileName);
		}

		public Color SelectBorderColor2 {
			get { return matrixctrl.SelectBorderColor2; }
			set { matrixctrl.SelectBorderColor2 = value; }
		}

		public bool SelectCell (MatrixCell cell)
		{
			return matrixctrl.SelectCell (cell);
		}

		public bool ShowCellText {
			get { return matrixctrl.ShowCellText; }
			set { matrixctrl.ShowCellText = value; }
		}

		public void ClearSelection ()
		{
			matrixctrl.ClearSelection ();
		}

		/// <summary>
		/// The zoom step changes cell size, so the header strips are re-measured afterwards.
		/// </summary>
		public void IncrementZoom ()
		{
			if (matrixctrl == null)
				return;
			matrixctrl.ZoomIn ();
			LayoutHeaders ();
		}

		public void DecrementZoom ()
		{
			if (matrixctrl == null)
				return;
			matrixctrl.ZoomOut ();
			LayoutHeaders ();
		}

		/// <summary>
		/// Captures the whole client area, including title and headers, at 24 bits per pixel
		/// through DrawToBitmap. The caller owns and must dispose the returned bitmap.
		/// </summary>
		public Bitmap GetBitmapFromScreen ()
		{
			Bitmap image;
			Rectangle myrect = new Rectangle (0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
			image = new System.Drawing.Bitmap (myrect.Width, myrect.Height, PixelFormat.Format24bppRgb);
			this.DrawToBitmap (image, this.ClientRectangle);
			return image;
		}

		public void SetZoomScale (int zoom)
		{
			if (matrixctrl == null)
				return;
			matrixctrl.ZoomScale (zoom);
			LayoutHeaders ();
		}

		/// <summary>
		/// A wider than tall grid area fits to width, otherwise to height. For example, the
		/// designer's 414x335 grid would call FitToWidth.
		/// </summary>
		public void AutoFit ()
		{
			Rectangle client = matrixGrid1.ClientRectangle;
			if (client.Width > matrixGrid1.ClientRectangle.Height)
				FitToWidth ();
			else
				FitToHeight ();
		}

		public void FitToWidth ()
		{
			// The auto scroll margin width is subtracted from the width passed to the controller.
			matrixctrl.FitToWidth (matrixGrid1.ClientRectangle.Width - matrixGrid1.AutoScrollMargin.Width);
			LayoutHeaders ();
		}

		public void FitToHeight ()
		{
			matrixctrl.FitToHeight (matrixGrid1.ClientRectangle.Height);
			LayoutHeaders ();
		}

		public void CenterViewOnCell (MatrixCellUI cellui)
		{
			matrixGrid1.CenterViewOnCell (cellui);
		}

		public void EnsureCellVisible (MatrixCellUI cellui)
		{
			matrixGrid1.EnsureCellVisible (cellui);
		}

		/// <summary>
		/// Both headers get the same fit string before the layout is measured again.
		/// </summary>
		public void SetHeaderMinSize (string str)
		{
			matrixGridHeader1.FitString = str;
			matrixGridHeader2.FitString = str;
			LayoutHeaders ();
		}

		public void RefreshGrid ()
		{
			matrixGrid1.Refresh ();
		}

		public void DisableDoubleBufferDrawing ()
		{
			matrixGrid1.DisableDoubleBufferDrawing ();
		}

		public void EnableDoubleBufferDrawing ()
		{
			matrixGrid1.EnableDoubleBufferDrawing ();
		}

		/// <summary>
		/// Returns a new composite image that the caller must dispose, or null when there is no
		/// controller or any step throws. For example, a 200x160 grid, a 30x20 corner and a 40
		/// pixel title with both headers shown give a 231x221 image. The corner is drawn at (0,40),
		/// the column header at (31,40), the row header at (0,61) and the grid at (31,61).
		/// </summary>
		public Bitmap GetBitmap (bool bHideSelection)
		{
			if (matrixctrl == null)
				return null;
			Bitmap matrixbmp = null;
			Bitmap hzHeaderbmp = null;
			Bitmap vtHeaderbmp = null;
			Bitmap crnHeaderbmp = null;
			Bitmap compositebmp = null;
			try {
				matrixbmp = matrixctrl.GetBitmap (bHideSelection);
				hzHeaderbmp = matrixGridHeader1.GetBitmap ();
				vtHeaderbmp = matrixGridHeader2.GetBitmap ();
				// All four part images are fetched even when the headers are hidden; the finally
				// block disposes each one.
				crnHeaderbmp = matrixGridHeader3.GetBitmap ();
				// The title, when shown, goes on top. Headers go into the image only when both row
				// and column headers are shown; otherwise only the grid is drawn below the title.
				bool bVisible = !splitContainer1.Panel1Collapsed && !splitContainer2.Panel1Collapsed;
				int outw = matrixbmp.Width + 1;
				if (bVisible)
					outw += crnHeaderbmp.Width;
				int outh = matrixbmp.Height + 1;
				if (bVisible)
					outh += crnHeaderbmp.Height;
				// The title strip's current on-screen height is added to the image height only
				// when the title is shown.
				if (!splitContainer3.Panel1Collapsed)
					outh += splitContainer3.Panel1.Height;
				Rectangle outRect = new Rectangle (0, 0, outw, outh);
				compositebmp = new System.Drawing.Bitmap (outRect.Width, outRect.Height, PixelFormat.Format24bppRgb);
				Graphics gc = Graphics.FromImage (compositebmp);
				gc.FillRectangle (Brushes.LightGray, outRect);
				int yTitle = 0;
				if (!splitContainer3.Panel1Collapsed) {
					Rectangle titleRect = new Rectangle (0, 0, splitContainer3.Panel1.Width, splitContainer3.Panel1.Height);
					Rectangle rcDest = new Rectangle (0, 0, titleRect.Width, titleRect.Height);
					Rectangle rcSource = new Rectangle (0, 0, titleRect.Width, titleRect.Height);
					PaintEventArgs pe = new PaintEventArgs (gc, rcSource);
					// The title is drawn into its own bitmap with the same routine used on screen,
					// then copied to the top of the composite.
					Bitmap titlebmp = new System.Drawing.Bitmap (titleRect.Width, titleRect.Height, PixelFormat.Format24bppRgb);
					Graphics gc2 = Graphics.FromImage (titlebmp);
					DrawTitleHeader (gc2, pe, rcSource);
					gc.DrawImage (titlebmp, rcDest, rcSource, GraphicsUnit.Pixel);
					titlebmp.Dispose ();
					yTitle = splitContainer3.Panel1.Height;
				}
				if (bVisible) {
					gc.DrawImage (crnHeaderbmp, 0, yTitle);
					gc.DrawImage (hzHeaderbmp, crnHeaderbmp.Width + 1, yTitle);
					gc.DrawImage (vtHeaderbmp, 0, yTitle + crnHeaderbmp.Height + 1);
					gc.DrawImage (matrixbmp, crnHeaderbmp.Width + 1, yTitle + crnHeaderbmp.Height + 1);
				} else {
					gc.DrawImage (matrixbmp, 0, yTitle);
				}
			} catch {
				if (compositebmp != null)
					compositebmp.Dispose ();
				compositebmp = null;
			} finally {
				if (matrixbmp != null) {
					matrixbmp.Dispose ();
				}
				if (hzHeaderbmp != null) {
					hzHeaderbmp.Dispose ();
				}
				if (vtHeaderbmp != null) {
					vtHeaderbmp.Dispose ();
				}
				if (crnHeaderbmp != null) {
					crnHeaderbmp.Dispose ();
				}
			}
			return compositebmp;
		}



		public MatrixCellUI GetCellUnderMouse ()
		{
			if (matrixctrl == null)
				return null;
			// The mouse position is turned from screen coordinates into grid client coordinates,
			// then GridPoint maps it into the grid's own coordinate space before the controller
			// hit tests it.
			Point clientpt = matrixGrid1.PointToClient (Control.MousePosition);
			Point pt = matrixGrid1.GridPoint (clientpt);
			return matrixctrl.HitTest (pt);
		}

		#region properties
		/// <summary>
		/// Changing labels switches the headers between names and numeric indices, so the layout is
		/// measured again.
		/// </summary>
		public bool ShowHeaderLabels {
			get { return showHeaderLabels; }
			set {
				showHeaderLabels = value;
				LayoutHeaders ();
			}
		}

		public bool ShowColumnHeaders {
			get { return showColumnHeaders; }
			set { showColumnHeaders = value; }
		}

		public bool ShowPanelColumnHeaders {
			get { return showPanelColumnHeaders; }
			set { showPanelColumnHeaders = value; }
		}

		public bool ShowRowHeaders {
			get { return showRowHeaders; }
			set { showRowHeaders = value; }
		}

		public bool ShowTitles {
			get { return showTitles; }
			set { showTitles = value; }
		}
		#endregion
		/// <summary>
		/// Clears the controller's color code table in place, so anyone holding the ColorCodes
		/// reference also sees it empty.
		/// </summary>
		public void ClearColorCodes ()
		{
			matrixctrl.ColorCodes.Clear ();
		}
	}
}
