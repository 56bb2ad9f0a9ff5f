/*
 * Declares string constants for the gene expression module: view and analysis-task GUIDs plus text
 * keys for requests about thresholds, corners, data sets, layouts and analysis runs. The class has
 * no state or methods, only public const strings, which are copied into any assembly that uses
 * them, so changing a value requires rebuilding those callers. Most keys carry the same text as
 * DACommand and GenotypingCommand, and each corner getter shares its value with a corner setter,
 * so the string alone does not identify the class or the direction of a request.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ModuleManagement.Commands
{
    /// <summary>
    /// Commands used specifically for genetic expression module
    /// </summary>
    public class GECommand
    {
        #region Get View Guids
        //View Guids:
        public const string GUID_TableView = "B1F99B22-CCEE-49f5-931B-997EB9753895";
        /// <summary>
        /// Same GUID as DACommand.GUID_GraphicView and GenotypingCommand.GUID_GraphicView.
        /// </summary>
        public const string GUID_GraphicView = "C1673786-57DC-4fdf-A53B-E4ABD85C537D";
        /// <summary>
        /// Same GUID as CommonCommand.GUID_HeatMapView, whereas DACommand.GUID_HeatMapView holds
        /// the multi heat map GUID from CommonCommand.
        /// </summary>
        public const string GUID_HeatMapView = "D2FE2C21-3AF4-4B92-B64A-046A97972FF5";
        /// <summary>
        /// Differs from the analysis task GUID shared by DACommand and GenotypingCommand.
        /// </summary>
        public const string GUID_AnalysisTask = "71EDA8D2-0779-490f-9DA0-B7547BC3EE68";        
        #endregion

        #region RunBackgroundWalkers commands

        /// <summary>
        /// Determines if a task can be run on a background thread.
        /// </summary>
        public const string CMD_NeedBackgroundWalker = "RUN_TASK::NeedBackgroundWorker";

        /// <summary>
        /// Determines if analysis needs to run with updated thresholds
        /// </summary>
        public const string CMD_NeedToPerformAnalysis = "RUN_TASK::NeedToPerformAnalysis";

        /// <summary>
        /// Determines if data has been processed
        /// </summary>
        public const string CMD_IsDataProcessed = "RUN_TASK::IsDataProcessed";

        /// <summary>
        /// Determines conditions when analysis can be run for currently processed data
        /// </summary>
        public const string CMD_CanDataBeProcessed = "RUN_TASK::CanDataBeProcessed";
        #endregion

        #region Get CtThreshold Commands
        /// <summary>
        /// Both threshold getters have the same text as in DACommand.
        /// </summary>
        public const string CMD_GetThresholdGlobal = "CT_THRESHOLD::GLOBAL";
        public const string CMD_GetThresholdDetectors = "CT_THRESHOLD::DETECTORS";
        #endregion

        #region Get Quality Threshold command
        /// <summary>
        /// QUALITY_THRESHOLD has the same text as DACommand.CMD_GetQualityThreshold.
        /// </summary>
        public const string CMD_GetQualityThreshold = "QUALITY_THRESHOLD";
        #endregion

        #region Get CornerLocations Commands
        /// <summary>
        /// Each corner getter holds the same value as its setter further down, so the string alone
        /// never tells a read from a write.
        /// </summary>
        public const string CMD_GetCornerTopLeft = "CORNER::TOP_LEFT";
        public const string CMD_GetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_GetCornerBottomLeft = "CORNER::BOTTOM_LEFT";
        public const string CMD_GetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Raw MeasurementDataSet commands
        public const string CMD_GetFirstReferenceImage = "UNPROCESSED_TIFF";
        #endregion

        #region Get Protocol Object
        public const string CMD_GetProtocolObject = "ModelProtocol";
        #endregion

        #region Get Chip Run Object
        public const string CMD_GetChipRunObject = "ChipRun Object";
        public const string CMD_GetFrameWorkObject = "Framework Object";        
        #endregion

        #region Get Analysis Command
        /// <summary>
        /// CT_THRESHOLD_METHOD lacks the "::" separator, so it does not equal either CT_THRESHOLD::
        /// key.
        /// </summary>
        public const string CMD_GetDefaultThresholdMethod = "CT_THRESHOLD_METHOD";
        public const string CMD_GetBaselineMethod = "Baseline_Method";
        #endregion

        #region Get Table headers command
        public const string CMD_GetTableHeaders = "TABLE_HEADERS";
        public const string CMD_GetSummaryTableHeaders = "SUMMARY_TABLE_HEADERS";
        #endregion

        #region Get Graph Headers commands
        public const string CMD_GetGraphHeaders = "GRAPH_HEADERS";
        #endregion

        #region Get Band Data
        public const string CMD_GetGraphBanner = "GRAPH_BANNER";
        #endregion

        #region Get Tooltip commands
        public const string CMD_GetToolTip = "TOOL_TIP";
        #endregion

        #region Get ProbeTypeName commands
       public const string CMD_GetProbeTypeNames = "ProbeTypeNames";
        #endregion

        #region Get Output Data Set
        /// <summary>
        /// These three keys differ only after "DATA::"; CMD_SetManualQuality at the end holds just
        /// "DATA", a prefix of each.
        /// </summary>
        public const string CMD_GetAllData = "DATA::ALL";
        public const string CMD_GetBlockData = "DATA::BLOCK";
        public const string CMD_GetSummaryData = "DATA::SUMMARY";
        #endregion

        #region Get RunLayout commands
        public const string CMD_GetSampleMapping = "Sample Plate To Chip Mapping";
        public const string CMD_GetReagentMapping = "Reagent Plate To Chip Mapping";
        #endregion

        #region HeatMap Commands
        /// <summary>
        /// HeatMap layout info and reset curve colors keys have the same text in DACommand and
        /// GenotypingCommand.
        /// </summary>
        public const string CMD_GetHeatMapLayoutInfo = "HeatMap Layout Info";

        
        public const string CMD_ResetCurveColors = "Reset Curve Colors";
        #endregion

        #region Get HeatMap Layout Method commands
        public const string CMD_GetHeatMapLayoutMethods = "HeatMap Layout Methods";        
        #endregion

        #region Graph Display Commads

        #region Get ChipRun Feature commands
        public const string CMD_GetChipRunFileReadOnlyStatus = "Is Chip Run File Read Only";
        #endregion

        #region Get Analysis commands
        /// <summary>
        /// Unlike most keys here, these two values are phrases with spaces and mixed case.
        /// </summary>
        public const string CMD_GetHaveIndvBaselineAlgorithm = "Have Individual Baseline Algorithm";

        public const string CMD_ResetInitManualThresholdAlgorithm = "Reset Init Manual Threshold Algorithm";

        #endregion


        #endregion

        #region Analysis Commands

        #region Analysis Message Command
        /// <summary>
        /// The analysis message, reset flag and content-modified keys have the same text in
        /// DACommand and GenotypingCommand.
        /// </summary>
        public const string CMD_ShowAnalysisMessageIfNeeded = "SHOW_ANALYSIS_MESSAGE_IF_NEEDED";
        #endregion

        #region Reset Analysis Flag 
        public const string CMD_ResetAnalysisFlag = "RESET_ANALYSIS_FLAG";
        #endregion

        #region SampleChanged For Analysis command

        public const string CMD_SetSampleContentModifiedForAnalysis = "Sample Content Modified For Analysis";
        public const string CMD_SetReagentContentModifiedForAnalysis = "Reagent Content Modified For Analysis";
        #endregion

        #region Set CornerLocations Commands
        /// <summary>
        /// These setter values equal the corner getter values above; changing one string without
        /// its pair would separate get and set.
        /// </summary>
        public const string CMD_SetCornerTopLef = "CORNER::TOP_LEFT";
        public const string CMD_SetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_SetCornerBottomLef = "CORNER::BOTTOM_LEFT";
        public const string CMD_SetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Set Sample Info commands

        /// <summary>
        /// The value is spelled UPDATA_ rather than following the member name, so senders should
        /// use the constant rather than retyped text.
        /// </summary>
        public const string CMD_UpdateSampleInfo = "UPDATA_SAMPLE_INFO";

        public const string CMD_UpdateReagentInfo = "UPDATA_REAGENT_INFO";

        /// <summary>
        /// DATA_PRESENTATION has no "::" separator and is therefore not one of the DATA:: keys.
        /// </summary>
        public const string CMD_SetDataPresentation = "DATA_PRESENTATION";
        #endregion

        #region CtThreshold Commands
        public const string CMD_RunCtThresholdGlobal_Auto = "RUN_TASK::AUTO_GLOBAL";
        /// <summary>
        /// DACommand uses PANEL for these per-group modes; here and in GenotypingCommand they use
        /// DETECTOR, while GLOBAL and DEFAULT are identical in all three.
        /// </summary>
        public const string CMD_RunCtThresholdDetector_Auto = "RUN_TASK::AUTO_DETECTOR";
        public const string CMD_RunCtThresholdGlobal_Manual = "RUN_TASK::MANUAL_GLOBAL";
        public const string CMD_RunCtThresholdDetector_Manual = "RUN_TASK::MANUAL_DETECTOR";
        public const string CMD_RunCtThreshold_Default = "RUN_TASK::DEFAULT";
        #endregion

        #region Run Baseline Removal Command
        /// <summary>
        /// Baseline removal shares the RUN_TASK:: prefix with the threshold run keys and the
        /// background-worker keys above.
        /// </summary>
        public const string CMD_RunBaselineRemoval = "RUN_TASK::RUN_BASELINE_REMOVAL";
        #endregion

        #region Update Commands
        public const string CMD_UpdateTask = "UPDATETASK";
        #endregion

        #region Key Translator Command
        /// <summary>
        /// TRANSLATE_DETECTOR_KEYS has the same text as in DACommand and GenotypingCommand.
        /// </summary>
        public const string CMD_GetChamberKeysFromDetectorKey = "TRANSLATE_DETECTOR_KEYS";
        #endregion


        #endregion
        
        #region Get block and chamber locataions
        /// <summary>
        /// These location and size keys match DACommand and GenotypingCommand, and "Chamber Size"
        /// and "Block Grid Locations" also match CommonCommand.
        /// </summary>
        public const string CMD_GetGridLocations = "Grid Locations";
        public const string CMD_GetChamberSize = "Chamber Size";
        public const string CMD_GetBlockSize = "Block Size";
        public const string CMD_GetBlockGridLocations = "Block Grid Locations";
        #endregion

        #region Get Graph View Banner Data
        /// <summary>
        /// Same text as GenotypingCommand.CMD_GetGraphViewBannerData; DACommand uses a separate
        /// "Get Block Banner Data" key.
        /// </summary>
        public const string CMD_GetGraphViewBannerData = "GRAPH_VIEW_BANNER_DATA";
        #endregion

        #region Manual Quality command
        /// <summary>
        /// The value is exactly "DATA", so it remains distinct from the "DATA::" keys above only
        /// under whole-string comparison.
        /// </summary>
        public const string CMD_SetManualQuality = "DATA";
        #endregion
    }

}
