/*
 * Groups analysis data sets in an ArrayList and runs dataset transforms on the item at index 0,
 * which every sequence, compute and scaling method reads as an ecRexGroup. The chamber-used flags,
 * the window range and the result DataItem are shared across calls. Each Compute method passes the
 * flags and the window into StandardTransformDataset.RunExtended and stores what it returns in
 * ProcessedDataItem. RecomputeBackground first rescales every group to a merged window, and
 * FinalizeRexScaling forwards to every group in the list.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.DataModel.numerics;
using Pelmemex.VelnoRia.DataModel.RexDyeNormalization;
using Pelmemex.VelnoRia.DataModel.DatasetTransform;
using Pelmemex.VelnoRia.DataModel.DataAnalysis;

namespace Pelmemex.VelnoRia.DataModel.AnalysisResult
{
    [Serializable]
    public class DataSetGroup : PelmemexAppData
    {
        // items of the collection can be: ImageScaleSet, RexGroup, ProbeResultSet
        ArrayList m_DataSetList = null;

        // Not all chambers in the chip are analyzed, if they are used in analysis, they are flagged by its corresponding  entry value of 1
        byte[] m_cChamberUsed = null;

        SequenceRange m_SequenceRange = null;

        /// <summary>
        /// Window passed to every RunExtended call and merged into each group's scale range by
        /// EqualizeWindows; Init resets it to null.
        /// </summary>
        SequenceRange m_WindowRange = null;

        ROIType m_eROIType = ROIType.Background;

        // DataItem after dataset transformation only
        DataItem m_ProcessedDataItem = null;

        public DataSetGroup()
        {
            Init();
        }

        /// <summary>
        /// Empties an existing list in place rather than allocating a new one and clears both
        /// ranges; the chamber flags, ROI type and processed item keep their values.
        /// </summary>
        public void Init()
        {
            if (m_DataSetList == null)
                m_DataSetList = new ArrayList();
            else
                m_DataSetList.Clear();

            m_SequenceRange = null;

            m_WindowRange = null;
        }

        public ArrayList DataSetList
        { get { return m_DataSetList; } }

        public byte[] Used
        {
            get { return m_cChamberUsed; }
            set { m_cChamberUsed = value; }
        }

        public ROIType ROIType
        {
            get { return m_eROIType; }
            set { m_eROIType = value; }
        }

        public SequenceRange SequenceRange
        {
            get { return m_SequenceRange; }
            set { m_SequenceRange = value; }
        }

        public SequenceRange WindowRange
        {
            get { return m_WindowRange; }
            set { m_WindowRange = value; }
        }

        /// <summary>
        /// Set only by the Compute methods; it holds whatever RunExtended returned, which may be
        /// null.
        /// </summary>
        public DataItem ProcessedDataItem
        {
            get { return m_ProcessedDataItem; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_DataSetList.GetEnumerator();
        }

        public bool Contains(Object obj)
        {
            return m_DataSetList.Contains(obj);
        }

        public void Add(Object obj)
        {
            m_DataSetList.Add(obj);
        }

        public int Count
        {
            get { return m_DataSetList.Count; }
        }

        /// <summary>
        /// Returns null for an empty list; otherwise the first item must be an ecRexGroup for the
        /// property read to succeed.
        /// </summary>
        public double[] Sequence
        {
            get {
                if (m_DataSetList.Count == 0) 
                    return null;

                return (m_DataSetList[0] as ecRexGroup).Sequence;
            }
        }

        public double[] GetCalibratedSequence(double[] refSequence)
        {
            if (m_DataSetList.Count == 0)
                return null;

            return (m_DataSetList[0] as ecRexGroup).GetCalibratedSequence(refSequence);
        }

        public void SimpleTransform()
        {
            if (m_DataSetList.Count > 0)
            { 
                (m_DataSetList[0] as ecRexGroup).SimpleTransform();
            }
        }


        /// <summary>
        /// Reads item 0 without a count check, so the list must hold at least one entry; a first
        /// item that is not an ecRexGroup makes the method return without work. The flags array and
        /// the group go by ref, so RunExtended may replace them, and a null result falls back to
        /// SimpleTransform on the group. The trace counts nonzero flags, e.g. Used = {1,0,1,1} logs
        /// 3 chambers.
        /// </summary>
        public void ComputeBackground()
        {
            ecRexGroup group = m_DataSetList[0] as ecRexGroup;
            if (group == null)
                return;
    
            m_ProcessedDataItem = StandardTransformDataset.RunExtended(ref m_cChamberUsed, ref group, m_WindowRange, Pipeline.OutputROIType.ROI_Background);

            if(m_ProcessedDataItem  ==null)
            {
                group.SimpleTransform();
            }
    
            if(Used!=null)
            {
                int nInUse=0;
                foreach(byte inUse in Used)
                {
                    if(inUse!=0)
                        nInUse++;
                }
                System.Diagnostics.Trace.WriteLine("Recomputing Background for "+nInUse.ToString()+" chambers");
            }
        }

        /// <summary>
        /// Same flow as ComputeBackground with the core-sample ROI, but with no SimpleTransform
        /// fallback, so a null result simply leaves ProcessedDataItem null.
        /// </summary>
        public void ComputeCoreSample()
        {
            ecRexGroup group = m_DataSetList[0] as ecRexGroup;
            if (group == null)
                return;

            m_ProcessedDataItem = StandardTransformDataset.RunExtended(ref m_cChamberUsed, ref group, m_WindowRange, Pipeline.OutputROIType.ROI_CoreSample);

    
            if(Used!=null)
            {
                int nInUse=0;
                foreach(byte inUse in Used)
                {
                    if(inUse!=0)
                        nInUse++;
                }
                System.Diagnostics.Trace.WriteLine("Recomputing Core Samples for "+nInUse.ToString()+" chambers");
            }
        }


        /// <summary>
        /// Runs the transform for the caller's ROI type, otherwise following ComputeCoreSample step
        /// for step.
        /// </summary>
        public void ComputeExtWell(ROIType roi)
        {
            ecRexGroup group = m_DataSetList[0] as ecRexGroup;
            if (group == null)
                return;

            m_ProcessedDataItem = StandardTransformDataset.RunExtended(ref m_cChamberUsed, ref group, m_WindowRange, roi);

    
            if(Used!=null)
            {
                int nInUse=0;
                foreach(byte inUse in Used)
                {
                    if(inUse!=0)
                        nInUse++;
                }
                System.Diagnostics.Trace.WriteLine("Recomputing Core Samples for "+nInUse.ToString()+" chambers");
            }
        }


        // This one is used only by ImageScaleSet for Group Scaling
        public void RecomputeBackground()
        {
            ecRexGroup group = m_DataSetList[0] as ecRexGroup;
            if (group == null)
                return;

            // Rescales each group in the list against the merged window before the background
            // transform of group 0 runs.
            EqualizeWindows(m_WindowRange);
            m_ProcessedDataItem = StandardTransformDataset.RunExtended(ref m_cChamberUsed, ref group, m_WindowRange, Pipeline.OutputROIType.ROI_Background);

            if (m_ProcessedDataItem == null)
            {
                group.SimpleTransform();
            }

            if (Used != null)
            {
                int nInUse = 0;
                foreach (byte inUse in Used)
                {
                    if (inUse != 0)
                        nInUse++;
                }
                System.Diagnostics.Trace.WriteLine("Recomputing Background for " + nInUse.ToString() + " chambers");
            }
        }

        /// <summary>
        /// Each entry must be an ecRexGroup or null, since the foreach casts it; null entries are
        /// skipped. The range starts as SequenceRange(0, 1, 2) and is replaced by its merge with
        /// the selected window, bounded by that group's NumCycles, while a null merge keeps the
        /// previous range. Each group is scaled with the range accumulated up to and including
        /// itself, so groups later in the list can see a different range from earlier ones.
        /// </summary>
        private void EqualizeWindows(SequenceRange selectedWindow)
        {
            if (DataSetList != null)
            {
                SequenceRange maxseq = new SequenceRange(0, 1, 2);
                foreach (ecRexGroup group in DataSetList)
                {
                    if (group != null)
                    {
                        SequenceRange newRange = SequenceRange.MergeRange(maxseq, selectedWindow, (int)group.NumCycles);
                        if (newRange != null)
                        {
                            maxseq = newRange;
                        }

                        group.ComputeScale(maxseq, SampleType.Auto, null);

                    }
                }
            }
        }


        /// <summary>
        /// Forwards both arguments to every item in list order; each item must be an ecRexGroup
        /// because the foreach casts it.
        /// </summary>
        public void FinalizeRexScaling(double[] refSequence, SequenceRange selectSequence)
        { 
            foreach(ecRexGroup group in m_DataSetList)
            {
                group.FinalizeRexScaling(refSequence, selectSequence);
            }
        }
    }
}
