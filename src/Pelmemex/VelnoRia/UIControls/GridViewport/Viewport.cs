using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// Shows an image (through ImageWidget, which zooms and scrolls it) with the grid overlay of
	/// its Canvas on top, maps between viewport pixels and image coordinates, and hands the mouse
	/// to its Tracker.
	/// </summary>
	public class Viewport : UserControl
	{
		ImageWidget imageWidget = new ImageWidget();
		Tracker tracker;
		Point panningStartScroll;

		public Canvas Canvas { get; private set; }
		public Tracker Tracker { get { return tracker; } }
		// The control that shows the image and receives the mouse.
		public Control Content { get { return imageWidget; } }
		public EditingMode EditingMode { get; set; }
		public Shape Shape { get; set; }
		public bool CanRotateGrid { get; set; }
		public bool ShowChildNet { get; set; }
		public bool UniformBilinearQ4DrawCrosses { get; set; }

		public Image Image
		{
			get { return imageWidget.DrawImage; }
			set { imageWidget.DrawImage = value; }
		}

		/// <summary>
		/// The grid (or block) to show and edit; setting it gives it this viewport and a new
		/// tracker.
		/// </summary>
		public GraphicsEntity TopGraphicsEntity
		{
			get
			{
				return this.Canvas.TopGraphicsEntity;
			}

			set
			{
				this.Canvas.TopGraphicsEntity = value;
				value.Viewport = this;
				this.tracker = new Tracker(this);
				imageWidget.Invalidate();
			}
		}

		public Viewport()
		{
			this.Canvas = new Canvas(this);
			this.CanRotateGrid = true;
			imageWidget.Dock = DockStyle.Fill;
			// Panning is the tracker's (EditingMode.Panning), not the widget's own dragging.
			imageWidget.EnableDragging = false;
			imageWidget.Paint += new PaintEventHandler(imageWidget_Paint);
			imageWidget.MouseDown += new MouseEventHandler(imageWidget_MouseDown);
			imageWidget.MouseMove += new MouseEventHandler(imageWidget_MouseMove);
			imageWidget.MouseUp += new MouseEventHandler(imageWidget_MouseUp);
			imageWidget.MouseLeave += new EventHandler(imageWidget_MouseLeave);
			this.Controls.Add(imageWidget);
		}

		float Zoom { get { return imageWidget.ZoomScale(); } }
		Point Scroll { get { return imageWidget.AutoScrollPosition; } }

		public PointF ViewportToImage(Point point)
		{
			return new PointF((point.X - Scroll.X) / Zoom, (point.Y - Scroll.Y) / Zoom);
		}

		public SizeF ViewportToImage(Size size)
		{
			return new SizeF(size.Width / Zoom, size.Height / Zoom);
		}

		public float ViewportToImage(float length)
		{
			return length / Zoom;
		}

		public Point ImageToViewport(PointF point)
		{
			return new Point((int)Math.Round(point.X * Zoom + Scroll.X), (int)Math.Round(point.Y * Zoom + Scroll.Y));
		}

		public Rectangle ImageToViewport(RectangleF rectangle)
		{
			Point topLeft = ImageToViewport(rectangle.Location);
			Point bottomRight = ImageToViewport(new PointF(rectangle.Right, rectangle.Bottom));
			return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
		}

		public float ImageToViewport(float length)
		{
			return length * Zoom;
		}

		public void SetAutoScrollBarPanningInitialOffsets()
		{
			this.panningStartScroll = new Point(-Scroll.X, -Scroll.Y);
		}

		/// <summary>
		/// Scrolls so that the image point under the press follows the mouse.
		/// </summary>
		public void SetAutoScrollBarPanningOffsets(PointF imageStart, PointF imageEnd)
		{
			imageWidget.AutoScrollPosition = new Point(this.panningStartScroll.X - (int)((imageEnd.X - imageStart.X) * Zoom),
													   this.panningStartScroll.Y - (int)((imageEnd.Y - imageStart.Y) * Zoom));
		}

		public void SetShapeToSelected(Shape shape)
		{
			this.Shape = shape;
			foreach (GraphicsEntity entity in this.Canvas.SelectedEntities)
			{
				entity.SetShape(shape, entity == this.Canvas.TopGraphicsEntity, false);
			}
			imageWidget.Refresh();
		}

		void imageWidget_Paint(object sender, PaintEventArgs e)
		{
			// The widget leaves its image zoom on the graphics; the canvas draws in viewport pixels.
			e.Graphics.ResetTransform();
			this.Canvas.Draw(e.Graphics);
		}

		void imageWidget_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.tracker != null)
				this.tracker.OnMouseDown(e);
		}

		void imageWidget_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.tracker != null)
				this.tracker.OnMouseMove(e);
		}

		void imageWidget_MouseUp(object sender, MouseEventArgs e)
		{
			if (this.tracker != null)
				this.tracker.OnMouseUp(e);
		}

		void imageWidget_MouseLeave(object sender, EventArgs e)
		{
			if (this.tracker != null)
				this.tracker.OnMouseLeave(e);
		}
	}
}
