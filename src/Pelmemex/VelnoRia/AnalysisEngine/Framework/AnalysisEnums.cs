// Enums and constants the analysis steps name. Call values follow DataModel.SNPCallDefinition
// (0..2 alleles, 3 NTC, 4 no call, 5 invalid, -1 not set); colour indices put the reference at 0.
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// UNCALLED and EXCLUDED carry the not-set (-1) and invalid (5) numbers of the call scale, so
    /// manual calls can be compared as integers with the SNPCallDefinition values.
    /// </summary>
    public enum VELNORIAMANUALCALL
    {
        UNCALLED = -1,
        EXCLUDED = 5
    }

    public enum VELNORIACALL
    {
        NTC_CALL = 3,
        EXCLUDED_CALL = 5
    }

    public enum eManualCallType
    {
        ExcludedFromAnalysis = 5
    }

    /// <summary>
    /// LOW_SIGNAL and OUTLIER share the value 4, so a 4 converted back to this enum may print as
    /// either name; compare these by number, not by name.
    /// </summary>
    public enum snpCallType
    {
        CLASS_NTC = 3,
        LOW_SIGNAL = 4,
        OUTLIER = 4,
        CLASS_DOT_BF = 5
    }

    /// <summary>
    /// NO_CLUSTER_FOUND, NONREACTING and MARKED_BAD reuse the -1, 3 and 5 of the call scale.
    /// </summary>
    public enum ANALYSIS_CONSTANTS
    {
        NO_CLUSTER_FOUND = -1,
        DNA2_0 = 0,
        DNA1_5 = 1,
        DNA1_0 = 2,
        NONREACTING = 3,
        MARKED_BAD = 5
    }

    /// <summary>
    /// Dye, readout and channel indices start at 1 because colour index 0 is the reference; the
    /// chip-by-chip normalisation reads colours 1 and 2 as X and Y.
    /// </summary>
    public enum DYE_INDICES
    {
        FAM1_INDEX = 1,
        FAM2_INDEX = 2
    }

    public enum eSNPInChamberPositions
    {
        X_AlleleReadout = 1,
        Y_AlleleReadout = 2
    }

    public enum ManualAxisTransform
    {
        FAMLowX,
        FAMLowY,
        FAMHighX,
        FAMHighY
    }

    public enum SNPNormalizationMethod
    {
        NO_NORMALIZATION = 0,
        NTC_NORMALIZATION = 1
    }

    public enum DATABASE_USE
    {
        ALWAYS_USE_DATABASE = 1
    }

    public enum HierarchicalClusteringMethod
    {
        Standard = 0
    }
}

namespace Pelmemex.VelnoRia.AnalysisEngine.COM.PelmemexAnalysisAlgorithms
{
    public enum eDataImageDyes
    {
        IMG_FAM = 1,
        IMG_VIC = 2
    }

    public enum eSNPCalls
    {
        SNP_AA = 0,
        SNP_AB = 1,
        SNP_BB = 2,
        SNP_NOAMPAUT = 3,
        SNP_NOCLASS = 4,
        SNP_INVALID = 5
    }
}

namespace Pelmemex.VelnoRia.AnalysisEngine.COM.PelmemexAnalysisFramework
{
    public enum SNP_CALC_APPLICATION
    {
        INDEX_X = 0,
        INDEX_Y = 1
    }
}

namespace Pelmemex.VelnoRia.QualityAssurance
{
    public enum QualityFlag : byte
    {
        QFLAG_NOT_USED = 0x00,
        QFLAG_USED = 0x01,
        QFLAG_OFFSCALE_HIGH = 0x02
    }
}

namespace Pelmemex.VelnoRia.DataModel
{
    public enum eCHANNELID
    {
        CHANNEL_FAM = 1,
        CHANNEL_VIC = 2
    }
}
