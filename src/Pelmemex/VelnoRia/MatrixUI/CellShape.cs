namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Shape drawn for a cell or a legend swatch. Rect is the default.
    /// </summary>
    public enum CellShape
    {
        Rect,
        Circle,
        Diamond
    }
}
