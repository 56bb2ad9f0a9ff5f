/*
 * Draws one string anchored to an IChipControlAnchor, and can itself serve as an anchor. Setting
 * the text, font, anchor, anchor point or offsets calls CalculatePosition, which takes the
 * anchor's point plus the offset as the center and measures the text to size the frame. Draw
 * centers the measured box on the zoomed center and draws the string at its top-left corner. The
 * text is rendered at the font's own size, not scaled by zoom.
 */
using System;


using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace Pelmemex.VelnoRia.UIControls
{
    public class TextOverlay : IChipControlAnchor
    {
        string text = "";
        public string Text
        {
            get { return text; }
            set 
            { 
                text = value;
                CalculatePosition();
            }
        }

        bool bVisible = true;
        public bool Visible
        {
            get { return bVisible; }
            set { bVisible = value; }
        }
        
        /// <summary>
        /// Draw reads it on every call, so an alpha change, as in a fade, shows on the next paint
        /// without any recalculation.
        /// </summary>
        Color color = Color.Black;
        public Color TextColor
        {
            get { return color; }
            set { color = value; }
        }

        public override string ToString()
        {
 	         return text;
        }

        /// <summary>
        /// The font size drives the measured frame, so assigning a new font recalculates it.
        /// </summary>
        Font font = new Font(FontFamily.GenericSansSerif, 5);
        public Font TextFont
        {
            get { return font; }
            set { 
                font = value;
                CalculatePosition();
            }
        }

        PointF ptCenterPoint;
        /// <summary>
        /// Return the center point of overlay object.
        /// </summary>
        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }

        /// <summary>
        /// X/Y hold the center point, while Width/Height are the measured text size in pixels.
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
            // Truncates the last drawn rectangle to integers and grows it by half its size on each
            // side: (160,90,80,20) becomes (120,80,160,40). Before the first Draw it is empty.
            Rectangle rc = new Rectangle((int)DrawRect.Left, (int)DrawRect.Top, (int)DrawRect.Width, (int)DrawRect.Height);
            rc.Inflate((int)DrawRect.Width / 2, (int)DrawRect.Height / 2); // inflate for the mickies : mouse cursor.
            return rc;
        }

        IChipControlAnchor anchor = null;
        public IChipControlAnchor Anchor
        {
            get { return anchor; }
            set { 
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
            if (anchor != null)
            {
                // Only the anchor's point at this moment is used; later moves of the anchor are
                // not followed until a setter runs again.
                ptCenterPoint = anchor.GetAnchorPoint(AnchorTo);
            }
            else
            {
                ptCenterPoint = new PointF(0, 0);
            }

            ptCenterPoint.X += AnchorOffsetX;
            ptCenterPoint.Y += AnchorOffsetY;

            // Pixel size of the current text in the current font, so the frame is only as current
            // as the last setter call.
            Size size = TextRenderer.MeasureText(text, font);

            rectFrame = new RectangleF(ptCenterPoint.X, ptCenterPoint.Y, size.Width, size.Height);
        }

        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            // The frame is passed unshifted, with the center in X/Y, whereas GraphicOverlay first
            // shifts its frame by half its size.
            return AnchorPosition.GetAnchorPointF(rectFrame, anchor);
        }

        /// <summary>
        /// Draw Text at given zoom factor
        /// </summary>
        /// <param name="gc"></param>
        /// <param name="zoom"></param>
        public void Draw(Graphics gc, float zoom, bool bVisible, RectangleF clip)
        {
            // The caller's flag replaces Visible on every draw. Only the center is zoomed, not the
            // size: center (100,50), text 80x20 and zoom 2 give DrawRect (160,90,80,20).
            Visible = bVisible;

            // calculate new raster area for string.
            DrawRect = new RectangleF(
                FrameRect.Left * zoom - FrameRect.Width / 2,
                FrameRect.Top * zoom - FrameRect.Height / 2,
                FrameRect.Width,
                FrameRect.Height);

            clip.Inflate(clip.Width, clip.Height);
            clip.Contains(DrawRect); // fit within global clip rect

            if (Visible)
            {
                #region ok we are ready to draw this thing

                // A new brush of the current color is made per call and disposed once the string
                // is drawn.
                Brush brush = new SolidBrush(color);
                StringFormat sr = new StringFormat();
                gc.DrawString(text, font, brush, new PointF(DrawRect.Left, DrawRect.Top), sr);
                brush.Dispose();
                #endregion
            }
        }
    }
}
