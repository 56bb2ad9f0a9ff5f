using System;
using Pelmemex.VelnoRia.DataModel.AnalysisResult;
using Pelmemex.VelnoRia.DataModel.numerics;
using Pelmemex.VelnoRia.DataModel.RexDyeNormalization;

namespace Pelmemex.VelnoRia.DataModel.DatasetTransform
{
    public static class Pipeline
    {
        public enum OutputROIType
        {
            ROI_Background = ROIType.Background,
            ROI_CoreSample = ROIType.CoreSample
        }
    }

    /// <summary>
    /// Per-chamber mean of one region over a window of cycles; chambers not in use hold 0.
    /// </summary>
    [Serializable]
    public class DataItem
    {
        public readonly ROIType Region;
        public readonly SequenceRange Window;
        public readonly double[] Values;

        public DataItem(ROIType region, SequenceRange window, double[] values)
        {
            Region = region;
            Window = window;
            Values = values;
        }
    }

    public static class StandardTransformDataset
    {
        public static DataItem RunExtended(ref byte[] used, ref ecRexGroup group, SequenceRange window, Pipeline.OutputROIType roi)
        {
            return RunExtended(ref used, ref group, window, (ROIType)roi);
        }

        /// <summary>
        /// Averages the region of each chamber in use over the window and recomputes the group's
        /// sequence from those chambers. Without a window or a chamber in use there is no result
        /// (null); null flags become all chambers in use.
        /// </summary>
        public static DataItem RunExtended(ref byte[] used, ref ecRexGroup group, SequenceRange window, ROIType roi)
        {
            if (group == null || window == null)
                return null;
            if (used == null)
            {
                used = new byte[group.NumChambers];
                for (int c = 0; c < used.Length; c++)
                    used[c] = 1;
            }

            double[][] region = group.GetRegion(roi);
            double[] values = new double[region.Length];
            int nUsed = 0;
            for (int c = 0; c < region.Length; c++)
            {
                if (used[c] == 0)
                    continue;
                int start = Math.Max(0, window.Start);
                int end = Math.Min(region[c].Length - 1, window.End);
                double sum = 0;
                for (int t = start; t <= end; t++)
                    sum += region[c][t];
                values[c] = end >= start ? sum / (end - start + 1) : 0;
                nUsed++;
            }
            if (nUsed == 0)
                return null;

            group.Transform(used);
            return new DataItem(roi, window, values);
        }
    }
}
