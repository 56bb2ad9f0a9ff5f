/*
 * Declares string constants for this module: GUIDs that identify its views and its analysis task,
 * and text keys that name get, set, run and update requests. The class has no state and no
 * methods, and every member is a public const string. Each value is therefore copied into any
 * assembly compiled against it, so a changed value only takes effect there after that assembly is
 * rebuilt. Many values here are identical to ones in CommonCommand, GECommand or
 * GenotypingCommand, and several getters share one value with their setters, so code that matches
 * on the string alone cannot tell which member was used.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ModuleManagement.Commands
{
    /// <summary>
    /// Commands used specifically for Aberrations
    /// </summary>
    public class DACommand
    {
        #region Get View Guids
        //View Guids:
        public const string GUID_TableView = "B1F99B22-CCEE-49f5-931B-997EB9753895";
        /// <summary>
        /// Same GUID as GECommand.GUID_GraphicView and GenotypingCommand.GUID_GraphicView, so all
        /// three members name one graphic view ID.
        /// </summary>
        public const string GUID_GraphicView = "C1673786-57DC-4fdf-A53B-E4ABD85C537D";
        /// <summary>
        /// The block graphic view GUID is declared in DACommand and in none of the other command
        /// classes in this namespace.
        /// </summary>
        public const string GUID_BlockGraphicView = "6B2BDE01-0956-4444-A61C-1A7542FD68F7";
        /// <summary>
        /// Holds the same GUID as CommonCommand.GUID_MultiHeatMapView, not
        /// CommonCommand.GUID_HeatMapView, so this member and GECommand.GUID_HeatMapView name
        /// different views.
        /// </summary>
        public const string GUID_HeatMapView = "154456CF-EE80-4d88-A1E1-BDBCFD301159";
        /// <summary>
        /// Same value as GenotypingCommand.GUID_AnalysisTask; GECommand.GUID_AnalysisTask holds a
        /// different GUID.
        /// </summary>
        public const string GUID_AnalysisTask = "9F6101F7-4C47-4e28-87E8-0E27992DBEFD";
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
        /// Both threshold getters have the same text as their GECommand counterparts, so a receiver
        /// keyed on these strings treats the two classes alike.
        /// </summary>
        public const string CMD_GetThresholdGlobal = "CT_THRESHOLD::GLOBAL";
        public const string CMD_GetThresholdDetectors = "CT_THRESHOLD::DETECTORS";
                #endregion

        #region Get Quality Threshold command
        /// <summary>
        /// QUALITY_THRESHOLD has the same text as GECommand.CMD_GetQualityThreshold.
        /// </summary>
        public const string CMD_GetQualityThreshold = "QUALITY_THRESHOLD";
        #endregion

        #region Get CornerLocations Commands
        /// <summary>
        /// Each corner getter holds the same value as the matching setter further down
        /// (CMD_SetCornerTopLef and the others), so the string alone never tells a read from a
        /// write.
        /// </summary>
        public const string CMD_GetCornerTopLeft = "CORNER::TOP_LEFT";
        public const string CMD_GetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_GetCornerBottomLeft = "CORNER::BOTTOM_LEFT";
        public const string CMD_GetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Raw MeasurementDataSet commands
        /// <summary>
        /// The same text is used by GECommand and GenotypingCommand for their first reference image
        /// key.
        /// </summary>
        public const string CMD_GetFirstReferenceImage = "UNPROCESSED_TIFF";
        #endregion

        #region Get Protocol Object
        public const string CMD_GetProtocolObject = "ModelProtocol";
        #endregion

        #region Get Chip Run Object
        /// <summary>
        /// Same text as CommonCommand.CMD_GetChipRunObject, so either constant produces the same
        /// key.
        /// </summary>
        public const string CMD_GetChipRunObject = "ChipRun Object";
        public const string CMD_GetFrameWorkObject = "Framework Object";
        #endregion

        #region Get Analysis Command
        /// <summary>
        /// CT_THRESHOLD_METHOD has no "::" separator, so its text differs from the CT_THRESHOLD::
        /// getters above even though it begins with the same letters.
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
        /// The three output data keys differ only after the "DATA::" prefix; CMD_SetManualQuality
        /// further down holds just "DATA", which is a prefix of each of them.
        /// </summary>
        public const string CMD_GetAllData = "DATA::ALL";
        public const string CMD_GetBlockData = "DATA::BLOCK";
        public const string CMD_GetSummaryData = "DATA::SUMMARY";
        #endregion

        #region Get Attribute Tree commands
        public const string CMD_GetAttributeNodes = "GET_ATTRIBUTE_NODES";
        #endregion
        
        #region Get RunLayout commands
        public const string CMD_GetSampleMapping = "Sample Plate To Chip Mapping";
        public const string CMD_GetReagentMapping = "Reagent Plate To Chip Mapping";
        #endregion
        
        #region HeatMap Commands
        public const string CMD_GetHeatMapLayoutInfo = "HeatMap Layout Info";
        public const string CMD_ResetCurveColors = "Reset Curve Colors";
        #endregion

        #region Get HeatMap Layout Method commands
        public const string CMD_GetHeatMapLayoutMethods = "HeatMap Layout Methods";
        #endregion

        #region Graph Display Commads

        #region Get ChipRun Feature commands
        /// <summary>
        /// Same text as CommonCommand.CMD_GetChipRunFileReadOnlyStatus.
        /// </summary>
        public const string CMD_GetChipRunFileReadOnlyStatus = "Is Chip Run File Read Only";
        #endregion

        #endregion

        #region Analysis Commands

        #region Analysis Message Command
        /// <summary>
        /// The analysis message, reset flag and content-modified keys below have the same text in
        /// GECommand and GenotypingCommand.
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
        /// These setter values equal the getter values above; editing one string without its pair
        /// would put get and set on different keys, while renaming a member leaves the key
        /// unchanged.
        /// </summary>
        public const string CMD_SetCornerTopLef = "CORNER::TOP_LEFT";
        public const string CMD_SetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_SetCornerBottomLef = "CORNER::BOTTOM_LEFT";
        public const string CMD_SetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Set Sample Info commands

        /// <summary>
        /// The value is spelled UPDATA_ rather than following the member name, so senders should
        /// use the constant and not retype the text.
        /// </summary>
        public const string CMD_UpdateSampleInfo = "UPDATA_SAMPLE_INFO";
        public const string CMD_UpdateReagentInfo = "UPDATA_REAGENT_INFO";

        /// <summary>
        /// DATA_PRESENTATION is a single word with no "::" separator, so it is not one of the
        /// DATA:: keys.
        /// </summary>
        public const string CMD_SetDataPresentation = "DATA_PRESENTATION";
        #endregion

        #region CtThreshold Commands
        /// <summary>
        /// Where GECommand and GenotypingCommand use DETECTOR for the per-group threshold modes,
        /// this class uses PANEL; the GLOBAL and DEFAULT keys have the same text in all three
        /// classes.
        /// </summary>
        public const string CMD_RunCtThresholdGlobal_Auto = "RUN_TASK::AUTO_GLOBAL";
        public const string CMD_RunCtThresholdPanel_Auto = "RUN_TASK::AUTO_PANEL";
        public const string CMD_RunCtThresholdGlobal_Manual = "RUN_TASK::MANUAL_GLOBAL";
        public const string CMD_RunCtThresholdPanel_Manual = "RUN_TASK::MANUAL_PANEL";
        public const string CMD_RunCtThreshold_Default = "RUN_TASK::DEFAULT";
        #endregion

        #region Run Baseline Removal Command
        public const string CMD_RunBaselineRemoval = "RUN_TASK::RUN_BASELINE_REMOVAL";
        #endregion

        #region Update Commands
        public const string CMD_UpdateTask = "UPDATETASK";
        #endregion

        #region Set Min Max CT Thresholds
        /// <summary>
        /// The min/max threshold and cross talk keys use spaces in their text, unlike the
        /// RUN_TASK:: keys above.
        /// </summary>
        public const string CMD_SetMinMaxCtThresholds = "SET MIN MAX CT THRESHOLDS";
        #endregion

        #region  Set Cross Talk Component
        public const string CMD_SetCrossTalkComponent = "SET CROSS TALK COMPONENT";
        #endregion

        #region Key Translator Command
        public const string CMD_GetChamberKeysFromDetectorKey = "TRANSLATE_DETECTOR_KEYS";
        #endregion


        #endregion

        #region Get block and chamber locataions
        /// <summary>
        /// Grid, chamber size, block size and block grid location keys have the same text as in
        /// GECommand and GenotypingCommand, and "Chamber Size" and "Block Grid Locations" also
        /// match CommonCommand.
        /// </summary>
        public const string CMD_GetGridLocations = "Grid Locations";
        public const string CMD_GetTargetHits = "Target Hits";
        public const string CMD_GetChamberSize = "Chamber Size";
        public const string CMD_GetBlockSize = "Block Size";
        public const string CMD_GetBlockGridLocations = "Block Grid Locations";
        #endregion
                
        #region Get Graph View Block Banner Data
        /// <summary>
        /// GECommand and GenotypingCommand use "GRAPH_VIEW_BANNER_DATA" for their banner key; this
        /// block banner key is different text.
        /// </summary>
        public const string CMD_GetBlockBannerData = "Get Block Banner Data";
        #endregion

        #region Manual Quality command
        /// <summary>
        /// The value is exactly "DATA", a prefix of every "DATA::" key in this class, so it stays
        /// distinct only when keys are compared as whole strings.
        /// </summary>
        public const string CMD_SetManualQuality = "DATA";
        #endregion

        #region Set TargetDetection Range
        /// <summary>
        /// Min and max each share one value between getter and setter, so a receiver must take the
        /// direction from something other than the key.
        /// </summary>
        public const string CMD_SetTargetDetectionMin = "TARGETDETECTIONMIN";
        public const string CMD_SetTargetDetectionMax = "TARGETDETECTIONMAX";
        public const string CMD_GetTargetDetectionMin = "TARGETDETECTIONMIN";
        public const string CMD_GetTargetDetectionMax = "TARGETDETECTIONMAX";
        #endregion

        #region Set Ratio Detection
        /// <summary>
        /// The ratio detection setter and getter also share one value, following the same pattern
        /// as the target detection keys.
        /// </summary>
        public const string CMD_SetRatioDetection = "RATIODETECTION";
        public const string CMD_GetRatioDetection = "RATIODETECTION";
        #endregion
       
    }
}
