/*
 * Loads scanner settings from the system XML configuration into Scanner objects.
 * RetrieveScannerList chooses the config file path, parses it and reads the scanner count from the
 * Scanners element. It then calls RetrieveScannerInfor for each element named Scanner1, Scanner2
 * and so on. RetrieveScannerInfor reads one attribute at a time, in a fixed order, straight into
 * the new object's fields, and logs and returns false at the first attribute it cannot read. Enum
 * member names are used as the XML element and attribute names, and the three override properties
 * expose values filled during that load.
 */
using System;
using System.Drawing;
using System.Collections;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public class Scanner:CameraBase
    {
        /// <summary>
        /// Describes where the Scanner Configuration will be retrieve from.
        /// </summary>
        [Serializable]
        public enum eScanner_XMLElements
        {
            /// <summary>
            /// Each member's ToString() text is the element name looked up, so renaming a member
            /// changes which element is read. Scanner and AmplifierParams get a 1-based number
            /// appended.
            /// </summary>
            Scanner,
            Scanners,
            AmplifierParams
        }

        /// <summary>
        /// The attributes that used to save/restore the Scanner configuration data to/from a XML file.
        /// </summary>
        [Serializable]
        public enum eScanner_XMLAttributes
        {
            /// <summary>
            /// Member names are the attribute names as they appear in the XML file, so renaming one
            /// changes which attribute is looked up.
            /// </summary>
            ManufactureName,
            ModelName,
            SerialNo,
            CCDReadyTemerature,
            CCDReadyTemeratureTolerance,
            PixelResolutionX,
            PixelResolutionY,
            PixelResolutionUnit,
            ElementSizeInBytes,
            BitsPerColorPlane,
            ColorFormat,
            Size_X,
            Size_Y,
            ActiveAreaPoint0_X,
            ActiveAreaPoint0_Y,
            ActiveAreaWidth,
            ActiveAreaHeight,
            ImageRotationRelatedToChipDefinition,
            NumberOfXAmplifier,
            NumberOfYAmplifier,
            iAmplifierXIndex,
            iAmplifierYIndex,
            dOffset,
            dGain,
            NumberOfScanners,
            TopLeftOfROI_X,
            TopLeftOfROI_Y,          //the top-left of the ROI to be moved to the Active Area left up corner before image scanning
            ImageFileExtension,
            OutputScanAttributeFile,
            ScanAttributeFileExtension
        }

        /// <summary>
        /// specifies the top-left position of image to be scanned.
        /// Different chip generation, will have different values if mechenical barriers are created
        /// for plate alignment chip in the stage initialization step.
        /// Such product running setting dosen't go with ManualRunSetting.
        /// </summary>
        private PointF m_TopLeftOfROI = new PointF();
        /// <summary>
        /// PointF is a struct, so this getter returns a copy and a single coordinate cannot be set
        /// through the property. Code that sets one coordinate writes m_TopLeftOfROI directly, as
        /// RetrieveScannerInfor does.
        /// </summary>
        public override PointF TopLeftOfROI { get { return m_TopLeftOfROI; } set { m_TopLeftOfROI = value; } }

        /// <summary>
        /// Backed by m_ImageFileExtension, which RetrieveScannerInfor fills from the
        /// ImageFileExtension attribute.
        /// </summary>
        public override string ImageFileExtension
        {
            get
            {
                return m_ImageFileExtension;
            }
            set
            {
                m_ImageFileExtension = value;
            }
        }
        /// <summary>
        /// Backed by m_OutputScanAttributeFile, which is read from the OutputScanAttributeFile
        /// attribute during loading.
        /// </summary>
        public override bool OutputScanAttributeFile
        {
            get
            {
                return m_OutputScanAttributeFile;
            }
            set
            {
                m_OutputScanAttributeFile = value;
            }
        }
        /// <summary>
        /// Backed by m_ScanAttributeFileExtension, which is read from the
        /// ScanAttributeFileExtension attribute during loading.
        /// </summary>
        public override string ScanAttributeFileExtension
        {
            get
            {
                return m_ScanAttributeFileExtension;
            }
            set
            {
                m_ScanAttributeFileExtension = value;
            }
        }

        /// <summary>
        /// The parser fills these fields through ref arguments, and C# cannot pass a property by
        /// ref; that is why they are plain fields.
        /// </summary>
        string m_ImageFileExtension;
        bool m_OutputScanAttributeFile;
        string m_ScanAttributeFileExtension;

       /// <summary>
        /// Retrieve the Camera configuration from the XML file.
        /// </summary>
        /// <returns></returns>
        public static ArrayList RetrieveScannerList()
        {
            // Returns null when the file cannot be parsed or the scanner count cannot be read.
            // Otherwise it returns a list holding only the scanners that were read in full; a
            // count of 0 gives an empty list, not null.
            CXMLParser XmlParser = new CXMLParser();
            bool bReturn;
            // Only the first character of the root of strAppDataXmlfile is tested. A letter means
            // a drive root such as C:\, and strFixedSystemXmlFile is then passed to the parser as
            // it stands.
            string strDrive = Path.GetPathRoot(XML_FILE_PATH.strAppDataXmlfile);
            Regex reg = new Regex("[a-zA-Z]");
            if (reg.IsMatch(strDrive[0].ToString()))
            {
                bReturn = XmlParser.ParseXMLFile(XML_FILE_PATH.strFixedSystemXmlFile, XML_FILE_PATH.strSystemXmlRoot);
            }
            else
            {
                // Otherwise the file is resolved against the folder one level above the entry
                // assembly's folder. For an executable in ...\App\bin, the path becomes ...\App\
                // followed by strFixedSystemXmlFile.
                string fileName = Assembly.GetEntryAssembly().Location;
                string binFolder = Path.GetDirectoryName(fileName);
                string appFolder = Path.GetDirectoryName(binFolder);
                string configPath = (appFolder + "\\" + XML_FILE_PATH.strFixedSystemXmlFile);
                bReturn = XmlParser.ParseXMLFile(configPath, XML_FILE_PATH.strSystemXmlRoot);
            }
            // On a parse failure, this method returns null without calling ErrorLog itself.
            if (!bReturn)
            {
                return null;
            }
            ArrayList scannerList = new ArrayList();

            int iScannerNum = 0;//default value is 0;
            // The count comes from the NumberOfScanners attribute of the Scanners element. Without
            // it, nothing else is read and null is returned after logging.
            if (!XmlParser.GetAttributeValue(eScanner_XMLElements.Scanners.ToString(), eScanner_XMLAttributes.NumberOfScanners.ToString(), ref iScannerNum))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + eScanner_XMLElements.Scanners.ToString() + "->" + eScanner_XMLAttributes.NumberOfScanners.ToString());
                return null;
            }


            // A scanner whose entry fails is dropped and the loop continues. The list can
            // therefore be shorter than iScannerNum, and list positions need not match node
            // numbers: with a count of 3 and an incomplete Scanner2, the list holds Scanner1 and
            // Scanner3 at indexes 0 and 1.
            for (int i = 0; i < iScannerNum; i++)
            {
                string strNodeName;
                // Node names are 1-based: i = 0 reads Scanner1.
                strNodeName = eScanner_XMLElements.Scanner.ToString() + (i + 1).ToString();

                // Each node gets a fresh object, so a partly filled one from a failed read is
                // never added to the list.
                Scanner objScanner = new Scanner();
                if (RetrieveScannerInfor(XmlParser, strNodeName, objScanner) == true)
                    scannerList.Add(objScanner);
            }
            return scannerList;
        }

        /// <summary>
        /// Reads run in this order: name, model and serial strings, active area, sensor size, pixel
        /// resolution and unit, element size, bits per plane, color format, rotation, amplifier
        /// counts and parameter sets, ROI corner, and output file settings. objScanner is written
        /// as the reads proceed, so on a false return it holds everything read before the failing
        /// attribute.
        /// </summary>
        private static bool RetrieveScannerInfor(CXMLParser XmlParser, string ScannerNodeName, Scanner objScanner)
        {
            // Each failure message ends with node->attribute, naming the exact element and
            // attribute that could not be read.
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ManufactureName.ToString(), ref objScanner.m_ManufactureName))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ManufactureName.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ModelName.ToString(), ref objScanner.m_ModelName))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ModelName.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.SerialNo.ToString(), ref objScanner.m_SerialNo))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.SerialNo.ToString());
                return false;
            }

            // The four values are staged in locals because Rectangle is built from all of them at
            // once. x and y are reused below for Size_X and Size_Y.
            int x = 0;            
            int y = 0;
            int width= 0;
            int height = 0;

            if(!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ActiveAreaPoint0_X.ToString(), ref x))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ActiveAreaPoint0_X.ToString());
                return false;
            }
            if(!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ActiveAreaPoint0_Y.ToString(), ref y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ActiveAreaPoint0_Y.ToString());
                return false;
            }
            
            if(!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ActiveAreaWidth.ToString(), ref width))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ActiveAreaWidth.ToString());
                return false;
            }

            if(!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ActiveAreaHeight.ToString(), ref height))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ActiveAreaHeight.ToString());
                return false;
            }

            // The rectangle is assigned only after all four reads succeed, so an early return
            // leaves m_ActiveArea unchanged.
            objScanner.m_ActiveArea= new Rectangle(x,y,width,height);

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.Size_X.ToString(), ref x))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.Size_X.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.Size_Y.ToString(), ref y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.Size_Y.ToString());
                return false;
            }

            // Size_X and Size_Y become the width and height of m_size.
            objScanner.m_size=new Size(x,y);

            // Resolution X and Y are read straight into m_PixelResolution; its Unit is filled from
            // text further down.
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.PixelResolutionX.ToString(), ref objScanner.m_PixelResolution.X))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.PixelResolutionX.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.PixelResolutionY.ToString(), ref objScanner.m_PixelResolution.Y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.PixelResolutionY.ToString());
                return false;
            }

            // The unit arrives as text and is converted by ConvertTOPixelResolutionUnit. str is
            // reused later for ColorFormat.
            string str = "";
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.PixelResolutionUnit.ToString(), ref str))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.PixelResolutionUnit.ToString());
                return false;
            }
            objScanner.m_PixelResolution.Unit = objScanner.ConvertTOPixelResolutionUnit(str);

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ElementSizeInBytes.ToString(), ref objScanner.m_ElementSizeInbytes))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ElementSizeInBytes.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.BitsPerColorPlane.ToString(), ref objScanner.m_BitsPerColorPlane))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.BitsPerColorPlane.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ColorFormat.ToString(), ref str))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ColorFormat.ToString());
                return false;
            }
            // Converted from text through ConvertToColorFormat, in the same way as the resolution
            // unit.
            objScanner.m_ColorFormat = objScanner.ConvertToColorFormat(str);

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ImageRotationRelatedToChipDefinition.ToString(), ref objScanner.m_ImageRotationRelatedToChipDefinition))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ImageRotationRelatedToChipDefinition.ToString());
                return false;
            }

            // Both amplifier counts must be read before the parameter array can be sized.
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.NumberOfXAmplifier.ToString(), ref objScanner.m_NumberOfXAmplifier))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.NumberOfXAmplifier.ToString());
                return false;
            }


            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.NumberOfYAmplifier.ToString(), ref objScanner.m_NumberOfYAmplifier))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.NumberOfYAmplifier.ToString());
                return false;
            }

            // One parameter set per amplifier in the X-by-Y grid. For example, 2 X and 2 Y
            // amplifiers give 4 sets, read from AmplifierParams1 to AmplifierParams4; a count of 0
            // in either direction gives an empty array and no reads.
            int iNumberOfAmplifierParams = objScanner.m_NumberOfYAmplifier * objScanner.m_NumberOfXAmplifier;

            // The array is created before any set is read, so a failure part way through leaves it
            // partly filled.
            objScanner.m_AmplifierParamsArray = new _AmplifierParams[iNumberOfAmplifierParams];
            for (int i = 0; i < iNumberOfAmplifierParams; i++)
            {
                string strNode;
                // The node name depends only on i and not on ScannerNodeName, so every scanner
                // looks up the same AmplifierParams1..N elements.
                strNode = eScanner_XMLElements.AmplifierParams.ToString() + (i + 1).ToString();

                // Each set carries its own X and Y amplifier index, so a set's grid position comes
                // from the file, not from i.
                if (!XmlParser.GetAttributeValue(strNode, eScanner_XMLAttributes.iAmplifierXIndex.ToString(), ref objScanner.m_AmplifierParamsArray[i].iAmplifierXIndex))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + strNode + "->" + eScanner_XMLAttributes.iAmplifierXIndex.ToString());
                    return false;
                }

                if (!XmlParser.GetAttributeValue(strNode, eScanner_XMLAttributes.iAmplifierYIndex.ToString(), ref objScanner.m_AmplifierParamsArray[i].iAmplifierYIndex))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + strNode + "->" + eScanner_XMLAttributes.iAmplifierYIndex.ToString());
                    return false;
                }

                if (!XmlParser.GetAttributeValue(strNode, eScanner_XMLAttributes.dOffset.ToString(), ref objScanner.m_AmplifierParamsArray[i].dOffset))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + strNode + "->" + eScanner_XMLAttributes.dOffset.ToString());
                    return false;
                }

                if (!XmlParser.GetAttributeValue(strNode, eScanner_XMLAttributes.dGain.ToString(), ref objScanner.m_AmplifierParamsArray[i].dGain))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + strNode + "->" + eScanner_XMLAttributes.dGain.ToString());
                    return false;
                }
            }

            // One float is reused for both coordinates; -1 is only its value before the first
            // read.
            float topOfROI = -1;
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.TopLeftOfROI_X.ToString(), ref topOfROI))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.TopLeftOfROI_X.ToString());
                return false;
            }
            // X is stored before Y is read, so a missing TopLeftOfROI_Y returns false with X
            // already set.
            objScanner.m_TopLeftOfROI.X = topOfROI;
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.TopLeftOfROI_Y.ToString(), ref topOfROI))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.TopLeftOfROI_Y.ToString());
                return false;
            }
            objScanner.m_TopLeftOfROI.Y = topOfROI;

            // The last three attributes back the ImageFileExtension, OutputScanAttributeFile and
            // ScanAttributeFileExtension overrides.
            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ImageFileExtension.ToString(), ref objScanner.m_ImageFileExtension))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ImageFileExtension.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.OutputScanAttributeFile.ToString(), ref objScanner.m_OutputScanAttributeFile))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.OutputScanAttributeFile.ToString());
                return false;
            }

            if (!XmlParser.GetAttributeValue(ScannerNodeName, eScanner_XMLAttributes.ScanAttributeFileExtension.ToString(), ref objScanner.m_ScanAttributeFileExtension))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eFailedToRetrieveScannerConfiguration, "Failed to retrieve Scanner Configuration: " + ScannerNodeName + "->" + eScanner_XMLAttributes.ScanAttributeFileExtension.ToString());
                return false;
            }

            // Reached only when every attribute, including all amplifier parameter sets, has been
            // read.
            return true;
        }
    }
}
