/*
 * Loads an analysis protocol from a parsed XML tree, runs its algorithm pipeline and writes the
 * results as delimited text. Initialize builds the info, application type, data, choice and
 * algorithm definitions from the XML, checks that their names and types agree, then sets defaults.
 * The algorithm runners pass named data objects from m_dataObjectList into
 * Algorithm.ExcuteAlgorithm, creating each output object in its slot first. Earlier algorithms
 * must therefore produce the objects that later ones read. The Export methods read those objects
 * by data name and append well-by-well tables to one file, one table per color.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;

using System.Collections;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;
using ModuleManagement;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	[Serializable]
	public class CZenrevioAppDefinition : CZenrevioBase
	{
		/// <summary>
		/// Grid sizes default to -1, so loops bounded by them run zero times until they are set.
		/// </summary>
		public ArrayList m_reserved;
		public string m_strSoftwareVersion;
		public string m_strSoftwareBuildVersion;

		public int m_iNumXWells = -1;
		public int m_iNumYWells = -1;
		public int m_iNumShoots = -1;
        public int m_iNumColors = -1;
        /// <summary>
        /// OptionalField lets older serialized streams without the block counts still load;
        /// SetOptionalDataToDefault then raises any value below 1 to 1.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public int m_iNumXBlocks = -1;
        [System.Runtime.Serialization.OptionalField]
        public int m_iNumYBlocks = -1;
	
		public CZenrevioAppInfo m_appInfo;
		public CZenrevioAppType m_appType;

		/// <summary>
		/// m_dataList holds the declared data definitions. m_dataObjectList is sized to match it,
		/// and the object for definition i sits at index i. It is null until an algorithm lists
		/// that name as an output.
		/// </summary>
		public CZenrevioData[] m_dataList;
		public CZenrevioChoice[] m_choiceList;
		public CZenrevioAlgorithm[] m_algList;
		public ZenrevioData_base[] m_dataObjectList;
		/// <summary>
		/// Dimensions handed to DataAllocations.CreateData for every output object; nothing in this
		/// class fills it.
		/// </summary>
		public ArrayList m_alDims;
		/// <summary>
		/// Indexed by color number. Index 0 is the passive reference and the probes start at 1.
		/// </summary>
		public string[] m_strDyes;
		public Size m_szChamber;
		public double m_dCtThresholdDefault;
		public C2DDouble m_dCtThresholdDetectorDefault;
		public double m_dQualityThresholdDefault;

        /// <summary>
        /// The accessors forward handlers to Algorithm.chamberFinder. No handler is kept on this
        /// object, so none becomes part of its serialized state.
        /// </summary>
        public event OnVelnoRiaReportProgress BackendReportProgress
        {
            add
            {
                Algorithm.chamberFinder.BackendReportProgress += value;
            }
            remove
            {
                Algorithm.chamberFinder.BackendReportProgress -= value;
            }
        }

		/// <summary>
		/// NonSerialized, so the flag comes back false after deserialization, whatever it held when
		/// saved.
		/// </summary>
		[NonSerialized] public bool m_bInitManualThreshold = false;

		public CZenrevioAppDefinition()
		{}

		// Initialization from the XML protocol file.
	
		public override eAnalysisERROR Initialize(CXMLElement nl)
		{
			// The root element must be the VelnoRia tag. Its children may come in any order. Names
			// not listed below are ignored, and a repeated element replaces what an earlier one
			// built.
			if (CheckInput("VelnoRia", nl) != eAnalysisERROR.OK) 
				return eAnalysisERROR.VELNORIA_XML_TAG_MISSING;

			for (int  i = 0; i < nl.Count; i++)
			{
				CXMLElement nl1 = (CXMLElement)nl[i];
				if (nl1.m_strElementName == "Info")
				{
					m_appInfo = new CZenrevioAppInfo();
					eAnalysisERROR eErr = m_appInfo.Initialize(nl1);
					if (eErr != eAnalysisERROR.OK) return eErr;
				}
				else if (nl1.m_strElementName == "Application")
				{
					m_appType = new CZenrevioAppType();
					eAnalysisERROR eErr = m_appType.Initialize(nl1);
					if (eErr != eAnalysisERROR.OK) return eErr;
				}
				else if (nl1.m_strElementName == "DataList")
				{
					// One definition per child element, in document order. That order fixes the
					// index each data object gets in m_dataObjectList.
					m_dataList = new CZenrevioData[nl1.Count];
					for (int j = 0; j < nl1.Count; j++)
					{
						m_dataList[j] = new CZenrevioData();
						CXMLElement nl2 = (CXMLElement)nl1[j];
						eAnalysisERROR eErr = m_dataList[j].Initialize(nl2);
						if (eErr != eAnalysisERROR.OK) return eErr;
					}
				}
				else if (nl1.m_strElementName == "ChoiceList")
				{
					m_choiceList = new CZenrevioChoice[nl1.Count];
					for (int j = 0; j < nl1.Count; j++)
					{					
						m_choiceList[j] = new CZenrevioChoice();
						eAnalysisERROR eErr = m_choiceList[j].Initialize((CXMLElement)nl1[j]);
						if (eErr != eAnalysisERROR.OK) return eErr;
					}
				}
				else if (nl1.m_strElementName == "AlgorithmList")
				{
					m_algList = new CZenrevioAlgorithm[nl1.Count];
					for (int j = 0; j < nl1.Count; j++)
					{
						m_algList[j] = new CZenrevioAlgorithm();
						eAnalysisERROR eErr = m_algList[j].Initialize((CXMLElement)nl1[j]);
						// The version is looked up by algorithm name before the error check, so it
						// is filled even when Initialize of that entry fails.
						FillAlgorithmVersionInfo(m_algList[j]);
						if (eErr != eAnalysisERROR.OK) return eErr;
					}
					
				}
			}

			eAnalysisERROR err;
			// The object list must exist before validation and execution because every lookup
			// below is sized by it.
			err = InitObjectList();
			if (err != eAnalysisERROR.OK) return err;

			// The checks run in a fixed order and stop at the first failure. Defaults are computed
			// only when every check passes.
			err = CheckDataTypes();
			if (err != eAnalysisERROR.OK) return err;
			err = CheckChoiceNames();
			if (err != eAnalysisERROR.OK) return err;
			err = CheckAlgorithmNames();
			if (err != eAnalysisERROR.OK) return err;
			err = CheckAlgorithmDataNames();
			if (err != eAnalysisERROR.OK) return err;

			InitializeDefaults();
			
			return eAnalysisERROR.OK;
		}

		/// <summary>
		/// Runs every algorithm in list order and stops at the first non-OK result. Disabled
		/// algorithms are skipped inside ExcuteAlgorithmByIndex and count as success.
		/// </summary>
		public eAnalysisERROR ExcuteCommandList()
		{
			eAnalysisERROR eErr;
			for (int i = 0; i < m_algList.Length; i++)
			{
				eErr = ExcuteAlgorithmByIndex(i);
				if (eErr != eAnalysisERROR.OK) return eErr;
			}
			return eAnalysisERROR.OK;
		}
		/// <summary>
		/// With the SpecialFileProcess registry value equal to "True" and only Ctrl held, this
		/// always returns false. Otherwise a non-null app with more than five data, algorithm and
		/// object entries is accepted outright. Any other app must match this one's three list
		/// lengths, for example 4/6/4 against 4/6/4.
		/// </summary>
		public bool IsGeneratedBySameFramework(CZenrevioAppDefinition app)
		{
			bool bSpecialProcess = false;
			string strSpecial = "";
			if (RegistryAccess.GetValue(RegistryAccess.SpecialFileProcess, out strSpecial)==true)
			{
				if (strSpecial == "True")
				{
					bSpecialProcess = true;
				}
			}

			if (Control.ModifierKeys == Keys.Control)
			{
				if (bSpecialProcess)
				{
					return false;
				}
			}

 			if ( app == null ) return false;
			// This shortcut tests only app's own lengths, so a large app passes even if this
			// object's lists differ in size.
			if (app.m_dataList.Length > 5 && app.m_algList.Length > 5 &&
				app.m_dataObjectList.Length>5)
				return true;
			if (m_dataList.Length != app.m_dataList.Length) 
				return false;
			if (m_algList.Length != app.m_algList.Length)
				return false;
			if (m_dataObjectList.Length != app.m_dataObjectList.Length)
				return false;

			return true;
		}

		/// <summary>
		/// Exact, case-sensitive match that returns the first matching index, or -1 when none
		/// matches.
		/// </summary>
		public int GetDataIndexFromName(string str)
		{
			int idx=-1;
			for (int i=0; i<m_dataList.Length; i++)
			{
				if (str == m_dataList[i].Name) 
				{
					idx = i;
					break;
				}
			}
			return idx;
		}

		/// <summary>
		/// The bare catch turns any exception here into OUT_OF_PARAMETER_MEMORY. That includes the
		/// one raised when no DataList element set m_dataList.
		/// </summary>
		public eAnalysisERROR InitObjectList()
		{
			try 
			{
				m_dataObjectList = new ZenrevioData_base[m_dataList.Length];
			}
			catch
			{
				return eAnalysisERROR.OUT_OF_PARAMETER_MEMORY;
			}
			return eAnalysisERROR.OK;
		}
		/// <summary>
		/// A disabled algorithm returns OK without running, so callers cannot tell a skip from a
		/// successful run.
		/// </summary>
		public eAnalysisERROR ExcuteAlgorithmByName(string strAlgName)
		{
			int idx = GetAlgoirthmIndexFromName(strAlgName);
			if (idx == -1) 
			{
				return eAnalysisERROR.Invalid_ALGORITHM_NAME;
			}
			if (m_algList[idx].UseAlgorithm==false)
			{
				return eAnalysisERROR.OK;
			}
			return ExcuteAlgorithmByIndex(idx);
		}

		/// <summary>
		/// Reruns the named algorithm and every later one so that outputs downstream of it are
		/// recomputed. With 10 algorithms and idx 7, indices 7 to 9 run and the progress bar gets 3
		/// steps. A failure returns at once, leaving the inner progress loop unfinished.
		/// </summary>
		public eAnalysisERROR UpdateResultsFromAlgorithmName(string strAlgName)
		{
			int idx = GetAlgoirthmIndexFromName(strAlgName);
			if (idx == -1)
			{
				return eAnalysisERROR.Invalid_ALGORITHM_NAME;
			}
			
			eAnalysisERROR eErr = eAnalysisERROR.OK;
		
			int iProcLength = m_algList.Length - (int)idx;

			ProgressForm.Singleton.BeginInnerLoop("Performing Analysis", iProcLength);
			for (int i = idx; i < m_algList.Length; i++)
			{
				eErr = ExcuteAlgorithmByIndex(i);
				if (eErr != eAnalysisERROR.OK) return eErr;

				ProgressForm.Singleton.StepInnerLoop();
			}
			
			return eAnalysisERROR.OK;
		}

		public eAnalysisERROR InputAlgorithmParameters(string strAlgName, object obj)
		{
			return eAnalysisERROR.OK;
		}
		
		/// <summary>
		/// Same first-match, case-sensitive search as GetDataIndexFromName, applied to algorithm
		/// names.
		/// </summary>
		public int GetAlgoirthmIndexFromName(string strAlgName)
		{
			int idx=-1;
			for (int i=0; i<m_algList.Length; i++)
			{
				if (strAlgName == m_algList[i].Name) 
				{
					idx = i;
					break;
				}
			}
			return idx;		
		}

		/// <summary>
		/// Writes the dose-meter table with probe names, then raw and background tables for every
		/// color starting at 0, all appended to szOutputFile. The result of each export call is
		/// discarded, so this always returns OK. szInputFile is not read.
		/// </summary>
		public eAnalysisERROR ExportRippingResults(string szInputFile, string szOutputFile, ChipRun objChipRun)
		{
			ExportDoseMeterReading(szOutputFile,true, true, objChipRun);
			for (int i=0; i<m_iNumColors; i++)
			{
				ExportRawData(szOutputFile, true,i, true, objChipRun);
			}
			for (int i=0; i<m_iNumColors; i++)
			{
				ExportBkgdData(szOutputFile, true,i, true, objChipRun);
			}
			return eAnalysisERROR.OK;
		}

		/// <summary>
		/// Probe colors 1 to m_iNumColors-1 are written first for each table kind. The passive
		/// reference (color 0) comes last for raw, background and chamber-location data only, so
		/// Ct, quality and curve tables never include color 0. Every table is appended to the same
		/// file, and per-table failures are ignored.
		/// </summary>
		public eAnalysisERROR ExportAll(string szInputFile, string szOutputFile, ChipRun objChipRun)
        {
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportCtValues(szOutputFile, true, i);
	        }
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportCtQuality(szOutputFile, true, i);
	        }
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportCtQualityMetric(szOutputFile, true, i);
	        }
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportCtCurves(szOutputFile, true, i);
	        }
            for (int i = 1; i < m_iNumColors; i++)
            {
                ExportRatioCurves(szOutputFile, true, i);
            }

	        //Raw Data
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportRawData(szOutputFile, true, i, false, objChipRun);
	        }
	        ExportRawData(szOutputFile, true, 0, false, objChipRun);

	        //Background Data
	        for (int i = 1; i < m_iNumColors; i++)
	        {
		        ExportBkgdData(szOutputFile, true, i, false, objChipRun);
	        }
	        ExportBkgdData(szOutputFile, true, 0, false, objChipRun);



	        for (int i = 1; i < m_iNumColors; i++)
            {
                ExportChamberLocations(szOutputFile, true, i);
            }
            ExportChamberLocations(szOutputFile, true, 0);

            ExportDoseMeterReading(szOutputFile, true, false, objChipRun);

			return eAnalysisERROR.OK;
		}

		/// <summary>
		/// Saving needs the RippingResults object, which exists only after an algorithm has
		/// produced it as output.
		/// </summary>
		public bool CanbeSaved()
		{
			int idx = GetDataIndexFromName("RippingResults");
			if (idx == -1) return false;
			if (m_dataObjectList[idx] == null) return false;
			return true;
		}

		#region Export

        /// <summary>
        /// Layout: a header row of detector columns D01..Dn, then one row per sample. Rows are
        /// labelled in reverse, so with 4 sample rows the first line written is S04 and holds
        /// arrData[i,0]. Values use the default ToString format.
        /// </summary>
        private int ExportCtValues(string strFileName, bool append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0)
	            return iErr;
            // Returns -1 when the protocol declares no CtValues data. The cast below also assumes
            // the object was created and is a C1D2DDouble.
            int ctIdx = DataIndexFromName("CtValues");
            if (ctIdx < 0) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, append);
            writer.WriteLine("Ct Values for Probe " + m_strDyes[iColor]);

            string strLine = strDelimitor;
            int i;
            for (i = 0; i < m_iNumXWells; i++)
            {
	            // "{0:00}" pads to two digits, so column i = 2 becomes " D03".
	            strLine += (" D" + string.Format("{0:00}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);


            C1D2DDouble pdata = (C1D2DDouble)m_dataObjectList[ctIdx];

            double[,] arrData = pdata.m_data[iColor].m_data;
            for (int j = 0; j < m_iNumYWells; j++)
            {
	            strLine = "S" + string.Format("{0:00}", m_iNumYWells - j) + strDelimitor;
                for (i = 0; i < m_iNumXWells; i++)
                {
	                strLine += arrData[i, j].ToString() + strDelimitor;
                }
                writer.WriteLine(strLine);
            }
            writer.Close();

            return 0;
        }

        /// <summary>
        /// Same grid layout as ExportCtValues, but values use two decimals: 0.756 becomes "0.76".
        /// </summary>
        private int ExportCtQuality(string strFileName, bool Append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0)
	            return iErr;
            int ctIdx = DataIndexFromName("QualityScore");
            if (ctIdx < 0) return -1;

            StreamWriter writer = new StreamWriter(strFileName, Append);
            writer.WriteLine("Ct Quality for Probe " + m_strDyes[iColor]);

            string strLine = strDelimitor;
            int i;
            for (i = 0; i < m_iNumXWells; i++)
            {
	            strLine += (" D" + string.Format("{0:00}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);

            C1D2DDouble pdata = (C1D2DDouble)m_dataObjectList[ctIdx];
            double[,] arrData = pdata.m_data[iColor].m_data;
            for (int j = 0; j < m_iNumYWells; j++)
            {
	            strLine = "S" + string.Format("{0:00}", m_iNumYWells - j) + strDelimitor;
                for (i = 0; i < m_iNumXWells; i++)
                {
	                strLine += arrData[i, j].ToString("0.00") + strDelimitor;
                }
                writer.WriteLine(strLine);
            }
            writer.Close();

            return 0;
        }

        /// <summary>
        /// Same layout and two-decimal format as ExportCtQuality, read from the QualityMetric
        /// object.
        /// </summary>
        private int ExportCtQualityMetric(string strFileName, bool Append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0)
	            return iErr;
            int ctIdx = DataIndexFromName("QualityMetric");
            if (ctIdx < 0) return -1;

            StreamWriter writer = new StreamWriter(strFileName, Append);
            writer.WriteLine("Ct Quality Metric for Probe " + m_strDyes[iColor]);

            string strLine = strDelimitor;
            int i;
            for (i = 0; i < m_iNumXWells; i++)
            {
	            strLine += (" D" + string.Format("{0:00}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);

            C1D2DDouble pdata = (C1D2DDouble)m_dataObjectList[ctIdx];
            double[,] arrData = pdata.m_data[iColor].m_data;
            for (int j = 0; j < m_iNumYWells; j++)
            {
	            strLine = "S" + string.Format("{0:00}", m_iNumYWells - j) + strDelimitor;
                for (i = 0; i < m_iNumXWells; i++)
                {
	                strLine += arrData[i, j].ToString("0.00") + strDelimitor;
                }
                writer.WriteLine(strLine);
            }
            writer.Close();

            return 0;
        }

        /// <summary>
        /// The version defaults to "0.000" and is replaced by the first entry in
        /// Algorithm.AlgorithmVersionInfo whose name matches exactly.
        /// </summary>
        private void FillAlgorithmVersionInfo(CZenrevioAlgorithm alg)
        {
            int idx = -1;
            alg.Version = "0.000";
            for (int i = 0; i < Algorithm.AlgorithmVersionInfo.Length; i++)
            {
	            if (alg.Name == Algorithm.AlgorithmVersionInfo[i].Name)
	            {
		            idx = i;
		            break;
	            }
            }
            if (idx != -1)
            {
	            alg.Version = Algorithm.AlgorithmVersionInfo[idx].Version;
            }
        }

        /// <summary>
        /// One row per sample/detector pair, with one column per shot. m_data is indexed [shot,
        /// color], and each element holds a [detector, sample] grid.
        /// </summary>
        private int ExportCtCurves(string strFileName, bool append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            int ctIdx = DataIndexFromName("CtCurves");
            if (ctIdx < 0) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, append);
            writer.WriteLine("Baseline Removed Curves for Probe " + m_strDyes[iColor]);

            string strLine = "Sample" + strDelimitor + "Detector" + strDelimitor;
            C2D2DDouble pdata = (C2D2DDouble)m_dataObjectList[ctIdx];
            for (int i = 0; i < m_iNumShoots; i++)
            {
	            // "{0:##}" drops leading zeros, so shot 1 is "1" and shot 12 is "12".
	            strLine += (string.Format("{0:##}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);

            for (int k = 0; k < m_iNumYWells; k++)
            {
            	string strLead = "S" + string.Format("{0:00}", m_iNumYWells - k) + strDelimitor;
            	// strLead keeps the sample label. Each detector line starts from it again, so
            	// every line repeats the sample before its D label.
            	strLine = strLead;
                for (int j = 0; j < m_iNumXWells; j++)
                {
	                strLine += ("D" + string.Format("{0:00}", j + 1) + strDelimitor);
                    for (int i = 0; i < m_iNumShoots; i++)
                    {
	                    strLine += pdata.m_data[i, iColor].m_data[j, k].ToString() + strDelimitor;
			            }
                    writer.WriteLine(strLine);
                    strLine = strLead;
                }
			}
            writer.Close();
            return 0;
        }

        /// <summary>
        /// Same layout as ExportCtCurves, read from the RatioData object, except that each shot
        /// header gets a leading space.
        /// </summary>
        private int ExportRatioCurves(string strFileName, bool append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            int ctIdx = DataIndexFromName("RatioData");
            if (ctIdx < 0) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, append);
            writer.WriteLine("Ratio Data for Probe " + m_strDyes[iColor]);

            string strLine = "Sample" + strDelimitor + "Detector" + strDelimitor;
            C2D2DDouble pdata = (C2D2DDouble)m_dataObjectList[ctIdx];
            for (int i = 0; i < m_iNumShoots; i++)
            {
                strLine += (" " + string.Format("{0:##}", i+1) + strDelimitor);
			}
            writer.WriteLine(strLine);

            for (int k = 0; k < m_iNumYWells; k++)
            {
		        strLine = "S" + string.Format("{0:00}", m_iNumYWells - k) + strDelimitor;
                string strLead = strLine;
                for (int j = 0; j < m_iNumXWells; j++)
                {
	                strLine += ("D" + string.Format("{0:00}", j + 1) + strDelimitor);	       
                    for (int i = 0; i < m_iNumShoots; i++)
                    {
	                    strLine += pdata.m_data[i, iColor].m_data[j, k].ToString() + strDelimitor;
			            }
                    writer.WriteLine(strLine);
                    strLine = strLead;
                }
			}
            writer.Close();
            return 0;
        }
        /// <summary>
        /// Writes per-shot average intensity, rounded to a whole number, for one color. With
        /// use_expid true, each row starts with the chamber ID from the ExperimentID strings, and
        /// probe titles come from objChipRun.probeTypeArray[iColor-1]. Otherwise rows are labelled
        /// by sample and detector and titles use m_strDyes.
        /// </summary>
        private int ExportRawData(string strFileName, bool Append, int iColor, bool use_expid, ChipRun objChipRun)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            int ctIdx = DataIndexFromName("RippingResults");
            int editd = DataIndexFromName("ExperimentID");
            // ExperimentID is required only when use_expid is true; RippingResults is always
            // required.
            if (ctIdx < 0 || (editd < 0 && use_expid != false)) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, Append);
	
            writer.WriteLine("");
            // Color 0 is the passive reference and always takes its title from m_strDyes[0],
            // whatever use_expid is.
            if (iColor == 0)
            {
                writer.WriteLine("Raw Data for Passive Reference " + m_strDyes[0]);
            }
            else
            {
                if (use_expid)
                    writer.WriteLine("Raw Data for Probe " + objChipRun.probeTypeArray[iColor - 1].Name);
                else
	                writer.WriteLine("Raw Data for Probe " + m_strDyes[iColor]);
            }

            string strLine=null;
            if (use_expid)
            {
                strLine = "Chamber ID" + strDelimitor;
            }
            else
            {
                strLine = "Sample" + strDelimitor + "Detector" + strDelimitor;
            }
            C2D2DBoxData pdata = (C2D2DBoxData)m_dataObjectList[ctIdx];
            C2DString pdataExpId = null;
            if (use_expid == true)
            {
                pdataExpId = (C2DString)m_dataObjectList[editd];
            }
            for (int i = 0; i < m_iNumShoots; i++)
            {
                strLine += (" " + string.Format("{0:##}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);

            for (int k = 0; k < m_iNumYWells; k++)
            {
            	// In the chamber-ID form the sample label is not built, because each row below
            	// starts from the chamber ID instead of strLead.
            	if (use_expid == false) strLine = "S" + string.Format("{0:00}", m_iNumYWells - k) + strDelimitor;
            	string strLead = strLine;
                for (int j = 0; j < m_iNumXWells; j++)
                {
                    if (use_expid)
                    {
                        strLine = pdataExpId.m_data[j, k] + strDelimitor;
                    }
                    else
                    {
	                    strLine += ("D" + string.Format("{0:00}", j + 1) + strDelimitor);
			        }
                    for (int i = 0; i < m_iNumShoots; i++)
                    {
		                // ToString("0") rounds to the nearest whole number, so 1234.6 is written
		                // as 1235.
		                strLine += pdata.m_data[i, iColor].m_data[j, k].ave.ToString("0") + strDelimitor;
			        }
                    writer.WriteLine(strLine);
                    strLine = strLead;
                }
			}
            writer.Close();
            return 0;
        }

        /// <summary>
        /// Mirrors ExportRawData field for field but writes each cell's aveBg instead of ave.
        /// </summary>
        private int ExportBkgdData(string strFileName, bool Append, int iColor, bool use_expid, ChipRun objChipRun)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            int ctIdx = DataIndexFromName("RippingResults");
            int editd = DataIndexFromName("ExperimentID");
            if (ctIdx < 0 || (editd < 0 && use_expid != false)) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, Append);
	
            writer.WriteLine("");
            if ( iColor == 0)
            {
                writer.WriteLine("Bkgd Data for Passive Reference " + m_strDyes[0]);
            }
            else
            {
                if (use_expid)
                    writer.WriteLine("Bkgd Data for Probe " + objChipRun.probeTypeArray[iColor - 1].Name);
                else
	                writer.WriteLine("Bkgd Data for Probe " + m_strDyes[iColor]);
            }

            string strLine = null;
            if (use_expid)
            {
                strLine = "Chamber ID" + strDelimitor;
            }
            else
            {
                strLine = "Sample" + strDelimitor + "Detector" + strDelimitor;
            }

            C2D2DBoxData pdata = (C2D2DBoxData)m_dataObjectList[ctIdx];
            C2DString pdataExpId = null;
            if (use_expid == true)
            {
                pdataExpId = (C2DString)m_dataObjectList[editd];
            }

            for (int i = 0; i < m_iNumShoots; i++)
            {
                strLine += (" " + string.Format("{0:##}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);

            for (int k = 0; k < m_iNumYWells; k++)
            {
            	if (use_expid == false) strLine = "S" + string.Format("{0:00}", m_iNumYWells - k) + strDelimitor;
            	string strLead = strLine;
                for (int j = 0; j < m_iNumXWells; j++)
                {
                    if (use_expid)
                    {
                        strLine = pdataExpId.m_data[j, k] + strDelimitor;
                    }
                    else
                    {
	                    strLine += ("D" + string.Format("{0:00}", j + 1) + strDelimitor);
			        }
                    for (int i = 0; i < m_iNumShoots; i++)
                    {
		                strLine += pdata.m_data[i, iColor].m_data[j, k].aveBg.ToString("0") + strDelimitor;
			        }
                    writer.WriteLine(strLine);
                    strLine = strLead;
                }
			}
            writer.Close();
            return 0;
        }

        /// <summary>
        /// Writes each chamber's wellx and welly position per shot as two adjacent columns. That is
        /// why the header repeats every shot number twice, e.g. " 1, 1" for shot 1 with a comma
        /// delimiter.
        /// </summary>
        private int ExportChamberLocations(string strFileName, bool Append, int iColor)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            int ctIdx = DataIndexFromName("RippingResults");
            if (ctIdx < 0) return -1;
  
            StreamWriter writer = new StreamWriter(strFileName, Append);	
            // The table gets two title lines, the generic one and then a color-specific one.
            writer.WriteLine("Chamber Location Data");
            if (iColor == 0)
            {
                writer.WriteLine("Chamber Location Data for Passive Reference " + m_strDyes[0]);
            }
            else
            {
	            writer.WriteLine("Chamber Location Data for Probe " + m_strDyes[iColor]);
            }

            string strLine = "Sample" + strDelimitor + "Detector" + strDelimitor;
            C2D2DBoxData pdata = (C2D2DBoxData)m_dataObjectList[ctIdx];
            for (int i = 0; i < m_iNumShoots; i++)
            {
                strLine += (" " + string.Format("{0:##}",i + 1) + strDelimitor + " " + string.Format("{0:##}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);
            for (int k = 0; k < m_iNumYWells; k++)
            {
                strLine = "S" + string.Format("{0:00}", m_iNumYWells - k) + strDelimitor;
                string strLead = strLine;
                for (int j = 0; j < m_iNumXWells; j++)
                {
	                strLine += ("D" + string.Format("{0:00}", j + 1) + strDelimitor);
                    for (int i = 0; i < m_iNumShoots; i++)
                    {
		                strLine += pdata.m_data[i, iColor].m_data[j, k].wellx.ToString("0") + strDelimitor + pdata.m_data[i, iColor].m_data[j, k].welly.ToString("0") + strDelimitor;
                    }
                    writer.WriteLine(strLine);
                    strLine = strLead;
                }
			}
            writer.Close();
            return 0;
        }
        private int ExportDoseMeterReading(string strFileName, bool Append, bool use_expid, ChipRun objChipRun)
        {
            string strDelimitor = Utilities.CSVDelimitor();
            int iErr = OpenFileCheck(strFileName);
            if (iErr != 0) return iErr;
            StreamWriter writer = new StreamWriter(strFileName, Append);	
            writer.WriteLine("");
            writer.WriteLine("Dose Meter Reading Data");
            string strLine = "Cycle Number" + strDelimitor;
            //only do for shoots
            for (int i = 0; i < m_iNumShoots; i++)
            {
                strLine += (" " + string.Format("{0:##}", i + 1) + strDelimitor);
            }
            writer.WriteLine(strLine);
            for (int i = 0; i < m_iNumColors; i++)
            {
                //passive reference
                if (i == 0)
                {
                    strLine =objChipRun.PassiveReferenceDye.Name;
                    for (int j = 0; j < m_iNumShoots; j++)
                    {
                        BMImage image = objChipRun.FindBMImageFromDyeAndIndex(objChipRun.PassiveReferenceDye.Name, j);
                        strLine += strDelimitor + image.DoseMeterReading;
                    }
                }
                else
                {
                    if (use_expid)
                        strLine = objChipRun.probeTypeArray[i-1].Name;
                    else
                        strLine = objChipRun.probeTypeArray[i - 1].ReporterDye.Name;
                    for (int j = 0; j < m_iNumShoots; j++)
                    {
                        BMImage image = objChipRun.FindBMImageFromDyeAndIndex(objChipRun.probeTypeArray[i - 1].ReporterDye.Name, j);
                        strLine += strDelimitor + image.DoseMeterReading;
                    }
                }
                writer.WriteLine(strLine);
            }
           
            writer.Close();
            return 0;
        }
		#endregion // Export

		#region	Private

        /// <summary>
        /// Unlike GetDataIndexFromName, the loop does not break, so a name declared twice resolves
        /// to its last index.
        /// </summary>
        private int DataIndexFromName(string strName)
        {
            int iIdx = -1;
            for (int i = 0; i < m_dataList.Length; i++)
            {
	            if (m_dataList[i].Name == strName)
	            {
		            iIdx = i;
	            }
            }
            return iIdx;
        }

        /// <summary>
        /// Returns 1 for a null or empty path and 0 otherwise. Only the name is checked; the file
        /// itself is not opened here.
        /// </summary>
        private int OpenFileCheck(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
	            return 1;
            else
	            return 0;
        }
		#endregion // Private

		/// <summary>
		/// Fallback thresholds are 0.01 for Ct and 0.6 for quality. Each is replaced by the first
		/// parameter of its algorithm when the protocol lists that algorithm. The parameter must
		/// already be boxed as a double, or the cast throws.
		/// </summary>
		private void InitializeDefaults()
		{
			m_dCtThresholdDefault = 0.01;
			m_dQualityThresholdDefault = 0.6;
			int idx = GetAlgoirthmIndexFromName("InputCtThresholdGlobal");
			if (idx != -1)
			{
				m_dCtThresholdDefault = (double)m_algList[idx].Parameters[0]; 
			}
			idx = GetAlgoirthmIndexFromName("QualityFactoring");
			if (idx != -1)
			{
				m_dQualityThresholdDefault = (double)m_algList[idx].Parameters[0]; 
			}
			// Builds a [color, detector] grid of per-detector thresholds. Row 0, the passive
			// reference, keeps whatever Init sets. Each probe row takes parameter j for detector
			// j, and detectors beyond the list reuse the last parameter. With 3 parameters (idim
			// 2), detector 5 gets Parameters[2].
			idx = GetAlgoirthmIndexFromName("InputCtThresholdDetectors");
			if (idx != -1)
			{
				ArrayList aldims = new ArrayList();
				aldims.Add((int)m_iNumColors);
				aldims.Add((int)m_iNumXWells);
                m_dCtThresholdDetectorDefault = new C2DDouble(aldims);
				m_dCtThresholdDetectorDefault.Init();
				for (int i=1; i<m_iNumColors; i++)
				{
					int idim = m_algList[idx].Parameters.Count - 1;
					for (int j=0; j<m_iNumXWells; j++)
					{
						m_dCtThresholdDetectorDefault.m_data[i, j] = (double)m_algList[idx].Parameters[Math.Min(j, idim)];
					}
				}
			}
		}

		/// <summary>
		/// Disabled algorithms return OK without touching any data.
		/// </summary>
		private eAnalysisERROR ExcuteAlgorithmByIndex(int iAlg)
		{
			if (m_algList[iAlg].UseAlgorithm == false)
			{
				return eAnalysisERROR.OK;
			}

			ArrayList alinput = null;
			int objIndex=-1;
			// Each input name is matched exactly against MeasureName of objects already created.
			// An input that no earlier algorithm has produced yields INVALID_ALGORITHM_INPUT, so
			// list order is an execution requirement.
			if (m_algList[iAlg].InputDataList != null)
			{
                alinput = new ArrayList();
				for (int i=0; i<m_algList[iAlg].InputDataList.Length; i++)
				{
					objIndex=-1;
					for (int j=0; j<m_dataObjectList.Length; j++)
					{
						if (m_dataObjectList[j]==null) continue;
						if (m_algList[iAlg].InputDataList[i] == m_dataObjectList[j].MeasureName)
						{
							objIndex = j;
							break;
						}
					}
					if (objIndex == -1)
					{
						return eAnalysisERROR.INVALID_ALGORITHM_INPUT;
					}
					alinput.Add(m_dataObjectList[objIndex]);
				}
			}

			ArrayList alOutput = null;
			// Outputs are matched against data definition names. The loop bound is
			// m_dataObjectList.Length, which equals m_dataList.Length because InitObjectList sizes
			// it that way.
			if (m_algList[iAlg].OutputDataList != null)
			{
				alOutput = new ArrayList();
				objIndex = -1;
				for (int i=0; i<m_algList[iAlg].OutputDataList.Length; i++)
				{
					objIndex = -1;
					for (int j=0; j<m_dataObjectList.Length; j++)
					{
						if (m_algList[iAlg].OutputDataList[i] == m_dataList[j].Name)
						{
							objIndex = j;
							break;
						}
					}
					if (objIndex == -1)
					{
						return eAnalysisERROR.INVALID_ALGORITHM_INPUT;
					}
					// CreateData writes through ref straight into the slot, so the algorithm
					// receives and fills the same object that later inputs and exports read.
					eAnalysisERROR eErr = DataAllocations.CreateData(m_dataList[objIndex].DataType,  
						ref m_dataObjectList[objIndex], 
						m_alDims,
						m_dataList[objIndex].Name);
					if (eErr != eAnalysisERROR.OK)
					{
						return eErr;
					}
					alOutput.Add(m_dataObjectList[objIndex]);
				}
			}
			// Input and output lists stay null when the definition declares none, and
			// Algorithm.ExcuteAlgorithm receives them that way.
			return Algorithm.ExcuteAlgorithm(m_algList[iAlg].Name, alinput, ref alOutput, m_algList[iAlg].Parameters);
		}

		/// <summary>
		/// A null data list passes. Otherwise every declared type must be one that DataAllocations
		/// recognizes.
		/// </summary>
		private eAnalysisERROR CheckDataTypes()
		{
			if (m_dataList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_dataList.Length; i++)
			{
				if (DataAllocations.VerifyDataType(m_dataList[i].DataType)!=eAnalysisERROR.OK)
				{
					return eAnalysisERROR.UNKNOWN_DATA_TYPE;
				}
			}
			return eAnalysisERROR.OK;
		}

		/// <summary>
		/// Every data name that a choice refers to must be declared in the data list; matching
		/// ignores case.
		/// </summary>
		private eAnalysisERROR CheckChoiceNames()
		{
			if (m_choiceList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_choiceList.Length; i++)
			{
				for (int j=0; j<m_choiceList[i].DataList.Length; j++)
				{
					if (VerifyDataName(m_choiceList[i].DataList[j])!=eAnalysisERROR.OK)
					{
						return eAnalysisERROR.INVALID_ALGORITHM_INPUT;
					}
				}
			}
			return eAnalysisERROR.OK;
		}

		/// <summary>
		/// Comparison uppercases both sides, so "ctvalues" matches "CtValues". The runtime lookups
		/// in ExcuteAlgorithmByIndex and DataIndexFromName compare names exactly.
		/// </summary>
		private eAnalysisERROR VerifyDataName(string strName)
		{
			if (m_dataList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_dataList.Length; i++)
			{
				if (strName.ToUpper()==m_dataList[i].Name.ToUpper())
				{
					return eAnalysisERROR.OK;
				}
			}
			return eAnalysisERROR.INVALID_ALGORITHM_INPUT ;
		}

		/// <summary>
		/// Case-insensitive search of choice names. A null choice list lets every name pass.
		/// </summary>
		private eAnalysisERROR VerifyChoiceName(string strName)
		{
			if (this.m_choiceList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_choiceList.Length; i++)
			{
				if (strName.ToUpper()==m_choiceList[i].Name.ToUpper())
				{
					return eAnalysisERROR.OK;
				}
			}
			return eAnalysisERROR.INVALID_CHOICE_NAME;
		}

		/// <summary>
		/// Each algorithm name must be one that Algorithm.VerifyName accepts; the first unknown
		/// name stops validation.
		/// </summary>
		private eAnalysisERROR CheckAlgorithmNames()
		{
			if (m_algList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_algList.Length; i++)
			{
				if (Algorithm.VerifyName(m_algList[i].Name) != eAnalysisERROR.OK)
				{
					return eAnalysisERROR.Invalid_ALGORITHM_NAME; 
				}
			}
			return eAnalysisERROR.OK;
		}
 
		/// <summary>
		/// Verifies the input and output data names and the input choice names of every algorithm
		/// against the declared lists. These checks ignore case and do not look at order, so a
		/// valid result here does not guarantee that execution finds its inputs.
		/// </summary>
		private eAnalysisERROR CheckAlgorithmDataNames()
		{
			if (m_algList == null) return eAnalysisERROR.OK;
			for (int i=0; i<m_algList.Length; i++)
			{
				if (m_algList[i].InputDataList!=null)
				{
					for (int j=0; j<m_algList[i].InputDataList.Length; j++)
					{
						if (VerifyDataName(m_algList[i].InputDataList[j]) != eAnalysisERROR.OK)
						{
							// A bad input data name or choice name is reported as
							// VELNORIA_XML_TAG_MISSING. Only a bad output name gets its own error
							// code.
							return eAnalysisERROR.VELNORIA_XML_TAG_MISSING; 
						}
					}
				}
				if (m_algList[i].OutputDataList!=null)
				{
					for (int j=0; j<m_algList[i].OutputDataList.Length; j++)
					{
						if (VerifyDataName(m_algList[i].OutputDataList[j]) != eAnalysisERROR.OK)
						{
							return eAnalysisERROR.INVALID_ALGORITHM_OUTPUT; 
						}
					}
				}
				if (m_algList[i].InputChoiceList!=null)
				{
					for (int j=0; j<m_algList[i].InputChoiceList.Length; j++)
					{
						if (VerifyChoiceName(m_algList[i].InputChoiceList[j]) != eAnalysisERROR.OK)
						{
							return eAnalysisERROR.VELNORIA_XML_TAG_MISSING; 
						}
					}
				}

			}
			return eAnalysisERROR.OK;
		}
        
        /// <summary>
        /// Runs after deserialization. Block counts missing from an older stream come back as 0,
        /// and stored -1 values also fall below 1, so both become 1.
        /// </summary>
        [OnDeserialized]
        internal void SetOptionalDataToDefault(StreamingContext sc)
        {
            if (this.m_iNumXBlocks < 1)
                m_iNumXBlocks = 1;
            if (this.m_iNumYBlocks < 1)
                m_iNumYBlocks = 1;
        }
	}
}
