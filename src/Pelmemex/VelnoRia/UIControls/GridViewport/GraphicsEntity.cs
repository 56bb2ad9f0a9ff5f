/*
 * Serves as the base for figures drawn over a grid viewport, keeping geometry in image coordinates
 * and converting it through the Viewport to integer viewport pixels for drawing, hit testing and
 * handle sizing. The constructors seed color and pen width from static last-used values that every
 * instance shares. GetHandle supplies each handle point, GetHandleRectangle sizes a square around
 * it, and DrawTracker fills those squares while the entity is selected. Subclasses override
 * drawing, hit testing and the move, reshape and rotate hooks, whose base versions do nothing or
 * return neutral values. The protected vector helpers supply the rotation-about-a-center
 * arithmetic.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
    public abstract class GraphicsEntity
    {
        /// <summary>
        /// These are static, so they are shared by all entities; the constructors copy them, so
        /// changing them affects only entities created afterwards.
        /// </summary>
        private static Color lastUsedColor = Color.Blue;
        private static int lastUsedPenWidth = 1;

        protected const float EPSILON = 1e-12f;

        private Viewport viewport;
        private Color color;
        private int penWidth;

        /// <summary>
        /// Both sizes are in viewport pixels and are converted to image units in GetHandleRectangle
        /// before use.
        /// </summary>
        private int handleSize = 9;
        private int crossSize = 40;

        private Shape previousShape = Shape.Biquadratic;

        public virtual Viewport Viewport
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public bool Selected { get; set; }

        public virtual int HandleCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Adds one handle beyond HandleCount and takes it away again when a viewport is present
        /// and CanRotateGrid is false. For example, HandleCount 4 gives 5, or 4 with rotation
        /// disabled.
        /// </summary>
        public int TotalHandles
        {
            get
            {
                int temp = HandleCount + 1;
                if (this.Viewport != null && this.Viewport.CanRotateGrid == false)
                {
                    --temp;
                }
                return temp;
            }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public virtual int PenWidth
        {
            get { return penWidth; }
            set { penWidth = value; }
        }

        public static Color LastUsedColor
        {
            get { return lastUsedColor; }
            set { lastUsedColor = value; }
        }

        public static int LastUsedPenWidth
        {
            get { return lastUsedPenWidth; }
            set { lastUsedPenWidth = value; }
        }

        public Shape PreviousShape
        {
            get { return previousShape; }
            set { previousShape = value; }
        }

        /// <summary>
        /// Leaves Viewport null, so it must be assigned before any method that converts
        /// coordinates, since those dereference it without a check.
        /// </summary>
        public GraphicsEntity()
        {
            Color = lastUsedColor;
            PenWidth = lastUsedPenWidth;
        }

        public GraphicsEntity(Viewport viewport)
        {
            this.Viewport = viewport;
            Color = lastUsedColor;
            PenWidth = lastUsedPenWidth;
        }

        public virtual PointF GetHandle(int handleNumber)
        {
            return new PointF(0, 0);
        }

        /// <summary>
        /// Uses 9 pixels, or 40 in cross-drawing mode, converts that to image units and centres a
        /// square on the handle using half the width for both axes. For example, handle (100,50)
        /// with a converted size of 4.5 gives (97.75, 47.75, 4.5, 4.5).
        /// </summary>
        public virtual RectangleF GetHandleRectangle(int handleNumber)
        {
            PointF point = GetHandle(handleNumber);
            int size = this.handleSize;
            if (DrawCrossesMode)
                size = crossSize;
            SizeF handleSize = this.Viewport.ViewportToImage(new Size(size, size));
            float sizeOverTwo = handleSize.Width / 2;
            return new RectangleF(point.X - sizeOverTwo, point.Y - sizeOverTwo, handleSize.Width, handleSize.Height);
        }

        public virtual void Draw(Graphics g)
        {
        }

        public virtual void DrawTracker(Graphics g)
        {
            // An unselected entity draws no handles.
            if (!Selected) return;

            SolidBrush brush = new SolidBrush(Color.Blue);

            // Handles are numbered from 1, so with TotalHandles of 5 this fills handles 1 through
            // 4.
            for (int i = 1; i < TotalHandles; i++)
                g.FillEllipse(brush, GetHandleRectangle(i));

            brush.Dispose();
        }

        // Drawing primitives
        public void DrawLine(Graphics g, Pen pen, PointF point1, PointF point2)
        {
            // Points are rounded to integer viewport positions, so the Graphics is expected to be
            // in viewport coordinates.
            Point point1Temp = this.Viewport.ImageToViewport(point1);
            Point point2Temp = this.Viewport.ImageToViewport(point2);
            g.DrawLine(pen, point1Temp, point2Temp);
        }

        public void DrawRectangle(Graphics g, Pen pen, RectangleF rectangle)
        {
            Rectangle rect = this.Viewport.ImageToViewport(rectangle);
            g.DrawRectangle(pen, rect);
        }

        public void FillRectangle(Graphics g, Brush brush, RectangleF rectangle)
        {
            Rectangle rect = this.Viewport.ImageToViewport(rectangle);
            g.FillRectangle(brush, rect);
        }

        public void FillEllipse(Graphics g, Brush brush, RectangleF rectangle)
        {
            Rectangle rect = this.Viewport.ImageToViewport(rectangle);
            g.FillEllipse(brush, rect);
        }

        public void DrawPath(Graphics g, Pen pen, GraphicsPath graphicsPath)
        {
            // The path's points are converted one by one and rejoined with AddLines into a single
            // connected polyline, so curve segments and separate figures in the source are drawn
            // as straight lines through those points.
            PointF[] pts = graphicsPath.PathPoints;
            PointF[] ptstemp = new PointF[pts.Length];
            for (int i = 0; i < pts.Length; i++)
                ptstemp[i] = this.Viewport.ImageToViewport(pts[i]);
            GraphicsPath gp = new GraphicsPath();
            gp.AddLines(ptstemp);
            g.DrawPath(pen, gp);
        }

        public void Invalidate(RectangleF rectangle)
        {
            if (rectangle.IsEmpty) return;
            Rectangle viewRectangle = this.Viewport.ImageToViewport(rectangle);
            if (viewRectangle.IsEmpty) return;
        }

        public virtual void SetShape(Shape shape, bool topLevel, bool degenerated)
        {
        }

        /// <summary>
        /// Minus one is the base result, meaning no handle or body was hit.
        /// </summary>
        public virtual int HitTest(Point point)
        {
            return -1;
        }

        public virtual Rectangle InvalidateRectangle
        {
            get { return Rectangle.Empty; }
        }

        /// <summary>
        /// The viewport point is converted to image coordinates first, so graphicsPath must be
        /// given in image coordinates.
        /// </summary>
        public virtual bool PointInEntity(Point point, GraphicsPath graphicsPath)
        {
            PointF newPoint = this.Viewport.ViewportToImage(point);
            Region region = new Region(graphicsPath);
            return region.IsVisible(newPoint);
        }

        /// <summary>
        /// As in PointInEntity, the rectangle is expected in image coordinates.
        /// </summary>
        public virtual bool PointInRectangle(Point point, RectangleF rectangle)
        {
            PointF newPoint = this.Viewport.ViewportToImage(point);
            return rectangle.Contains(newPoint);
        }

        public virtual Cursor GetHandleCursor(int handleNumber)
        {
            return Cursors.Default;
        }

        public virtual bool IntersectsWith(Rectangle rectangle)
        {
            return false;
        }

        public virtual void Move(Point startPoint, Point lastPoint)
        {
        }

        public virtual void MoveHandleTo(Point point, int handleNumber)
        {
        }

        public virtual void FinalizeMove(Point startPoint, Point lastPoint)
        {
        }

        public virtual void FinalizeReshapeOrRotate(Point point, int handleIndex)
        {
        }
        
        public virtual void FinalizeRotateFromParent(PointF parentCenter, float angle)
        {
        }

        public virtual void RotateAroundCenter(float angle)
        {
        }

        public virtual void RotateFromParent(PointF parentCenter, float angle)
        {
        }

        /// <summary>
        /// Restores the last-used color and pen width by writing the fields directly, which
        /// bypasses any override of the PenWidth setter.
        /// </summary>
        protected void Initialize()
        {
            color = LastUsedColor;
            penWidth = LastUsedPenWidth;
        }

        protected PointF Add(PointF point1, PointF point2)
        {
            return new PointF(point1.X + point2.X, point1.Y + point2.Y);
        }

        protected PointF Subtract(PointF point1, PointF point2)
        {
            return new PointF(point1.X - point2.X, point1.Y - point2.Y);
        }

        protected PointF Multiply(PointF point, float factor)
        {
            return new PointF(point.X * factor, point.Y * factor);
        }

        /// <summary>
        /// Multiplies by the reciprocal; a factor of zero yields infinite or NaN components under
        /// float arithmetic rather than an exception.
        /// </summary>
        protected PointF Divide(PointF point, float factor)
        {
            return Multiply(point, 1 / factor);
        }

        /// <summary>
        /// The angle is in radians. With y pointing up this is a counterclockwise rotation: (1,0)
        /// by π/2 gives about (0,1). On a y-down screen it appears clockwise.
        /// </summary>
        protected PointF Rotate(PointF point, float angle)
        {
            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);

            return new PointF(point.X * cos + point.Y * -sin,
                              point.X * sin + point.Y * cos);
        }

        /// <summary>
        /// Translates so that center is the origin, rotates, then translates back. For example,
        /// (2,1) about (1,1) by π/2 becomes (1,0), then (0,1), then (1,2).
        /// </summary>
        protected PointF Rotate(PointF point, float angle, PointF center)
        {
            PointF basePT = Subtract(point, center);
            PointF rotated = Rotate(basePT, angle);
            return Add(rotated, center);
        }

        /// <summary>
        /// Rotates both ends about center and returns their difference; the translation cancels, so
        /// the result equals rotating endPoint minus basePoint by angle.
        /// </summary>
        protected PointF RotateVectorComponents(PointF basePoint, PointF endPoint, float angle, PointF center)
        {
            PointF xformBase = Rotate(basePoint, angle, center);
            PointF xformEnd = Rotate(endPoint, angle, center);
            return Subtract(xformEnd, xformBase);
        }

        /// <summary>
        /// Writes to the trace listeners and formats Selected with the invariant culture so the
        /// output does not vary by locale.
        /// </summary>
        public virtual void Dump()
        {
            Trace.WriteLine("");
            Trace.WriteLine(GetType().Name);
            Trace.WriteLine("Selected = " + Selected.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// These recalculation hooks take the same flags as SetShape and do nothing in the base
        /// class.
        /// </summary>
        protected virtual void RecalculateR8(bool topLevel, bool degenerated)
        {
        }

        protected virtual void RecalculateQ4(bool topLevel, bool degenerated)
        {
        }

        protected virtual void RecalculateQ9(bool topLevel, bool degenerated)
        {
        }

        #region Private Methods

        /// <summary>
        /// True when no viewport is attached; otherwise true only in the UniformBilinearQ4 editing
        /// mode with the cross-drawing option enabled.
        /// </summary>
        private bool DrawCrossesMode
        {
            get
            {
                bool DrawCrossesMode = true;
                if (this.Viewport != null)
                    DrawCrossesMode = (this.Viewport.EditingMode == EditingMode.UniformBilinearQ4) && this.Viewport.UniformBilinearQ4DrawCrosses;
                return DrawCrossesMode;
            }
        }

        #endregion

    }
}
