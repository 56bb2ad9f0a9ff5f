/*
 * Evaluates a nine-coefficient biquadratic surface over the square from (-1,-1) to (1,1). Each
 * coefficient u[k] is the surface value at one of nine nodes: the four corners, the four edge
 * midpoints and the centre. Assigning Zai stores a point and its squares in fields that N1..N9
 * read, so every evaluation first sets Zai and then sums N·u. GenerateSurface keeps its grid in a
 * field that GetLastError subtracts from measured data, so GenerateSurface must run before
 * GetLastError.
 */
using System;
using DotNetMatrix;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    //
    //The equation for a biquadratic surface is as follows:
    //
    //   z = u0*(y^2-y)*(x^2-x)/4 + u1*(y^2-y)*(x^2+x)/4 +
    //       u2*(y^2+y)*(x^2+x)/4 + u3*(y^2+y)*(x^2-x)/4 +
    //       u4*(y^2-y)*(1-x^2)/2 + u5*(x^2+x)*(1-y^2)/2 +
    //       u6*(y^2+y)*(1-x^2)/2 + u7*(x^2-x)*(1-y^2)/2 + u8*(1-x^2)*(1-y^2)
    //
    //where x is an independent variable
    //      y is an independent variable
    //      z is the response variable
    //
    public class BiquadraticSurface
    {
        /// <summary>
        /// Nine coefficients, indexed 0..8 to match N1..N9. The constructor keeps the caller's
        /// array reference, so Normalize rescales that same array in place.
        /// </summary>
        public double[] u{get;set;}

        /// <summary>
        /// The setter caches the point and its squares for the shape functions. Because the value
        /// is a PointF, coordinates pass through float in both directions.
        /// </summary>
        public PointF Zai
        {
            get
            {
                return new PointF((float)zai,(float)eta);
            }
            set
            {
                PointF pt=value;
                zai=pt.X;
                eta=pt.Y;

                zai_2=zai*zai;
                eta_2=eta*eta;
            }
        }

        public BiquadraticSurface(double[] u)
        {
            this.u=u;
        }

        /// <summary>
        /// Maps pixel coordinates linearly onto -1..1. For a 200-pixel-wide image, x=0 gives -1,
        /// x=100 gives 0 and x=200 gives 1.
        /// </summary>
        public double CalculateValueFromImagePixelCoordinates(double x,double y,double imageWidth,double imageHeight)
        {
            double zai=x/imageWidth * 2.0 - 1;
            double eta=y/imageHeight * 2.0 - 1;
            // Going through Zai rounds both coordinates to float before the shape functions are
            // evaluated.
            Zai=new PointF((float)zai,(float)eta);
            return N1 * u[0] + N2 * u[1] + N3 * u[2] + N4 * u[3] + N5 * u[4] + N6 * u[5] + N7 * u[6] + N8 * u[7] + N9 * u[8];
        }

        /// <summary>
        /// Takes the mean of the surface at the four points (±1/√3, ±1/√3) with equal weights, then
        /// divides all nine coefficients by it, so the new mean is 1. Those are the 2x2
        /// Gauss–Legendre points, which average a biquadratic exactly over the square. Example: all
        /// u = 2 gives a flat surface of 2, a mean of 2, and every u becomes 1. A mean of 0 makes
        /// the coefficients infinite or NaN.
        /// </summary>
        public void Normalize()
        {
              //
              //Count of control points
              int nCounts = 4;

              //Range of control points is from (-1,-1) to (1,1)
              float fValue = 1f / (float)Math.Sqrt(3);
              //Position of control points
              PointF[] pts = new PointF[4]
              {
                  new PointF(-fValue,-fValue),
                  new PointF(fValue, -fValue),
                  new PointF(fValue,fValue),
                  new PointF(-fValue,fValue)
              };

              //Weights of 4 points.
              double[] w = new double[] { 1, 1, 1, 1 };

              //Temporarily sum
              double dSum = 0;

              for (int iIndex = 0; iIndex < nCounts; iIndex++)
              {
                  Zai = pts[iIndex];
                  double dValue = N1 * u[0] + N2 * u[1] + N3 * u[2] + N4 * u[3] + N5 * u[4] + N6 * u[5] + N7 * u[6] + N8 * u[7] + N9 * u[8];
                  dSum += w[iIndex] * dValue;
              }
              double dCenter = dSum / 4;
              //Recalculate surface parameters.
              int iLength = 9;
              for (int iIndex = 0; iIndex < iLength; iIndex++)
              {
                  u[iIndex] = (double)(u[iIndex] / dCenter);
              }
        }

        /// <summary>
        /// Samples the surface on a row-by-column grid spanning -1..1 in both directions; rows step
        /// in y and columns in x. With column = 5 the step is 0.5 and x takes -1, -0.5, 0, 0.5, 1.
        /// The local u is the x coordinate and hides the coefficient property, hence this.u below.
        /// Positions build up by repeated addition, so the last sample can differ slightly from
        /// exactly 1.
        /// </summary>
        public double[,] GenerateSurface(int row, int column)
        {
            surface = new double[row, column];
            double step_X = 2.0 / (column - 1);
            double step_Y = 2.0 / (row - 1);
            double v = -1;
            for (int i = 0; i < row; i++)
            {
                double u = -1;
                for (int j = 0; j < column; j++)
                {
                    Zai = new PointF((float)u, (float)v);

                    surface[i, j] = N1 * this.u[0] + N2 * this.u[1] + N3 * this.u[2] + N4 * this.u[3] + N5 * this.u[4] + N6 * this.u[5] + N7 * this.u[6] + N8 * this.u[7] + N9 * this.u[8];

                    u += step_X;
                }
                v += step_Y;
            }
            return surface;
        }
        /// <summary>
        /// Returns data minus the grid from the last GenerateSurface call, cell by cell, with 0
        /// wherever data is NaN. Data must be no larger than that grid in either dimension.
        /// </summary>
        public double[,] GetLastError(double[,] data)
        {
            int iRowLength = data.GetLength(0);
            int iColumnLength = data.GetLength(1);

            double[,] errors = new double[iRowLength, iColumnLength];

            for (int i = 0; i < iRowLength; i++)
            {
                for (int j = 0; j < iColumnLength; j++)
                {
                    if (!double.IsNaN(data[i, j]))
                        errors[i, j] = data[i, j] - surface[i, j];
                    else
                        errors[i, j] = 0;
                }
            }
            return errors;
        }

        /// <summary>
        /// Lagrange shape functions of the nine-node element: each is 1 at its own node and 0 at
        /// the other eight. For example, N1 at (-1,-1) is (1+1)(1+1)/4 = 1, and N5 at (0,-1) is
        /// (1)(1+1)/2 = 1.
        /// </summary>
        private double N1 { get { return (zai_2 - zai) * (eta_2 - eta) / 4; } }
        private double N2 { get { return (zai_2 + zai) * (eta_2 - eta) / 4; } }
        private double N3 { get { return (zai_2 + zai) * (eta_2 + eta) / 4; } }
        private double N4 { get { return (zai_2 - zai) * (eta_2 + eta) / 4; } }
        private double N5 { get { return (1 - zai_2) * (eta_2 - eta) / 2; } }
        private double N6 { get { return (zai_2 + zai) * (1 - eta_2) / 2; } }
        private double N7 { get { return (1 - zai_2) * (eta_2 + eta) / 2; } }
         private double N8 { get { return (zai_2 - zai) * (1 - eta_2) / 2; } }
        private double N9 { get { return (1 - zai_2) * (1 - eta_2); } } 

        double zai;
        double eta;
        double zai_2;
        double eta_2;

        double[,] surface;


    }
}
