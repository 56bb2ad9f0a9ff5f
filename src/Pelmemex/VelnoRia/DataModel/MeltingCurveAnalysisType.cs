/*
 * Serializable melting-curve analysis kinds, with None as -1 and the four analyses valued 0 to 3.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum MeltingCurveAnalysisType
    {
        None = -1,
        TmAnalysis = 0,
        MutantDetection = 1,
        GenotypingDiploid = 2,
        GenotypingPolyploid = 3
    }
}
