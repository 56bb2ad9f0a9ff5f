/*
 * Maps one of nine named positions to a point on a rectangle: a corner, an edge midpoint or the
 * centre. Each is computed from the rectangle's Left, Top, Right and Bottom and half its width and
 * height.
 */
using System.Drawing;

namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// Summary description for AnchorPosition.
	/// </summary>
	public class AnchorPosition
	{
		public enum Point
		{
			Top = 0,
			TopLeft =1,
			TopRight =2,
			Bottom = 3,
			BottomLeft = 4,
			BottomRight = 5,
			Left = 6,
			Right = 7,
			Center = 8
		};

		public static PointF GetAnchorPointF(RectangleF rect, AnchorPosition.Point anchor) 
		{
			// An int cast to the enum that matches no case falls through the switch and returns
			// this origin point.
			PointF offset = new PointF(0,0);

			switch (anchor) 
			{
				case AnchorPosition.Point.Center:
					// Example: a rect at (10,20) sized 100×50 gives Center (60,45).
					offset = new PointF(rect.Left + rect.Width/2, rect.Top + rect.Height/2);
					break;
				case AnchorPosition.Point.TopLeft:
					offset = new PointF(rect.Left,rect.Top);
					break;
				case AnchorPosition.Point.BottomLeft:
					offset = new PointF(rect.Left,rect.Bottom);
					break;
				case AnchorPosition.Point.TopRight:
					offset = new PointF(rect.Right,rect.Top);
					break;
				case AnchorPosition.Point.BottomRight:
					offset = new PointF(rect.Right,rect.Bottom);
					break;
				case AnchorPosition.Point.Top:
					offset =new PointF(rect.Left + rect.Width/2,rect.Top);
					break;
				case AnchorPosition.Point.Left:
					offset =new PointF(rect.Left,rect.Top + rect.Height/2);
					break;
				case AnchorPosition.Point.Right:
					offset =new PointF(rect.Right,rect.Top + rect.Height/2);
					break;
				case AnchorPosition.Point.Bottom:
					offset =new PointF(rect.Left + rect.Width/2,rect.Bottom);
					break;

			}
			return offset;
		}
	}
}
