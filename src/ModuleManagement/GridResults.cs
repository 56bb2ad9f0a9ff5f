/*
 * Holds the points found for a grid: the chip and block corner arrays, chamber centers and
 * biquadratic nodes, each null until set, plus a step number and a success flag.
 */
namespace ModuleManagement
{
    public class GridResults
    {
        System.Drawing.Point[] chipCorners;
        System.Drawing.Point[] blockCorners;
        System.Drawing.Point[] chamberCenters;
        System.Drawing.Point[] biquadraticNodes;
        /// <summary>
        /// Step starts at 1 and Success at true, so a new result reads as successful until a caller
        /// clears the flag.
        /// </summary>
        int step = 1;
        bool success = true;

        public int Step
        {
            get { return this.step; }
            set { this.step = value; }
        }

        public bool Success
        {
            get { return this.success; }
            set { this.success = value; }
        }

        public System.Drawing.Point[] ChipCorners
        {
            get { return this.chipCorners; }
            set { this.chipCorners = value; }
        }

        public System.Drawing.Point[] BlockCorners
        {
            get { return this.blockCorners; }
            set { this.blockCorners = value; }
        }

        public System.Drawing.Point[] ChamberCenters
        {
            get { return this.chamberCenters; }
            set { this.chamberCenters = value; }
        }

        public System.Drawing.Point[] BiquadraticNodes
        {
            get { return this.biquadraticNodes; }
            set { this.biquadraticNodes = value; }
        }
    }
}
