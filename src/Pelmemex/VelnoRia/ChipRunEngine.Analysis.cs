/*
 * Keeps one analysis framework, m_Analysis, for the open run. Opening a run builds it only when a
 * processed-results file sits in the run's folder, and PerformAnalysis builds it on demand from
 * the current run's file before running it. StartAnalysis passes the framework's progress reports
 * and the chamber finder's cancellation query on to this engine's own BackendReportProgress and
 * CancellationPendingEvent, so the engine's listeners handle both. The analysis flag and the
 * file-open state together decide, through NeedToPerformAnalysis, whether a new analysis is
 * needed, and the GetData/SetData key handlers expose these answers. A composite run is analysed
 * on separate frameworks that join the chamber intensities of its source runs.
 */
using System.IO;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The analysis of the open run through the framework (CZenrevioAlgFW) with the configuration UIApplication hands
    /// in; a run whose results were saved (ChipRun.Processed.bin) gets them back when it is opened.
    /// </summary>
    public partial class ChipRunEngine : IEngineAccessAnalysis
    {
        /// <summary>
        /// The framework of the open run. It is null until a run with saved results is opened or
        /// PerformAnalysis starts one, and OpenAnalysis clears it again each time.
        /// </summary>
        private CZenrevioAlgFW m_Analysis;
        /// <summary>
        /// SetAnalysisFlag sets this to force a new analysis; a successful PerformAnalysis or
        /// ResetAnalysisFlag clears it.
        /// </summary>
        private bool m_bAnalysisFlag;
        /// <summary>
        /// Copied into each framework that StartAnalysis builds, so a change reaches only
        /// frameworks built afterwards, not the one already in m_Analysis.
        /// </summary>
        private bool m_bForceManualCornerFinding;

        public bool InitializeManualThresholdAlgorithm { get; set; }

        partial void GetExportAppDefinition(ref CZenrevioAppDefinition app)
        {
            // Gives the export code the framework's application definition, or null when no
            // framework has been built.
            app = (m_Analysis == null) ? null : m_Analysis.APP;
        }

        // on open: the framework restores the saved results of an analysed run
        private void OpenAnalysis(string szFileName)
        {
            // Clearing first ensures no framework from the previous run stays behind when this run
            // has no saved results; PerformAnalysis then builds one.
            m_Analysis = null;
            if (ProcessedBinFile(szFileName) != null)
            {
                // The error code from StartAnalysis is dropped here; if it fails, m_Analysis stays
                // null and the relabelling below is skipped.
                StartAnalysis(szFileName);
            }
            // labels set after the analysis was saved
            ChipRun run = ChipRunControl.GetSingleton().GetCurrentChipRun();
            // Only genotyping application data carries a label setup; any other application data
            // leaves the labels alone.
            if (m_Analysis != null && run.ApplicationData is GenoTypeAppData)
            {
                Relabel(m_Analysis.APP, ((GenoTypeAppData)run.ApplicationData).LabelSetup);
            }
        }

        // the analysis results beside the run: ChipRun.Processed.bin, or the one of its melting curve analysis type
        private static string ProcessedBinFile(string szRunFile)
        {
            // GetFullPath lets a bare relative name still yield a folder. The names in
            // PROCESS_BIN_FILENAMES are tried in their listed order, so if two files exist, the
            // earlier name wins.
            string dir = Path.GetDirectoryName(Path.GetFullPath(szRunFile));
            foreach (string name in ModuleConst.PROCESS_BIN_FILENAMES)
            {
                if (File.Exists(Path.Combine(dir, name)))
                {
                    return Path.Combine(dir, name);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a framework for the current application type; on an initialisation error the new
        /// framework is dropped and m_Analysis keeps its previous value.
        /// </summary>
        private eAnalysisERROR StartAnalysis(string szFileName)
        {
            VelnoRiaApplications type = ChipRunControl.GetSingleton().ApplicationType;
            CZenrevioAlgFW fw = new CZenrevioAlgFW(GetAnalysisConfigFile(type), szFileName);
            fw.ForceManualFinding = m_bForceManualCornerFinding;
            eAnalysisERROR err = InitFrameWork(fw, type);
            if (err != eAnalysisERROR.ALGO_NO_ERROR)
            {
                return err;
            }
            // Removing a handler before adding it keeps exactly one subscription. This matters
            // most for the static chamber finder, which outlives each framework: without the
            // removal, every StartAnalysis would add the engine's handler once more.
            fw.APP.BackendReportProgress -= OnAnalysisProgress;
            fw.APP.BackendReportProgress += OnAnalysisProgress;
            ChamberFinder.chamberFinder.CancellationPendingEvent -= OnAnalysisCancellationPending;
            ChamberFinder.chamberFinder.CancellationPendingEvent += OnAnalysisCancellationPending;
            // Stored only after InitFrameWork reported no error.
            m_Analysis = fw;
            return err;
        }

        /// <summary>
        /// Passes the framework's progress on to the engine's subscribers, with the engine as
        /// sender; with no subscriber the report is dropped.
        /// </summary>
        private void OnAnalysisProgress(object sender, VelnoRiaProgressEventArgs e)
        {
            if (BackendReportProgress != null)
            {
                BackendReportProgress(this, e);
            }
        }

        /// <summary>
        /// Answers the chamber finder's question by asking the engine's subscribers; with none,
        /// nothing is cancelled, and with several, the last handler's return value counts.
        /// </summary>
        private bool OnAnalysisCancellationPending()
        {
            return CancellationPendingEvent != null && CancellationPendingEvent();
        }

        // Returns 0 no error, 1 user cancelled, 2 error; a failed load of the configuration or analysis throws EngineException
        public int PerformAnalysis()
        {
            // Starts as no error so that an existing framework goes straight to its analysis.
            eAnalysisERROR err = eAnalysisERROR.ALGO_NO_ERROR;
            try
            {
                // Built lazily from the current run's file when opening found no saved results or
                // an earlier start failed.
                if (m_Analysis == null)
                {
                    err = StartAnalysis(ChipRunControl.GetSingleton().GetCurrentChipRun().Filename);
                }
                if (err == eAnalysisERROR.ALGO_NO_ERROR)
                {
                    err = m_Analysis.PerformAnalysis();
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including one thrown by a failed start, becomes an
                // EngineException that carries only the message; error codes returned without an
                // exception go on to the mapping below.
                throw new EngineException(e.Message);
            }
            if (err == eAnalysisERROR.ALGO_NO_ERROR)
            {
                // Only success clears the flag, so after a cancelled or failed analysis a set flag
                // still asks for a new one.
                m_bAnalysisFlag = false;
                return 0;
            }
            // ALGO_USER_CANCELLED gives 1; every other error code, including a failed start, gives
            // 2.
            return (err == eAnalysisERROR.ALGO_USER_CANCELLED) ? 1 : 2;
        }

        public EngineResult SetForceManualCornerFinding(bool force)
        {
            m_bForceManualCornerFinding = force;
            // Always reports success; the value takes effect only when StartAnalysis builds its
            // next framework.
            return EngineResult.Success;
        }

        // the flag asks for the analysis again although the run holds results
        public void ResetAnalysisFlag()
        {
            m_bAnalysisFlag = false;
        }

        public void SetAnalysisFlag()
        {
            m_bAnalysisFlag = true;
        }

        public bool IsDataProcessed()
        {
            // False when there is no framework, so a run opened without saved results counts as
            // unprocessed until PerformAnalysis builds one.
            return m_Analysis != null && m_Analysis.IsProcessed();
        }

        public bool NeedToPerformAnalysis()
        {
            // Example: with a file open, processed results and the flag clear, this gives false;
            // SetAnalysisFlag turns it true; with no file open it is false whatever else holds.
            return m_bFileOpen && (m_bAnalysisFlag || !IsDataProcessed());
        }

        public bool SupportsAlgorithm(string name)
        {
            // A negative index means the framework does not know the name; with no framework, no
            // name is supported.
            return m_Analysis != null && m_Analysis.APP.GetAlgoirthmIndexFromName(name) >= 0;
        }

        // GetData of the analysis keys
        private void GetAnalysisData(string szData, out object o)
        {
            switch (szData)
            {
                case GECommand.CMD_NeedBackgroundWalker:
                case GECommand.CMD_NeedToPerformAnalysis:
                    o = NeedToPerformAnalysis();
                    break;
                case GECommand.CMD_IsDataProcessed:
                    o = IsDataProcessed();
                    break;
                case GECommand.CMD_CanDataBeProcessed:
                    o = m_bFileOpen;
                    break;
                // Any other key returns the framework itself, which may be null.
                default:
                    o = m_Analysis;
                    break;
            }
        }

        // SetData of the analysis keys: after an analysis the views show the new results
        private void SetAnalysisData(string szData, object o)
        {
            switch (szData)
            {
                // Nothing is sent to the framework; the modules are only told to refresh.
                case GECommand.CMD_SetDataPresentation:
                    if (UpdateModules != null)
                    {
                        UpdateModules(this, new UpdateViewTaskModuleEventArgs());
                    }
                    break;
                case GECommand.CMD_ResetAnalysisFlag:
                    ResetAnalysisFlag();
                    break;
                case CommonCommand.CMD_SetForceManualCornerFinding:
                    // A value that is not a bool, including null, turns forced manual finding off.
                    SetForceManualCornerFinding(o is bool && (bool)o);
                    break;
                case GenotypingCommand.CMD_SetCompositeChipRun:
                    // The static finder is saved before the composite analysis and put back after
                    // it, so the handler StartAnalysis attached stays with the finder that is
                    // restored.
                    ChamberFinder finder = ChamberFinder.chamberFinder;
                    // The result, null on success or an error message, goes into m_Data under
                    // CMD_GetCompositeChipRunError.
                    m_Data[GenotypingCommand.CMD_GetCompositeChipRunError] = AnalyseCompositeRun((string)o);
                    // the open run's analysis goes on with its own chamber finder
                    ChamberFinder.chamberFinder = finder;
                    break;
            }
        }

        // A merged SNP run (ChipRun.CreatedCompositeSNPChipRun) holds the images of its first source run only: each
        // block of its rows takes the chamber intensities (RippingResults) of the source run its CompositeChipRun lists
        // for it, analysed here when it has no results, and the merged run is analysed on from them into the
        // ChipRun.Processed.bin that opening a merged run asks for. The error, or null.
        private string AnalyseCompositeRun(string szFileName)
        {
            // The SNP configuration is used for the merged run and for every source, whatever the
            // open run's application type.
            string szConfig = GetAnalysisConfigFile(VelnoRiaApplications.SNP);
            ChipRun run = ChipRun.Open(szFileName);
            string[] sources = run.CompositeChipRun.ChipRunFileNames;
            C2D2DBoxData[] sourceRipping = new C2D2DBoxData[sources.Length];
            CZenrevioAlgFW fw;
            eAnalysisERROR err;
            // Each source is opened with its own framework; the first source that fails stops the
            // loop, and its file name goes into the returned message.
            for (int i = 0; i < sources.Length; i++)
            {
                fw = new CZenrevioAlgFW(szConfig, ChipRun.Open(sources[i]), sources[i]);
                err = InitFrameWork(fw, VelnoRiaApplications.SNP);
                // A source that already has saved results keeps them; only an unprocessed source
                // runs its command list here.
                if (err == eAnalysisERROR.ALGO_NO_ERROR && !fw.IsProcessed())
                {
                    err = fw.APP.ExcuteCommandList();
                }
                if (err != eAnalysisERROR.ALGO_NO_ERROR)
                {
                    return sources[i] + " could not be analysed (" + err + ").";
                }
                // The cast requires each source's results to hold a RippingResults object of type
                // C2D2DBoxData.
                sourceRipping[i] = (C2D2DBoxData)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName("RippingResults")];
            }
            fw = new CZenrevioAlgFW(szConfig, run, szFileName);
            err = InitFrameWork(fw, VelnoRiaApplications.SNP);
            if (err == eAnalysisERROR.ALGO_NO_ERROR)
            {
                int index = fw.APP.GetDataIndexFromName("RippingResults");
                // A new RippingResults object, sized by the merged run's dimensions, replaces the
                // one this framework holds.
                DataAllocations.CreateData("2D2DBoxData", ref fw.APP.m_dataObjectList[index], fw.APP.m_alDims, "RippingResults");
                C2D2DBoxData merged = (C2D2DBoxData)fw.APP.m_dataObjectList[index];
                for (int shoot = 0; shoot < merged.m_data.GetLength(0); shoot++)
                {
                    for (int color = 0; color < merged.m_data.GetLength(1); color++)
                    {
                        merged.m_data[shoot, color] = new C2DBoxData(fw.APP.m_alDims);
                        merged.m_data[shoot, color].Init();
                        for (int i = 0; i < sourceRipping.Length; i++)
                        {
                            C2DBoxData source = sourceRipping[i].m_data[shoot, color];
                            // Source i fills rows i*ny to i*ny+ny-1. For example, with ny = 16,
                            // source 1 lands in rows 16–31 and source 2 in rows 32–47. This relies
                            // on every source having the same ny and x count, and on the merged
                            // box having at least sources.Length × ny rows.
                            int ny = source.m_data.GetLength(1);
                            for (int x = 0; x < source.m_data.GetLength(0); x++)
                            {
                                for (int y = 0; y < ny; y++)
                                {
                                    merged.m_data[shoot, color].m_data[x, i * ny + y] = source.m_data[x, y];
                                }
                            }
                        }
                    }
                }
                err = fw.PerformAnalysis();
            }
            // An error from initialising or analysing the merged run gives this generic message,
            // without a source name.
            return (err == eAnalysisERROR.ALGO_NO_ERROR) ? null : "The merged chip run could not be analysed (" + err + ").";
        }
    }
}
