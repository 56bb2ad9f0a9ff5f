/*
 * Holds what a histogram display needs: a list of bins with counts, axis labels and ranges, a line
 * color, and a threshold with its ID, color and Parameter. The caller builds and fills the bins;
 * each BinData covers a half-open range and counts the values that fall inside it. DataValue pairs
 * one value with a line color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelmemex.VelnoRia.Common;

namespace ModuleManagement
{
    public class HistogramData
    {
        /// <summary>
        /// Bins exposes this list itself and has no setter, so callers add, remove and fill bins
        /// directly on it.
        /// </summary>
        private List<BinData> bins = new List<BinData>();
        private string xaxisLabel = String.Empty;
        private double xaxisMin = 0;
        private double xaxisMax = 0;
        private Color lineColor = Color.Blue;
        private string yaxisLabel = String.Empty;
        private int yaxisMin = 0;
        private int yaxisMax = 0;
      
        /// <summary>
        /// Reads "threshold" until ThresholdID is set to something else.
        /// </summary>
        private string thresholdID = "threshold";
        private double thresholdValue = 0;
        private Color thresholdColor = Color.Blue;

        private Parameter thresholdParameter = null;

        public List<BinData> Bins
        {
            get { return bins; }
        }

        public string XaxisLabel
        {
            get { return this.xaxisLabel; }
            set { this.xaxisLabel = value; }
        }
        public double XaxisMin
        {
            get { return this.xaxisMin; }
            set { this.xaxisMin = value; }
        }
        public double XaxisMax
        {
            get { return this.xaxisMax; }
            set { this.xaxisMax = value; }
        }
        public string ThresholdID
        {
            get { return thresholdID; }
            set { thresholdID = value; }
        }

        public string YaxisLabel
        {
            get { return this.yaxisLabel; }
            set { this.yaxisLabel = value; }
        }
        public int YaxisMin
        {
            get { return this.yaxisMin; }
            set { this.yaxisMin = value; }
        }
        public int YaxisMax
        {
            get { return this.yaxisMax; }
            set { this.yaxisMax = value; }
        }

        public Color LineColor
        {
            get { return this.lineColor; }
            set { this.lineColor = value; }
        }

        public Color ThresholdColor
        {
            get { return thresholdColor; }
            set { thresholdColor = value; }
        }

        public Parameter ThresholdParameter
        {
            get { return this.thresholdParameter; }
            set { this.thresholdParameter = value; }
        }

#region HistogramData.DataValue

        public class DataValue
        {
            private double data = 0;
            private Color linecolor = Color.Black;

            public double Data
            {
                get { return this.data; }
                set { this.data = value; }
            }
            public Color LineColor
            {
                get { return this.linecolor; }
                set { this.linecolor = value; }
            }
        }

        #endregion

#region HistogramData.BinData

        /// <summary>
        /// Min, Max, Mid and Size are stored separately and none is derived from the others, so the
        /// caller must keep them consistent, for example Min 0, Max 10, Mid 5 and Size 10. Only Min
        /// and Max affect counting.
        /// </summary>
        public class BinData
        {
            private double binMin = 0;
            private double binMax = 0;
            private double binMid = 0;
            private double binSize = 0;
            int count = 0;

            public double Min
            {
                get { return this.binMin; }
                set { this.binMin = value; }
            }

            public double Max
            {
                get { return this.binMax; }
                set { this.binMax = value; }
            }

            public double Mid
            {
                get { return this.binMid; }
                set { this.binMid = value; }
            }

            public double Size
            {
                get { return this.binSize; }
                set { this.binSize = value; }
            }

            public int Count
            {
                get { return this.count; }
                set { this.count = value; }
            }

            /// <summary>
            /// Returns the count after incrementing, so the first call on a new bin returns 1.
            /// </summary>
            public int Increment()
            {
                count++;
                return count;
            }

            /// <summary>
            /// Counts the value only when Fits accepts it and reports whether it did, so a caller
            /// can try bins in turn until one returns true.
            /// </summary>
            public bool IncrementIfFits(double dvalue)
            {
                if (Fits(dvalue))
                {
                    this.Increment();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The range is half-open: with Min 0 and Max 10, both 0 and 9.99 fit but 10 does not,
            /// so a value equal to the last bin's Max fits no bin. NaN never fits.
            /// </summary>
            public bool Fits(double dvalue)
            {
                if (dvalue >= this.binMin && dvalue < this.binMax)
                    return true;
                return false;
            }
        }

#endregion
    }
}
