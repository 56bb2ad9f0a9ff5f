using System;
using Pelmemex.VelnoRia.DataModel.numerics;
using Pelmemex.VelnoRia.DataModel.RexDyeNormalization;

namespace Pelmemex.VelnoRia.DataModel.AnalysisResult
{
    /// <summary>
    /// Reference-dye intensities of a group of chambers, [chamber][cycle], for the background and
    /// the core-sample regions. Sequence is the mean over the chambers in use of core sample minus
    /// background, times the group's scale.
    /// </summary>
    [Serializable]
    public class ecRexGroup
    {
        double[][] m_Background;
        double[][] m_CoreSample;
        double[] m_RawSequence = null;
        double m_dScale = 1.0;

        public ecRexGroup(double[][] background, double[][] coreSample)
        {
            m_Background = background;
            m_CoreSample = coreSample;
        }

        public int NumChambers
        {
            get { return m_CoreSample.Length; }
        }

        public int NumCycles
        {
            get { return m_CoreSample.Length == 0 ? 0 : m_CoreSample[0].Length; }
        }

        public double[][] GetRegion(ROIType roi)
        {
            return roi == ROIType.Background ? m_Background : m_CoreSample;
        }

        public double[] Sequence
        {
            get
            {
                if (m_RawSequence == null)
                    return null;
                double[] seq = new double[m_RawSequence.Length];
                for (int t = 0; t < seq.Length; t++)
                    seq[t] = m_RawSequence[t] * m_dScale;
                return seq;
            }
        }

        /// <summary>
        /// Averages the chambers flagged non-zero in used (every chamber when used is null).
        /// </summary>
        public void Transform(byte[] used)
        {
            int nCycles = NumCycles;
            m_RawSequence = new double[nCycles];
            int nUsed = 0;
            for (int c = 0; c < m_CoreSample.Length; c++)
            {
                if (used != null && used[c] == 0)
                    continue;
                for (int t = 0; t < nCycles; t++)
                    m_RawSequence[t] += m_CoreSample[c][t] - m_Background[c][t];
                nUsed++;
            }
            if (nUsed > 0)
            {
                for (int t = 0; t < nCycles; t++)
                    m_RawSequence[t] /= nUsed;
            }
        }

        public void SimpleTransform()
        {
            Transform(null);
        }

        /// <summary>
        /// The group's sequence divided cycle by cycle by the reference sequence (0 where the
        /// reference is 0).
        /// </summary>
        public double[] GetCalibratedSequence(double[] refSequence)
        {
            double[] seq = Sequence;
            if (seq == null || refSequence == null)
                return null;
            double[] calibrated = new double[Math.Min(seq.Length, refSequence.Length)];
            for (int t = 0; t < calibrated.Length; t++)
                calibrated[t] = refSequence[t] != 0 ? seq[t] / refSequence[t] : 0;
            return calibrated;
        }

        /// <summary>
        /// Sets the scale so that the mean of the sequence over the range equals the mean of the
        /// reference over it, or 1 without a reference.
        /// </summary>
        public void ComputeScale(SequenceRange range, SampleType type, double[] refSequence)
        {
            if (m_RawSequence == null)
                SimpleTransform();
            double mean = RangeMean(m_RawSequence, range);
            double target = refSequence == null ? 1.0 : RangeMean(refSequence, range);
            m_dScale = mean != 0 ? target / mean : 1.0;
        }

        /// <summary>
        /// Scales the group to the reference over the selected range and keeps that scale in the
        /// sequence itself.
        /// </summary>
        public void FinalizeRexScaling(double[] refSequence, SequenceRange selectSequence)
        {
            ComputeScale(selectSequence, SampleType.Auto, refSequence);
            m_RawSequence = Sequence;
            m_dScale = 1.0;
        }

        private static double RangeMean(double[] values, SequenceRange range)
        {
            int start = range == null ? 0 : Math.Max(0, range.Start);
            int end = range == null ? values.Length - 1 : Math.Min(values.Length - 1, range.End);
            double sum = 0;
            for (int t = start; t <= end; t++)
                sum += values[t];
            return end >= start ? sum / (end - start + 1) : 0;
        }
    }
}
