/*
 * Builds a closed rounded-rectangle path from four corner arcs, falling back to a plain rectangle
 * when the radius is not positive or too large.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Pelmemex.VelnoRia.UIControls
{
	/// <summary>
	/// Summary description for DrawingUtils.
	/// </summary>
	internal class DrawingUtils
	{

		public static GraphicsPath GetRoundedRect(RectangleF baseRect,float radius) 
		{
			if (radius <= 0.0f) 
			{
				GraphicsPath mPath = new GraphicsPath();
				mPath.AddRectangle(baseRect);
				mPath.CloseFigure();
				return mPath;
			}

			// A radius at or above half the shorter side also yields a plain rectangle: for a
			// 100×40 rect, 20 or more does.
			if (radius >= (Math.Min(baseRect.Width, baseRect.Height)) / 2.0) 
			{
				GraphicsPath mPath = new GraphicsPath();
				mPath.AddRectangle(baseRect);
				mPath.CloseFigure();
				return mPath;
			}

			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			// AddArc takes radius as the size of the arc's bounding square, so each corner curves
			// with half that value; the arcs run clockwise from the top-left and are joined by
			// straight edges.
			path.AddArc(baseRect.X, baseRect.Y, radius, radius, 180, 90);
			path.AddArc(baseRect.X + baseRect.Width - radius, baseRect.Y, radius, radius, 270, 90);
			path.AddArc(baseRect.X + baseRect.Width - radius, baseRect.Y + baseRect.Height - radius, radius, radius, 0, 90);
			path.AddArc(baseRect.X, baseRect.Y + baseRect.Height - radius, radius, radius, 90, 90);
			path.CloseFigure();

			return path;
		}
	}
}
