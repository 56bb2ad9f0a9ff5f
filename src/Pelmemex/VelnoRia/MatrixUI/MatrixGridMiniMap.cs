/*
 * Draws a scaled-down picture of a MatrixGridCtrl, one filled rectangle per cell with selected
 * cells lightened, and overlays a translucent rectangle marking the part of the grid in view. The
 * grid's pixel size, visible area and scroll position are converted to minimap pixels by dividing
 * by the ratio of full grid size to the minimap's inner area. ptCenter holds the overlay's center
 * and is shared by painting, the mouse handlers and CalculateCenterPoint. Grid messages recompute
 * that center and repaint, and a press, drag and release moves the overlay with the cursor, then
 * asks the grid to move to the release point.
 */
namespace Pelmemex.VelnoRia.MatrixUI
{
    using System.Drawing;
    using System.Windows.Forms;

    public class MatrixGridMiniMap : UserControl, IMatrixGridCtrlListener
    {
        protected MatrixGridCtrl gridctrl = null;
        /// <summary>
        /// Bounding size of the minimap; GetPreferredSize shrinks one side of it to match the
        /// matrix aspect ratio.
        /// </summary>
        private Size mapsize = new Size(200, 200);
        private Color viewRectangleColor = Color.Blue;
        /// <summary>
        /// Alpha of the overlay fill; Color.FromArgb throws for values outside 0 to 255.
        /// </summary>
        private int viewRectangleTransparency = 64;
        /// <summary>
        /// True from a mouse press until release or leaving the control; while set, ptCenter
        /// follows the cursor.
        /// </summary>
        private bool bMoving = false;
        /// <summary>
        /// Overlay center in client coordinates, set by CalculateCenterPoint or, while dragging, by
        /// the mouse.
        /// </summary>
        private PointF ptCenter = new PointF(0, 0);
        private System.ComponentModel.IContainer components = null;

        public MatrixGridMiniMap()
        {
            this.InitializeComponent();
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Background erasing is skipped; the Paint handler draws the border and cells itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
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

        public Size MiniMapSize
        {
            set
            {
                this.mapsize = value;
            }
            get
            {
                return this.mapsize;
            }
        }

        public Color ViewRectangleColor
        {
            set
            {
                this.viewRectangleColor = value;
            }
            get
            {
                return this.viewRectangleColor;
            }
        }

        /// <summary>
        /// Ignores proposedSize. For a 40 by 20 matrix and the default 200 by 200 map, the width
        /// stays 200 and the height becomes 20 / 40 * 200 = 100; a square or empty matrix, or no
        /// grid, returns mapsize unchanged.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (this.gridctrl == null)
            {
                return this.mapsize;
            }
            if (this.gridctrl.MatrixSize.Width == 0 || this.gridctrl.MatrixSize.Height == 0)
            {
                return this.mapsize;
            }
            if (this.gridctrl.MatrixSize.Width > this.gridctrl.MatrixSize.Height)
            {
                int newheight = (int)((float)this.gridctrl.MatrixSize.Height / (float)this.gridctrl.MatrixSize.Width * (float)this.mapsize.Height);
                return new Size(this.mapsize.Width, newheight);
            }
            if (this.gridctrl.MatrixSize.Height > this.gridctrl.MatrixSize.Width)
            {
                int newwidth = (int)((float)this.gridctrl.MatrixSize.Width / (float)this.gridctrl.MatrixSize.Height * (float)this.mapsize.Width);
                return new Size(newwidth, this.mapsize.Height);
            }
            return this.mapsize;
        }

        public int ViewRectangleTransparency
        {
            set
            {
                this.viewRectangleTransparency = value;
            }
            get
            {
                return this.viewRectangleTransparency;
            }
        }

