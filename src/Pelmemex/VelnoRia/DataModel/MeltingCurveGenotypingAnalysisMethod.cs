/*
 * Serializable melting-curve genotyping methods, with None as -1 and three methods valued 0 to 2.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum MeltingCurveGenotypingAnalysisMethod
    {
        None = -1,
        UnlabeledProbe = 0,
        AmpliconTmShift = 1,
        STANDARD_HIERARCHICAL_CLUSTERING = 2
    }
}
