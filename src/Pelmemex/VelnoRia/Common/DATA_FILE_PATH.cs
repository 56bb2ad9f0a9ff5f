/*
 * Holds the application's data paths as shared static state: the project folder for a chip run,
 * the application and program folders, and the default directories and report template files under
 * ApplicationData. InitAppDirectories sets the program folder from the entry assembly's location
 * and the application folder from that folder's parent. Every default-directory and template
 * getter rebuilds its result from ApplicationFolderPath on each call, so while that value is still
 * empty their results begin with a bare separator. CreateUserDefinedProjectFolders creates folders
 * on disk and sets the project, calibration and image paths that the read-only properties and
 * ChipRunFileName return afterwards.
 */
using System;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Every field and property is static, so all callers in the process share one set of values.
    /// </summary>
    public class DATA_FILE_PATH
    {
        #region Default report template names
        /// <summary>
        /// Bare file names. The template getters below place each one inside the HtmlReports
        /// folder.
        /// </summary>
        private static readonly string m_szChipPreparationReportTemplate = "ChipPrepReportTemplate.htm";
        private static readonly string m_szInstallPCRTestReportTemplate = "InstallPCRTestReportTemplate.htm";
        private static readonly string m_szDAChipRunReportTemplate = "DAChipRunReportTemplate.htm";
        private static readonly string m_szDAChipPreparationReportTemplate = "DAChipPrepReportTemplate.htm";
        private static readonly string m_szChipPreparationReportCss = "ChipPrepReportTemplate.css";
        private static readonly string m_szGenoTypingChipRunReportTemplate = "GenoTypingChipRunReportTemplate.htm";
        private static readonly string m_szChipPreparationGenoTypingReportTemplate = "ChipPrepGenoTypingReportTemplate.htm";
        private static readonly string m_szInstallMeltingCurveTestReportTemplate = "InstallMeltingCurveTestReportTemplate.htm";
        private static readonly string m_szChipPreparationMeltingCurveReportTemplate = "ChipPrepMeltingCurveReportTemplate.htm";
        #endregion
        #region Default Directories for samle-reagent plate
        /// <summary>
        /// Relative to the application folder and built with DirectorySeparatorChar, so the same
        /// code joins paths correctly on each platform. The getters prefix ApplicationFolderPath
        /// and one more separator.
        /// </summary>
        private static readonly string m_HtmlReportDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "HtmlReports";
        private static readonly string m_ChipDefinitionDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "ChipDefinitions";
        private static readonly string m_SamplePlateDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "SamplePlate";
        private static readonly string m_ReagentPlateDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "ReagentPlate";
        private static readonly string m_PlateMappingDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "PlateMapping";
        private static readonly string m_GenotypeLabelDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "GenotypeLabel";
        private static readonly string m_MeltingCurveAnalysisDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "MeltingCurveAnalysis";
        private static readonly string m_ProtocolDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "Protocols";
        private static readonly string m_ColorLookupTableDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "ColorLookupTable";
        private static readonly string m_ApplicationTemplateDirectory = "ApplicationData" + Path.DirectorySeparatorChar + "ApplicationTemplates";
        /// <summary>
        /// Unlike the fields above, it has no ApplicationData prefix, so AnalysisConfigDirectory
        /// lies directly under the application folder.
        /// </summary>
        private const string m_AnalysisConfigDirectory = "AnalysisConfig";

        #endregion
        private static readonly string PREP_PREPORT_TEMPLATE = m_HtmlReportDirectory + m_szChipPreparationReportTemplate;
        private static readonly string PREP_PREPORT_CSS = m_HtmlReportDirectory + m_szChipPreparationReportCss;
        
        //Though this property is just used for chip run, always store image data need the animation file path
        //and even when doing chip prep.
        private static string m_strApplicationFolderPath = "";
        /// <summary>
        /// Filled by InitAppDirectories or through this setter. The directory and template getters
        /// read it on every call, so changing it moves all of their results at once.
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
        /// Both subfolder names end in a separator, so appending them to the project path gives
        /// paths that already end in one, ready for file names.
        /// </summary>
        private static string m_strDefaultCalibrationDataSubFolder = "Cals" + Path.DirectorySeparatorChar;
        private static string m_strDefaultImageDataPathSubFolder = "Data" + Path.DirectorySeparatorChar;
        private static string m_strChipRunFileName = "ChipRun.bml";
        /// <summary>
        /// These stay empty until CreateUserDefinedProjectFolders runs. The calibration and image
        /// paths stay empty unless that call passes CreateCalDataFolders as true.
        /// </summary>
        private static string m_strCalibrationDataPath = "";
        private static string m_strImageDataPath     = "";
        private static string m_strProjectPath       = "";
        private static int    m_iNumOfImageFiles     = 0;
        private static string m_strImageDataInfo     = "";
        public static string ChipRunFileName
        {
            get
            {
                // The project path already ends in a separator, so plain concatenation gives, for
                // example, D:\Runs\Exp1\ChipRun.bml. Before any project is set, this returns just
                // ChipRun.bml.
                return(m_strProjectPath + m_strChipRunFileName);
            }
        }
        public static string ChipRunFileNameWithoutPath
        {
            get
            {
                return (m_strChipRunFileName);
            }
        }
        public static string CalibrationDataPath
        {
            get
            {
                return (m_strCalibrationDataPath);
            }
        }
        public static string ImageDataPath
        {
            get
            {
                return (m_strImageDataPath);
            }
        }
        public static string ProjectPath
        {
            get
            {
                return (m_strProjectPath);
            }
        }
        public static int NumOfImageFiles
        {
            get
            {
                return (m_iNumOfImageFiles);
            }
            set
            {
                m_iNumOfImageFiles = value;
            }
        }
        public static void ClearImageDataInfo()
        {
            m_strImageDataInfo = "";
        }
        /// <summary>
        /// Returns false at the first directory that cannot be created. Fields assigned before that
        /// point keep their new values. For example, a failure creating the Data folder leaves
        /// ProjectPath and CalibrationDataPath already updated, while ImageDataPath already holds
        /// its new value too.
        /// </summary>
        public static bool CreateUserDefinedProjectFolders(string strUserDefinedProjectPath, bool CreateCalDataFolders)
        {
            //---------------- if designated path doesn't exist, create folders first
            if (!Directory.Exists(strUserDefinedProjectPath)) 
            {
                // Directory.CreateDirectory also creates any missing parent folders. Any
                // exception, such as an invalid path or denied access, becomes a false result
                // rather than being passed on.
                try 
                {
                    Directory.CreateDirectory(strUserDefinedProjectPath);
                }
                catch (System.Exception)
                {
                    return (false);
                }
            }
            //------------ set project path -------------
            
            if (!strUserDefinedProjectPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // Adds a trailing separator so subfolder names and ChipRun.bml can be appended
                // directly. Example: D:\Runs\Exp1 becomes D:\Runs\Exp1\, while D:\Runs\Exp1\ is
                // kept as given.
                m_strProjectPath = strUserDefinedProjectPath +  Path.DirectorySeparatorChar;
            }
            else
            {
                m_strProjectPath = strUserDefinedProjectPath; 
            }

            //------------- create default sub folders -------------
            if (CreateCalDataFolders)
            {
                // Example: D:\Runs\Exp1\ plus Cals\ gives D:\Runs\Exp1\Cals\. If the folder
                // already exists, CreateDirectory does nothing and reports no error.
                m_strCalibrationDataPath = m_strProjectPath + m_strDefaultCalibrationDataSubFolder;
                try
                {
                    Directory.CreateDirectory(m_strCalibrationDataPath);
                }
                catch(System.Exception)
                {
                    return (false);
                }


                // Reached only when the calibration folder was created, because that failure
                // returns early. Example: D:\Runs\Exp1\Data\.
                m_strImageDataPath = m_strProjectPath + m_strDefaultImageDataPathSubFolder;
                try
                {
                    Directory.CreateDirectory(m_strImageDataPath);
                }
                catch (System.Exception)
                {
                    return (false);
                }
            }
            
            return (true);
        }

        /// <summary>
        /// Performs the same steps as XML_FILE_PATH.InitAppDirectories but fills this class's own
        /// fields. The two classes keep separate copies, so setting one leaves the other unchanged.
        /// </summary>
        public static void InitAppDirectories()
        {
            // Set application file path

            // Get the entry method invoked for this program.  
            // It is main() method
            // Get the execution assembly
            // Get the file path
            string thisAssemblyPath = Assembly.GetEntryAssembly().Location;

            // The program folder is the folder holding the entry assembly. For example,
            // D:\Apps\VelnoRia\bin\Main.exe gives D:\Apps\VelnoRia\bin.
            m_strApplicationProgramFolderPath = Directory.GetParent(thisAssemblyPath).FullName;

            // The parent of the program folder becomes the application folder, D:\Apps\VelnoRia in
            // the example above, with no trailing separator. That is why the getters add a
            // separator before each relative directory.
            DirectoryInfo curDirInfo = Directory.GetParent(m_strApplicationProgramFolderPath);
            m_strApplicationFolderPath = curDirInfo.FullName;
        }

        /// <summary>
        /// Example: with C:\VelnoRia this gives C:\VelnoRia\ApplicationData\SamplePlate, with no
        /// trailing backslash.
        /// </summary>
        public static string DefaultSamplePlateDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_SamplePlateDirectory);
            }
        }

        public static string DefaultReagentPlateDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ReagentPlateDirectory);
            }
        }

        public static string DefaultPlateMappingDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_PlateMappingDirectory);
            }
        }
        public static string DefaultGenoTypeLabelDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_GenotypeLabelDirectory);
            }
        }

        public static string DefaultMeltingCurveAnalysisDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_MeltingCurveAnalysisDirectory);
            }
        }

        /// <summary>
        /// Resolves to the same SamplePlate folder as DefaultSamplePlateDirectory, so sample plates
        /// and sample mappings share one directory.
        /// </summary>
        public static string DefaultSampleMappingDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_SamplePlateDirectory);
            }
        }

        /// <summary>
        /// Resolves to the same ReagentPlate folder as DefaultReagentPlateDirectory.
        /// </summary>
        public static string DefaultReagentMappingDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ReagentPlateDirectory);
            }
        }

        public static string DefaultProtocolDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ProtocolDirectory);
            }
        }

        public static string ChipDefinitionDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ChipDefinitionDirectory);
            }
        }

        /// <summary>
        /// Uses the const directly, so the result is, for example, C:\VelnoRia\AnalysisConfig,
        /// outside ApplicationData.
        /// </summary>
        public static string AnalysisConfigDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_AnalysisConfigDirectory);
            }
        }

        public static string DefaultColorLookupTableDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ColorLookupTableDirectory);
            }
        }

        /// <summary>
        /// This folder holds every template and stylesheet returned in the region below.
        /// </summary>
        public static string DefaultReportTemplateDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory);
            }
        }
       
        public static string DefaultApplicationTemplateDirectory
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_ApplicationTemplateDirectory);
            }
        }

        #region Report Template Path
        /// <summary>
        /// Example: C:\VelnoRia\ApplicationData\HtmlReports\ChipPrepReportTemplate.htm.
        /// </summary>
        public static string DefaultReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szChipPreparationReportTemplate);
            }
        }

        public static string DefaultGenoTypingReportTemplate
        {
            get
            {
                // Example:
                // C:\VelnoRia\ApplicationData\HtmlReports\ChipPrepGenoTypingReportTemplate.htm.
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szChipPreparationGenoTypingReportTemplate);
            }
        }

        public static string DefaultMeltingCurveReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szChipPreparationGenoTypingReportTemplate);
            }
        }

        public static string DefaultInstallPCRTestReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szInstallPCRTestReportTemplate);
            }
        }

        public static string GenoTypingChipRunReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szGenoTypingChipRunReportTemplate);
            }
        }

        public static string MeltingCurveTestReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szInstallMeltingCurveTestReportTemplate);
            }
        }


        public static string DAChipRunReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szDAChipRunReportTemplate);
            }
        }

        public static string DAChipPreparationReportTemplate
        {
            get
            {
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szDAChipPreparationReportTemplate);
            }
        }

        public static string DefaultReportTemplateCss
        {
            get
            {
                // The stylesheet sits beside the HTML templates in the same HtmlReports folder.
                return (ApplicationFolderPath + Path.DirectorySeparatorChar + m_HtmlReportDirectory + Path.DirectorySeparatorChar + m_szChipPreparationReportCss);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing of its own, since every member is static and reached through the type name.
        /// </summary>
        public DATA_FILE_PATH()
        {}

        /// <summary>
        /// Starts with .. and is never combined with ApplicationFolderPath, so it resolves against
        /// the process's current working directory rather than the application folder.
        /// </summary>
        private static string strDataPrefixPath = ".." + Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar;

        /// <summary>
        /// Static field initializers run in the order they appear in the source, so these read
        /// strDataPrefixPath after it is set. Example on Windows: ..\Data\Image.raw.
        /// </summary>
        public static string DataFileName = strDataPrefixPath + "Image.raw"; //image file name
        public static string DataFilePath = strDataPrefixPath; //image file path
    }
}
