/*
 * Loads plate definition CSV files into static state that callers then read through the static
 * getters. SetCSV records the plate type, checks the extension and hands the path to one of three
 * readers (sample, detector or immuno). Each reader walks the file line by line. Header lines go
 * through FindContent into the shared PlateInfo. Well rows become WellInfo or ImmunoWellInfo
 * records in static lists. All results persist across calls until ClearPlateReader resets them, so
 * the expected order is ClearPlateReader, then SetCSV, then the getters.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;


//
//  This class is the utility class to read plate definition file.
//

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Every member that holds data is static, so one file's results are shared by the whole
    /// process and every instance sees the same values.
    /// </summary>
    public class PlateReader
    {
        /// <summary>
        /// Holds sample wells, and also detector wells that follow the first Probe Type line;
        /// GetPlateWells and GetProbe1Wells both return this list.
        /// </summary>
        private static List<WellInfo> m_listWells = new List<WellInfo>();
        /// <summary>
        /// Detector wells that follow the second or any later Probe Type line, because the detector
        /// reader only checks whether the probe count equals one.
        /// </summary>
        private static List<WellInfo> m_listWells2 = new List<WellInfo>();
        private static List<WellInfo> m_listWells3 = new List<WellInfo>();
        /// <summary>
        /// Receives the second cell of each Probe Type line in file order, so its count matches
        /// m_nProbeCount.
        /// </summary>
        private static List<string> m_listProbeNames = new List<string>();
        /// <summary>
        /// Filled only by the immuno reader, one entry per well row after the Well Location header.
        /// </summary>
        private static List<ImmunoWellInfo> m_listWellsForImmuno = new List<ImmunoWellInfo>();
        /// <summary>
        /// Updated in place by FindContent rather than replaced, so a reference obtained from
        /// GetPlateInfo reflects later reads and resets.
        /// </summary>
        private static PlateInfo m_plateInfo = new PlateInfo();

        /// <summary>
        /// Header keys are matched as substrings anywhere in a line, not as whole first cells.
        /// </summary>
        private static readonly string FILE_FORMAT = "File Format";
        private static readonly string PLATE_NAME = "Plate Name";
        private static readonly string BARCODE = "Barcode ID";
        private static readonly string DESCRIPTION = "Description";
        private static readonly string PLATE_TYPE = "Plate Type";
        private static readonly string PROBE_TYPE = "Probe Type";

        // Plate types
        public enum ePlateType
        {
            /// <summary>
            /// The readers and FindContent compare against this value, and FindContent picks the
            /// word the File Format cell must contain from it.
            /// </summary>
            eSample,
            eDetector,
            eDID,
            eSNP,
            eImmuno
        }

        // Plate formats
        public enum ePlateFormat
        {
            eSBS96,
            eInlets,
            eSBS384
        }
        /// <summary>
        /// Set by SetCSV before any reading, and consulted on every line by the readers and by
        /// FindContent.
        /// </summary>
        private static PlateReader.ePlateType m_plateType;
        /// <summary>
        /// Counts Probe Type lines seen; in the detector reader it also gates data rows (none are
        /// kept while it is zero) and chooses which list they go to.
        /// </summary>
        private static int m_nProbeCount;
        /// <summary>
        /// Set only by the Plate Type branch of FindContent.
        /// </summary>
        private static PlateReader.ePlateFormat m_plateFormat;

        // Plate fields
        enum ePlateField
        {
            /// <summary>
            /// The numeric values are passed as int to FindContent and select its switch case.
            /// </summary>
            eFILE_FORMAT,
            ePLATE_NAME,
            eBARCODE,
            eDESCRIPTION,
            ePLATE_TYPE
        }

        /// <summary>
        /// Holds no state of its own; all work is done through the static members.
        /// </summary>
        public PlateReader()
        {
            
        }

        /// <summary>
        /// Reads an immuno plate file: header lines fill PlateInfo until a line containing Well
        /// Location appears, and every later line is treated as a well row.
        /// </summary>
        private static void ReadImmunoSampleReagentPlateDefinitionFile(string szFilePath)
        {
            StreamReader sr = null;

            // A missing file raises FileNotFoundException, which derives from IOException, so it
            // surfaces as a PlateReaderException with the same message.
            try
            {
                sr = new StreamReader(szFilePath);
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string szLine;

            try
            {
                // Only this first read is wrapped; IOExceptions from the reads inside the loop
                // propagate unchanged.
                szLine = sr.ReadLine();
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string[] sep = new string[] { Utilities.CSVDelimitor() };
            string[] items;

            // Switches once from header mode to well mode and never switches back for the rest of
            // the file.
            bool bWellList = false;

            while (szLine != null)
            {
                // m_plateType was set by SetCSV before this call, so this test has the same
                // outcome on every line.
                if ( m_plateType == ePlateType.eImmuno )
                {
                    if (!bWellList)
                    {
                        // The Well Location line is the column heading row, so it is skipped
                        // rather than stored as a well.
                        if (szLine.IndexOf("Well Location") > -1)
                        {
                            bWellList = true;
                            szLine = sr.ReadLine();
                            continue;
                        }

                        // Each header line is offered to all five keys; only the ones whose text
                        // occurs in the line act, and each throws PlateReaderException on a
                        // malformed line.
                        FindContent(szLine, FILE_FORMAT, (int)ePlateField.eFILE_FORMAT);
                        FindContent(szLine, PLATE_NAME, (int)ePlateField.ePLATE_NAME);
                        FindContent(szLine, BARCODE, (int)ePlateField.eBARCODE);
                        FindContent(szLine, DESCRIPTION, (int)ePlateField.eDESCRIPTION);
                        FindContent(szLine, PLATE_TYPE, (int)ePlateField.ePLATE_TYPE);
                    }

                    if (bWellList)
                    {
                        // A fresh table per line links the pre-split and post-split passes of
                        // Utilities for that line only.
                        Hashtable ht = new Hashtable();
                        szLine = Utilities.CSVPreSplitLine(szLine, ht);

                        items = szLine.Split(sep, StringSplitOptions.None);

                        Utilities.CSVPostSplitLine(items, ht);

                        // Rows whose first cell is empty are dropped, which also skips blank
                        // lines; cells past the third are ignored.
                        if (items.Length >= 1 && !string.IsNullOrEmpty(items[0]))
                        {
                            // Missing trailing cells become empty strings, e.g. "A1,Buffer" gives
                            // location A1, name Buffer and comment "".
                            if (items.Length == 1)
                            {
                                m_listWellsForImmuno.Add(new ImmunoWellInfo(items[0],
                                                                  "", "" ));
                            }
                            else
                                if (items.Length == 2)
                                {
                                    m_listWellsForImmuno.Add(new ImmunoWellInfo(items[0],
                                                                      items[1], ""));
                                }
                                else
                                {
                                    m_listWellsForImmuno.Add(new ImmunoWellInfo(items[0],
                                                                      items[1], items[2] ));
                                }


                        }
                    }
                }
                

                szLine = sr.ReadLine();
            }


            sr.Close();
        }

        /// <summary>
        /// Same two-phase structure as the immuno reader, but rows become WellInfo records in
        /// m_listWells with up to four cells.
        /// </summary>
        private static void ReadSamplePlateDefinitionFile(string szFilePath)
        {
            StreamReader sr = null;

            try
            {
                sr = new StreamReader(szFilePath);
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string szLine;

            try
            {
                szLine = sr.ReadLine();
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string[] sep = new string[] { Utilities.CSVDelimitor() };
            string[] items;

            bool bWellList = false;

            while (szLine != null)
            {
                if (m_plateType == ePlateType.eSample)
                {
                    if (!bWellList)
                    {
                        if (szLine.IndexOf("Well Location") > -1)
                        {
                            bWellList = true;
                            szLine = sr.ReadLine();
                            continue;
                        }

                        FindContent(szLine, FILE_FORMAT, (int)ePlateField.eFILE_FORMAT);
                        FindContent(szLine, PLATE_NAME, (int)ePlateField.ePLATE_NAME);
                        FindContent(szLine, BARCODE, (int)ePlateField.eBARCODE);
                        FindContent(szLine, DESCRIPTION, (int)ePlateField.eDESCRIPTION);
                        FindContent(szLine, PLATE_TYPE, (int)ePlateField.ePLATE_TYPE);
                    }

                    if (bWellList)
                    {
                        Hashtable ht = new Hashtable();
                        szLine = Utilities.CSVPreSplitLine(szLine, ht);

                        items = szLine.Split(sep, StringSplitOptions.None);

                        Utilities.CSVPostSplitLine(items, ht);

                        // A row such as "B2,S1,10" yields location B2, name S1, concentration 10
                        // and an empty type; a fifth cell or more is ignored.
                        if (items.Length >= 1 && !string.IsNullOrEmpty(items[0]))
                        {
                            if (items.Length == 1)
                            {
                                m_listWells.Add(new WellInfo(items[0],
                                                                  "", "", ""));
                            }
                            else
                                if (items.Length == 2)
                                {
                                    m_listWells.Add(new WellInfo(items[0],
                                                                      items[1], "", ""));
                                }
                                else
                                    if (items.Length == 3)
                                    {
                                        m_listWells.Add(new WellInfo(items[0],
                                                                          items[1], items[2], ""));
                                    }
                                    else
                                    {
                                        m_listWells.Add(new WellInfo(items[0],
                                                                          items[1], items[2], items[3]));
                                    }


                        }
                    }
                }

                szLine = sr.ReadLine();
            }


            sr.Close();
        }

        /// <summary>
        /// Reads a detector file, which has no single header-to-wells switch: every line except
        /// Well Location headings goes through the header keys and the probe check before it may be
        /// kept as a well row.
        /// </summary>
        private static void ReadDetectorPlateDefinitionFile(string szFilePath)
        {
            StreamReader sr = null;

            try
            {
                sr = new StreamReader(szFilePath);
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string szLine;

            try
            {
                szLine = sr.ReadLine();
            }
            catch (IOException e)
            {
                throw new PlateReaderException(e.Message);
            }

            string[] sep = new string[] { Utilities.CSVDelimitor() };

            while (szLine != null)
            {
                if (m_plateType == ePlateType.eDetector)
                {
                    // Any Well Location heading is skipped wherever it appears, so each probe
                    // section may repeat its own heading row.
                    if (szLine.IndexOf("Well Location") > -1)
                    {
                        szLine = sr.ReadLine();
                        continue;
                    }

                    // These run on every line, including rows after probe sections start, so any
                    // line containing one of the header keys is also treated as that header field.
                    FindContent(szLine, FILE_FORMAT, (int)ePlateField.eFILE_FORMAT);
                    FindContent(szLine, PLATE_NAME, (int)ePlateField.ePLATE_NAME);
                    FindContent(szLine, BARCODE, (int)ePlateField.eBARCODE);
                    FindContent(szLine, DESCRIPTION, (int)ePlateField.eDESCRIPTION);
                    FindContent(szLine, PLATE_TYPE, (int)ePlateField.ePLATE_TYPE);

                    // A Probe Type line starts a new probe section and is never stored as a well.
                    if (FindProbe(szLine, PROBE_TYPE))
                    {
                        szLine = sr.ReadLine();
                        continue;
                    }

                    // Rows before the first Probe Type line are not kept.
                    if (m_nProbeCount > 0)
                    {
                        Hashtable ht = new Hashtable();
                        szLine = Utilities.CSVPreSplitLine(szLine, ht);

                        string[] items = szLine.Split(sep, StringSplitOptions.None);

                        Utilities.CSVPostSplitLine(items, ht);

                        if (items.Length >= 1 && items[0] != "" )
                        {
                            // Third cell goes to Type with Concentration left empty, e.g.
                            // "C4,FAM,X" gives location C4, name FAM, concentration "" and type X.
                            if (m_nProbeCount == 1)
                            {
                                if (items.Length == 1)
                                {
                                    m_listWells.Add(new WellInfo(items[0],
                                                                  "", "", ""));
                                }
                                else
                                    if (items.Length == 2)
                                    {
                                        m_listWells.Add(new WellInfo(items[0],
                                                                          items[1], "", ""));
                                    }
                                    else
                                    {
                                        m_listWells.Add(new WellInfo(items[0],
                                                                          items[1], "", items[2]));
                                    }
                            }
                            else
                                if (items.Length == 1)
                                {
                                    // Reached whenever the probe count is two or more, so rows of
                                    // a third probe section also land in m_listWells2.
                                    m_listWells2.Add(new WellInfo(items[0],
                                                                  "", "", ""));
                                }
                                else
                                    if (items.Length == 2)
                                    {
                                        m_listWells2.Add(new WellInfo(items[0],
                                                                          items[1], "", ""));
                                    }
                                    else
                                    {
                                        m_listWells2.Add(new WellInfo(items[0],
                                                                          items[1], "", items[2]));
                                    }
                        }
                    }
                }

                szLine = sr.ReadLine();
            }

            sr.Close();
        }

        /// <summary>
        /// Returns the live list, not a copy, so later reads append to it and ClearPlateReader
        /// empties it.
        /// </summary>
        public static List<string> GetProbeNames()
        {
            return m_listProbeNames;
        }

        /// <summary>
        /// Returns true and records the probe when szTarget occurs in the line; a matching line
        /// with fewer than two cells throws.
        /// </summary>
        private static bool FindProbe(string szLine, string szTarget)
        {
            bool bFound = false;
            string[] sep = new string[] { Utilities.CSVDelimitor() };

            if (szLine.IndexOf(szTarget) > -1)
            {
                Hashtable ht = new Hashtable();
                szLine = Utilities.CSVPreSplitLine(szLine, ht);

                string[] items = szLine.Split(sep, StringSplitOptions.None);

                Utilities.CSVPostSplitLine(items, ht);

                if (items.Length < 2)
                {
                    throw new PlateReaderException("Detector plate format incorrect.");
                }

                // Only the second cell is used as the probe name; further cells are ignored.
                m_listProbeNames.Add(items[1]);
                m_nProbeCount++;
                bFound = true;
            }

            return bFound;
        }

        /// <summary>
        /// Applies one header field when szTarget occurs in the line, validating the value and
        /// storing it in m_plateInfo.
        /// </summary>
        private static void FindContent(string szLine, string szTarget, int nPlateField)
        {
            string[] sep = new string[] { Utilities.CSVDelimitor() };

            if (szLine.IndexOf(szTarget) > -1)
            {
                Hashtable ht = new Hashtable();
                szLine = Utilities.CSVPreSplitLine(szLine, ht);

                string[] items = szLine.Split(sep, StringSplitOptions.None);

                Utilities.CSVPostSplitLine(items, ht);

                // The two branches differ only in message: every plate type other than sample
                // reports a detector format error.
                if (m_plateType == ePlateType.eSample)
                {
                    if (items.Length < 2)
                    {
                        throw new PlateReaderException("Sample plate format incorrect.");
                    }
                }
                else
                {
                    if (items.Length < 2)
                    {
                        throw new PlateReaderException("Detector plate format incorrect.");
                    }
                }

                switch (nPlateField)
                {
                    case (int)ePlateField.eFILE_FORMAT:
                        // The value only has to contain the type word, e.g. "Sample Plate v2"
                        // passes for a sample plate; a type with no listed word throws.
                        if (m_plateType == ePlateType.eSample)
                        {
                            if (items[1].IndexOf("Sample") < 0)
                            {
                                throw new PlateReaderException("Wrong csv plate type.");
                            }
                        }
                        else if (m_plateType == ePlateType.eDetector)
                        {
                            if (items[1].IndexOf("Detector") < 0)
                            {
                                throw new PlateReaderException("Wrong csv plate type.");
                            }
                        }
                        else if (m_plateType == ePlateType.eSNP)
                        {
                            if (items[1].IndexOf("GenoType") < 0)
                            {
                                throw new PlateReaderException("Wrong csv plate type.");
                            }
                        }
                        else if (m_plateType == ePlateType.eDID)
                        {
                            if (items[1].IndexOf("Digital Array") < 0)
                            {
                                throw new PlateReaderException("Wrong csv plate type.");
                            }
                        }
                        else if (m_plateType == ePlateType.eImmuno)
                        {
                            if (items[1].IndexOf("Immuno") < 0)
                            {
                                throw new PlateReaderException("Wrong csv plate type.");
                            }
                        }
                        else
                        {
                            throw new PlateReaderException("Wrong csv plate type.");
                        }

                        m_plateInfo.FileFormat = items[1];
                        break;

                    case (int)ePlateField.ePLATE_NAME:
                        // An empty name is rejected; barcode and description below accept any
                        // value, including empty.
                        if (items[1] == "")
                        {
                            throw new PlateReaderException("Name can not be empty.");
                        }

                        m_plateInfo.Name = items[1];
                        break;

                    case (int)ePlateField.eBARCODE:
                        m_plateInfo.Barcode = items[1];
                        break;

                    case (int)ePlateField.eDESCRIPTION:
                        m_plateInfo.Description = items[1];
                        break;

                    case (int)ePlateField.ePLATE_TYPE:
                        // The first matching token wins and sets the format; the raw cell text is
                        // stored as PlateType.
                        if (items[1].Contains("SBS96"))
                        {
                            m_plateFormat = ePlateFormat.eSBS96;
                        }
                        else if (items[1].Contains("SBS384"))
                        {
                            m_plateFormat = ePlateFormat.eSBS384;
                        }
                        else if (items[1].Contains("Inlets"))
                        {
                            m_plateFormat = ePlateFormat.eInlets;
                        }
                        else
                        {
                            throw new PlateReaderException("Wrong plate type.");
                        }

                        m_plateInfo.PlateType = items[1];
                        break;
                }
            }
        }

        /// <summary>
        /// Counts Probe Type lines across all reads since the last ClearPlateReader.
        /// </summary>
        public static int GetProbeCount()
        {
            return m_nProbeCount;
        }

        public static List<WellInfo> GetPlateWells()
        {
            return m_listWells;
        }

        /// <summary>
        /// Returns the same list as GetPlateWells, since first-probe detector wells share it with
        /// sample wells.
        /// </summary>
        public static List<WellInfo> GetProbe1Wells()
        {
            return m_listWells;
        }

        /// <summary>
        /// Holds wells from every probe section after the first.
        /// </summary>
        public static List<WellInfo> GetProbe2Wells()
        {
            return m_listWells2;
        }

        public static List<WellInfo> GetProbe3Wells()
        {
            return m_listWells3;
        }

        /// <summary>
        /// Live list filled by the immuno reader.
        /// </summary>
        public static List<ImmunoWellInfo> GetImmunoWells()
        {
            return m_listWellsForImmuno;
        }

        /// <summary>
        /// Entry point: validates the path and reads the file, adding to whatever earlier calls
        /// left in the static state.
        /// </summary>
        public static void SetCSV(string szFilePath, ePlateType plateType)
        {
            // Assigned before the extension check, so the type changes even when the call then
            // throws.
            m_plateType = plateType;

            // Case-sensitive, so a path ending in ".CSV" is rejected.
            if (!szFilePath.EndsWith(".csv"))
            {
                throw new PlateReaderException("Wrong file type.");
            }

            // Only sample, detector and immuno types have readers; for eSNP or eDID no file is
            // read and only m_plateType changes.
            if (plateType == ePlateType.eSample)
            {
                ReadSamplePlateDefinitionFile(szFilePath);
            }
            else
                if (plateType == ePlateType.eDetector)
                {
                    ReadDetectorPlateDefinitionFile(szFilePath);
                }
                else
                    if (plateType == ePlateType.eImmuno)
                {
                    ReadImmunoSampleReagentPlateDefinitionFile(szFilePath);
                }
              
        }

        /// <summary>
        /// Returns the shared instance that FindContent updates in place.
        /// </summary>
        public static PlateInfo GetPlateInfo()
        {
            return m_plateInfo;
        }

        /// <summary>
        /// Empties the lists, probe names, probe count and header strings so the next SetCSV starts
        /// from a blank state; the PlateInfo object is reused, not replaced.
        /// </summary>
        public static void ClearPlateReader()
        {
            m_listWells.Clear();
            m_listWells2.Clear();
            m_listProbeNames.Clear();
            m_listWellsForImmuno.Clear();
            m_plateInfo.Barcode = "";
            m_plateInfo.Description = "";
            m_plateInfo.FileFormat = "";
            m_plateInfo.Name = "";
            m_plateInfo.PlateType = "";
            m_nProbeCount = 0;
        }
    }

    /// <summary>
    /// Header values of one plate file, kept as the raw cell text read from the file.
    /// </summary>
    public class PlateInfo
    {
        private string m_szFileFormat;
        private string m_szName;
        private string m_szBarcode;
        private string m_szDescription;
        private string m_szPlateType;

        public PlateInfo()
        {
            m_szFileFormat = String.Empty;
            m_szName = String.Empty;
            m_szBarcode = String.Empty;
            m_szDescription = String.Empty;
            m_szPlateType = String.Empty;
        }

        public PlateInfo(string szFileFormat, string szName, string szBarcode, string szDescription, string szPlateType)
        {
            m_szFileFormat = szFileFormat;
            m_szName = szName;
            m_szBarcode = szBarcode;
            m_szDescription = szDescription;
            m_szPlateType = szPlateType;
        }

        public string FileFormat
        {
            get
            {
                return m_szFileFormat;
            }

            set
            {
                m_szFileFormat = value;
            }
        }

        public string Name
        {
            get
            {
                return m_szName;
            }

            set
            {
                m_szName = value;
            }
        }

        public string Barcode
        {
            get
            {
                return m_szBarcode;
            }

            set
            {
                m_szBarcode = value;
            }
        }

        public string Description
        {
            get
            {
                return m_szDescription;
            }

            set
            {
                m_szDescription = value;
            }
        }

        public string PlateType
        {
            get
            {
                return m_szPlateType;
            }

            set
            {
                m_szPlateType = value;
            }
        }
    }

    /// <summary>
    /// One well row of a sample or detector file; cells missing from the row are empty strings.
    /// </summary>
    public class WellInfo
    {
        private string m_szLocation;
        private string m_szName;
        private string m_szConcentration;
        private string m_szType;

        public WellInfo()
        {
            m_szLocation = String.Empty;
            m_szName = String.Empty;
            m_szConcentration = String.Empty;
            m_szType = String.Empty;
        }

        /// <summary>
        /// Arguments are stored as given; the readers pass "" for any cell a row lacks.
        /// </summary>
        public WellInfo(string szLocation, string szName, string szConcentration, string szType)
        {
            m_szLocation = szLocation;
            m_szName = szName;
            m_szConcentration = szConcentration;
            m_szType = szType;
        }

        public string Location
        {
            get
            {
                return m_szLocation;
            }

            set
            {
                m_szLocation = value;
            }
        }

        public string Name
        {
            get
            {
                return m_szName;
            }

            set
            {
                m_szName = value;
            }
        }

        public string Concentration
        {
            get
            {
                return m_szConcentration;
            }

            set
            {
                m_szConcentration = value;
            }
        }

        public string Type
        {
            get
            {
                return m_szType;
            }

            set
            {
                m_szType = value;
            }
        }
    }

    /// <summary>
    /// One well row of an immuno file: location, name and comment.
    /// </summary>
    public class ImmunoWellInfo
    {
        private string m_szLocation;
        private string m_szName;
        private string m_szComment;

        public ImmunoWellInfo()
        {
            m_szLocation = String.Empty;
            m_szName = String.Empty;
            m_szComment = String.Empty;
        }

        public ImmunoWellInfo(string szLocation, string szName, string szComment )
        {
            m_szLocation = szLocation;
            m_szName = szName;
            m_szComment = szComment;
        }

        public string Location
        {
            get
            {
                return m_szLocation;
            }

            set
            {
                m_szLocation = value;
            }
        }

        public string Name
        {
            get
            {
                return m_szName;
            }

            set
            {
                m_szName = value;
            }
        }

        public string Comment
        {
            get
            {
                return m_szComment;
            }

            set
            {
                m_szComment = value;
            }
        }
    }

    #region Exception classes

    /// <summary>
    /// Raised for file access errors on open and first read, and for every format or validation
    /// failure found while reading a plate file.
    /// </summary>
    public class PlateReaderException : Exception
    {
        public PlateReaderException()
        {
        }

        public PlateReaderException(string szMessage)
            : base(szMessage)
        {
        }
    }

    #endregion
}
