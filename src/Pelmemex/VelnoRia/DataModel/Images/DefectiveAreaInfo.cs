/*
 * Describes bad-pixel regions of a camera image and tests whether a pixel coordinate falls inside
 * one. The base area contains no pixel, a single pixel matches only its own coordinate, and a
 * rectangle matches an inclusive range.
 */
using System;
using System.Linq;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public class DefectiveAreaInfo
    {
        public virtual bool Contains(int px, int py)
        {
            return false;
        }
    }

    [Serializable]
    public class DefectivePixelInfo : DefectiveAreaInfo
    {
        protected int x = 0;
        protected int y = 0;

        public int X
        {
            set { x = value; }
            get { return x; }
        }

        public int Y
        {
            set { y = value; }
            get { return y; }
        }

        public override string ToString()
        {
            return string.Format("Single pixel ({0},{1})", x, y);
        }

        public override bool Contains(int px, int py)
        {
            return px == x && py == y;
        }
    }

    [Serializable]
    public class DefectiveRectangleInfo : DefectivePixelInfo
    {
        private int endX = 0;
        private int endY = 0;

        public int EndX
        {
            set { endX = value; }
            get { return endX; }
        }

        public int EndY
        {
            set { endY = value; }
            get { return endY; }
        }

        public override string ToString()
        {
            return string.Format("Rectangle area from ({0},{1}) to ({2},{3})", x, y, endX, endY);
        }

        /// <summary>
        /// Both bounds are inclusive, and the inherited X and Y form the start corner. For example,
        /// the area (2,3) to (4,5) contains (4,5) but not (5,5), and if EndX is below X no pixel
        /// matches.
        /// </summary>
        public override bool Contains(int px, int py)
        {
            return (px >= x && px <= endX && py >= y && py <= endY);
        }
    }

}
