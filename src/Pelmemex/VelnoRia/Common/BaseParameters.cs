/*
 * Keys for analysis parameters as ints numbered from 0 in declaration order, so inserting or
 * reordering a member shifts every later value; for example, CtThreshold is 2 and TmAnalysisRanges
 * is 22.
 */
namespace Pelmemex.VelnoRia.Common
{
    public enum BaseParameters : int
    {
        BaselineCorrectionMethod = 0,
        CtThresholdMethod,
        CtThreshold,
        PeakSensitivity,
        AutoCallConfidenceThreshold,
        PeakDetectionRange,
        ForceAutoDetection,
        QualityThreshold,
        PeakDivide,         
        HierarchicalClusteringMethod,     
        SelectedAttributeIndex,
        RatioThresholdMethod,
        RatioThreshold,
        TargetCtRange,
        ConfidenceThreshold,
        NormalizationMethod,
        CycleIndex,
        PeakRatioThreshold,
        DirtyAttributes,
        UsedSampleMask,
        PROBE_LIST,
        CHIP_ASSAY_ATTRIBUTES,
        TmAnalysisRanges,
    };


}
