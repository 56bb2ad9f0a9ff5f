using System.Drawing;
using Pelmemex.VelnoRia.DataModel;
namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// Biquadratic map of the natural square onto the nine handles: x[0] centre, x[1..4] corners
	/// (top left, top right, bottom right, bottom left) and x[5..8] mid-sides (top, right, bottom,
	/// left). The shape functions are the data model's Q9Shapes, in its column order N1..N9.
	/// </summary>
	public class LagrangeQ9 : ILagrange
	{
		PointF[] x;

		public LagrangeQ9(PointF[] x)
		{
			this.x = x;
		}

		// Handle weighted by shape function k (0-based): N1..N8 go with x[1..8], N9 with x[0].
		PointF Node(int k)
		{
			return this.x[(k + 1) % 9];
		}

		public void SetShapeFunctions(DotNetMatrix.GeneralMatrix shapeMatrix, int rowIndex, PointF Zai)
		{
			new Q9Shapes(Zai).SetShapeMatrix(shapeMatrix, rowIndex);
		}

		public PointF GetInteriorPoint(PointF Zai)
		{
			DotNetMatrix.GeneralMatrix shapes = new DotNetMatrix.GeneralMatrix(1, 9);
			this.SetShapeFunctions(shapes, 0, Zai);
			PointF point = new PointF(0.0f, 0.0f);
			for (int k = 0; k < 9; k++)
			{
				float n = (float)shapes.Array[0][k];
				point.X += n * Node(k).X;
				point.Y += n * Node(k).Y;
			}
			return point;
		}

		/// <summary>
		/// The 2x2 matrix d(x, y) / d(zai, eta): row 0 is x, row 1 is y; column 0 is zai, column 1
		/// is eta.
		/// </summary>
		public float[,] JacobianMatrix(PointF Zai)
		{
			float z = Zai.X;
			float e = Zai.Y;
			float[] dz = { (2 * z - 1) * (e * e - e) / 4, (2 * z + 1) * (e * e - e) / 4,
						   (2 * z + 1) * (e * e + e) / 4, (2 * z - 1) * (e * e + e) / 4,
						   -z * (e * e - e), (2 * z + 1) * (1 - e * e) / 2,
						   -z * (e * e + e), (2 * z - 1) * (1 - e * e) / 2,
						   -2 * z * (1 - e * e) };
			float[] de = { (z * z - z) * (2 * e - 1) / 4, (z * z + z) * (2 * e - 1) / 4,
						   (z * z + z) * (2 * e + 1) / 4, (z * z - z) * (2 * e + 1) / 4,
						   (1 - z * z) * (2 * e - 1) / 2, -(z * z + z) * e,
						   (1 - z * z) * (2 * e + 1) / 2, -(z * z - z) * e,
						   -2 * e * (1 - z * z) };
			float[,] jacobian = new float[2, 2];
			for (int k = 0; k < 9; k++)
			{
				PointF node = Node(k);
				jacobian[0, 0] += dz[k] * node.X;
				jacobian[0, 1] += de[k] * node.X;
				jacobian[1, 0] += dz[k] * node.Y;
				jacobian[1, 1] += de[k] * node.Y;
			}
			return jacobian;
		}

		public float[,] InverseOfJacobianMatrix(PointF Zai)
		{
			float[,] j = JacobianMatrix(Zai);
			float determinant = j[0, 0] * j[1, 1] - j[0, 1] * j[1, 0];
			return new float[,] { { j[1, 1] / determinant, -j[0, 1] / determinant },
								  { -j[1, 0] / determinant, j[0, 0] / determinant } };
		}

		public PointF[] GetTopCurvePoints(int numberOfPoints)
		{
			return LagrangeQ4.GetCurvePoints(this, numberOfPoints, new PointF(-1, -1), new PointF(1, -1));
		}

		public PointF[] GetRightCurvePoints(int numberOfPoints)
		{
			return LagrangeQ4.GetCurvePoints(this, numberOfPoints, new PointF(1, -1), new PointF(1, 1));
		}

		public PointF[] GetBottomCurvePoints(int numberOfPoints)
		{
			return LagrangeQ4.GetCurvePoints(this, numberOfPoints, new PointF(1, 1), new PointF(-1, 1));
		}

		public PointF[] GetLeftCurvePoints(int numberOfPoints)
		{
			return LagrangeQ4.GetCurvePoints(this, numberOfPoints, new PointF(-1, 1), new PointF(-1, -1));
		}
	}
}
