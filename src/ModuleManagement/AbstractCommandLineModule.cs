/*
 * Drives an analysis engine from the command line through three phases that must run in order:
 * LoadEngineModule, then InitializeCommandLine, then ProcessCommand. LoadEngineModule finds and
 * creates the engine module, reads the application XML, and pushes the default configuration paths
 * and the application version into the engine. InitializeCommandLine parses the arguments, sets up
 * the optional log file, and validates one of two forms: three positional arguments ($0
 * configuration, $1 chip run, $2 output) or named options choosing the analysis, annotation or
 * export operation. ProcessCommand then loads the chip run into the engine and analyzes,
 * annotates, saves or exports it. All progress and error text goes through WireTap, which always
 * writes to the console and also appends to the log file when one is set.
 */
using System;
using System.IO ;
using System.Reflection;
using System.Windows.Forms;
using System.Collections ;
using Pelmemex.VelnoRia.Common ;
using ModuleManagement.Interfaces;
using ModuleManagement.Constants ;
using ModuleManagement.AppXmlReader ;
using Pelmemex.VelnoRia.DataModel;


namespace ModuleManagement
{

	/// <summary> Abstract command line module,
	/// define functionalities of dealing with arguments from command line.</summary>

	public abstract class AbstractCommandLineModule : ICommandLineModule
	{
		/// <summary>
		/// default option names are composed by both (a) long option names and
		/// (b) shortoption names respectively by concatenating two string array
		/// </summary>
		protected string[] longOptionNames = { "analysis", "config", "chiprun", "overwrite",
												 "export", "output", "outputType", 
												 "annotation", "sample", "reagent", "sampleMapping", "reagentMapping", "log" };
		/// <summary>
		/// Aligned by position with longOptionNames; both arrays have 13 entries, so index 1 pairs
		/// "config" with "cf" and index 2 pairs "chiprun" with "c". Some entries, such as
		/// "analysis", "export" and "annotation", are the same in both. Adding an option to one
		/// array without adding it at the same index in the other breaks the pairing passed to
		/// SetAlias.
		/// </summary>
		protected string[] shortOptionNames = { "analysis", "cf", "c", "ow", 
												  "export", "o", "ot", 
												  "annotation", "s", "r", "sm", "rm", "l" };

		/// <summary>
		/// Placed between the AnalysisConfig directory and the .xml or .xmx extension by
		/// CheckDefaultAnalysisConfigurationFile to form the default configuration file path.
		/// </summary>
		protected string analysisFileNameWithoutExtension = string.Empty;
		/// <summary>
		/// Filled in by CheckDefaultAnalysisConfigurationFile. LoadAnalysisConfiguration falls back
		/// to it when neither a position configuration ($0) nor a "config" option is given.
		/// </summary>
		protected string defaultAnalysisConfigurationFile = string.Empty;

		/// <summary>
		/// When non-empty, WireTap appends every line to this file as well as writing it to the
		/// console. It is set from the "log" option and reset to empty when that option's directory
		/// fails validation.
		/// </summary>
		protected string logFilename = string.Empty;

		/// <summary>
		/// reference to module manager
		/// helps creating algorithm and service modules
		/// </summary>
		protected ModuleManager m_ModuleManager ;
		/// <summary>
		/// Its filters are cleared, set and refreshed on every LoadEngineModule call. It is not
		/// assigned anywhere shown here.
		/// </summary>
		protected ModuleLocator m_ModuleLocator ;
		/// <summary> Engine Access Module, controls data access. </summary>

		protected ModuleItem m_EngineModuleItem ;

		/// <summary> Engine Access Module to the analysis engine. </summary>

		protected ModuleInstance m_EngineModuleInstance ;

		/// <summary> The arguments from command line. </summary>

		protected CommandLineArguments arguments ;

		/// <summary> Whether overwrite previous analysis result or not. </summary>

		protected bool overwrite ;

		/// <summary>
		/// application xml reader
		/// </summary>
		protected VelnoRiaAppXmlReader m_bxr ;

		/// <summary> Export the chip run. </summary>

		public virtual bool ExportAll( string szInputFile, string szOutputFile )
		{
			// This base version does no work and reports success.
			return true ;
		}
		/// <summary>
		/// Must run before InitializeCommandLine and ProcessCommand, because those use
		/// m_EngineModuleInstance. It must also set m_bxr before GetConfigFilePath and
		/// GetSecondaryConfigFilePath run, since both read algorithm names from it. The locator is
		/// narrowed to an engine-type module with the given ID, and the first item it yields is the
		/// one used.
		/// </summary>
		public virtual bool LoadEngineModule( string szGUID )
		{
			// clear module locator
			m_ModuleLocator.ClearFilters () ;

			// set module locator filters
			m_ModuleLocator.AddFilter( ModuleFilterType.ID, szGUID ) ;
			m_ModuleLocator.AddFilter( ModuleFilterType.ModuleType, ModuleType.Engine ) ;

			// refresh
			m_ModuleLocator.RefreshData () ;

			// take first module
			IEnumerator itemEnumerator = m_ModuleLocator.GetEnumerator () ;
			// The result of MoveNext is not checked; only the null test below decides whether a
			// module was found.
			itemEnumerator.MoveNext () ;
			m_EngineModuleItem = (ModuleItem) itemEnumerator.Current ;
			// A null item means no engine matched the filters, and the method returns false before
			// any instance is created or the XML file is read.
			if ( m_EngineModuleItem == null )
				return false ;
			
			// create the algorithm module
			m_EngineModuleInstance = m_ModuleManager.CreateEngineModule( m_EngineModuleItem ) ;

			// load app xml file
			string szXmlFile = System.Reflection.Assembly.GetEntryAssembly().Location;
			// The application XML file is expected in the same directory as the entry assembly.
			szXmlFile = Path.Combine(System.IO.Directory.GetParent(szXmlFile).FullName, "Pelmemex.VelnoRia.VelnoRia.App.xml") ;

			// Must be created before the two SetData calls below, because the config path getters
			// they call read the algorithm names from it.
			m_bxr = new VelnoRiaAppXmlReader( szXmlFile );

			// set configuration xml path
			m_EngineModuleInstance.EngineModuleInterface.SetData( GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, ModuleUtility.ModuleGUID( this ), GetConfigFilePath() );
			m_EngineModuleInstance.EngineModuleInterface.SetData( GlobalDataGroupNames.SECONDARY_ANALYSIS_CONFIG_FILE, ModuleUtility.ModuleGUID( this ), GetSecondaryConfigFilePath() );

			// set application version
			m_EngineModuleInstance.EngineModuleInterface.SetData( GlobalDataGroupNames.Application_Version, ModuleUtility.ModuleGUID( this ), m_bxr.GetApplicationVersion() );

			return true ;
		}
		/// <summary> Gets the secondary config file path. </summary>

