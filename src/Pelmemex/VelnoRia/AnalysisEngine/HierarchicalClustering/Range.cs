/*
 * Holds a Min and a Max set by the constructor; nothing checks that Min is not above Max.
 */
using System;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
    public class Range
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public Range(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}
