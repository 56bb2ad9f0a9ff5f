/*
 * Draws a color legend for a MatrixGridCtrl: one row per entry in the grid's ColorCodes
 * dictionary, each with a bordered cell, a colored marker shaped by the entry's CellShape, and the
 * entry's label. Rows are stacked top to bottom in ascending numeric key order. The same layout
 * runs in two places. DrawLegend renders into an off-screen bitmap built by GetBitmap, while the
 * Paint handler draws on screen with the scroll offset applied and then grows the scrollable area
 * to fit every row. GridCtrl must be set before either produces output, and the grid calls
 * PostMessage to ask for a repaint.
 */
namespace Pelmemex.VelnoRia.MatrixUI
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class MatrixGridLegend : UserControl, IMatrixGridCtrlListener
    {
        /// <summary>
        /// Source of the ColorCodes dictionary; while it is null, GetBitmap returns null and
        /// painting draws nothing.
        /// </summary>
        protected MatrixGridCtrl gridctrl = null;
        private System.ComponentModel.IContainer components = null;
        private static Size sizeLegendPadding = new Size(4, 4);
        /// <summary>
        /// Vertical pitch of each legend row in pixels, shared by every instance; it sizes the
        /// bitmap and also advances between rows, so a change affects both.
        /// </summary>
        private static int sizeColorCellHeight = 15;
        /// <summary>
        /// The marker is a 12 by 12 block placed 2 pixels inside the top-left corner of its row.
        /// </summary>
        private static Size sizeColorBlock = new Size(12, 12);
        private static Size sizeColorBlockPadding = new Size(2, 2);

        public MatrixGridLegend()
        {
            this.InitializeComponent();
            // UserPaint with AllPaintingInWmPaint routes all drawing through the Paint handler
            // into a buffer that is shown in one step, which avoids flicker while scrolling.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        public MatrixGridCtrl GridCtrl
        {
            set
            {
                this.gridctrl = value;
            }
            get
            {
                return this.gridctrl;
            }
        }

        /// <summary>
        /// Height comes from the entry count, not from sz.Height: three color codes give 3 * 15 + 8
        /// = 53 pixels, while sz.Width is used as is. The caller owns the returned bitmap, and the
        /// light gray fill forms its background because the 24-bit format has no alpha.
        /// </summary>
        public Bitmap GetBitmap(Size sz)
        {
            if (this.gridctrl == null)
            {
                return null;
            }
            int height = (this.gridctrl.ColorCodes.Count * sizeColorCellHeight) + 8;
            Rectangle rc = new Rectangle(0, 0, sz.Width, height);
            Bitmap image = new Bitmap(rc.Width, rc.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            Graphics gc = Graphics.FromImage(image);
            gc.FillRectangle(Brushes.LightGray, rc);
            this.DrawLegend(gc, rc);
            return image;
        }

        /// <summary>
        /// Draws rows from the top-left of rc with no scroll offset and leaves scroll sizes alone;
        /// it serves only GetBitmap.
        /// </summary>
        private void DrawLegend(Graphics gc, Rectangle rc)
        {
            // Create a sorted list of the dictionary keys.
            ArrayList keys = new ArrayList();
            // Keys are unboxed to int, so every non-null key must be an int, or the cast throws
            // outside the per-row try block; wrapping them in ArrayKey lets ArrayList.Sort order
            // them numerically.
            foreach (DictionaryEntry k in this.gridctrl.ColorCodes)
            {
                if (k.Key != null)
                {
                    MatrixGridLegend.ArrayKey key = new MatrixGridLegend.ArrayKey((int)k.Key);
                    keys.Add(key);
                }
            }
            keys.Sort();

            // Draw legend items for each iso.
            Rectangle rcIso = new Rectangle(rc.Left + sizeLegendPadding.Width, rc.Top + sizeLegendPadding.Height, rc.Width - sizeLegendPadding.Width * 2, sizeColorCellHeight + 5);
            // For a 100-pixel-wide rc, rows start at (4, 4) with width 92, and each cell drawn
            // below is 91 by 15, so neighboring rows share a border line.
            int cy = rcIso.Top;
            Font lblFont = null;
            for (int i = 0; i < keys.Count; i++)
            {
                MatrixGridLegend.ArrayKey key = (MatrixGridLegend.ArrayKey)keys[i];
                // A row that throws is skipped without advancing cy, so the failed entry leaves no
                // gap.
                try
                {
                    ColorLookup isoIndex = (ColorLookup)this.gridctrl.ColorCodes[key.Key];
                    Rectangle rcCell = new Rectangle(rcIso.Left, cy, rcIso.Width - 1, sizeColorCellHeight);
                    gc.DrawRectangle(Pens.Black, rcCell);
                    gc.DrawLine(Pens.DarkGray, rcCell.Left + 1, rcCell.Bottom, rcCell.Left + rcCell.Width - 1, rcCell.Bottom);

                    // Calculate the region of the color block.
                    Rectangle rcText = rcCell;
                    Rectangle rcBlock = new Rectangle(rcText.Left + sizeColorBlockPadding.Width, rcText.Top + sizeColorBlockPadding.Height, sizeColorBlock.Width, sizeColorBlock.Height);

                    // Draw the text label.
                    rcText.Inflate(-rcBlock.Width, 0);
                    // Inflate narrows the text area by a block width on each side, and Offset
                    // shifts it right by half a block. For a cell at x = 4 with width 91, the
                    // label spans x = 22 to 89, clear of the marker that ends at x = 18.
                    rcText.Offset(rcBlock.Width / 2, 0);
                    StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    RectangleF rcLabel = new RectangleF(rcText.Left, rcText.Top, rcText.Width, rcText.Height);

                    // Find the largest font that will fit in the cell.
                    if (lblFont == null)
                    {
                        // The font is sized once, on the first row drawn, by fitting a fixed
                        // sample string into that row's label rectangle; later rows reuse it
                        // because every row's rectangle has the same size.
                        float fitSize = 0;
                        float TEXTWIDTH = (float)99.9;
                        FontFitter.FitFont(gc, "Veranda", rcLabel, TEXTWIDTH.ToString(), 8, 5, ref fitSize, false);
                        lblFont = new Font("Veranda", fitSize);
                    }
                    gc.DrawString(isoIndex.label, lblFont, Brushes.Black, rcLabel, format);
                    this.DrawColorCell(gc, isoIndex, rcBlock);

                    cy += sizeColorCellHeight;
                }
                catch
                {
                }
            }
            // The font is released once all rows are drawn; it stays null if no row got far enough
            // to create it.
            if (lblFont != null)
            {
                lblFont.Dispose();
            }

            // Calculate overall iso index region.
            rcIso = new Rectangle(rc.Left + sizeLegendPadding.Width, rc.Top + sizeLegendPadding.Height, rc.Width - (sizeLegendPadding.Width * 2) - 1, cy - sizeLegendPadding.Height);
            // The inner frame runs from the first row's top down to cy, the bottom of the last
            // drawn row, grown one pixel outward; the two outer frames then outline the whole
            // legend from rc's corner down to cy plus padding.
            rcIso.Inflate(1, 1);
            gc.DrawRectangle(Pens.DarkGray, rcIso);
            rcIso = new Rectangle(rc.Left, rc.Top, rc.Width - 1, cy + sizeLegendPadding.Height - 1);
            gc.DrawRectangle(Pens.Black, rcIso);
            rcIso.Inflate(-1, -1);
            gc.DrawRectangle(Pens.DarkGray, rcIso);
        }

        /// <summary>
        /// Uses the same row layout as DrawLegend, but draws on the control's surface shifted by
        /// AutoScrollPosition so the rows move with the scroll bars.
        /// </summary>
        private void MatrixGridLegend_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            if (this.gridctrl == null)
            {
                return;
            }

            gc.TranslateTransform((float)this.AutoScrollPosition.X, (float)this.AutoScrollPosition.Y);
            Rectangle rc = this.ClientRectangle;
            // Create a sorted list of the dictionary keys.
            ArrayList keys = new ArrayList();
            foreach (DictionaryEntry k in this.gridctrl.ColorCodes)
            {
                if (k.Key != null)
                {
                    MatrixGridLegend.ArrayKey key = new MatrixGridLegend.ArrayKey((int)k.Key);
                    keys.Add(key);
                }
            }
            keys.Sort();

            // Draw legend items for each iso.
            Rectangle rcIso = new Rectangle(rc.Left + sizeLegendPadding.Width, rc.Top + sizeLegendPadding.Height, rc.Width - sizeLegendPadding.Width * 2, sizeColorCellHeight+5);
            int cy = rcIso.Top;
            Font lblFont = null;
            for (int i = 0; i < keys.Count; i++)
            {
                MatrixGridLegend.ArrayKey key = (MatrixGridLegend.ArrayKey)keys[i];
                try
                {
                    ColorLookup isoIndex = (ColorLookup)this.gridctrl.ColorCodes[key.Key];
                    Rectangle rcCell = new Rectangle(rcIso.Left, cy, rcIso.Width - 1, sizeColorCellHeight);
                    gc.DrawRectangle(Pens.Black, rcCell);
                    gc.DrawLine(Pens.DarkGray, rcCell.Left + 1, rcCell.Bottom, rcCell.Left + rcCell.Width - 1, rcCell.Bottom);

                    // Calculate the region of the color block.
                    Rectangle rcText = rcCell;
                    Rectangle rcBlock = new Rectangle(rcText.Left + sizeColorBlockPadding.Width, rcText.Top + sizeColorBlockPadding.Height, sizeColorBlock.Width, sizeColorBlock.Height);

                    // Draw the text label.
                    rcText.Inflate(-rcBlock.Width, 0);
                    rcText.Offset(rcBlock.Width / 2, 0);
                    StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    RectangleF rcLabel = new RectangleF(rcText.Left, rcText.Top, rcText.Width, rcText.Height);

                    // Find the largest font that will fit in the cell.
                    if (lblFont == null)
                    {
                        float fitSize = 0;
                        float TEXTWIDTH = (float)99.9;
                        FontFitter.FitFont(gc, "Veranda", rcLabel, TEXTWIDTH.ToString(), 8, 5, ref fitSize, false);
                        lblFont = new Font("Veranda", fitSize);
                    }
                    gc.DrawString(isoIndex.label, lblFont, Brushes.Black, rcLabel, format);
                    this.DrawColorCell(gc, isoIndex, rcBlock);

                    cy += sizeColorCellHeight;
                }
                catch
                {
                }
            }
            if (lblFont != null)
            {
                lblFont.Dispose();
            }

            // Calculate overall iso index region.
            rcIso = new Rectangle(rc.Left + sizeLegendPadding.Width, rc.Top + sizeLegendPadding.Height, rc.Width - (sizeLegendPadding.Width * 2) - 1, cy - sizeLegendPadding.Height);
            rcIso.Inflate(1, 1);
            gc.DrawRectangle(Pens.DarkGray, rcIso);
            rc = this.ClientRectangle;
            rcIso = new Rectangle(rc.Left, this.ClientRectangle.Top, this.ClientRectangle.Width - 1, cy + sizeLegendPadding.Height - 1);
            gc.DrawRectangle(Pens.Black, rcIso);
            rcIso.Inflate(-1, -1);
            gc.DrawRectangle(Pens.DarkGray, rcIso);

            // Setting AutoScrollMinSize to cy + 4 after each paint lets the scroll bars reach
            // every row; the width is kept.
            this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, cy + sizeLegendPadding.Height);
        }

        /// <summary>
        /// Only ColorMatrixChanged causes a repaint, and Refresh redraws at once rather than
        /// waiting for the next paint cycle; other messages are ignored.
        /// </summary>
        public void PostMessage(MatrixGridCtrl.GridMessage msg, object obj)
        {
            if (msg == MatrixGridCtrl.GridMessage.ColorMatrixChanged)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Rect fills the whole block, Circle fills an ellipse one pixel inside it, and Diamond
        /// fills a path through the midpoints of the four edges; any other shape, or a null lookup
        /// or graphics, draws nothing.
        /// </summary>
        private void DrawColorCell(Graphics gc, ColorLookup clr, Rectangle rc)
        {
            if (clr == null)
            {
                return;
            }
            if (gc == null)
            {
                return;
            }
            Brush br = new SolidBrush(clr.color);
            if (clr.shape == CellShape.Rect)
            {
                gc.FillRectangle(br, rc);
            }
            else if (clr.shape == CellShape.Circle)
            {
                Rectangle rcCell = rc;
                rcCell.Inflate(-1, -1);
                gc.FillEllipse(br, rcCell);
            }
            else if (clr.shape == CellShape.Diamond)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddLine(rc.Left + rc.Width / 2, rc.Top, rc.Left, rc.Top + rc.Height / 2);
                path.AddLine(rc.Left, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Bottom);
                path.AddLine(rc.Left + rc.Width / 2, rc.Bottom, rc.Right, rc.Top + rc.Height / 2);
                path.AddLine(rc.Right, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Top);
                gc.FillPath(br, path);
            }
            br.Dispose();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MatrixGridLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Name = "MatrixGridLegend";
            this.Size = new System.Drawing.Size(100, 119);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MatrixGridLegend_Paint);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Wraps an int key so ArrayList.Sort can order legend keys by numeric value without a
        /// separate comparer.
        /// </summary>
        public class ArrayKey : IComparable
        {
            private int num = 0;

            public ArrayKey(int num)
            {
                this.num = num;
            }

            public int Key
            {
                get 
                { 
                    return this.num; 
                }
            }

            public override string ToString()
            {
                return num.ToString();
            }

            /// <summary>
            /// Sorts ascending by num; the argument is cast unchecked, so any non-ArrayKey throws
            /// and a null fails when its num is read.
            /// </summary>
            int IComparable.CompareTo(Object obj)
            {
                ArrayKey o = (ArrayKey)obj;
                if (this.num > o.num)
                {
                    return 1;
                }
                if (this.num < o.num)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}
