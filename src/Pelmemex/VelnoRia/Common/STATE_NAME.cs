namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Values are grouped in blocks by device: normal states start at 2001, 2101, 2201 and so on in
    /// steps of 100 or 50, and the matching error state is the normal value plus 90000. For example
    /// SM_Z_SET_POSITION is 2302 and SM_Z_SET_POSITION_ERROR is 92302. New members must keep both
    /// blocks in the same order.
    /// </summary>
    public enum STATE_NAME : int
    {
        
        // Application brusued  state
        SM_UNKNOWN = 0,
        
        // Common state
        SM_INIT = 1000,
        /// <summary>
        /// SM_ERROR is negative, set apart from the positive blocks; SM_STATE1 then picks up at
        /// 1001 from its own explicit value.
        /// </summary>
        SM_ERROR = -1,
        SM_STATE1 = 1001,
        SM_STATE2,
        SM_STATE3,
        
        // Lamp Process State
        SM_LAMP_OFF = 2001,
        SM_LAMP_WARMUP,
        SM_LAMP_READY,
        /// <summary>
        /// Exception to the +90000 rule: the lamp error is the single value 92000 rather than one
        /// per lamp state.
        /// </summary>
        SM_LAMP_ERROR = 92000,
        
        // ThermalCycler Temperature control
        SM_TC_DEFAULT_TEMPERATURE = 2101, 
        SM_TC_SET_TEMPERATURE,
        SM_TC_SET_RAMP_RATE,
        SM_TC_HOLD_TEMPERATURE,
        // Thermal cycler error condition state
        SM_TC_DEFAULT_TEMPERATURE_ERROR = 92101, 
        SM_TC_SET_TEMPERATURE_ERROR,
        SM_TC_SET_RAMP_RATE_ERROR,
        SM_TC_HOLD_TEMPERATURE_ERROR,
        // TC temperature update/readout state
        SM_TC_TEMPERATURE_UPDATE = 2151,
        /// <summary>
        /// The temperature-update block starts at 2151, so it must stay within 50 values to avoid
        /// running into the barcode block at 2201.
        /// </summary>
        SM_TC_TEMPERATURE_READOUT,
        // Thermal cycler temperature/readout error condition state
        SM_TC_TEMPERATURE_UPDATE_ERROR = 92151,
        SM_TC_TEMPERATURE_READOUT_ERROR,
        
        // Barcode Reader
        SM_BARCODE_READ_ENABLE = 2201,
        SM_BARCODE_READ_DISABLE,
        SM_BARCODE_SEND_READ_STRING,
        // Barcode error state
        SM_BARCODE_READ_ENABLE_ERROR = 92201,
        SM_BARCODE_READ_DISABLE_ERROR,
        SM_BARCODE_SEND_READ_STRING_ERROR,
        
        // Z stage
        SM_Z_DEFAULT_POSITION = 2301,
        SM_Z_SET_POSITION,
        SM_Z_IN_POSITION,
        // Z Stage error condition state
        SM_Z_DEFAULT_POSITION_ERROR = 92301,
        SM_Z_SET_POSITION_ERROR,
        SM_Z_IN_POSITION_ERROR,
        
        // Chip Loader
        SM_TRANSFER_TRAY_OUT = 2401,
        SM_TRANSFER_TRAY_IN,
        // Chip Loader error condition state
        SM_TRANSFER_TRAY_OUT_ERROR = 92401,
        SM_TRANSFER_TRAY_IN_ERROR,
        
        // Chip Loaderr Gripper
        SM_GRIPPER_DEFAULT_POSITION = 2451,
        /// <summary>
        /// Gripper values start at 2451, in the upper half of the chip loader's 2400 block, so tray
        /// states must stay below 2451.
        /// </summary>
        SM_GRIPPER_SET_POSITION,
        SM_GRIPPER_IN_POSITION,
        // Chip Loaderr Gripper error condition state
        SM_GRIPPER_DEFAULT_POSITION_ERROR = 92451,
        SM_GRIPPER_SET_POSITION_ERROR,
        SM_GRIPPER_IN_POSITION_ERROR,

        // Emission filter wheel
        SM_EM_FILTER_DEFAULT_POSITION = 2501,
        SM_EM_SET_FILTER,
        SM_EM_FILTER_IN_POSITION,
        // Emission filter error condition state
        SM_EM_FILTER_DEFAULT_POSITION_ERROR = 92501,
        SM_EM_SET_FILTER_ERROR,
        SM_EM_FILTER_IN_POSITION_ERROR,
        // Emmmiton filter shutter
        SM_EM_SHUTTER_CLOSE = 2601,
        SM_EM_SHUTTER_OPEN,
        SM_EM_SHUTTER_IS_OPENED,
        // Emission filter shutter error condition state
        SM_EM_SHUTTER_CLOSE_ERROR = 92601,
        SM_EM_SHUTTER_OPEN_ERROR,
        SM_EM_SHUTTER_IS_OPENED_ERROR,
        
        // Excitation filter wheel
        SM_EX_FILTER_DEFAULT_POSITION = 2701,
        SM_EX_SET_FILTER,
        SM_EX_FILTER_IN_POSITION,
        // Excitation filter error condiiont state
        SM_EX_FILTER_DEFAULT_POSITION_ERROR = 92701,
        SM_EX_SET_FILTER_ERROR,
        SM_EX_FILTER_IN_POSITION_ERROR,
        // Excitation filter shutter
        SM_EX_SHUTTER_CLOSE = 2801,
        SM_EX_SHUTTER_OPEN,
        SM_EX_SHUTTER_IS_OPENED,
        // Excitation filter shutter error condition state
        SM_EX_SHUTTER_CLOSE_ERROR = 92801,
        SM_EX_SHUTTER_OPEN_ERROR,
        SM_EX_SHUTTER_IS_OPENED_ERROR,
        
        // Vacuum chuck
        SM_VACUUM_CHUCK_HOLDING = 2901,
        SM_VACUUM_CHUCK_NO_HOLDING,
        // Vacuum chuck error condition state
        SM_VACUUM_CHUCK_HOLDING_ERROR = 92901,
        SM_VACUUM_CHUCK_NO_HOLDING_ERROR,

        // Image capture control
        SM_IMAGE_CAPTURE_CONFIG = 3001,
        SM_IMAGE_CAPTURE_ARM_CCD,
        SM_IMAGE_CAPTURE_ON,
        SM_IMAGE_CAPTURE_OFF,
        SM_IMAGE_CAPTURE_DATA_TRANSFER,
        // Image capture control error condition state
        SM_IMAGE_CAPTURE_CONFIG_ERROR = 93001,
        SM_IMAGE_CAPTURE_ARM_CCD_ERROR,
        SM_IMAGE_CAPTURE_ON_ERROR,
        SM_IMAGE_CAPTURE_OFF_ERROR,
        SM_IMAGE_CAPTURE_DATA_TRANSFER_ERROR,
        
        // RPM (Real time PCR Manager) command process
        SM_RPM_COMMAND_PROCESS = 5101,
        /// <summary>
        /// RPM states jump to 5101; the matching errors are in 95101.
        /// </summary>
        SM_RPM_COMMAND_QUEUE_RUN,
        // RPM (Real time PCR manager) command process error condition state
        SM_RPM_COMMAND_PROCESS_ERROR = 95101,
        SM_RPM_COMMAND_QUEUE_RUN_ERROR,
    }
}
