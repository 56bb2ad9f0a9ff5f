/*
 * Declares enums whose member names spell XML element and attribute names for log control, barcode
 * reader, simulation, autofocus, autoexposure and focus wavelength offset settings, plus value
 * structs that hold those settings. Nothing here maps an attribute to a field. Some names differ
 * only in letter case, such as bSystemSimulationON in the enum and bSystemSimulationOn in the
 * struct.
 */
using System;
using System.IO.Ports;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.Systems.SystemDataTypes
{
    #region XML

    public enum eLogControl_XMLElements
    {
        SystemLogControl,
        ErrorLogControl
    }

    public enum eLogControl_XMLAttributes
    {
        bLogToFile,
        bViewWindow
    }

    public enum eBarcode_Reader_XMLElements
    {
        Barcode_Reader
    }

    public enum eBarcode_Reader_XMLAttributes
    {
        SerialPortName,
        BaudRate,
        DataBits,
        StopBits,
        Parity
    }

    public enum eSimulation_XMLElements
    {
        Simulation
    }

    public enum eSimulation_XMLAttributes
    {
        bSystemSimulationON,
        bIOCardSimulationON
    }

    public enum eAutoFocus_XMLElements
    {
        AutoFocus
    };

    public enum eAutoFocus_XMLAttributes
    {
        bAutoFocusON,
        bUseGridAlgorithm,
        bSaveToFile,
    }

    public enum eAutoExposure_XMLElements
    {
        AutoExposure
    }

    public enum eAutoExposure_XMLAttributes
    {
        bAutoExposureON,
        dMaximumExposureTime,
        dMinimumExposureTime
    }

    public enum eFocusWavelengthOffsetsXmlElements
    {
        FocusWavelengthOffsets,
        Offset
    }

    public enum eFocusWavelengthOffsetsXmlAttributes
    {
        iNumberOfOffsets,
        InterpolationMethod,
        ExtrapolationMethod,
        dWavelength,
        dOffset
    }
    #endregion XML

    #region Structures
    /// <summary>
    /// Serial settings for the barcode reader; StopBits and Parity use the System.IO.Ports enum
    /// types, so they match the types of a SerialPort's StopBits and Parity properties.
    /// </summary>
    public struct BarcodeReaderSerialPortConfig
    {
        public string           SerialPortName;

        public int              iBaudRate;

        public int              iDataBits;

        public StopBits         StopBits;

        public Parity           Parity;
    }

    public struct _SystemSimulation
    {
        public bool             bSystemSimulationOn;
        public bool             bIOCardSimulationON;
    }

    public struct _AutoFocusControl
    {
        public bool             bAutoFocusON;
        public bool             bUseGridAlgorithm;
        public bool             bSaveToFile;
    }

    public struct _AutoExposureControl
    {
        public bool             bAutoExposureON;

        /// <summary>
        /// No rule here keeps dMinimumExposureTime at or below dMaximumExposureTime.
        /// </summary>
        public double           dMaximumExposureTime;

        public double           dMinimumExposureTime;
    }

    /// <summary>
    /// Two separate arrays, with no length rule between them or with iNumberOfOffsets; copying this
    /// struct copies the array references, not the elements.
    /// </summary>
    public struct _WaveLengthOffsets
    {
        public double[]         dWavelengthArray;
        public double[]         dOffsetArray;
    }

    public struct _FocusWavelengthOffsets
    {
        public Int32                    iNumberOfOffsets;

        public _WaveLengthOffsets       WaveLengthOffsets;

        /// <summary>
        /// Both approximation methods use eApproximationMethod from Pelmemex.VelnoRia.Common, which
        /// is why that namespace is imported.
        /// </summary>
        public eApproximationMethod     InterpolationMethod;

        public eApproximationMethod     ExtrapolationMethod;
    }
    #endregion Structures
}
