/*
 * Holds one sample's curve for display: a name, a key, a melting-curve call, a color, selection
 * and manual-draw flags, an ordered point list, and a chart series index per slot. Points are
 * added with Add or through the indexer. The indexer tolerates out-of-range indexes instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelmemex.VelnoRia.DataModel;

namespace ModuleManagement
{
    public class CurveData
    {
        string sampleName = String.Empty;
        string key = String.Empty;
        MeltingCurveCallDefinition call = MeltingCurveCallDefinition.CallNone;
        Color color = Color.Empty;
        bool drawManual = false;
        bool selected = false;
        List<PointF> points = new List<PointF>();
        /// <summary>
        /// There are ten slots, all starting at -1. The setter stores the given array reference, so
        /// the caller and this object share that array.
        /// </summary>
        int[] chartSeriesIndex = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

        public CurveData()
        {
        }

        public string SampleName
        {
            get { return sampleName; }
            set { sampleName = value; }
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public MeltingCurveCallDefinition Call
        {
            get { return call; }
            set { call = value; }
        }

        public bool DrawManual
        {
            get { return drawManual; }
            set { drawManual = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// There is no setter, but the live list is returned, so callers can add or remove points
        /// directly.
        /// </summary>
        public List<PointF> Points
        {
            get { return points; }
        }

        public PointF this [int index]
        {
            get 
            {
                // An out-of-range read returns PointF.Empty (0,0) and does not throw. For example,
                // index 5 on a 3-point curve gives (0,0).
                if (index < 0 || index >= points.Count)
                {
                    return PointF.Empty;
                }
                return points[index];
            }
            set
            {
                // Index == Count is allowed and appends. With 3 points, setting [3] adds a fourth
                // point. Setting [4] or a negative index is silently ignored.
                if (index < 0 || index > points.Count)
                {
                   return;
                }
                if (index == points.Count)
                { 
                    PointF ptf = value;
                    points.Add(ptf);
                    return; 
                }
                points[index] = value;
            }
        }

        public int[] ChartSeriesIndex
        {
            get {return chartSeriesIndex;}
            set {chartSeriesIndex = value;}
        }

        public void Add(PointF point)
        {
            points.Add(point);
        }

    }
}
