using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// A single chamber rectangle drawn over the image, kept as a reference position X plus a
	/// committed displacement u, with a live position x that drag and rotate previews change until
	/// they are finalized.
	/// </summary>
	public class Chamber : GraphicsEntity
	{
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }

		public float Angle { get; set; } = 0.0f;
		public float dAngle { get; set; } = 0.0f;

		public SizeF ChamberSize { get; set; } = Size.Empty;
		public PointF DesignCenter { get; set; } = Point.Empty;
        public PointF UniformDesignCenter { get; set; } = Point.Empty;

		/// <summary>
		/// Reading gives the committed position X + u, not the live preview x. Setting replaces the
		/// reference position while keeping u, so the result is offset by any displacement already
		/// committed.
		/// </summary>
		public PointF Center
		{
			get
			{
				return this.x0;
			}

			set
			{
				this.X = value;
				this.x = this.x0;
			}
		}

		/// <summary>
		/// Committed position: reference position plus accumulated displacement, e.g. X (10, 20)
		/// with u (2, -1) gives (12, 19).
		/// </summary>
		public PointF x0 { get { return this.Add(this.X, this.u); } } 

		public Color DrawColor
		{
			get
			{
				return this.drawColor;
			}

			set
			{
				this.drawColor = value;
			}
		}

		public override int PenWidth
		{
			get
			{
				return this.penWidth;
			}

			set
			{
				this.penWidth = value;
			}
		}

		// this is the  position vector in reference configuration 
		PointF X = new PointF(0.0f, 0.0f);
		// this is the displacement vector accumulated till the last known 
		// displacement
		PointF u = new PointF(0.0f, 0.0f);
		// this is the displacement vector for the current time
		PointF du = new PointF(0.0f, 0.0f);
		// this is the position vector for current configuration
		PointF x = new PointF(0.0f, 0.0f);

		Color drawColor = Color.Blue;
		int penWidth = 1;
		Cursor cursor = Cursors.SizeAll;

		#region Constructors
		public Chamber()
		{
		}

		public Chamber(int rowIndex, int columnIndex, PointF center, SizeF chamberSize, Viewport viewport) : base(viewport)
		{
			this.RowIndex = rowIndex;
			this.ColumnIndex = columnIndex;

			this.X = center;
			this.x = this.x0;

			this.ChamberSize = chamberSize;
		}
		#endregion

		public override void Draw(Graphics graphics)
		{
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen = new Pen(this.DrawColor, this.PenWidth);

			this.DrawRectangle(graphics, pen, this.GetChamberRectangle());

			pen.Dispose();
		}

		public override void DrawTracker(Graphics g)
		{
			// set the pen width to a higher value then draw, then revert to the previous value
			int originalPenWidth = this.PenWidth;
			// Drawing with a wider pen is how the selected chamber is shown; the width is restored
			// afterwards so later normal draws are unaffected.
			this.PenWidth = this.PenWidth * 3;
			this.Draw(g);
			this.PenWidth = originalPenWidth;
		}

		public override int HitTest(Point point)
		{
			// see if the point falls inside the chamber rectangle
			RectangleF chamberRect = this.GetChamberRectangle();
			if (this.PointInRectangle(point, chamberRect))
			{ 
				// the user can drag the chamber from any point inside it
				return 0;
			}

			// No hit was taken
			return -1;
		}

		public override Rectangle InvalidateRectangle
		{
			get
			{
				Rectangle r;
				r = Rectangle.Round(this.GetChamberRectangle());

				// the origin of this call represents the upper left of the rectangle
				// we will increase the width and height of the rectangle along the x and y
				// axes by 4. Thus the values passed represent the distance on each side
				// to increase the rectangle by.

				r.Inflate(4, 4);
				return r;
			}
		}


		/// <summary>
		/// During a drag only the preview x changes; u stays untouched, so each mouse event
		/// measures from the drag start rather than adding up increments.
		/// </summary>
		public override void Move(Point startPoint, Point lastPoint)
		{
			PointF startPointI = this.Viewport.ViewportToImage(startPoint);
			PointF lastPointI = this.Viewport.ViewportToImage(lastPoint);

			this.du = this.Subtract(lastPointI, startPointI);
			// The rectangle is computed from x after this assignment, so the repaint covers the
			// new preview position.
			this.x = this.Add(this.x0, this.du);

			// invalidate the control so that it is repainted
			this.Invalidate(this.GetChamberRectangle());
		}

		/// <summary>
		/// Folds the drag into u once, resets du, and realigns x with the committed position;
		/// calling it twice for one drag would apply the offset twice.
		/// </summary>
		public override void FinalizeMove(Point startPoint, Point lastPoint)
		{
			PointF startPointI = this.Viewport.ViewportToImage(startPoint);
			PointF lastPointI = this.Viewport.ViewportToImage(lastPoint);

			this.du = this.Subtract(lastPointI, startPointI);

			this.u = this.Add(this.u, this.du);
			this.du = new PointF(0.0f, 0.0f);
			this.x = this.x0;
		}

		public override void RotateFromParent(PointF parentCenter, float d_angle)
		{
			PointF rotationalStrain = new PointF(0.0f, 0.0f);
			// The rotation is computed from X and the committed position around the parent center,
			// so repeated preview calls with a growing angle do not accumulate.
			rotationalStrain = RotateVectorComponents(this.X, this.x0, d_angle, parentCenter);
			this.x = this.Add(this.X, rotationalStrain);
		}

		public override void FinalizeRotateFromParent(PointF parentCenter, float d_angle)
		{
			// Unlike the preview, this overwrites u with the rotated offset instead of adding to
			// it.
			this.u = RotateVectorComponents(this.X, this.x0, d_angle, parentCenter);
			this.x = this.x0;
		}

		/// <summary>
		/// The rectangle is centered on the live position x, so previews and committed positions
		/// are both drawn from it.
		/// </summary>
		RectangleF GetChamberRectangle()
		{
			float	width;
			float	height;
			float	x;
			float	y;

			SizeF size	= this.ChamberSize;
			width		= size.Width;
			height		= size.Height;
			x			= this.x.X;
			y			= this.x.Y;

			x -= width / 2;
			y -= height / 2;

			return new RectangleF(x, y, width, height);
		}
	}
}
