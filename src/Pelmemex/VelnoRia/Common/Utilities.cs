/*
 * Static helpers for a Windows Forms program: clock-based strings and file names, numeric helpers
 * (tolerance checks, curve approximation, grid rotation), CSV quoting and quote-aware splitting,
 * parsing of plate positions and Name<TagID> lists, remembering file dialog folders through
 * RegistryAccess, and logging exceptions to a TraceSource. Most methods are independent and keep
 * no state. The shared state is two static caches: the text form of the Z stage position and the
 * CSV delimiter, fixed on first use. CSV splitting is a three-step protocol: CSVPreSplitLine, then
 * String.Split, then CSVPostSplitLine with the same Hashtable, as
 * ParseCommaDelimitedStringToIntArray shows.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    #region Class CUtilities
    /// <summary>
    /// Every member that does work is static; the public constructor makes an instance with no
    /// state of its own.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Selects how ComposeFileName places the current clock reading: time only (HHMMSS), date
        /// only (MMDDYYYY), date and time joined by "-", nothing, or date-time moved in front of
        /// the prefix.
        /// </summary>
        public enum eTimeStamp
        {
            STAMP_TIME,
            STAMP_DATE,
            STAMP_DATETIME,
            STAMP_NONE,
            eTimeStampAtFront
        };

        public Utilities()
        {
        }

        /// <summary>
        /// Formats a count of seconds as HH:MM:SS, each field zero-padded to two digits; hours do
        /// not wrap at 24 and get more digits past 99. Example: 3725 gives seconds 5 and total
        /// minutes 62, so hour 1 and minute 2, giving "01:02:05".
        /// </summary>
        static public string ConvertToTimeString(int iSeconds)
        {
            int iSec = iSeconds % 60;
            int iMin = 0;
            int iHour = 0;
            int iVal = iSeconds / 60;

            // For 59 total minutes or fewer the hour stays 0, which is what iVal / 60 would give
            // anyway.
            if (iVal > 59) { iHour = iVal / 60; }
            iMin = iVal % 60;

            string pStr = iHour < 10 ? "0" + iHour.ToString() : iHour.ToString();

            pStr += ":";
            pStr += iMin < 10 ? "0" + iMin.ToString() : iMin.ToString();
            pStr += ":";
            pStr += iSec < 10 ? "0" + iSec.ToString() : iSec.ToString();

            return pStr;
        }

        /// <summary>
        /// Returns the local time as six digits HHMMSS in 24-hour form with no separators; hour,
        /// minute and second all come from a single DateTime.Now reading.
        /// </summary>
        static public string GetTime()
        {
            string pStr;
            //format:  HHMMSS
            DateTime myDT = DateTime.Now;
            int iHour = myDT.Hour;
            int iMin = myDT.Minute;
            int iSec = myDT.Second;

            pStr = iHour < 10 ? "0" + iHour.ToString() : iHour.ToString();
            pStr += iMin < 10 ? "0" + iMin.ToString() : iMin.ToString();
            pStr += iSec < 10 ? "0" + iSec.ToString() : iSec.ToString();

            return pStr;
        }

        /// <summary>
        /// Returns the local date as MMDDYYYY; month and day are zero-padded to two digits and the
        /// year is written as it is.
        /// </summary>
        static public string GetDate()
        {
            string pStr;
            //format is MMDDYYYY
            DateTime myDT = DateTime.Now;
            int iYear = myDT.Year;
            int iMonth = myDT.Month;
            int iDay = myDT.Day;

            pStr = iMonth < 10 ? "0" + iMonth.ToString() : iMonth.ToString();
            pStr += iDay < 10 ? "0" + iDay.ToString() : iDay.ToString();
            pStr += iYear.ToString();

            return pStr;
        }

        /// <summary>
        /// Gives MMDDYYYY_HHMMSS; the date part and the time part each read the clock in their own
        /// call.
        /// </summary>
        static public string GetDateTime()
        {
            string pStrDT = GetDate() + "_"  + GetTime();

            return pStrDT;
        }

        /// <summary>
        /// Builds a file name from an optional prefix, a timestamp, an optional postfix and an
        /// extension, joining the pieces with underscores. Example: ("scan", "A", "csv",
        /// STAMP_DATE) gives "scan_MMDDYYYY_A.csv". With no prefix and STAMP_NONE, the postfix
        /// keeps its leading underscore, as in "_A.csv".
        /// </summary>
        public static string ComposeFileName(string strPrefix, string strPostfix, string strFileExtension,
                                             eTimeStamp timeStamp)
        {
            string strBuffer = "";

            if (null != strPrefix && 0 < strPrefix.Length)
            {
                strBuffer = strPrefix;
                // The prefix is stored with its trailing "_" so a stamp can follow it directly;
                // the eTimeStampAtFront case depends on this separator being the last character.
                strBuffer += "_";
            }

            // A value not listed here matches no case and behaves like STAMP_NONE.
            switch (timeStamp)
            {
                case eTimeStamp.STAMP_TIME:
                    strBuffer += Utilities.GetTime();
                    break;
                case eTimeStamp.STAMP_DATE:
                    strBuffer += Utilities.GetDate();
                    break;
                case eTimeStamp.STAMP_DATETIME:
                    // Date and time are joined with "-" here, not with the "_" that GetDateTime
                    // uses.
                    strBuffer += Utilities.GetDate(); strBuffer += "-"; strBuffer +=Utilities.GetTime();
                    break;
                case eTimeStamp.STAMP_NONE:
                    break;
                case eTimeStamp.eTimeStampAtFront:
                    // Removes the prefix's trailing "_" and puts the stamp first, so prefix "scan"
                    // becomes "MMDDYYYY-HHMMSS_scan"; with no prefix only the stamp remains.
                    strBuffer = Utilities.GetDate() + "-" + Utilities.GetTime() + (strBuffer.Length > 0 ? "_" + strBuffer.Substring(0, strBuffer.Length - 1) : "");
                    break;
            }

            if (null != strPostfix && 0 < strPostfix.Length)
            {
                strBuffer += "_";
                strBuffer += strPostfix;
            }

            // The extension is added whenever it is not null and is given without its dot; an
            // empty string leaves a trailing dot, so pass null for no extension.
            if (null != strFileExtension)
                strBuffer += "." + strFileExtension;

            return strBuffer;
        }

        /// <summary>
        /// True when the measured value lies within reference ± margin, both ends inclusive. Taking
        /// Max and Min of the two bounds makes a negative margin act like its absolute value.
        /// Example: reference 37 with margin 0.5 gives [36.5, 37.5], so 37.5 is true and 37.6 is
        /// false.
        /// </summary>
        static public bool CompareTemperature(float fTemperatureReference, float fTemperatureMeasure, float fMargin)
        {
            float fMax = Math.Max(fTemperatureReference + fMargin, fTemperatureReference - fMargin);
            float fMin = Math.Min(fTemperatureReference + fMargin, fTemperatureReference - fMargin);

            if (fTemperatureMeasure >= fMin && fTemperatureMeasure <= fMax)
                return true;

            return false;
        }

        /// <summary>
        /// True when secondTime is less than iMiniSecond milliseconds after firstTime; the limit is
        /// exclusive. The difference is signed, so with any limit of zero or more, a secondTime
        /// earlier than firstTime also counts as in range.
        /// </summary>
        static public bool CheckTimeInRange(DateTime firstTime, DateTime secondTime, int iMiniSecond)
        {
            if ((secondTime - firstTime).TotalMilliseconds < iMiniSecond)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Last Z stage position set through ZCurrentStagePos.
        /// </summary>
        static private double m_dZCurrentStagePos;
        static private string m_StrZStagePos = "";
        /// <summary>
        /// Setting the position also rebuilds the cached text behind ZStagePos, so the two stay in
        /// step and reading it does no formatting.
        /// </summary>
        static public double ZCurrentStagePos {
            get{
                return m_dZCurrentStagePos;
            }
            set{
                m_dZCurrentStagePos = value;
                // Example: 12.5 becomes "z12.5"; ToString uses the current culture, so the decimal
                // mark may be a comma.
                m_StrZStagePos = "z" + m_dZCurrentStagePos.ToString();
            }
        }
        /// <summary>
        /// Text form of the Z position; it is an empty string until ZCurrentStagePos is first set.
        /// </summary>
        static public string ZStagePos {
            get{
                return m_StrZStagePos;
            }
        }

        /// <summary>
        /// Returns the NetBIOS name of the local computer as reported by Windows Forms
        /// SystemInformation.
        /// </summary>
        static public string GetCurrentPCID()
        {
            string strPCID = System.Windows.Forms.SystemInformation.ComputerName;

            return strPCID;
        }

        /// <summary>
        /// Parses comma-separated integers into parsed_data and returns how many there were; null
        /// or empty input returns 0 and leaves parsed_data untouched. Example: "4,5,6" gives {4, 5,
        /// 6} and returns 3. An empty or non-integer field, as in "1,,2", makes Convert.ToInt32
        /// throw a FormatException. The separator here is always a comma, whatever CSVDelimitor
        /// returns.
        /// </summary>
        static public int ParseCommaDelimitedStringToIntArray(string strData, ref int[] parsed_data)
        {
            if (null == strData) return (0);
            if (1 > strData.Length) return (0);

            string[] pStrVals;
            Hashtable guidtable = new Hashtable();
            // Quoted sections are swapped for GUIDs before the split, so commas inside quotes do
            // not break a field. They are put back after the split, which needs the same Hashtable
            // in both calls.
            strData = CSVPreSplitLine(strData, guidtable);
            pStrVals = strData.Split(new char[] { ',' });
            CSVPostSplitLine(pStrVals, guidtable);

            if (null == pStrVals) return (0);
            if (1 > pStrVals.Length) return (0);

            parsed_data = new int[pStrVals.Length];

            for (int i = 0; i < pStrVals.Length; i++)
            {
                parsed_data[i] = Convert.ToInt32(pStrVals[i]);
            }
            return (pStrVals.Length);
        }

        /// <summary>
        /// Splits a plate position into a 1-based row from the first letter and a column from the
        /// remaining characters. Example: "B12" gives row 2 ('B' - 'A' + 1) and column 12. Both
        /// outputs start at -1. When the column part is not numeric, as in "B1x", the method
        /// returns false with nRow already set and nColumn still -1.
        /// </summary>
        static public bool ParsePlatePosition(string szPosition, ref int nRow, ref int nColumn)
        {
            nRow = nColumn = -1;

            if (string.IsNullOrEmpty(szPosition) || szPosition.Length < 2) return false;

            try
            {
                char[] chars = szPosition.ToCharArray();

                string col = "";
                for (int j = 1; j < chars.Length; j++)
                {
                    col += Convert.ToString(chars[j]);
                }

                nRow = Convert.ToInt32(chars[0] - 'A') + 1;
                nColumn = Convert.ToInt32(col);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the approximated y at x minus the approximated y at ref_x, using the same data
        /// and methods for both, so ref_x itself maps to 0. Example: with points (1,10) and (2,20),
        /// ref_x 1 and x 2 give 20 - 10 = 10. Returns false if either lookup fails, which happens
        /// only when numData is below 1.
        /// </summary>
        static public bool GetApproximationAtXWithReference(
                            double[] xData,
                            double[] yData,
                            int numData,
                            eApproximationMethod interpolation_method, 
                            eApproximationMethod extrapolation_method, 
                            double ref_x,
                            double x,
                            ref double y)
        {
            //Check ref_x
            double ref_y = 0.0;
            bool bRet = GetApproximationAtX(xData, yData, numData, interpolation_method,
                                            extrapolation_method, ref_x, ref ref_y);
            if (false == bRet) return false;

            //Calculation
            bRet = GetApproximationAtX(xData, yData, numData, interpolation_method,
                                       extrapolation_method, x, ref y);
            if (false == bRet) return false;                           

            //reference
            y -= ref_y;
            
            //success
            return true;
        }

        /// <summary>
        /// Approximates y at x from numData (x, y) points that need not be sorted. An exact match,
        /// or nearest-neighbor mode, returns the nearest point's y. Otherwise two points are chosen
        /// and the straight line through them gives y, whether x lies inside or outside the data
        /// range. Any method other than NearestNeighbor gets this same linear formula. Both arrays
        /// must hold at least numData entries, and false is returned only when numData is below 1.
        /// </summary>
        static public bool GetApproximationAtX(double[] xData, double[] yData, int numData, 
                                               eApproximationMethod interpolation_method, 
                                               eApproximationMethod extrapolation_method,
                                               double x, 
                                               ref double y)
        {
            if (1 > numData) return false;
            
            //looking for the points, start with 0
            int i = 0, nearestIdx = i, maxIdx = nearestIdx, minIdx = nearestIdx;            
            double maxX, minX, maxY, minY;        

            //loop all data to find possible 3 points: minX, maxX, and one closer to x than the others
            for (i = 0; i < numData; i++)
            {
                // The strict comparisons keep the earliest index when several points tie for
                // nearest, largest or smallest x.
                if (Math.Abs(xData[i] - x) < Math.Abs(xData[nearestIdx] - x))
                {
                    nearestIdx = i;
                }
                if (xData[i] > xData[maxIdx])
                {
                    maxIdx = i;
                }
                if (xData[i] < xData[minIdx])
                {
                    minIdx = i;
                }    
            }

            //if x is equal to one data point, or , the input x is less then any data point
            //and we are using nearest neighbor extrapolation, or the input x is greater than any
            //data point and we are using nearest neighbor extrapolation, or there's only one data
            //point in the aaray, we use y of point nearestIdx        
            if (xData[nearestIdx] == x || numData < 2 ||
               (x < xData[minIdx] && eApproximationMethod.NearestNeighbor == extrapolation_method) ||
               (x > xData[maxIdx] && eApproximationMethod.NearestNeighbor == extrapolation_method) ||
               (x > xData[minIdx] && x < xData[maxIdx] && eApproximationMethod.NearestNeighbor == interpolation_method))
            {
                // Covers an exact hit, a single point, x outside the range with nearest-neighbor
                // extrapolation, and x inside the range with nearest-neighbor interpolation. An x
                // equal to the smallest or largest data x is already an exact hit.
                y = yData[nearestIdx];
                return true;
            }

            //looking for other points to approximate in either 'linear', or  'inverse' way
            if (x < xData[minIdx])
            {
                //x is less then any data point, including nearestIdx, save the minimum point
                minX = xData[minIdx];
                minY = yData[minIdx];

                //looking for a second smallest point based on nearestIdx if there is more than one points
                if (minIdx > 0) { maxIdx = minIdx - 1; }
                else { maxIdx = 1; }

                // Finds the second-smallest x: the test reduces to xData[maxIdx] > xData[i], and
                // skipping minIdx keeps the smallest point out. The start index (minIdx - 1, or 1)
                // is only a candidate different from minIdx; numData is at least 2 here, so index
                // 1 exists. Example: x {1, 2, 3}, y {10, 20, 30} and x = 0 use (1,10) and (2,20),
                // giving 10 + (0 - 1) * 10 / 1 = 0.
                for (i = 0; i < numData; i++)
                {
                    if (i != minIdx && (xData[maxIdx] - x) > (xData[i] - x))
                    {
                        maxIdx = i;
                    }
                }

                maxX = xData[maxIdx];
                maxY = yData[maxIdx];
            }
            else if (x > xData[maxIdx])
            {
                //x is greater than any data point, including nearestIdx, save the maximum point
                maxX = xData[maxIdx];
                maxY = yData[maxIdx];

                //looking for a second largest point based on nearestIdx if there is more than one points
                if (maxIdx > 0) { minIdx = maxIdx - 1; }
                else { minIdx = 1; }

                // Mirror of the branch above: finds the second-largest x to pair with the largest.
                // Example: the same data with x = 4 uses (2,20) and (3,30), giving 20 + (4 - 2) *
                // 10 / 1 = 40.
                for (i = 0; i < numData; i++)
                {
                    if (i != maxIdx && (x - xData[minIdx]) > (x - xData[i]))
                    {
                        minIdx = i;
                    }
                }

                minX = xData[minIdx];
                minY = yData[minIdx];
            }
            else
            {
                //x array is not in order, looking for two closest data points, one smaller
                //and one larger from the data. (minIdx and maxIdx are local variables)
                minIdx = -1;
                // Here x lies strictly between the smallest and largest data x and matches no
                // point, so a point below and a point above always exist and neither index stays
                // -1. This loop takes the largest x below, and the next loop the smallest x above.
                for (i = 0; i < numData; i++)
                {
                    if ((x - xData[i]) > 0)
                    {
                        if (minIdx < 0) { minIdx = i; }
                        else if ((x - xData[minIdx]) > (x - xData[i])) { minIdx = i; }
                    }
                }
                minX = xData[minIdx];
                minY = yData[minIdx];

                maxIdx = -1;
                for (i = 0; i < numData; i++)
                {
                    if ((xData[i] - x) > 0)
                    {
                        if (maxIdx < 0) { maxIdx = i; }
                        else if ((xData[maxIdx] - x) > (xData[i] - x)) { maxIdx = i; }
                    }
                }
                // Example: x {3, 1, 2}, y {30, 10, 20} and x = 1.5 pick (1,10) and (2,20), giving
                // 15.
                maxX = xData[maxIdx];
                maxY = yData[maxIdx];
            }

            //start to extra/interpolate the data
            y = minY + (x - minX) * (maxY - minY) / (maxX - minX);
            return true;
        }

        /// <summary>
        /// Maps cell (xIndex, yIndex) of a NumberOfXIndex by NumberOfYIndex grid to its place in
        /// the grid turned by dRotation degrees, and returns the turned grid's size. Adding 0.5 and
        /// truncating rounds non-negative angles to the nearest degree, so 89.6 counts as 90, and
        /// 450 reduces to 90. Only 0, 90, 180 and 270 are accepted; other angles, and an index
        /// outside the grid, return false with the outputs unchanged. Example at 90: cell (0,0) of
        /// a 3 x 2 grid becomes (1,0) of a 2 x 3 grid.
        /// </summary>
        static public bool RotateCoordinateIndex(
            int xIndex, int yIndex, int NumberOfXIndex, int NumberOfYIndex, double dRotation,
            ref int xRotatedIndex, ref int yRotatedIndex, ref int NumberOfRotatedXIndex, ref int NumberOfRotatedYIndex)
        {
            int   iRotation = (int)(dRotation + 0.5) % 360;
            switch (iRotation)
            {
                case 0:
                case 90:
                case 180:
                case 270:
                    if (xIndex < 0 || xIndex >= NumberOfXIndex) return false;
                    if (yIndex < 0 || yIndex >= NumberOfYIndex) return false;
                    if (0 == iRotation)
                    {
                          xRotatedIndex = xIndex;
                          yRotatedIndex = yIndex;
                          NumberOfRotatedXIndex = NumberOfXIndex;
                          NumberOfRotatedYIndex = NumberOfYIndex;
                    }
                    else if (90 == iRotation)
                    {
                          xRotatedIndex = NumberOfYIndex - 1 - yIndex;
                          yRotatedIndex = xIndex;
                          NumberOfRotatedXIndex = NumberOfYIndex;
                          NumberOfRotatedYIndex = NumberOfXIndex;
                    }
                    else if (180 == iRotation)
                    {
                          // Both axes are mirrored and the size is kept: in a 3 x 2 grid, cell
                          // (0,0) goes to (2,1).
                          xRotatedIndex = NumberOfXIndex - 1 - xIndex;
                          yRotatedIndex = NumberOfYIndex - 1 - yIndex;
                          NumberOfRotatedXIndex = NumberOfXIndex;
                          NumberOfRotatedYIndex = NumberOfYIndex;
                    }
                    else //270
                    {
                          // At 270, cell (0,0) of a 3 x 2 grid goes to (0,2) of a 2 x 3 grid.
                          xRotatedIndex = yIndex;
                          yRotatedIndex = NumberOfXIndex - 1 - xIndex;
                          NumberOfRotatedXIndex = NumberOfYIndex;
                          NumberOfRotatedYIndex = NumberOfXIndex;

                    }
                    return true;
                default:           
                      return false;
            }
        }

        /// <summary>
        /// Logs an exception, or any other object passed in its place, to trSource as a Critical
        /// event with id -1, then flushes and closes the source. Closing the source also closes its
        /// listeners. It then shows the same text in a message box, which blocks until the user
        /// dismisses it.
        /// </summary>
        static public void HandleExceptionToATraceSource(TraceSource trSource, object o)
        {          
            Exception e = o as Exception; 
            StringBuilder strBuilder;
            if (null != e)
            {
                strBuilder = new StringBuilder(
                    string.Format("\n\tException={0}\n\tMessage={1}\n\tFullText={2}\n\tSource={3}\n\tStackTrace={4}",
                        e.GetType(),  e.Message, e.ToString(),  e.Source, e.StackTrace));

                //Log the exception to TraceSource
                trSource.TraceEvent(TraceEventType.Critical, -1,  strBuilder.ToString());
                trSource.Flush();
                trSource.Close();
            }
            else
            {
                // An object that is not an exception is logged with its type name and ToString
                // text; a null object is written as type "null" with empty text.
                strBuilder = new StringBuilder(
                    string.Format("\n\tException={0}\n\tFullText={1}",
                            null != o ? o.GetType().ToString() : "null", null != o ? o.ToString() : ""));
                //Log the exception to TraceSource
                trSource.TraceEvent(TraceEventType.Critical, -1,  strBuilder.ToString());
                trSource.Flush();
                trSource.Close();
            }
           
            MessageBox.Show(strBuilder.ToString(), "Pelmemex Error");           
        }

        /// <summary>
        /// Turns a file version and an assembly version into display strings. ProductVersion keeps
        /// the first three dot-separated parts of FileVersion. ProductBuild is a timestamp
        /// yyyyMMdd.HHmm that reads Build as days and MinorRevision as half the seconds since
        /// midnight, both from the base date in the code, as in the .NET automatic build and
        /// revision numbering. Returns false with both outputs empty when an argument is null or
        /// FileVersion has fewer than three parts.
        /// </summary>
        static public bool GetVersionAndBuild(string FileVersion, Version  AssemberVersion, 
                                              out string ProductVersion, out string ProductBuild)
        {
            bool bRet = false;
            ProductVersion = "";
            ProductBuild = "";
            if (null == FileVersion || null == AssemberVersion) return bRet;
            DateTime baseDate = new DateTime(2000, 1, 1);

            baseDate = baseDate.AddDays(System.Convert.ToDouble(AssemberVersion.Build));
            // Casting to ushort reads a negative short as 0..65535; the doubled value can reach
            // 131070 seconds, which carries into the following days. Example: revision 18000 adds
            // 36000 seconds, which is 10:00 and is written as ".1000".
            baseDate = baseDate.AddSeconds(System.Convert.ToDouble((ushort)AssemberVersion.MinorRevision) * 2);

            string[] fileVersionStrs = FileVersion.Split('.');
            if (fileVersionStrs.Length >= 3)
            {
                ProductVersion = fileVersionStrs[0] + "." + fileVersionStrs[1] + "." + fileVersionStrs[2];

                ProductBuild = baseDate.Year.ToString();

                if (baseDate.Month < 10) ProductBuild += "0";
                ProductBuild += baseDate.Month.ToString();

                if (baseDate.Day < 10) ProductBuild += "0";
                ProductBuild += baseDate.Day.ToString();
                ProductBuild += ".";

                if (baseDate.Hour < 10) ProductBuild += "0";
                ProductBuild += baseDate.Hour.ToString();

                if (baseDate.Minute < 10) ProductBuild += "0";
                ProductBuild += baseDate.Minute.ToString();

                bRet = true;
            }

            return bRet;
        }
        
        /// <summary>
        /// Exact, case-sensitive search for strName; a null list or a null or empty name returns
        /// false, and entries that are null or not strings are skipped.
        /// </summary>
        static public bool ContainString(ArrayList strNameList, string strName)
        {
	        if ( null == strNameList || null == strName || 1 > strName.Length) return false;
	        for (int i = 0; i < strNameList.Count; i++) 
            {
		        string strBuffer = strNameList[i] as string;
		        if ( null == strBuffer ) continue;
 		        if ( strName == strBuffer) return true;
	        }
	        return false;
        } 

        /// <summary>
        /// Same search over a generic list: null entries are skipped, and == compares ordinally and
        /// case-sensitively.
        /// </summary>
        static public bool ContainString(System.Collections.Generic.List<string>
                                         strNameList, string strName)
        {
	        if ( null == strNameList || null == strName || 1 > strName.Length) return false;
	        for (int i = 0; i < strNameList.Count; i++) 
            {
		        string strBuffer = strNameList[i];
		        if ( null == strBuffer ) continue;
 		        if ( strName == strBuffer) return true;
	        }
	        return false;
        } 
        
        /// <summary>
        /// Initial a OpenFileDialog / a SaveDialog to open at the last folder user saved/opened
        /// </summary>
        /// <param name="RegistryKey">the registry key to save the last folder used</param>
        /// <param name="DefaultDirectory">2.1.1: shall not use a hard code designed for network share</param>
        static public void InitFileDialogPath(FileDialog fileDialog, string RegistryKey, string DefaultDirectory)
        {
            // Does nothing without a dialog or with an empty key. A folder read through
            // RegistryAccess.GetValue wins; otherwise the default is used only if it is longer
            // than one character. With neither, the dialog keeps its own InitialDirectory.
            if (null == fileDialog || null == RegistryKey || 1 > RegistryKey.Length) return;

            string lastFolder;
            if (RegistryAccess.GetValue(RegistryKey, out lastFolder))
            {
                fileDialog.InitialDirectory = lastFolder;
            }
            else if (null != DefaultDirectory && 1 < DefaultDirectory.Length)
                fileDialog.InitialDirectory = DefaultDirectory;
        }

        /// <summary>
        /// Save the folder of the file chosen in a OpenFileDialog / a SaveDialog as the last folder used
        /// </summary>
        /// <param name="RegistryKey">the registry key to save the last folder used</param>
        static public void SaveFileDialogPath(FileDialog fileDialog,string RegistryKey)
        {            
            if (null == fileDialog || null == RegistryKey || 1 > RegistryKey.Length) return;                       

            // Call this after the dialog has returned a file. Only the folder part of FileName is
            // stored, so InitFileDialogPath with the same key can start there next time.
            FileInfo myFileInfo = new FileInfo(fileDialog.FileName);            
            RegistryAccess.SetValue(RegistryKey, myFileInfo.DirectoryName);
        }

        /// <summary>
        /// This is a very specific function to 1.5/3.0 verification only
        /// Directory structure is:
        /// any_pathname/2-Verification Tests\1-SystemTests\11-Repeatability\1.5-100\100
        /// This function is to extract the first parent folder, like here its '1.5-100'
        /// </summary>
        /// <param name="szFileName"></param>
        static public string GetParentFoldName(string szFileName)
        {
            // Returns the name of the folder that directly holds szFileName by cutting the
            // grandparent path off the parent path and removing backslashes. Example:
            // C:\data\run1\a.csv has parent C:\data\run1 and grandparent C:\data, leaving \run1,
            // so the result is run1. Null or empty input returns an empty string.
            if (string.IsNullOrEmpty(szFileName)) return "";

            string parentDir = Directory.GetParent(szFileName).FullName;
            string grandParentDir = Directory.GetParent(parentDir).FullName;
            string shortName = parentDir.Substring(grandParentDir.Length);

            return shortName.Replace("\\", "");
        }

        /// <summary>
        /// Replaces the quoted part of the line by a GUID and stores the text inside the quotes
        /// in guidtable under that GUID, so the line can be split at the delimiter and the
        /// elements restored by CSVPostSplitLine.
        /// </summary>
        static public string CSVPreSplitLine(string line, System.Collections.Hashtable guidtable)
        {
            // With no table the line is returned unchanged. The pattern matches a double-quoted
            // run whose inner quotes are doubled. Group 1 is the text inside the outer quotes,
            // still with doubled quotes, which CSVPostSplitLine undoubles later. Example:
            // 1,"a,b",2 becomes 1,<guid>,2 and splits into three fields.
            string temp = line;

            if (null == guidtable)
            {
                return temp;
            }
            //Use MatchCollection to mark the quoted text with a GUID
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\"((?:[^\"]|\"\")*)\"");
            System.Text.RegularExpressions.MatchCollection collection = regex.Matches(temp, 0);
            for (int pos = 0; pos < collection.Count; pos++)
            {
                // The pattern has one capture group, so every match has two groups and passes this
                // test.
                if (2 == collection[pos].Groups.Count)
                {
                    System.Guid newGuid = System.Guid.NewGuid();
                    // Replace swaps every occurrence of the matched text, so a quoted value that
                    // appears twice on the line is replaced under the first GUID. Later matches of
                    // the same text find nothing to replace, and their table entries never match
                    // an element.
                    temp = temp.Replace(collection[pos].Value, newGuid.ToString());
                    //store GUID key and value in Hash table pair
                    guidtable[newGuid] = collection[pos].Groups[1].Value;
                }
            }

            return ( temp );
        }
        /// <summary>
        /// Restores quoted values after the split. Each element equal to a stored GUID, compared
        /// case-insensitively, is replaced by its stored text; then every element, quoted or not,
        /// has "" turned into ". Null arrays, null tables and null elements are left alone.
        /// </summary>
        static public void CSVPostSplitLine(string [] elements, System.Collections.Hashtable guidtable)
        {
            if (null == elements)
            {
                return;
            }

            if (null == guidtable)
            {
                return;
            }

            for (int e=0; e<elements.Length; e++)
            {
                if (null != elements[e])
                {
                    System.Collections.IDictionaryEnumerator dicEnum = guidtable.GetEnumerator();
                    while(dicEnum.MoveNext() && null!= dicEnum.Key)
                    {
                        if ( elements[e].ToUpper() == dicEnum.Key.ToString().ToUpper())
                        {
                            elements[e] = dicEnum.Value as string;
                        }
                    }
                    elements[e]=elements[e].Replace("\"\"","\"");
                }
            }
        }

        /// <summary>
        /// Quotes value using the delimiter chosen by CSVDelimitor.
        /// </summary>
        static public string DelimitForCSV(string value)
        {
	        return DelimitForCSV (value, CSVDelimitor ());
        }

        /// <summary>
        /// Doubles each quote, then wraps the value in quotes when it contains the delimiter or any
        /// quote; null stays null. Example with ",": a,b becomes "a,b", say "hi" becomes "say
        /// ""hi""", and plain text is returned as it is.
        /// </summary>
        static public string DelimitForCSV(string value, String delimiter)
        {
	        // don't do anything if the incoming value is null;
	        if(null == value)
            {
		        return null;
	        }

	        // Escape quotes first
	        // Any " in the incoming value must be doubled
	        string toReturn = value;
	        toReturn = toReturn.Replace ("\"", "\"\"");

	        // If the value contains the delimiter or a quote at all
	        // We have to embed the value in quotes
	        if(toReturn.Contains (delimiter) || toReturn.Contains ("\"")) 
            {
		        toReturn = "\"" + toReturn + "\"";
	        }

	        return toReturn;
        }

        /// <summary>
        /// Cached delimiter; the empty string means it has not been chosen yet. It is set by the
        /// first CSVDelimitor call and kept for the life of the process.
        /// </summary>
        static private string szCSVDelimitor = "";
        /// <summary>
        /// Chooses ";" when the current culture writes decimals with a comma and "," otherwise,
        /// which keeps comma-decimal numbers from being split as fields. The parameterless
        /// Double.ToString uses the current culture without group separators, so a comma, as in
        /// "100000000000,1", can only be the decimal mark. The choice is cached, so later culture
        /// changes do not affect it.
        /// </summary>
        static public string CSVDelimitor()
        {
            if (szCSVDelimitor == "")
            {
                //This one seems helpful to dermin whether current language version  
                //use different delimator
                Double bignumber = 100000000000.1;
                string strInvariantCultureFormat = bignumber.ToString();
                if (strInvariantCultureFormat.Contains(","))
                {
                    szCSVDelimitor = ";";
                }
                else
                {
                    szCSVDelimitor = ",";
                }
            }
            return szCSVDelimitor;
        }

        /// <summary>
        /// Returns the text between the last '&lt;' and the last '&gt;', so "Pump&lt;12&gt;" gives
        /// "12" and "Pump&lt;&gt;" gives an empty string. Null or empty input, a missing '&gt;', or
        /// a '&gt;' before the last '&lt;' returns null.
        /// </summary>
        static public string ExtractTagIDFromSingleTaggedName(string szName)
        {
            if (string.IsNullOrEmpty(szName)) { return null; }
            
            int CFirstIndex = szName.LastIndexOfAny(new char[] { '<' });
            int CSecondIndex = szName.LastIndexOfAny(new char[] { '>' });

            if (CSecondIndex <= CFirstIndex) { return null; }

            return szName.Substring(CFirstIndex + 1, CSecondIndex - CFirstIndex - 1);
        }

        /// <summary>
        /// Returns the text before the last '&lt;', so "Pump&lt;12&gt;" gives "Pump" and
        /// "&lt;12&gt;" gives an empty string; it returns null under the same conditions as
        /// ExtractTagIDFromSingleTaggedName.
        /// </summary>
        static public string ExtractNameFromSingleTaggedName(string szName)
        {
            if (string.IsNullOrEmpty(szName)) { return null; }

            int CFirstIndex = szName.LastIndexOfAny(new char[] { '<' });
            int CSecondIndex = szName.LastIndexOfAny(new char[] { '>' });

            if (CSecondIndex <= CFirstIndex) { return null; }

            return szName.Substring(0, CFirstIndex);
        }

        /// <summary>
        /// Splits szName at ';' and parses each piece as Name&lt;TagID&gt;, filling the two lists
        /// in parallel. Every piece must give a non-empty name and tag. One bad piece, including
        /// the empty piece after a trailing ';', makes both lists null and returns false. Example:
        /// "A&lt;1&gt;;B&lt;2&gt;" gives names {A, B} and tags {1, 2}.
        /// </summary>
        static public bool ExtractNamesAndTagIDs(string szName, ref List<string> arNames, ref List<string> arTagIDs)
        {
            arNames = null;
            arTagIDs = null;

            if (string.IsNullOrEmpty(szName)) { return false; }

            string[] szSingleTaggedNames = szName.Split(new char[] { ';' });

            bool bResult = false;
            // String.Split never returns null and returns at least one element, so this test holds
            // for any non-empty input.
            if (null != szSingleTaggedNames && szSingleTaggedNames.Length > 0)
            {
                bResult = true;
                arNames = new List<string>();
                arTagIDs = new List<string>();

                for (int i = 0; i < szSingleTaggedNames.Length; i++)
                {
                    string szTagID = ExtractTagIDFromSingleTaggedName(szSingleTaggedNames[i]);
                    string szName1 = ExtractNameFromSingleTaggedName(szSingleTaggedNames[i]);
                    if (!string.IsNullOrEmpty(szTagID)  && !string.IsNullOrEmpty(szName1))
                    {
                        arNames.Add(szName1);
                        arTagIDs.Add(szTagID);
                    }
                    else
                    {
                        bResult = false;
                        break;
                    }
                }
            }

            if (bResult == false)
            {
                arNames = null;
                arTagIDs = null;
            }

            return bResult;
        }
    }
    #endregion Class CUtilities
}
