/*
 * Models one well as a circle in plate units, placed relative to an anchor, and paints it at a
 * given zoom with colours and rings that show its state. Its position is computed only when
 * Anchor, AnchorTo, an offset or Radius is set. Draw then derives the pixel rectangle that
 * DrawRect and InvalidateRect report. The well is itself an anchor, so other items can be placed
 * against its bounding square.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// A well drawn on the plate widget. It is placed like GraphicOverlay: its centre is the
    /// anchor's point plus the offset, in plate units (mm), and Draw scales it by the zoom.
    /// </summary>
    public class UIWell : ContainerWell, IChipControlAnchor
    {
        private IChipControlAnchor anchor;
        private AnchorPosition.Point anchorTo = AnchorPosition.Point.Center;
        private SizeF szOffset = new SizeF(0, 0);
        private float radius = 1f;
        /// <summary>
        /// Centre and bounding square in plate units. They stay at the origin and empty until a
        /// positioning setter first runs, and they do not follow a moving anchor until one runs
        /// again.
        /// </summary>
        private PointF ptCenterPoint;
        private RectangleF rectFrame;
        private RectangleF rectDraw;
        private bool bVisible = true;
        private bool bSelected;
        private bool bHighlighted;
        private bool bShowLabel;
        private bool bShowIndexAsLabel;
        private bool bAvailableForUse = true;
        private Color wellColor = Color.White;

        public UIWell(string strRow, int nCol) : base(strRow, nCol)
        {
        }

        /// <summary>
        /// Wells are shared by reference between containers and used as hash keys, so identity
        /// is equality (the base class compares only exact ContainerWell instances).
        /// </summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public IChipControlAnchor Anchor
        {
            get { return anchor; }
            set { anchor = value; CalculatePosition(); }
        }

        public AnchorPosition.Point AnchorTo
        {
            get { return anchorTo; }
            set { anchorTo = value; CalculatePosition(); }
        }

        public float AnchorOffsetX
        {
            get { return szOffset.Width; }
            set { szOffset.Width = value; CalculatePosition(); }
        }

        public float AnchorOffsetY
        {
            get { return szOffset.Height; }
            set { szOffset.Height = value; CalculatePosition(); }
        }

        public float Radius
        {
            get { return radius; }
            set { radius = value; CalculatePosition(); }
        }

        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }

        /// <summary>
        /// The well's rectangle in pixels at the zoom of the last Draw.
        /// </summary>
        public RectangleF DrawRect
        {
            get { return rectDraw; }
            set { rectDraw = value; }
        }

        public bool Visible { get { return bVisible; } set { bVisible = value; } }
        public bool Selected { get { return bSelected; } set { bSelected = value; } }
        public bool Highlighted { get { return bHighlighted; } set { bHighlighted = value; } }
        public bool ShowLabel { get { return bShowLabel; } set { bShowLabel = value; } }
        public bool ShowIndexAsLabel { get { return bShowIndexAsLabel; } set { bShowIndexAsLabel = value; } }
        public bool IsAvailableForUse { get { return bAvailableForUse; } set { bAvailableForUse = value; } }
        public Color WellColor { get { return wellColor; } set { wellColor = value; } }

        private void CalculatePosition()
        {
            // Without an anchor, the offset is measured from the origin. For example, anchor point
            // (10, 5), offset (2, 3) and radius 1.5 give centre (12, 8) and frame (10.5, 6.5, 3,
            // 3).
            ptCenterPoint = anchor != null ? anchor.GetAnchorPoint(anchorTo) : new PointF(0, 0);
            ptCenterPoint.X += szOffset.Width;
            ptCenterPoint.Y += szOffset.Height;
            rectFrame = new RectangleF(ptCenterPoint.X - radius, ptCenterPoint.Y - radius, 2 * radius, 2 * radius);
        }

        public PointF GetAnchorPoint(AnchorPosition.Point anchorPoint)
        {
            // Anchor points are taken from the bounding square, not from the circle.
            return AnchorPosition.GetAnchorPointF(rectFrame, anchorPoint);
        }

        /// <summary>
        /// True when the plate-unit point lies inside the well's circle.
        /// </summary>
        public bool HitDesignPt(PointF pt)
        {
            float dx = pt.X - ptCenterPoint.X;
            float dy = pt.Y - ptCenterPoint.Y;
            // Squared distances are compared, so no square root is needed, and a point exactly on
            // the rim counts as a hit. With centre (12, 8) and radius 1.5, the point (13, 9) gives
            // 2 ≤ 2.25 and hits.
            return dx * dx + dy * dy <= radius * radius;
        }

        /// <summary>
        /// The integer rectangle grown by half its size on every side, as for the overlays.
        /// </summary>
        public Rectangle InvalidateRect()
        {
            // The rectangle is truncated to integers, then grown by half its width and height on
            // every side, so (10, 20, 8, 8) becomes (6, 16, 16, 16).
            Rectangle rc = new Rectangle((int)rectDraw.Left, (int)rectDraw.Top, (int)rectDraw.Width, (int)rectDraw.Height);
            rc.Inflate((int)rectDraw.Width / 2, (int)rectDraw.Height / 2);
            return rc;
        }

        public void Draw(Graphics gc, float zoom, bool visible, RectangleF clip)
        {
            Visible = visible;
            // The pixel rectangle is recomputed before the visibility check, so DrawRect and
            // InvalidateRect follow the zoom even for hidden wells. Frame (10.5, 6.5, 3, 3) at
            // zoom 4 gives (42, 26, 12, 12).
            rectDraw = new RectangleF(rectFrame.Left * zoom, rectFrame.Top * zoom, rectFrame.Width * zoom, rectFrame.Height * zoom);
            if (!Visible)
                return;

            // A well not available for use is grey whatever WellColor is set to. Selection
            // replaces the border with a blue one 2 pixels wide.
            using (Brush brush = new SolidBrush(bAvailableForUse ? wellColor : Color.Gainsboro))
                gc.FillEllipse(brush, rectDraw);
            using (Pen pen = new Pen(bSelected ? Color.Blue : (bAvailableForUse ? Color.Black : Color.Silver), bSelected ? 2f : 1f))
                gc.DrawEllipse(pen, rectDraw);
            if (bHighlighted)
            {
                RectangleF rc = rectDraw;
                // The highlight ring sits 2 pixels outside the well's outline.
                rc.Inflate(2, 2);
                using (Pen pen = new Pen(Color.OrangeRed, 2f))
                    gc.DrawEllipse(pen, rc);
            }
            if (bShowLabel)
            {
                string text = bShowIndexAsLabel ? Index.ToString() : Label;
                // Font height is 60% of the drawn radius in pixels and never below 1, so radius
                // 1.5 at zoom 4 gives 3.6 pixels.
                using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, radius * zoom * 0.6f), GraphicsUnit.Pixel))
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    RectangleF rc = rectDraw;
                    // The text box is widened by the well's width on each side, making it three
                    // wells wide, so longer labels get more room while staying centred on the
                    // well.
                    rc.Inflate(rectDraw.Width, 0);
                    gc.DrawString(text, font, Brushes.Black, rc, sf);
                }
            }
        }
    }

    public class WellHotTrackedEventArgs : EventArgs
    {
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }

    public class WellClickedEventArgs : EventArgs
    {
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }

    public class WellDoubleClickedEventArgs : EventArgs
    {
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }
}
