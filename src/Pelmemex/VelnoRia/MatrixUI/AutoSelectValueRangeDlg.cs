using System;
using System.Collections;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Works out a colour scale range from data values: the smallest and largest value inside
    /// the valid range; for a bi-directional scale the range is symmetric, -m..m with m the
    /// largest magnitude. Without valid values the valid range itself is used.
    /// </summary>
    public class AutoSelectValueRangeDlg
    {
        private ArrayList values = new ArrayList();
        private float minValidValue = 0f;
        private float maxValidValue = 40f;
        private ColorLookupTableGenerator.Direction direction = ColorLookupTableGenerator.Direction.Uni_Directional;

        public ArrayList Values { get { return values; } set { values = value ?? new ArrayList(); } }
        public float MinValidValue { get { return minValidValue; } set { minValidValue = value; } }
        public float MaxValidValue { get { return maxValidValue; } set { maxValidValue = value; } }
        public ColorLookupTableGenerator.Direction Direction { get { return direction; } set { direction = value; } }

        public float MinValue
        {
            get
            {
                float min, max;
                Range(out min, out max);
                return min;
            }
        }

        public float MaxValue
        {
            get
            {
                float min, max;
                Range(out min, out max);
                return max;
            }
        }

        private void Range(out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (object o in values)
            {
                float v = Convert.ToSingle(o);
                if (float.IsNaN(v) || v < minValidValue || v > maxValidValue)
                    continue;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            if (min > max)
            {
                min = minValidValue;
                max = maxValidValue;
            }
            if (direction == ColorLookupTableGenerator.Direction.Bi_Directional)
            {
                max = Math.Max(Math.Abs(min), Math.Abs(max));
                min = -max;
            }
        }
    }
}
