/*
 * Serializable plate formats: SBS 96, 384 and 1536 layouts, plus SBS384Mod.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;

    [Serializable]
    public enum eContainerFormat
    {
        SBS96,
        SBS384,
        SBS1536,
        SBS384Mod
    }
}
