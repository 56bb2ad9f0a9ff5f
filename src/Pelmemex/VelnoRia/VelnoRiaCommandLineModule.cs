using System.IO;
using ModuleManagement;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The batch program's command-line module: AbstractCommandLineModule over the engine named in the
    /// application XML. The default analysis configuration is AnalysisConfig/&lt;algorithm of the XML&gt;.xml.
    /// </summary>
    [ModuleIdentity(VelnoRiaCommandLineModule.GUID, "VelnoRia Command Line", "Batch analysis, annotation and export of chip runs", "VelnoRia", ModuleType.Command)]
    public class VelnoRiaCommandLineModule : AbstractCommandLineModule
    {
        public const string GUID = "3C378752-B7CB-479F-880B-2C81848D9F3F";

        public VelnoRiaCommandLineModule()
        {
            m_ModuleManager = new ModuleManager();
            m_ModuleLocator = new ModuleLocator();
        }

        public override bool LoadEngineModule(string szGUID)
        {
            if (!base.LoadEngineModule(szGUID))
            {
                return false;
            }
            analysisFileNameWithoutExtension = Path.GetFileNameWithoutExtension(m_bxr.GetAlgorithm());
            return m_EngineModuleInstance.EngineModuleInterface.InitializeEngine() == 0;
        }

        // options without one of the three operations do nothing: refused, so that the help shows
        protected override bool ValidateOptionArguments(ref string szMessage)
        {
            if (string.IsNullOrEmpty(arguments["analysis"]) && string.IsNullOrEmpty(arguments["annotation"]) &&
                string.IsNullOrEmpty(arguments["export"]))
            {
                szMessage = "No operation given: -analysis, -annotation or -export.";
                WireTap(szMessage);
                return false;
            }
            return base.ValidateOptionArguments(ref szMessage);
        }
    }
}
