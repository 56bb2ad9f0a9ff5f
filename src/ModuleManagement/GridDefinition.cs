/*
 * Plain data for a grid layout: block and chamber row and column counts, float sizes for blocks,
 * the grid and chambers, an uneven-columns flag and an offset.
 */
using Pelmemex.VelnoRia.Common;

namespace ModuleManagement
{
    public class GridDefinition
    {
        public int NumberOfBlockRows;
        public int NumberOfBlockColumns;
        public int NumberOfChamberRows;
        public int NumberOfChamberColumns;
        public System.Drawing.SizeF BlockSize;
        public System.Drawing.SizeF GridSize;
        public System.Drawing.SizeF ChamberSize;
        public bool UnevenColumns;
        public System.Drawing.PointF Offset;
    }
}
