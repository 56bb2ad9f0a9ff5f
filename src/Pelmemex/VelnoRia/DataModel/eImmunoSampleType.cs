/*
 * Single immuno sample kind, Unknown, with the implicit value 0.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System.Diagnostics.CodeAnalysis;

    public enum eImmunoSampleType
    {
        Unknown
    }
}
