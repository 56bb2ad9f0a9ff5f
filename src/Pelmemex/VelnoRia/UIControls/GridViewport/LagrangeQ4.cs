using System.Drawing;
namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// Bilinear map of the natural square [-1, 1] x [-1, 1] onto the quadrilateral whose corners
	/// are x[1..4]: top left (-1, -1), top right (1, -1), bottom right (1, 1), bottom left (-1, 1).
	/// </summary>
	public class LagrangeQ4 : ILagrange
	{
		PointF[] x;

		public LagrangeQ4(PointF[] x)
		{
			this.x = x;
		}

		float[] GetShapeValues(PointF Zai)
		{
			float zai = Zai.X;
			float eta = Zai.Y;
			return new float[] { (1 - zai) * (1 - eta) / 4, (1 + zai) * (1 - eta) / 4,
								 (1 + zai) * (1 + eta) / 4, (1 - zai) * (1 + eta) / 4 };
		}

		public PointF GetInteriorPoint(PointF Zai)
		{
			float[] n = GetShapeValues(Zai);
			PointF point = new PointF(0.0f, 0.0f);
			for (int i = 0; i < 4; i++)
			{
				point.X += n[i] * this.x[i + 1].X;
				point.Y += n[i] * this.x[i + 1].Y;
			}
			return point;
		}

		public void SetShapeFunctions(DotNetMatrix.GeneralMatrix shapeMatrix, int rowIndex, PointF Zai)
		{
			float[] n = GetShapeValues(Zai);
			for (int i = 0; i < 4; i++)
				shapeMatrix.SetElement(rowIndex, i, n[i]);
		}

		public PointF[] GetTopCurvePoints(int numberOfPoints)
		{
			return GetCurvePoints(this, numberOfPoints, new PointF(-1, -1), new PointF(1, -1));
		}

		public PointF[] GetRightCurvePoints(int numberOfPoints)
		{
			return GetCurvePoints(this, numberOfPoints, new PointF(1, -1), new PointF(1, 1));
		}

		public PointF[] GetBottomCurvePoints(int numberOfPoints)
		{
			return GetCurvePoints(this, numberOfPoints, new PointF(1, 1), new PointF(-1, 1));
		}

		public PointF[] GetLeftCurvePoints(int numberOfPoints)
		{
			return GetCurvePoints(this, numberOfPoints, new PointF(-1, 1), new PointF(-1, -1));
		}

		/// <summary>
		/// Maps evenly spaced natural points from start to end (both included), so the four edges
		/// traced in turn make one closed outline.
		/// </summary>
		internal static PointF[] GetCurvePoints(ILagrange lagrange, int numberOfPoints, PointF start, PointF end)
		{
			PointF[] points = new PointF[numberOfPoints];
			for (int i = 0; i < numberOfPoints; i++)
			{
				float t = (numberOfPoints > 1) ? (float)i / (numberOfPoints - 1) : 0.0f;
				points[i] = lagrange.GetInteriorPoint(new PointF(start.X + (end.X - start.X) * t, start.Y + (end.Y - start.Y) * t));
			}
			return points;
		}
	}
}
