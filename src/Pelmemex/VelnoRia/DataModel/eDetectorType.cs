/*
 * Four detector kinds with implicit values 0 to 3: Test, NRC, Reference, Blank.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System.Diagnostics.CodeAnalysis;

    public enum eDetectorType
    {
        Test,
        NRC,
        Reference,
        Blank
    }
}
