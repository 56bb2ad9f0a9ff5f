/*
 * Keeps one assay's cluster statistics for each chip run and merges the runs that match a system
 * and chip type filter into one summary. Update can first shift every run by the gap between its
 * own NTC mean and the NTC mean pooled over all runs, then has each run update itself.
 * AccumulateForSystem empties FinalClusterInfo, adds the matching runs and updates it, so
 * FinalClusterInfo reflects only the most recent filter.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class GenotypingAssay
    {
        public string szAssayName = string.Empty;
        public string szAllele1Name = string.Empty;
        public string szAllele2Name = string.Empty;
        public string szProbeType1Name = string.Empty;
        public string szProbeType2Name = string.Empty;

        /// <summary>
        /// Serialized with the assay; each entry pairs a chip run's identifiers in acInfo (system,
        /// chip type, barcode) with that run's cluster sums for this assay.
        /// </summary>
        private BindingListView<AssayClusterInfoWithChipRunInfo> clusterInfoListOverChipRuns = new BindingListView<AssayClusterInfoWithChipRunInfo>();
        /// <summary>
        /// Left out of binary and XML output; BinaryFormatter runs no field initializers, so
        /// InitNonSerializedData must recreate it after loading or it would be null.
        /// </summary>
        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        public AssayClusterInfo FinalClusterInfo = new AssayClusterInfo();

        public string AssayName
        {
            get { return this.szAssayName; }
            set { this.szAssayName = value; }
        }

        public override string ToString()
        {
            return this.szAssayName;
        }

        public BindingListView<AssayClusterInfoWithChipRunInfo> ClusterInfoListOverChipRuns
        {
            get { return this.clusterInfoListOverChipRuns; }
            set { this.clusterInfoListOverChipRuns = value; }
        }

        public GenotypingAssay()
        {
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void InitNonSerializedData(System.Runtime.Serialization.StreamingContext sc)
        {
            this.FinalClusterInfo = new AssayClusterInfo();
        }


        /// <summary>
        /// Alignment runs before the per-run updates, and every run receives the same flag.
        /// </summary>
        public void Update(bool alignNTCs)
        {
            if (alignNTCs)
                AlignToAssayMeanOfNTCs();

            for (int i = 0; i < this.ClusterInfoListOverChipRuns.Count; i++)
            {
                AssayClusterInfoWithChipRunInfo assayInfoChipRuns = this.ClusterInfoListOverChipRuns[i];
                assayInfoChipRuns.Update(alignNTCs);
            }
        }

        /// <summary>
        /// Gives each run with NTC points the offset to the pooled mean: with a pooled A1 mean of 8
        /// and a run whose sumA1 is 10 over 2 points (mean 5), that run gets an A1 delta of 3.
        /// </summary>
        private void AlignToAssayMeanOfNTCs()
        {
            double[] ntcsMean = CalculateMeanOfNTCs();

            // There are no NTC points in any run, so there is nothing to align to.
            if (ntcsMean == null)
                return;

            foreach (AssayClusterInfoWithChipRunInfo clInfo in clusterInfoListOverChipRuns)
            {
                IndvClusterInfo ntcInfo = clInfo.NTC;
                // Runs with no NTC points are skipped, which also keeps the divisions below from
                // dividing by zero.
                if (ntcInfo != null && ntcInfo.numPoints >= 1)
                {
                    double[] NTCsMeanDelta = new double[2];
                    for (int i = 0; i < 2; i++)
                    {
                        double ntc = (i == 0) ? ntcInfo.sumA1 / ntcInfo.numPoints : ntcInfo.sumA2 / ntcInfo.numPoints;
                        NTCsMeanDelta[i] = ntcsMean[i] - ntc;
                    }
                    clInfo.AlignToMeanOfNTCs(NTCsMeanDelta);
                }
            }
        }

        /// <summary>
        /// Pools sums and point counts over all runs, so runs with more points weigh more: sumA1 10
        /// over 2 points plus 30 over 3 points gives 40 / 5 = 8, not the average of 5 and 10.
        /// Returns null when the total count is zero.
        /// </summary>
        private double[] CalculateMeanOfNTCs()
        {
            double[] sums = new double[2] { 0, 0 };
            int numCellSamples = 0;
            foreach (AssayClusterInfoWithChipRunInfo clInfo in clusterInfoListOverChipRuns)
            {
                IndvClusterInfo ntcInfo = clInfo.NTC;
                if (ntcInfo != null)
                {
                    for (int i = 0; i < 2; i++)
                        sums[i] += (i == 0) ? ntcInfo.sumA1 : ntcInfo.sumA2;
                    numCellSamples += ntcInfo.numPoints;
                }
            }

            double[] means = null;
            if (numCellSamples > 0)
            {
                means = new double[2] { 0, 0 };
                for (int i = 0; i < 2; i++)
                    means[i] = sums[i] / numCellSamples;
            }

            return means;
        }


        /// <summary>
        /// Each filter is a wildcard when null, empty or "all" in any letter case; otherwise a run
        /// matches only on exact, case-sensitive equality.
        /// </summary>
        public void AccumulateForSystem(string systemID, string chiptypeID, bool alignNTCs)
        {
            // Cleared rather than replaced, so callers that already hold this object see the new
            // contents.
            FinalClusterInfo.Clear();
            foreach (AssayClusterInfoWithChipRunInfo acInfo in this.ClusterInfoListOverChipRuns)
            {
                bool isAllSystems = (String.IsNullOrEmpty(systemID) || systemID.ToLower() == "all");
                bool isAllChiptypes = (String.IsNullOrEmpty(chiptypeID) || chiptypeID.ToLower() == "all");

                if (acInfo.acInfo.szSystemID == systemID || isAllSystems)
                {
                    if (acInfo.acInfo.szChipTypeID == chiptypeID || isAllChiptypes)
                    {
                        this.FinalClusterInfo.Add(acInfo);
                    }
                }
            }

            FinalClusterInfo.Update(alignNTCs);
        }

        /// <summary>
        /// Here only null or empty is a wildcard, and "all" is compared literally. Returns at the
        /// first run that matches both filters, and false when there are no runs.
        /// </summary>
        public bool ContainChipRunFromSystemAndChipType(string systemID, string chiptypeID)
        {
            for (int i = 0; i < this.ClusterInfoListOverChipRuns.Count; i++)
            {
                AssayClusterInfoWithChipRunInfo acInfo = this.ClusterInfoListOverChipRuns[i];
                if (acInfo.acInfo.szSystemID == systemID || String.IsNullOrEmpty(systemID))
                {
                    if (acInfo.acInfo.szChipTypeID == chiptypeID || String.IsNullOrEmpty(chiptypeID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
