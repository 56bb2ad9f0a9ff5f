/*
 * Serializable SNP calls: Blank is -1, the three allele pairs are 0 to 2, then NTC, NoCall and
 * Invalid.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum SNPCallDefinition
    {
        Blank = -1,
        Allele11 = 0,
        Allele12 = 1,
        Allele22 = 2,
        NTC = 3,
        NoCall = 4,
        Invalid = 5
    }
}