        /// <summary>
        /// The cell area is the client rectangle inset two pixels, inside a black and a dark gray
        /// border. Cell sizes are floats so cells tile that area exactly: a 114-pixel-wide control
        /// leaves 110 pixels, or 11 per column for 10 columns.
        /// </summary>
        private void MatrixGridMiniMap_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rc = this.ClientRectangle;
            Rectangle rcMap = rc;
            e.Graphics.DrawRectangle(Pens.Black, rcMap);
            rcMap.Inflate(-1, -1);
            e.Graphics.DrawRectangle(Pens.DarkGray, rcMap);

            if (this.gridctrl == null)
            {
                return;
            }
            Rectangle rcGrid = rcMap;
            rcGrid.Inflate(-1, -1);

            float cellwidth = (float)rcGrid.Width / this.gridctrl.MatrixSize.Width;
            float cellheight = (float)rcGrid.Height / this.gridctrl.MatrixSize.Height;
            float cx = rcGrid.Left;
            float cy = rcGrid.Top;
            // The outer loop walks columns and the inner loop rows, so GetCell gets the column
            // first; a null cell stays unpainted but still advances the position.
            for (int i = 0; i < this.gridctrl.MatrixSize.Width; i++)
            {
                cy = rcGrid.Top;
                for (int j = 0; j < this.gridctrl.MatrixSize.Height; j++)
                {
                    MatrixCellUI cell = this.gridctrl.GetCell(i, j);
                    if (cell != null)
                    {
                        RectangleF c = new RectangleF(cx, cy, cellwidth, cellheight);

                        Color clr;
                        // A cell whose color cannot be read is shown in WhiteSmoke instead of
                        // aborting the paint.
                        try
                        {
                            clr = cell.CellColor;
                        }
                        catch
                        {
                            clr = Color.WhiteSmoke;
                        }
                        Brush br = new SolidBrush(clr);
                        e.Graphics.FillRectangle(br, c);
                        br.Dispose();
                        if (cell.Selected)
                        {
                            Brush b = new SolidBrush(Color.FromArgb(128, Color.White));
                            e.Graphics.FillRectangle(b, c);
                            b.Dispose();
                        }
                    }
                    cy += cellheight;
                }
                cx += cellwidth;
            }

            // Draw the rectangle of where the grid is.
            Size szGrid = this.gridctrl.CalculateSize();
            if (szGrid.Width > 0 && szGrid.Height > 0)
            {
                // cx2 and cy2 are grid pixels per minimap pixel: a 2200-pixel-wide grid in a
                // 110-pixel area gives 20, so a 400-pixel-wide view becomes a 20-pixel-wide
                // overlay centered on ptCenter.
                float cx2 = (float)szGrid.Width / rcGrid.Width;
                float cy2 = (float)szGrid.Height / rcGrid.Height;
                RectangleF rcView = new RectangleF(this.ptCenter.X - (this.gridctrl.VisibleArea.Width / cx2) / 2, this.ptCenter.Y - (this.gridctrl.VisibleArea.Height / cy2) / 2, this.gridctrl.VisibleArea.Width / cx2, this.gridctrl.VisibleArea.Height / cy2);
                Pen p = new Pen(this.viewRectangleColor, 2);
                Brush b = new SolidBrush(Color.FromArgb(this.viewRectangleTransparency, this.viewRectangleColor));
                e.Graphics.FillRectangle(b, rcView.Left, rcView.Top, rcView.Width, rcView.Height);
                e.Graphics.DrawRectangle(p, rcView.Left, rcView.Top, rcView.Width, rcView.Height);
                p.Dispose();
            }

        }