		protected virtual string GetSecondaryConfigFilePath() 
		{
			// Builds the path by removing the last two segments of the executable path and adding
			// AnalysisConfig plus the secondary algorithm name. For example, C:\App\bin\Tool.exe
			// becomes C:\App\bin, then C:\App, then C:\App\AnalysisConfig\<secondary algorithm>.
			string separatorString = Path.DirectorySeparatorChar.ToString();

			string szStartUpPath = Application.ExecutablePath;

			int index = -1;
			
			// Scans the whole string and keeps overwriting index, so index ends at the last
			// separator, or stays -1 when there is none.
			for (int i = 0; i < szStartUpPath.Length; i++)
			{
				string eachChar = szStartUpPath[i].ToString();
				if (separatorString == eachChar)
				{
					index = i; 
				}
			}
			
			if (index >= 0)
			{
				// Counts from the separator to the end, so the separator itself is removed along
				// with the file name.
				int intValue = szStartUpPath.Length - index;
				szStartUpPath = szStartUpPath.Remove(index, intValue);
			}
			
			index = -1;
			
			for (int i = 0; i < szStartUpPath.Length; i++)
			{
				string eachChar = szStartUpPath[i].ToString();
				if (separatorString == eachChar)
				{
					index = i; 
				}
			}
			
			// If the shortened path has no separator left, the method returns that bare directory
			// without adding AnalysisConfig or the algorithm name.
			if (index >= 0)
			{
				int intValue = szStartUpPath.Length - index;
				szStartUpPath = szStartUpPath.Remove(index, intValue);
				
				szStartUpPath = Path.Combine(szStartUpPath, "AnalysisConfig", m_bxr.GetSecondaryAlgorithm());
			}

			return szStartUpPath ;
		}
		/// <summary> Gets the configuration file path. </summary>

		protected virtual string GetConfigFilePath() 
		{
			// Uses the same two-step trimming as GetSecondaryConfigFilePath but adds the primary
			// algorithm name from m_bxr. For C:\App\bin\Tool.exe the result is
			// C:\App\AnalysisConfig\<algorithm>.
			string separatorString = Path.DirectorySeparatorChar.ToString();
			
			string szStartUpPath = Application.ExecutablePath;
			
			int index = -1;
			
			for (int i = 0; i < szStartUpPath.Length; i++)
			{
				string eachChar = szStartUpPath[i].ToString();
				if (separatorString == eachChar)
				{
					index = i; 
				}
			}
			
			if (index >= 0)
			{
				int intValue = szStartUpPath.Length - index;
				szStartUpPath = szStartUpPath.Remove(index, intValue);
			}
			
			index = -1;
			
			for (int i = 0; i < szStartUpPath.Length; i++)
			{
				string eachChar = szStartUpPath[i].ToString();
				if (separatorString == eachChar)
				{
					index = i; 
				}
			}
			
			if (index >= 0)
			{
				int intValue = szStartUpPath.Length - index;
				szStartUpPath = szStartUpPath.Remove(index, intValue);
				
				szStartUpPath = Path.Combine(szStartUpPath, "AnalysisConfig", m_bxr.GetAlgorithm());
			}
		
			return szStartUpPath ;
		}

		/// <summary> Initialize the command line module. </summary>

		public virtual bool InitializeCommandLine( string [] szArguments, out string szMessage )
		{
			// Validation runs in this order: the log file, then either the positional arguments or
			// the named options. Any failure stops the later steps and leaves the reason in
			// szMessage.
			bool bIsValidArguments = true;

			szMessage = string.Empty;
			
			arguments = new CommandLineArguments( szArguments );
			
			// Set alias for the long parameters name and short parameters name
			arguments.SetAlias( longOptionNames, shortOptionNames );

			// Try to get log file name
			logFilename = arguments[ "log" ];
			// The log directory must pass IsValidDirectoryName, which requires a path separator.
			// "C:\logs\run.log" passes with "C:\logs", but a bare "run.log" has an empty directory
			// and is rejected.
			if (!string.IsNullOrEmpty(logFilename))
			{
				string directoryName = Path.GetDirectoryName(logFilename);
				bIsValidArguments = IsValidDirectoryName(directoryName);
				if (bIsValidArguments)
				{
					// Got valid log file
					InitializeWireTap(directoryName);
				}
				else
				{
					szMessage = "Error: Invalid directory name.\n";
					// Clearing the name makes later WireTap calls write only to the console
					// instead of trying to use the rejected path.
					logFilename = string.Empty;
				}
			}

			if (bIsValidArguments)
			{
				// Positional and named forms are handled separately: if any positional argument is
				// present, the named-option branch is not used.
				if (arguments.HasPositionArguments)
				{
					WireTap("Validating position arguments.");
					bIsValidArguments = ValidatePositionArguments(ref szMessage);
					if (bIsValidArguments)
					{
						WireTap("Setting analysis configuration file to engine.");
						// In position mode, $0 becomes the engine's analysis configuration right
						// after validation, replacing the path set by LoadEngineModule.
						int iSetDataResult = m_EngineModuleInstance.EngineModuleInterface.SetData( 
							GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, ModuleUtility.ModuleGUID( this ),
							arguments.PositionArguments("$0")) ;
						if ( iSetDataResult != ModuleConst.RETURN_OK )
						{
							szMessage = "Can't set analysis configuration file in engine.";
							WireTap(szMessage);
							bIsValidArguments = false;
						}
					}
				}
				else
				{
					WireTap("Validating option arguments.");
					// If none of the operation options is present, this returns true, and
					// ProcessCommand later does nothing and also reports success.
					bIsValidArguments = ValidateOptionArguments(ref szMessage);
				}
			}
			return bIsValidArguments;
		}

		/// <summary> Processes the command. </summary>

		public virtual bool ProcessCommand(string[] szArguments, out string szMessage)
		{
			// Works on the arguments field parsed by InitializeCommandLine, so that method must
			// have run first. Each step runs only if every earlier step succeeded, and szMessage
			// holds the first failure.
			bool bIsSuccess = true;

			szMessage = string.Empty;

			string chiprunFilename = string.Empty ;
			string outputFilename = string.Empty;

			if (arguments.HasPositionArguments)
			{
				// Positional roles are fixed: $0 configuration, $1 chip run, $2 output file.
				chiprunFilename = arguments.PositionArguments("$1");
				outputFilename = arguments.PositionArguments("$2");
				
				// Process loading
				bIsSuccess = CheckDefaultAnalysisConfigurationFile(ref szMessage); 
				if (bIsSuccess)
				{
					bIsSuccess = LoadChipRun( chiprunFilename, ref szMessage );
				}

				// Process analysis
				if (bIsSuccess)
				{
					bIsSuccess = Analysis(chiprunFilename, ref szMessage);
				}
				
				// Process exporting
				if (bIsSuccess)
				{
					// Position mode exports straight after analysis and never calls SaveChipRun.
					bIsSuccess = ExportFile(chiprunFilename, outputFilename, ref szMessage); 
				}
			}
			else	// process option arguments
			{
				// Process analysis operation
				if (!string.IsNullOrEmpty(arguments["analysis"]))
				{
					chiprunFilename = arguments["chiprun"];
					bIsSuccess = AnalysisOperation(chiprunFilename, ref szMessage);
				}

				// Process annotation operation
				else if (!string.IsNullOrEmpty(arguments["annotation"]))
				{
					chiprunFilename = arguments["chiprun"];
					bIsSuccess = AnnotationOperation(chiprunFilename, ref szMessage);
				}

				// Process export operation
				else if (!string.IsNullOrEmpty(arguments["export"]))
				{
					chiprunFilename = arguments["chiprun"];
					outputFilename = arguments["output"];
					bIsSuccess = ExportOperation(chiprunFilename, outputFilename,
												 ref szMessage);
				}
			}
			return bIsSuccess;
		}

		/// <summary> Shows help. </summary>

