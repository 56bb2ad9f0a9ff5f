using ModuleManagement.Commands;

namespace ModuleManagement.Constants
{
    /// <summary>
    /// Engine data keys used by the command line; the same strings as the CommonCommand keys.
    /// </summary>
    public class GlobalDataGroupNames
    {
        public const string ANALYSIS_CONFIG_FILE = CommonCommand.CMD_SetConfigFile;
        public const string SECONDARY_ANALYSIS_CONFIG_FILE = CommonCommand.CMD_SetSecondaryAnalysisConfigFile;
        public const string Application_Version = CommonCommand.CMD_SetApplicationVersion;
        public const string CHIP_RUN_OBJECT = CommonCommand.CMD_GetChipRunObject;
        public const string RUN_TASK__NEED_BACKGROUND_WORKER = CommonCommand.CMD_NeedBackgroundWalker;
    }
}
