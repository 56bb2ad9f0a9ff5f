/*
 * Serializable melting-curve calls, with negative values for special calls and Type1 to Type10
 * mapped to 0 to 9.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum MeltingCurveCallDefinition
    {
        CallNone = -5,
        Blank = -4,
        Invalid = -3,
        NTC = -2,
        NoCall = -1,
        Type1 = 0,
        /// <summary>
        /// Type10 is declared second but holds 9, so declaration order does not follow the values.
        /// </summary>
        Type10 = 9,
        Type2 = 1,
        Type3 = 2,
        Type4 = 3,
        Type5 = 4,
        Type6 = 5,
        Type7 = 6,
        Type8 = 7,
        Type9 = 8
    }
}
