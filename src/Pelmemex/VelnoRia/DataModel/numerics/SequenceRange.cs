using System;

namespace Pelmemex.VelnoRia.DataModel.numerics
{
    /// <summary>
    /// A window of cycles, Start to End inclusive, in a sequence of Length cycles.
    /// </summary>
    [Serializable]
    public class SequenceRange
    {
        int m_iStart;
        int m_iEnd;
        int m_iLength;

        public SequenceRange(int start, int end, int length)
        {
            m_iStart = start;
            m_iEnd = end;
            m_iLength = length;
        }

        public int Start { get { return m_iStart; } }
        public int End { get { return m_iEnd; } }
        public int Length { get { return m_iLength; } }

        /// <summary>
        /// The smallest window holding both ranges, clipped to the cycles 0..numCycles-1; a null
        /// range is left out, and null comes back when nothing is left.
        /// </summary>
        public static SequenceRange MergeRange(SequenceRange first, SequenceRange second, int numCycles)
        {
            if (first == null)
                first = second;
            if (second == null)
                second = first;
            if (first == null)
                return null;

            int start = Math.Max(0, Math.Min(first.Start, second.Start));
            int end = Math.Min(numCycles - 1, Math.Max(first.End, second.End));
            if (start > end)
                return null;
            return new SequenceRange(start, end, numCycles);
        }
    }
}
