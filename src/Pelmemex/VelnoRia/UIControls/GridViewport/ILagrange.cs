/*
 * Declares what a viewport shape must provide: mapping a point Zai to an interior point, filling
 * one row of a shape-function matrix, and sampling points along each of its four edge curves.
 */
using System.Drawing;
namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	#region Lagrange Interface rules the bilinear and biquadratic shapes.
	public interface ILagrange
	{
		PointF GetInteriorPoint(PointF Zai);
		void SetShapeFunctions(DotNetMatrix.GeneralMatrix shapeMatrix, int rowIndex, PointF Zai);
		PointF[] GetTopCurvePoints(int numberOfPoints);
		PointF[] GetRightCurvePoints(int numberOfPoints);
		PointF[] GetBottomCurvePoints(int numberOfPoints);
		PointF[] GetLeftCurvePoints(int numberOfPoints);
	}
	#endregion
}
