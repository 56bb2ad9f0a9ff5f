/*
 * Builds absolute paths to the application's configuration XML files, its application data,
 * protocol and chip definition folders, and its log folder. Each getter joins
 * ApplicationFolderPath with a fixed relative folder and file name on every call, so the results
 * are rooted only after InitAppDirectories or the setter has run; before that they begin with a
 * bare separator. The per-machine system file name and the thermal calibration file name come from
 * a registry value read through RegistryAccess. When that value is missing, these getters write
 * the computer name into it. This class keeps its own application folder fields, separate from
 * those in DATA_FILE_PATH.
 */
using System.Reflection;
using System.Resources;
using System.IO;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    public class XML_FILE_PATH
    {
        /// <summary>
        /// Does nothing of its own, since every member is static.
        /// </summary>
        public XML_FILE_PATH()
        {
        }

        /// <summary>
        /// Public fields that are not readonly, so any code can reassign them and change the value
        /// for every caller.
        /// </summary>
        public static string strSystemXmlRoot = "SysConfig_XML"; //always use this value
        public static string strAppDataRoot = "AppData_XML"; //always use this value
        public static string strProtocolXmlRoot = "Protocol_XML";
        /// <summary>
        /// Each relative part begins and ends with a separator, so it fits between
        /// ApplicationFolderPath, which has no trailing separator, and a file name. Example:
        /// C:\VelnoRia + \ApplicationData\General\ + AppData.XML.
        /// </summary>
        private static string strAppDataPath = Path.DirectorySeparatorChar + "ApplicationData" + Path.DirectorySeparatorChar + "General" + Path.DirectorySeparatorChar;
        private static string strProtocolsPath = Path.DirectorySeparatorChar + "ApplicationData" + Path.DirectorySeparatorChar + "Protocols" + Path.DirectorySeparatorChar;
        private static string strChipDefinitionsPath = Path.DirectorySeparatorChar + "ApplicationData" + Path.DirectorySeparatorChar + "ChipDefinitions" + Path.DirectorySeparatorChar;
        private static string strLogPrefixPath = Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Base folder for most files below, reached through ConfigPrefixPath.
        /// </summary>
        private static string strConfigPrefixPath = Path.DirectorySeparatorChar + "SystemConfig" + Path.DirectorySeparatorChar;

        public static string strSystemXmlFile
        {
            get
            {
                // Reading this getter can write the registry. When the SysConfig value is missing,
                // the value is created from the computer name. Example: a computer named LAB01
                // with the application folder C:\VelnoRia gives C:\VelnoRia\SystemConfig\LAB01.xml.
                string sysConfigName = System.Windows.Forms.SystemInformation.ComputerName;
                //if successfully get the "SysConfig"  key value, return "<sysconfigKeyvalue>.xml"
                if (RegistryAccess.GetLocalMachineValue(RegistryAccess.SystemConfigFileName, out sysConfigName))
                {
                    // The out argument replaces the computer name assigned above, so a registry
                    // value that is found decides the file name.
                    return (ConfigPrefixPath + sysConfigName + ".xml");
                }
                else //otherwise initiate this key with the computer name. 
                {
                    //Use the computer name as value and return "<computer name>.xml"
                    RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, System.Windows.Forms.SystemInformation.ComputerName);
                    // The returned name uses the computer name directly, whatever the outcome of
                    // the registry write above.
                    return (ConfigPrefixPath + System.Windows.Forms.SystemInformation.ComputerName + ".xml");
                }
            }
        }

        public static string strSystemTCCalFile
        {
            get
            {
                // Reads the same SysConfig registry value as strSystemXmlFile, so both files share
                // one base name, for example LAB01.xml and LAB01_TCCalibration.xml.
                string TCConfigName = System.Windows.Forms.SystemInformation.ComputerName;
                //if successfully get the "SysConfig"  key value, return "<sysconfigKeyvalue>_TCCalibration.xml"
                if (RegistryAccess.GetLocalMachineValue(RegistryAccess.SystemConfigFileName, out TCConfigName))
                {
                    return (ConfigPrefixPath + TCConfigName + "_TCCalibration.xml");
                }
                else //otherwise initiate this key with the computer name. 
                {
                    //Use the computer name as value and return "<computer name>_TCCalibration.xml"
                    RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, System.Windows.Forms.SystemInformation.ComputerName);

                    return (ConfigPrefixPath + System.Windows.Forms.SystemInformation.ComputerName + "_TCCalibration.xml");
                }
            }
        }


        public static string strFixedSystemXmlFile
        {
            get
            {
                // A fixed name that does not depend on the registry, unlike strSystemXmlFile.
                return (ConfigPrefixPath + "sysconfig.xml");
            }
        }


        public static string strLogConfigXmlfile
        {
            get
            {
                return (ConfigPrefixPath + "logconfig.xml");
            }
        }

        public static string strSystemXmlFile_LastGoodOne
        {
            get
            {
                return (ConfigPrefixPath + "SysConfig_LastGoodOne.xml");
            }
        }

        public static string strThermoCompensationModels
        {
            get
            {
                return (ConfigPrefixPath + "ThermoCompensationModels.xml");
            }
        }

        public static string strSystemUserRegistryFile
        {
            get
            {
                return (ConfigPrefixPath + "UserRegistry.reg");
            }
        }

        public static string strAppDataXmlfile
        {
            get
            {
                // AppDataPath already ends in a separator, giving for example
                // C:\VelnoRia\ApplicationData\General\AppData.XML.
                return (AppDataPath + "AppData.XML");
            }
        }
        public static string strGenotypingDefaultLabelSetupfile
        {
            get
            {
                return (AppDataPath + "GenotypingDefaultLabelSetup.glb");
            }
        }

        public static string Foo1XmlFile
        {
            get
            {
                return (ConfigPrefixPath + "StatemachineFoo1.xml");
            }
        }

        public static string Foo2XmlFile
        {
            get
            {
                return (ConfigPrefixPath + "StatemachineFoo2.xml");
            }
        }


        public static string HeaderFile
        {
            get
            {
                return (ConfigPrefixPath + "Header.xml");
            }
        }

        public static string ProtocolParserXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "Protocol Gene Expression Example.xml");
            }
        }

        public static string RunProtocolManagerXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "RunProtocolManager.xml");
            }
        }

        public static string ThermoProtocolModelTemplatesXmlFile
        {
            get
            {
                // Built from the Protocols folder, not SystemConfig like the neighbouring
                // configuration files.
                return (ProtocolsPath + "ThermoProtocolModel.xml");
            }
        }

        //Light source control XML
        public static string LightSourceXmlFile
        {
            get
            {
                // Each control file getter from here on follows the same pattern: the SystemConfig
                // folder plus a fixed file name.
                return (ConfigPrefixPath + "ControlLightSource.xml");
            }
        }

        //Thermal cycler control XML
        public static string ThermoCyclerXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlThermoCycler.xml");
            }
        }

        //Thermal cycler temperature monitor XML
        public static string ThermoCyclerTemperatureMonitorXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlThermoCyclerTemperatureMonitor.xml");
            }
        }

        //Barcode reader control XML
        public static string BarcodeXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlBarcode.xml");
            }
        }

        //ZStage control XML
        public static string ZStageXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlZStage.xml");
            }
        }

        //Gripper control XML
        public static string GripperXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlGripper.xml");
            }
        }

        //Transfer control XML
        public static string TransferXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlTransfer.xml");
            }
        }

        //Emission filter control XML
        public static string EmissionFilterXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlEmissionFilter.xml");
            }
        }

        //Emission shutter control XML
        public static string EmissionShutterXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlEmissionShutter.xml");

            }
        }

        //Excitation filter control XML
        public static string ExcitationFilterXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlExcitationFilter.xml");
            }
        }

        //Excitatin shutter control XML
        public static string ExcitationShutterXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlExcitationShutter.xml");
            }
        }

        //Vacuum chuck control XML
        public static string VacuumChuckXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlVacuumChuck.xml");
            }
        }

        //Image capture control XML
        public static string ImageCaptureXmlFile
        {
            get
            {
                return (ConfigPrefixPath + "ControlImageCapture.xml");
            }
        }

        public static string OasisFifthAxisRampFile
        {
            get
            {
                return ConfigPrefixPath + "OasisRampT.xml";
            }
        }


        public static string LogFilePathName
        {
            get
            {
                
                // Returns the Log folder itself, ending in a separator, for example
                // C:\VelnoRia\Log\, rather than a file name.
                return LogPrefixPath  ;
            }

        }

        #region Project path
        /// <summary>
        /// These joins are recomputed on every call, so a later change to ApplicationFolderPath
        /// takes effect at once in every path.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                return ApplicationFolderPath + strAppDataPath;
            }
        }

        public static string ProtocolsPath
        {
            get
            {
                return ApplicationFolderPath + strProtocolsPath;
            }
        }

        public static string ChipDefinitionsPath
        {
            get
            {
                return ApplicationFolderPath + strChipDefinitionsPath;
            }
        }

        public static string LogPrefixPath
        {
            get
            {
                return ApplicationFolderPath + strLogPrefixPath;
            }
        }

        public static string ConfigPrefixPath
        {
            get
            {
                return ApplicationFolderPath + strConfigPrefixPath;
            }
        }

        public static string ChipDefinitionPath
        {
            get
            {
                // Produces exactly the same path as ChipDefinitionsPath.
                return ApplicationFolderPath + strChipDefinitionsPath;
            }
        }

        private static string m_strApplicationFolderPath = "";
        /// <summary>
        /// Separate from DATA_FILE_PATH.ApplicationFolderPath. Setting one does not change the
        /// other.
        /// </summary>
        public static string ApplicationFolderPath
        {
            get
            {
                return (m_strApplicationFolderPath);
            }
            set
            {
                m_strApplicationFolderPath = value;
            }
        }

        public static string ChipDefinitionXmlRoot = "ChipDefinition_XML";

        private static string m_strApplicationProgramFolderPath = "";
        public static string ApplicationProgramFolderPath
        {
            get
            {
                return (m_strApplicationProgramFolderPath);
            }
            set
            {
                m_strApplicationProgramFolderPath = value;
            }
        }

        /// <summary>
        /// Must run before any getter here can return an absolute path. The location used is that
        /// of the executable that started the process, not of this library.
        /// </summary>
        public static void InitAppDirectories()
        {
            // Set application file path

            // Get the entry method invoked for this program.  
            // It is main() method
            // Get the execution assembly
            // Get the file path
            string thisAssemblyPath = Assembly.GetEntryAssembly().Location;

            // Example: C:\VelnoRia\bin\App.exe gives the program folder C:\VelnoRia\bin.
            m_strApplicationProgramFolderPath = Directory.GetParent(thisAssemblyPath).FullName;

            // The application folder is the parent of the program folder, C:\VelnoRia in the
            // example above, and it has no trailing backslash.
            DirectoryInfo curDirInfo = Directory.GetParent(m_strApplicationProgramFolderPath);
            m_strApplicationFolderPath = curDirInfo.FullName;
        }
        #endregion
    }
}