        /// <summary>
        /// The overlay's left edge is rcGrid.Left minus ScrollPosition.X / cx2 (likewise for Y),
        /// and ptCenter is the middle of the scaled visible area; paint only reads ptCenter, so
        /// this must run before the repaint it affects.
        /// </summary>
        private void CalculateCenterPoint()
        {
            if (this.gridctrl == null)
            {
                return;
            }

            Rectangle rc = this.ClientRectangle;
            Rectangle rcMap = rc;
            rcMap.Inflate(-1, -1);
            Rectangle rcGrid = rcMap;
            rcGrid.Inflate(-1, -1);

            Size szGrid = this.gridctrl.CalculateSize();
            float cx2 = (float)szGrid.Width / rcGrid.Width;
            float cy2 = (float)szGrid.Height / rcGrid.Height;
            RectangleF rcView = new RectangleF(rcGrid.Left - this.gridctrl.ScrollPosition.X / cx2, rcGrid.Top - this.gridctrl.ScrollPosition.Y / cy2, this.gridctrl.VisibleArea.Width / cx2, this.gridctrl.VisibleArea.Height / cy2);
            this.ptCenter = new PointF(rcView.X + rcView.Width / 2, rcView.Y + rcView.Height / 2);
        }

        public void PostMessage(MatrixGridCtrl.GridMessage msg, object obj)
        {
            // The center is recomputed for every message, including ones that trigger no repaint.
            this.CalculateCenterPoint();
            if (msg == MatrixGridCtrl.GridMessage.SizeChanged)
            {
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.SelectionChanged)
            {
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.ScrollChanged)
            {
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.MatrixChanged)
            {
                // MatrixChanged resizes the parent, not this control, to the aspect-correct
                // preferred size before repainting.
                if (this.Parent != null)
                {
                    this.Parent.Size = this.GetPreferredSize(this.mapsize);
                }
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.ColorMatrixChanged)
            {
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.ZoomChanged)
            {
                this.Invalidate();
            }
            else if (msg == MatrixGridCtrl.GridMessage.ScrollToPoint)
            {
                this.Invalidate();
            }
        }

        private void MoveGridToPoint(Point pt)
        {
            if (this.gridctrl == null)
            {
                return;
            }
            Rectangle rc = this.ClientRectangle;
            rc.Inflate(-2, -2);
            Size szGrid = this.gridctrl.CalculateSize();
            float cx2 = (float)szGrid.Width / rc.Width;
            float cy2 = (float)szGrid.Height / rc.Height;
            // The mouse point is scaled by the grid-to-minimap ratios and truncated: with both
            // ratios at 20, a release at (55, 30) becomes (1100, 600).
            Point newPoint = new Point((int)(pt.X * cx2), (int)(pt.Y * cy2));
            this.gridctrl.MoveToPosition(newPoint);
            this.Invalidate();
        }

        private void MatrixGridMiniMap_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.bMoving)
            {
                this.MoveGridToPoint(e.Location);
                this.bMoving = false;
            }
        }

        private void MatrixGridMiniMap_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.bMoving)
            {
                // While dragging, the overlay is centered on the cursor, and Refresh repaints
                // immediately so it tracks the mouse.
                this.ptCenter = (PointF)e.Location;
                this.Refresh();
            }
        }

        private void MatrixGridMiniMap_MouseDown(object sender, MouseEventArgs e)
        {
            this.bMoving = true;
        }

        private void MatrixGridMiniMap_MouseLeave(object sender, System.EventArgs e)
        {
            // Leaving the control ends a drag without moving the grid.
            if (this.bMoving)
            {
                this.bMoving = false;
            }
        }

        private void MatrixGridMiniMap_Load(object sender, System.EventArgs e)
        {
            // Places the overlay from the grid's current scroll position before the first paint,
            // if a grid is already set.
            this.CalculateCenterPoint();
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

        /// <summary>
        /// Wires the load, mouse and paint handlers; AutoSize lets layout size the control through
        /// GetPreferredSize.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MatrixGridMiniMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Name = "MatrixGridMiniMap";
            this.Size = new System.Drawing.Size(114, 108);
            this.Load += new System.EventHandler(this.MatrixGridMiniMap_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MatrixGridMiniMap_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MatrixGridMiniMap_MouseMove);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MatrixGridMiniMap_Paint);
            this.MouseLeave += new System.EventHandler(this.MatrixGridMiniMap_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MatrixGridMiniMap_MouseUp);
            this.ResumeLayout(false);

        }
    }
}
