namespace Pelmemex.VelnoRia.DataModel
{
    public enum SurfaceType
    {
        /// <summary>
        /// The only surface kind: a two-dimensional polynomial.
        /// </summary>
        Poly2D
    }
}
