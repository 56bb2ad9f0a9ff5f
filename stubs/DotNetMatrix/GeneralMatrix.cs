// Stand-in for the outside DotNetMatrix library (a C# port of JAMA): GeneralMatrix with only the
// members this project calls; the numerical work is handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace DotNetMatrix
{
    /// <summary>
    /// A dense real matrix whose storage is the jagged array returned by <see cref="Array"/>.
    /// </summary>
    [Serializable]
    public class GeneralMatrix : ICloneable
    {
        private double[][] A;
        private int m;
        private int n;

        public GeneralMatrix(int m, int n)
            : this(m, n, 0.0)
        {
        }

        public GeneralMatrix(int m, int n, double s)
        {
            this.m = m;
            this.n = n;
            A = new double[m][];
            for (int i = 0; i < m; i++)
            {
                A[i] = new double[n];
                for (int j = 0; j < n; j++)
                {
                    A[i][j] = s;
                }
            }
        }

        /// <summary>Uses the given rows as the storage (no copy).</summary>
        public GeneralMatrix(double[][] A)
            : this(A, A.Length, A.Length > 0 ? A[0].Length : 0)
        {
            // An empty row array is accepted here as a 0 x 0 matrix, whereas DotNetMatrix reads
            // A[0].Length in this constructor and so throws IndexOutOfRangeException on it.
            for (int i = 0; i < m; i++)
            {
                if (A[i].Length != n)
                {
                    throw new ArgumentException("All rows must have the same length.");
                }
            }
        }

        public GeneralMatrix(double[][] A, int m, int n)
        {
            this.A = A;
            this.m = m;
            this.n = n;
        }

        public double[][] Array { get { return A; } }
        public int RowDimension { get { return m; } }
        public int ColumnDimension { get { return n; } }

        public double GetElement(int i, int j) { return A[i][j]; }
        public void SetElement(int i, int j, double s) { A[i][j] = s; }

        public GeneralMatrix Copy()
        {
            GeneralMatrix X = new GeneralMatrix(m, n);
            for (int i = 0; i < m; i++)
            {
                System.Array.Copy(A[i], X.A[i], n);
            }
            return X;
        }

        public object Clone() { return Copy(); }

        /// <summary>Sub-matrix of rows i0..i1 and columns j0..j1 (inclusive).</summary>
        public GeneralMatrix GetMatrix(int i0, int i1, int j0, int j1)
        {
            GeneralMatrix X = new GeneralMatrix(i1 - i0 + 1, j1 - j0 + 1);
            for (int i = i0; i <= i1; i++)
            {
                for (int j = j0; j <= j1; j++)
                {
                    X.A[i - i0][j - j0] = A[i][j];
                }
            }
            return X;
        }

        public void SetMatrix(int i0, int i1, int j0, int j1, GeneralMatrix X)
        {
            for (int i = i0; i <= i1; i++)
            {
                for (int j = j0; j <= j1; j++)
                {
                    A[i][j] = X.A[i - i0][j - j0];
                }
            }
        }

        public static GeneralMatrix Identity(int m, int n)
        {
            return FromMathNet(Matrix<double>.Build.DenseIdentity(m, n));
        }

        public GeneralMatrix Transpose() { return FromMathNet(ToMathNet().Transpose()); }
        public GeneralMatrix Add(GeneralMatrix B) { return FromMathNet(ToMathNet() + B.ToMathNet()); }
        public GeneralMatrix Subtract(GeneralMatrix B) { return FromMathNet(ToMathNet() - B.ToMathNet()); }
        public GeneralMatrix Multiply(GeneralMatrix B) { return FromMathNet(ToMathNet() * B.ToMathNet()); }
        public GeneralMatrix Multiply(double s) { return FromMathNet(ToMathNet() * s); }

        /// <summary>
        /// DotNetMatrix checks the dimensions of B first and throws ArgumentException when they
        /// differ; this stub does no check, so a smaller B throws IndexOutOfRangeException and a
        /// larger B has only its top-left m x n part added.
        /// </summary>
        public GeneralMatrix AddEquals(GeneralMatrix B)
        {
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    A[i][j] += B.A[i][j];
                }
            }
            return this;
        }

        public GeneralMatrix MultiplyEquals(double s)
        {
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    A[i][j] *= s;
                }
            }
            return this;
        }

        /// <summary>Solution of A*X = B: LU for a square matrix, else least squares by QR.</summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            Matrix<double> a = ToMathNet();
            if (m == n)
            {
                var lu = a.LU();
                if (lu.Determinant == 0.0)
                {
                    throw new ArgumentException("Matrix is singular.");
                }
                return FromMathNet(lu.Solve(B.ToMathNet()));
            }
            return FromMathNet(a.QR().Solve(B.ToMathNet()));
        }

        public GeneralMatrix Inverse() { return Solve(Identity(m, m)); }
        public double Determinant() { return ToMathNet().Determinant(); }

        public double Trace()
        {
            double t = 0;
            for (int i = 0; i < Math.Min(m, n); i++)
            {
                t += A[i][i];
            }
            return t;
        }

        public EigenvalueDecomposition Eigen() { return new EigenvalueDecomposition(this); }

        public static GeneralMatrix operator +(GeneralMatrix m1, GeneralMatrix m2) { return m1.Add(m2); }
        public static GeneralMatrix operator -(GeneralMatrix m1, GeneralMatrix m2) { return m1.Subtract(m2); }
        public static GeneralMatrix operator *(GeneralMatrix m1, GeneralMatrix m2) { return m1.Multiply(m2); }

        internal Matrix<double> ToMathNet()
        {
            return Matrix<double>.Build.Dense(m, n, (i, j) => A[i][j]);
        }

        internal static GeneralMatrix FromMathNet(Matrix<double> M)
        {
            return new GeneralMatrix(M.ToRowArrays(), M.RowCount, M.ColumnCount);
        }
    }
}
