/*
 * Declares string constants for the genotyping module: GUIDs for its views and analysis task, and
 * text keys for chip run, assay database, control sample, manual SNP call, scatter plot and
 * cluster data requests. There is no state and no method; every member is a public const string,
 * so each value is copied into any assembly compiled against it and a change needs those
 * assemblies rebuilt. Many keys have the same text as DACommand, GECommand or MeltingCurveCommand,
 * and the corner getters share values with the corner setters, so a receiver matching only on text
 * cannot tell which member or direction was meant. Keys use several styles, such as "DATA::" and
 * "PARAMETERS::" prefixes, upper-case words with underscores, and plain phrases with spaces.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ModuleManagement.Commands
{
    /// <summary>
    /// Commands used specifically for Genotyping
    /// </summary>
    public class GenotypingCommand
    {
        #region Get View Guids
        //View Guids:
        public const string GUID_TableView = "B1F99B22-CCEE-49f5-931B-997EB9753895";
        /// <summary>
        /// Same GUID as the graphic view members of DACommand and GECommand.
        /// </summary>
        public const string GUID_GraphicView = "C1673786-57DC-4fdf-A53B-E4ABD85C537D";
        /// <summary>
        /// Same GUID as MeltingCurveCommand.GUID_CallMapViewer, so both members name one call map
        /// view ID.
        /// </summary>
        public const string GUID_CallMapView = "B798A569-A217-410b-B7E2-460DAAA3ABCD";
        /// <summary>
        /// Same value as DACommand.GUID_AnalysisTask; GECommand uses a different analysis task
        /// GUID.
        /// </summary>
        public const string GUID_AnalysisTask = "9F6101F7-4C47-4e28-87E8-0E27992DBEFD";
        /// <summary>
        /// The realtime curve view GUID is declared in GenotypingCommand and in none of the other
        /// command classes in this namespace.
        /// </summary>
        public const string GUID_RealtimeCurve = "F9B3B20C-B363-4b0a-B34B-B5051448C6CA";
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

        #region Get CornerLocations Commands
        /// <summary>
        /// Each corner getter holds the same value as the matching setter further down, so the key
        /// alone does not say whether a corner is read or written.
        /// </summary>
        public const string CMD_GetCornerTopLeft = "CORNER::TOP_LEFT";
        public const string CMD_GetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_GetCornerBottomLeft = "CORNER::BOTTOM_LEFT";
        public const string CMD_GetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Raw MeasurementDataSet commands
        /// <summary>
        /// UNPROCESSED_TIFF has the same text as the first reference image keys in DACommand and
        /// GECommand.
        /// </summary>
        public const string CMD_GetFirstReferenceImage = "UNPROCESSED_TIFF";
        #endregion

        #region Get Protocol Object
        public const string CMD_GetProtocolObject = "ModelProtocol";
        #endregion

        #region Get Chip Run Object
        /// <summary>
        /// Same text as CommonCommand.CMD_GetChipRunObject.
        /// </summary>
        public const string CMD_GetChipRunObject = "ChipRun Object";
        public const string CMD_GetFrameWorkObject = "Framework Object";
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

        #region Get ProbeTypeName commands
        /// <summary>
        /// Same text as CommonCommand.CMD_GetProbeTypeNames.
        /// </summary>
        public const string CMD_GetProbeTypeNames = "ProbeTypeNames";
        #endregion

        #region Get Output Data Set
        /// <summary>
        /// The first three data keys match DACommand and GECommand; the final-calls and
        /// cluster-confidence keys extend the DATA:: family and contain a space after the prefix.
        /// </summary>
        public const string CMD_GetAllData = "DATA::ALL";
        public const string CMD_GetBlockData = "DATA::BLOCK";
        public const string CMD_GetSummaryData = "DATA::SUMMARY";
        public const string CMD_GetFinalSNPCalls = "DATA::FINAL CALLS";
        public const string CMD_GetClusterConfidenceValues = "DATA::CLUSTER CONFIDENCE";
        #endregion

        #region Get Attribute Tree commands
        /// <summary>
        /// GET_ATTRIBUTE_NODES has the same text as in DACommand and MeltingCurveCommand.
        /// </summary>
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

        #region Call Commands
        /// <summary>
        /// Same text as MeltingCurveCommand.CMD_CanChangeCall.
        /// </summary>
        public const string CMD_CanChangeCall = "Can Call Be Changed";
        #endregion
        #endregion

        #region Assay Commands
        /// <summary>
        /// Get and create assay database adaptor are distinct strings, so a receiver can answer the
        /// two requests differently; all assay keys are plain phrases with spaces.
        /// </summary>
        public const string CMD_GetSNPKeyStringLength = "Get SNP Key String Length";
        public const string CMD_GetAssayDatabaseAdaptor = "Get Assay Database Adaptor";
        public const string CMD_CreateAssayDatabaseAdaptor = "Create Assay Database Adaptor";
        public const string CMD_GetClusterWithChipRunInfoByAssayName = "Get Cluster With ChipRun Info By Assay Name";
        public const string CMD_GetIsChipRunContainsAssayClassifiers = "Get Is Chip Run Contains Assay Classifiers";
        public const string CMD_GetUseDatabaseFromAssayClassifier = "Get Use Database From Assay Classifiers";
        public const string CMD_ConvertToMoreSampleChipRun = "Convert To More Sample Chip Run";
        #endregion

        #region Control Commands
        /// <summary>
        /// The control-type keys are plain phrases; the keys-for-selected-sample text is used as
        /// written, spelling included, so senders should use the constant.
        /// </summary>
        public const string CMD_GetControlKeys = "Get Keys of Samples with Control Type";
        public const string CMD_HasControls = "Samples has Control Type";
        public const string CMD_GetKeysForSelectedSampleKey = "Get keys across assays for selected sample key from an assasy";
        #endregion

        #region Analysis Commands

        #region Analysis Message Command
        /// <summary>
        /// The analysis message, reset flag and content-modified keys have the same text in
        /// DACommand and GECommand.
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
        /// its pair would put get and set on different keys.
        /// </summary>
        public const string CMD_SetCornerTopLef = "CORNER::TOP_LEFT";
        public const string CMD_SetCornerTopRight = "CORNER::TOP_RIGHT";
        public const string CMD_SetCornerBottomLef = "CORNER::BOTTOM_LEFT";
        public const string CMD_SetCornerBottomRight = "CORNER::BOTTOM_RIGHT";
        #endregion

        #region Set Sample Info commands
        /// <summary>
        /// The sample and reagent keys use the UPDATA_ spelling, so senders should use the
        /// constants rather than retyped text.
        /// </summary>
        public const string CMD_UpdateSampleInfo = "UPDATA_SAMPLE_INFO";
        public const string CMD_UpdateReagentInfo = "UPDATA_REAGENT_INFO";
        public const string CMD_SetDataPresentation = "DATA_PRESENTATION";
        #endregion

        #region CtThreshold Commands
        /// <summary>
        /// Uses DETECTOR for the per-group threshold modes as GECommand does, while DACommand uses
        /// PANEL; GLOBAL and DEFAULT are identical in all three.
        /// </summary>
        public const string CMD_RunCtThresholdGlobal_Auto = "RUN_TASK::AUTO_GLOBAL";
        public const string CMD_RunCtThresholdDetector_Auto = "RUN_TASK::AUTO_DETECTOR";
        public const string CMD_RunCtThresholdGlobal_Manual = "RUN_TASK::MANUAL_GLOBAL";
        public const string CMD_RunCtThresholdDetector_Manual = "RUN_TASK::MANUAL_DETECTOR";
        public const string CMD_RunCtThreshold_Default = "RUN_TASK::DEFAULT";
        #endregion

        #region Run Baseline Removal Command
        /// <summary>
        /// Baseline removal shares the RUN_TASK:: prefix with the threshold run keys and the
        /// background-worker keys.
        /// </summary>
        public const string CMD_RunBaselineRemoval = "RUN_TASK::RUN_BASELINE_REMOVAL";
        #endregion

        #region Update Commands
        public const string CMD_UpdateTask = "UPDATETASK";
        #endregion

        #region Manual SNP Calls
        /// <summary>
        /// Set, clear-one and clear-all follow the same pattern as MeltingCurveCommand's manual MC
        /// call keys, but the texts differ, so SNP and MC call keys never coincide.
        /// </summary>
        public const string CMD_SetManualSNPCalls = "DATA::MANUAL SNP CALLS";
        public const string CMD_ClearManualSNPCalls = "DATA::CLEAR MANUAL SNP CALLS";
        public const string CMD_ClearAllManualSNPCalls = "DATA::CLEAR ALL MANUAL SNP CALLS";
        #endregion

        #region Set Cross Talk Manual Coefficients
        /// <summary>
        /// PARAMETERS:: is used by this key and the single cycle index key below and by no other
        /// key in this class.
        /// </summary>
        public const string CMD_SetCrossTalkManualCoefficients = "PARAMETERS::CROSS TALK COEFF";
        #endregion

        #region Set SingleCycle Index
        public const string CMD_SetSingleCycleIndex = "PARAMETERS::SINGLE CYCLE INDEX";
        #endregion

        #region Set Show/Hide Invalid
        /// <summary>
        /// Same text as MeltingCurveCommand.CMD_SetShowHideInvalid.
        /// </summary>
        public const string CMD_SetShowHideInvalid = "DATA::SHOW_HIDE_INVALID";
        #endregion

        #region Composite ChipRun
        /// <summary>
        /// The composite chip run setter is a plain phrase; its error getter further down is a
        /// separate key.
        /// </summary>
        public const string CMD_SetCompositeChipRun = "Set Composite Chip Run";
        #endregion

        #region Commands for Background Worker
        /// <summary>
        /// The four background-worker keys are plain phrases with spaces and are separate from the
        /// RUN_TASK:: background-worker keys at the top of the class.
        /// </summary>
        public const string CMD_UpdateAssayDatabase = "Update Assay Database";
        public const string CMD_SetBackgroundWorker = "Set Background Worker";
        public const string CMD_SetClearAssayClassifier = "Set Clear Assay Classifier";
        public const string CMD_SetCloseAssayDatabase = "Set Close Assay Database";
        #endregion

        #region Can Chip Run Data be Added To Assay Database
        /// <summary>
        /// This key is a plain phrase and differs from CMD_GetAssayDatabaseExists, which uses the
        /// DATA:: prefix.
        /// </summary>
        public const string CMD_CanAddToDatabase = "Can Add Chip Run Data to Assay Database";
        #endregion

        #endregion

        #region Data Analysis Values (used in ReportController)
        public const string CMD_GetClusterDataSNPKMeans = "DATA::SNP_KMEANS"; //get raw SNP clustering values
        public const string CMD_GetClusterDataSNPDetails = "DATA::SNP_DETAILS"; //get more detailed SNP clustering values (confidence values, AB scores)
        public const string CMD_GetPCRCycleUsedForAnalysis = "DATA::SNP_ANALYSIS_CYCLE"; //SNP API needs the cycle to getch cluster data
        /// <summary>
        /// Differs from MeltingCurveCommand.CMD_GetConfidenceThreshold, which uses the MC_ form of
        /// this key.
        /// </summary>
        public const string CMD_GetConfidenceThreshold= "DATA::SNP_CONFIDENCE_THRESHOLD"; //used to determine if confidence value is low
        /// <summary>
        /// The allele label and color keys come in pairs that differ only in the allele number, 1
        /// or 2.
        /// </summary>
        public const string CMD_GetAllele1Label = "DATA::SNP_ALLELE1_LABEL"; 
        public const string CMD_GetAllele2Label = "DATA::SNP_ALLELE2_LABEL";
        public const string CMD_GetAllele1Color = "DATA::SNP_ALLELE1_COLOR";
        public const string CMD_GetAllele2Color = "DATA::SNP_ALLELE2_COLOR";
        public const string CMD_GetXAxisLabel = "DATA::X_AXIS_LABEL";
        public const string CMD_GetYAxisLabel = "DATA::Y_AXIS_LABEL";
        public const string CMD_GetScatterPlotTitle = "DATA::SCATTER_PLOT_TITLE";
        /// <summary>
        /// CMD_GetAxisRange and the per-SNP CMD_GetAxisRangeAt further down are different keys:
        /// this one has the DATA:: prefix and the other does not.
        /// </summary>
        public const string CMD_GetAxisRange = "DATA::SCATTER_PLOT_AXIS_RANGE";
        /// <summary>
        /// Same text as MeltingCurveCommand.CMD_CanDataBeAnalyzed.
        /// </summary>
        public const string CMD_CanDataBeAnalyzed = "DATA::CAN_DATA_BE_ANALYZED";
        public const string CMD_GetNormalizationMethod = "DATA::NORMALIZATION METHOD";
        public const string CMD_GetAssayDatabaseExists = "DATA::ASSAY_DATABASE_EXISTS";
        public const string CMD_GetNormalizationMethodList = "DATA::NORMALIZATION METHOD LIST";
        /// <summary>
        /// Although grouped with the DATA:: values, this key has no prefix and is a plain phrase.
        /// </summary>
        public const string CMD_GetCompositeChipRunError = "Get Composite Chip Run Error";
        #endregion

        #region Key Translator Command
        /// <summary>
        /// TRANSLATE_DETECTOR_KEYS has the same text as in DACommand and GECommand.
        /// </summary>
        public const string CMD_GetChamberKeysFromDetectorKey = "TRANSLATE_DETECTOR_KEYS";
        #endregion

        #region Get block and chamber locataions
        public const string CMD_GetGridLocations = "Grid Locations";
        /// <summary>
        /// "Target Hits" has the same text as DACommand.CMD_GetTargetHits; the other location and
        /// size keys also match DACommand and GECommand.
        /// </summary>
        public const string CMD_GetTargetHits = "Target Hits";
        public const string CMD_GetChamberSize = "Chamber Size";
        public const string CMD_GetBlockSize = "Block Size";
        public const string CMD_GetBlockGridLocations = "Block Grid Locations";
        #endregion

        #region Get Graph View Banner Data
        /// <summary>
        /// Same text as GECommand.CMD_GetGraphViewBannerData.
        /// </summary>
        public const string CMD_GetGraphViewBannerData = "GRAPH_VIEW_BANNER_DATA";
        #endregion

        #region Get SNP Cluster Data
        /// <summary>
        /// The secondary table header and data keys have the same text as in MeltingCurveCommand,
        /// so the string alone does not show which class's constant was used.
        /// </summary>
        public const string CMD_GetClusterDataSNPAt = "CLUSTER_DATA_SNP_AT";
        public const string CMD_GetSecondaryTableHeader = "Get Secondary Table Header";
        public const string CMD_GetSecondaryTableData = "Get Secondary Table Data";
        #endregion

        #region Get SNP Covariance
        public const string CMD_GetCovarianceDataSNPAt = "COVARIANCE_DATA_SNP_AT"; //get SNP Covariance values by locus
        #endregion

        #region Get Locations Commands
        /// <summary>
        /// The location lookup keys are plain phrases; reagent and sample lookups by container
        /// column and row are separate keys.
        /// </summary>
        public const string CMD_GetArrayNameFromSNPKey = "Get Array Name From SNP Key";
        public const string CMD_GetReagentKeysFromContainerCellColumnRow = "Get Reagent Keys From Container Column Row";
        public const string CMD_GetSampleKeysFromContainerCellColumnRow = "Get Sample Keys From Container Column Row";
        #endregion

        #region Auto SNP Scatter Plot Axis Steps
        /// <summary>
        /// The auto scale, per-SNP axis range and allele cluster count keys support the scatter
        /// plot, and the per-SNP range key uses upper case with underscores.
        /// </summary>
        public const string CMD_GetAutoScaleAxisSteps = "Get Auto Scale Axis Steps";
        public const string CMD_GetAxisRangeAt = "SCATTER_PLOT_AXIS_RANGE_BY_SNP";
        public const string CMD_GetNumberOfAlleleClusters = "Get Number Of Allele Clusters";
        #endregion

        #region Get ToolTip Commands
        /// <summary>
        /// TOOL_TIP has the same text in every command class in this namespace.
        /// </summary>
        public const string CMD_GetToolTip = "TOOL_TIP";
        #endregion

        // Mantis 3733: Add cmd to support scatter plot shows quality X without flag analysis to badQuality.
        #region Manual Quality command
        public const string CMD_SetManualQuality = "DATA";
        #endregion
    }

}
