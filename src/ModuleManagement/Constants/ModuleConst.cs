namespace ModuleManagement.Constants
{
    /// <summary>
    /// Command-line option names, flag values, file names and extensions. The option names equal
    /// the long option names of AbstractCommandLineModule.
    /// </summary>
    public class ModuleConst
    {
        public const int RETURN_OK = 0;
        public const int MAXIMUM_OF_FILENAME_CHARACTERS = 260;

        public const string ANALYSIS = "analysis";
        public const string EXPORT = "export";
        public const string OUTPUT = "output";
        public const string OUTPUT_TYPE = "outputType";
        public const string OVERWRITE = "overwrite";
        public const string SAMPLE = "sample";
        public const string REAGENT = "reagent";
        public const string SAMPLE_MAPPING = "sampleMapping";
        public const string REAGENT_MAPPING = "reagentMapping";

        // CommandLineArguments gives "true" for an option written without a value.
        public const string YES = "true";
        public const string YES_SHORT = "y";
        public const string NO_SHORT = "n";

        public const string PLT_EXTENSION = ".plt";
        public const string CVS_EXTENSION = ".csv";
        public const string DSP_EXTENSION = ".dsp";
        public const string ANALYSIS_CONFIG_EXTENTION_XML = ".xml";
        public const string ANALYSIS_CONFIG_EXTENTION_XMX = ".xmx";

        // compared with the lower-cased file name of the chip run
        public const string MANADATORY_CHIPRUN_FILENAME = "chiprun.bml";

        // analysis result files written beside the chip run (CZenrevioAlgFW)
        public const string PROCESS_BIN_FILENAME = "ChipRun.Processed.bin";
        public const string PROCESS_BIN_FILENAME_TM = "ChipRun.TM.Processed.bin";
        public const string PROCESS_BIN_FILENAME_MD = "ChipRun.MD.Processed.bin";
        public const string PROCESS_BIN_FILENAME_GD = "ChipRun.GD.Processed.bin";
        public const string PROCESS_BIN_FILENAME_GP = "ChipRun.GP.Processed.bin";
        // any one of them holds the run's results
        public static readonly string[] PROCESS_BIN_FILENAMES = { PROCESS_BIN_FILENAME, PROCESS_BIN_FILENAME_TM, PROCESS_BIN_FILENAME_MD,
            PROCESS_BIN_FILENAME_GD, PROCESS_BIN_FILENAME_GP };

        // values of -outputType, compared lower-cased
        public const string OUTPUT_TYPE_TABLE = "table";
        public const string OUTPUT_TYPE_RESULT_TABLE = "resulttable";
        public const string OUTPUT_TYPE_DETAILED_TABLE = "detailedtable";
        public const string OUTPUT_TYPE_SUMMARY_TABLE = "summarytable";
        public const string OUTPUT_TYPE_HEAT_MAP = "heatmap";
        public const string OUTPUT_TYPE_CALL_MAP = "callmap";
        public const string OUTPUT_TYPE_RAW_DATA = "rawdata";
        public const string OUTPUT_TYPE_RND = "rnd";
    }
}
