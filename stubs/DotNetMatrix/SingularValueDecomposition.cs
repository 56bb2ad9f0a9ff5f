// Stand-in for the outside DotNetMatrix library (a C# port of JAMA): SingularValueDecomposition,
// handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNetMatrix
{
    /// <summary>
    /// A = U*S*V' for an m x n matrix (m &gt;= n): U is m x n, S is n x n diagonal, V is n x n.
    /// </summary>
    [Serializable]
    public class SingularValueDecomposition
    {
        private GeneralMatrix u;
        private GeneralMatrix s;
        private GeneralMatrix v;

        public SingularValueDecomposition(GeneralMatrix Arg)
        {
            Svd<double> svd = Arg.ToMathNet().Svd(true);
            int n = Arg.ColumnDimension;
            int nu = Math.Min(Arg.RowDimension, n);
            u = GeneralMatrix.FromMathNet(svd.U.SubMatrix(0, Arg.RowDimension, 0, nu));
            s = new GeneralMatrix(n, n);
            for (int i = 0; i < svd.S.Count && i < n; i++)
            {
                s.Array[i][i] = svd.S[i];
            }
            v = GeneralMatrix.FromMathNet(svd.VT.Transpose());
        }

        public GeneralMatrix S { get { return s; } }
        public GeneralMatrix GetU() { return u; }
        public GeneralMatrix GetV() { return v; }
    }
}
