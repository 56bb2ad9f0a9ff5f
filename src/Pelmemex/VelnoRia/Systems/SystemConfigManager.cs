/*
 * Loads the system configuration XML once and hands its values to the rest of the application
 * through one shared manager. GetSingleton creates the instance, and its constructor records the
 * application folders from the working directory and creates the XML parser. ReadSystemParameters
 * must run next. It imports a registry file, parses the XML and checks the header. It then fills
 * the static simulation, focus, exposure and log settings, the focus wavelength offsets and the
 * monitor inputs, asks the chip and camera objects for their definitions, and caches the raw XML
 * text. The typed GetAttributeValue overloads, GetBarcodeSerialPortSetting and IsSystemIDMatch all
 * read from that parsed document or its header, so they give useful results only after it.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Systems.SystemDataTypes;

namespace Pelmemex.VelnoRia.Systems
{
    /// <summary>
    /// Reads and processes XML file: p.s. Systems.xml or a file with the name as in strSystemXmlFile
    ///             
    /// In CXMLParser utility subroutine is provided to get value of any Element & Attribute from the filename.
    ///
    /// Contents and establised format of this file should be respected
    /// </summary>
    /// 

    public class SystemConfigManager
    {
        /// <summary>
        /// Whole text of the system XML file, filled at the end of a successful
        /// ReadSystemParameters; SystemConfig returns null before that.
        /// </summary>
        private string  systemConfigXML;

        /// <summary>
        /// Created in the constructor; ReadSystemParameters calls RetrieveChipDefinitions on it
        /// only after the control parameters have been read.
        /// </summary>
        private VelnoRiaChip                 m_ObjVelnoRiaChip;
        /// <summary>
        /// Set from SystemCamera.GetSingleton inside ReadSystemParameters, so it stays null until
        /// the chip definitions have been read successfully.
        /// </summary>
        private SystemCamera                m_ObjSystemCamera;

        /// <summary>
        /// Filled by ReadSystemControlParameters: interpolation and extrapolation methods, the
        /// offset count, and two parallel arrays of that length, with index i of each array coming
        /// from element Offset(i+1).
        /// </summary>
        private _FocusWavelengthOffsets     m_FocusWavelengthOffsets;
        /// <summary>
        /// Only read and written through ReferenceWaveLength; nothing in this class sets it from
        /// the XML.
        /// </summary>
        private double                      m_ReferenceWaveLength;
        /// <summary>
        /// Starts null and is changed only through ParamFileName.
        /// </summary>
        private String                      m_strTableName = null;

        /// <summary>
        /// One parser per manager; every GetAttributeValue overload forwards to it, so they all
        /// read the document loaded by ParseXMLFile in ReadSystemParameters.
        /// </summary>
        private CXMLParser                  m_XmlParser;
        /// <summary>
        /// Header of the parsed file; ReadSystemParameters treats a null Company in it as a failed
        /// header read, and GetSystemID returns its SystemID.
        /// </summary>
        private PelmemexXmlHeaderInfo       m_HeaderInfo;

        /// <summary>
        /// The simulation, autofocus and auto exposure settings are static, so every instance
        /// shares them and they keep their values after ReleaseSingleton;
        /// ReadSystemControlParameters writes their fields by ref.
        /// </summary>
        private static _SystemSimulation    m_SystemSimulation;
        private static _AutoFocusControl    m_AutoFocusControl;
        private static _AutoExposureControl m_AutoExposureControl;
        /// <summary>
        /// Created once by the static initializers; ReadSystemControlParameters writes bLogToFile
        /// and bViewWindow into these objects rather than replacing them.
        /// </summary>
        private static CSystemLogControl    m_SystemLogControl = new CSystemLogControl();
        private static CErrorLogControl     m_ErrorLogControl = new CErrorLogControl();

        /// <summary>
        /// Guard for ReadSystemParameters; it is set only after every step there succeeds, so a
        /// failed run leaves it false and the next call reads the file again.
        /// </summary>
        private bool bSystemConfigProcessed = false;

        public string SystemConfig
        {
            get {return systemConfigXML; }
        }
        // The monitor parameter inputs:  Set in XML
        private List<MonitorInput> monitorInputs = new List<MonitorInput>();
        /// <summary>
        /// Returns the live list, not a copy, so callers see and can change the entries added by
        /// ReadSystemControlParameters.
        /// </summary>
        public List<MonitorInput> MonitorInputs
        {
            get { return monitorInputs; }
        }
        public _FocusWavelengthOffsets FocusWavelengthOffsets
        {
            get { return m_FocusWavelengthOffsets; }
        }
        public double ReferenceWaveLength
        {
            get { return m_ReferenceWaveLength; }
            set { m_ReferenceWaveLength = value; }
        }
        public String ParamFileName
        {
            get { return m_strTableName; }
            set { m_strTableName = value; }
        }
        /// <summary>
        /// Returns the header read by ReadSystemParameters; before that call it holds the field's
        /// default value.
        /// </summary>
        public PelmemexXmlHeaderInfo HerderInfo
        {
            get { return m_HeaderInfo; }
        }
        public static _SystemSimulation SystemSimulation
        {
            get { return m_SystemSimulation; }
        }
        public static _AutoFocusControl AutoFocusControl
        {
            get { return m_AutoFocusControl; }
        }
        public static _AutoExposureControl AutoExposureControl
        {
            get { return m_AutoExposureControl; }
        }
        public static CSystemLogControl SystemLogControl
        {
            get { return m_SystemLogControl; }
        }

        public static CErrorLogControl ErrorLogControl
        {
            get { return m_ErrorLogControl; }
        }

        /// <summary>
        /// Runs once per instance, normally through GetSingleton. It takes the working directory as
        /// the program folder and that directory's parent as the application folder; for example, a
        /// working directory ending in App\Bin gives the folder ending in App as the application
        /// folder. When the working directory is a drive root, Directory.GetParent returns null and
        /// reading FullName throws.
        /// </summary>
        public SystemConfigManager()
        {
            string strCurDrt = Directory.GetCurrentDirectory();
            DirectoryInfo objDirInfo = Directory.GetParent(strCurDrt);

            // DATA_FILE_PATH is static, so each new instance overwrites these paths with whatever
            // the working directory is at that moment.
            DATA_FILE_PATH.ApplicationFolderPath = objDirInfo.FullName;
            DATA_FILE_PATH.ApplicationProgramFolderPath = strCurDrt;

            Logger.Log.Append("Application folder path is " + DATA_FILE_PATH.ApplicationFolderPath);

            // The parser is created here but holds no document until ReadSystemParameters calls
            // ParseXMLFile.
            m_XmlParser = new CXMLParser();

            m_ObjVelnoRiaChip = new VelnoRiaChip();
        }

        /// <summary>
        /// Returns 1 when the configuration is loaded, on this call or an earlier one, and -1 at
        /// the first failing step after logging it. Steps run in order: registry import, XML parse,
        /// header, control parameters, chip definitions, camera information, then caching of the
        /// raw text. The order matters because ReadSystemControlParameters reads through the
        /// parser, which must already hold the parsed document, and the header check needs
        /// ReadHeaderInfo on that same document.
        /// </summary>
        public int ReadSystemParameters()
        {
            // Repeated calls return here without touching the file, so changes on disk are picked
            // up only by a new instance, for example after ReleaseSingleton.
            if (bSystemConfigProcessed == true)
                return 1;       // SystemConfig.xml file has been read & processed

            try
            {
                // Read SystemUser.xml and read into registered defaultparams 
                string strParam = " /S " + "\"" + XML_FILE_PATH.strSystemUserRegistryFile + "\"";
                // regedit /S imports the registry file without prompting. Process.Start returns
                // without waiting for regedit to finish, and any exception from starting it is
                // swallowed, so configuration reading goes on whether or not the import happened.
                System.Diagnostics.Process.Start("regedit.exe", strParam);
            }
            catch (Exception)
            {
            }

            bool bSuccess = false;

            // Loads the whole document under the given root; every later GetAttributeValue call in
            // this class reads from what is loaded here.
            bSuccess = m_XmlParser.ParseXMLFile(XML_FILE_PATH.strSystemXmlFile, XML_FILE_PATH.strSystemXmlRoot);
            if (bSuccess == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_PROCESSING_ERROR,
                    "Failed to process " + XML_FILE_PATH.strSystemXmlFile + " with Root =" + XML_FILE_PATH.strSystemXmlRoot);
                return -1;
            }

            m_HeaderInfo = m_XmlParser.ReadHeaderInfo();
            // A null Company is taken as the sign that no header was found, and loading stops with
            // -1.
            if (m_HeaderInfo.Company == null)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_PROCESSING_ERROR,
                    "Failed to read Header " + XML_FILE_PATH.strSystemXmlFile + " with Root =" + XML_FILE_PATH.strSystemXmlRoot);
                return -1;
            }

            // Fills the static control structures, the focus offsets and the monitor inputs; on
            // false that method has already logged the specific attribute, and this adds a summary
            // entry.
            bSuccess = ReadSystemControlParameters();
            if (bSuccess == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_PROCESSING_ERROR,
                    "Failed to read control parameters " + XML_FILE_PATH.strSystemXmlFile + " with Root =" + XML_FILE_PATH.strSystemXmlRoot);
                return -1;
            }

            // A failure here or in the camera step returns -1 but leaves everything already read
            // by ReadSystemControlParameters in place.
            bSuccess = m_ObjVelnoRiaChip.RetrieveChipDefinitions();
            if (bSuccess == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_PROCESSING_ERROR,
                    "Failed to read chip definitions " + XML_FILE_PATH.strSystemXmlFile + " with Root =" + XML_FILE_PATH.strSystemXmlRoot);
                return -1;
            }

            // The camera object is a shared singleton, so its information is loaded into the same
            // object that other code gets from SystemCamera.GetSingleton.
            m_ObjSystemCamera = SystemCamera.GetSingleton();
            bSuccess = m_ObjSystemCamera.RetrieveSystemCameraInfo();
            if (bSuccess == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_PROCESSING_ERROR,
                    "Failed to read camera information " + XML_FILE_PATH.strSystemXmlFile + " with Root =" + XML_FILE_PATH.strSystemXmlRoot);
                return -1;
            }

            // Save whole SystemConfig.xml into a string
            StreamReader sr = File.OpenText(XML_FILE_PATH.strSystemXmlFile);
            // The file is opened a second time just to keep its full text for SystemConfig. An
            // exception here, for example if the file was removed after parsing, propagates to the
            // caller and the processed flag stays false.
            systemConfigXML = sr.ReadToEnd();
            sr.Close();

            bSystemConfigProcessed = true;  // Only 1 time processing is permitted
            return 1;
        }

        /// <summary>
        /// Thin wrappers over the parser; the overload is picked by the type of the ref argument,
        /// and the parser does the lookup and conversion. Code in this class treats a false result
        /// as a missing or unreadable value. The results are meaningful only after
        /// ReadSystemParameters has parsed the file.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref bool bAttribute)
        {
             return ( m_XmlParser.GetAttributeValue(StrNodeName, StrAttributeName, ref bAttribute) );
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref string StrAttribute)
        {
            return (m_XmlParser.GetAttributeValue(StrNodeName, StrAttributeName, ref StrAttribute));
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref int iAttribute)
        {
            return(m_XmlParser.GetAttributeValue(StrNodeName, StrAttributeName, ref iAttribute));
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref double dAttribute)
        {
            return(m_XmlParser.GetAttributeValue(StrNodeName, StrAttributeName, ref dAttribute));
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref short sAttribute)
        {
            return(m_XmlParser.GetAttributeValue(StrNodeName, StrAttributeName, ref sAttribute));
        }

        //--------------------------------
        // Private functions
        //--------------------------------
        private bool ReadSystemControlParameters()
        {
            // System Simulation Data ===============================================================================
            if (GetAttributeValue(eSimulation_XMLElements.Simulation.ToString(), eSimulation_XMLAttributes.bSystemSimulationON.ToString(),
                ref m_SystemSimulation.bSystemSimulationOn) == false)
            {
                // Every read in ReadSystemControlParameters follows one pattern: ask for one
                // attribute of one element, write it straight into the target field by ref, and on
                // failure log the element and attribute names and return false at once. Reads
                // happen in the order written, so a failure leaves earlier fields filled and later
                // ones unchanged.
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Simulation Configuratin: " + eSimulation_XMLElements.Simulation.ToString()
                    + "->" + eSimulation_XMLAttributes.bSystemSimulationON.ToString());
                return false;
            }

            if (GetAttributeValue(eSimulation_XMLElements.Simulation.ToString(), eSimulation_XMLAttributes.bIOCardSimulationON.ToString(),
                ref m_SystemSimulation.bIOCardSimulationON) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Simulation Configuratin: " + eSimulation_XMLElements.Simulation.ToString()
                    + "->" + eSimulation_XMLAttributes.bIOCardSimulationON.ToString());
                return false;
            }

            // Control values for AutoFocus & Exposure ==================================================================
            // AutoFocusControl
            if (GetAttributeValue(eAutoFocus_XMLElements.AutoFocus.ToString(), eAutoFocus_XMLAttributes.bAutoFocusON.ToString(),
                ref m_AutoFocusControl.bAutoFocusON) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve AutoFocus Configuratin: " + eAutoFocus_XMLElements.AutoFocus.ToString()
                    + "->" + eAutoFocus_XMLAttributes.bAutoFocusON.ToString());
                return false;
            }

            if (GetAttributeValue(eAutoFocus_XMLElements.AutoFocus.ToString(), eAutoFocus_XMLAttributes.bUseGridAlgorithm.ToString(),
                ref m_AutoFocusControl.bUseGridAlgorithm) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve UseGridAlgorithm Configuratin: " + eAutoFocus_XMLElements.AutoFocus.ToString()
                    + "->" + eAutoFocus_XMLAttributes.bUseGridAlgorithm.ToString());
                return false;
            }

            if (GetAttributeValue(eAutoFocus_XMLElements.AutoFocus.ToString(), eAutoFocus_XMLAttributes.bSaveToFile.ToString(),
                ref m_AutoFocusControl.bSaveToFile) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve AutoFocus Configuratin: " + eAutoFocus_XMLElements.AutoFocus.ToString()
                    + "->" + eAutoFocus_XMLAttributes.bSaveToFile.ToString());
                return false;
            }

            // AutoExposureControl
            if (GetAttributeValue(eAutoExposure_XMLElements.AutoExposure.ToString(), eAutoExposure_XMLAttributes.bAutoExposureON.ToString(),
                ref m_AutoExposureControl.bAutoExposureON) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve AutoExposure Configuratin: " + eAutoExposure_XMLElements.AutoExposure.ToString()
                    + "->" + eAutoExposure_XMLAttributes.bAutoExposureON.ToString());
                return false;
            }

            // Both exposure limits are read before the check below, which adjusts only the
            // minimum.
            if (GetAttributeValue(eAutoExposure_XMLElements.AutoExposure.ToString(), eAutoExposure_XMLAttributes.dMaximumExposureTime.ToString(),
                ref m_AutoExposureControl.dMaximumExposureTime) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve AutoExposure Configuratin: " + eAutoExposure_XMLElements.AutoExposure.ToString()
                    + "->" + eAutoExposure_XMLAttributes.dMaximumExposureTime.ToString());
                return false;
            }

            if (GetAttributeValue(eAutoExposure_XMLElements.AutoExposure.ToString(), eAutoExposure_XMLAttributes.dMinimumExposureTime.ToString(),
                ref m_AutoExposureControl.dMinimumExposureTime) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve AutoExposure Configuratin: " + eAutoExposure_XMLElements.AutoExposure.ToString()
                    + "->" + eAutoExposure_XMLAttributes.dMinimumExposureTime.ToString());
                return false;
            }

            // A minimum exposure at or above 0.099 is replaced with 0.05 without logging; for
            // example, 0.1 becomes 0.05, while 0.098 is kept as read.
            if (m_AutoExposureControl.dMinimumExposureTime >= 0.099)
            {
                m_AutoExposureControl.dMinimumExposureTime = 0.05;
            }


            //System  and  Error Log Control Parameter ==================================================================
            if (GetAttributeValue(eLogControl_XMLElements.SystemLogControl.ToString(),
                 eLogControl_XMLAttributes.bLogToFile.ToString(), ref m_SystemLogControl.bLogToFile) == false)
            {
                // The same bLogToFile and bViewWindow attributes are read from two elements, one
                // for the system log and one for the error log, into the two static log control
                // objects.
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve System Log Control Configuratin: " + eLogControl_XMLElements.SystemLogControl.ToString()
                    + "->" + eLogControl_XMLAttributes.bLogToFile.ToString());
                return false;
            }

            if (GetAttributeValue(eLogControl_XMLElements.SystemLogControl.ToString(),
                 eLogControl_XMLAttributes.bViewWindow.ToString(), ref m_SystemLogControl.bViewWindow) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve System Log Control Configuratin: " + eLogControl_XMLElements.SystemLogControl.ToString()
                    + "->" + eLogControl_XMLAttributes.bViewWindow.ToString());
                return false;
            }

            // Error 
            if (GetAttributeValue(eLogControl_XMLElements.ErrorLogControl.ToString(), eLogControl_XMLAttributes.bLogToFile.ToString(),
                ref m_ErrorLogControl.bLogToFile) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Error Log Control Configuratin: " + eLogControl_XMLElements.ErrorLogControl.ToString()
                    + "->" + eLogControl_XMLAttributes.bLogToFile.ToString());
                return false;
            }

            if (GetAttributeValue(eLogControl_XMLElements.ErrorLogControl.ToString(), eLogControl_XMLAttributes.bViewWindow.ToString(),
                ref m_ErrorLogControl.bViewWindow) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Error Log Control Configuratin: " + eLogControl_XMLElements.ErrorLogControl.ToString()
                    + "->" + eLogControl_XMLAttributes.bViewWindow.ToString());
                return false;
            }

            // Focus Wavelength Offset Scan
            string strTemp = "";
            // strTemp is reused for both method names; each read overwrites it before it is
            // compared.
            if (GetAttributeValue(eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString(),
                                eFocusWavelengthOffsetsXmlAttributes.InterpolationMethod.ToString(),
                                ref strTemp) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.InterpolationMethod.ToString());
                return false;
            }

            // The text must be exactly "NEAREST" or "LINEAR", case included; they map to
            // NearestNeighbor and Linear.
            if (String.Compare(strTemp, "NEAREST") == 0)
                m_FocusWavelengthOffsets.InterpolationMethod = eApproximationMethod.NearestNeighbor;
            else if (String.Compare(strTemp, "LINEAR") == 0)
                m_FocusWavelengthOffsets.InterpolationMethod = eApproximationMethod.Linear;
            else
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Unknown InterpolationMethod in " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.InterpolationMethod.ToString());
                return false;
            }

            if (GetAttributeValue(eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString(),
                                eFocusWavelengthOffsetsXmlAttributes.ExtrapolationMethod.ToString(),
                                ref strTemp) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.ExtrapolationMethod.ToString());
                return false;
            }

            // Same exact, case-sensitive NEAREST or LINEAR rule as the interpolation method; for
            // example, "Linear" is rejected and the method returns false.
            if (String.Compare(strTemp, "NEAREST") == 0)
                m_FocusWavelengthOffsets.ExtrapolationMethod = eApproximationMethod.NearestNeighbor;
            else if (String.Compare(strTemp, "LINEAR") == 0)
                m_FocusWavelengthOffsets.ExtrapolationMethod = eApproximationMethod.Linear;
            else
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Unknown ExtrapolationMethod in " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.ExtrapolationMethod.ToString());
                return false;
            }

            int iOffset = 0;
            // The count decides how many Offset elements are read next; zero or a negative count
            // fails below before any array is created.
            if (GetAttributeValue(eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString(),
                                eFocusWavelengthOffsetsXmlAttributes.iNumberOfOffsets.ToString(),
                                ref iOffset) == false)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.iNumberOfOffsets.ToString());
                return false;
            }

            if (iOffset < 1)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve " + eFocusWavelengthOffsetsXmlElements.FocusWavelengthOffsets.ToString()
                    + "->" + eFocusWavelengthOffsetsXmlAttributes.iNumberOfOffsets.ToString() + " iNumOfWaveLengthOffset = 0");
                return false;
            }

            // Both arrays are allocated to the count before the loop so each read can write
            // straight into element i by ref. Example: a count of 3 reads Offset1, Offset2 and
            // Offset3 into indexes 0, 1 and 2. If one of them is missing, the method returns false
            // with the arrays already replaced and only partly filled.
            m_FocusWavelengthOffsets.iNumberOfOffsets = iOffset;
            m_FocusWavelengthOffsets.WaveLengthOffsets.dOffsetArray = new double[iOffset];
            m_FocusWavelengthOffsets.WaveLengthOffsets.dWavelengthArray = new double[iOffset];
            for (int i = 0; i < iOffset; i++)
            {
                // Element names are numbered from 1, while array indexes start at 0.
                strTemp = eFocusWavelengthOffsetsXmlElements.Offset.ToString() + (i + 1).ToString();
                if (GetAttributeValue(strTemp, eFocusWavelengthOffsetsXmlAttributes.dWavelength.ToString(),
                                    ref m_FocusWavelengthOffsets.WaveLengthOffsets.dWavelengthArray[i]) == false)
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                        "Failed to retrieve " + strTemp + "->" + eFocusWavelengthOffsetsXmlAttributes.dWavelength.ToString());
                    return false;
                }

                if (GetAttributeValue(strTemp, eFocusWavelengthOffsetsXmlAttributes.dOffset.ToString(),
                                    ref m_FocusWavelengthOffsets.WaveLengthOffsets.dOffsetArray[i]) == false)
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR,
                        "Failed to retrieve " + strTemp + "->" + eFocusWavelengthOffsetsXmlAttributes.dOffset.ToString());
                    return false;
                }
            }

            // Monitor inputs
           
            int inputs = 0;
       
            // Unlike the offset count, a count of zero or less is accepted here: the loop then
            // reads no inputs, and only the Vacuum check below reports it.
            if (! GetAttributeValue("Monitor", "NumberOfInputs", ref inputs) )
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve # of monitoring inputs");
                return false;
            }

            // Set when any input's Name is exactly Vacuum, case included.
            bool vacBool = false;
            // look at inputs
            for (int i = 0; i < inputs; i++)
            {
                // Each input is built fully before it is added, so an input whose attributes fail
                // to read is never added to the list. Inputs added in earlier iterations stay in
                // the list.
                MonitorInput input = new MonitorInput();

                string s = "";

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Type", ref s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Type");
                    return false;
                }

                try
                {
                    // Enum.Parse is case-sensitive here and throws on text that names no member,
                    // which the catch turns into a logged failure. It also accepts numeric text,
                    // which it converts without checking that the number is a defined member.
                    input.Type = (MonitorInputType)Enum.Parse(typeof(MonitorInputType), s);
                }
                catch
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Invalid Input Type - " + s);
                    return false;
                }

                // put these in after checking type
                double d_s = 0;
                // The remaining attributes are read only after Type parses. s and d_s are reused
                // for every attribute, and each value is copied into the input before the next
                // read overwrites them.
                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Name", ref s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Name");
                    return false;
                }
                input.Name = s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Scale", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Scale");
                    return false;
                }
                input.Scale = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Offset", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Offset");
                    return false;
                }
                input.Offset = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Min", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Min");
                    return false;
                }
                input.Min = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "Max", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Max");
                    return false;
                }
                input.Max = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "WarningMin", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Warning Min");
                    return false;
                }
                input.WarningMin = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "WarningMax", ref d_s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input Warning Max");
                    return false;
                }
                input.WarningMax = d_s;

                if (! GetAttributeValue("Input" + (i + 1).ToString(), "NIPath", ref s) )
                {
                    Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to retrieve Input NI path");
                    return false;
                }
                input.NIPath = s;

                // Check -checking if all required initial Vacuum values are present
                if (input.Name == "Vacuum")
                    vacBool = true;

                // Save
                monitorInputs.Add(input);

            }

            // A missing Vacuum input is only logged: the method still returns true and loading
            // continues.
            if (! vacBool)
            {
                Logger.Log.AppendError(eAcqERROR.ACQ_CONFIG_FILE_READING_ERROR, "Failed to find Vacuum Input");
            }
            
            return true;
        }

        /// <summary>
        /// Returns the SystemID from the header read by ReadSystemParameters.
        /// </summary>
        public string GetSystemID()
        {
            return m_HeaderInfo.SystemID;
        }

        /// <summary>
        /// Compares the configured SystemID with the computer's name, ignoring case by lowering
        /// both. Example: SystemID MACHINE01 matches a computer named machine01. Only on a match is
        /// the current file copied over the last-good copy; a mismatch returns false and leaves
        /// that copy untouched. ReadSystemParameters must run first, since the SystemID comes from
        /// its header.
        /// </summary>
        public bool IsSystemIDMatch()
        {
            string strComputerName = SystemInformation.ComputerName;

            int iRetStatus = String.Compare(GetSystemID().ToLower(), strComputerName.ToLower());
            if (iRetStatus != 0)
                return false;

            // Save Configuration file as LastGoodOne file
            if (File.Exists(XML_FILE_PATH.strSystemXmlFile_LastGoodOne))
            {
                // A read-only destination would make the overwriting File.Copy fail, so its
                // attributes are reset to Normal first; an exception from the copy itself is not
                // caught here.
                File.SetAttributes(XML_FILE_PATH.strSystemXmlFile_LastGoodOne, System.IO.FileAttributes.Normal);
            }
            File.Copy(XML_FILE_PATH.strSystemXmlFile, XML_FILE_PATH.strSystemXmlFile_LastGoodOne, true);

            return true;
        }

        // Access Barcode Reader Port=============================================================================
        public bool GetBarcodeSerialPortSetting(ref BarcodeReaderSerialPortConfig ObjBarcodeReaderSerialPortConfig)
        {
            // Fills the caller's config from the Barcode_Reader element. Port name, baud rate and
            // data bits go straight into its fields by ref, while stop bits and parity are read as
            // a number and as text and mapped to the System.IO.Ports enums. On the first failure
            // the method logs and returns false, leaving fields read before it already set in the
            // caller's object.
            if (GetAttributeValue(eBarcode_Reader_XMLElements.Barcode_Reader.ToString(), eBarcode_Reader_XMLAttributes.SerialPortName.ToString(),
                                ref ObjBarcodeReaderSerialPortConfig.SerialPortName) == false)
            {
                Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.SerialPortName.ToString());
                return false;
            }

            if (GetAttributeValue(eBarcode_Reader_XMLElements.Barcode_Reader.ToString(), eBarcode_Reader_XMLAttributes.BaudRate.ToString(),
                                   ref ObjBarcodeReaderSerialPortConfig.iBaudRate) == false)
            {
                Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.BaudRate.ToString());
                return false;
            }

            if (GetAttributeValue(eBarcode_Reader_XMLElements.Barcode_Reader.ToString(), eBarcode_Reader_XMLAttributes.DataBits.ToString(),
                                ref ObjBarcodeReaderSerialPortConfig.iDataBits ) == false)
            {
                Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.DataBits.ToString());
                return false;
            }

            int iStopBits = -1;
            if (GetAttributeValue(eBarcode_Reader_XMLElements.Barcode_Reader.ToString(), eBarcode_Reader_XMLAttributes.StopBits.ToString(),
                                ref iStopBits) == false)
            {
                Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.StopBits.ToString());
                return false;
            }
            // The stop-bit number is matched against the StopBits enum values. Example: 2 gives
            // StopBits.Two, while 3 falls to the default branch, is logged as incorrect and
            // returns false.
            switch (iStopBits)
            {
                case ((int)StopBits.None):                  //Enum StopBits value 0
                    ObjBarcodeReaderSerialPortConfig.StopBits = StopBits.None;
                    break;
                case ((int)StopBits.One):                   //Enum StopBits value 1
                    ObjBarcodeReaderSerialPortConfig.StopBits = StopBits.One;
                    break;
                case 15:                                    //1.5 stop bits written as 15
                    ObjBarcodeReaderSerialPortConfig.StopBits = StopBits.OnePointFive;
                    break;
                case ((int)StopBits.Two):                   //Enum StopBits value 2
                    ObjBarcodeReaderSerialPortConfig.StopBits = StopBits.Two;
                    break;
                default:
                    Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Incorrect Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.StopBits.ToString() + "= " + iStopBits.ToString() + " bits.");
                    return false;
            }

            // Check Parity
            string strTemp = "";
            if (GetAttributeValue(eBarcode_Reader_XMLElements.Barcode_Reader.ToString(), eBarcode_Reader_XMLAttributes.Parity.ToString(),
                                ref strTemp) == false)
            {
                Logger.Log.AppendError(eAcqERROR.BARCODE_CONFIG_FILE_READING_ERROR,
                    "Failed to retrieve Barcode Reader Configuratin: " + eBarcode_Reader_XMLElements.Barcode_Reader.ToString()
                    + "->" + eBarcode_Reader_XMLAttributes.Parity.ToString());
                return false;
            }

            // The parity text must match the enum name exactly, case included. Text matching none
            // of the five names is not reported: Parity keeps whatever value the caller's object
            // already had, and the method returns true.
            if (String.Compare(strTemp, "None") == 0)
                ObjBarcodeReaderSerialPortConfig.Parity = Parity.None;
            else if (String.Compare(strTemp, "Even") == 0)
                ObjBarcodeReaderSerialPortConfig.Parity = Parity.Even;
            else if (String.Compare(strTemp, "Odd") == 0)
                ObjBarcodeReaderSerialPortConfig.Parity = Parity.Odd;
            else if (String.Compare(strTemp, "Mark") == 0)
                ObjBarcodeReaderSerialPortConfig.Parity = Parity.Mark;
            else if (String.Compare(strTemp, "Space") == 0)
                ObjBarcodeReaderSerialPortConfig.Parity = Parity.Space;
            return true;
        }

        //Private member======================================================
        private static object syncLock = new object();
        /// <summary>
        /// Held as object and cast back in GetSingleton; it is the only instance GetSingleton hands
        /// out until ReleaseSingleton clears it.
        /// </summary>
        private static object instance = null;

        /// <summary>
        /// System wide 'A-B' or 'B-A' order of the SNP calls.
        /// </summary>
        private static bool bCallOrderSwitched = false;
        /// <summary>
        /// A static flag shared by all code through this property; it is not read from the XML and
        /// keeps its value across ReleaseSingleton.
        /// </summary>
        public static bool IsCallOrderSwitched
        {
            get { return bCallOrderSwitched; }
            set { bCallOrderSwitched = value; }
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists, and
        /// the second test inside the lock stops two threads that both saw null from each creating
        /// one. The constructor runs inside the lock, so its folder setup happens once per
        /// instance.
        /// </summary>
        public static SystemConfigManager GetSingleton()
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                        instance = new SystemConfigManager();
                }
            }

            return (instance as SystemConfigManager);
        }

        /// <summary>
        /// Clears the shared instance so the next GetSingleton builds a new one. The static log
        /// controls are also null after this, so their getters return null.
        /// </summary>
        public static void ReleaseSingleton()
        {
            // Takes the same lock as GetSingleton, so a release cannot interleave with creation.
            // Callers holding the old instance keep using it; only later GetSingleton calls get a
            // new one, which must run ReadSystemParameters again.
            lock (syncLock)
            {
                instance = null;
                m_SystemLogControl = null;
                m_ErrorLogControl = null;
            }
        }

    }
}
