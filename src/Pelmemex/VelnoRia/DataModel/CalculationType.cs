/*
 * Chooses how SurfaceModel keeps its fitted coefficients: raw for Interpolation, normalized for
 * Normalization.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    public enum CalculationType
    {
        Interpolation,
        Normalization
    }
}
