/*
 * Seven DNA sample kinds with implicit values 0 to 6, starting at Blank.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System.Diagnostics.CodeAnalysis;

    public enum eDNASampleType
    {
        Blank,
        NAC,
        NTC,
        Unknown,
        Reference,
        Standard,
        Control
    }
}
