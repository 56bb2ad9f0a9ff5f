/*
 * Draws one shape (outline, rounded outline, filled rectangle or ellipse) positioned relative to
 * another IChipControlAnchor, and can itself act as an anchor for other overlays. Setting the
 * label, bounds, anchor, anchor point or offsets calls CalculatePosition. That method stores the
 * anchored center point and a frame whose X/Y hold that center and whose size comes from Bounds.
 * Draw then scales the frame by the zoom into DrawRect, centered on the zoomed center, and renders
 * the chosen shape. InvalidateRect and GetAnchorPoint read these cached rectangles, so they only
 * reflect the last recalculation and the last Draw.
 */
using System;


using System.Drawing;
using System.Drawing.Drawing2D;


namespace Pelmemex.VelnoRia.UIControls
{
    public class GraphicOverlay : IChipControlAnchor
    {
        /// <summary>
        /// The type of shape.
        /// </summary>
        public enum OverlayType
        {
            Rectangle,
            RoundedRectangle,
            FilledRectangle,
            Ellipse
        }

        /// <summary>
        /// Read only by Draw; changing it does not recalculate the position.
        /// </summary>
        OverlayType type;
        public OverlayType Type
        {
            get { return type; }
            set { type = value; }
        }

        string label = "";
        public string Label
        {
            get { return label; }
            set 
            { 
                label = value;
                CalculatePosition();
            }
        }

        bool bVisible = true;
        public bool Visible
        {
            get { return bVisible; }
            set { bVisible = value; }
        }
        
        Color color = Color.Black;
        public Color  Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Only Width and Height are used; X and Y play no part in placement, which comes from the
        /// anchor and the offset.
        /// </summary>
        RectangleF bounds = new RectangleF();
        public RectangleF Bounds
        {
            get { return bounds; }
            set { 
                bounds = value;
                CalculatePosition();
            }
        }

        public override string ToString()
        {
 	         return label;
        }

        /// <summary>
        /// Anchor point plus offset in unzoomed coordinates, refreshed only by CalculatePosition.
        /// </summary>
        PointF ptCenterPoint;
        /// <summary>
        /// Return the center point of overlay object.
        /// </summary>
        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }

        /// <summary>
        /// Unzoomed frame whose X/Y hold the center point, not the top-left corner; Draw and
        /// GetAnchorPoint both shift by half the size to get a corner.
        /// </summary>
        RectangleF rectFrame;
        private RectangleF FrameRect
        {
            get { return rectFrame; }
        }

        RectangleF rectDraw;
        /// <summary>
        /// rectDraw is the RectangleF allocated for this string at the current zoom factor
        /// </summary>
        public RectangleF DrawRect
        {
            get { return rectDraw; }
            set { rectDraw = value; }
        }

        /// <summary>
        /// returns the integer rectangle approximation of the maximum surface area this widget consumes.
        /// </summary>
        /// <returns></returns>
        public Rectangle InvalidateRect()
        {
            // Truncates the last drawn rectangle to integers, then grows it by half its width and
            // height on every side, doubling both: DrawRect (40,85,20,30) becomes (30,70,40,60).
            // Before the first Draw it is empty.
            Rectangle rc = new Rectangle((int)DrawRect.Left, (int)DrawRect.Top, (int)DrawRect.Width, (int)DrawRect.Height);
            rc.Inflate((int)DrawRect.Width / 2, (int)DrawRect.Height / 2); // inflate for the mickies : mouse cursor.
            return rc;
        }

        IChipControlAnchor anchor = null;
        public IChipControlAnchor Anchor
        {
            get { return anchor; }
            set { 
                // The anchor is read only when CalculatePosition runs, so a later move of the
                // anchor is not followed until one of these setters is assigned again.
                anchor = value;
                CalculatePosition();
            }
        }

        AnchorPosition.Point anchorTo = AnchorPosition.Point.Center;
        public AnchorPosition.Point AnchorTo
        {
            get { return anchorTo; }
            set { 
                anchorTo = value;
                CalculatePosition();
            }
        }

        SizeF szOffset = new SizeF(0, 0);
        public SizeF AnchorOffset
        {
            get { return szOffset; }
            set
            {
                szOffset = value;
                CalculatePosition();
            }
        }

        public float AnchorOffsetX
        {
            get { return szOffset.Width; }
            set { 
                // Writes into the szOffset struct field in place, so the width changes while the
                // height is kept.
                szOffset.Width = value;
                CalculatePosition();
            }
        }

        public float AnchorOffsetY
        {
            get { return szOffset.Height; }
            set
            {
                szOffset.Height = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// CalculatePosition() recalculates the widths based upon the current rater instance status
        /// </summary>
        private void CalculatePosition()
        {
            // With no anchor, the offset alone places the center, measured from the origin.
            if (anchor != null)
            {
                ptCenterPoint = anchor.GetAnchorPoint(AnchorTo);
            }
            else
            {
                ptCenterPoint = new PointF(0, 0);
            }

            ptCenterPoint.X += AnchorOffsetX;
            ptCenterPoint.Y += AnchorOffsetY;

            rectFrame = new RectangleF(ptCenterPoint.X, ptCenterPoint.Y, Bounds.Width, Bounds.Height);
        }

        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            // Turns the center-based frame into a top-left rectangle before picking the point,
            // e.g. frame (10,20,4,6) becomes (8,17,4,6).
            return AnchorPosition.GetAnchorPointF(new RectangleF(rectFrame.X - rectFrame.Width / 2, rectFrame.Y - rectFrame.Height / 2, rectFrame.Width, rectFrame.Height), anchor);
        }

        /// <summary>
        /// Draw Overlay at given zoom factor
        /// </summary>
        /// <param name="gc"></param>
        /// <param name="zoom"></param>
        public void Draw(Graphics gc, float zoom, bool bVisible, RectangleF clip)
        {
            // The caller's flag replaces Visible on every draw. DrawRect below is the zoomed
            // center minus half the zoomed size: center (10,20), bounds 4x6 and zoom 5 give
            // (40,85,20,30).
            Visible = bVisible;

            // calculate new raster area for string.
            DrawRect = new RectangleF(
                FrameRect.Left * zoom - FrameRect.Width * zoom / 2,
                FrameRect.Top * zoom - FrameRect.Height * zoom / 2,
                FrameRect.Width * zoom,
                FrameRect.Height * zoom);

            clip.Inflate(clip.Width, clip.Height);
            clip.Contains(DrawRect); // fit within global clip rect

            if (Visible)
            {
                #region ok we are ready to draw this thing
                // A new pen is made per call and disposed after the switch; a Type value not
                // listed in the switch draws nothing.
                Pen pen = new Pen(color);

                switch (type)
                {
                    case OverlayType.Rectangle:
                        gc.DrawRectangle(pen, DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                        break;
                    case OverlayType.FilledRectangle:
                        {
                            // The filled case paints with a brush of the same color, disposed
                            // right after use.
                            Brush brush = new SolidBrush(color);
                            gc.FillRectangle(brush, DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                            brush.Dispose();
                        }
                        break;
                    case OverlayType.RoundedRectangle:
                        {
                            // The corner radius is 5 unzoomed units scaled by zoom, so the
                            // rounding keeps its proportion to the shape.
                            GraphicsPath gp = DrawingUtils.GetRoundedRect(DrawRect, 5 * zoom);
                            gc.DrawPath(pen, gp);
                        }
                        break;
                    case OverlayType.Ellipse:
                        gc.DrawEllipse(pen,
                          DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                        break;
                }
                pen.Dispose();
                #endregion
            }
        }
    }
}
