/*
 * Draws a text label positioned against a docking rectangle, and defines the interface that
 * movable overlays expose. Two settings combine: DockTo picks a point on the given rectangle, and
 * DockPoint picks which point of the padded text box is placed there. Draw measures the text,
 * builds the box at the origin and shifts it by both offsets. It keeps the result as the hit
 * rectangle, so HitRect is only meaningful after a Draw.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
	public class ImageWidgetTextOverlay
	{
		public enum OverlayDock
		{
			Center,
			TopCenter,
			TopRight,
			TopLeft,
			BottomCenter,
			BottomRight,
			BottomLeft,
			LeftCenter,
			RightCenter,
		}
		private RectangleF hitRect;
		private OverlayDock dockTo = OverlayDock.BottomCenter;
		public OverlayDock DockTo
		{
			set
			{
				dockTo = value;
			}
			get
			{
				return dockTo;
			}
		}
		private string text = "";
		public string Text
		{
			set
			{
				text = value;
			}
			get
			{
				return text;
			}
		}
		private	OverlayDock	dockPoint = OverlayDock.BottomCenter;
		public		OverlayDock	DockPoint
		{
			set
			{
				dockPoint = value;
			}
			get
			{
				return dockPoint;
			}
		}
		private Font	font = new Font(FontFamily.GenericSansSerif, 10);
		public Font		TextFont
		{
			set
			{
				font = value;
			}
			get
			{
				return font;
			}
		}
		private Color clr = Color.Blue;
		public Color	TextColor
		{
			set
			{
				clr = value;
			}
			get
			{
				return clr;
			}
		}
		private Size padding = new Size(2,2);
		public Size	Padding
		{
			set
			{
				padding = value;
			}
			get
			{
				return padding;
			}
		}

		public RectangleF HitRect
		{
			get
			{
				return hitRect;
			}
		}

		public void Draw(Graphics gc, Rectangle dockRect)
		{
			gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;  
			// The box is the measured text plus Padding on each side: text 40x14 with padding
			// (2,2) gives a 44x18 box.
			Size textSize = TextRenderer.MeasureText( text, font);
			RectangleF rectText = new RectangleF(0,0, textSize.Width + padding.Width * 2, textSize.Height + padding.Height * 2);

			SolidBrush sbrush = new SolidBrush(TextColor);
			StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical);
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			hitRect = rectText;
			// With both settings BottomCenter and dockRect (0,0,200,100), the dock point is
			// (100,100) and is truncated to whole pixels. The anchor offset is (-22,-18), so the
			// box lands at (78,82,44,18): centred on the bottom edge and sitting just inside it.
			PointF dockPt = GetAnchorPointTo(dockRect);
			hitRect.Offset((float)(int)dockPt.X, (float)(int)dockPt.Y);
			PointF offset = GetAnchorPoint(rectText);
			hitRect.Offset(offset.X , offset.Y );
			// Text is drawn into the box truncated to integers, while the float hitRect is what
			// HitRect reports.
			Rectangle newHitRect = new Rectangle((int)hitRect.Left, (int)hitRect.Top, (int)hitRect.Width, (int)hitRect.Height );
			gc.DrawString(text, font, sbrush, newHitRect);
			sbrush.Dispose();
		}
		/// <summary>
		/// Returns the negated position of the chosen point inside rectText. Draw passes a box at
		/// the origin, so Left and Top are 0 and Right and Bottom equal the width and height.
		/// Adding the result moves that point of the box onto the dock point.
		/// </summary>
		public PointF GetAnchorPoint(RectangleF rectText)
		{
			PointF anchorPt = new PointF(0,0);
			switch(DockPoint)
			{
				case OverlayDock.Center :
					anchorPt = new PointF(-rectText.Width/2, -rectText.Height/2);
					break;
				case OverlayDock.TopCenter :
					anchorPt = new PointF(-rectText.Width/2, -rectText.Top);
					break;
				case OverlayDock.TopRight :
					anchorPt = new PointF(-rectText.Right, -rectText.Top);
					break;
				case OverlayDock.TopLeft :
					anchorPt = new PointF(-rectText.Left, -rectText.Top);
					break;
				case OverlayDock.BottomCenter :
					anchorPt = new PointF(-rectText.Width/2, -rectText.Bottom);
					break;
				case OverlayDock.BottomRight :
					anchorPt = new PointF(-rectText.Right, -rectText.Bottom);
					break;
				case OverlayDock.BottomLeft :
					anchorPt = new PointF(-rectText.Left, -rectText.Bottom);
					break;
				case OverlayDock.LeftCenter :
					anchorPt = new PointF(-rectText.Left, -rectText.Height/2);
					break;
				case OverlayDock.RightCenter :
					anchorPt = new PointF(-rectText.Right, -rectText.Height/2);
					break;
			}
			return anchorPt;
		}
		/// <summary>
		/// The centre positions use half the width or height added to Left or Top, so they
		/// match the true centre of dockRect.
		/// </summary>
		public PointF GetAnchorPointTo(RectangleF dockRect)
		{
			// For dockRect (10,20,200,100), TopRight gives (210,20) and RightCenter gives
			// (210,70).
			PointF anchorPt = new PointF(0,0);
			switch(DockTo)
			{
				case OverlayDock.Center :
					anchorPt = new PointF(dockRect.Left + dockRect.Width/2, dockRect.Top + dockRect.Height/2);
					break;
				case OverlayDock.TopCenter :
					anchorPt = new PointF(dockRect.Left + dockRect.Width/2, dockRect.Top);
					break;
				case OverlayDock.TopRight :
					anchorPt = new PointF(dockRect.Right, dockRect.Top);
					break;
				case OverlayDock.TopLeft :
					anchorPt = new PointF(dockRect.Left, dockRect.Top);
					break;
				case OverlayDock.BottomCenter :
					anchorPt = new PointF(dockRect.Left + dockRect.Width/2, dockRect.Bottom);
					break;
				case OverlayDock.BottomRight :
					anchorPt = new PointF(dockRect.Right, dockRect.Bottom);
					break;
				case OverlayDock.BottomLeft :
					anchorPt = new PointF(dockRect.Left, dockRect.Bottom);
					break;
				case OverlayDock.LeftCenter :
					anchorPt = new PointF(dockRect.Left, dockRect.Top + dockRect.Height/2);
					break;
				case OverlayDock.RightCenter :
					anchorPt = new PointF(dockRect.Right, dockRect.Top + dockRect.Height/2);
					break;
			}
			return anchorPt;
		}
	}

	/// <summary>
	/// Operations for moving and repainting an overlay: position and movability queries, Move,
	/// marking for invalidation and the area to repaint. ImageWidgetGraphicOverlay returns itself
	/// from GetObject.
	/// </summary>
	public interface IImageOverlayMoveable
	{
		Point Location();
		void Move(int X, int Y);
		bool IsMovable();
		void InvalidateObject();
		Rectangle InvalidateRect();
		Rectangle Size();
		object GetObject();

	}
}
