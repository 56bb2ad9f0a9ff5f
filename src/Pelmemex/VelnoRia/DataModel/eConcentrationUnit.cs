/*
 * Serializable concentration units numbered 0 to 8, each with a Description attribute giving its
 * display text, such as mg/ml for mg_per_ml.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    [Serializable]
    public enum eConcentrationUnit
    {
        /// <summary>
        /// Mass-per-volume units take values 0 to 3 and molar units 4 to 8, with the molar ones not
        /// in order of size.
        /// </summary>
        [Description("mg/ml")]
        mg_per_ml = 0,
        [Description("ug/ml")]
        ug_per_ml = 1,
        [Description("ng/ml")]
        ng_per_ml = 2,
        [Description("pg/ml")]
        pg_per_ml = 3,
        [Description("nM")]
        nM = 4,
        [Description("pM")]
        pM = 5,
        [Description("uM")]
        uM = 6,
        [Description("mM")]
        mM = 7,
        [Description("M")]
        M = 8
    }
}
