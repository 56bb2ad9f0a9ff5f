/*
 * Groups a set of UIWell objects so they can be outlined and labelled as one unit on a chip
 * layout. Draw derives the container's DrawRect from the wells' own DrawRect values, merges
 * touching well rectangles into outline regions, then draws those outlines and the label.
 * GetAnchorPoint reads DrawRect, so anchors, including the one used to place the label, reflect
 * the latest Draw call. GetContainerWell finds a well by row and column counted from the smallest
 * row and column that ContainerWellOffset finds among the wells.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Contains wells on chip together
    /// used configuring chip layouts
    /// </summary>
    public class WellContainer : IChipControlAnchor
    {

        /// visible
        private bool bIsVisible;
        /// <summary>
        /// The backing field starts false, so Draw paints neither outline nor label until Visible
        /// is set true.
        /// </summary>
        public bool Visible { get { return bIsVisible; } set { bIsVisible = value; } }

        /// draw bounds
        private bool bDrawBounds = false;

        /// container rectangle
        private RectangleF rectDraw;

        private string strName = "";
        public string Name { get { return strName; } set { strName = value; } }

        public WellContainer(string name) { strName = name; }

        public override string ToString() { return strName; }

        private string strLabel = "";
        public string Label { get { return strLabel; } set { strLabel = value; } }

        private bool bShowLabel = true;
        public bool ShowLabel { get { return bShowLabel; } set { bShowLabel = value; } }

        private Color labelcolor = Color.Silver;
        public Color LabelColor { get { return labelcolor; } set { labelcolor = value; } }

        /// <summary>
        /// AnchorLabel is the point on the label's own text rectangle that Draw pins onto the
        /// container point chosen by AnchorLabelTo.
        /// </summary>
        private AnchorPosition.Point anchorLabel = AnchorPosition.Point.TopLeft;
        public AnchorPosition.Point AnchorLabel { get { return anchorLabel; } set { anchorLabel = value; } }


        private AnchorPosition.Point anchorLabelTo = AnchorPosition.Point.TopLeft;
        public AnchorPosition.Point AnchorLabelTo { get { return anchorLabelTo; } set { anchorLabelTo = value; } }


        /// <summary>
        /// Used twice in Draw: unscaled, as the gap allowed between wells before they join one
        /// outline region, and scaled by zoom, as the total extra width and height of DrawRect.
        /// </summary>
        private SizeF boundsPadding = new SizeF(1.0f, 1.0f);

        public bool DrawBounds { get { return bDrawBounds; } set { bDrawBounds = value; } }

        private Color boundsColor = Color.Silver;
        public Color BoundsColor { get { return boundsColor; } set { boundsColor = value; } }


        /// <summary>
        /// Contained wells
        /// </summary>
        public ArrayList Wells = new ArrayList();


        /// <summary>
        /// Get a container well by row and column
        /// </summary>
        public UIWell GetContainerWell(int row, int col)
		{
            // Row and col are relative to the container: if its lowest row index is 2 and lowest
            // column index is 3, GetContainerWell(0, 0) returns the well at row 2, column 3; the
            // first match wins and null means no well there.
            Point offset = this.ContainerWellOffset();

            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];
                
                if (w != null)
                {
                    if (w.RowNumericIndex == (row + offset.Y) && w.ColumnIndex == (col + offset.X))
                        return w;
                }
            }

            return null;
        }


        // Well offset used in GetContainerWell
        public Point ContainerWellOffset()
        {
            // The minimum is seeded only from index 0; if that entry is null the offset keeps its
            // (0, 0) start, and an empty list also returns (0, 0).
            Point containerOffset = new Point(0, 0);

            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];

                if (w != null)
                {
                    
                    if (i == 0)
                    {
                        containerOffset.Y = w.RowNumericIndex;
                        containerOffset.X = w.ColumnIndex;
                    }
                    else
                    {
                        if (w.RowNumericIndex < containerOffset.Y)
                            containerOffset.Y = w.RowNumericIndex;

                        if (w.ColumnIndex < containerOffset.X)
                            containerOffset.X = w.ColumnIndex;
                    }

                }
            }

            return containerOffset;
        }


        /// <summary>
        /// Get Rectangle
        /// </summary>
        public RectangleF DrawRect { get { return rectDraw; } set { rectDraw = value; } }


        /// <summary>
        /// Draw the container
        /// </summary>
        public void Draw(Graphics gc, float zoom)
        {


            // These extremes feed DrawRect, which is padded half of boundsPadding times zoom on
            // each side: wells spanning 10 to 30 with zoom 2 give left 9 and width 22. With no
            // wells all four stay 0.
            float left = 0.0f, top = 0.0f, right = 0.0f, bottom = 0.0f;
            
            // list for saving well drawing rectangles
            List<RectangleF> wellrectlist = new List<RectangleF>();

            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];

                if (i == 0)
                {
                    left = w.DrawRect.Left;
                    right = w.DrawRect.Right;
                    top = w.DrawRect.Top;
                    bottom = w.DrawRect.Bottom;
                }

                else
                {
                    if (w.DrawRect.Left < left)
                        left = w.DrawRect.Left;

                    if (w.DrawRect.Right > right)
                        right = w.DrawRect.Right;

                    if (w.DrawRect.Top < top)
                        top = w.DrawRect.Top;

                    if (w.DrawRect.Bottom > bottom)
                        bottom = w.DrawRect.Bottom;
                }

                // find well bounds rectangles for drawing effective bounds for these wells
                bool bAddRect = false;

                // Each well joins the first saved region it touches, else starts a new one;
                // regions are never joined with each other later, so the outlines depend on the
                // order of Wells.
                for (int j = 0; j < wellrectlist.Count; j++)
                {

                    RectangleF inflateRect = (RectangleF)wellrectlist[j];                    
                    // RectangleF is a struct, so this inflates only a copy used for the touch
                    // test; the saved region itself is not grown.
                    inflateRect.Inflate(this.boundsPadding);


                    // if our current rectangle intersects the rect we're comparing it
                    // with, then we add our current rect to the comparison rect by
                    // the union function - this gives us a new rect that contains both
                    // the current rect we're looking it, and the current comparison rect
                    // so now we re-use this union rect as our basis for comparing other
                    // well rects.
                    if (w.DrawRect.IntersectsWith(inflateRect))
                    {
                        // The union uses the saved, uninflated region, so the padding never
                        // accumulates into the outline.
                        wellrectlist[j] = RectangleF.Union(wellrectlist[j], w.DrawRect);
                        bAddRect = true;
                        break;
                    }

                }


                // Add our well rect if it doesn't intersect with any of
                // the existing saved well rects
                if (!bAddRect)
                    wellrectlist.Add(w.DrawRect);
            }


            // Container drawing rectangle
            DrawRect = new RectangleF(left - boundsPadding.Width / 2.0f * zoom,
                                      top - boundsPadding.Height / 2.0f * zoom,
                                      right - left + (boundsPadding.Width * zoom),
                                      bottom - top + (boundsPadding.Height * zoom));
                
            
            // Draw Container
            if (DrawBounds && Visible)
            {

                // One pen serves every region and is disposed once all outlines are drawn.
                Pen pen = new Pen(boundsColor);
                pen.LineJoin = LineJoin.Round;

                for (int i = 0; i < wellrectlist.Count; i++)
                {
                    // The corner radius scales with zoom so outlines keep the same shape at every
                    // zoom level.
                    GraphicsPath path = DrawingUtils.GetRoundedRect((RectangleF)wellrectlist[i], 2f * zoom);
                    gc.DrawPath(pen, path);
                }
                pen.Dispose();

            }

            // Draw Label
            if (ShowLabel && Visible)
            {

                gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                
                // get a reference location
                PointF anchorPoint = GetAnchorPoint(AnchorLabelTo);
                // Font size follows zoom, truncated and held at 1 or more: zoom 3.7 gives 7, zoom
                // 0.4 gives 0 and is raised to 1.
                int lFontSize = (int)(2 * zoom);

                if (lFontSize < 1)
                    lFontSize = 1;

                Font font = new Font(FontFamily.GenericSansSerif, lFontSize);
                                  
                Size size = TextRenderer.MeasureText(Label, font);
                // Placing the measured text at the origin makes the anchor point found inside it
                // an offset from the text's top-left corner.
                RectangleF LabelRect = new RectangleF(0f, 0f, size.Width, size.Height);
                PointF ptAnchorInLabel = AnchorPosition.GetAnchorPointF(LabelRect, AnchorLabel);

                // Subtracting that offset from the container anchor puts the chosen point of the
                // label exactly on the chosen point of the container.
                PointF location = new PointF(anchorPoint.X - ptAnchorInLabel.X,
                                             anchorPoint.Y - ptAnchorInLabel.Y);


                SolidBrush brushLabel = new SolidBrush(LabelColor);

                gc.DrawString(Label, font, 
                              brushLabel,
                              location);

                brushLabel.Dispose();
                font.Dispose();

            }

        }

        /// <summary>
        /// Returns a point on DrawRect as it was last set; before the first Draw call that is the
        /// default empty rectangle at the origin, and Draw relies on setting DrawRect before asking
        /// for the label anchor.
        /// </summary>
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(DrawRect, anchor);
        }



    }
}
