using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ModuleManagement.Commands
{
    /// <summary>
    /// Commonly used commands
    /// </summary>
    public class CommonCommand
     {
        #region Get View Guids
        //View Guids:
        public const string GUID_TableView = "B1F99B22-CCEE-49f5-931B-997EB9753895";
        /// <summary>
        /// The image view identifier is defined only here. None of the module-specific command
        /// classes declares it, so modules that show an image view refer to this constant.
        /// </summary>
        public const string GUID_ImageView = "3A1E34D3-A98C-417f-B578-3E7412833343";
        /// <summary>
        /// GECommand.GUID_HeatMapView holds this same value. Both names resolve to one view, so
        /// changing either string separates the general-purpose and gene-expression heat map views.
        /// </summary>
        public const string GUID_HeatMapView = "D2FE2C21-3AF4-4B92-B64A-046A97972FF5";
        /// <summary>
        /// DACommand.GUID_HeatMapView holds this value, not the single heat map GUID above. The
        /// aberration module's heat map is therefore this multi-heat-map view.
        /// </summary>
        public const string GUID_MultiHeatMapView = "154456CF-EE80-4d88-A1E1-BDBCFD301159";
        #endregion

        #region Get Framework and Shell commands
        /// <summary>
        /// Gets a unique string that represents the analysis type (e.g. "qPCR" or "GE") 
        /// associated with the module of the data in memory.
        /// </summary>
        public const string CMD_GetApplicationType = "Application Type";
        #endregion

        #region Get Chamber Layout information
        /// <summary>
        /// Chamber layout keys are plain strings matched by value. "Chamber Size" is also declared
        /// in GECommand, DACommand and GenotypingCommand, so all four names must keep the identical
        /// text to reach the same handler.
        /// </summary>
        public const string CMD_GetImageOverlayChamberGraphicType = "Image Overlay Graphic Type";
        /// <summary>
        /// This text must stay equal to GECommand, DACommand and GenotypingCommand
        /// CMD_GetChamberSize, because a receiver cannot tell which class the string came from.
        /// </summary>
        public const string CMD_GetChamberSize = "Chamber Size";
        #endregion

        #region Get Tooltip commands
        /// <summary>
        /// "TOOL_TIP" is repeated in every module command class. Any module that handles a tooltip
        /// request answers all of these names at once.
        /// </summary>
        public const string CMD_GetToolTip = "TOOL_TIP";
        #endregion

        #region Get Legend commands
        /// <summary>
        /// This key is declared only in the common class, so every module looks up legend controls
        /// with this one text.
        /// </summary>
        public const string CMD_GetLegendControl = "GetLegendControl";
        #endregion

        #region Get command to get a color for a string
        /// <summary>
        /// The key is the fixed text "GETCOLOR". The string to be colored is carried separately
        /// from this key.
        /// </summary>
        public const string CMD_GetColor = "GETCOLOR";
        #endregion

        #region Get Chip Run Info
        /// <summary>
        /// The values in this region mix free text and upper-case tokens. Only exact string
        /// equality counts when matching, so case and spacing must be kept as written.
        /// </summary>
        public const string CMD_GetCanFileSaveAs = "Can File Save As";
        /// <summary>
        /// This value uses the upper-case, underscore-separated style.
        /// </summary>
        public const string CMD_GetChipRunBarcode = "CHIP_RUN_BARCODE";
        public const string CMD_GetChipRunPath = "CHIP_RUN_PATH";
        /// <summary>
        /// This value mixes styles: an upper-case prefix followed by words in mixed case. It must
        /// be copied exactly, not normalized.
        /// </summary>
        public const string CMD_GetChipRunOpenedMessage = "CHIP_RUN_Opened Message";
        #endregion

        #region HeatMap Commands
        /// <summary>
        /// The uni-directional min and max keys form a pair. Both are needed to set the range of a
        /// single-sided heat map scale.
        /// </summary>
        public const string CMD_GetHeatMapUniDirectionMinValue = "Get Heat Map UniDirectional Min Value";
        public const string CMD_GetHeatMapUniDirectionMaxValue = "Get Heat Map UniDirectional Max Value";

        /// <summary>
        /// The bi-directional min and max keys form a separate pair from the uni-directional ones.
        /// The two pairs differ only in the "Uni"/"Bi" part of the text, so a typo can silently
        /// route a request to the other scale.
        /// </summary>
        public const string CMD_GetHeatMapBiDirectionMinValue = "Get Heat Map BiDirectional Min Value";
        public const string CMD_GetHeatMapBiDirectionMaxValue = "Get Heat Map BiDirectional Max Value";

        
        #endregion

        #region Calibration Curve Commands
        /// <summary>
        /// Gets the calibration curve fitting methods.
        /// Returns a list of strings to identify the fitting methods.
        /// </summary>
        public const string CMD_GetCalibrationFittingMethods = "Get Calibration Curve Fitting Methods";

        /// <summary>
        /// Gets the multi-layered dataset that represents assay-reagent column on the Chip.
        /// Returns a multi-layered dataset.
        /// </summary>
        public const string CMD_GetAssayColumnCollection = "Get Multi-layered Dataset that Represents Assay-Reagent Column";

        /// <summary>
        /// Gets the check states in list for calibrators.
        /// Return a dictionary with key as the well key and value as the check state.
        /// </summary>
        public const string CMD_GetCalibratorListStates = "Get Check States In List for Calibrators";

        /// <summary>
        /// Finds if there is any calibrator in chip.
        /// Return a boolean.
        /// </summary>
        public const string CMD_IsCalibratorAvailable = "Find If There Is Any Calibrator In The Chip";

        /// <summary>
        /// Gets the data points for specified column. 
        /// Return a data point dictionary.
        /// </summary>
        public const string CMD_GetCalibrationDataPoints = "Get Data Points For Specified Column";

        /// <summary>
        /// Gets the data points for calibration fitted curve specified column. 
        /// Return a data point dictionary.
        /// </summary>
        public const string CMD_GetCalibrationFittedCurveDataPoints = "Get Data Points For Calibration Fitted Curve Specified Column";

        /// <summary>
        /// Gets the grid definition from chip definition and getCorner calculation
        /// </summary>
        public const string CMD_GetGridDefinition = "Get Grid Definition from Chip Definition and GetCorner Calculation";
        /// <summary>
        /// Register grid with all chambers
        /// </summary>
        public const string CMD_RegisterGridWithAllChambers = "Register Grid with All Chambers";

        /// <summary>
        /// Gets the decimal required for X axis on loagithmitc curve.
        /// Returns a decimal.
        /// </summary>
        public const string CMD_GetCalibrationCurveXDecimals = "Get the decimal required for X axis on logarithmic curve.";

        /// <summary>
        /// Gets the decimal required for Y axis on loagithmitc curve.
        /// Returns a decimal.
        /// </summary>
        public const string CMD_GetCalibrationCurveYDecimals = "Get the decimal required for Y axis on logarithmic curve.";

        /// <summary>
        /// Gets the log base required for X axis on loagithmitc curve.
        /// Returns the log base where -1 represents linear only.
        /// </summary>
        public const string CMD_GetCalibrationCurveXLogBase = "Get the log base required for X axis on logarithmic curve.";

        /// <summary>
        /// Gets the log base required for Y axis on loagithmitc curve.
        /// Returns the log base where -1 represents linear only.
        /// </summary>
        public const string CMD_GetCalibrationCurveYLogBase = "Get the log base required for Y axis on logarithmic curve.";
        /// <summary>
        /// Gets the default curve function of the calibration curve fit.
        /// </summary>
        public const string CMD_GetCalibrationCurveFunction = "Get the curve function used for calibration.";

        /// <summary>
        /// Gets the column grid label.
        /// </summary>
        public const string CMD_GetCalibrationCurveColumnGridLabel = "Get column grid label.";

        /// <summary>
        /// Gets the row grid label.
        /// </summary>
        public const string CMD_GetCalibrationCurveRowGridLabel = "Get row grid label.";

        /// <summary>
        /// Gets convert row to chip row.
        /// </summary>
        public const string CMD_GetCalibrationCurveConvertIDFromInletToChip = "Get convert row to chip row.";

        /// <summary>
        /// Gets R-squared value for calibration curve.
        /// </summary>
        public const string CMD_GetCalibrationCurveRSquaredValue = "Get the R-squared value for the calibration curve.";
        #endregion

        #region Is Module Command Keys
        /// <summary>
        /// This text is used to ask a module whether a given key belongs to it. Other command names
        /// are not required to be unique across modules, so ownership is settled by this query, not
        /// by the key text.
        /// </summary>
        public const string IsMyKey = "IS_MY_KEY";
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

        #region Chip Run Commands
        /// <summary>
        /// GECommand, DACommand and GenotypingCommand declare this same text as
        /// CMD_GetChipRunObject. Those names are interchangeable with this one.
        /// </summary>
        public const string CMD_GetChipRunObject = "ChipRun Object";
        /// <summary>
        /// This text is identical in GECommand, DACommand and GenotypingCommand under the same
        /// constant name.
        /// </summary>
        public const string CMD_GetChipRunFileReadOnlyStatus = "Is Chip Run File Read Only";
        /// <summary>
        /// This key is declared only here.
        /// </summary>
        public const string CMD_GetViewCanBeRemoved = "Can View Be Removed";
        #endregion

        #region Update Commands
        /// <summary>
        /// "UPDATETASK" is repeated unchanged in each module class, so one handler for this text
        /// serves every module.
        /// </summary>
        public const string CMD_UpdateTask = "UPDATETASK";
        #endregion

        #region Get ProbeTypeName commands
       /// <summary>
       /// "ProbeTypeNames" is shared with the same-named constant in each module class.
       /// </summary>
       public const string CMD_GetProbeTypeNames = "ProbeTypeNames";
        #endregion

        #region PCR Cycle Commands
        /// <summary>
        /// The "DATA::" prefix is also used by module data keys such as DATA::ALL. The prefix alone
        /// does not identify a module.
        /// </summary>
        public const string CMD_GetNumberPCRCycles = "DATA::NUMBER_OF_CYCLES";
        #endregion

        #region Options Editor Dialog Pages
        /// <summary>
        /// "OPTIONS::" is the only prefix of its kind in these files.
        /// </summary>
        public const string CMD_GetOptionsDialogPages = "OPTIONS::GETDIALOGPAGES";
        #endregion

        #region Get block and chamber locations

        /// <summary>
        /// "Block Grid Locations" and "Grid Locations" differ only by a leading word. A handler
        /// that tests with a contains check instead of equality would match both.
        /// </summary>
        public const string CMD_GetBlockGridLocations = "Block Grid Locations";
        /// <summary>
        /// This text is shared with the CMD_GetGridLocations constant in GECommand, DACommand and
        /// GenotypingCommand.
        /// </summary>
        public const string CMD_GetGridLocations = "Grid Locations";
        /// <summary>
        /// This key is declared only in the common class.
        /// </summary>
        public const string CMD_GetChamberPolygon = "Chamber Polygon";
        #endregion

        #region Get Banner commands
        /// <summary>
        /// This key is distinct from GECommand.CMD_GetGraphViewBannerData and
        /// DACommand.CMD_GetBlockBannerData. The three texts differ, so each reaches its own
        /// handler.
        /// </summary>
        public const string CMD_GetBannerData = "Get Banner Data";
        #endregion

        #region Get Classification commands
        /// <summary>
        /// The classification keys are declared only here and are shared by all modules.
        /// </summary>
        public const string CMD_GetClassificationImage = "Get Classification Image";
        public const string CMD_GetAttributeTreeNodeKey = "Get Attribute Tree Node Key";
        public const string CMD_IsProbeTypeGroup = "Is Probe Type Group";
        #endregion

        /// <summary>
        /// Get the data decimals
        /// </summary>
        public const string CMD_GetDataDecimals = "Get Data Decimals";

        /// <summary>
        /// Determines if the analysis method is supported
        /// </summary>
        public const string CMD_IsAnalysisMethodSupported = "Is Analysis Method Supported";

        #region Analysis Config File
        /// <summary>
        /// The three configuration-file keys each have a different text, so a primary, secondary
        /// and end-point configuration can be passed separately.
        /// </summary>
        public const string CMD_SetConfigFile = "ANALYSIS_CONFIG_FILE";
        /// <summary>
        /// This key is distinct from CMD_SetConfigFile only by the "SECONDARY_" prefix.
        /// </summary>
        public const string CMD_SetSecondaryAnalysisConfigFile = "SECONDARY_ANALYSIS_CONFIG_FILE";
        /// <summary>
        /// This key is distinct from the other configuration keys by the "ENDPOINT_" prefix.
        /// </summary>
        public const string CMD_SetEndPointConfigFile = "ENDPOINT_ANALYSIS_CONFIG_FILE";

        /// <summary>
        /// This key is grouped with the configuration-file keys but carries the application version
        /// text instead of a file.
        /// </summary>
        public const string CMD_SetApplicationVersion = "Application Version";
        #endregion

        #region ClearAllUserCalls
        /// <summary>
        /// The constant name and its value are the same text.
        /// </summary>
        public const string CMD_ClearAllUserCalls = "ClearAllUserCalls";
        #endregion

        #region Manual Corner Finding
        /// <summary>
        /// The four manual corner keys are separate from the "CORNER::" keys in the module classes.
        /// They use free-text values, so the two sets never match each other.
        /// </summary>
        public const string CMD_SetForceManualCornerFinding = "Force Manual Corner Finding";
        /// <summary>
        /// The four corners are set as a group here, unlike the per-corner keys in the module
        /// classes.
        /// </summary>
        public const string CMD_SetFourCorners = "Set Four Corners for Manual Corner Finding";
        /// <summary>
        /// This key carries chamber locations obtained from manual corner finding.
        /// </summary>
        public const string CMD_SetChamberLocations = "Set Chamber Locations From Manual Corner Finding";
        /// <summary>
        /// This key records whether the corners were found manually.
        /// </summary>
        public const string CMD_SetCornersWereManuallyFound = "Set Corners Were Manually Found";

        #endregion

        #region Set Calibration Curve Settings
        /// <summary>
        /// Sets the x range.
        /// </summary>
        public const string CMD_SetCalibrationCurveSetXRange = "Set x range.";
        /// <summary>
        /// Flips the selected boolean.
        /// </summary>
        public const string CMD_SetCalibrationCurveFlipSelectedBoolean = "Flip selected boolean.";
        #endregion

        #region Set HeatMap Custom Layout
        /// <summary>
        /// This key is declared only in the common class.
        /// </summary>
        public const string CMD_SetCustomHeatMapLayout = "Set Custom HeatMap Layout";
        #endregion

        #region Table Commands
        /// <summary>
        /// Updates row data.
        /// </summary>
        public const string CMD_UpdateRowData = "UpdateRowData";

        /// <summary>
        /// Updates summary row data.
        /// </summary>
        public const string CMD_UpdateSummaryRowData = "UpdateSummaryRowData";

        /// <summary>
        /// Updates calibrator.
        /// </summary>
        public const string CMD_UpdateCalibratorRowData = "UpdateCalibratorRowData";
        #endregion


    }

}
