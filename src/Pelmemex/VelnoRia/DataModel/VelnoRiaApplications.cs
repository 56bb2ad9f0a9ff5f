/*
 * Serializable application kinds whose values are distinct powers of two from 1 to 0x20, with None
 * as 0.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum VelnoRiaApplications
    {
        None = 0,
        GeneExpression = 1,
        SNP = 2,
        DID = 4,
        ImmunoMatrix = 8,
        MeltingCurve = 0x10,
        ThermalOnly = 0x20
    }
}