		public virtual void ShowHelp()
		{
			// Goes through WireTap, so the help text is also appended to the log file when one is
			// set.
			WireTap( "Pelmemex command line utility.");

			WireTap( "Operations:");
			WireTap( "    -analysis load and analyze a chip run.");
			WireTap("    -annotation load sample/reagent definitions to a chip run.");
			WireTap("    -export export report for a chip run.");
			WireTap("");
			WireTap("Other options are required for the operations to work.");
			WireTap("Look for User's Guide for details.");
			WireTap("");
		}

		/// <summary> Validates the option arguments. </summary>

		protected virtual bool ValidateOptionArguments(ref string szMessage)
		{
			bool bIsValid = true;

			// The precedence here must match ProcessCommand; otherwise one operation could be
			// validated while a different one runs.
			if (!string.IsNullOrEmpty(arguments["analysis"]))
			{
				bIsValid = CheckForAnalysisOperation(ref szMessage);
			}
			else if (!string.IsNullOrEmpty(arguments["annotation"]))
			{	
				bIsValid = CheckForAnnotationOperation(ref szMessage);
			}
			else if (!string.IsNullOrEmpty(arguments["export"]))
			{	
				bIsValid = CheckForExportOperation(ref szMessage);
			}

			return bIsValid;
		}

		/// <summary> Validates the position arguments. </summary>

