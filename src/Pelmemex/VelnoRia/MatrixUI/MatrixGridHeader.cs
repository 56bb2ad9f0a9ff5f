/*
 * Draws the row, column or corner header of a matrix grid control and turns mouse and key input on
 * it into grid selections. Each paint, whether on screen or into a bitmap, walks the grid's draw
 * list. It fills hot-track and highlight overlays, draws separators and labels, and rebuilds
 * hitRects. HitTest, the tooltip and the mouse handlers read those rectangles, so hit testing
 * reflects the last paint. A left-button drag fixes hitAnchor and a highlighted range that
 * mouse-up turns into a selection, while a plain click selects one row, one column, or everything
 * from the corner. The splitter-width methods choose a font for sample text and leave it in the
 * shared label font that painting uses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.MatrixUI {
    public partial class MatrixGridHeader : UserControl , IMatrixGridCtrlListener {

        /// <summary>
        /// Maps each row or column index, boxed as int, to its cell rectangle in unscrolled
        /// coordinates; the whole table is replaced on every draw.
        /// </summary>
        Hashtable           hitRects = new Hashtable();                         // contains items and associated rectangles
        /// <summary>
        /// When true, labels are 1-based numbers (index i shows i+1); otherwise they are the grid's
        /// column or row names.
        /// </summary>
        public bool         ShowNumericIndex = true;
        /// <summary>
        /// Created lazily by the Orientation setter, and only for row or column headers, so a
        /// corner header keeps it null; Dispose releases it.
        /// </summary>
        private SingleTooltipForm 
                            tooltip = null;
        private string      fontFace = "Veranda";
        /// <summary>
        /// Read only by CalculateSplitterWidthNew, where it sizes the sample text from the average
        /// name length when numeric labels are off.
        /// </summary>
        private bool        autoFit = true;
        private float       fontSize = 12f;
        /// <summary>
        /// Set by both splitter-width methods; when true, labels in either orientation are drawn
        /// with vertical text direction.
        /// </summary>
        private bool        vertText = false;
        /// <summary>
        /// Label font shared by the sizing methods and painting; every replacement disposes the
        /// previous instance, and drawing falls back to an 8-point font when it is still null.
        /// </summary>
        private Font        ftText = null;
        /// <summary>
        /// Sample text measured by the sizing methods when no numeric or name-based sample replaces
        /// it.
        /// </summary>
        public string       FitString = "XXXXXX";
        /// <summary>
        /// The fitting loops try thicknesses from the Min value up to one less than the Max value.
        /// </summary>
        public Size         MinHeaderSize = new Size(16, 16);
        public Size         MaxHeaderSize = new Size(48, 48);
        /// <summary>
        /// Static, so changing these bounds affects every header instance.
        /// </summary>
        public static Single    MinFontSize = 5f;
        public static Single    MaxFontSize = 12f;
        private MatrixGridLayout mgl = null;
        /// <summary>
        /// When set, row headers draw a check box per row and clicks or drags toggle those boxes
        /// through it.
        /// </summary>
        public MatrixGridLayout GridLayout { 
            get { return mgl; }
            set { mgl = value; }
        }
        
        public enum OrientationEnum {
            Vert, Horz, Corner
        }
        protected OrientationEnum orientation = OrientationEnum.Corner;
        public OrientationEnum Orientation {
            get { return orientation; }
            // The first assignment of Horz or Vert creates and wires the tooltip; setting Corner
            // afterwards leaves the existing tooltip in place.
            set {
                orientation = value;
                if (tooltip == null && orientation != OrientationEnum.Corner) {
                    tooltip = new SingleTooltipForm();
                    tooltip.UpdateTooltip +=
                        new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                    tooltip.AddControl(this);
                    tooltip.Offset = new Point(20, 20);
                    tooltip.TipDelayMS = 250;
                }
            }
        }

        /// <summary>
        /// The grid this header mirrors for sizes, scroll position, names and selection; HitTest
        /// returns -1 while it is null, so mouse selection does nothing.
        /// </summary>
        protected MatrixGridCtrl gridctrl = null;
        public MatrixGridCtrl GridCtrl {
            get { return gridctrl; }
            set { gridctrl = value; }
        }

        /// <summary>
        /// Indices painted with a translucent overlay: the hovered index, or during a drag the
        /// grid's range between the anchor and the current index.
        /// </summary>
        List<int> Highlighed = new List<int>();
        /// <summary>
        /// Index under the pointer when a left-button drag started; -1 means no drag is in
        /// progress.
        /// </summary>
        private int hitAnchor = -1;

        public string FontFace {
            get { return fontFace; }
            set { fontFace = value; }
        }

        public bool AutoFit {
            get { return autoFit; }
            set { autoFit = value; }
        }

        public bool VertText {
            get { return vertText; }
            set { vertText = value; }
        }

        public Single FontSize {
            get { return fontSize; }
            set { fontSize = value;  }
        }

        /// <summary>
        /// The setter disposes the previous font, so a font handed in earlier must not be used
        /// after it is replaced.
        /// </summary>
        public Font FontText {
            get { return ftText; }
            set {
                if (ftText != null) ftText.Dispose();
                ftText = value; 
            }
        }

        /// <summary>
        /// Returns the header thickness in pixels that fits the sample text and stores the chosen
        /// font in ftText; -1 without a grid, 16 for a corner header. With numeric labels, a 250×40
        /// matrix measures "250", while a 30×40 matrix gives 40, raised to 99, so at least two
        /// digits are always measured.
        /// </summary>
        public int CalculateSplitterWidth() {
            if (gridctrl == null) return -1;
            string str = FitString;
            if (ShowNumericIndex) {
                Size s = gridctrl.MatrixSize;
                int max = Math.Max(s.Width, gridctrl.MatrixSize.Height);
                if (max < 100) max = 99;
                str = max.ToString();
            }
           
            using (Graphics gc = this.CreateGraphics()) {
                Rectangle rect = new Rectangle(0, 0, gridctrl.CellSize.Width, gridctrl.CellSize.Height);
                // if orientation is horz
                if (Orientation == OrientationEnum.Horz) {
                    float max = 6f;
                    float size = 12f;                
                    rect = new Rectangle(0, 0, gridctrl.CellSize.Width, this.MinHeaderSize.Height);
                    if (FontFitter.FitFont(gc, fontFace, rect, str, MaxFontSize, max, ref size)) {                    
                        if (ftText != null) ftText.Dispose();
                        ftText = new Font(fontFace, size);
                        Size sizo = TextRenderer.MeasureText(str, ftText);
                        vertText = false;
                        return sizo.Height+2;
                    }
                    // Otherwise vertical text is tried with heights growing from
                    // MinHeaderSize.Height, keeping 2 pixels spare, and the first height that fits
                    // is returned.
                    vertText = true;
                    // does not fit horizonatally, try vertically
                    for (int i = MinHeaderSize.Height; i < MaxHeaderSize.Height; ++i) {
                        // The size is passed by ref, so each attempt restarts from 12 rather than
                        // from the previous attempt's value.
                        size = 12f;
                        rect = new Rectangle(0, 0, gridctrl.CellSize.Width, i-2);
                        if (FontFitter.FitFont(gc, fontFace, rect, str, MaxFontSize, max, ref size, true)) {                        
                            if (ftText != null) ftText.Dispose();
                            ftText = new Font(fontFace, size);
                            return i;
                        }                 
                    }
                    // we couldn't fit it vertically in the largest size
                    if (ftText != null) ftText.Dispose();
                    ftText = new Font(fontFace, MinFontSize);
                    return MaxHeaderSize.Height;
                } else if (Orientation == OrientationEnum.Vert) {
                
                    // Column of row headers: text stays horizontal and the width grows from 16 up
                    // to 47 by default, keeping 2 pixels spare against the cell height.
                    float max = 12f;
                    float min = MinFontSize;
                    vertText = false;
                    for (int i = MinHeaderSize.Width; i < MaxHeaderSize.Width; ++i) {
                        max = 12f;
                        rect = new Rectangle(0, 0, i-2, gridctrl.CellSize.Height);
                        if (FontFitter.FitFont(gc, fontFace, rect, str, MaxFontSize, min, ref max)) {
                            if (ftText != null) ftText.Dispose();
                            ftText = new Font(fontFace, max);
                            return i;
                        }                    
                    }   
                    if (ftText != null) ftText.Dispose();
                    ftText = new Font(fontFace, MinFontSize);
                    return MaxHeaderSize.Width;
                }
            }

            return 16;
        }






        /// <summary>
        /// Alternative sizing that returns the measured width of a sample string of X characters.
        /// With numeric labels it has one more X than the digits of the larger matrix dimension. A
        /// 12×8 matrix gives 12, raised to 999, so "XXXX"; 150×20 also gives "XXXX". With names and
        /// autoFit on, the length is the rounded-up average of the non-empty names: "A" and "BCD"
        /// average 2, giving "XX". If every name is empty, FitString is kept.
        /// </summary>
        public int CalculateSplitterWidthNew(bool adjustFont) {
            
            if (gridctrl == null) return -1;

            string str = FitString;
            if (ShowNumericIndex) {
                Size s = gridctrl.MatrixSize;
                int max = Math.Max(s.Width, gridctrl.MatrixSize.Height);
                if (max < 100) max = 999;
                string fullStr = max.ToString();
                str = "";
                for (int i = 0; i < fullStr.Length; i++) {
                    str += "X";
                }
                str += "X";
            }
            else if (autoFit) {
                IDictionaryEnumerator t = null;
                if (orientation == OrientationEnum.Horz) {
                    t = gridctrl.ColumnNames.GetEnumerator();
                }
                else {
                    t = gridctrl.RowNames.GetEnumerator();
                }
                double averageStrLen = 0;
                int count = 0;
                while (t.MoveNext()) {
                    string val = t.Value as string;
                    if (!string.IsNullOrEmpty(val)) {
                        averageStrLen += val.Length;
                        count++;
                    }
                }
                if (count > 0) {
                    str = "";
                    int x = (int)Math.Ceiling(averageStrLen / count);
                    for (int i = 0; i < x; i++) {
                        str += "X";
                    }
                }
            }

            // A Vert header keeps horizontal text bounded by MaxHeaderSize.Width and the cell
            // height less 2; Horz and Corner switch to vertical text bounded by
            // MaxHeaderSize.Height and the cell width less 2.
            Size maxSize = Size.Empty;
            if (orientation == OrientationEnum.Vert) {
                vertText = false;
            }
            else {
                vertText = true;
            }
            if (vertText) {
                maxSize = new Size(MaxHeaderSize.Height, gridctrl.CellSize.Width - 2);
            }
            else {
                maxSize = new Size(MaxHeaderSize.Width, gridctrl.CellSize.Height - 2);
            }

            Graphics gc = this.CreateGraphics();
            // Only when adjustFont is true can FitFont change fontSize by ref, within MinFontSize
            // and MaxFontSize; otherwise the current size is reused. The fit result is not
            // consulted.
            if (adjustFont) {
                bool sizeFit = FontFitter.FitFont(gc, fontFace, maxSize, str, MaxFontSize, MinFontSize, ref fontSize);
            }
            if (ftText != null) ftText.Dispose();
            ftText = new Font(fontFace, fontSize);
            
            // The measurement uses TextRenderer, while painting uses Graphics.DrawString, so the
            // two can differ slightly.
            Size sizo = TextRenderer.MeasureText(str, ftText);
            gc.Dispose();
            return sizo.Width;
        }

        /// <summary>
        /// Renders the full header, not just the visible part, into a new 24-bit bitmap that the
        /// caller owns, without scroll translation; returns null without a grid. For Horz the width
        /// is the cell width times the column count plus 1: 20-pixel cells over 30 columns give 601
        /// pixels.
        /// </summary>
        public Bitmap GetBitmap() {
            if (gridctrl == null) return null;
            Bitmap bmp = null;

            Rectangle rc = new Rectangle(0, 0, gridctrl.CellSize.Width * gridctrl.MatrixSize.Width + 1, this.ClientRectangle.Height + 1);
            if (Orientation == OrientationEnum.Vert)
                rc = new Rectangle(0, 0, this.ClientRectangle.Width + 1, gridctrl.CellSize.Height * gridctrl.MatrixSize.Height + 1);
            else if (Orientation == OrientationEnum.Corner)
                rc = new Rectangle(0, 0, this.ClientRectangle.Width + 1, this.ClientRectangle.Height + 1);

            bmp = new Bitmap(rc.Width, rc.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics gc = Graphics.FromImage(bmp);
            
            try {
                PaintEventArgs p = new PaintEventArgs(gc, rc);
                // The paint arguments keep the full bitmap rectangle, but drawing uses a rectangle
                // inset by one pixel on every side.
                rc.Inflate(-1, -1);
                DrawMatrixGridHeader(gc, p, true, rc);
            } finally {
                gc.Dispose();
            }
            return bmp;
        }
        private void MatrixGridHeader_Paint(object sender, PaintEventArgs e) {
            Graphics gc = e.Graphics;
            DrawMatrixGridHeader(gc, e, false, this.ClientRectangle);
        }
        public MatrixGridHeader() {
            
            InitializeComponent();
        }

        /// <summary>
        /// The text is cleared first so that no tip shows when the pointer is over no cell; the
        /// lookup relies on hitRects from the last paint.
        /// </summary>
        void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e) {
            tooltip.TipText = string.Empty;
            int idx = HitTest(e.mouseLocation);
            if (idx >= 0) {
                if (orientation == OrientationEnum.Horz) {
                    tooltip.TipText = gridctrl.ColumnNames[idx].ToString();
                } else if (orientation == OrientationEnum.Vert) {
                    tooltip.TipText = gridctrl.RowNames[idx].ToString();
                }
            }
        }
        /// <summary>
        /// Paints the header onto gc and rebuilds hitRects. Check boxes are drawn through
        /// e.Graphics, which both callers build from the same surface.
        /// </summary>
        private void DrawMatrixGridHeader(Graphics gc, PaintEventArgs e, bool noTranslate, Rectangle rc) {
            // Reset before the null check, so a header without a grid offers nothing to HitTest.
            hitRects = new Hashtable();
            if (gridctrl == null) return;
            if (ftText == null) {
                ftText = new Font(fontFace, 8f);
            }
            gc.FillRectangle(Brushes.Gainsboro, rc.Left, rc.Top, rc.Width, rc.Height);                
            // On screen, labels shift by the grid's scroll offset to stay aligned with scrolled
            // cells; HitTest removes the same offset from mouse points.
            if ((orientation == OrientationEnum.Horz) && !noTranslate)
                gc.TranslateTransform(gridctrl.ScrollPosition.X, 0);
            else if ((orientation == OrientationEnum.Vert) && !noTranslate)
                gc.TranslateTransform(0, gridctrl.ScrollPosition.Y);
          
            // The outline spans the grid's calculated content size along the header's direction.
            Size sizz = gridctrl.CalculateSize();
            if (orientation == OrientationEnum.Corner) {
                // The corner draws an outline only when wider than 30 pixels, and a lime overlay
                // whenever anything is highlighted; HitTest reports 1 for any corner point, so
                // hovering highlights it.
                if (rc.Width > 30) {
                    gc.DrawRectangle(Pens.DarkGray, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                }
                if (Highlighed.Count > 0) {
                    using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Lime))) {
                        gc.FillRectangle(b, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                    }
                }
            } else if (orientation == OrientationEnum.Horz) {
                gc.DrawRectangle(Pens.DarkGray, rc.Left, rc.Top, sizz.Width - 1, rc.Height - 1);

                // j is the pixel offset of the next column. Columns follow DrawColumnList order,
                // so an index's position can differ from its value.
                int j = 0;
                List<int> cols = gridctrl.DrawColumnList;
                foreach (int i in cols) {
                    // Overlays use alpha 128 and stack: red for the hot-tracked cell's column,
                    // then green for the drag anchor or lime for other highlighted columns.
                    if (gridctrl.HotTrackedWell != null) {
                        if (gridctrl.HotTrackedWell.Column == i) {
                            using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Red))) {
                                gc.FillRectangle(b, j, 
                                    this.ClientRectangle.Top, 
                                    gridctrl.CellSize.Width, 
                                    this.ClientRectangle.Height);
                            }
                        }
                    }
                    foreach (int s in Highlighed) {
                        if (i == s) {
                            if (i == this.hitAnchor) {
                                using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Green))) {
                                    gc.FillRectangle(b, j, 
                                        this.ClientRectangle.Top, 
                                        gridctrl.CellSize.Width, 
                                        this.ClientRectangle.Height);
                                }
                            } else {
                                using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Lime))) {
                                    gc.FillRectangle(b, j, 
                                        this.ClientRectangle.Top, 
                                        gridctrl.CellSize.Width, 
                                        this.ClientRectangle.Height);
                                }
                            }
                        }
                    }
                    // The label box is shifted one pixel left; the hit rectangle is stored before
                    // j advances and uses ClientRectangle.Bottom as its height.
                    RectangleF rectf = new RectangleF(j - 1, this.ClientRectangle.Top, gridctrl.CellSize.Width, this.ClientRectangle.Height);
                    Rectangle rectl = new Rectangle(j, this.ClientRectangle.Top, gridctrl.CellSize.Width, this.ClientRectangle.Bottom);
                    hitRects[i] = rectl;
                    j += gridctrl.CellSize.Width;
                    gc.DrawLine(Pens.Black, j, this.ClientRectangle.Top, j, this.ClientRectangle.Bottom);
                    StringFormat strFmt = new StringFormat(StringFormatFlags.NoWrap);
                    if (this.VertText) strFmt.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;
                    strFmt.Alignment = StringAlignment.Center;
                    strFmt.LineAlignment = StringAlignment.Center;
                    strFmt.Trimming = StringTrimming.EllipsisCharacter;
                    
                    string str = (i+1).ToString();
                    if (!ShowNumericIndex) {
                        // The name is cast to string, so a non-string value in ColumnNames throws
                        // InvalidCastException.
                        str = (string)gridctrl.ColumnNames[i];
                    }
                        
                    gc.DrawString(str, ftText, Brushes.Black, rectf, strFmt);
                }                
            } else {
                gc.DrawRectangle(Pens.DarkGray, rc.Left, rc.Top, rc.Width - 1, sizz.Height -1);
                int j = 0;
                List<int> rows = gridctrl.DrawRowList;
                foreach (int i in rows) {
                    if (gridctrl.HotTrackedWell != null) {
                        if (gridctrl.HotTrackedWell.Row == i) {
                            using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Red))) {
                                gc.FillRectangle(b, this.ClientRectangle.Left, j, this.ClientRectangle.Width, gridctrl.CellSize.Height);
                            }
                        }
                    }
                    foreach (int s in Highlighed) {
                        if (s == i) {
                            if (i == hitAnchor) {
                                using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Green))) {
                                    gc.FillRectangle(b, this.ClientRectangle.Left, j, this.ClientRectangle.Width, gridctrl.CellSize.Height);
                                }
                            } else {
                                using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Lime))) {
                                    gc.FillRectangle(b, this.ClientRectangle.Left, j, this.ClientRectangle.Width, gridctrl.CellSize.Height);
                                }
                            }
                        }
                    }
                    // The label box starts one pixel lower, and moves right by the check-box glyph
                    // width when a selector exists so text clears the box.
                    RectangleF rectf = new RectangleF(this.ClientRectangle.Left - 1, j+1, this.ClientRectangle.Width-1, gridctrl.CellSize.Height);
                    Rectangle rectl = new Rectangle(this.ClientRectangle.Left, j, this.ClientRectangle.Width, gridctrl.CellSize.Height);
                    if (mgl != null && mgl.CaliSelector != null) {
                        Size boxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                        rectf.X += boxSize.Width;
                    }

                    hitRects[i] = rectl;
                    j += gridctrl.CellSize.Height;
                    gc.DrawLine(Pens.Black, this.ClientRectangle.Left, j, this.ClientRectangle.Right, j);
                    StringFormat strFmt = new StringFormat(StringFormatFlags.NoWrap);
                    string str = (i + 1).ToString();
                    if (!ShowNumericIndex) {
                        str = (string)gridctrl.RowNames[i];
                    }
                    if (this.VertText) strFmt.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;
                    strFmt.Alignment = StringAlignment.Center;
                    strFmt.LineAlignment = StringAlignment.Center;
                    strFmt.Trimming = StringTrimming.EllipsisCharacter;

                    gc.DrawString(str, ftText, Brushes.Black, rectf, strFmt);

                    // With a layout set, a box is drawn at the left edge for every row in the
                    // state the layout reports; a MixedHot state suppresses drawing the box.
                    if (mgl != null) {
                        System.Windows.Forms.VisualStyles.CheckBoxState state = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
                        if (mgl != null) {
                            state = mgl.GetCheckStateForCalibrator(i);
                        }
                        if (state != System.Windows.Forms.VisualStyles.CheckBoxState.MixedHot) {
                            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(rc.Left, (int)rectf.Top - 1), state);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the index whose last drawn rectangle contains pt, or -1; a corner header returns
        /// 1 for any point. Rectangles are unscrolled, so the scroll offset is taken off the point
        /// before a linear scan.
        /// </summary>
        private int HitTest(Point pt) {
            if (gridctrl == null) return -1;
            if (hitRects == null) return -1;
            
            if (Orientation == OrientationEnum.Corner) return 1;

            Point pt1 = pt;
            if (Orientation == OrientationEnum.Horz) {
                Point pts = gridctrl.ScrollPosition;
                pt1.Offset(-pts.X, 0);
            } else if (Orientation == OrientationEnum.Vert) {
                pt1.Offset(0, -gridctrl.ScrollPosition.Y);            
            }
            foreach (DictionaryEntry de in hitRects) {
                int idx = (int)de.Key;
                Rectangle r = (Rectangle)de.Value;
                if (r.Contains(pt1)) {
                    return idx;
                }
            }
            return -1;
        }
      
        /// <summary>
        /// WinForms raises MouseClick before MouseUp. A drag whose anchor differs from the clicked
        /// index is left for MouseUp to finish. Otherwise the anchor is cleared here, so MouseUp
        /// skips its work. The selection calls receive whether Ctrl alone is held.
        /// </summary>
        private void MatrixGridHeader_MouseClick(object sender, MouseEventArgs e) {
            int hit = HitTest(e.Location);
            if (hit >= 0) {
                if ((hitAnchor >=0) && (hitAnchor != hit)) {
                    return;
                }
                hitAnchor = -1;
                Highlighed.Clear();
                this.Invalidate();
                if (Orientation == OrientationEnum.Corner) {
                    gridctrl.SelectAll();
                } else if (Orientation == OrientationEnum.Horz) {                    
                    gridctrl.SelectColumn(hit, Control.ModifierKeys == Keys.Control);
                }
                else if (Orientation == OrientationEnum.Vert) {                    
                    gridctrl.SelectRow(hit, Control.ModifierKeys == Keys.Control);
                    if (mgl != null) {
                        mgl.ChangeCheckBoxState(hit);
                    }
                }
            }
        }
        private void MatrixGridHeader_MouseDown(object sender, MouseEventArgs e) {
                           
        }

        #region IMatrixGridCtrlListener Members

        /// <summary>
        /// A zoom change repaints at once because cell sizes change; a scroll change only
        /// invalidates for a later paint.
        /// </summary>
        public void PostMessage(MatrixGridCtrl.GridMessage msg, object obj) {
            if (msg == MatrixGridCtrl.GridMessage.ZoomChanged) {
                this.Refresh();
            }
            if (msg == MatrixGridCtrl.GridMessage.ScrollChanged) {
                this.Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// With the left button held over a row or column header, the first hit fixes the anchor
        /// and later moves replace the highlight with the grid's range from anchor to current
        /// index. Moving off every cell keeps the last range. Without the button, only the hovered
        /// index is highlighted.
        /// </summary>
        private void MatrixGridHeader_MouseMove(object sender, MouseEventArgs e) {
            if ((Control.MouseButtons == MouseButtons.Left) && (orientation != OrientationEnum.Corner)) {
                if (hitAnchor < 0) hitAnchor = HitTest(e.Location);
                int hit = HitTest(e.Location);
                if (hitAnchor == hit) return;
                if (hit >= 0) {
                    if (orientation == OrientationEnum.Horz) {                        
                        this.Highlighed = gridctrl.GetColumnRange(hitAnchor, hit);
                    } else if (orientation == OrientationEnum.Vert) {
                        this.Highlighed = gridctrl.GetRowRange(hitAnchor, hit);
                    }
                    
                }
                this.Invalidate();
            } else {
                Highlighed.Clear();
                int hit = HitTest(e.Location);
                if (hit >= 0) Highlighed.Add(hit);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Leaving clears the drag anchor and highlight, so a later MouseUp finds no drag to
        /// complete.
        /// </summary>
        private void MatrixGridHeader_MouseLeave(object sender, EventArgs e) {
            this.hitAnchor = -1;
            Highlighed.Clear();
            this.Invalidate();
        }

        /// <summary>
        /// Navigation keys (arrows, Home, End, and Prior/Next for Page Up/Down) go to the grid on
        /// release, then the layout's grid is updated.
        /// </summary>
        private void MatrixGridHeader_KeyUp(object sender, KeyEventArgs e) {
            if ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right) || (e.KeyCode == Keys.End) || (e.KeyCode == Keys.Home) || (e.KeyCode == Keys.Prior) || (e.KeyCode == Keys.Next) || (e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down)) {
                gridctrl.ShiftSelection(e.KeyCode, Control.ModifierKeys == Keys.Control);
                if (mgl != null) {
                    mgl.MatrixGrid.Update();
                }
            }
        }

        private void MatrixGridHeader_MouseHover(object sender, EventArgs e) {
            
        }

        /// <summary>
        /// Completes a drag: releasing outside every cell cancels it. Otherwise the selection is
        /// cleared unless Ctrl is held, and the range from anchor to release index is selected. For
        /// rows, each row's check box is toggled through the layout.
        /// </summary>
        private void MatrixGridHeader_MouseUp(object sender, MouseEventArgs e) {
            
            if (hitAnchor >= 0) {
                int hit = HitTest(e.Location);
                if (hit < 0) {
                    Highlighed.Clear();
                    hitAnchor = -1;
                    Invalidate();
                    return;
                }
                if (Control.ModifierKeys != Keys.Control) {
                    gridctrl.ClearSelection();
                }

                if (orientation == OrientationEnum.Corner) {
                    gridctrl.SelectAll();
                } else if (orientation == OrientationEnum.Horz) {
                    List<int> cols = gridctrl.GetColumnRange(hitAnchor, hit);
                    gridctrl.SelectColumns(cols, Control.ModifierKeys == Keys.Control);
                } else if (orientation == OrientationEnum.Vert) {
                    List<int> rows = gridctrl.GetRowRange(hitAnchor, hit);
                    gridctrl.SelectRows(rows, Control.ModifierKeys == Keys.Control);
                    foreach (int row in rows) {
                        if (mgl != null) {
                            mgl.ChangeCheckBoxState(row);
                        }
                    }
                }  
                Highlighed.Clear();
                this.hitAnchor = -1;
                Invalidate();
            }
        }
    }
}
