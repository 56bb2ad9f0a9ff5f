/*
 * Declares string constants for melting curve work: two view GUIDs and text keys for calls, peak
 * detection limits, temperature and cycle conversions, curve data, table content and display
 * settings. The class has only public const strings, which are copied into assemblies that use
 * them, so a changed value needs those callers rebuilt. Several keys share text with
 * GenotypingCommand, and the peak detection getters share values with their setters.
 */
using System;
using Microsoft.Win32;

namespace ModuleManagement.Commands
{
    public class MeltingCurveCommand
    {
        #region Get View Guids

        //View Guids:
        public const string GUID_AssayTableGraphView = "9FD38A44-B004-451d-B748-8855F7ACB936";
        /// <summary>
        /// Same GUID as GenotypingCommand.GUID_CallMapView, so both members name one call map view
        /// ID.
        /// </summary>
        public const string GUID_CallMapViewer = "B798A569-A217-410b-B7E2-460DAAA3ABCD";

        #endregion

        #region Call Commands
        /// <summary>
        /// Same text as GenotypingCommand.CMD_CanChangeCall.
        /// </summary>
        public const string CMD_CanChangeCall = "Can Call Be Changed";
        #endregion

        #region Get Melting Maximum Confidence Threshold command

        /// <summary>
        /// Differs from GenotypingCommand.CMD_GetConfidenceThreshold, which uses the SNP_ form of
        /// this key.
        /// </summary>
        public const string CMD_GetConfidenceThreshold = "DATA::MC_CONFIDENCE_THRESHOLD";

        #endregion 

        #region Get Peak Detection Threshold range commands

        /// <summary>
        /// Min and max getters equal the peak detection setters further down, so the string alone
        /// does not say whether a limit is read or written.
        /// </summary>
        public const string CMD_GetPeakDetectionMin = "PEAKDETECTIONMIN";
        public const string CMD_GetPeakDetectionMax = "PEAKDETECTIONMAX";
        #endregion

        #region Get AssayKeyStringLength command

        public const string CMD_GetAssayKeyStringLength = "Get Assay Key String Length";

        #endregion

        #region Get Attribute Tree commands

        /// <summary>
        /// GET_ATTRIBUTE_NODES has the same text as in DACommand and GenotypingCommand.
        /// </summary>
        public const string CMD_GetAttributeNodes = "GET_ATTRIBUTE_NODES";

        #endregion

        #region Get Assay Table Graph Header commands

        /// <summary>
        /// GRAPH_HEADERS has the same text as the graph header keys in the other module command
        /// classes.
        /// </summary>
        public const string CMD_GetGraphHeaders = "GRAPH_HEADERS";

        #endregion

        #region Get selected attribute and temperature range command

        public const string CMD_GetCurrentlySelectedAttributeNameAndTemperatureRange = "Get Currently Selected Attribute Name and Temperature Range";

        #endregion

        #region Get Melting Curve Temperature Divide command

        public const string CMD_GetTemperatureDivideByCurrentlySelectedAssay = "Get Temperature Divide by Currently Selected Assay";

        #endregion

        #region TemperatureFromCycleNumber command
        /// <summary>
        /// Temperature-from-cycle and cycle-from-temperature are separate keys for the two
        /// directions of conversion.
        /// </summary>
        public const string CMD_GetTemperatureFromCycleNumber = "Get Temperature From Cycle Number";
        #endregion

        #region CycleNumberFromTemperature command
        public const string CMD_GetCycleNumberFromTemperature = "Get Cycle Number From Temperature";
        #endregion

        #region Is Dual Peaks command

        public const string CMD_GetIsDualPeaks = "Get Is Dual Peaks";

        #endregion

        #region CanDataBeAnalyzed command
        /// <summary>
        /// Same text as GenotypingCommand.CMD_CanDataBeAnalyzed.
        /// </summary>
        public const string CMD_CanDataBeAnalyzed = "DATA::CAN_DATA_BE_ANALYZED";
        #endregion

        #region MC Data Command
        public const string CMD_GetAssayCurveDataAt = "Get Melting Curve Data by Assay";
        #endregion

        #region Get Tooltip commands

        public const string CMD_GetToolTip = "TOOL_TIP";
        #endregion

        #region Get Secondary Table Header commands
        /// <summary>
        /// The secondary table header and data keys have the same text as in GenotypingCommand.
        /// </summary>
        public const string CMD_GetSecondaryTableHeader = "Get Secondary Table Header";
        #endregion

        #region Get Secondary Table Data commands
        public const string CMD_GetSecondaryTableData = "Get Secondary Table Data";
        #endregion

        #region Get Temperature From Cycles

        public const string CMD_GetMeltingCurveChartTitleAt = "Get Melting Curve Chart Title At";


        #endregion

        #region Set PeakDetection Range
        /// <summary>
        /// These setter values equal the peak detection getters above; changing one string without
        /// its pair would split get and set.
        /// </summary>
        public const string CMD_SetPeakDetectionMin = "PEAKDETECTIONMIN";
        public const string CMD_SetPeakDetectionMax = "PEAKDETECTIONMAX";
        #endregion

        #region Manual MC Calls
        /// <summary>
        /// Set, clear-one and clear-all manual MC call keys differ from GenotypingCommand's SNP
        /// call keys only in the MC part of the text.
        /// </summary>
        public const string CMD_SetManualMCCalls = "DATA::MANUAL MC CALLS";
        public const string CMD_ClearManualMCCalls = "DATA::CLEAR MANUAL MC CALLS";
        public const string CMD_ClearAllManualMCCalls = "DATA::CLEAR ALL MANUAL MC CALLS";
        #endregion

        #region Add RequestSubAnalysisType Command
        /// <summary>
        /// The add and remove event keys differ only in their first word, and both are used as
        /// written, spelling included.
        /// </summary>
        public const string CMD_AddRequestSubAnalysisTypeEvent = "Add Request Sub-Analysis Type Event Hander";
        #endregion

        #region Remove RequestSubAnalysisType Command
        public const string CMD_RemoveRequestSubAnalysisTypeEvent = "Remove Request Sub-Analysis Type Event Hander";
        #endregion

        #region Set Show/Hide Invalid
        /// <summary>
        /// Same text as GenotypingCommand.CMD_SetShowHideInvalid.
        /// </summary>
        public const string CMD_SetShowHideInvalid = "DATA::SHOW_HIDE_INVALID";
        #endregion

        #region Set Selection Highlighting (on/off)
        public const string CMD_SetSelectionHighlighting = "DATA::SELECTION_HIGHLIGHTING";
        #endregion

        #region Set MeltingCurveCommand Data Titles

        public const string CMD_SetAssayCurveDataTitles = "Set Assay Curve Data Titles";

        #endregion

        #region Set MeltingCurveCommand Tm Display

        public const string CMD_SetShowTmState = "Set Show Tm State";

        #endregion

        #region Set Melting Curve Command Temperature Range

        /// <summary>
        /// Reset applies to all assays while the two SET_ keys act per assay; the reset key is used
        /// as written, spelling included, so senders should use the constant.
        /// </summary>
        public const string CMD_ResetTemepratureRangeForAllAssays = "RESET_TEMPERATURE_RANGE_FOR_ALL_ASSAYS";

        public const string CMD_SetTemperatureRangeByAssay = "SET_TEMPERATURE_RANGE_BY_ASSAY";

        public const string CMD_SetTemperatureDivideByAssay = "SET_TEMPERATURE_DIVIDE_BY_ASSAY";
        #endregion
    }
}