		protected bool ValidatePositionArguments(ref string szMessage)
		{
			// cfg and chipRun = 2
			// cfg, chipRun, and output = 3
			const int MINIMUM_NUMBER_ARGUMENT = 3;
			// Exactly three arguments are required, as MINIMUM_NUMBER_ARGUMENT is compared with
			// ==. Any other count fails with the count message.
			const int MANADATORY_CHIPRUN_FILENAME_INDEX = 1;
			int numberofArgument = arguments.NumberOfPositionArguments;

			bool bIsValid = true;
			
			if (numberofArgument == MINIMUM_NUMBER_ARGUMENT)	// (error:101, 105, 109)
			{
				// Only $0 and $1 (i = 0 and 1) are checked for names and existence; the output
				// name $2 is not checked here.
				for (int i = 0; i < (MINIMUM_NUMBER_ARGUMENT-1); i++)
				{
					string filename = arguments.PositionArguments("$" + i.ToString());
					string directoryName = Path.GetDirectoryName(filename);
					// A bare file name has an empty directory part and skips the directory check,
					// so relative names in the current directory are accepted.
					if (bIsValid && !string.IsNullOrEmpty(directoryName))	// (error:102, 106, 110)
					{
						if (!IsValidDirectoryName(directoryName))	// (error:103, 107, 111)
						{
							szMessage = directoryName + " is not a valid directory name.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}
					string justFilename = Path.GetFileName(filename);

					if (bIsValid && i == MANADATORY_CHIPRUN_FILENAME_INDEX)
					{
						// The chip run file name is lowercased and must equal
						// ModuleConst.MANADATORY_CHIPRUN_FILENAME exactly, whatever directory it
						// is in.
						if (justFilename.ToLower() != ModuleConst.MANADATORY_CHIPRUN_FILENAME) // (error:112)
						{
							szMessage = justFilename + " is not a valid chip run file name.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}

					if (bIsValid && !string.IsNullOrEmpty(justFilename))
					{   
						if (!IsValidFilename(justFilename)) // (104, 108, 113)
						{
							szMessage = justFilename + " is not a valid file name.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}
					// The existence check runs last, so a name that fails an earlier rule reports
					// that rule rather than "does not exist". Every failure breaks out of the
					// loop, so only the first problem is reported.
					if (bIsValid && !File.Exists(filename))
					{
						szMessage += "The specified file: " + filename + " does not exist.\n";
						WireTap("The specified file: " + filename + " does not exist.");
						bIsValid = false;
						break;
					}
				}
			}
			else	// (error:100)
			{
				szMessage ="The number of position arguments is not correct.";
				WireTap(szMessage);
				bIsValid = false;
			}
                        
			return bIsValid;
		}

		//----------------
		// helper methods
		//

		/// <summary> Wire taps for logging the results. </summary>

		protected void WireTap( string line )
		{
			// The log file is opened in append mode and closed again on every call, and a missing
			// log directory is created first. Each line in the file gets a "G" format local
			// timestamp; the console copy has no timestamp.
			if (!string.IsNullOrEmpty(logFilename))
			{
				string directory = Path.GetDirectoryName(logFilename);
			
				if (Directory.Exists(directory) == false)
				{
					Directory.CreateDirectory(directory);
				}
			
				FileStream fs = new FileStream(logFilename, FileMode.Append);
				StreamWriter sw = new StreamWriter(fs);
				string logMessage;
				logMessage = "[" + DateTime.Now.ToString("G") + "] " + line;
				sw.WriteLine(logMessage);

				sw.Close();
				fs.Close();
			}

			Console.WriteLine( line );
		}

		/// <summary> Check required directory option. </summary>

		protected bool CheckRequiredDirectoryOption(string option, ref string szMessage, bool checkDirectoryExistence)
		{
			// Only used for the convert-to-end-point check. A missing option gives a "not
			// specified" message; otherwise the value must be a valid directory name, and it must
			// exist only when checkDirectoryExistence is true.
			bool bIsValid = true;

			string directoryName = string.Empty;
			directoryName = arguments[option];

			if (string.IsNullOrEmpty(directoryName))
			{
				szMessage = "\"/" + option + "\" option has not been specified.\n";
				WireTap(szMessage);
				bIsValid = false;
			}
			else
			{
				if (!IsValidDirectoryName(directoryName))	// (error:103, 107, 111)
				{
					szMessage = directoryName + " is not a valid directory name.\n";
					WireTap(szMessage);
					bIsValid = false;
				}

				if (bIsValid)
				{
					if (checkDirectoryExistence && !Directory.Exists(directoryName))	// (error:115, 128)
					{
						szMessage = "The specified file: " + directoryName + " does not exist.\n";
						WireTap(szMessage);
						bIsValid = false;
					}
				}
			}
			return bIsValid;
		}

		/// <summary> Check required file option. </summary>

		protected bool CheckRequiredFileOption(string option, ref string szMessage, bool checkFileExistence)
		{
			// A missing option fails with a "not specified" message. The value may be a
			// comma-separated list, and each entry goes through directory, file name and optional
			// existence checks. The first failing entry stops the loop and sets szMessage.
			bool bIsValid = true;

			string filename = string.Empty;
			filename = arguments[option];

			if (string.IsNullOrEmpty(filename))
			{
				szMessage = "\"/" + option + "\" option has not been specified.\n";
				WireTap(szMessage);
				bIsValid = false;
			}
			else
			{
				string[] filenames;
				if (filename.Contains(","))
				{
					// For example, "a.plt, b.plt" becomes ["a.plt", "b.plt"] after trimming.
					filenames = GetFilenames(filename);
				}
				else
				{
					filenames = new string[1];
					filenames[0] = filename;
				}
				
				foreach(string eachFilename in filenames)
				{
					string directoryName = Path.GetDirectoryName(eachFilename);
					if (bIsValid && !string.IsNullOrEmpty(directoryName))	// (error:102, 106, 110)
					{
						if (!IsValidDirectoryName(directoryName))	// (error:103, 107, 111)
						{
							szMessage = directoryName + " is not a valid directory name.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}

					string justFilename = Path.GetFileName(eachFilename);
					if (bIsValid && !string.IsNullOrEmpty(justFilename))
					{
						if (!IsValidFilename(justFilename)) // (104, 108, 113)
						{
							szMessage = justFilename + " is not a valid file name.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}

					if (bIsValid)
					{
						// When checkFileExistence is false, such as for the export output, only
						// the form of each name is checked.
						if (checkFileExistence && !File.Exists(eachFilename))	// (error:115, 128)
						{
							szMessage = "The specified file: " + eachFilename + " does not exist.\n";
							WireTap(szMessage);
							bIsValid = false;
							break;
						}
					}
				}
			}
			return bIsValid;
		}

		/// <summary> Gets the filenames. </summary>

		protected string[] GetFilenames(string filenamesArgument)
		{
			// Empty entries are kept. "a.plt," gives ["a.plt", ""], and in CheckRequiredFileOption
			// the empty entry skips the name checks but fails the existence check when that check
			// is on.
			string[] splitFilenames = filenamesArgument.Split(',');

			string[] filenames = new string[splitFilenames.Length];
			int index = 0;
			foreach(string eachFilename in splitFilenames)
			{
				string eachTrimFilename = string.Empty;
				eachTrimFilename = eachFilename.TrimStart();
				eachTrimFilename = eachTrimFilename.TrimEnd();
				filenames[index++] = eachTrimFilename;
			}
			
			return filenames;
		}
		
		/// <summary> Arguments contains invalid options. </summary>

		protected bool ArgumentsContainInvalidOptions(string[] validOptions, ref string szMessage)
		{
			// check all the options is included in the valid option list
			if (arguments.ContainsInvalidOptions(validOptions))	// (error:122, 123, 126, 127)
			{
				// The result is true when invalid options are found, so callers negate it.
				// validOptions[0] must be the operation name because the message uses it.
				szMessage = validOptions[0] + " operation contains invalid options.\n";
				WireTap(szMessage);
				return true;
			}
			return false;
		}

		/// <summary> Check analysis configuration file. </summary>

		protected bool CheckAnalysisConfigurationFile(ref string szMessage)
		{
			// An explicit "config" value must pass a directory check, have a .xmx or .xml
			// extension (case-insensitive), have a valid file name and exist. Without "config",
			// the default configuration file must exist instead. A name with no extension gives an
			// empty extension and is rejected.
			bool bIsSuccess = true;
			
			string analysisConfigurationFilename = arguments["config"];
			if (!string.IsNullOrEmpty(analysisConfigurationFilename))
			{
				string directoryName = Path.GetDirectoryName(analysisConfigurationFilename);
				if (!string.IsNullOrEmpty(directoryName))	// (error:102, 106, 110)
				{
					if (!IsValidDirectoryName(directoryName))	// (error:103, 107, 111)
					{
						szMessage = directoryName + " is not a valid directory name.\n";
						WireTap(szMessage);
						bIsSuccess = false;
					}
				}

				string extension =Path.GetExtension(analysisConfigurationFilename);
				if (bIsSuccess && (extension.ToLower() != ".xmx") && (extension.ToLower() != ".xml"))
				{
					szMessage = extension + " is not a valid analysis configuration file extension.\n";
					WireTap(szMessage);
					bIsSuccess = false;
				}								
				
				string justFilename = Path.GetFileName(analysisConfigurationFilename);
				if (bIsSuccess && !string.IsNullOrEmpty(justFilename))
				{   
					if (!IsValidFilename(justFilename)) // (104, 108, 113)
					{
						szMessage = justFilename + " is not a valid file name.\n";
						WireTap(szMessage);
						bIsSuccess = false;
					}
				}

				if (bIsSuccess)
				{
					bool checkFileExistence = true ;
					// Goes through CheckRequiredFileOption again, mainly to add the existence
					// check; the form checks there repeat the ones above.
					bIsSuccess = CheckRequiredFileOption("config", ref szMessage, checkFileExistence);
				}
			}
			else
			{
				bIsSuccess = CheckDefaultAnalysisConfigurationFile(ref szMessage);
			}
			return bIsSuccess;
		}


		/// <summary> Analysis operation. </summary>

		protected virtual bool AnalysisOperation(string chiprunFilename, ref string szMessage)
		{
			// Load, analyze, then save; each step runs only if the previous one succeeded.
			bool bIsSuccess = true;

            bIsSuccess = LoadChipRun(chiprunFilename, ref szMessage);
			if (bIsSuccess)
			{
				bIsSuccess = Analysis(chiprunFilename, ref szMessage);
			}
			if (bIsSuccess)
			{
				bIsSuccess = SaveChipRun(chiprunFilename, ref szMessage);
			}

			return bIsSuccess;
		}

		protected virtual bool AnnotationOperation(string chiprunFilename, ref string szMessage)
		{
			// Plate and mapping files are loaded into the chip run held by the engine and then
			// saved. Because of that, LoadChipRun must have succeeded before LoadPlateMappingFiles
			// runs.
			bool bIsSuccess = LoadChipRun(chiprunFilename, ref szMessage);
			
			if (bIsSuccess)
			{
				bIsSuccess = LoadPlateMappingFiles(ref szMessage);
			}

			if (bIsSuccess)
			{
				bIsSuccess = SaveChipRun(chiprunFilename, ref szMessage);
			}

			return bIsSuccess;
		}

		protected virtual bool ExportOperation(string chiprunFilename, string outputFilename,
											   ref string szMessage)
		{
			// Export runs without analysis here; CheckForExportOperation has already required a
			// processed result file next to the chip run.
			bool bIsSuccess = LoadChipRun(chiprunFilename, ref szMessage);
			if (bIsSuccess)
			{
				bIsSuccess = ExportFile(chiprunFilename, outputFilename, ref szMessage);
			}
			return bIsSuccess;
		}

		protected virtual bool ConvertToEndPointOperation(string chiprunFilename, string outputDirectoryName,
													      ref string szMessage)
		{
			// ConvertToEndPoint reads the chip run from the engine, so the load must succeed
			// first.
			bool bIsSuccess = LoadChipRun(chiprunFilename, ref szMessage);
			if (bIsSuccess)
			{
				bIsSuccess = ConvertToEndPoint(outputDirectoryName, ref szMessage);
			}
			return bIsSuccess;
		}

		/// <summary> Loads the chip run. </summary>

		protected bool LoadChipRun(string chiprunFilename, ref string szMessage)
		{
			// The overwrite flag is read only when the "analysis" option is present; otherwise the
			// overwrite field keeps its earlier value.
			if (!string.IsNullOrEmpty(arguments["analysis"]))
			{	
				SetOverWriteFlag(chiprunFilename);
			}

			// Set configuration file to engine
			bool bIsSuccess = LoadAnalysisConfiguration(ref szMessage);

			string strErrors;
			int iResult = -1;
			
			// Load whole chip run, including annotation
			iResult = m_EngineModuleInstance.EngineModuleInterface.LoadFile( chiprunFilename, out strErrors );
			// The file load is attempted even when setting the configuration failed. The method
			// returns false if either step failed, and a load error replaces any configuration
			// message in szMessage.
			if (iResult == ModuleConst.RETURN_OK)
			{	
				WireTap("Chip run load successfully");
			}
			else
			{
				szMessage = "Can't load " + chiprunFilename + ".\n" + strErrors;
				WireTap(szMessage);
				bIsSuccess = false;
			}

			return bIsSuccess;
		}

		private void SetOverWriteFlag(string chiprunFilename)
		{
			// Set over write flag
			string overwriteFlag = arguments["overwrite"];
			
			// Reset on every call. Only "true" or "y", in any case, turn it on; any other value
			// leaves it false.
			overwrite = false;
			if (!string.IsNullOrEmpty(overwriteFlag))
			{
				overwrite = (overwriteFlag.ToLower() == "true" || overwriteFlag.ToLower() == "y");
			}
		}

		/// <summary> Save chip run. </summary>

		protected bool SaveChipRun(string chiprunFilename, ref string szMessage)
		{
			bool bIsSuccess = true;

			if (bIsSuccess)
			{
				WireTap("Saving chip run.");
				
				int iResult = -1;
				// Saves the chip run currently loaded in the engine. Any result other than
				// RETURN_OK is reported as failure.
				iResult = m_EngineModuleInstance.EngineModuleInterface.SaveFile( "" ) ;
				if ( iResult == ModuleConst.RETURN_OK )
				{
					WireTap("\nChip run saved successfully.");
				}
				else
				{
					szMessage = "Chip run save failed.";
					WireTap(szMessage);
					bIsSuccess = false;
				}
			}
			return bIsSuccess;
		}

		/// <summary> Loads the analysis configuration. </summary>

		protected bool LoadAnalysisConfiguration(ref string szMessage)
		{	
			bool bIsSuccess = true;

			// Set configuration file to engine
			WireTap("Setting analysis configuration file to engine.");
			// The configuration is chosen in this order: $0 in position mode, else the "config"
			// option, else defaultAnalysisConfigurationFile. The default is empty unless
			// CheckDefaultAnalysisConfigurationFile has already run, in which case this fails.
			string analysisConfigurationFilename = arguments.HasPositionArguments ? arguments.PositionArguments("$0") : arguments["config"];
			if (string.IsNullOrEmpty(analysisConfigurationFilename))
			{	
				analysisConfigurationFilename = defaultAnalysisConfigurationFile;
			}
			
			if (!string.IsNullOrEmpty(analysisConfigurationFilename))
			{
				int iResult = m_EngineModuleInstance.EngineModuleInterface.SetData( 
					GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, ModuleUtility.ModuleGUID( this ),
					analysisConfigurationFilename) ;
				if ( iResult != ModuleConst.RETURN_OK )
				{
					szMessage = "Can't set analysis configuration file in engine.";
					WireTap(szMessage);
					bIsSuccess = false;
				}
			}
			else
			{
				szMessage = "The analysis configuration file does not exist.";
				WireTap(szMessage);
				bIsSuccess = false;
			}

			return bIsSuccess;
		}

		/// <summary> Gets the chip run. </summary>

		protected ChipRun GetChipRun()
		{	
			object oData ;
			// Returns null when the engine call fails or the returned object is not a ChipRun.
			// Callers must check for null.
			int iResult = m_EngineModuleInstance.EngineModuleInterface.GetData( 
				GlobalDataGroupNames.CHIP_RUN_OBJECT, ModuleUtility.ModuleGUID( this ),
				out oData ) ;
			
			ChipRun chipRun = null;	
			if ( iResult == ModuleConst.RETURN_OK )
			{
				chipRun = oData as ChipRun ;
			}
			return chipRun;
		}

		/// <summary> Determines if it is valid filename. </summary>

		protected bool IsValidFilename(string filename)
		{
			// Lengths from MAXIMUM_OF_FILENAME_CHARACTERS upward are rejected, as are empty and
			// null names.
			int maxPathChars = ModuleConst.MAXIMUM_OF_FILENAME_CHARACTERS ;
			if ( filename == null || 
				filename.Length == 0 || 
				filename.Length >= maxPathChars) // (R6)
			{
				return false;
			}

			if ( filename.IndexOfAny( Path.GetInvalidFileNameChars() ) >= 0)	// (R0)
			{
				return false;
			}
                          
			// '?', '*' and ':' are rejected explicitly, beyond what GetInvalidFileNameChars
			// reports for the platform.
			if ( filename.IndexOf('?') >= 0 || filename.IndexOf('*') >= 0 || filename.IndexOf(':') >= 0 )	// (R4)
			{
				return false;
			}
			
			string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
			if ( filenameWithoutExtension != null )
			{
				 // Uppercased with the invariant culture, so "con.txt" and "Con.log" both match
				 // the reserved name CON below.
				 filenameWithoutExtension = filenameWithoutExtension.ToUpperInvariant();
			}
			if ( filenameWithoutExtension == "CON" || 	// (R3)
				filenameWithoutExtension == "PRN" || 
				filenameWithoutExtension == "AUX" ||
				filenameWithoutExtension == "NUL")
			{
				return false;
			}

			bool beginWith_COM_or_LPT = filenameWithoutExtension.StartsWith("COM") || 
				filenameWithoutExtension.StartsWith("LPT");
			// The digit rule applies only when the name without extension is exactly four
			// characters. "COM1.txt" gives "COM1" and is rejected, but "COM10" (five characters)
			// and "COMA" (letter) are accepted.
			char fourthChar = filenameWithoutExtension.Length == 4 ? filenameWithoutExtension[3]: '\0';
			bool fourthCharIsDigit = Char.IsDigit(fourthChar);

			if ((beginWith_COM_or_LPT && fourthCharIsDigit))	// (R17)
			{
				return false;
			}

			// It is a valid file name
			return true;
		}
		
		/// <summary> Determines if it is valid directory name. </summary>
		 
		protected bool IsValidDirectoryName(string directoryName)
		{
			// Uses the same length limit as file names and rejects null or empty input.
			int maxPathChars = ModuleConst.MAXIMUM_OF_FILENAME_CHARACTERS ;
			if (directoryName == null ||
				directoryName.Length == 0 ||
				directoryName.Length >= maxPathChars)
			{
				return false;
			}

			if ( directoryName.IndexOfAny( Path.GetInvalidPathChars() ) >= 0 )	// (R1)
			{
				return false;
			}
                          
			if ( directoryName.IndexOf('?') >= 0 || directoryName.IndexOf('*') >= 0)	// (R16)
			{
				return false;
			}
			
			// Allows at most one leading drive letter with a colon, followed by at least one
			// non-colon character. "C:\data" and "\\server\share" match; "C:" alone and "a:b\c" do
			// not.
			string pattern = "^([a-zA-Z]:)?[^:]+$";
			if (!System.Text.RegularExpressions.Regex.IsMatch( directoryName, pattern ))
			{
				return false;
			}
			
			// A separator of either kind is required, so a bare name like "logs" is rejected even
			// though it is a valid relative directory.
			if ( directoryName.IndexOfAny( new char[]{ Path.AltDirectorySeparatorChar,	// (R17)
												Path.DirectorySeparatorChar } ) == -1)
			{
				return false;
			}
			
			if ( directoryName.Trim(new char[]{' '}).Length == 0 )	// (R18)
			{
				return false;
			}

			// It is a valid directory name
			return true;
		}

		/// <summary> Initialize wire taps. </summary>

		private void InitializeWireTap(string directoryName)
		{
			// Creates the log directory if needed and writes the first log entry, using the same
			// timestamp format as WireTap.
			if (Directory.Exists(directoryName) == false)
			{
				Directory.CreateDirectory(directoryName);
			}

			string line = "Start command execution.";
						
			FileStream fs = new FileStream(logFilename, FileMode.Append);
			StreamWriter sw = new StreamWriter(fs);
			string logMessage;
			logMessage = "[" + DateTime.Now.ToString("G") + "] " + line;
			sw.WriteLine(logMessage);

			sw.Close();
			fs.Close();
			
			Console.WriteLine( line );
		}

		/// <summary> Check for chip run option. </summary>

		protected bool CheckForChipRunOption(ref string szMessage)
		{
			bool bIsValid = true;
			string chiprunFilename = arguments["chiprun"];
			// A value equal to ModuleConst.YES skips the chip run name rule but still goes through
			// CheckRequiredFileOption below. A missing value is reported there as "not specified".
			if (bIsValid && !string.IsNullOrEmpty(chiprunFilename) && chiprunFilename != ModuleConst.YES)
			{
				string justFilename = Path.GetFileName(chiprunFilename);
				if (!string.IsNullOrEmpty(justFilename))
				{   
					if (justFilename.ToLower() != ModuleConst.MANADATORY_CHIPRUN_FILENAME)
					{
						szMessage = justFilename + " is not a valid chip run file name.\n";
						WireTap(szMessage);
						bIsValid = false;
					}
				}
			}

			if (bIsValid)
			{
				bool checkFileExistence = true;
				bIsValid = CheckRequiredFileOption("chiprun", ref szMessage, checkFileExistence);
			}
			return bIsValid;
		}

		/// <summary> Check for analysis operation. </summary>

		private bool CheckForAnalysisOperation(ref string szMessage)
		{
			bool bIsValid = true;
			string[] validCommandOptions = { "analysis", 	// (error:125)
											 "chiprun", "config", "overwrite", "log"};	// (error:124)
			// Any option outside this list fails the analysis operation before the other checks
			// run.
			bIsValid = !ArgumentsContainInvalidOptions(validCommandOptions, ref szMessage);	// (error:122, 121)
			
			if (bIsValid)
			{
				bIsValid = CheckForChipRunOption(ref szMessage);
			}
			
			if (bIsValid)
			{
				bIsValid = CheckAnalysisConfigurationFile(ref szMessage);
			}
			
			// Check if the overwrite option is valid
			string overwriteFlag = arguments["overwrite"];
			// The overwrite value is checked only when given, and is compared lowercased against
			// YES_SHORT, NO_SHORT and YES.
			if (bIsValid && !string.IsNullOrEmpty(overwriteFlag))	// (error:129, 130)
			{	
				string lowercaseOverwriteFlag = overwriteFlag.ToLower();
				if (lowercaseOverwriteFlag != ModuleConst.YES_SHORT && 
					lowercaseOverwriteFlag != ModuleConst.NO_SHORT &&
					lowercaseOverwriteFlag != ModuleConst.YES)
				{
					szMessage = "invalid value " + overwriteFlag + " for \"" + ModuleConst.OVERWRITE + "\"" + 
						" option.\n";
					WireTap(szMessage);
					bIsValid = false;
				}
			}

			return bIsValid;
		}

		/// <summary> Check for annotation operation. </summary>

		protected virtual bool CheckForAnnotationOperation( ref string szMessage)
		{
			bool bIsValid = true;
			string[] validCommandOptions = { 
											   "annotation", 	// (error:137)
											   "chiprun", 		// (error:131)
											   "sample", "sampleMapping", 
											   "reagent", "reagentMapping", 
											   "log"	// (error:136)
										   };
			bIsValid = !ArgumentsContainInvalidOptions(validCommandOptions, ref szMessage);	// (error:134, 133)
			
			if (bIsValid == false)
			{
				return false;
			}
		
			if (bIsValid)
			{
				bIsValid = CheckForChipRunOption(ref szMessage);
			}

			// Either plate file is enough, but at least one of sample and reagent is required.
			// Mapping files are optional, and each one is only checked when present.
			if (bIsValid && string.IsNullOrEmpty(arguments["sample"]) &&						// (error:138)
				string.IsNullOrEmpty(arguments["reagent"]))										// (error:139)
			{
				szMessage = "At least one of the \"sample\" or \"reagent\" options needs to be specified.\n";
				WireTap(szMessage);
				bIsValid = false;
			}

			bool checkFileExistence = true;
			if (bIsValid && !string.IsNullOrEmpty(arguments["sample"]))
			{
				bIsValid = CheckRequiredFileOption("sample", ref szMessage, checkFileExistence);
			}

			if (bIsValid && !string.IsNullOrEmpty(arguments["sampleMapping"]))
			{
				bIsValid = CheckRequiredFileOption("sampleMapping", ref szMessage, checkFileExistence);
			}

			if (bIsValid && !string.IsNullOrEmpty(arguments["reagent"]))
			{
				bIsValid = CheckRequiredFileOption("reagent", ref szMessage, checkFileExistence);
			}

			if (bIsValid && !string.IsNullOrEmpty(arguments["reagentMapping"]))
			{
				bIsValid = CheckRequiredFileOption("reagentMapping", ref szMessage, checkFileExistence);
			}

			if (bIsValid)
			{
				bIsValid = CheckAnalysisConfigurationFile(ref szMessage);
			}
			return bIsValid;
		}
	
		/// <summary> Check for export operation. </summary>

		private bool CheckForExportOperation(ref string szMessage)
		{
			bool bIsValid = true;
			string[] validCommandOptions = { 
											   "export", 		// (error:143)
											   "chiprun", 		// (error:140)
											   "output", "outputType",	// (error:148, 149)
											   "log"			// (error:145)
										   };
			bIsValid = !ArgumentsContainInvalidOptions(validCommandOptions, ref szMessage);		// (error:142, 141)
			if (bIsValid == false)
			{
				return false;
			}
			if (bIsValid)
			{
				bIsValid = CheckForChipRunOption(ref szMessage);
			}
			// Check if analysis was completed
			if (bIsValid)
			{
				string chiprunFilename = arguments["chiprun"];
				string chiprunDirectory = Path.GetDirectoryName(chiprunFilename);
				// Analysis is considered done when at least one name in PROCESS_BIN_FILENAMES
				// exists in the chip run's directory. Failing this replaces szMessage with the
				// "not analyzed" text.
				bIsValid = CheckProcessBinFile(chiprunDirectory, ref szMessage);
				if (bIsValid == false)
				{
					szMessage = "Error: The chip run has not been analyzed.\nPlease invoke -" + ModuleConst.ANALYSIS + 
						" operation on the chip run, before running the -" + ModuleConst.EXPORT + 
						" operation.\n";
					WireTap(szMessage);
				}
			}
			if (bIsValid)
			{
				bool checkFileExistence = false;
				// The output file does not need to exist yet, so only its directory and name are
				// checked.
				bIsValid = CheckRequiredFileOption( ModuleConst.OUTPUT , ref szMessage, checkFileExistence);
			}

			string outputType = arguments["outputType"];
			if (bIsValid && !string.IsNullOrEmpty(outputType))	// (error:149, 150, 151, 152)
			{
				string lowercaseOutputTypeFlag = outputType.ToLower();
				// Compared lowercased against the accepted output types; GetOutputTypeIndex maps
				// the same values to indexes.
				if (lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_TABLE && 
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_RESULT_TABLE &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_DETAILED_TABLE &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_SUMMARY_TABLE &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_HEAT_MAP &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_CALL_MAP &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_RAW_DATA &&
					lowercaseOutputTypeFlag != ModuleConst.OUTPUT_TYPE_RND &&
					lowercaseOutputTypeFlag != ModuleConst.YES)
				{
					szMessage = "invalid " + outputType + " for \"" + ModuleConst.OUTPUT_TYPE + "\"" + 
						" option.\n";
					WireTap(szMessage);
					bIsValid = false;
				}
			}
			if (bIsValid)
			{
				bIsValid = CheckAnalysisConfigurationFile(ref szMessage);
			}
			return bIsValid;
		}

		/// <summary> Check process bin file. </summary>

		private bool CheckProcessBinFile(string directoryName, ref string szMessage)
		{
			// Starts false, so an empty PROCESS_BIN_FILENAMES list always fails. The first file
			// found ends the search.
			bool bIsValid = false;
			foreach(string filename in ModuleConst.PROCESS_BIN_FILENAMES)
			{
				if (File.Exists(Path.Combine(directoryName, filename)))
				{
					bIsValid = true;
					break;
				}
			}
			return bIsValid;
		}
		
		/// <summary> Check default analysis configuration file. </summary>

		private bool CheckDefaultAnalysisConfigurationFile(ref string szMessage)
		{
			bool bIsValid = true;

			// Uses the executing assembly's directory and goes one level up. For a DLL in
			// C:\App\bin, position is the last separator, so the directory becomes
			// C:\App\AnalysisConfig\ followed by analysisFileNameWithoutExtension and .xml.
			string executeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			int position = executeDirectory.LastIndexOf(Path.DirectorySeparatorChar);
			string analysisConfigDirectory = Path.Combine(executeDirectory.Substring(0, position), "AnalysisConfig") + Path.DirectorySeparatorChar;
			
			defaultAnalysisConfigurationFile = analysisConfigDirectory + 
				analysisFileNameWithoutExtension + ModuleConst.ANALYSIS_CONFIG_EXTENTION_XML;
			
			// Falls back to the .xmx extension. The field keeps the .xmx path even when both files
			// are missing, and that path is what the error message shows.
			if (!File.Exists(defaultAnalysisConfigurationFile) )
			{
				// try to see if the old file *.xmx exist
				defaultAnalysisConfigurationFile = analysisConfigDirectory + 
					analysisFileNameWithoutExtension + ModuleConst.ANALYSIS_CONFIG_EXTENTION_XMX ;
				if (!File.Exists(defaultAnalysisConfigurationFile) )
				{
					szMessage = "The default analysis configuration file: " + 
						defaultAnalysisConfigurationFile + " does not exist.\n";
					WireTap(szMessage);
					bIsValid = false;
				}
			}
			return bIsValid;
		}

		/// <summary> Check for convert to end point operation. </summary>

		protected virtual bool CheckForConvertToEndPointOperation(ref string szMessage)
		{
			bool bIsValid = true;
			string[] validCommandOptions = { 
											   "convertToEndPoint",
											   "chiprun",
											   "outputDirectory",
											   "config",
											   "log"
										   };
			// Same order as the other operation checks: option whitelist, then chip run, then the
			// output directory (which need not exist), then the configuration file.
			bIsValid = !ArgumentsContainInvalidOptions(validCommandOptions, ref szMessage);
			if (bIsValid == false)
			{
				return false;
			}
			if (bIsValid)
			{
				bIsValid = CheckForChipRunOption(ref szMessage);
			}
			if (bIsValid)
			{
				bool checkDirectoryExistence = false;
				bIsValid = CheckRequiredDirectoryOption( "outputDirectory" , ref szMessage, checkDirectoryExistence);
			}
			if (bIsValid)
			{
				bIsValid = CheckAnalysisConfigurationFile(ref szMessage);
			}
			return bIsValid;
		}

		private bool Analysis(string chiprunFilename, ref string szMessage)
		{
			bool bIsSuccess = true;
			// Analysis runs only when the engine reports that it needs the background worker or
			// when overwrite is set; otherwise the method returns true without analyzing.
			if (NeedBackgroundWorker() || overwrite)
			{	
				WireTap("The command will analyze the chip run.\n" + "This may take 5 minutes.");
				IEngineAccessAnalysis engineAccessInterface = m_EngineModuleInstance.EngineModuleInterface 
					as IEngineAccessAnalysis ;
				// An engine that does not implement IEngineAccessAnalysis skips analysis and still
				// returns true.
				if ( engineAccessInterface != null)
				{
					int iResult = -1;
					try
					{
						iResult = engineAccessInterface.PerformAnalysis();

						if ( iResult == ModuleConst.RETURN_OK )
						{
							WireTap("\nChip run analyzed successfully.");
						}
						else
						{
							szMessage = "Can't analyze the " + chiprunFilename + " file.";
							WireTap(szMessage);
							bIsSuccess = false;
						}
					}
					catch(EngineException ee)
					{
						// An EngineException is logged and turned into a false return; szMessage
						// is not changed in that case.
						WireTap(ee.Message);
						bIsSuccess = false;
					}
				}
			}
			return bIsSuccess;
		}

		/// <summary> Loads the plate mapping files. </summary>

		private bool LoadPlateMappingFiles(ref string szMessage)
		{
			bool bIsSuccess = true;

			// Load Sample Plate
			string optionString = ModuleConst.SAMPLE;
			// Order matters: each plate file loads before its mapping file, because
			// LoadDispenseMappingFile reads the container type that the plate load set. Empty
			// options are skipped and count as success.
			bIsSuccess = LoadPlateFile(optionString, ref szMessage);
			if (bIsSuccess)
			{
				optionString = ModuleConst.SAMPLE_MAPPING;
				bIsSuccess = LoadDispenseMappingFile(optionString, ref szMessage);
			}
						
			// Load Reagent Plate
			if (bIsSuccess)
			{
				optionString = ModuleConst.REAGENT;
				bIsSuccess = LoadPlateFile(optionString, ref szMessage);
			}
			if (bIsSuccess)
			{
				optionString = ModuleConst.REAGENT_MAPPING;
				bIsSuccess = LoadDispenseMappingFile(optionString, ref szMessage);
			}
			
			return bIsSuccess;
		}

		/// <summary> Loads the plate file. </summary>

		protected virtual bool LoadPlateFile(string optionString, ref string szMessage )
		{	
			string filename = arguments[optionString];
			if (string.IsNullOrEmpty(filename))
			{
				return true;
			}

			ChipRun chipRun = GetChipRun();
			if(chipRun == null)
			{
				szMessage = "Can't get chip run object.";	
				WireTap(szMessage);
				return false;
			}

			string extension = Path.GetExtension(filename);
			// Extensions are compared by exact string equality without lowercasing, unlike the
			// configuration extension check.
			if (extension == ModuleConst.PLT_EXTENSION)
			{
				// With a matching extension but an option other than SAMPLE or REAGENT, nothing is
				// loaded and the method still returns true.
				if (optionString == ModuleConst.SAMPLE)
				{
					WireTap("Load Sample Plate Definition file.");
					if (!chipRun.LoadSampleContainer(filename))
					{
						szMessage = "Can't load sample plate definition file.";
						WireTap(szMessage);
						return false;
					}
				}
				if (optionString == ModuleConst.REAGENT)
				{
					WireTap("Load Reagent Plate Definition file.");
					if (!chipRun.LoadReagentContainer(filename))
					{
						szMessage = "Can't load reagent plate definition file.";
						WireTap(szMessage);
						return false;
					}
				}
			}
			else if ( extension == ModuleConst.CVS_EXTENSION )
			{
				if (optionString == ModuleConst.SAMPLE)
				{
					WireTap("Load Sample Definition .csv file.");
					if (!chipRun.LoadSampleContainerFromCSV(filename))
					{
						szMessage = "Can't load sample plate definition file (in .csv).";
						WireTap(szMessage);
						return false;
					}
				}
				if (optionString == ModuleConst.REAGENT)
				{
					WireTap("Load Reagent Definition .csv file.");
					if (!chipRun.LoadReagentContainerFromCSV(filename))
					{
						szMessage = "Can't load reagent plate definition file (in .csv).";
						WireTap(szMessage);
						return false;
					}
				}
			}
			else
			{
				szMessage = "The specified file does not have \".plt\" or \".csv\" file extensions.";
				WireTap(szMessage);
				return false;
			}

			return true;
		}

		/// <summary> Loads the dispense mapping file. </summary>

		private bool LoadDispenseMappingFile(string optionString, ref string szMessage )
		{
			string filename = arguments[optionString];
			if (string.IsNullOrEmpty(filename))
			{
				return true;
			}
			string extension = Path.GetExtension(filename);
			// The extension is checked before the chip run is fetched, so a wrong extension is
			// reported even if the engine has no chip run.
			if (extension != ModuleConst.DSP_EXTENSION)
			{
				szMessage = "The specified file does not have \".dsp\" file extensions.";
				WireTap(szMessage);
				return false;
			}
			ChipRun chipRun = GetChipRun();
			if(chipRun == null)
			{
				szMessage = "Can't get chip run object.";	
				WireTap(szMessage);
				return false;
			}
			
			if (optionString == ModuleConst.SAMPLE_MAPPING)
			{
				// Strip-tube containers skip the mapping load, and the method returns true without
				// reading the file.
				if (chipRun.sampleContainer.ContainerType != eContainerType.ET_STRIPTUBE)
				{	
					WireTap("Load Sample Dispense Mapping file.");
					if (!chipRun.LoadSampleDispenseMapping(filename))
					{
						szMessage = "Can't load sample dispense mapping definition (.dsp) file.";
						WireTap(szMessage);
						return false;
					}				
				}
			}
			if (optionString == ModuleConst.REAGENT_MAPPING)
			{
				if (chipRun.reagentContainer.ContainerType != eContainerType.ET_STRIPTUBE)
				{	
					WireTap("Load Reagent Dispense Mapping file.");
					if (!chipRun.LoadReagentDispenseMapping(filename))
					{
						szMessage = "Can't load reagent dispense mapping definition (.dsp) file.";
						WireTap(szMessage);
						return false;
					}
				}
			}
			return true;
		}
	
		/// <summary> Export file. </summary>

		private bool ExportFile(string chiprunFilename, string outputFilename, ref string szMessage)
		{	
			bool bIsSuccess = true;

			// An empty output name counts as success with nothing exported.
			if (!string.IsNullOrEmpty(outputFilename))
			{
				IEngineExporter engineExporter = m_EngineModuleInstance.EngineModuleInterface 
					as IEngineExporter ;
				
				if (engineExporter == null)
				{
					szMessage = "Can't get exporter.";
					WireTap(szMessage);
					bIsSuccess = false;
				}
				if (bIsSuccess)
				{
					// Set output file name
					WireTap("Exporting report.");
					// The output type index passed to the exporter comes from the "outputType"
					// option, or from GetDefaultOutputTypeIndex when that option is absent or not
					// recognized.
					int outputTypeIndex = GetOutputTypeIndex();
					int nResult = engineExporter.ExportAll(chiprunFilename, 
															outputFilename, 
															outputTypeIndex);
					if ( nResult == ModuleConst.RETURN_OK )
					{	
						WireTap("Export successful.");
					}
					else
					{
						szMessage = "Export failed.";
						WireTap(szMessage);
						bIsSuccess = false;
					}
				}
			}

			return bIsSuccess;
		}

		private int GetOutputTypeIndex()
		{
			int nOutputTypeIndex = GetDefaultOutputTypeIndex();

			string outputType = arguments["outputType"];
			if (string.IsNullOrEmpty(outputType))
			{
				return nOutputTypeIndex;
			}

			// Mapping: summary or result table gives 1; table, detailed table, heat map or YES
			// gives 2; call map gives 3; raw data gives 4; RND gives 5. For example, a "heat map"
			// value lowercased to OUTPUT_TYPE_HEAT_MAP yields 2.
			if (outputType.ToLower() == ModuleConst.OUTPUT_TYPE_SUMMARY_TABLE || outputType.ToLower() == ModuleConst.OUTPUT_TYPE_RESULT_TABLE)
			{
				nOutputTypeIndex = 1;
			}
			else if (outputType.ToLower() == ModuleConst.OUTPUT_TYPE_TABLE || 
					outputType.ToLower() == ModuleConst.OUTPUT_TYPE_DETAILED_TABLE || 
					outputType.ToLower() == ModuleConst.OUTPUT_TYPE_HEAT_MAP || 
					outputType.ToLower() == ModuleConst.YES)
			{
				nOutputTypeIndex = 2;
			}
			else if (outputType.ToLower() == ModuleConst.OUTPUT_TYPE_CALL_MAP)
			{
				nOutputTypeIndex = 3;
			}
			else if (outputType.ToLower() == ModuleConst.OUTPUT_TYPE_RAW_DATA)
			{
				nOutputTypeIndex = 4;
			}
			else if (outputType.ToLower() == ModuleConst.OUTPUT_TYPE_RND)
			{
				nOutputTypeIndex = 5;
			}
							
			return nOutputTypeIndex;
		}

		protected virtual int GetDefaultOutputTypeIndex()
		{
			// Derived classes can override this to change the index used when no recognized output
			// type is given.
			return 2;
		}

		private bool ConvertToEndPoint(string outputDirectoryName, ref string szMessage)
		{	
			bool bIsSuccess = true;

			WireTap("Converting to End Point Chip Run.");
			
			ChipRun chipRun = GetChipRun();

			// On failure, ChipRun.ConvertToEndPoint fills szMessage, and that text is logged
			// below.
			bIsSuccess = chipRun.ConvertToEndPoint(outputDirectoryName, ref szMessage);

			if ( bIsSuccess == true )
			{	
				WireTap("Convert to End Point successfully.");
			}
			else
			{
				WireTap(szMessage);
			}

			return bIsSuccess;
		}

		private bool NeedBackgroundWorker()
		{
			object oData;
			// The status code from GetData is ignored; only the returned object decides the
			// result.
			m_EngineModuleInstance.EngineModuleInterface.GetData( 
				GlobalDataGroupNames.RUN_TASK__NEED_BACKGROUND_WORKER, 
				ModuleUtility.ModuleGUID( this ), out oData ) ;
			// No value means no background worker is needed. Otherwise the object is cast to bool,
			// and only true makes Analysis run without the overwrite flag.
			if ( oData == null )
			{
				return false ;
			}

			bool bIsRequest = (bool)oData ;
			if ( bIsRequest == false )
			{
				// if not, return
				return false ;
			}
			else if ( bIsRequest == true )
			{	
				return true ;
			}
			return false;
		}


		
	}
}
