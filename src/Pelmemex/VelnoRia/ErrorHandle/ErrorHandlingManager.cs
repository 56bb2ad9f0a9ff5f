/*
 * Defines the error codes used across the analysis and acquisition code, plus one helper that
 * sends acquisition errors to the application log.
 */
using System;

namespace Pelmemex.VelnoRia.ErrorHandle
{
    /// <summary>
    /// Result codes of the analysis steps. Each file spells success its own way; the results cross
    /// files, so every success name has the value 0.
    /// </summary>
    public enum eAnalysisERROR
    {
        /// <summary>
        /// All these names share the value 0, so any of them compares equal to the others, but
        /// ToString on a success value may print any one of the names.
        /// </summary>
        OK = 0,
        NOERROR = 0,
        ALGO_NO_ERROR = 0,
        SUCCEEDED = 0,
        SUCCESS = 0,
        ANALYSIS_SUCCESS = 0,
        Success = 0,
        eOK = 0,
        eERROR_None = 0,
        ERROR_NO_ERROR = 0,
        AENG_NO_ERROR = 0,
        eNoERROR = 0,
        AE_SUCCESS = 0,
        eSUCCESS = 0,
        eANALYSIS_OK = 0,
        NoError = 0,
        ERR_OK = 0,
        ERROR_OK = 0,
        ERR_NONE = 0,

        /// <summary>
        /// Failure codes count up from 1 in declaration order, so ERROR_DATATYPE_NOT_MATCH_INPUT is
        /// 2 and ERROR_DATATYPE_NOT_MATCH_COUNT is 4; inserting a member shifts every value after
        /// it.
        /// </summary>
        ERROR_DATATYPE_NOT_MATCH = 1,
        ERROR_DATATYPE_NOT_MATCH_INPUT,
        ERROR_DATATYPE_NOT_MATCH_OUTPUT,
        ERROR_DATATYPE_NOT_MATCH_COUNT,
        ERROR_ALG_NOT_FOUND,
        ERROR_ALG_INPUT_ERROR,
        INVALID_ALGORITHM_INPUT,
        INVALID_ALGORITHM_OUTPUT,
        Invalid_ALGORITHM_NAME,
        INVALID_CHOICE_NAME,
        UNKNOWN_DATA_TYPE,
        OUT_OF_PARAMETER_MEMORY,
        VELNORIA_XML_TAG_MISSING,
        MISMATCHED_XML_HEADER,
        INVALID_XML_DOCUMENT,
        ALG_INVALID_PARAMETER,
        ALG_WRONG_PARS,
        ALGO_CHIPRUN_NOT_LOADED,
        ALGO_USER_CANCELLED,
        ALGO_INITIAL_ERROR,
        ALGO_FILE_READ_ERROR,
        ALGO_FILE_WRITE_ERROR,
        READ_DATA_ERROR,
        AENG_IMAGE_READ_ERROR,
        AENG_CHAMBER_FINDING_FAILED,
        AE_IMAGE_FILE_NOT_EXIST,
        AE_CAN_NOT_FIND_CORNERS,
        AE_CAN_NOT_FIND_WELLS,
        AE_OPERATION_CANCELLED,
        AE_INVALID_CHIP_DATA,
        ERROR_IMAGE_EVADED_CHIP,
        ERROR_IMAGE_FINDCHIP,
        ERROR_FILE_MANUAL_FIND,
        ERROR_CHIP_IMAGE,
        ErrorReadImage,
        NoChipRun,
        WellsNeedPatching,
        MISCWELLFINDINGTOLERANCE,
        FITTINGPLUGINRESULTREADERR,
        INVALID_INPUT,
        ERROR_INPUT_DATA_MISSING,
        WHL_DeltaRn_InputParms,
        APPIsNothingStage,
        DataIndexIDMinusOneSATGE,
        PRESENTATIONRETRIEVALDataDisplyNameORdatasourceIsNothingSATGE,
        NOT_ENOUGH_MEMORY,
        DIMENTION_MISMATCH,
        /// <summary>
        /// Set explicitly, so this code stays 10001 however many members come before it.
        /// </summary>
        READ_DATA_TYPE_ERROR = 10001
    }

    /// <summary>
    /// Error codes of the acquisition side (system configuration, camera, application data).
    /// </summary>
    public enum eAcqERROR
    {
        /// <summary>
        /// Values start at 1 and count up; no member is 0, so default(eAcqERROR) has no name.
        /// </summary>
        ACQ_CONFIG_FILE_PROCESSING_ERROR = 1,
        ACQ_CONFIG_FILE_READING_ERROR,
        BARCODE_CONFIG_FILE_READING_ERROR,
        eAcqCameraConfig,
        BM_BAD_FUNCTION_ARG,
        eERR_ACQ_XML_READ_ERROR,
        APP_DATA_ERROR1,
        APP_DATA_ERROR2,
        eFailedToRetrieveScannerConfiguration,
        eERR_ACQ_MISC,
        ATTRIBUTE_NOT_EXIST,
        XML_PARSE_ERROR,
        Err_XML_WrongFormat
    }

    public static class ErrorHandlingManager
    {
        /// <summary>Writes the error with its code to the application log.</summary>
        public static void ErrorLog(eAcqERROR error, string message)
        {
            // global:: starts the name lookup at the root namespace, so a Logger type inside the
            // Pelmemex namespaces cannot be picked up instead.
            global::Logger.Log.AppendError(error, message);
        }
    }
}
