/*
 * Finds chip definition XML files in a folder, keeps the ones that parse, and loads each into a
 * shared static array of ChipDefinition objects. RetrieveChipDefinitions drives the work: it
 * checks every file with IsValidChipDefinitionFile, sizes the array to the number of valid files,
 * and then calls LoadChipDefinitionFile for each one with a running slot index.
 * LoadChipDefinitionFile reads attributes through CXMLParser into that slot, turning text into
 * enums, arrays and point lists, and it stops at the first required value that is missing or
 * malformed. The chip count, the selected index and the array are all static, so every instance
 * and the static selection properties see one shared set of loaded chips.
 * GetCompatibleChipDefinitions filters that array by an application bit mask.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;



namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
	/// <summary>
	/// parse and load the CHIP definitions
	/// </summary>
	public class VelnoRiaChip
	{	

		/// <summary>
		/// Count of files that passed IsValidChipDefinitionFile in the latest scan. It starts at 0,
		/// and RetrieveChipDefinitions resets it before each scan. Both selection properties throw
		/// while it is 0, and it is not lowered when a later load fails partway.
		/// </summary>
		private static int m_iNumOfChips = 0;
		/// <summary>
		/// Index into ChipDefinitionArray for the selected chip, shared by all instances. It starts
		/// at 0, is changed only through the CurrentSelectedChipIndex setter, and is not reset when
		/// a new scan changes the number of chips.
		/// </summary>
		private static int m_iCurrentSelectChipIdx = 0;		

		/// <summary>
		/// attributes
		/// </summary>
		public enum eChipDefinitionXmlAttributes
		{
			/// <summary>
			/// Each member name is turned into an XML attribute name with ToString, so a member's
			/// exact spelling, including prefixes such as d or b and any underscores, is the text a
			/// definition file must contain. Renaming a member changes the attribute the loader
			/// looks for.
			/// </summary>
			Family,
			Type,
			Version,
			Description,
			ManufactureID,
			GUID,

			/// <summary>
			/// Both names are read from the Chip element. The mix method is read as text and must
			/// equal a ChipDefinition.eMixMethod name. The layout ID is read straight into its
			/// field.
			/// </summary>
			Sample_Reagent_MixMethod,
			SampleReagentWellLayoutID,

			/// <summary>
			/// These nine names are read from the AcquisitionSettings element, and each is
			/// required.
			/// </summary>
			FocusOffset,
			dContactOffset,
			CoarseFocusRange,
			CoarseFocusStepping,
			FineFocusRange,
			FineFocusStepping,
			bUseVacuum,
			dDefaultTemperature,
			dFocusWavelengthOffsetScaling,

			/// <summary>
			/// These four names are read from the AnalysisSettings element, and each is required.
			/// </summary>
			dBackgroundBoxSizeX,
			dBackgroundBoxSizeY,
			dChamberlOuterBorderInPixel,
			dChamberInnerBorderInPixel,

			/// <summary>
			/// These five names are read twice, once under SampleContainer and once under
			/// ReagentContainer. ContainerFormat and IndexingMethod are read as text and matched
			/// against enum names.
			/// </summary>
			ContainerFormat,
			NumberOfWells,
			IndexingMethod,
			NumberOfColumns,
			FirstInletLocation,

			/// <summary>
			/// These names belong to the ChamberInformation element, except BlockXIndex through
			/// ReagentToChamberMapping, which are read from each numbered Block element.
			/// </summary>
			NumOfXBlocks,
			NumOfYBlocks,
			Inter_Block_SpacingX,
			Inter_Block_SpacingY,
			NumOfXChambersPerBlock,
			NumOfYChambersPerBlock,
			Intra_Block_ChamberSpacingX,
			Intra_Block_ChamberSpacingY,
			ChamberSizeX,
			ChamberSizeY,
			BlockXIndex,
			BlockYIndex,
			SampleToChamberMappingMethod,
			SampleToChamberMapping,
			ReagentToChamberMappingMethod,
			ReagentToChamberMapping,

			/// <summary>
			/// ApplicationTypes is read from the Chip element into a uint bit mask.
			/// </summary>
			ApplicationTypes,

			/// <summary>
			/// These two names are read from AnalysisDescription. The loader reads them only when
			/// that element has a MatchingMethod attribute.
			/// </summary>
			MatchingMethod,
			MatchingCoordinates,

			/// <summary>
			/// The PR_ names are read under PassiveReferenceCalculationRegion. The P_ names below
			/// are read under both ReporterCalculationRegion and BackgroundCalculationRegion.
			/// </summary>
			PR_NumberOfRegions,
			PR_RegionCoordinates,
			PR_SearchingRange,

			P_NumberOfRegions,
			P_RegionCoordinates,
			P_SearchingRange,
			/// <summary>
			/// These four detectable-chamber names are optional. A missing one does not fail the
			/// load, and either count being present selects a ChamberInfo2 for the chip.
			/// </summary>
			NumOfXDetectableChambersPerBlock,
			PositionOfXChambersPerBlock,
			NumOfYDetectableChambersPerBlock,
			PositionOfYChambersPerBlock
		}

		/// <summary>
		/// element
		/// </summary>
		public enum eChipDefinitionXmlElements
		{
			/// <summary>
			/// Element names used through ToString. Some reads use literal strings such as
			/// "SampleContainer" instead, and those literals must stay equal to these member names.
			/// </summary>
			Chip,
			AcquisitionSettings,
			AnalysisSettings,
			SampleContainer,
			ReagentContainer,
			ChamberInformation,
			/// <summary>
			/// This member is never used alone as an element name. The loader appends a 1-based
			/// number, so the file needs elements Block1, Block2 and so on.
			/// </summary>
			Block,
			AnalysisDescription,
			PassiveReferenceCalculationRegion,
			ReporterCalculationRegion,
			BackgroundCalculationRegion

		}

		/// <summary>
		/// Pairs a file path with the result of IsValidChipDefinitionFile. The second loop of
		/// RetrieveChipDefinitions loads only the entries flagged valid.
		/// </summary>
		public struct ValidChipDefinitionFile
		{
			public string FileName;
			public bool bValid;
		}

		/// <summary>
		/// One entry for every file in the folder, valid or not, in Directory.GetFiles order. It
		/// belongs to this instance and is replaced on every scan.
		/// </summary>
		private ValidChipDefinitionFile[] m_ValidChipDefinitionFileList = null;
		/// <summary>
		/// Folder that RetrieveChipDefinitions scans. The constructor sets it from
		/// DATA_FILE_PATH.ChipDefinitionDirectory, and it can be changed through ChipDefinitionPath
		/// before a scan.
		/// </summary>
		private string m_ChipDefinitionPath;
		/// <summary>
		/// Shared loaded chips. It stays null until a scan finds at least one valid file, and it is
		/// replaced only at that point, so every instance reads the array from the latest such
		/// scan.
		/// </summary>
		private static ChipDefinition[] ChipDefinitionArray;

		/// <summary>
		/// Only the folder path is set here. No files are read until RetrieveChipDefinitions is
		/// called.
		/// </summary>
		public VelnoRiaChip()
		{			
			m_ChipDefinitionPath = DATA_FILE_PATH.ChipDefinitionDirectory;
		}

		/// <summary>
		/// Full path of the CHIP Definition file pool
		/// </summary>
		public  string ChipDefinitionPath
		{
			// Changing the path does not reload anything. The chips already loaded stay until the
			// next RetrieveChipDefinitions call.
			get {return m_ChipDefinitionPath;}
			set {m_ChipDefinitionPath = value;}
		}

		/// <summary>
		///  Number of Chips found
		/// </summary>
		public static int NumOfChips
		{
			// Reports the number of valid files from the latest scan, not the number that loaded.
			// It is 0 before any scan.
			get {return m_iNumOfChips;}		
		}

		/// <summary>
		/// The setter accepts any value not greater than NumOfChips. For example, with 3 chips the
		/// values 0 through 3 are stored, and 4 throws IndexOutOfRangeException.
		/// </summary>
		public static int CurrentSelectedChipIndex
		{
			set	
			{
				// The new index is checked only against the chip count as it stands when this
				// setter runs.
				if(value > m_iNumOfChips)
				{
					throw new IndexOutOfRangeException("Out of range of available CHIPs");
				}
				else
				{
					m_iCurrentSelectChipIdx = value;
				}
			}
			get
			{
				// Reading the index throws when no chip has been counted, even if an index was set
				// earlier.
				if(0 == m_iNumOfChips)
				{
					throw new IndexOutOfRangeException("No available CHIP definition");
				}
				else
				{
					return m_iCurrentSelectChipIdx;
				}
			}
		}

		/// <summary>
		/// Reads the static array at the static index, so it reflects the latest scan and selection
		/// made through any instance.
		/// </summary>
		public static ChipDefinition CurrestSelectedChip
		{
			get
			{
				// This throws when no chip has been counted. Otherwise it returns the slot at the
				// current index in the shared static array.
				if(0 == m_iNumOfChips)
				{
					throw new IndexOutOfRangeException("No available CHIP definition");
				}
				else
				{
					// The index is not compared with the array length here. An index outside the
					// array makes this array access throw IndexOutOfRangeException.
					return ChipDefinitionArray[m_iCurrentSelectChipIdx];
				}
			}
		}


		/// <summary>
		/// Returns true only when at least one file is valid and every valid file loaded. The work
		/// runs in three passes: flag each file, allocate one empty ChipDefinition per valid file,
		/// then fill the slots in order. Each failure path returns false, but the chip count from
		/// the first pass stays set.
		/// </summary>
		public bool RetrieveChipDefinitions()
		{
			try
			{
				// Any exception thrown in this block, including one from Directory.GetFiles on a
				// missing or unreadable folder, is caught below and turns into a false result with
				// no log entry.
				string[] files = Directory.GetFiles(m_ChipDefinitionPath);
				// Directory.GetFiles with no pattern lists every file in the top folder, whatever
				// its extension. Subfolders are not searched, and the array is also empty when the
				// folder holds no files.
				int NrOfFiles = files.Length;

				// The list is rebuilt for each scan and sized to every file found, so its indices
				// match the files array.
				m_ValidChipDefinitionFileList = new ValidChipDefinitionFile[NrOfFiles];
				// The chip count is static and shared by every instance, so it is reset before the
				// scan. It then counts only the files that pass IsValidChipDefinitionFile.
				m_iNumOfChips = 0;


				string strMsg;
				uint i = 0;
				for(i = 0; i<NrOfFiles; i++)
				{
					// The full path returned by Directory.GetFiles is stored, and the same path is
					// later given to LoadChipDefinitionFile.
					m_ValidChipDefinitionFileList[i].FileName = files[i];
					// Each file is parsed here once only to check it, and parsed again in
					// LoadChipDefinitionFile to read its values.
					m_ValidChipDefinitionFileList[i].bValid = IsValidChipDefinitionFile(m_ValidChipDefinitionFileList[i].FileName);
					// Validity only means the file parsed against the chip definition root.
					// Missing attributes are found later by LoadChipDefinitionFile.
					if(m_ValidChipDefinitionFileList[i].bValid) m_iNumOfChips++;
				}

                // When no file passes, the method returns before ChipDefinitionArray is replaced,
                // so any array left by an earlier scan stays in place.
                if(0 == m_iNumOfChips)
				{
                    strMsg = "Invaild folder or could not find any Chip Definition files in " + m_ChipDefinitionPath;
					// Logged under the miscellaneous acquisition error code. Nothing is logged
					// when an exception ends the method instead.
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, strMsg);
					return false;
				}

				// The array holds one slot per valid file, in the order Directory.GetFiles
				// returned them. Invalid files take no slot.
				ChipDefinitionArray =  new ChipDefinition[(int)m_iNumOfChips];
				for(i = 0; i < m_iNumOfChips; i++)
				{
					// Each slot needs an object before loading, because LoadChipDefinitionFile
					// writes into ChipDefinitionArray[iIdx] and does not create it.
					ChipDefinitionArray[i] = new ChipDefinition();
				}
				
				// The running slot index, separate from i, which walks every file.
				uint j = 0;				

				for(i = 0; i < NrOfFiles; i++) 
				{
					if(m_ValidChipDefinitionFileList[i].bValid)
					{
						// j moves forward only for valid files, so slot j is the j-th valid file.
						// For example, with files A (valid), B (invalid) and C (valid), A loads
						// into slot 0 and C into slot 1. Loading stops at the first file that
						// fails, and the slots after it keep their empty ChipDefinition objects.
						if(false == LoadChipDefinitionFile(m_ValidChipDefinitionFileList[i].FileName, (int)j++) )
						{
							// After this failure m_iNumOfChips still counts every valid file. The
							// slots for this file and the ones after it hold partly filled or
							// empty definitions.
							strMsg = "Failed to load " + m_ValidChipDefinitionFileList[i].FileName;
							ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC,strMsg);
							return false;
						}
					}
					
				}

			}
			catch
			{
				// An exception also leaves the state as it stood: the count may already be reset
				// and the file list replaced, while ChipDefinitionArray may still be the previous
				// one.
				return false;
			}

			// Reached only when every valid file loaded into its slot.
			return true;
		}		
		/// <summary>
		/// find Chip definitions that can work on the specified acquisition type
		/// </summary>
		/// <param name="ApplicationType">VelnoRiaApplications mask to find Chips that support the specifed applications</param>
		/// <returns>ArrayList of the compatible chip definitions</returns>
		public ArrayList GetCompatibleChipDefinitions(VelnoRiaApplications ApplicationType)
		{
			// Returns null when no definitions have ever been loaded, and an empty list when
			// definitions are loaded but none match.
			if(ChipDefinitionArray == null)
			{
				return null;
			}

			// A new list is built on every call. It holds the same elements that
			// ChipDefinitionArray holds.
			ArrayList VelnoriaChipList = new ArrayList();

			// The whole array is scanned in slot order, so matches keep the order of the valid
			// files in the folder.
			for(int i = 0; i < ChipDefinitionArray.Length; i++)
			{
				// ApplicationTypes is a bit mask, and a chip matches if it shares any bit with the
				// request. For example, a chip mask of 0x5 with a request of 0x4 gives 0x4, so the
				// chip is included. With a request of 0x2 the result is 0, so it is left out.
				uint Results = ChipDefinitionArray[i].ApplicationTypes & (uint)ApplicationType;
				if( Results != 0 )
					VelnoriaChipList.Add(ChipDefinitionArray[i]);
			}

			// An empty list, not null, means that chips are loaded but none share a bit with the
			// request.
			return VelnoriaChipList;
		}

		/// <summary>
		/// Fills ChipDefinitionArray[iIdx] from one file. The array must already hold a
		/// ChipDefinition at iIdx. Returns false at the first required value that is missing or has
		/// an unknown name, and logs which element and attribute it was. Values read before the
		/// failure stay in the slot.
		/// </summary>
		public bool LoadChipDefinitionFile(string strFileName, int iIdx)
		{
			// strAttr is reused as scratch space for every text attribute that is later turned
			// into an enum or a list. Each use reads it again right before parsing it.
			string strAttr="";
			// A fresh parser is used for each file, so no parsed data carries over from the
			// validity check or from other files.
			CXMLParser XMLParser = new CXMLParser();

			// The file is parsed against the chip definition root, and every later
			// GetAttributeValue call reads from this parsed document.
			bool bRet = XMLParser.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot);
			// A parse failure returns false without logging here. RetrieveChipDefinitions then
			// logs "Failed to load" with the file name.
			if(!bRet) return bRet;

			// The header is stored before any attribute is checked, so a file that fails later
			// still leaves its header in the slot.
			ChipDefinitionArray[iIdx].HeaderInfo = XMLParser.ReadHeaderInfo();

			// Family, Type, Version, Description, ManufactureID, GUID and ApplicationTypes are all
			// required on the Chip element. The GetAttributeValue overload is chosen at compile
			// time by the type of each ref target.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.Family.ToString(),
				ref ChipDefinitionArray[iIdx].Family))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.Family.ToString());
				return false;
			}

			// Type is required in the same way as Family, and its absence is logged under the Chip
			// element.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.Type.ToString(),
				ref ChipDefinitionArray[iIdx].Type))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.Type.ToString());
				return false;
			}

			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.Version.ToString(),
				ref ChipDefinitionArray[iIdx].Version))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.Version.ToString());
				return false;
			}

			// Description is required as well, so a file needs the attribute even if it has no
			// useful text.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.Description.ToString(),
				ref ChipDefinitionArray[iIdx].Description))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.Description.ToString());
				return false;
			}

			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.ManufactureID.ToString(),
				ref ChipDefinitionArray[iIdx].ManufactureID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.ManufactureID.ToString());
				return false;
			}


			// GUID is read into its field as the parser returns it. No format check is made here.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.GUID.ToString(),
				ref ChipDefinitionArray[iIdx].GUID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.GUID.ToString());
				return false;
			}

			// ApplicationTypes is read into the uint mask that GetCompatibleChipDefinitions ANDs
			// with the requested applications.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.ApplicationTypes.ToString(),
				ref ChipDefinitionArray[iIdx].ApplicationTypes))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.ApplicationTypes.ToString());
				return false;
			}

			// The mix method is read as text into strAttr, and the enum match follows the layout
			// ID read.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod.ToString(),
				ref strAttr))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod.ToString());
				return false;
			}
			// A missing layout ID is logged, but the method goes on and the field keeps whatever
			// value it already had.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(),
				eChipDefinitionXmlAttributes.SampleReagentWellLayoutID.ToString(),
				ref ChipDefinitionArray[iIdx].SampleReagentWellLayoutID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 	
					eChipDefinitionXmlElements.Chip.ToString() + "->" +
					eChipDefinitionXmlAttributes.SampleReagentWellLayoutID.ToString());
			}


			// String.Compare is case-sensitive, so the file must spell the mix method exactly like
			// the enum name. Any other text fails the load.
			if(0 == String.Compare(strAttr, ChipDefinition.eMixMethod.PostMixing.ToString()))
			{
				ChipDefinitionArray[iIdx].Sample_Reagent_MixMethod = ChipDefinition.eMixMethod.PostMixing;
				
			}
			else if( 0 == String.Compare(strAttr, ChipDefinition.eMixMethod.PreMixing.ToString()))
			{
				ChipDefinitionArray[iIdx].Sample_Reagent_MixMethod = ChipDefinition.eMixMethod.PreMixing;
				
			}			
			else
			{
				// This failure is logged under the miscellaneous code, not the XML read code, and
				// without the element name.
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load Sample_Reagent_MixMethod.");
				return false;
			}

			// Each settings object is created before its fields are filled through ref, so the
			// refs point into this chip's own object.
			ChipDefinitionArray[iIdx].AcquisitionSettings = new ChipDefinition._AcquisitionSettings();
			// The literal element name here equals eChipDefinitionXmlElements.AcquisitionSettings,
			// which the log message uses.
			if(false == XMLParser.GetAttributeValue("AcquisitionSettings",
				eChipDefinitionXmlAttributes.FocusOffset.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.FocusOffset))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.FocusOffset.ToString());
				return false;
			}

			// Each remaining acquisition setting follows the same pattern: it is read into its
			// typed field and fails the load with a logged element and attribute when missing.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.dContactOffset.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.dContactOffset))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dContactOffset.ToString());
				return false;
			}

			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.CoarseFocusRange.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.CoarseFocusRange))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.CoarseFocusRange.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.CoarseFocusStepping.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.CoarseFocusStepping))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.CoarseFocusStepping.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.FineFocusRange.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.FineFocusRange))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.FineFocusRange.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.FineFocusStepping.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.FineFocusStepping))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.FineFocusStepping.ToString());
				return false;
			}

			// bUseVacuum is read into a bool field, so the parser's bool overload decides which
			// text counts as true.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.bUseVacuum.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.bUseVacuum))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.bUseVacuum.ToString());
				return false;
			}
			// The default temperature is read as the file states it. No range check is made here.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.dDefaultTemperature.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.dDefaultTemperature))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dDefaultTemperature.ToString());
				return false;
			}

			// This is the last acquisition setting, and the settings object is complete only after
			// this read succeeds.
			if(false == XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(),
				eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling.ToString(),
				ref ChipDefinitionArray[iIdx].AcquisitionSettings.dFocusWavelengthOffsetScaling))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AcquisitionSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling.ToString());
				return false;
			}

			// A new analysis settings object is created for this slot, replacing any earlier one,
			// before its four fields are filled.
			ChipDefinitionArray[iIdx].AnalysisSettings = new ChipDefinition._AnalysisSettings();
			if(false == XMLParser.GetAttributeValue("AnalysisSettings",
				eChipDefinitionXmlAttributes.dBackgroundBoxSizeX.ToString(),
				ref ChipDefinitionArray[iIdx].AnalysisSettings.dBackgroundBoxSizeX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AnalysisSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dBackgroundBoxSizeX.ToString());
				return false;
			}
			// The background box size is read as separate X and Y values, each required.
			if(false == XMLParser.GetAttributeValue("AnalysisSettings",
				eChipDefinitionXmlAttributes.dBackgroundBoxSizeY.ToString(),
				ref ChipDefinitionArray[iIdx].AnalysisSettings.dBackgroundBoxSizeY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AnalysisSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dBackgroundBoxSizeY.ToString());
				return false;
			}

			// Both chamber border values are required. The attribute name is spelled as in the
			// enum member, which has an extra l.
			if(false == XMLParser.GetAttributeValue("AnalysisSettings",
				eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel.ToString(),
				ref ChipDefinitionArray[iIdx].AnalysisSettings.dChamberlOuterBorderInPixel))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AnalysisSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("AnalysisSettings",
				eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel.ToString(),
				ref ChipDefinitionArray[iIdx].AnalysisSettings.dChamberInnerBorderInPixel))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.AnalysisSettings.ToString() + "->" +
					eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel.ToString());
				return false;
			}
			
			// A new SampleContainer replaces any earlier one in the slot, so every container field
			// below comes from this file or from the fixed type set next.
			ChipDefinitionArray[iIdx].sampleContainer = new SampleContainer();
			// Both sample and reagent containers of a chip always get the FICC container type.
			// Only the format, well count, indexing and inlet come from the file.
			ChipDefinitionArray[iIdx].sampleContainer.ContainerType = eContainerType.FICC;

			if(false == XMLParser.GetAttributeValue("SampleContainer",
				eChipDefinitionXmlAttributes.ContainerFormat.ToString(),
				ref strAttr))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.SampleContainer.ToString() + "->" +
					eChipDefinitionXmlAttributes.ContainerFormat.ToString());
				return false;
			}

			// Only the four listed format names are accepted, matched case-sensitively. Anything
			// else stops the load.
			if( 0 == String.Compare(strAttr, eContainerFormat.SBS384.ToString()))
			{
				// Each accepted name maps to the enum member of the same name. A match on an
				// earlier branch ends the chain.
				ChipDefinitionArray[iIdx].sampleContainer.ContainerFormat = eContainerFormat.SBS384;
			}
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS384Mod.ToString()))
			{
				ChipDefinitionArray[iIdx].sampleContainer.ContainerFormat = eContainerFormat.SBS384Mod;
			}		
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS1536.ToString()))
			{
				ChipDefinitionArray[iIdx].sampleContainer.ContainerFormat= eContainerFormat.SBS1536;
			}
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS96.ToString()))
			{
				ChipDefinitionArray[iIdx].sampleContainer.ContainerFormat = eContainerFormat.SBS96;
			}
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load sampleContainer.ContainerFormat.");
				return false;
			}

			// The well count is read after the format, and no check ties the count to the chosen
			// format.
			if(false == XMLParser.GetAttributeValue("SampleContainer",
				eChipDefinitionXmlAttributes.NumberOfWells.ToString(),
				ref ChipDefinitionArray[iIdx].sampleContainer.iNumberOfWells))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.SampleContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumberOfWells.ToString());
				return false;
			}
			// strAttr is overwritten here, after the container format text has been used.
			if(false == XMLParser.GetAttributeValue("SampleContainer",
				eChipDefinitionXmlAttributes.IndexingMethod.ToString(),
				ref strAttr))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.SampleContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.IndexingMethod.ToString());
				return false;
			}
			// The indexing method must be RowByRow or ColumnByColumn, spelled exactly like that.
			if(0 == String.Compare(strAttr,ContainerBase.eIndexedMethod.RowByRow.ToString()))
			{
				ChipDefinitionArray[iIdx].sampleContainer.IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;
			}
			else if (0 == String.Compare(strAttr,ContainerBase.eIndexedMethod.ColumnByColumn.ToString()))
			{
				ChipDefinitionArray[iIdx].sampleContainer.IndexedMethod = ContainerBase.eIndexedMethod.ColumnByColumn;
			}
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load sampleContainer.IndexedMethod.");
				return false;
			}

			// The column count is read as its own value and is not derived from the well count or
			// the format.
			if(false == XMLParser.GetAttributeValue("SampleContainer",
				eChipDefinitionXmlAttributes.NumberOfColumns.ToString(),
				ref ChipDefinitionArray[iIdx].sampleContainer.iNumberOfColumns))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.SampleContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumberOfColumns.ToString());
				return false;
			}
			// FirstInletLocation is stored first and interpreted by ParseFirstInletLocationData
			// right after.
			if(false == XMLParser.GetAttributeValue("SampleContainer",
				eChipDefinitionXmlAttributes.FirstInletLocation.ToString(),
				ref ChipDefinitionArray[iIdx].sampleContainer.FirstInletLocation))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.SampleContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.FirstInletLocation.ToString());
				return false;
			}

			// This must run after FirstInletLocation has been read into the container, because it
			// works from that value.
			ChipDefinitionArray[iIdx].sampleContainer.ParseFirstInletLocationData();

			// The reagent container repeats the sample container steps with its own element, and
			// it also gets the FICC type.
			ChipDefinitionArray[iIdx].reagentContainer = new ReagentContainer();
			ChipDefinitionArray[iIdx].reagentContainer.ContainerType = eContainerType.FICC;

			if(false == XMLParser.GetAttributeValue("ReagentContainer",
				eChipDefinitionXmlAttributes.ContainerFormat.ToString(),
				ref strAttr))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ReagentContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.ContainerFormat.ToString());
				return false;
			}

			// The same four case-sensitive format names are accepted for the reagent container.
			if( 0 == String.Compare(strAttr, eContainerFormat.SBS384.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.ContainerFormat = eContainerFormat.SBS384;
			}
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS384Mod.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.ContainerFormat = eContainerFormat.SBS384Mod;
			}		
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS1536.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.ContainerFormat= eContainerFormat.SBS1536;
			}
			else if( 0 == String.Compare(strAttr, eContainerFormat.SBS96.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.ContainerFormat = eContainerFormat.SBS96;
			}
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load ReagentContainer.ContainerFormat.");
				return false;
			}

			// The reagent well count is read on its own, with no check against the sample
			// container's count.
			if(false == XMLParser.GetAttributeValue("ReagentContainer",
				eChipDefinitionXmlAttributes.NumberOfWells.ToString(),
				ref ChipDefinitionArray[iIdx].reagentContainer.iNumberOfWells))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ReagentContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumberOfWells.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("ReagentContainer",
				eChipDefinitionXmlAttributes.IndexingMethod.ToString(),
				ref strAttr))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ReagentContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.IndexingMethod.ToString());
				return false;
			}
			// Reagent indexing accepts the same two names as sample indexing.
			if(0 == String.Compare(strAttr, ContainerBase.eIndexedMethod.RowByRow.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;
			}
			else if ( 0 == String.Compare(strAttr, ContainerBase.eIndexedMethod.ColumnByColumn.ToString()))
			{
				ChipDefinitionArray[iIdx].reagentContainer.IndexedMethod = ContainerBase.eIndexedMethod.ColumnByColumn;
			}
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load sampleContainer.IndexedMethod.");
				return false;
			}

			if(false == XMLParser.GetAttributeValue("ReagentContainer",
				eChipDefinitionXmlAttributes.NumberOfColumns.ToString(),
				ref ChipDefinitionArray[iIdx].reagentContainer.iNumberOfColumns))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ReagentContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumberOfColumns.ToString());
				return false;
			}
			// The reagent inlet location is required before its parse step, just as for the sample
			// container.
			if(false == XMLParser.GetAttributeValue("ReagentContainer",
				eChipDefinitionXmlAttributes.FirstInletLocation.ToString(),
				ref ChipDefinitionArray[iIdx].reagentContainer.FirstInletLocation))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ReagentContainer.ToString()+ "->" +
					eChipDefinitionXmlAttributes.FirstInletLocation.ToString());
				return false;	
			}			
			// This is the same step as for the sample container. It depends on the reagent
			// FirstInletLocation read just above.
			ChipDefinitionArray[iIdx].reagentContainer.ParseFirstInletLocationData();



			// Only the presence of AnalysisDescription/MatchingMethod is tested here; its value is
			// parsed later. Its presence selects ChamberInfoAD, which later receives the analysis
			// description.
			bool bAnalysisDesc = false;			
			// A separate string is used so that the strAttr scratch value is not disturbed by
			// these presence tests.
			string strAttrForAnalysisDesc = "";
			if(XMLParser.GetAttributeValue("AnalysisDescription",
				eChipDefinitionXmlAttributes.MatchingMethod.ToString(),
				ref strAttrForAnalysisDesc)) 
			{
				bAnalysisDesc = true;
			}

			if(bAnalysisDesc)
			{
				// The object type is picked before any chamber field is read, so every value below
				// goes into the chosen object.
				ChipDefinitionArray[iIdx].CamberInformation = new ChipDefinition.ChamberInfoAD();
			}
			else
			{
				// Without a MatchingMethod attribute the plain ChamberInfo is used, and the
				// analysis-description section at the end is skipped.
				ChipDefinitionArray[iIdx].CamberInformation = new ChipDefinition.ChamberInfo();
			}



			// If either detectable-chamber count is present, the object created above is replaced
			// by a ChamberInfo2. strAttrForAnalysisDesc is used here only as a target for the test
			// reads.
			bool bAnaSingle = false;
			if( XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(),
				ref strAttrForAnalysisDesc) ||
				
				XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(),
				ref strAttrForAnalysisDesc))
			{
				bAnaSingle = true;
			}

			
			if(bAnaSingle )
			{
				// This runs after the choice above, so when both the analysis description and a
				// detectable count are present the slot ends up holding a ChamberInfo2.
				ChipDefinitionArray[iIdx].CamberInformation = new ChipDefinition.ChamberInfo2();
			}


			// The block and chamber counts are read before the detectable-chamber and block
			// sections, because those sections size their arrays and checks from these counts.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfXBlocks.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.NumOfBlocks.X))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumOfXBlocks.ToString());
				return false;
			}
			// Together with the X count this sets the block grid, whose product gives the number
			// of Block elements to read.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfYBlocks.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.NumOfBlocks.Y))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumOfYBlocks.ToString());
				return false;
			}

			// Inter-block spacing is read into the dX and dY fields of one value, and each axis is
			// required.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.Inter_Block_SpacingX.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.Inter_Block_Spacing.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.Inter_Block_SpacingX.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.Inter_Block_SpacingY.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.Inter_Block_Spacing.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.Inter_Block_SpacingY.ToString());
				return false;
			}

			// Chambers per block in X and Y are required. They size the position arrays and set
			// the minimum lengths for the matrix mappings.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfXChambersPerBlock.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.X))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumOfXChambersPerBlock.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfYChambersPerBlock.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.Y))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.NumOfYChambersPerBlock.ToString());
				return false;
			}
			// Spacing between chambers inside a block, read per axis, with each axis required.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.Intra_Block_ChamberSpacing.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.Intra_Block_ChamberSpacing.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY.ToString());
				return false;
			}

			// The chamber size in X and Y is required and is read like the spacings.
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.ChamberSizeX.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.ChamberSize.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.ChamberSizeX.ToString());
				return false;
			}
			if(false == XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.ChamberSizeY.ToString(),
				ref ChipDefinitionArray[iIdx].CamberInformation.ChamberSize.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
					"Failed to read Chip Definition Attribute: " + 										
					eChipDefinitionXmlElements.ChamberInformation.ToString()+ "->" +
					eChipDefinitionXmlAttributes.ChamberSizeY.ToString());
				return false;
			}

			// One scratch int serves both detectable-count reads. Each count is stored only when
			// its own read succeeds, so a missing count leaves its field unchanged.
			int iTemp = 0;
			if(XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(),
				ref iTemp))
			{
				// Only the count is taken from the file. The array allocated next gets its length
				// from NumOfChambersPerBlock.X.
				ChipDefinitionArray[iIdx].CamberInformation.NumOfXDetectableChambersPerBlock = iTemp;
				// The positions array is sized from the total chambers per block in X, not from
				// the detectable count just read. This relies on NumOfChambersPerBlock.X having
				// been read above.
				ChipDefinitionArray[iIdx].CamberInformation.PositionsOfXChambersPerBlock = new int[ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.X];

			}

			// The position list is optional. When it is absent the method continues and the
			// positions array keeps whatever it held.
			if(XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.PositionOfXChambersPerBlock.ToString(),
				ref strAttr))
			{
				// The list needs exactly one comma-separated entry per chamber in X. For example,
				// with 4 chambers per block, "0,1,1,0" passes and "0,1" fails the load. A
				// non-numeric entry makes Convert.ToInt32 throw.
				String[] str = strAttr.Split(',');
				if(str.Length != ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.X)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition X Detectable Chamber Information");
					return false;
				}
				else
				{
					for(int k=0; k<str.Length; k++)
					{
						// Convert.ToInt32 uses the current culture and tolerates spaces around
						// digits, so "0, 1" parses. An exception here is not caught in this method
						// and ends RetrieveChipDefinitions through its catch.
						ChipDefinitionArray[iIdx].CamberInformation.PositionsOfXChambersPerBlock[k] = Convert.ToInt32(str[k]);
					}
				}				
			}

			// The Y detectable count follows the same rule, and its array length comes from
			// NumOfChambersPerBlock.Y.
			if(XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(),
				ref iTemp))
			{
				ChipDefinitionArray[iIdx].CamberInformation.NumOfYDetectableChambersPerBlock = iTemp;
				// The Y positions array is created only when the Y count is present.
				ChipDefinitionArray[iIdx].CamberInformation.PositionsOfYChambersPerBlock = new int[ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.Y];

			}

			if(XMLParser.GetAttributeValue("ChamberInformation",
				eChipDefinitionXmlAttributes.PositionOfYChambersPerBlock.ToString(),
				ref strAttr))
			{
				// This follows the same rule in Y: exactly NumOfChambersPerBlock.Y comma-separated
				// integers.
				String[] str = strAttr.Split(',');
				if(str.Length != ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.Y)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Y Detectable Chamber Information");
					return false;
				}
				else
				{
					for(int k=0; k<str.Length; k++)
					{
						ChipDefinitionArray[iIdx].CamberInformation.PositionsOfYChambersPerBlock[k] = Convert.ToInt32(str[k]);
					}
				}				
			}
			// Total blocks = X blocks × Y blocks. For example, 2 × 3 gives 6 entries, read from
			// elements Block1 to Block6. Element names start at 1, while array slots start at 0.
			int NumOfBlocks = ChipDefinitionArray[iIdx].CamberInformation.NumOfBlocks.X;
			NumOfBlocks *= ChipDefinitionArray[iIdx].CamberInformation.NumOfBlocks.Y;

			// The block array is created before the loop, and each element is filled in place
			// through its index.
			ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray= new ChipDefinition.ChamberInfo.BlockInfo[NumOfBlocks];

			// i is declared at method scope, and the region loops in the analysis-description
			// section reuse it.
			int i=0;
			for(i=0; i<NumOfBlocks; i++)
			{
				// For slot i the element name is the enum name plus i+1. For example, slot 0 reads
				// "Block1".
				string Block = eChipDefinitionXmlElements.Block.ToString() + (i+1).ToString();

				// BlockXIndex and BlockYIndex are required for every block. For example, a 2 by 2
				// grid needs both attributes on each of Block1 through Block4.
				if(false == XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.BlockXIndex.ToString(),
					ref ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].BlockXIndex))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.BlockXIndex.ToString());
					return false;
				}

				if(false == XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.BlockYIndex.ToString(),
					ref ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].BlockYIndex))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.BlockYIndex.ToString());
					return false;
				}
				
				// The sample mapping method text goes into strAttr and is matched just below.
				if(false == XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.SampleToChamberMappingMethod.ToString(),
					ref strAttr))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.SampleToChamberMappingMethod.ToString());
					return false;
				}
				// The mapping method must be MatrixColumn, MatrixRow or Single, matched
				// case-sensitively. It is read before the mapping, because the mapping's length
				// check depends on it.
				if(0 == String.Compare(strAttr,ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
				}
				else if (0 == String.Compare(strAttr,ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
				}
				else if (0 == String.Compare(strAttr, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.Single;
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod.");
					return false;
				}

				// The mapping is required. It is read into a local string so that strAttr is not
				// overwritten while the method is still needed.
				string Chamber_Map = null;
				if(XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString(),
					ref Chamber_Map))
				{

					// The helper's return value is the number of integers it put into the block's
					// mapping array. The checks below use that count, not the array.
					int iMapArraySize = Utilities.ParseCommaDelimitedStringToIntArray(Chamber_Map, 
																																		ref ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampeToChamberMapping);
					// The length rules for the mapping are: Single needs exactly one value,
					// MatrixColumn needs at least NumOfChambersPerBlock.X values, and MatrixRow
					// needs at least NumOfChambersPerBlock.Y values. For example, with 8 chambers
					// in X, a MatrixColumn mapping of 8 or more integers passes and one of 7
					// fails.
					if((ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single 
						&& iMapArraySize != 1)
						||(ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn
						&& iMapArraySize < ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.X)
						||(ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow
						&& iMapArraySize < ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.Y))
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							Block + "->" +
							eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString());
							return false;
					}

				}
				else
				{
					// A block without a sample mapping fails the load, even when the mapping
					// method was valid.
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString());
					return false;

				}


				// The reagent mapping method is read after the sample mapping, reusing strAttr.
				if(false == XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod.ToString(),
					ref strAttr))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod.ToString());
					return false;
				}
				// Same three case-sensitive names as the sample mapping method. Any other text
				// logs under the miscellaneous code and stops.
				if(0 == String.Compare(strAttr,ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
				}
				else if (0 == String.Compare(strAttr,ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
				}
				else if (0 == String.Compare(strAttr, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString()))
				{
					ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.Single;
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_MISC, "Failed to load CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod.");
					return false;
				}
				// The reagent mapping follows the same method names and length rules as the sample
				// mapping above.
				string Chamber_Map_r = null;
				if(XMLParser.GetAttributeValue(Block,
					eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString(),
					ref Chamber_Map_r))
				{
					// For example, with 6 chambers in Y and MatrixRow, a reagent mapping of 5
					// integers fails and one of 6 or more passes.
					int iMapArraySize = Utilities.ParseCommaDelimitedStringToIntArray(Chamber_Map_r, 
						ref ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMapping);
					if((ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single 
						&& iMapArraySize != 1)
						||(ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn
						&& iMapArraySize < ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.X)
						||(ChipDefinitionArray[iIdx].CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow
						&& iMapArraySize < ChipDefinitionArray[iIdx].CamberInformation.NumOfChambersPerBlock.Y))
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							Block + "->" +
							eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString());
						return false;
					}
				}
				else
				{
					// A block without a reagent mapping fails the load, just like a block without
					// a sample mapping.
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						Block + "->" +
						eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString());
					return false;
				}

			}
			
			// This whole section runs only when MatchingMethod was found earlier. Chips without it
			// are finished once the blocks are read.
			if(bAnalysisDesc )
			{
				ChipDefinition.ChamberInfoAD chamberInfo = ChipDefinitionArray[iIdx].CamberInformation as ChipDefinition.ChamberInfoAD;
				// A new description object is attached before any of its parts are read, so a
				// failure below leaves it partly filled.
				chamberInfo.AnalysisDescription = new ChipDefinition.ChamberAnalysisDescription();


				// The MatchingMethod value found earlier is read again here, this time into
				// strAttr for conversion.
				if(XMLParser.GetAttributeValue("AnalysisDescription",
					eChipDefinitionXmlAttributes.MatchingMethod.ToString(),
					ref strAttr))
				{
					try
					{
						// Enum.Parse is case-sensitive here, and an unknown name throws. That
						// exception is caught and turned into a logged failure.
						chamberInfo.AnalysisDescription.MatchingMethod = (ChipDefinition.ChamberAnalysisDescription.eMatchingMethod)Enum.Parse(typeof(ChipDefinition.ChamberAnalysisDescription.eMatchingMethod), strAttr);
					}
					catch(Exception)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR, 
							"Failed to read Chip Definition Attribute: " +
							eChipDefinitionXmlElements.AnalysisDescription.ToString() + "->" +
							eChipDefinitionXmlAttributes.MatchingMethod.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.AnalysisDescription.ToString()+ "->" +
						eChipDefinitionXmlAttributes.MatchingMethod.ToString());
					return false;
				}

				// Line is the only matching method accepted. Any other valid enum name still
				// fails the load.
				if(chamberInfo.AnalysisDescription.MatchingMethod != ChipDefinition.ChamberAnalysisDescription.eMatchingMethod.Line)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Method is not supported: " +
						eChipDefinitionXmlAttributes.MatchingMethod.ToString());
					return false;
				}

				if(XMLParser.GetAttributeValue("AnalysisDescription",
					eChipDefinitionXmlAttributes.MatchingCoordinates.ToString(),
					ref strAttr))
				{
					// bMatch records whether every line parsed, and a false value after the try
					// produces the logged failure below.
					bool bMatch = false;
					// Lines are separated by ';', and each line has six comma-separated fields:
					// start x, start y, end x, end y, gradient directions (a byte) and line
					// thickness. For example, "0,0,10,0,3,1.5" is one line. Too few fields or a
					// bad number throws, and the load fails.
					string[] matchingpaths = strAttr.Split(';');
					bMatch = true;

					try
					{
						// A new list is created on each load. An empty attribute, or a trailing
						// ';', leaves an empty segment whose first float.Parse throws, so the load
						// fails.
						chamberInfo.AnalysisDescription.MatchingCoordinates = new ArrayList();
						for(int j=0; j<matchingpaths.Length; j++)
						{
							string[] temp = matchingpaths[j].Split(',');
							ChipDefinition.ChamberAnalysisDescription.MatchLine line = new ChipDefinition.ChamberAnalysisDescription.MatchLine();

							// Invariant culture makes '.' the decimal separator whatever the
							// machine's regional settings are.
							line.StartPos = new PointF(float.Parse(temp[0],  CultureInfo.InvariantCulture), float.Parse(temp[1],  CultureInfo.InvariantCulture));
							line.EndPos = new PointF(float.Parse(temp[2],  CultureInfo.InvariantCulture), float.Parse(temp[3],  CultureInfo.InvariantCulture));
							// byte.Parse accepts only whole numbers from 0 to 255. For example,
							// "3" passes, while "256" or "1.5" throws and fails the load.
							line.GradientDirections = byte.Parse(temp[4],  CultureInfo.InvariantCulture);
							line.LineThickness = float.Parse(temp[5],  CultureInfo.InvariantCulture);
							chamberInfo.AnalysisDescription.MatchingCoordinates.Add(line);
						}
					}
					catch(Exception )
					{
						bMatch = false;
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.AnalysisDescription.ToString()+ "->" +
							eChipDefinitionXmlAttributes.MatchingCoordinates.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.AnalysisDescription.ToString()+ "->" +
						eChipDefinitionXmlAttributes.MatchingCoordinates.ToString());
					return false;
				}

				// The region count sizes the array before the coordinates are read. The coordinate
				// list must then match this count.
				int NumOfPassiveReferenceCalculationRegion = 0;
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.PR_NumberOfRegions.ToString(),
					ref NumOfPassiveReferenceCalculationRegion))
				{
					// The count comes straight from the file. A count of 0 gives an empty array,
					// and a negative count throws when the array is created, an exception this
					// method does not catch.
					chamberInfo.AnalysisDescription.PassiveReferenceRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[NumOfPassiveReferenceCalculationRegion];
					for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
					{
						chamberInfo.AnalysisDescription.PassiveReferenceRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.PR_NumberOfRegions.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					// Splitting on ';' always yields at least one group. For example, a count of 0
					// with any coordinate text gives 1 group, which does not match, so the load
					// fails.
					string[] temp = strAttr.Split(';');
					// There must be one ';'-separated group per region. Each group needs an even
					// number of values, read as x,y pairs. For example, "0,0,10,0,10,5" gives
					// three points.
					if(temp.Length == NumOfPassiveReferenceCalculationRegion)
					{
						bMatch = true;
						try
						{
							for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
							{
								string[] temppoint = temp[i].Split(',');
								// An odd number of values fails the region. For example, "0,0,10"
								// gives 3 values and no pair for the last one.
								if(temppoint.Length % 2 == 0)
								{
									// Integer division gives the number of points. For example, 6
									// values give 3 points.
									chamberInfo.AnalysisDescription.PassiveReferenceRegions[i].Positions = new PointF[temppoint.Length/2];

									for(int j=0; j<(temppoint.Length/2); j++)
									{
										PointF po = new PointF(float.Parse(temppoint[j*2],  CultureInfo.InvariantCulture), 
											float.Parse(temppoint[(j*2)+1],  CultureInfo.InvariantCulture));
										chamberInfo.AnalysisDescription.PassiveReferenceRegions[i].Positions[j] = po;
									}
								}
								else
								{
									// The loop still goes on to the remaining regions, but the
									// false flag makes the load fail afterwards.
									bMatch = false;
								}
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.PR_SearchingRange.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					// For example, "5,5" sets a searching range of 5 by 5 on every passive
					// reference region, while "5" or "5,5,5" fails the load.
					string[] temp = strAttr.Split(',');
					// The searching range must be exactly two values, x and y. The same range is
					// copied into every region.
					if(temp.Length == 2)
					{
						bMatch = true;
						try
						{
							for(i=0; i<chamberInfo.AnalysisDescription.PassiveReferenceRegions.Length; i++)
							{
								chamberInfo.AnalysisDescription.PassiveReferenceRegions[i].SearchingRange.X = float.Parse(temp[0],  CultureInfo.InvariantCulture);
								chamberInfo.AnalysisDescription.PassiveReferenceRegions[i].SearchingRange.Y = float.Parse(temp[1],  CultureInfo.InvariantCulture);
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}
					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.PR_SearchingRange.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.PR_SearchingRange.ToString());
					return false;
				}

				// The count variable is reused for the reporter regions and is overwritten here
				// before the reporter coordinates are checked against it.
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(),
					ref NumOfPassiveReferenceCalculationRegion))
				{
					// The reporter regions array is created from the reporter's own
					// P_NumberOfRegions and replaces any earlier array.
					chamberInfo.AnalysisDescription.ReporterRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[NumOfPassiveReferenceCalculationRegion];
					for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
					{
						chamberInfo.AnalysisDescription.ReporterRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					string[] temp = strAttr.Split(';');
					// Reporter coordinates follow the passive reference rules: one ';' group per
					// region, each group holding x,y pairs.
					if(temp.Length == NumOfPassiveReferenceCalculationRegion)
					{
						bMatch = true;
						try
						{
							for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
							{
								string[] temppoint = temp[i].Split(',');
								if(temppoint.Length % 2 == 0)
								{
									chamberInfo.AnalysisDescription.ReporterRegions[i].Positions = new PointF[temppoint.Length/2];

									for(int j=0; j<(temppoint.Length/2); j++)
									{
										PointF po = new PointF(float.Parse(temppoint[j*2],  CultureInfo.InvariantCulture), 
											float.Parse(temppoint[(j*2)+1],  CultureInfo.InvariantCulture));
										chamberInfo.AnalysisDescription.ReporterRegions[i].Positions[j] = po;
									}
								}
								else
								{
									bMatch = false;
								}
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_SearchingRange.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					// The reporter range takes exactly two values and is applied to every reporter
					// region.
					string[] temp = strAttr.Split(',');
					if(temp.Length == 2)
					{
						bMatch = true;
						try
						{
							for(i=0; i<chamberInfo.AnalysisDescription.ReporterRegions.Length; i++)
							{
								chamberInfo.AnalysisDescription.ReporterRegions[i].SearchingRange.X = float.Parse(temp[0],  CultureInfo.InvariantCulture);
								chamberInfo.AnalysisDescription.ReporterRegions[i].SearchingRange.Y = float.Parse(temp[1],  CultureInfo.InvariantCulture);
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
					return false;
				}


				// Background regions are read with the same P_ attribute names as the reporter
				// regions, but under the BackgroundCalculationRegion element.
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(),
					ref NumOfPassiveReferenceCalculationRegion))
				{
					// The background regions array is sized from the count read under the
					// BackgroundCalculationRegion element.
					chamberInfo.AnalysisDescription.BackgroundRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[NumOfPassiveReferenceCalculationRegion];
					for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
					{
						chamberInfo.AnalysisDescription.BackgroundRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					string[] temp = strAttr.Split(';');
					// Background coordinates need one ';' group per background region, using the
					// same pair rule as the other regions.
					if(temp.Length == NumOfPassiveReferenceCalculationRegion)
					{
						bMatch = true;
						try
						{
							for(i=0; i<NumOfPassiveReferenceCalculationRegion; i++)
							{
								string[] temppoint = temp[i].Split(',');
								if(temppoint.Length % 2 == 0)
								{
									chamberInfo.AnalysisDescription.BackgroundRegions[i].Positions = new PointF[temppoint.Length/2];

									for(int j=0; j<(temppoint.Length/2); j++)
									{
										PointF po = new PointF(float.Parse(temppoint[j*2],  CultureInfo.InvariantCulture), 
											float.Parse(temppoint[(j*2)+1],  CultureInfo.InvariantCulture));
										chamberInfo.AnalysisDescription.BackgroundRegions[i].Positions[j] = po;
									}
								}
								else
								{
									bMatch = false;
								}
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
					return false;
				}
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(),
					eChipDefinitionXmlAttributes.P_SearchingRange.ToString(),
					ref strAttr))
				{
					bool bMatch = false;
					// The background searching range takes exactly two values, shared by all
					// background regions.
					string[] temp = strAttr.Split(',');
					if(temp.Length == 2)
					{
						bMatch = true;
						try
						{
							for(i=0; i<chamberInfo.AnalysisDescription.BackgroundRegions.Length; i++)
							{
								chamberInfo.AnalysisDescription.BackgroundRegions[i].SearchingRange.X = float.Parse(temp[0],  CultureInfo.InvariantCulture);
								chamberInfo.AnalysisDescription.BackgroundRegions[i].SearchingRange.Y = float.Parse(temp[1],  CultureInfo.InvariantCulture);
							}
						}
						catch(Exception)
						{
							bMatch = false;
						}
					}

					if(bMatch == false)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
							"Failed to read Chip Definition Attribute: " + 										
							eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+ "->" +
							eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.eERR_ACQ_XML_READ_ERROR,
						"Failed to read Chip Definition Attribute: " + 										
						eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+ "->" +
						eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
					return false;
				}
			}		

		
		// Reached only after every required value passed. For a chip without an analysis
		// description, that means after the last block.
		return true;
		}

		/// <summary>
		/// return true if the given file is a valid chip definition file
		/// </summary>
		public bool IsValidChipDefinitionFile(string strFileName)
		{
			// Validity here means only that ParseXMLFile accepts the file under the chip
			// definition root, and a parser exception counts as invalid.
			CXMLParser XMLParser = new CXMLParser();
			try
			{
				// This parse result is discarded, and LoadChipDefinitionFile parses the same file
				// again with its own parser.
				return XMLParser.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot);
			}
			catch(Exception )
			{}
	
			// Reached only when ParseXMLFile threw, and the exception is swallowed without a log
			// entry.
			return false;
			
		}

		
	}
}
