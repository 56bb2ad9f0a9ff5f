/*
 * Loads the camera's configuration into the fields of this CameraBase subclass and gives out one
 * shared instance of it. RetrieveSystemCameraInfo reads attributes from the SystemConfigManager
 * singleton in a fixed order, first from the "Camera" element and then from the numbered
 * AmplifierParams elements. Most missing attributes log an error and end the load with false, and
 * the fields read before that keep their new values. The sensor size must be loaded before the
 * defective-pixel text is parsed, because "*" and open-ended ranges resolve against its width and
 * height. GetSingleton creates an empty instance, and callers run the retrieval on it themselves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.Systems
{
    //====================================================================================================
    //====================================================================================================
    [Serializable]
    public class SystemCamera : DataModel.Images.CameraBase
    {
        /// <summary>
        /// Shared by GetSingleton and ReleaseSingleton, so that creating and clearing the instance
        /// cannot interleave.
        /// </summary>
        private static object syncLock = new object();

        /// <summary>
        /// Set only by RetrieveSystemCameraInfo and kept at zero or below: a missing or positive
        /// value becomes -20.
        /// </summary>
        private double m_dCCDReadyTemerature;
        private double m_dCCDReadyTemeratureTolerance;
        /// <summary>
        /// Normalized modulo 360 and required to be a multiple of 90. It defaults to 90 when the
        /// attribute is missing.
        /// </summary>
        private int m_nReadoutRotation;
        /// <summary>
        /// When their attributes are missing, the X flip defaults to true and the Y flip to false,
        /// with no error logged.
        /// </summary>
        private Boolean m_bReadoutXFlip;
        private Boolean m_bReadoutYFlip;

        /// <summary>
        /// Typed as object and cast on return. It is null until the first GetSingleton call and
        /// again after ReleaseSingleton.
        /// </summary>
        private static object instance = null;
        public SystemCamera()
            : base()
        {     
        }

        //====================================================================================================
        //====================================================================================================
        #region Attributes Definitions

        [Serializable]
        public enum eSystemCamera_XMLAttributes
        {
            /// <summary>
            /// Member names are passed through ToString as the XML attribute names, so renaming a
            /// member changes which attribute is looked up; the numeric values play no part in the
            /// lookups.
            /// </summary>
            ManufactureName = 0,
            ModelName = 1,
            SerialNo = 2,
            CCDReadyTemerature = 3,
            CCDReadyTemeratureTolerance = 4,

            PixelResolutionX = 5,
            PixelResolutionY = 6,
            PixelResolutionUnit = 7,

            DefectivePixels = 8,

            ElementSizeInBytes = 9,
            BitsPerColorPlane = 10,
            ColorFormat = 11,

            Size_X = 12,
            Size_Y = 13,

            ActiveAreaPoint0_X = 14,
            ActiveAreaPoint0_Y = 15,
            ActiveAreaWidth = 16,
            ActiveAreaHeight = 17,

            ImageRotationRelatedToChipDefinition = 18,

            NumberOfXAmplifier = 19,
            NumberOfYAmplifier = 20,
            /// <summary>
            /// These four attributes are read from each AmplifierParamsN element, not from the
            /// Camera element.
            /// </summary>
            iAmplifierXIndex = 21,
            iAmplifierYIndex = 22,
            dOffset = 23,
            dGain = 24,
            ReadoutRotation = 25,
            ReadoutXFlip = 26,
            ReadoutYFlip = 27
        }

        [Serializable]
        public enum eSystemCamera_XMLElements
        {
            /// <summary>
            /// AmplifierParams is used as a prefix with a 1-based index appended, giving element
            /// names such as "AmplifierParams1".
            /// </summary>
            Camera = 0, 
            AmplifierParams
        }

        #endregion Attributes Definitions

        //====================================================================================================
        //====================================================================================================
        #region Fields

        public double CCDReadyTemerature
        {
            // All five getters return zero or false until RetrieveSystemCameraInfo has run,
            // because nothing else assigns these fields.
            get { return m_dCCDReadyTemerature; }
        }

        public double CCDReadyTemeratureTolerance
        {
            get { return m_dCCDReadyTemeratureTolerance; }
        }

        public int ReadoutRotation
        {
            get { return m_nReadoutRotation; }
        }

        public bool ReadoutXFlip
        {
            get { return m_bReadoutXFlip; }
        }

        public bool ReadoutYFlip
        {
            get { return m_bReadoutYFlip; }
        }

        #endregion Fields

        //====================================================================================================
        //====================================================================================================
        #region Helper Methods

        private void ParseDefectivePixels( string s, int ccdWidth, int ccdHeight )
        {
            // Clearing first makes each call replace the list rather than add to it. If an entry
            // throws, the list keeps the entries parsed before it.
            DefectiveAreas.Clear();

            // Entries are separated by ';'. Empty or blank entries, such as one left after a
            // trailing ';', are skipped.
            string[] pixelSets = s.Split( ';' );

            foreach ( string pixelSetFormatted in pixelSets )
            {
                string pixelSet = pixelSetFormatted.Trim();
                if ( pixelSet.Length == 0 )
                    continue;

                // The first opening bracket of any kind and the last closing bracket of any kind
                // are paired, so "(3,4]" is accepted and text outside the brackets is ignored. At
                // least three characters must lie between them: "(1,2)" gives 4 - 0 = 4 and
                // passes, while "(1,)" fails.
                int xmlIndex = pixelSet.IndexOfAny( new char[] { '(', '[', '{' } );
                int xmlEndIndex = pixelSet.LastIndexOfAny( new char[] { ')', ']', '}' } );

                if ( xmlIndex < 0 || xmlEndIndex < 0 || xmlEndIndex - xmlIndex < 4 )
                    throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Missing {{}} or () brackets", pixelSet ) );

                // The text inside the brackets must split into exactly one row part and one column
                // part, so "(1,2,3)" is rejected.
                string rowColDatXMLFormatted = pixelSet.Substring( xmlIndex + 1, xmlEndIndex - xmlIndex - 1 );
                string[] rowColDataXML = rowColDatXMLFormatted.Split( new char[] { ',' } );

                if ( rowColDataXML.Length != 2 )
                    throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Missing comma between row and column indexes", pixelSet ) );

                string rowOrRangeXML = rowColDataXML[0].Trim();
                string colOrRangeXML = rowColDataXML[1].Trim();

                //Parsing for the row indexes
                int startRow;
                int endRow;

                // A row part may be "*", a "start:end" range, or a single index. In a range,
                // "start", "end" (case-insensitive) or an empty side means the first or last row.
                // For example, "10:" gives 10 to ccdHeight - 1, and ":5" gives 0 to 5.
                if ( rowOrRangeXML == "*" )
                {
                    startRow = 0;
                    // The "*" and open-ended row range run to the last row, ccdHeight - 1.
                    endRow = ccdHeight - 1;
                }
                else if ( rowOrRangeXML.Contains( ":" ) )
                {
                    int idx = rowOrRangeXML.IndexOf( ':' );
                    string startString = rowOrRangeXML.Substring( 0, idx ).Trim();
                    string endString = rowOrRangeXML.Substring( idx + 1 ).Trim();

                    // The true argument makes the comparison ignore case, so "START" and "Start"
                    // both mean row 0.
                    if ( string.Compare( startString, "start", true ) == 0 )
                        startRow = 0;
                    else if ( startString.Length > 0 )
                    {
                        if ( !int.TryParse( startString, out startRow ) )
                            throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Start row index is not in a numerical format", pixelSet ) );
                    }
                    else
                        startRow = 0;

                    if ( string.Compare( endString, "end", true ) == 0 )
                        endRow = ccdHeight - 1;
                    else if ( endString.Length > 0 )
                    {
                        if ( !int.TryParse( endString, out endRow ) )
                            throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. End row index is not in a numerical format", pixelSet ) );
                    }
                    else
                        endRow = ccdHeight - 1;
                }
                else
                {
                    // A single number names one row, so the start and end rows are equal.
                    if ( !int.TryParse( rowOrRangeXML, out startRow ) )
                        throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Row index is not in a numerical format", pixelSet ) );

                    endRow = startRow;
                }

                //Parsing for the column indexes
                int startCol;
                int endCol;

                // Column parts follow the same forms as row parts, but they resolve against
                // ccdWidth.
                if ( colOrRangeXML == "*" )
                {
                    startCol = 0;
                    // "*" and open-ended column ranges run to the last column, ccdWidth - 1. For a
                    // 2048 x 1024 sensor, "(*, 5)" covers rows 0 to 1023 in column 5.
                    endCol = ccdWidth - 1;
                }
                else if ( colOrRangeXML.Contains( ":" ) )
                {
                    int idx = colOrRangeXML.IndexOf( ':' );
                    string startString = colOrRangeXML.Substring( 0, idx ).Trim();
                    string endString = colOrRangeXML.Substring( idx + 1 ).Trim();

                    if ( string.Compare( startString, "start", true ) == 0 )
                        startCol = 0;
                    else if ( startString.Length > 0 )
                    {
                        if ( !int.TryParse( startString, out startCol ) )
                            throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Start column index is not in a numerical format", pixelSet ) );
                    }
                    else
                        startCol = 0;

                    if ( string.Compare( endString, "end", true ) == 0 )
                        endCol = ccdWidth - 1;
                    else if ( endString.Length > 0 )
                    {
                        if ( !int.TryParse( endString, out endCol ) )
                            throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. End column index is not in a numerical format", pixelSet ) );
                    }
                    else
                        endCol = ccdWidth - 1;
                }
                else
                {
                    if ( !int.TryParse( colOrRangeXML, out startCol ) )
                        throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Column index is not in a numerical format", pixelSet ) );

                    endCol = startCol;
                }

                // A reversed range such as "(5:3, 1)" is rejected here after both parts have
                // parsed.
                if ( startCol > endCol || startRow > endRow )
                    throw new ArgumentException( string.Format( "Invalid defective pixel format in {0}. Start indexes area greater than end indexes", pixelSet ) );

                // The text lists the row first, but X takes the column and Y the row, so "(3, 7)"
                // becomes X = 7, Y = 3.
                if ( startCol == endCol && startRow == endRow )
                {
                    DataModel.Images.DefectivePixelInfo pixel = new DataModel.Images.DefectivePixelInfo();
                    pixel.X = startCol;
                    pixel.Y = startRow;

                    DefectiveAreas.Add( pixel );
                }
                else
                {
                    // Any range wider than one cell becomes a rectangle with the parsed end
                    // indices. On a 2048-wide sensor, "(2:4, *)" gives X = 0, Y = 2, EndX = 2047,
                    // EndY = 4.
                    DataModel.Images.DefectiveRectangleInfo rectangle = new DataModel.Images.DefectiveRectangleInfo();
                    rectangle.X = startCol;
                    rectangle.Y = startRow;
                    rectangle.EndX = endCol;
                    rectangle.EndY = endRow;

                    DefectiveAreas.Add( rectangle );
                }
            }
        }
        #endregion Helper Methods

        //====================================================================================================
        //====================================================================================================
        #region System Configuration Retriveal Method
        
        /// <summary>
        /// This method retrieves the values from the system configuration Camera objects that will be saved to
        /// an image file as meta-data.
        /// </summary>
        /// <returns>True if successful</returns>
        public Boolean RetrieveSystemCameraInfo()
        {
            // Each GetAttributeValue call writes its value through the ref argument, and a false
            // return is treated as a missing attribute.
            SystemConfigManager systemConfigMangerObj = SystemConfigManager.GetSingleton();

            /****************************************************************************************************
                Camera Info
            ****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ManufactureName.ToString(), 
                ref m_ManufactureName))
            {
                // A missing identity attribute ends the whole load with false. The later fields
                // keep whatever values they had before the call.
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ManufactureName.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ModelName.ToString(),
                ref m_ModelName))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ModelName.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.SerialNo.ToString(),
                ref m_SerialNo))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.SerialNo.ToString());

                return false;
            }

            /******************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.CCDReadyTemerature.ToString(),
                ref m_dCCDReadyTemerature))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.CCDReadyTemerature.ToString());

                // A missing ready temperature is logged but does not end the load; it falls back
                // to -20.
                m_dCCDReadyTemerature = -20.0;
            }

            // This runs whether the value came from the configuration or from the fallback: a
            // configured 5 becomes -20, while 0 is kept.
            if(m_dCCDReadyTemerature > 0.0f)
                m_dCCDReadyTemerature = -20.0f;

            /******************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.CCDReadyTemeratureTolerance.ToString(),
                ref m_dCCDReadyTemeratureTolerance))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.CCDReadyTemeratureTolerance.ToString());

                // A missing tolerance is logged and falls back to 0.25. The load carries on.
                m_dCCDReadyTemeratureTolerance = 0.25f;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
               eSystemCamera_XMLElements.Camera.ToString(),
               eSystemCamera_XMLAttributes.ReadoutRotation.ToString(),
               ref m_nReadoutRotation))
            {               
                // A missing rotation falls back to 90 without being logged.
                m_nReadoutRotation = 90;
            }

            // C#'s remainder keeps the sign of the dividend: 450 becomes 90, 360 becomes 0, and
            // -90 stays -90 and passes the next check.
            m_nReadoutRotation = m_nReadoutRotation % 360;

            // A rotation that is not a quarter turn, such as 45, is logged and ends the load with
            // false. The flip settings after it are then not read.
            if (m_nReadoutRotation % 90 != 0)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Fails to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ReadoutRotation.ToString() + " (Wrong Rotation)");

                return false; 
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ReadoutXFlip.ToString(),
                ref m_bReadoutXFlip))
            {
                m_bReadoutXFlip = true;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ReadoutYFlip.ToString(),
                ref m_bReadoutYFlip))
            {
                m_bReadoutYFlip = false;
            }

            /******************************************************************************************************/
            int x = 0;
            int y = 0;
            int width = 0;
            int height = 0;

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ActiveAreaPoint0_X.ToString(),
                ref x))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ActiveAreaPoint0_X.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ActiveAreaPoint0_Y.ToString(),
                ref y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ActiveAreaPoint0_Y.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ActiveAreaWidth.ToString(),
                ref width))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ActiveAreaWidth.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ActiveAreaHeight.ToString(),
                ref height))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ActiveAreaHeight.ToString());

                return false;
            }

            // The rectangle is built only after all four values have been read, so a failed lookup
            // leaves the earlier active area unchanged.
            m_ActiveArea = new Rectangle(x, y, width, height);

            /******************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.Size_X.ToString(),
                ref x))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.Size_X.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.Size_Y.ToString(),
                ref y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.Size_Y.ToString());

                return false;
            }

            // Here x and y hold Size_X and Size_Y. m_size must be set before the parse below,
            // which takes its width and height as the column and row limits.
            m_size = new Size(x, y);
            
            /****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.DefectivePixels.ToString(),
                ref defectivePixels))
            {
                // A missing defective-pixel attribute is fatal, even though an empty string would
                // parse to an empty list.
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                   "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                   + eSystemCamera_XMLAttributes.DefectivePixels.ToString());

                return false;
            }

            // Parse errors are logged through Logger rather than ErrorHandlingManager, and the
            // load ends with false. DefectiveAreas then holds only the entries parsed before the
            // bad one.
            try
            {
                ParseDefectivePixels( defectivePixels, m_size.Width, m_size.Height );
            }
            catch(Exception e)
            {
                Logger.Log.AppendError( "Unable to parse defective pixels - " + e.Message );
                return false;
            }

            /*****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.PixelResolutionX.ToString(),
                ref m_PixelResolution.X))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.PixelResolutionX.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.PixelResolutionY.ToString(),
                ref m_PixelResolution.Y))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.PixelResolutionY.ToString());

                return false;
            }

            // The unit is read as text and converted only after the lookup succeeds.
            string PixelResolutionUnit = "";
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.PixelResolutionUnit.ToString(),
                ref PixelResolutionUnit))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.PixelResolutionUnit.ToString());

                return false;
            }
            m_PixelResolution.Unit = this.ConvertTOPixelResolutionUnit(PixelResolutionUnit);

            /*****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ElementSizeInBytes.ToString(),
                ref m_ElementSizeInbytes))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ElementSizeInBytes.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.BitsPerColorPlane.ToString(),
                ref m_BitsPerColorPlane))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.BitsPerColorPlane.ToString());
                
                return false;
            }

            // The color format is read as text and converted once it is found, in the same way as
            // the resolution unit.
            string ColorFormat = "";
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ColorFormat.ToString(),
                ref ColorFormat))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ColorFormat.ToString());

                return false;
            }
            m_ColorFormat = this.ConvertToColorFormat(ColorFormat);

            /*****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.ImageRotationRelatedToChipDefinition.ToString(),
                ref m_ImageRotationRelatedToChipDefinition))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.ImageRotationRelatedToChipDefinition.ToString());

                return false;
            }

            /****************************************************************************************************
                Image Amplifier Parameters
             ****************************************************************************************************/
            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.NumberOfXAmplifier.ToString(),
                ref m_NumberOfXAmplifier))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.NumberOfXAmplifier.ToString());

                return false;
            }

            if (!systemConfigMangerObj.GetAttributeValue(
                eSystemCamera_XMLElements.Camera.ToString(),
                eSystemCamera_XMLAttributes.NumberOfYAmplifier.ToString(),
                ref m_NumberOfYAmplifier))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                    "Failed to retrieve System Camera Configuratin: " + eSystemCamera_XMLElements.Camera.ToString() + "->"
                    + eSystemCamera_XMLAttributes.NumberOfYAmplifier.ToString());

                return false;
            }

            /********************************************************************************************/
            int num = this.m_NumberOfYAmplifier * this.m_NumberOfXAmplifier;
            m_AmplifierParamsArray = new DataModel.Images._AmplifierParams[num];

            for(int i = 0; i < num;i++)
            {
                // The element name is 1-based: i = 0 reads "AmplifierParams1".
                string ampString = eSystemCamera_XMLElements.AmplifierParams.ToString() + (i + 1).ToString();

                // Each amplifier element needs all four attributes. The first one missing ends the
                // load with false, and the later array entries stay at their default values.
                if (!systemConfigMangerObj.GetAttributeValue(
                    ampString,
                    eSystemCamera_XMLAttributes.iAmplifierXIndex.ToString(),
                    ref m_AmplifierParamsArray[i].iAmplifierXIndex))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                        "Failed to retrieve System Camera Configuratin: " + ampString + "->"
                        + eSystemCamera_XMLAttributes.iAmplifierXIndex.ToString());

                    return false;
                }

                if (!systemConfigMangerObj.GetAttributeValue(
                    ampString,
                    eSystemCamera_XMLAttributes.iAmplifierYIndex.ToString(),
                    ref m_AmplifierParamsArray[i].iAmplifierYIndex))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                        "Failed to retrieve System Camera Configuratin: " + ampString + "->"
                        + eSystemCamera_XMLAttributes.iAmplifierYIndex.ToString());

                    return false;
                }

                if (!systemConfigMangerObj.GetAttributeValue(
                    ampString,
                    eSystemCamera_XMLAttributes.dOffset.ToString(),
                    ref m_AmplifierParamsArray[i].dOffset))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                        "Failed to retrieve System Camera Configuratin: " + ampString + "->"
                        + eSystemCamera_XMLAttributes.dOffset.ToString());

                    return false;
                }

                if (!systemConfigMangerObj.GetAttributeValue(
                    ampString,
                    eSystemCamera_XMLAttributes.dGain.ToString(),
                    ref m_AmplifierParamsArray[i].dGain))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.eAcqCameraConfig,
                        "Failed to retrieve System Camera Configuratin: " + ampString + "->"
                        + eSystemCamera_XMLAttributes.dGain.ToString());

                    return false;
                }
            }

            // Reached only after every lookup that can fail has succeeded. The values that fell
            // back to defaults still count as success.
            return true;
        }   
        #endregion System Configuration Retriveal Method
        //====================================================================================================
        //====================================================================================================
        public static SystemCamera GetSingleton()
        {
            // The outer check skips the lock once the instance exists. The inner check stops two
            // threads that both passed the outer check from each creating an instance. The new
            // instance holds only default values until RetrieveSystemCameraInfo is called on it.
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new SystemCamera();
                    }
                }
            }

            return (SystemCamera)instance;
        }

        public static void ReleaseSingleton()
        {
            // This takes the same lock as creation. The next GetSingleton call builds a new,
            // unloaded instance, while references obtained earlier still point to the old object.
            lock (syncLock)
            {
                instance = null;
            }
        }
    }
}
