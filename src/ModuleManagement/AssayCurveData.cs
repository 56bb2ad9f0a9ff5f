/*
 * Collects a set of curves with a title and two axis labels for one chart. Curves can only be
 * added, either through Add or through List methods on Curves, which returns the live internal
 * list rather than a copy.
 */
using System.Collections.Generic;

namespace ModuleManagement
{
    public class AssayCurveData
    {
        List<CurveData> curves = new List<CurveData>();

        string title = string.Empty;
        string xAxisLabel = string.Empty;
        string yAxisLabel = string.Empty;

        public List<CurveData> Curves
        {
            get { return curves; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string XAxisLabel
        {
            get { return xAxisLabel; }
            set { xAxisLabel = value; }
        }

        public string YAxisLabel
        {
            get { return yAxisLabel; }
            set { yAxisLabel = value; }
        }

        public AssayCurveData() { }

        public void Add(CurveData curveData)
        {
            curves.Add(curveData);
        }
    }
}
