/*
 * Immuno reagent kinds valued 0 to 3 with Description text matching each name; unlike
 * eImmunoComponentType, not marked Serializable.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public enum eImmunoReagentType
    {
        [Description("Blank")]
        Blank = 0,
        [Description("Capture")]
        Capture = 1,
        [Description("Detection")]
        Detection = 2,
        [Description("Unknown")]
        Unknown = 3
    }
}
