// Stand-in for the outside DotNetMatrix library (a C# port of JAMA): EigenvalueDecomposition,
// handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNetMatrix
{
    /// <summary>
    /// A = V*D*inverse(V); D is block diagonal (a complex pair gives a 2x2 block).
    /// </summary>
    [Serializable]
    public class EigenvalueDecomposition
    {
        private GeneralMatrix d;
        private GeneralMatrix v;

        public EigenvalueDecomposition(GeneralMatrix Arg)
        {
            Evd<double> evd = Arg.ToMathNet().Evd();
            d = GeneralMatrix.FromMathNet(evd.D);
            v = GeneralMatrix.FromMathNet(evd.EigenVectors);
        }

        public GeneralMatrix D { get { return d; } }
        public GeneralMatrix GetV() { return v; }
    }
}
