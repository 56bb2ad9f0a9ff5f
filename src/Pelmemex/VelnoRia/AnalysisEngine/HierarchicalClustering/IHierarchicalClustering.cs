/*
 * Contract for clustering: Initialize with a data matrix, then Merge using a caller-supplied
 * function that scores two matrices.
 */
using DotNetMatrix;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
    #region Delegates

    public delegate double ProximityMetricDelegate(GeneralMatrix data1, GeneralMatrix data2);

    #endregion

    public interface IHierarchicalClustering
    {
        #region Public Methods

        void Initialize(GeneralMatrix data);

        TreeNode Merge(ProximityMetricDelegate proximityMetric);

        #endregion
    }
}
