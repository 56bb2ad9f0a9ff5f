/*
 * Computes the same nine biquadratic shape functions as BiquadraticSurface, but in float
 * precision, and writes them as one row of a GeneralMatrix. Columns 0..8 hold N1..N9 in order. The
 * point is fixed at construction, so each instance describes one row; such a row times the column
 * of nine node values gives the surface value at that point.
 */
using System;
using DotNetMatrix;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    public class Q9Shapes
    {
        /// <summary>
        /// Initializes a new instance of the Q9Shapes class.
        /// </summary>
        /// <param name="Zai">In the range of (-1,-1) to (1,1).</param>
        public Q9Shapes(PointF Zai)
        {
            // Math.Pow works in double, and the squares are rounded back to float to match the
            // other fields.
            zai = (float)Zai.X;
            eta = (float)Zai.Y;
            zai_2 = (float)Math.Pow(zai, 2);
            eta_2 = (float)Math.Pow(eta, 2);
        }

        /// <summary>
        /// Set shape parameter into a matrix
        /// </summary>
        /// <param name="shapeMatrix"></param>
        /// <param name="rowIndex"></param>
        public void SetShapeMatrix(GeneralMatrix shapeMatrix, int rowIndex)
        {
            // The matrix needs at least nine columns and a row at rowIndex. Only columns 0..8 of
            // that row are written.
            shapeMatrix.SetElement(rowIndex, 0, N1);
            shapeMatrix.SetElement(rowIndex, 1, N2);
            shapeMatrix.SetElement(rowIndex, 2, N3);
            shapeMatrix.SetElement(rowIndex, 3, N4);
            shapeMatrix.SetElement(rowIndex, 4, N5);
            shapeMatrix.SetElement(rowIndex, 5, N6);
            shapeMatrix.SetElement(rowIndex, 6, N7);
            shapeMatrix.SetElement(rowIndex, 7, N8);
            shapeMatrix.SetElement(rowIndex, 8, N9);
        }

        private float N1 { get { return (zai_2 - zai) * (eta_2 - eta) / 4; } }
        private float N2 { get { return (zai_2 + zai) * (eta_2 - eta) / 4; } }
        private float N3 { get { return (zai_2 + zai) * (eta_2 + eta) / 4; } }
        private float N4 { get { return (zai_2 - zai) * (eta_2 + eta) / 4; } }
        private float N5 { get { return (1 - zai_2) * (eta_2 - eta) / 2; } }
        private float N6 { get { return (zai_2 + zai) * (1 - eta_2) / 2; } }
        private float N7 { get { return (1 - zai_2) * (eta_2 + eta) / 2; } }
        private float N8 { get { return (zai_2 - zai) * (1 - eta_2) / 2; } }
        private float N9 { get { return (1 - zai_2) * (1 - eta_2); } } 

        float zai;
        float eta;
        float zai_2;
        float eta_2;
    }
}
