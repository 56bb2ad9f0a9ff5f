/*
 * Keeps one open chip run in the ChipRunControl singleton and answers framework requests about it.
 * LoadFile, SaveFile, SaveFileAs and CloseFile move the run between disk and the singleton.
 * m_bFileOpen records whether a load succeeded, and it gates the barcode and run-object answers.
 * GetData and GetDataAt first route each command name to the view, analysis or user-value
 * handlers; only after that does GetData fall back to the values stored by SetData.
 * InitializeEngine comes before any use and DeinitializeEngine releases the singleton, and every
 * call returns 0 for success and a negative code for failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using ModuleManagement.Interfaces;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The engine module: opens, saves and closes chip runs through ChipRunControl and answers the
    /// data keys the framework asks for. Values given through SetData are kept and handed back by
    /// GetData.
    /// </summary>
    [ModuleIdentity(ChipRunEngine.GUID, "Chip Run Engine", "Chip run files and framework data", "VelnoRia", ModuleType.Engine)]
    public partial class ChipRunEngine : IEngineModule
    {
        public const string GUID = "FE2E3EA4-3B4A-4F49-819F-26BBC28F1F1B";

        private IApplicationModule m_ApplicationModule;
        /// <summary>
        /// Maps each command name to the last value given through SetData; a null value is still
        /// stored, so GetData then reports success with null.
        /// </summary>
        private Hashtable m_Data = new Hashtable();
        /// <summary>
        /// True only between a successful LoadFile and the next CloseFile, failed load or
        /// DeinitializeEngine; while it is false, the barcode and run-object requests return null.
        /// </summary>
        private bool m_bFileOpen;

        public event UpdateViewTaskModuleEvent UpdateModules;
        public event OnVelnoRiaReportProgress BackendReportProgress;
        public event OnVelnoRiaReportProgressCancelled BackendReportProgressCancelled;
        public event OnVelnoRiaReportProgress FileReportProgress;
        public event ReportProgressDelegate ReportProgressEvent;
        public event CancellationPendingDelegate CancellationPendingEvent;

        public IApplicationModule ApplicationModule
        {
            get { return m_ApplicationModule; }
            set { m_ApplicationModule = value; }
        }

        public bool IsFileValid(string szFileName)
        {
            // Only checks that the path exists; the content is first read by LoadFile.
            return System.IO.File.Exists(szFileName);
        }

        public int InitializeEngine()
        {
            // Creates the shared control ahead of any file call; the returned instance is not
            // kept, and every method asks the singleton again.
            ChipRunControl.GetSingleton();
            return 0;
        }

        public int DeinitializeEngine()
        {
            // Marked closed before the singleton is released, so later barcode or run requests
            // answer null.
            m_bFileOpen = false;
            ChipRunControl.ReleaseSingleton();
            return 0;
        }

        public int LoadFile(string szFileName, out string szError)
        {
            szError = null;
            ChipRunControl control = ChipRunControl.GetSingleton();
            // On a failed read the singleton gets a fresh, empty chip run, and the control's error
            // text goes back to the caller with -1.
            if (!control.LoadSerialization(szFileName))
            {
                szError = control.ErrorString;
                control.CreateChipRun();
                m_bFileOpen = false;
                return -1;
            }
            // Set before OpenAnalysis, so a failure there goes through CloseFile, which clears it
            // again.
            m_bFileOpen = true;
            try
            {
                OpenAnalysis(szFileName);
            }
            catch (System.Exception e)
            {
                // the analysis configuration that restores the saved results could not be read
                CloseFile();
                szError = e.Message;
                return -1;
            }
            return 0;
        }

        public int CloseFile()
        {
            // Closing swaps in a new, empty chip run rather than leaving none, drops the analysis
            // reference and clears the open flag.
            ChipRunControl.GetSingleton().CreateChipRun();
            m_bFileOpen = false;
            m_Analysis = null;
            return 0;
        }

        // an empty name (the command line's save) saves the open chip run to its own file
        public int SaveFile(string szFileName)
        {
            // A null or empty name falls back to the current run's Filename.
            if (string.IsNullOrEmpty(szFileName))
            {
                szFileName = ChipRunControl.GetSingleton().GetCurrentChipRun().Filename;
            }
            if (!ChipRunControl.GetSingleton().WriteSerialization(szFileName))
            {
                return -1;
            }
            // The modified flag is cleared only after the write succeeded; a failed write returns
            // -1 and leaves the flag as it was.
            ChipRunControl.GetSingleton().GetCurrentChipRun().IsModified = false;
            return 0;
        }

        // into another folder the run's images (Data), calibrations (Cals) and analysis results go beside the new file,
        // and the analysis goes on from there
        public int SaveFileAs(string szFileName, string szBarcode)
        {
            // An empty barcode keeps the current one.
            if (!string.IsNullOrEmpty(szBarcode))
            {
                ChipRunControl.GetSingleton().Barcode = szBarcode;
            }
            // Taken before the save, from the run's current file name; both folders are full paths
            // and are compared as plain strings.
            string szFrom = Path.GetDirectoryName(Path.GetFullPath(ChipRunControl.GetSingleton().GetCurrentChipRun().Filename));
            string szTo = Path.GetDirectoryName(Path.GetFullPath(szFileName));
            int result = SaveFile(szFileName);
            // Files move only when the save succeeded and the folder changed. For example, saving
            // C:\runs\a.run as D:\x\b.run copies C:\runs\Data\img1 to D:\x\Data\img1, overwriting
            // any file already there.
            if (result == 0 && szFrom != szTo)
            {
                // Starts from the names in ModuleConst.PROCESS_BIN_FILENAMES, taken as relative to
                // the run's folder; the top-level files of Data and Cals are added as relative
                // paths, and subfolders are not walked.
                List<string> files = new List<string>(ModuleConst.PROCESS_BIN_FILENAMES);
                foreach (string szSub in new string[] { "Data", "Cals" })
                {
                    if (Directory.Exists(Path.Combine(szFrom, szSub)))
                    {
                        Directory.CreateDirectory(Path.Combine(szTo, szSub));
                        foreach (string file in Directory.GetFiles(Path.Combine(szFrom, szSub)))
                        {
                            files.Add(Path.Combine(szSub, Path.GetFileName(file)));
                        }
                    }
                }
                foreach (string file in files)
                {
                    // Listed files that are missing from the old folder are skipped instead of
                    // failing the save.
                    if (File.Exists(Path.Combine(szFrom, file)))
                    {
                        File.Copy(Path.Combine(szFrom, file), Path.Combine(szTo, file), true);
                    }
                }
                // The analysis is opened again against the new file name once its files sit beside
                // it.
                OpenAnalysis(szFileName);
            }
            return result;
        }

        public int GetDataAt(string szData, string szDataKey, string szModuleGUID, out object o)
        {
            o = null;
            // Known view commands return 0 even when the handler leaves o null. A name that starts
            // with DATA_PREFIX goes to the user-value store, and anything else, null included,
            // fails.
            switch (szData)
            {
                case CommonCommand.CMD_GetViewCanBeRemoved:
                    o = IsViewRemoved(szDataKey);
                    return 0;
                case "GetAttributeNodeText":
                    // no replacement text: the tree keeps the attribute name
                    return 0;
                case CMD_GetHeatMapData:
                case CMD_GetImage:
                case CMD_GetInletChamberKeys:
                case CommonCommand.CMD_GetToolTip:
                    GetViewDataAt(szData, szDataKey, out o);
                    return 0;
            }
            if (szData != null && szData.StartsWith(DATA_PREFIX))
            {
                return GetDataAtUserValue(szData, szDataKey, out o);
            }
            return (int)EngineResult.Fail;
        }

        public int GetData(string szData, string szModuleGUID, out object o)
        {
            o = null;
            // The barcode and run object are handed out only while a file is open; otherwise o
            // stays null, but the call still reports success.
            switch (szData)
            {
                case CommonCommand.CMD_GetChipRunBarcode:
                    if (m_bFileOpen)
                    {
                        o = ChipRunControl.GetSingleton().Barcode;
                    }
                    return 0;
                case CommonCommand.CMD_GetChipRunObject:
                    if (m_bFileOpen)
                    {
                        o = ChipRunControl.GetSingleton().GetCurrentChipRun();
                    }
                    return 0;
                // View and analysis requests always report success; whether o is filled is left to
                // GetViewData or GetAnalysisData.
                case CommonCommand.CMD_GetGridLocations:
                case CommonCommand.CMD_GetChamberSize:
                case GECommand.CMD_GetProtocolObject:
                case CommonCommand.CMD_GetBannerData:
                case CMD_GetHeatMapDataNames:
                case CMD_GetImageNames:
                case CMD_GetChipLayout:
                case CommonCommand.CMD_GetCalibratorListStates:
                case CommonCommand.CMD_IsCalibratorAvailable:
                    GetViewData(szData, out o);
                    return 0;
                case GECommand.CMD_NeedBackgroundWalker:
                case GECommand.CMD_NeedToPerformAnalysis:
                case GECommand.CMD_IsDataProcessed:
                case GECommand.CMD_CanDataBeProcessed:
                case GECommand.CMD_GetFrameWorkObject:
                    GetAnalysisData(szData, out o);
                    return 0;
            }
            // Any other name falls back to the SetData store: a name never set fails, while a name
            // set to null succeeds with null.
            if (!m_Data.ContainsKey(szData))
            {
                return (int)EngineResult.Fail;
            }
            o = m_Data[szData];
            return 0;
        }

        public int SetData(string szData, string szModuleGUID, object o)
        {
            // Every value is offered to the view and analysis handlers and then stored, so a later
            // GetData for a name those handlers do not claim returns it unchanged; storing
            // replaces any previous value.
            SetViewData(szData, o);
            SetAnalysisData(szData, o);
            m_Data[szData] = o;
            return 0;
        }

        public int UpdateDataAt(string szData, string szDataKey, string szModuleGUID, object o)
        {
            // Keyed updates are not handled here; every call fails.
            return (int)EngineResult.Fail;
        }
    }
}
