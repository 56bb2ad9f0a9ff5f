using System.IO;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The analysis configuration of each application type: gene expression uses the file UIApplication hands in
    /// (ANALYSIS_CONFIG_FILE); melting curve, SNP, digital and immuno runs use AnalysisConfig/&lt;type&gt;/&lt;type&gt;.xml
    /// beside it (or that file itself when it is the one handed in), whose folder also holds that type's presentation files.
    /// </summary>
    public partial class ChipRunEngine
    {
        public string GetAnalysisConfigFile(VelnoRiaApplications type)
        {
            string configured = m_Data[ModuleManagement.Constants.GlobalDataGroupNames.ANALYSIS_CONFIG_FILE] as string;
            if (type == VelnoRiaApplications.GeneExpression || string.IsNullOrEmpty(configured) || Path.GetFileName(configured) == type + ".xml")
            {
                return configured;
            }
            string folder = Directory.Exists(configured) ? configured : Path.GetDirectoryName(configured);
            return Path.Combine(folder, type.ToString(), type + ".xml");
        }

        // the framework's own start for each type
        public static eAnalysisERROR InitFrameWork(CZenrevioAlgFW fw, VelnoRiaApplications type)
        {
            fw.ApplicationType = type;
            switch (type)
            {
                case VelnoRiaApplications.MeltingCurve:
                    return fw.InitMCAFrameWork();
                case VelnoRiaApplications.SNP:
                    return fw.InitSNPFrameWork();
                case VelnoRiaApplications.DID:
                    return fw.InitDIDFrameWork();
                case VelnoRiaApplications.ImmunoMatrix:
                    return fw.InitImmunoMatrixFrameWork();
                default:
                    return fw.InitFrameWork();
            }
        }
    }
}
