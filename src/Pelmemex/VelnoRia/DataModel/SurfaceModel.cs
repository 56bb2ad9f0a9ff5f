/*
 * Fits a nine-coefficient biquadratic surface to a grid of ratio values and evaluates it at image
 * pixel positions. Each constructor stores the image size, ratio grid and chamber coordinates,
 * then calls Run, which builds a data vector and a shape matrix over the same non-NaN cells in the
 * same row-major order and solves them with GeneralMatrix.Solve, a least-squares fit when there
 * are more valid cells than coefficients. The nine coefficients are kept in Params either raw or
 * after BiquadraticSurface.Normalize. Calc rebuilds a surface from Params on each call.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using DotNetMatrix;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SurfaceModel
    {
        private SurfaceType SurfType;
        private double[] Params;
        private double imageWidth;
        private double imageHeight;
        /// <summary>
        /// Ratio and coordinates are not serialized; a deserialized model keeps only Params and the
        /// image size, which is all Calc reads.
        /// </summary>
        [NonSerialized]
        private double[,] ratio;
        [NonSerialized]
        private int[,,] chamberCoordinates;

        /// <summary>
        /// Defaults to Normalization; the arrays are kept by reference, not copied, and only Run
        /// reads them during construction.
        /// </summary>
        public SurfaceModel(int imageWidth, int imageHeight, ref double[,] ratio, ref int[,,] chamberCoordinates)
        {
            this.imageWidth = imageWidth;
            this.imageHeight = imageHeight;
            this.ratio = ratio;
            this.chamberCoordinates = chamberCoordinates;
            this.Run(CalculationType.Normalization);
        }

        public SurfaceModel(int imageWidth, int imageHeight, ref double[,] ratio, ref int[,,] chamberCoordinates, CalculationType calculationType)
        {
            this.imageWidth = imageWidth;
            this.imageHeight = imageHeight;
            this.ratio = ratio;
            this.chamberCoordinates = chamberCoordinates;
            this.Run(calculationType);
        }

        /// <summary>
        /// Builds a new BiquadraticSurface from Params on every call and hands it the pixel point
        /// together with the stored image width and height.
        /// </summary>
        public double Calc(double x, double y)
        {
            BiquadraticSurface surface = new BiquadraticSurface(this.Params);
            return surface.CalculateValueFromImagePixelCoordinates(x, y, this.imageWidth, this.imageHeight);
        }

        /// <summary>
        /// Data vector and shape matrix must list the same cells in the same order, so row k of
        /// each refers to the same chamber.
        /// </summary>
        private void Run(CalculationType calculationType)
        {
            try
            {
                GeneralMatrix matrix = this.FormDataVector();
                GeneralMatrix matrix2 = this.FormShapeMatrix();
                GeneralMatrix matrix3 = matrix2.Solve(matrix);
                if (calculationType == CalculationType.Interpolation)
                {
                    this.SetNodalValues(matrix3);
                }
                else if (calculationType == CalculationType.Normalization)
                {
                    this.NormalizeNodalValues(matrix3);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Copies each non-NaN ratio in row-major order into one column, leaving NaN cells out of
        /// the fit; a 2x2 grid with one NaN gives a 3x1 vector.
        /// </summary>
        private GeneralMatrix FormDataVector()
        {
            int numberOfValidData = this.GetNumberOfValidData();
            GeneralMatrix matrix = new GeneralMatrix(numberOfValidData, 1);
            int num2 = 0;
            for (int i = 0; i < this.ratio.GetLength(0); i++)
            {
                for (int j = 0; j < this.ratio.GetLength(1); j++)
                {
                    if (!double.IsNaN(this.ratio[i, j]))
                    {
                        matrix.Array[num2][0] = this.ratio[i, j];
                        num2++;
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Counts non-NaN ratio cells; this count sets the row count of both the data vector and
        /// the shape matrix.
        /// </summary>
        private int GetNumberOfValidData()
        {
            int num = 0;
            for (int i = 0; i < this.ratio.GetLength(0); i++)
            {
                for (int j = 0; j < this.ratio.GetLength(1); j++)
                {
                    if (!double.IsNaN(this.ratio[i, j]))
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Builds one row of nine shape values per non-NaN cell, scanning in the same order as
        /// FormDataVector.
        /// </summary>
        private GeneralMatrix FormShapeMatrix()
        {
            int length = this.ratio.GetLength(0);
            int num2 = this.ratio.GetLength(1);
            int numberOfValidData = this.GetNumberOfValidData();
            // Nine columns, one per biquadratic coefficient.
            int num4 = 9;
            GeneralMatrix matrix = new GeneralMatrix(numberOfValidData, num4);
            int index = 0;
            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < num2; j++)
                {
                    if (!double.IsNaN(this.ratio[i, j]))
                    {
                        // Third-dimension index 0 is taken as x and index 1 as y; values pass
                        // through float, so they carry float precision.
                        double num6 = (float) this.chamberCoordinates[i, j, 0];
                        double num7 = (float) this.chamberCoordinates[i, j, 1];
                        // Maps pixel position onto -1 to 1: with width 1000, x of 0 gives -1, 500
                        // gives 0 and 1000 gives 1.
                        float x = (float) (((num6 / this.imageWidth) * 2.0) - 1.0);
                        float y = (float) (((num7 / this.imageHeight) * 2.0) - 1.0);
                        PointF ptf = new PointF(x, y);
                        // The post-increment advances only on valid cells, so rows stay packed and
                        // line up with the data vector.
                        new Q9Shapes(ptf).SetShapeMatrix(matrix, index++);
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Takes the first nine solved values, lets BiquadraticSurface normalize them, and keeps
        /// its resulting coefficients as Params.
        /// </summary>
        private void NormalizeNodalValues(GeneralMatrix U_a)
        {
            int length = 9;
            double[] u = new double[length];
            for (int i = 0; i < length; i++)
            {
                u[i] = U_a.Array[i][0];
            }
            BiquadraticSurface surface = new BiquadraticSurface(u);
            surface.Normalize();
            this.Params = surface.u;
        }

        /// <summary>
        /// Copies the nine solved values into Params unchanged.
        /// </summary>
        private void SetNodalValues(GeneralMatrix U_a)
        {
            int length = 9;
            this.Params = new double[length];
            for (int i = 0; i < length; i++)
            {
                this.Params[i] = U_a.Array[i][0];
            }
        }
    }
}
