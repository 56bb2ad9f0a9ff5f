/*
 * Loads a chip run from a ChipRun object, a BML file or a text log, derives chip geometry and dye
 * order into the native ChipRunWrapper and the shared ChamberFinder, and builds a
 * CZenrevioAppDefinition from a configuration XML. Each Init*FrameWork call runs its Init*Info
 * once. That step either restores results from a processed .bin file made by the same framework,
 * or rebuilds the data objects and reruns one algorithm step. PerformAnalysis runs the configured
 * steps and saves the .bin file back. Corner and grid methods turn picked corners or found chamber
 * centers into block corners and chamber positions, and most other methods need an Init*FrameWork
 * call first.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// Holds one opened chip run and its analysis state. An instance is created with a
    /// configuration XML and a data file path (or a ChipRun), then initialized with the one
    /// Init*FrameWork method the caller picks for the application.
    /// </summary>
    public class CZenrevioAlgFW
    {
        /// <summary>
        /// Progress callback signature for GUI clients; OnReportProgress forwards ChamberFinder
        /// progress through ReportProgressEvent while RegisterGridWithAllChambers runs.
        /// </summary>
        public delegate void ReportProgressDelegate(int n, string s);
        public event ReportProgressDelegate ReportProgressEvent;

        // event to notify that the cancel button has been pressed
        // false indicates that cancel has not been pressed
        // true indicates cancel has been pressed
        public delegate bool CancellationPendingDelegate();
        public event CancellationPendingDelegate CancellationPendingEvent;
 
        /// <summary>
        /// Expected application of the run. LoadChipRunWrapperFromBmlFile refuses a run whose own
        /// type differs. ImmunoMatrix also changes how colors, shoots, target lists and dye names
        /// are set up, because such a run may have no probe types.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.VelnoRiaApplications ApplicationType = DataModel.VelnoRiaApplications.SNP;
        /// <summary>
        /// Created by InitWrapper and handed to ChamberFinder.chamberFinder together with
        /// m_chipRun; ClearData drops both references.
        /// </summary>
        public AnalysisEngine.WrapperNativeCpp.ChipRunWrapper m_chiprunWrapper = null;
        /// <summary>
        /// Either given to the constructor or loaded from the BML file during InitWrapper; on the
        /// text-log path SaveChipRunBMLFile replaces it with a run built from the log's images.
        /// </summary>
        public DataModel.ChipRun m_chipRun = null;

        /// <summary>
        /// Path of the processed .bin file, set by the Init*Info methods (BML folder, or data
        /// folder for a .txt data file, or an analysis-specific name for melting runs) and used by
        /// SaveProcessedData and CreateBackupFileSet.
        /// </summary>
        public string m_strDAResultsOutputFilename = null;
        /// <summary>
        /// Geometry counts stay -1 until InitPreRequisite_FromChipRun or
        /// InitPreRequisite_FromLogFile fills them. X and Y well counts are totals over all blocks
        /// and are in image orientation, so X and Y are swapped for a 90/270 degree camera. The
        /// well dims are the chamber sizes in pixels.
        /// </summary>
        int m_iNumXWells = -1;
        int m_iNumYWells = -1;
        int m_iNumShoots = -1;
        int m_iNumColors = -1;
        int m_iNumXBlocks = -1;
        int m_iNumYBlocks = -1;
        int m_iWellDimX = -1;
        int m_iWellDimY = -1;

        /// <summary>
        /// Message for the user, set when opening fails or the analysis type dialog is cancelled;
        /// it stays empty otherwise.
        /// </summary>
        public string FileOpenError = "";

        /// <summary>
        /// m_bApplicationTypeConverted is reset at each BML load; InitInfo refuses to adopt saved
        /// results while it is set and then clears it.
        /// </summary>
        public string ApplicationTypeConvertedMsg { get { return m_szApplicationTypeConvertedMsg; } }
        private bool m_bApplicationTypeConverted = false;
        string m_szApplicationTypeConvertedMsg = "";

        //
        // this is the flag to control whether the Presentation should be run as well... False is default.
        //
        public bool DoNotUsePresentation { get { return doNotUsePresentation; } 
                    set { doNotUsePresentation = value;} }
        private bool doNotUsePresentation = false;
        
        public CZenrevioAlgFW()
        {
        }

        /// <summary>
        /// The data file may be a BML path or a .txt log, and its last three characters pick the
        /// loading path in LoadChipRunWrapperFromBmlFile and the .bin location in the Init*Info
        /// methods.
        /// </summary>
        public CZenrevioAlgFW(string strXMLFileName, string strDataFileName)
        {
            m_strConfiguratinXMLFile = strXMLFileName;
            m_strDataFile = strDataFileName;
        }

        /// <summary>
        /// With a ChipRun given, InitFileNamesForWrapper loads from the object instead of reading
        /// the BML file, while chipRunPath is still parsed for the BML and data folders.
        /// </summary>
        public CZenrevioAlgFW(string strXMLFileName, DataModel.ChipRun chipRun, string chipRunPath)
        {
            m_strConfiguratinXMLFile = strXMLFileName;
            m_chipRun = chipRun;
            m_strDataFile = chipRunPath;
        }

        ~CZenrevioAlgFW()
        {
        }
        // Clear Data object after Qpcr analysis
        public void ClearData()
        {
            // Breaks the links between this instance, its presentation and the static
            // ChamberFinder.chamberFinder, then clears the static itself. A later InitWrapper must
            // create a new finder before chamber finding or corner methods run again.
            m_chiprunWrapper = null;
            m_chipRun = null;
            if (m_presentation != null)
            {
                m_presentation.m_fw = null;
                m_presentation.m_app = null;
            }
            if (ChamberFinder.chamberFinder != null)
            {
                ChamberFinder.chamberFinder.m_chipRun = null;
                ChamberFinder.chamberFinder.m_chiprunWrapper = null;
                ChamberFinder.chamberFinder.m_fw = null;
                ChamberFinder.chamberFinder = null;
            }
        }

        public string GetTifFileFolder()
        {
            // Needs InitWrapper to have created the wrapper. The folder ends with a directory
            // separator, so callers append file names directly.
            return m_chiprunWrapper.m_strDataFolder;
        }


        /// <summary>
        /// Generic setup path. When m_appDefinition already exists, loading is skipped
        /// (InitOtherInfo does nothing), so a repeated call only rebuilds the presentation and
        /// refills sample info from the existing definition.
        /// </summary>
        public ErrorHandle.eAnalysisERROR InitFrameWork()
        {
            ErrorHandle.eAnalysisERROR err;

            if (m_appDefinition != null)
            {
                InitOtherInfo();
            }
            else
            {
                err = InitInfo();
                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err;
            }

            // The presentation is rebuilt on every call, while sample info is only filled when the
            // run has at least one image.
            m_presentation = new CPresentation(this);
            if (m_chipRun != null && 
                m_chipRun.ImageDataArrayList != null &&
                m_chipRun.ImageDataArrayList.Count > 0 )
            {
                UpdateSampleInfo();
            }

            // With DoNotUsePresentation set, the CPresentation object still exists but
            // InitPresentation is not called.
            if (!doNotUsePresentation) 
                    return m_presentation.InitPresentation();
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Same sequence as InitFrameWork but with InitDIDInfo and the DID sample fill step, and
        /// the presentation layout file depends on whether the run is an end-point run.
        /// </summary>
        public ErrorHandle.eAnalysisERROR InitDIDFrameWork()
        {
            ErrorHandle.eAnalysisERROR err;

            if (m_appDefinition != null)
            {
                InitOtherInfo();
            }
            else
            {
                err = InitDIDInfo();
                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err;
            }

            m_presentation = new CPresentation(this);
            if (m_chipRun != null &&
                m_chipRun.ImageDataArrayList != null &&
                m_chipRun.ImageDataArrayList.Count > 0)
            {
                UpdateDIDSampleInfo();
            }

            if (!doNotUsePresentation)
            {
                // m_chipRun is read here without a null check, so with presentation enabled this
                // path needs a loaded run.
                if (m_chipRun.IsEndPointRun)
                {
                    return m_presentation.InitPresentation("PresentationEP.xml");
                }
                else
                {
                    return m_presentation.InitPresentation("Presentation.xml");
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// SNP variant; it differs from InitFrameWork only in InitSNPInfo and the single
        /// FillSNPSampleInfo step.
        /// </summary>
        public ErrorHandle.eAnalysisERROR InitSNPFrameWork()
        {
            ErrorHandle.eAnalysisERROR err;

            if (m_appDefinition != null)
            {
                InitOtherInfo();
            }
            else
            {
                err = InitSNPInfo();
                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err;
            }

            m_presentation = new CPresentation(this);
            if (m_chipRun != null &&
                m_chipRun.ImageDataArrayList != null &&
                m_chipRun.ImageDataArrayList.Count > 0)
            {
                UpdateSNPSampleInfo();
            }

            if (!doNotUsePresentation)
                return m_presentation.InitPresentation();

            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Melting-curve variant. InitMCAInfo may ask the UI for the sub analysis type through
        /// RequestSubAnalysisType and returns ALGO_USER_CANCELLED when no valid type is chosen,
        /// which ends this call before a presentation is made.
        /// </summary>
        public ErrorHandle.eAnalysisERROR InitMCAFrameWork()
        {
            ErrorHandle.eAnalysisERROR err;
            if (m_appDefinition != null)
            {
                InitOtherInfo();
            }
            else
            {
                err = InitMCAInfo();

                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err;
            }
            m_presentation = new CPresentation(this);
            if (m_chipRun != null &&
                m_chipRun.ImageDataArrayList != null &&
                m_chipRun.ImageDataArrayList.Count > 0)
            {
                UpdateSampleInfo();
            }
            if (!doNotUsePresentation)
            {
                // for acoomodating UI changes on Melting Curve analysis captions
                // see if this is in the middle of special caption transition period 
                DataModel.MeltingCurveAppData mdAppData = m_chipRun.ApplicationData as DataModel.MeltingCurveAppData;
                // Defaults to the Tm layout when the run has no melting-curve app data or no
                // analysis object, so only a non-Tm analysis type selects the call layout.
                bool bUseTmPresentation = true;
                if (mdAppData != null)
                {
                    DataModel.MeltingCurveAnalysis ba = mdAppData.GetAnalysisObject();
                    if (ba != null)
                    {
                        bUseTmPresentation = ba.AnalysisType == DataModel.MeltingCurveAnalysisType.TmAnalysis;
                    }
                }
                if (bUseTmPresentation)
                {
                    return m_presentation.InitPresentation("PresentationForTm.xml");
                }
                else
                {
                    return m_presentation.InitPresentation("PresentationForCall.xml");
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Immuno-matrix variant using InitImmunoAssayInfo and the FillImmunoSampleInfo step.
        /// </summary>
        public ErrorHandle.eAnalysisERROR InitImmunoMatrixFrameWork()
        {
            ErrorHandle.eAnalysisERROR err;

            if (m_appDefinition != null)
            {
                InitOtherInfo();
            }
            else
            {
                err = InitImmunoAssayInfo();

                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err;
            }

            m_presentation = new CPresentation(this);
            if (m_chipRun != null &&
                m_chipRun.ImageDataArrayList != null &&
                m_chipRun.ImageDataArrayList.Count > 0)
            {
                UpdateImmunoSampleInfo();
            }

            if (!doNotUsePresentation)
                return m_presentation.InitPresentation();

            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Re-initializes the existing presentation, so it needs a prior Init*FrameWork call to
        /// have set m_presentation; PerformAnalysis calls it after saving.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdatePresentation()
        {
            ErrorHandle.eAnalysisERROR err;
            if (!doNotUsePresentation)
                return m_presentation.InitPresentation();

            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Runs three fill algorithms from the configuration in a fixed order and returns the first
        /// error, skipping the rest; needs m_appDefinition.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdateSampleInfo()
        {
            ErrorHandle.eAnalysisERROR err = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;

            err = m_appDefinition.ExcuteAlgorithmByName("FillSampleInfo");
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            err = m_appDefinition.ExcuteAlgorithmByName("FillSampleReferenceInfo");
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            return m_appDefinition.ExcuteAlgorithmByName("FillReagentReferenceInfo");
        }

        public ErrorHandle.eAnalysisERROR UpdateImmunoSampleInfo()
        {
            ErrorHandle.eAnalysisERROR err = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
            err = m_appDefinition.ExcuteAlgorithmByName("FillImmunoSampleInfo");
            return err;
        }

        public ErrorHandle.eAnalysisERROR UpdateDIDSampleInfo()
        {
            return m_appDefinition.ExcuteAlgorithmByName("FillDIDSampleInfo");
        }

        public ErrorHandle.eAnalysisERROR UpdateSNPSampleInfo()
        {
            return m_appDefinition.ExcuteAlgorithmByName("FillSNPSampleInfo");
        }

        /// <summary>
        /// Decides by data-list name first. Exactly "SampleReference" asks whether samples contain
        /// references, names starting with "ChipRun" whether the run is combined, and names
        /// starting with "PredictedQuantity" whether standards exist; these answers ignore iColor
        /// and the data object. Otherwise a null data object gives false and DataAllocations checks
        /// the object for the given color.
        /// </summary>
        public bool IsDataObjectAvailable(int iDataIndex, int iColor)
        {
            if (m_appDefinition.m_dataList[iDataIndex].Name == "SampleReference")
            {
                return m_chipRun.SampleContainReference();
            }
            if (m_appDefinition.m_dataList[iDataIndex].Name.IndexOf("ChipRun") == 0)
            {
                return m_chipRun.IsCombinedChipRun();
            }
            if (m_appDefinition.m_dataList[iDataIndex].Name.IndexOf("PredictedQuantity") == 0)
            {
                return m_chipRun.SampleContainStandards();
            }
            if (m_appDefinition.m_dataObjectList[iDataIndex] == null)
            {
                return false;
            }
            return DataAllocations.IsDataObjectAvailable(m_appDefinition.m_dataList[iDataIndex].DataType,
                m_appDefinition.m_dataObjectList[iDataIndex], iColor);
        }

        /// <summary>
        /// Reads the first parameter of the QualityFactoring algorithm, from Parameters when that
        /// list exists and from JalsanexParameters otherwise. Without that algorithm in the
        /// configuration it returns the fixed default 0.65.
        /// </summary>
        public double QualityThreshold()
        {
            int algIndex = m_appDefinition.GetAlgoirthmIndexFromName("QualityFactoring");
            if (algIndex == -1)
            {
                return 0.65;
            }
            if (m_appDefinition.m_algList[algIndex].Parameters != null)
            {
                return (double)m_appDefinition.m_algList[algIndex].Parameters[0];
            }
            return m_appDefinition.m_algList[algIndex].JalsanexParameters[0].DValue;
        }

        /// <summary>
        /// True only when the BaselineIndvLinearRemoval algorithm is configured and its
        /// UseAlgorithm flag is set.
        /// </summary>
        public bool IsDerivativeBaselineMethod()
        {
            int algIndex = m_appDefinition.GetAlgoirthmIndexFromName("BaselineIndvLinearRemoval");
            if (algIndex == -1)
            {
                return false;
            }
            return m_appDefinition.m_algList[algIndex].UseAlgorithm;
        }

        /// <summary>
        /// Looks up CalculateTm, falling back to CalculateQPCRTms. With a Parameters list, color n
        /// reads entries 2+2(n-1) and 3+2(n-1) when the list has at least 2+2n entries: for nColor
        /// 2 and six or more parameters, dMin is entry 4 and dMax entry 5. A shorter list falls
        /// back to entries 2 and 3.
        /// </summary>
        public bool MeltingTMRange(int nColor, ref double dMin, ref double dMax)
        {
            int algIndex = m_appDefinition.GetAlgoirthmIndexFromName("CalculateTm");
            if (algIndex == -1)
            {
                algIndex = m_appDefinition.GetAlgoirthmIndexFromName("CalculateQPCRTms");
            }

            // Written before the lookup, so callers get 60 to 95 even on the false return when
            // neither algorithm exists.
            dMin = 60.0;
            dMax = 95.0;
            if (algIndex == -1)
            {
                return false;
            }

            if (m_appDefinition.m_algList[algIndex].Parameters != null)
            {
                if (m_appDefinition.m_algList[algIndex].Parameters.Count >= 2 + nColor * 2)
                {
                    dMin = (double)m_appDefinition.m_algList[algIndex].Parameters[2 + (nColor - 1) * 2];
                    dMax = (double)m_appDefinition.m_algList[algIndex].Parameters[3 + (nColor - 1) * 2];
                }
                else
                {
                    dMin = (double)m_appDefinition.m_algList[algIndex].Parameters[2];
                    dMax = (double)m_appDefinition.m_algList[algIndex].Parameters[3];
                }
            }
            else
            {
                // The JalsanexParameters path ignores nColor and uses entries 2 and 3 for every
                // color.
                dMin = m_appDefinition.m_algList[algIndex].JalsanexParameters[2].DValue;
                dMax = m_appDefinition.m_algList[algIndex].JalsanexParameters[3].DValue;
            }

            // If either end falls outside the run's melting temperature range, both ends are
            // replaced by the run's range; for example 55 to 90 with a run range of 60 to 95
            // becomes 60 to 95, even though 90 was inside.
            if (m_chipRun != null)
            {
                double maxTemperature = 0.0;
                double minTemperature = 0.0;
                double temperatureStep = 0.0;
                m_chipRun.GetMeltingTemperatureRange(ref maxTemperature, ref minTemperature, ref temperatureStep);
                if (dMin < minTemperature || dMax > maxTemperature)
                {
                    dMax = maxTemperature;
                    dMin = minTemperature;
                }
            }
            return true;
        }

        /// <summary>
        /// Merges the configuration XML into the chip run's parameter store by name: parameters
        /// missing from the store are added and existing ones are updated from the file. Does
        /// nothing when there is no run, when the run is not an IParameterStore, or when the file
        /// reads as null.
        /// </summary>
        public void SyncronizeChipRunParameterStore()
        {
            if (m_chipRun == null)
            {
                return;
            }
            Common.IParameterStore parameterStore = m_chipRun as Common.IParameterStore;
            if (parameterStore == null)
            {
                return;
            }
            if (parameterStore.Params == null)
            {
                // An empty collection is created so the merge loop below can add into it.
                parameterStore.Params = new Common.ParameterCollection();
            }

            //Melting curve call requires DeltaPeakThreshold Parameter for proper Filtering
            string configXMLFileName = m_strConfiguratinXMLFile;
            // End-point runs read the end-point XML only when one has been set; every other run
            // reads the main configuration XML.
            if (ChipRunObject != null && ChipRunObject.IsEndPointRun && !string.IsNullOrEmpty(m_strEndPointConfiguratinXMLFile))
            {
                configXMLFileName   = m_strEndPointConfiguratinXMLFile;
            }

            Common.ParameterCollection colFromConfigXml = Common.ParameterCollection.ReadXmlFromFile(configXMLFileName);
            if (colFromConfigXml == null)
                return;

            foreach (Common.Parameter pp in colFromConfigXml)
            {
                Common.Parameter parameterToAblend = parameterStore.Params[pp.Name];
                if (parameterToAblend == null)
                {
                    parameterStore.Params.Add(pp);
                }
                else
                {
                    parameterToAblend.Update(pp);
                }
            }
        }

        /// <summary>
        /// Passes the DeltaCtSampleCalculation step name to UpdateResultsFromAlgorithmName and
        /// returns its result.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdateDeltaCts()
        {
            return m_appDefinition.UpdateResultsFromAlgorithmName("DeltaCtSampleCalculation");
        }

        /// <summary>
        /// Picks the step name handed to UpdateResultsFromAlgorithmName. RatioOfReferences is
        /// chosen when the dose meter is disabled, a uniformity normalization is present, or the
        /// description contains "Start From RatioOfReferences"; otherwise QualityScore_MinimumOfTwo
        /// is used.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdateCts()
        {
            ErrorHandle.eAnalysisERROR err = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;

            if (m_chipRun.IsDoseMeterDisabled() || m_chipRun.UniformityNormalization != null || (m_chipRun.Description != null && m_chipRun.Description.Contains("Start From RatioOfReferences")))
            {
                err = m_appDefinition.UpdateResultsFromAlgorithmName("RatioOfReferences");
            }
            else
            {
                err = m_appDefinition.UpdateResultsFromAlgorithmName("QualityScore_MinimumOfTwo");
            }
            return err;
        }

        /// <summary>
        /// End-point DID version: only the description text selects RatioOfReferences, otherwise
        /// EndPointQualityScore is used.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdateEndPointDiDAnalysis()
        {
            ErrorHandle.eAnalysisERROR err = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
            if (m_chipRun.Description != null && m_chipRun.Description.Contains("Start From RatioOfReferences"))
                err = m_appDefinition.UpdateResultsFromAlgorithmName("RatioOfReferences");
            else
                err = m_appDefinition.UpdateResultsFromAlgorithmName("EndPointQualityScore");
            return err;
        }

        /// <summary>
        /// Melting-curve version: RatioOfReferences when the dose meter is disabled, else
        /// CalculateDerivative.
        /// </summary>
        public ErrorHandle.eAnalysisERROR UpdateTmAnalysis()
        {
            ErrorHandle.eAnalysisERROR err = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;

            if (m_chipRun.IsDoseMeterDisabled())
            {
                err = m_appDefinition.UpdateResultsFromAlgorithmName("RatioOfReferences");
            }
            else
            {
                err = m_appDefinition.UpdateResultsFromAlgorithmName("CalculateDerivative");
            }
            return err;
        }

        public bool IsProcessed()
        {
            // True after saved results were adopted, after a rebuild step succeeded during
            // initialization, or after PerformAnalysis ran its steps.
            return m_bDataProcessed;
        }

        /// <summary>
        /// Runs every step of the configuration in list order on the opened run (after Init*FrameWork),
        /// saves the results where InitInfo restores them from and rebuilds the presentation.
        /// </summary>
        public ErrorHandle.eAnalysisERROR PerformAnalysis()
        {
            // a merged SNP run's chamber intensities (RippingResults) are its source runs', not read from its images
            ErrorHandle.eAnalysisERROR err = (m_chipRun.CompositeChipRun == null) ? m_appDefinition.ExcuteCommandList()
                : m_appDefinition.UpdateResultsFromAlgorithmName("InitializeManualCalls");
            // On an analysis error the processed flag, the .bin file and the presentation are left
            // as they were.
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;
            // The flag is set before saving, so a failed write still leaves the run marked
            // processed in memory. The presentation refresh is skipped on a write error or when no
            // Init*FrameWork call created a presentation.
            m_bDataProcessed = true;
            err = SaveProcessedData();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR || m_presentation == null)
                return err;
            return UpdatePresentation();
        }

        public ErrorHandle.eAnalysisERROR SaveProcessedData()
        {
            // Serializes the whole app definition, data objects included, to the path chosen
            // during initialization; the Init*Info methods read the same file back with
            // ZenrevioDataSrialization.Read.
            return Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Write(m_strDAResultsOutputFilename, m_appDefinition);
        }


        /// <summary>
        /// Returns a boxed Point for corner index 0 to 3, in the order top-left, bottom-left,
        /// top-right, bottom-right set up by InitCorners. The first call computes the default
        /// corners.
        /// </summary>
        public void GetCorner(int iCorner, out object obj)
        {
            InitCorners();

            obj = new Point();
            obj = m_ptChipCorners[iCorner];
        }

        /// <summary>
        /// Estimates spectral cross-talk from channel srcChanl into readChanl from the last shoot
        /// of RippingResults. For each block, the background-subtracted chamber signals of both
        /// channels go to CalcSpectralCrossTalk, divided by channel normChanl when it is not
        /// negative, and the returned slopes and offsets are averaged over blocks. Returns false
        /// only when RippingResults is not configured.
        /// </summary>
        public bool GetCrossTalk(int srcChanl, int readChanl, int normChanl, out double slope, out double slope_var, out double offset,
            out double offset_var, out double srcDose, out double readDose)
        {
            // All outputs start at zero, so the max loop below can raise slope_var and offset_var
            // from there.
            slope = slope_var = offset = offset_var = 0;
            srcDose = readDose = 0;

            int index = m_appDefinition.GetDataIndexFromName("RippingResults");
            if (index < 0)
                return false;
            int numBlocks = m_appDefinition.m_iNumXBlocks;
            int numBlocksPerColumn = m_appDefinition.m_iNumYBlocks;

            // Per-block chamber counts are swapped for a 90/270 degree camera, as
            // InitPreRequisite_FromChipRun does for the well counts.
            int numChambersX = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            int numChambersY = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                numChambersX = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                numChambersY = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }

            double[,] m_Array = new double[numBlocks, numBlocksPerColumn];
            double[,] b_Array = new double[numBlocks, numBlocksPerColumn];
            double[] srcSig = new double[numChambersX * numChambersY];
            double[] readSig = new double[numChambersX * numChambersY];

            DataModel.AnalysisDataType.C2D2DBoxData res = m_appDefinition.m_dataObjectList[index] as DataModel.AnalysisDataType.C2D2DBoxData;
            // Only the final shoot is used for the estimate.
            int lastShoot = m_appDefinition.m_iNumShoots - 1;
            for (int bx = 0; bx < numBlocks; bx++)
            {
                for (int by = 0; by < numBlocksPerColumn; by++)
                {
                    int counter = 0;

                    for (int cx = 0; cx < numChambersX; cx++)
                    {
                        for (int cy = 0; cy < numChambersY; cy++)
                        {
                            // Global chamber column and row: with 10 chambers per block across,
                            // block 2 and chamber 3 give column 23.
                            int iChamberIndexInBlockX = bx * numChambersX + cx;
                            int iChamberlIndexInBlockY = by * numChambersY + cy;

                            srcSig[counter] = (res.m_data[lastShoot, srcChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].ave -
                                res.m_data[lastShoot, srcChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].aveBg);
                            readSig[counter] = (res.m_data[lastShoot, readChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].ave -
                                res.m_data[lastShoot, readChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].aveBg);

                            // Both signals are divided by the same chamber's signal in normChanl,
                            // so the fit works on ratios to that channel.
                            if (normChanl >= 0)
                            {
                                double norm = (res.m_data[lastShoot, normChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].ave -
                                    res.m_data[lastShoot, normChanl].m_data[iChamberIndexInBlockX, iChamberlIndexInBlockY].aveBg);
                                srcSig[counter] /= norm;
                                readSig[counter] /= norm;
                            }
                            counter++;
                        }
                    }

                    // Zeroed before the call; CalcSpectralCrossTalk writes its results through the
                    // out parameters.
                    m_Array[bx, by] = b_Array[bx, by] = 0;

                    global::Systems.SystemConfigManager.SpectralCrossTalk.CalcSpectralCrossTalk(srcSig, readSig, out m_Array[bx, by], out b_Array[bx, by]);

                    slope += m_Array[bx, by];
                    offset += b_Array[bx, by];
                }
            }

            // Mean over all blocks; two blocks with slopes 0.10 and 0.12 give 0.11.
            slope = (double)(slope / (numBlocks * numBlocksPerColumn));
            offset = (double)(offset / (numBlocks * numBlocksPerColumn));

            // slope_var and offset_var become the largest absolute deviation of any block from the
            // mean, then are divided by the mean: with 0.10 and 0.12 the deviation 0.01 over 0.11
            // gives about 0.091.
            for (int bx = 0; bx < numBlocks; bx++)
            {
                for (int by = 0; by < numBlocksPerColumn; by++)
                {
                    if (Math.Abs(slope - m_Array[bx, by]) > slope_var)
                        slope_var = Math.Abs(slope - m_Array[bx, by]);
                    if (Math.Abs(offset - b_Array[bx, by]) > offset_var)
                        offset_var = Math.Abs(offset - b_Array[bx, by]);
                }
            }
            slope_var /= slope;
            offset_var /= offset;

            
            // Dose readings come from the source and read dyes' images at the last shoot, found by
            // name through m_strDyeNames. Channel indexes therefore follow that array's order,
            // with the reference dye at 0.
            DataModel.Images.BMImage bmimage = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[srcChanl], lastShoot);
            srcDose = (double)bmimage.DoseMeterReading;
            bmimage = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[readChanl], lastShoot);
            readDose = (double)bmimage.DoseMeterReading;
            return true;
        }
        #region implicit_data

        /// <summary>
        /// Built by the Init*Info methods from the configuration XML, or replaced by the definition
        /// saved in the processed .bin. It holds the data list, the data objects and the algorithms
        /// used by every update method.
        /// </summary>
        public CZenrevioAppDefinition m_appDefinition = null;
        /// <summary>
        /// Created in LoadChipRunWrapperFromBmlFile from the chamber count of one block; for
        /// example 12 by 10 chambers per block gives 120.
        /// </summary>
        public PoissonStatistics m_poissonStatistics = null;
        public bool ForceManualFinding;
        private CPresentation m_presentation = null;

        /// <summary>
        /// Dye names in color order, with the passive reference at index 0 and reporter dyes after
        /// it. They are filled while the wrapper is loaded and shared with ChamberFinder.
        /// </summary>
        private string[] m_strDyeNames=null;
        /// <summary>
        /// Same order as m_strDyeNames: entry 0 keeps the reference dye name and the other entries
        /// are mapped to probe type names by the chip run.
        /// </summary>
        private string[] m_strProbeTypeNames = null;

        /// <summary>
        /// Chip corners in pixels, created on first use by InitCorners and overwritten one at a
        /// time by SetCorner.
        /// </summary>
        private Point[] m_ptChipCorners = null;
        /// <summary>
        /// One flag per corner index; SetCorner waits until all four are set, then clears them.
        /// </summary>
        private bool[] m_pCornerSetted = new bool[4];

        private string m_strConfiguratinXMLFile = null;		//XML file name
        /// <summary>
        /// Used instead of the main XML by InitDIDInfo and SyncronizeChipRunParameterStore for
        /// end-point runs, when it is set and not empty.
        /// </summary>
        private string m_strEndPointConfiguratinXMLFile = null;		//XML file name

        private string m_strDataFile = null;				//data file name
        private bool m_bDataProcessed = false;			//does Process cmd required
        #endregion
        #region public_properties

        public string DataFile { get { return m_strDataFile; } set { m_strDataFile = value; } }
        public bool DataProcessed { get { return m_bDataProcessed; } set { m_bDataProcessed = value; } }
        public string ConfigXMLFile { get { return m_strConfiguratinXMLFile; } }
        public string EndPointAnalysisConfigXMLFile { get { return m_strEndPointConfiguratinXMLFile; } set { m_strEndPointConfiguratinXMLFile = value; } }

        public CPresentation Presentation { get { return m_presentation; } }
        public CZenrevioAppDefinition APP { get { return m_appDefinition; } }
        public int NumColors { get { return m_iNumColors; } }
        public string[] DyeNames { get { return m_strDyeNames; } }
        public string[] ProbeTypeNames { get { return m_strProbeTypeNames; } }

        //
        //  Assocate the ChipRun Access Object on the Client FW Side
        //

        public DataModel.ChipRun ChipRunObject { get { return m_chipRun; } }

        public AnalysisEngine.WrapperNativeCpp.ChipRunWrapper ChipRunWrapper { get { return m_chiprunWrapper; } }

        /// <summary>
        /// A secondary analysis reuses an already loaded chip run in LoadChipRunWrapperFromBmlFile
        /// instead of reading the BML file again.
        /// </summary>
        public bool IsSecondaryAnalysis { get { return isSecondaryAnalysis; } set { isSecondaryAnalysis = value; } }
        private bool isSecondaryAnalysis = false;
        #endregion


        /// <summary>
        /// Does nothing. Init*FrameWork calls it instead of Init*Info when an app definition
        /// already exists, and its result is not used.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitOtherInfo()
        {
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Copies the processed .bin file (only when backupBinFile is set) and the data file to the
        /// same name with the extension appended. For example "orig" becomes ".orig" and
        /// ChipRun.Processed.bin is copied to ChipRun.Processed.bin.orig. Missing files are skipped
        /// and copy errors are swallowed, so it always returns true.
        /// </summary>
        public bool CreateBackupFileSet(string extension, bool force,  bool backupBinFile)
        {
            if (!extension.StartsWith("."))
            {
                extension = String.Format(".{0}", extension);
            }

            if (backupBinFile && !String.IsNullOrEmpty(m_strDAResultsOutputFilename) && System.IO.File.Exists(m_strDAResultsOutputFilename))
            {
                String filenameToBackup = String.Format("{0}{1}", m_strDAResultsOutputFilename, extension);

                try
                {
                    // With force false, File.Copy throws when the backup already exists, and the
                    // catch then leaves the earlier backup in place.
                    System.IO.File.Copy(m_strDAResultsOutputFilename, filenameToBackup, force);
                }
                catch
                {

                }
            }

            if (!String.IsNullOrEmpty(m_strDataFile) && System.IO.File.Exists(m_strDataFile))
            {
                String dataFileFilenameToBackup = String.Format("{0}{1}", m_strDataFile, extension);

                try
                {
                    System.IO.File.Copy(m_strDataFile, dataFileFilenameToBackup, force);
                }
                catch
                {

                }
            }
            return true;
        }

        /// <summary>
        /// Loads the run, builds a fresh app definition from the configuration XML and tries to
        /// read the saved processed .bin. When that read fails, m_bDataProcessed stays false and
        /// the fresh definition waits for PerformAnalysis. When it succeeds, the saved definition
        /// is adopted if IsGeneratedBySameFramework accepts it and no type conversion happened;
        /// otherwise a fresh data set is built around selected saved objects.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitInfo()
        {
            ErrorHandle.eAnalysisERROR err;

            err = InitWrapper();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err; 

            // The .bin lives in the BML folder, or in the data folder for a .txt data file. The
            // last three characters of the data file name decide, so that name must be at least
            // three characters long.
            m_strDAResultsOutputFilename = m_chiprunWrapper.m_strBMLFolder+ "ChipRun.Processed.bin";
            if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
            {
                m_strDAResultsOutputFilename = m_chiprunWrapper.m_strDataFolder + "ChipRun.Processed.bin";
            }

            CZenrevioAppDefinition appDefinition2 = null;
            // m_appDefinition must exist before InitAppInfo, which writes the dims and dye names
            // into it before Initialize parses the XML root element.
            m_appDefinition = new CZenrevioAppDefinition();
            m_bDataProcessed = false;

            Pelmemex.VelnoRia.Common.CXMLParser parser = new Pelmemex.VelnoRia.Common.CXMLParser(
                m_strConfiguratinXMLFile);
            Pelmemex.VelnoRia.Common.CXMLElement enode =
                (Pelmemex.VelnoRia.Common.CXMLElement)parser.RootNodes[0];

            InitAppInfo();
            err = m_appDefinition.Initialize(enode);
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err; 

            ErrorHandle.eAnalysisERROR err1 =
                Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(m_strDAResultsOutputFilename, ref appDefinition2);

            // Entry 0 keeps the reference dye name and the rest are mapped from dye names;
            // m_strDyeNames must already hold m_iNumColors entries from wrapper loading.
            m_strProbeTypeNames = new string[m_iNumColors];
            m_strProbeTypeNames[0] = m_strDyeNames[0];
            for (int i = 1; i < m_iNumColors; i++)
            {
                m_strProbeTypeNames[i] = m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[i]);
            }
            if (err1 == ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                // When the first stored dye name is empty, every dye name is refilled from the
                // chip run: the passive reference first, then each probe type's reporter dye at
                // index i+1.
                if (m_appDefinition.m_strDyes != null && m_appDefinition.m_strDyes[0].Length < 1 && m_chipRun != null)
                {
                    m_appDefinition.m_strDyes[0] = m_chipRun.PassiveReferenceDye.Name;
                    for (int i = 0; i < m_chipRun.probeTypeArray.Length; i++)
                    {
                        m_appDefinition.m_strDyes[i + 1] = m_chipRun.probeTypeArray[i].ReporterDye.Name;
                    }
                }

                // Saved results are reused only when the framework check passes and the run was
                // not converted for viewing.
                if (m_appDefinition.IsGeneratedBySameFramework(appDefinition2) && !m_bApplicationTypeConverted)
                {
                    m_appDefinition = appDefinition2;
                    m_bDataProcessed = true;
                }
                else
                {
                    // With backupBinFile false only the data file is backed up, and an existing
                    // .orig copy is not overwritten.
                    CreateBackupFileSet(".orig", false, false);

                    m_bDataProcessed = false;
                    m_bApplicationTypeConverted = false;

                    int iNumDataObjs = m_appDefinition.m_dataObjectList.Length;
                    // Allocates every configured data object with the dims list from InitAppInfo
                    // before selected saved objects are put back in.
                    for (int i = 0; i < iNumDataObjs; i++)
                    {
                        string dataType = m_appDefinition.m_dataList[i].DataType;
                        string name = m_appDefinition.m_dataList[i].Name;
                        DataAllocations.CreateData(dataType, ref m_appDefinition.m_dataObjectList[i], m_appDefinition.m_alDims, name);
                    }
                    

                    // Raw chamber intensities are carried over by name from the saved definition,
                    // because each definition looks up its own index for RippingResults.
                    int rippingResultIndex = m_appDefinition.GetDataIndexFromName("RippingResults");
                    int rippingResultIndex1 = appDefinition2.GetDataIndexFromName("RippingResults");
                    m_appDefinition.m_dataObjectList[rippingResultIndex] = appDefinition2.m_dataObjectList[rippingResultIndex1];


                    // Copy QualityScore16s from Processed.bin file
                    //
                    int qualityIndex = appDefinition2.GetDataIndexFromName("CtQualityManual");
                    // Manual quality marks and tag IDs are carried over only when both definitions
                    // define them.
                    int qualityIndex1 = m_appDefinition.GetDataIndexFromName("CtQualityManual");
                    if (qualityIndex >= 0 && qualityIndex1 >= 0)
                    {
                        m_appDefinition.m_dataObjectList[qualityIndex1] = appDefinition2.m_dataObjectList[qualityIndex];
                    }

                    // Copy TagIDs from Processed.bin file
                    //
                    int tagIDsIndex = appDefinition2.GetDataIndexFromName("TagIDs");
                    int tagIdIndex1 = m_appDefinition.GetDataIndexFromName("TagIDs");
                    if (tagIDsIndex >= 0 && tagIdIndex1 >= 0)
                    {
                        m_appDefinition.m_dataObjectList[tagIdIndex1] = appDefinition2.m_dataObjectList[tagIDsIndex];
                    }

                    // For Auto Re-Process, should render a new metadata record 
                    // if there is no metadata exist, we need to update the sample records.
                    if (!Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolSegmentExtractor.PCRProtocolExtractionRequired(ChipRunObject))
                    {
                        // UpdateSampleInfo before the update so that the sample reference assay names are refreshed
                        UpdateSampleInfo();

                        // RawCalculation is rerun, the run is flagged modified so it gets saved,
                        // and the data then counts as processed. When protocol extraction is
                        // required, none of this runs and m_bDataProcessed stays false.
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("RawCalculation");
                        if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                            return err; 

                        //Update the chip run saved after ide update
                        m_chipRun.IsModified = true;
                        m_bDataProcessed = true;
                    }
                    
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Same flow as InitInfo for immuno-matrix runs, but with no conversion check. Probe names
        /// are built only when there is at least one color, ImmunoRawData is carried over, and
        /// ImmunoWarpingCorrection is rerun.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitImmunoAssayInfo()
        {
            ErrorHandle.eAnalysisERROR err;

            err = InitWrapper();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            m_strDAResultsOutputFilename = m_chiprunWrapper.m_strBMLFolder + "ChipRun.Processed.bin";
            if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
            {
                m_strDAResultsOutputFilename = m_chiprunWrapper.m_strDataFolder + "ChipRun.Processed.bin";
            }

            CZenrevioAppDefinition appDefinition2 = null;
            m_appDefinition = new CZenrevioAppDefinition();
            m_bDataProcessed = false;

            Pelmemex.VelnoRia.Common.CXMLParser parser = new Pelmemex.VelnoRia.Common.CXMLParser(
                m_strConfiguratinXMLFile);
            Pelmemex.VelnoRia.Common.CXMLElement enode =
                (Pelmemex.VelnoRia.Common.CXMLElement)parser.RootNodes[0];

            InitAppInfo();
            err = m_appDefinition.Initialize(enode);
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            ErrorHandle.eAnalysisERROR err1 =
                Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(m_strDAResultsOutputFilename, ref appDefinition2);

            // An immuno run may have no probe types and so zero colors, and then the probe name
            // array stays unset.
            if (m_iNumColors > 0)
            {
                m_strProbeTypeNames = new string[m_iNumColors];
                m_strProbeTypeNames[0] = m_strDyeNames[0];
                for (int i = 1; i < m_iNumColors; i++)
                {
                    m_strProbeTypeNames[i] = m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[i]);
                }
            }
            if (err1 == ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                if (m_appDefinition.m_strDyes != null && m_appDefinition.m_strDyes[0].Length < 1 && m_chipRun != null)
                {
                    m_appDefinition.m_strDyes[0] = m_chipRun.PassiveReferenceDye.Name;
                    for (int i = 0; i < m_chipRun.probeTypeArray.Length; i++)
                    {
                        m_appDefinition.m_strDyes[i + 1] = m_chipRun.probeTypeArray[i].ReporterDye.Name;
                    }
                }

                if (m_appDefinition.IsGeneratedBySameFramework(appDefinition2))
                {
                    m_appDefinition = appDefinition2;
                    m_bDataProcessed = true;
                }
                else
                {
                    CreateBackupFileSet(".orig", false, false);

                    m_bDataProcessed = false;

                    int iNumDataObjs = m_appDefinition.m_dataObjectList.Length;
                    for (int i = 0; i < iNumDataObjs; i++)
                    {
                        string dataType = m_appDefinition.m_dataList[i].DataType;
                        string name = m_appDefinition.m_dataList[i].Name;
                        DataAllocations.CreateData(dataType, ref m_appDefinition.m_dataObjectList[i], m_appDefinition.m_alDims, name);
                    }


                    int rippingResultIndex = m_appDefinition.GetDataIndexFromName("ImmunoRawData");
                    int rippingResultIndex1 = appDefinition2.GetDataIndexFromName("ImmunoRawData");
                    m_appDefinition.m_dataObjectList[rippingResultIndex] = appDefinition2.m_dataObjectList[rippingResultIndex1];

                    // Sample info is filled before the warping step is rerun.
                    UpdateImmunoSampleInfo();

                    err = m_appDefinition.UpdateResultsFromAlgorithmName("ImmunoWarpingCorrection");

                    if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                        return err;

                    //Update the chip run saved after ide update
                    m_chipRun.IsModified = true;
                    m_bDataProcessed = true;
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }
        /// <summary>
        /// SNP version of InitInfo. On rebuild it carries over ripping results, tag IDs, shifted
        /// chambers and manual calls, fills SNP sample info, then reruns from MarkShiftedChambers
        /// when that algorithm is configured, or from AutoCrossTalkAndBackgroundCorrection
        /// otherwise.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitSNPInfo()
        {
            ErrorHandle.eAnalysisERROR err;

            err = InitWrapper();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            m_strDAResultsOutputFilename = m_chiprunWrapper.m_strBMLFolder + "ChipRun.Processed.bin";
            if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
            {
                m_strDAResultsOutputFilename = m_chiprunWrapper.m_strDataFolder + "ChipRun.Processed.bin";
            }

            CZenrevioAppDefinition appDefinition2 = null;
            m_appDefinition = new CZenrevioAppDefinition();
            m_bDataProcessed = false;

            Pelmemex.VelnoRia.Common.CXMLParser parser = new Pelmemex.VelnoRia.Common.CXMLParser(
                m_strConfiguratinXMLFile);
            Pelmemex.VelnoRia.Common.CXMLElement enode =
                (Pelmemex.VelnoRia.Common.CXMLElement)parser.RootNodes[0];

            InitAppInfo();
            err = m_appDefinition.Initialize(enode);
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            ErrorHandle.eAnalysisERROR err1 =
                Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(m_strDAResultsOutputFilename, ref appDefinition2);

            m_strProbeTypeNames = new string[m_iNumColors];
            m_strProbeTypeNames[0] = m_strDyeNames[0];
            for (int i = 1; i < m_iNumColors; i++)
            {
                m_strProbeTypeNames[i] = m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[i]);
            }
            if (err1 == ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                if (m_appDefinition.m_strDyes != null && m_appDefinition.m_strDyes[0].Length < 1 && m_chipRun != null)
                {
                    m_appDefinition.m_strDyes[0] = m_chipRun.PassiveReferenceDye.Name;
                    for (int i = 0; i < m_chipRun.probeTypeArray.Length; i++)
                    {
                        m_appDefinition.m_strDyes[i + 1] = m_chipRun.probeTypeArray[i].ReporterDye.Name;
                    }
                }

                if (m_appDefinition.IsGeneratedBySameFramework(appDefinition2))
                {
                    m_appDefinition = appDefinition2;
                    m_bDataProcessed = true;
                }
                else
                {
                    CreateBackupFileSet(".orig", false, false);

                    m_bDataProcessed = false;

                    int iNumDataObjs = m_appDefinition.m_dataObjectList.Length;
                    for (int i = 0; i < iNumDataObjs; i++)
                    {
                        string dataType = m_appDefinition.m_dataList[i].DataType;
                        string name = m_appDefinition.m_dataList[i].Name;
                        DataAllocations.CreateData(dataType, ref m_appDefinition.m_dataObjectList[i], m_appDefinition.m_alDims, name);
                    }


                    int rippingResultIndex = m_appDefinition.GetDataIndexFromName("RippingResults");
                    int rippingResultIndex1 = appDefinition2.GetDataIndexFromName("RippingResults");
                    m_appDefinition.m_dataObjectList[rippingResultIndex] = appDefinition2.m_dataObjectList[rippingResultIndex1];

                    // Copy TagIDs from Processed.bin file
                    //
                    int tagIDsIndex = appDefinition2.GetDataIndexFromName("TagIDs");
                    int tagIdIndex1 = m_appDefinition.GetDataIndexFromName("TagIDs");
                    if (tagIDsIndex >= 0 && tagIdIndex1 >= 0)
                    {
                        m_appDefinition.m_dataObjectList[tagIdIndex1] = appDefinition2.m_dataObjectList[tagIDsIndex];
                    }

                    int shiftChamberIndex = appDefinition2.GetDataIndexFromName("ShiftedChambers");
                    int shiftChamberIndex1 = m_appDefinition.GetDataIndexFromName("ShiftedChambers");
                    if (shiftChamberIndex >= 0 && shiftChamberIndex1 >= 0)
                    {
                        m_appDefinition.m_dataObjectList[shiftChamberIndex1] = appDefinition2.m_dataObjectList[shiftChamberIndex];
                    }

                    // Saved manual calls are kept. Without them, InitializeManualCalls creates a
                    // fresh set before sample info is filled.
                    int snpManualCallIndex = appDefinition2.GetDataIndexFromName("SNPManualCalls");
                    int snpManualCallIndex1 = m_appDefinition.GetDataIndexFromName("SNPManualCalls");
                    if (snpManualCallIndex >= 0 && snpManualCallIndex1 >= 0)
                    {
                        m_appDefinition.m_dataObjectList[snpManualCallIndex1] = appDefinition2.m_dataObjectList[snpManualCallIndex];
                    }
                    else
                    {
                        m_appDefinition.ExcuteAlgorithmByName("InitializeManualCalls");
                    }

                    UpdateSNPSampleInfo();

                    int markShiftedChamberIndex = m_appDefinition.GetAlgoirthmIndexFromName("MarkShiftedChambers");
                    if (markShiftedChamberIndex >= 0)
                    {
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("MarkShiftedChambers");
                    }
                    else
                    {
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("AutoCrossTalkAndBackgroundCorrection");
                    }

                    if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                        return err;

                    //Update the chip run saved after ide update
                    m_chipRun.IsModified = true;
                    m_bDataProcessed = true;
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }




        /// <summary>
        /// DID version of InitInfo. On rebuild it carries over ripping results and manual quality
        /// marks and fills DID sample info. It then reruns RawCalculation when that algorithm is
        /// configured, or RatioOfReferences otherwise; unlike InitInfo, it has no
        /// protocol-extraction condition.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitDIDInfo()
        {
            ErrorHandle.eAnalysisERROR err;
            err = InitWrapper();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            m_strDAResultsOutputFilename = m_chiprunWrapper.m_strBMLFolder + "ChipRun.Processed.bin";
            if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
            {
                m_strDAResultsOutputFilename = m_chiprunWrapper.m_strDataFolder + "ChipRun.Processed.bin";
            }

            CZenrevioAppDefinition appDefinition2 = null;
            m_appDefinition = new CZenrevioAppDefinition();
            m_bDataProcessed = false;

            // for DiD Endpoint analysis, there is a separate config xml file
            Pelmemex.VelnoRia.Common.CXMLParser parser = null;
            // End-point runs parse the end-point XML only when one has been set; every other run
            // uses the main configuration XML.
            if (ChipRunObject != null && ChipRunObject.IsEndPointRun && !string.IsNullOrEmpty(m_strEndPointConfiguratinXMLFile))
            {
                parser = new Pelmemex.VelnoRia.Common.CXMLParser(m_strEndPointConfiguratinXMLFile);
            }
            else
            {
                parser = new Pelmemex.VelnoRia.Common.CXMLParser(m_strConfiguratinXMLFile);
            }

            Pelmemex.VelnoRia.Common.CXMLElement enode =
                (Pelmemex.VelnoRia.Common.CXMLElement)parser.RootNodes[0];

            InitAppInfo();
            err = m_appDefinition.Initialize(enode);
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            ErrorHandle.eAnalysisERROR err1 =
                Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(m_strDAResultsOutputFilename, ref appDefinition2);

            m_strProbeTypeNames = new string[m_iNumColors];
            m_strProbeTypeNames[0] = m_strDyeNames[0];
            for (int i = 1; i < m_iNumColors; i++)
            {
                m_strProbeTypeNames[i] = m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[i]);
            }
            if (err1 == ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                if (m_appDefinition.m_strDyes != null && m_appDefinition.m_strDyes[0].Length < 1 && m_chipRun != null)
                {
                    m_appDefinition.m_strDyes[0] = m_chipRun.PassiveReferenceDye.Name;
                    for (int i = 0; i < m_chipRun.probeTypeArray.Length; i++)
                    {
                        m_appDefinition.m_strDyes[i + 1] = m_chipRun.probeTypeArray[i].ReporterDye.Name;
                    }
                }

                if (m_appDefinition.IsGeneratedBySameFramework(appDefinition2))
                {
                    m_appDefinition = appDefinition2;
                    m_bDataProcessed = true;
                }
                else
                {
                    CreateBackupFileSet(".orig", false, false);

                    m_bDataProcessed = false;

                    int iNumDataObjs = m_appDefinition.m_dataObjectList.Length;
                    for (int i = 0; i < iNumDataObjs; i++)
                    {
                        string dataType = m_appDefinition.m_dataList[i].DataType;
                        string name = m_appDefinition.m_dataList[i].Name;
                        DataAllocations.CreateData(dataType, ref m_appDefinition.m_dataObjectList[i], m_appDefinition.m_alDims, name);
                    }


                    int rippingResultIndex = m_appDefinition.GetDataIndexFromName("RippingResults");
                    int rippingResultIndex1 = appDefinition2.GetDataIndexFromName("RippingResults");
                    m_appDefinition.m_dataObjectList[rippingResultIndex] = appDefinition2.m_dataObjectList[rippingResultIndex1];

                    // Copy QualityScore16s from Processed.bin file
                    //
                    int qualityIndex = appDefinition2.GetDataIndexFromName("CtQualityManual");
                    int qualityIndex1 = m_appDefinition.GetDataIndexFromName("CtQualityManual");
                    if (qualityIndex1 >= 0 && qualityIndex >= 0)
                    {
                        m_appDefinition.m_dataObjectList[qualityIndex1] = appDefinition2.m_dataObjectList[qualityIndex];
                    }

                    UpdateDIDSampleInfo();

                    bool bRawCalDataUpdateAvailable = (m_appDefinition.GetAlgoirthmIndexFromName("RawCalculation") >= 0);
                    if (bRawCalDataUpdateAvailable)
                    {
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("RawCalculation");
                    }
                    else
                    {
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("RatioOfReferences");
                    }
                    
                    if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                        return err;

                    //Update the chip run saved after ide update
                    m_chipRun.IsModified = true;
                    m_bDataProcessed = true;
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }


        /// <summary>
        /// Picks the analysis-specific .bin name by using the melting analysis type's integer value
        /// as the index into four names, or 0 when the run has no melting app data. Returns true
        /// with szConvertionName set only when that file is missing but the legacy
        /// ChipRun.Processed.bin, or another of the four, exists. For type 1 the name is
        /// ChipRun.MD.Processed.bin; if only the legacy file exists, that file is read.
        /// </summary>
        private bool GetProcessBinFileNames(string szFolder, ref string szAnalysisName, ref string szConvertionName)
        {
            string szOldFileName = "ChipRun.Processed.bin";

            string[] szBinFileName = new string[4];
            szBinFileName[0] = @"ChipRun.TM.Processed.bin";
            szBinFileName[1] = @"ChipRun.MD.Processed.bin";
            szBinFileName[2] = @"ChipRun.GD.Processed.bin";
            szBinFileName[3] = @"ChipRun.GP.Processed.bin";

            int analysisType = 0;
            var mdAppData = m_chipRun.ApplicationData as DataModel.MeltingCurveAppData;
            if (mdAppData != null)
            {
                DataModel.MeltingCurveAnalysis ba = mdAppData.GetAnalysisObject();
                analysisType = (int)ba.AnalysisType;
            }

            szAnalysisName = szBinFileName[analysisType];
            szConvertionName = "";

            // When the analysis file exists, or when no candidate exists, false is returned and
            // szConvertionName stays empty.
            if (System.IO.File.Exists(szFolder + szAnalysisName) == false)
            {
                if (System.IO.File.Exists(szFolder + szOldFileName))
                {
                    szConvertionName = szOldFileName;
                    return true;
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                        if (System.IO.File.Exists(szFolder + szBinFileName[i]))
                        {
                            szConvertionName = szBinFileName[i];
                            return true;
                        }
                }
            }
            
            return false;
        }
        /// <summary>
        /// Melting-curve version of InitInfo. The sub analysis type is settled first because it
        /// selects the .bin file name. Results read from another file name are always rebuilt
        /// instead of adopted, and later saves go to the analysis-specific name.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitMCAInfo()
        {
            ErrorHandle.eAnalysisERROR err;
            err = InitWrapper();

            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            err = SetMCASubAnalysisType();
            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            // m_strDAResultsOutputFilename briefly holds the folder only; it is replaced by a full
            // file name below.
            string folder = m_strDAResultsOutputFilename = m_chiprunWrapper.m_strBMLFolder;
            if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
            {
                folder = m_chiprunWrapper.m_strDataFolder;
            }

            string szAnalysisFileName = "", szConvertionFile = "";
            bool bBinNameChanged = GetProcessBinFileNames(folder, ref szAnalysisFileName, ref szConvertionFile);

            if (bBinNameChanged)
                m_strDAResultsOutputFilename = folder + szConvertionFile;
            else
                m_strDAResultsOutputFilename = folder + szAnalysisFileName;

            CZenrevioAppDefinition appDefinition2 = null;
            m_appDefinition = new CZenrevioAppDefinition();
            m_bDataProcessed = false;

            Pelmemex.VelnoRia.Common.CXMLParser parser = new Pelmemex.VelnoRia.Common.CXMLParser(
                m_strConfiguratinXMLFile);
            Pelmemex.VelnoRia.Common.CXMLElement enode =
                (Pelmemex.VelnoRia.Common.CXMLElement)parser.RootNodes[0];

            InitAppInfo();
            err = m_appDefinition.Initialize(enode);

            if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                return err;

            ErrorHandle.eAnalysisERROR err1 =
                Pelmemex.VelnoRia.DataModel.AnalysisDataType.ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(m_strDAResultsOutputFilename, ref appDefinition2);


            m_strProbeTypeNames = new string[m_iNumColors];
            m_strProbeTypeNames[0] = m_strDyeNames[0];
            for (int i = 1; i < m_iNumColors; i++)
            {
                m_strProbeTypeNames[i] = m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[i]);
            }
            if (err1 == ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                // The output name is switched only after the read, so the converted file is the
                // source and the analysis-specific file is the target of SaveProcessedData.
                if (bBinNameChanged)
                {
                    CreateBackupFileSet(".orig", false, false);
                    m_strDAResultsOutputFilename = folder + szAnalysisFileName;
                }

                if (m_appDefinition.m_strDyes != null && m_appDefinition.m_strDyes[0].Length < 1 && m_chipRun != null)
                {
                    m_appDefinition.m_strDyes[0] = m_chipRun.PassiveReferenceDye.Name;
                    for (int i = 0; i < m_chipRun.probeTypeArray.Length; i++)
                    {
                        m_appDefinition.m_strDyes[i + 1] = m_chipRun.probeTypeArray[i].ReporterDye.Name;
                    }
                }

                if (m_appDefinition.IsGeneratedBySameFramework(appDefinition2) && !bBinNameChanged)
                {
                    m_appDefinition = appDefinition2;
                    m_bDataProcessed = true;
                }
                else
                {
                    CreateBackupFileSet(".orig", false, false);
                    m_bDataProcessed = false;

                    int iNumDataObjs = m_appDefinition.m_dataObjectList.Length;
                    for (int i = 0; i < iNumDataObjs; i++)
                    {
                        string dataType = m_appDefinition.m_dataList[i].DataType;
                        string name = m_appDefinition.m_dataList[i].Name;
                        DataAllocations.CreateData(dataType, ref m_appDefinition.m_dataObjectList[i], m_appDefinition.m_alDims, name);
                    }
                    int rippingResultIndex = m_appDefinition.GetDataIndexFromName("RippingResults");
                    int rippingResultIndex1 = appDefinition2.GetDataIndexFromName("RippingResults");
                    m_appDefinition.m_dataObjectList[rippingResultIndex] = appDefinition2.m_dataObjectList[rippingResultIndex1];

                    //
                    // copy "ManualClusteringCalls" if NOT processed from Converted.BIN
                    //
                    int clusteringIndex = appDefinition2.GetDataIndexFromName("ManualClusteringCalls");
                    int clusteringIndex1 = m_appDefinition.GetDataIndexFromName("ManualClusteringCalls");
                    // Manual clustering calls are carried over only from an analysis-specific
                    // file. After a conversion, or when either side lacks them, they are created
                    // again by the configured algorithm.
                    if (clusteringIndex >= 0 && clusteringIndex1 >= 0 && !bBinNameChanged)
                    {
                        m_appDefinition.m_dataObjectList[clusteringIndex1] = appDefinition2.m_dataObjectList[clusteringIndex];
                    }
                    else
                    {
                        m_appDefinition.ExcuteAlgorithmByName("InitialiseMCAManualGenotypingCalls");
                    }

                    // As in InitInfo, the RawCalculation rerun happens only when MCA protocol
                    // extraction is not required.
                    if (!Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolSegmentExtractor.MCAProtocolExtractionRequired(ChipRunObject))
                    {
                        UpdateSampleInfo();
                        err = m_appDefinition.UpdateResultsFromAlgorithmName("RawCalculation");
                        if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                            return err;

                        //Update the chip run saved after ide update
                        m_chipRun.IsModified = true;
                        m_bDataProcessed = true;
                    }
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Creates the native wrapper and loads geometry and file lists into it when a data file
        /// name is given. It then creates a new shared ChamberFinder.chamberFinder and copies the
        /// counts, the run, the dye names and this framework into it.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitWrapper()
        {
            ErrorHandle.eAnalysisERROR err;

            if (m_strDataFile.Length > 0)
            {
                m_chiprunWrapper = new Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp.ChipRunWrapper();

                err = InitFileNamesForWrapper();
                if (err != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                    return err; 
            }
                                   
            // Copies the processed flag as it stands; the Init*Info methods reset m_bDataProcessed
            // only after this call.
            m_chiprunWrapper.m_bAllProcessed = m_bDataProcessed;

            // The static field is shared by every instance, so opening a run replaces the finder
            // of any run opened before.
            ChamberFinder.chamberFinder = new ChamberFinder();

            ChamberFinder.chamberFinder.m_chiprunWrapper = m_chiprunWrapper;
            ChamberFinder.chamberFinder.myGridFinder = new Pelmemex.VelnoRia.Common.ImagingProcessing.GridFinderManagedLayer();
            ChamberFinder.chamberFinder.m_iNumColors = m_chiprunWrapper.m_iNumColors;
            ChamberFinder.chamberFinder.m_iNumShoots = m_chiprunWrapper.m_iNumShoots;
            ChamberFinder.chamberFinder.m_iNumXWells = m_chiprunWrapper.m_iNumXWells;
            ChamberFinder.chamberFinder.m_iNumYWells = m_chiprunWrapper.m_iNumYWells;
            ChamberFinder.chamberFinder.m_iNumXBlocks = m_chiprunWrapper.m_iNumXBlocks;
            ChamberFinder.chamberFinder.m_iNumYBlocks = m_chiprunWrapper.m_iNumYBlocks;
            ChamberFinder.chamberFinder.m_chipRun = m_chipRun;
            ChamberFinder.chamberFinder.m_strDyeNames = m_strDyeNames;
            ChamberFinder.chamberFinder.m_fw = this;

            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Raised by SetMCASubAnalysisType so the UI can pick the melting sub analysis type, which
        /// the handler returns in SubAnalysisType.
        /// </summary>
        public event ModuleManagement.SubAnalysisTypeEventHandler RequestSubAnalysisType;
        /// <summary>
        /// Acts only when the run has no MeltingCurveAppData: it attaches a new one and fills its
        /// type. Runs with more than one block or probe type get TmAnalysis without asking.
        /// Otherwise RequestSubAnalysisType is raised without a null check, so a handler must be
        /// attached; an undefined value or None returns ALGO_USER_CANCELLED, and None also sets
        /// FileOpenError.
        /// </summary>
        private ErrorHandle.eAnalysisERROR SetMCASubAnalysisType()
        {
            var mdAppData = m_chipRun.ApplicationData as DataModel.MeltingCurveAppData;
            if (mdAppData == null)
            {
                mdAppData = new DataModel.MeltingCurveAppData();
                m_chipRun.ApplicationData = mdAppData;

                // Read from the newly created object, and -1 when its type is None.
                int originalMcaType = -1;
                if (mdAppData.AnalysisType != DataModel.MeltingCurveAnalysisType.None)
                {
                    originalMcaType = (int) mdAppData.AnalysisType;
                }

                // if this MeltingCurveContainer is not associated with a MeltingCurveAppData
                // then it probably came from a pre ACD 4 release, we need to know the sub analysis type
                // and associate it with the Meltingappdata
                // to do this, we need to ask user

                //Bypass user input from GetSubAnalysisType() if < 1xN, i.e. multiple dyes or blocks.

                // this feature was introduced in system release 4.1, in which
                // IDE users assigns Md, GD, GE analysis type by dialog
                // Release 5.0 assigns GD in place of GE, instead

                bool bMultiDyeOrMultiBlock = (m_chipRun.GetBlockCount() > 1 || m_chipRun.probeTypeArray.Length > 1);
                if (bMultiDyeOrMultiBlock)
                {
                    mdAppData.AnalysisType = DataModel.MeltingCurveAnalysisType.TmAnalysis;
                }
                else
                {
                    
                    ModuleManagement.SubAnalysisTypeEventArgs e = new ModuleManagement.SubAnalysisTypeEventArgs(originalMcaType, bMultiDyeOrMultiBlock);
                    RequestSubAnalysisType(this, e);       // notify outside

                    int meltingAnalysisSubtype = e.SubAnalysisType;

                    if (!Enum.IsDefined(typeof(DataModel.MeltingCurveAnalysisType), meltingAnalysisSubtype))
                    {
                        //Application is aborted because MCA type has not been defined by the customer.
                        return ErrorHandle.eAnalysisERROR.ALGO_USER_CANCELLED;
                    }
                    DataModel.MeltingCurveAnalysisType ValTmp = (DataModel.MeltingCurveAnalysisType)meltingAnalysisSubtype;

                    if (ValTmp == DataModel.MeltingCurveAnalysisType.None)
                    {
                        FileOpenError = "Open chip run canceled.\nYou have canceled the analysis type selection dialog.";
                        return ErrorHandle.eAnalysisERROR.ALGO_USER_CANCELLED;
                    }
                    mdAppData.AnalysisType = ValTmp;
                }
            }

            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }
        private ErrorHandle.eAnalysisERROR InitFileNamesForWrapper()
        {
            ErrorHandle.eAnalysisERROR retCode;

            if (isSecondaryAnalysis)
            {
                retCode = LoadChipRunWrapperFromBmlFile();
            }
            if (m_chipRun == null)
            {
                retCode = LoadChipRunWrapperFromBmlFile();
            }
            else
            {
                retCode = LoadChipRunWrapperFromChipRun();
            }

            if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                return retCode; 
            }
            // Copied after loading, so the wrapper holds the same counts as this object and as
            // InitAppInfo.
            m_chiprunWrapper.m_iNumShoots = m_iNumShoots;
            m_chiprunWrapper.m_iNumColors = m_iNumColors;
            m_chiprunWrapper.m_iNumXWells = m_iNumXWells;
            m_chiprunWrapper.m_iNumYWells = m_iNumYWells;
            m_chiprunWrapper.m_iNumXBlocks = m_iNumXBlocks;
            m_chiprunWrapper.m_iNumYBlocks = m_iNumYBlocks;
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Geometry comes first because InitChipRunWrapper_fromBMLFile sizes its target lists and
        /// dye names from m_iNumColors. Then the run's DataPath is pointed at the data folder.
        /// </summary>
        private ErrorHandle.eAnalysisERROR LoadChipRunWrapperFromChipRun()
        {
            ErrorHandle.eAnalysisERROR retCode = InitPreRequisite_FromChipRun();
            if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                return retCode;
            }

            retCode = InitChipRunWrapper_fromBMLFile();
            if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
            {
                return retCode;
            }
            m_chipRun.DataPath = m_chiprunWrapper.m_strDataFolder;
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Static switch shared by all instances. When true, a composite genotyping run is refused
        /// unless ChipRun.Processed.bin exists in its folder.
        /// </summary>
        public static bool CheckForProcessedBinFileForMultipleChipRun
        {
            get { return m_bCheckForProcessedBinFileForMultipleChipRun; }
            set { m_bCheckForProcessedBinFileForMultipleChipRun = value; }
        }
        private static bool m_bCheckForProcessedBinFileForMultipleChipRun = true;

        /// <summary>
        /// Gets the chip run, either the existing one for a secondary analysis or the one read from
        /// the BML file through the ChipRunControl singleton. It checks the run's application type
        /// and composite state, then fills geometry and image lists either from a .txt log or from
        /// the run.
        /// </summary>
        private ErrorHandle.eAnalysisERROR LoadChipRunWrapperFromBmlFile()
        {
            DataModel.ChipRun cprun = null;
            string bmlfile = m_strDataFile;

            bool bTextFilePresent = false;

            ErrorHandle.eAnalysisERROR retCode = ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
            if (isSecondaryAnalysis && m_chipRun != null)
            {
                cprun = m_chipRun;
            }
            else
            {
                // For a .txt data file, the BML is ChipRun.bml in the folder of the configuration
                // XML, and that folder becomes the BML folder.
                if (m_strDataFile.Substring(m_strDataFile.Length - 3, 3) == "txt")
                {
                    int index = m_strConfiguratinXMLFile.LastIndexOf('\\');
                    string path = m_strConfiguratinXMLFile.Substring(0, index);
                    m_chiprunWrapper.m_strBMLFolder = path;
                    bmlfile = path + @"\ChipRun.bml";
                    bTextFilePresent = true;
                }
                DataModel.ChipRunControl crc = DataModel.ChipRunControl.GetSingleton();
                bool retreivalReturned = crc.LoadSerialization(bmlfile);
                if (false == retreivalReturned)
                {
                    return ErrorHandle.eAnalysisERROR.ALGO_CHIPRUN_NOT_LOADED;
                }
                cprun = crc.GetCurrentChipRun();
            }


            m_bApplicationTypeConverted = false;

            if (cprun.ApplicationType != ApplicationType)
            {
                bool applyConversion = false;
                if (Pelmemex.VelnoRia.Common.RegistryAccess.IsValueTrue(Pelmemex.VelnoRia.Common.RegistryAccess.SpecialFileProcess)
                    && ApplicationType == DataModel.VelnoRiaApplications.SNP &&
                    cprun.ApplicationType == DataModel.VelnoRiaApplications.SNP
                    && cprun.iNumOfImageData >= 90)
                {
                    if (IsChipRunProcessed(bmlfile))
                    {
                        cprun.IsReadOnly = true;
                        cprun.ApplicationType = DataModel.VelnoRiaApplications.SNP;
                        cprun.ConvertSNPToGeneExpression();
                        m_bApplicationTypeConverted = true;
                        m_szApplicationTypeConvertedMsg = "The selected real-time Genotyping Chip Run is opened for viewing only.";
                        applyConversion = true;
                    }
                    else
                    {
                        FileOpenError = "To view the analysis results of a real-time Genotyping Chip Run, you will have to process it in the Genotyping Analysis software first.";
                        return ErrorHandle.eAnalysisERROR.ALGO_CHIPRUN_NOT_LOADED;
                    }
                }

                // Without a conversion, a type mismatch fails the open, and FileOpenError names
                // the application the run was acquired for.
                if (!applyConversion)
                {
                    FileOpenError = "Could not open the selected chip run, which was acquired for " + cprun.ApplicationType.ToString() + " application.";
                    return ErrorHandle.eAnalysisERROR.ALGO_CHIPRUN_NOT_LOADED;
                }
            }

            // Checked on every load path, including a reused secondary-analysis run.
            if (CheckForProcessedBinFileForMultipleChipRun)
            {
                if (IsInvalidValidCompositeChipRun(bmlfile, cprun))
                {
                    FileOpenError = "Invalid composite chip run file.  Missing ChipRun.Processed.bin file in the same directory.";
                    return ErrorHandle.eAnalysisERROR.ALGO_CHIPRUN_NOT_LOADED;
                }
            }

            cprun.Filename = bmlfile;		     
            m_chipRun = cprun;

            // Poisson statistics are sized from one block's chamber count; 12 by 10 chambers per
            // block gives 120.
            if (m_chipRun != null && m_chipRun.chipDefinition != null)
            {
                int iTotalChamberNum = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                m_poissonStatistics = new PoissonStatistics(iTotalChamberNum);
            }

            // Text-log path: file names and counts come from the log, references and targets get
            // ".tif" appended per shoot, and a ChipRun.BML is written into the data folder from
            // those images.
            if (bTextFilePresent)
            {
                if (!m_chiprunWrapper.LoadFileNamesFromLogFile(m_strDataFile)) 
                    return ErrorHandle.eAnalysisERROR.ALGO_FILE_READ_ERROR;

                retCode = InitPreRequisite_FromLogFile();
                if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                {
                    return retCode;
                }
                int index = m_strDataFile.LastIndexOf('\\');
                m_chiprunWrapper.m_strDataFolder = m_strDataFile.Substring(0, index);
                m_chiprunWrapper.m_strDataFolder += @"\";

                m_iNumColors = m_chiprunWrapper.m_iNumColors;
                m_iNumShoots = m_chiprunWrapper.m_iNumShoots;
                m_iNumXBlocks = m_chiprunWrapper.m_iNumXBlocks;
                m_iNumYBlocks = m_chiprunWrapper.m_iNumYBlocks;
                for (int j = 0; j < m_iNumShoots; j++)
                {
                    m_chiprunWrapper.m_strReferences[j] = (string)m_chiprunWrapper.m_strReferences[j] + ".tif";
                    for (int i = 0; i < m_iNumColors - 1; i++)
                    {
                        m_chiprunWrapper.m_strTargets[i][j] = (string)m_chiprunWrapper.m_strTargets[i][j] + ".tif";
                    }
                }
                m_strDyeNames = new string[m_iNumColors];
                // The log lists the reference dye last. It is moved to index 0 and the others
                // shift up, so [A, B, R] becomes [R, A, B], and the names are then cut to three
                // characters.
                m_strDyeNames[0] = (string)m_chiprunWrapper.m_strDyeNames[m_iNumColors - 1];
                for (int i = 1; i < m_iNumColors; i++)
                {
                    m_strDyeNames[i] = (string)m_chiprunWrapper.m_strDyeNames[i - 1];
                }
                for (int i = 0; i < m_iNumColors; i++)
                {
                    if (m_strDyeNames[i].Length > 3)
                    {
                        m_strDyeNames[i] = m_strDyeNames[i].Substring(0, 3);
                    }
                }
                // This replaces m_chipRun with the run built from the images, so the DataPath set
                // below lands on the new run.
                SaveChipRunBMLFile(m_chiprunWrapper.m_strDataFolder + "ChipRun.BML");
            }
            else
            {
                retCode = InitPreRequisite_FromChipRun();
                if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                {
                    return retCode; 
                }

                retCode = InitChipRunWrapper_fromBMLFile();
                if (retCode != ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR)
                {
                    return retCode; 
                }
            }

            m_chipRun.DataPath = m_chiprunWrapper.m_strDataFolder;
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// True only for a genotyping run with a CompositeChipRun whose BML folder lacks a file
        /// named exactly ChipRun.Processed.bin; non-composite runs and other app data give false.
        /// </summary>
        private bool IsInvalidValidCompositeChipRun(string blmFile, Pelmemex.VelnoRia.DataModel.ChipRun chipRun)
        {
            bool bInvalid = false;


            bool bIsComposite = false;
            Pelmemex.VelnoRia.DataModel.GenoTypeAppData appData = null;


            if (chipRun != null)
            {
                appData = chipRun.ApplicationData as Pelmemex.VelnoRia.DataModel.GenoTypeAppData;
            }

            if (appData != null)
            {
                bIsComposite = (appData.CompositeChipRun != null ? true : false); 
            }

            if (!bIsComposite)
            {
               return bInvalid;
            }

            bool bFoundProcessedBin = false;

            string folder = System.IO.Path.GetDirectoryName(blmFile);
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(folder);

            if (dir != null)
            {
                System.IO.FileInfo[] listOfFile = dir.GetFiles();
                if (listOfFile != null)
                {
                    foreach (System.IO.FileInfo file in listOfFile)
                    {
                        //look for "ChipRun.Processed.bin";
                        if (file.Name == "ChipRun.Processed.bin")
                        {
                            //found Process Bin File
                            bFoundProcessedBin = true;
                            break;
                        }
                    }
                }
                if (!bFoundProcessedBin)
                {
                    bInvalid = true;
                }
            }

            return bInvalid;
        }

        /// <summary>
        /// Copies dye names, chamber size in pixels and counts into the new app definition.
        /// m_alDims is in the order X wells, Y wells, shoots, colors, X blocks, Y blocks, and the
        /// rebuild loops of the Init*Info methods pass this list to DataAllocations.CreateData.
        /// Callers ignore the return value.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitAppInfo()
        {
            m_appDefinition.m_strDyes = new string[m_iNumColors];
            for (int i = 0; i < m_iNumColors; i++)
            {
                m_appDefinition.m_strDyes[i] = m_strDyeNames[i];

            }
            m_appDefinition.m_szChamber.Width = m_iWellDimX;
            m_appDefinition.m_szChamber.Height = m_iWellDimY;

            m_appDefinition.m_alDims = new System.Collections.ArrayList();
            m_appDefinition.m_alDims.Add(m_iNumXWells);
            m_appDefinition.m_alDims.Add(m_iNumYWells);
            m_appDefinition.m_alDims.Add(m_iNumShoots);
            m_appDefinition.m_alDims.Add(m_iNumColors);
            m_appDefinition.m_alDims.Add(m_iNumXBlocks);
            m_appDefinition.m_alDims.Add(m_iNumYBlocks);


            m_appDefinition.m_iNumShoots = m_iNumShoots;
            m_appDefinition.m_iNumColors = m_iNumColors;
            m_appDefinition.m_iNumXWells = m_iNumXWells;
            m_appDefinition.m_iNumYWells = m_iNumYWells;
            m_appDefinition.m_iNumXBlocks = m_iNumXBlocks;
            m_appDefinition.m_iNumYBlocks = m_iNumYBlocks;

            System.Reflection.Assembly thisExe;
            // GetEntryAssembly can return null in some hosts, so the executing assembly's version
            // is used then.
            thisExe = System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly();
            System.Version sysver = thisExe.GetName().Version;

            string verInfo, buildInfo;
            Pelmemex.VelnoRia.Common.Utilities.GetVersionAndBuild(System.Windows.Forms.Application.ProductVersion, sysver, out verInfo, out buildInfo);
            m_appDefinition.m_strSoftwareBuildVersion = buildInfo;
            m_appDefinition.m_strSoftwareVersion = verInfo;


            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Fills the geometry counts from the chip definition and builds the positional list for
        /// InitDAPrerequisite: four zeros, total X and Y wells, shoots minus one, well width and
        /// height in pixels, four zeros, background box width in pixels, a zero, then X and Y block
        /// counts. Single runs with detectable chambers append a marker, a count and per-position
        /// indexes. InitPreRequisite_FromLogFile builds the same first 17 entries.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitPreRequisite_FromChipRun()
        {
            System.Collections.ArrayList prerequisites = new System.Collections.ArrayList();
			int val = 0;

			prerequisites.Add(val);
			prerequisites.Add(val);
			prerequisites.Add(val);
			prerequisites.Add(val);

            bool bRotated = m_chipRun.IsCameraRotated90or270Degrees();
            Pelmemex.VelnoRia.DataModel.ChipDefinition.ChamberInfo chamberInfo = m_chipRun.chipDefinition.CamberInformation;
            // A 90/270 degree camera swaps X and Y for both chamber and block counts, so all
            // counts are in image orientation.
            if (bRotated)
            {
                m_iNumXWells = chamberInfo.NumOfChambersPerBlock.Y;
                m_iNumYWells = chamberInfo.NumOfChambersPerBlock.X;
                m_iNumXBlocks = chamberInfo.NumOfBlocks.Y;
                m_iNumYBlocks = chamberInfo.NumOfBlocks.X;
            }
            else
            {
                m_iNumXWells = chamberInfo.NumOfChambersPerBlock.X;
                m_iNumYWells = chamberInfo.NumOfChambersPerBlock.Y;
                m_iNumXBlocks = chamberInfo.NumOfBlocks.X;
                m_iNumYBlocks = chamberInfo.NumOfBlocks.Y;
            }

            // Turns per-block counts into chip totals; 12 chambers per block over 4 blocks gives
            // 48.
            m_iNumXWells *= m_iNumXBlocks;
            m_iNumYWells *= m_iNumYBlocks;

			prerequisites.Add(m_iNumXWells);
			prerequisites.Add(m_iNumYWells);
			// Colors are one passive reference plus one per probe type, and shoots are images
			// divided by colors: 3 probe types and 160 images give 4 colors, 40 shoots and 39 in
			// the list.
			m_iNumColors = 1 ;
			int counter = 1;

            int tempValue;
            if (ApplicationType != Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix)
            {
                foreach (Pelmemex.VelnoRia.DataModel.ProbeType probeType in m_chipRun.probeTypeArray)
                {
                    counter++;
                }
                m_iNumColors = counter;
                m_iNumShoots = m_chipRun.iNumOfImageData / counter;

                prerequisites.Add(m_iNumShoots - 1);
            }
            else if (ApplicationType == Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix)
            {
                // An immuno run without probe types gets zero colors and zero shoots, and 0 is
                // listed instead of shoots minus one.
                if (m_chipRun.probeTypeArray == null || m_chipRun.probeTypeArray.Length <= 0)
                {
                    counter = 0;
                    m_iNumColors = counter;
                    m_iNumShoots = counter;

                    prerequisites.Add(m_iNumShoots);
                }
                else
                {
                    foreach (Pelmemex.VelnoRia.DataModel.ProbeType probeType in m_chipRun.probeTypeArray)
                    {
                        counter++;
                    }
                    m_iNumColors = counter;
                    m_iNumShoots = m_chipRun.iNumOfImageData / counter;

                    prerequisites.Add(m_iNumShoots - 1);
                }

            }

            if (m_chipRun.CCDCamera != null)
            {
                // Chamber size divided by pixel resolution, plus the outer border on both sides,
                // rounded by adding 0.5 before truncation: 150 / 10 + 2 x 2 + 0.5 = 19.5, stored
                // as 19.
                m_iWellDimX = (int)(m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX /
                    m_chipRun.CCDCamera.PixelResolution.X + 2 *
                    m_chipRun.chipDefinition.AnalysisSettings.dChamberlOuterBorderInPixel + .5);

                m_iWellDimY = (int)(m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY /
                    m_chipRun.CCDCamera.PixelResolution.Y + 2 *
                    m_chipRun.chipDefinition.AnalysisSettings.dChamberlOuterBorderInPixel + .5);
                // Swapped for a rotated camera so the width stays along image X.
                if (bRotated)
                {
                    tempValue = m_iWellDimX;
                    m_iWellDimX = m_iWellDimY;
                    m_iWellDimY = tempValue;
                }
            }
            else
            {
                // Without camera data each well counts as one pixel, and the background box below
                // is also one pixel.
                m_iWellDimX = m_iWellDimY = 1;
            }

            prerequisites.Add(m_iWellDimX);
            prerequisites.Add(m_iWellDimY);

			val = 0;
			prerequisites.Add(val);
			prerequisites.Add(val);
			prerequisites.Add(val);
			prerequisites.Add(val);
            int backgroundPixelNum = 1;
            if (m_chipRun.CCDCamera != null)
            {
                // Truncated without rounding, unlike the well size.
                backgroundPixelNum = (int)(m_chipRun.chipDefinition.AnalysisSettings.dBackgroundBoxSizeX /
                m_chipRun.CCDCamera.PixelResolution.X);
            }
            else
            {
                backgroundPixelNum = 1;
            }
            prerequisites.Add(backgroundPixelNum);
			prerequisites.Add(val);
			prerequisites.Add(m_iNumXBlocks);
			prerequisites.Add(m_iNumYBlocks);

            // FDI HCDA special well

            if (m_chipRun.CCDCamera != null && !m_chipRun.IsCombinedChipRun())
            {
                // Only one detectable-chamber tail is added, and the X one wins when both counts
                // are set.
                if (m_chipRun.chipDefinition.CamberInformation.NumOfXDetectableChambersPerBlock != 0)
                {
                    // One of two fixed marker values goes before the count; which one depends on
                    // rotation, and the Y branch uses them the other way round.
                    if (bRotated)
                        prerequisites.Add((uint)0xfffffffe);
                    else
                        prerequisites.Add((uint)0xfffffffd);

                    prerequisites.Add(m_chipRun.chipDefinition.CamberInformation.NumOfXDetectableChambersPerBlock);

                    // Reads NumOfChambersPerBlock.X times NumOfBlocks.X positions, rotating each
                    // as a column index with a row extent of 1.
                    int wblocks = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X;
                    for (int i = 0; i < wblocks; i++)
                    {
                        int ii = 0;
                        int blockX = 0;
                        int blockY = 0;
                        int flipX = 0;
                        int flipY = 0;
                        int index = m_chipRun.chipDefinition.CamberInformation.PositionsOfXChambersPerBlock[i];
                        Pelmemex.VelnoRia.Common.Utilities.RotateCoordinateIndex(index, 0, m_chipRun.chipDefinition.CamberInformation.NumOfXDetectableChambersPerBlock, 1, m_chipRun.CCDCamera.ImageRotationRelatedToChipDefinition, ref blockX, ref blockY, ref flipX, ref flipY);
                        
                        // Depending on the flip reported by the rotation helper, the X or the Y
                        // result of the rotated index is sent: X while the rotated Y extent stays 1.
                        if (flipY == 1)
                            ii = blockX;
                        else
                            ii = blockY;
                        prerequisites.Add(ii);
                    }
                }
                else if (m_chipRun.chipDefinition.CamberInformation.NumOfYDetectableChambersPerBlock != 0)
                {
                    if (bRotated)
                        prerequisites.Add((uint)0xfffffffd);
                    else
                        prerequisites.Add((uint)0xfffffffe);

                    prerequisites.Add(m_chipRun.chipDefinition.CamberInformation.NumOfYDetectableChambersPerBlock);
                    for (int i = 0; i < m_chipRun.chipDefinition.CamberInformation.PositionsOfYChambersPerBlock.Length; i++)
                    {
                        int ii = 0;
                        int blockX = 0;
                        int blockY = 0;
                        int flipX = 0;
                        int flipY = 0;
                        int index = m_chipRun.chipDefinition.CamberInformation.PositionsOfYChambersPerBlock[i];
                        // Mirrors the X branch with a row index and a column extent of 1 over
                        // every entry of PositionsOfYChambersPerBlock, keeping blockY when flipX
                        // is 1 and blockX otherwise.
                        Pelmemex.VelnoRia.Common.Utilities.RotateCoordinateIndex(0, index, 1, m_chipRun.chipDefinition.CamberInformation.NumOfYDetectableChambersPerBlock, m_chipRun.CCDCamera.ImageRotationRelatedToChipDefinition, ref blockX, ref blockY, ref flipX, ref flipY);

                        if (flipX == 1)
                            ii = blockY;
                        else
                            ii = blockX;
                        prerequisites.Add(ii);

                    }

                }
                
            }
			// The wrapper receives the list as built, and the meaning of each entry comes from its
			// position.
			m_chiprunWrapper.InitDAPrerequisite(prerequisites);
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Log-file counterpart of InitPreRequisite_FromChipRun. Wells and blocks come from the
        /// chip definition, colors and shoots from the wrapper's log data, and no
        /// detectable-chamber tail is added. CCDCamera is read without a fallback, so the run needs
        /// camera data.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitPreRequisite_FromLogFile()
        {
            System.Collections.ArrayList prerequisites = new System.Collections.ArrayList();
            int val = 0;

            prerequisites.Add(val);
            prerequisites.Add(val);
            prerequisites.Add(val);
            prerequisites.Add(val);

            m_iNumXWells = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            m_iNumYWells = m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                int t = m_iNumXWells;
                m_iNumXWells = m_iNumYWells;
                m_iNumYWells = t;
            }

            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                m_iNumXBlocks = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y;
                m_iNumYBlocks = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X;
            }
            else
            {
                m_iNumXBlocks = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X;
                m_iNumYBlocks = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y;
            }

            m_iNumXWells *= m_iNumXBlocks;
            m_iNumYWells *= m_iNumYBlocks;

            prerequisites.Add(m_iNumXWells);
            prerequisites.Add(m_iNumYWells);
            m_iNumColors = m_chiprunWrapper.m_iNumColors;
            m_iNumShoots = m_chiprunWrapper.m_iNumShoots;

            prerequisites.Add(m_iNumShoots - 1);

            m_iWellDimX = (int)(m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX /
                m_chipRun.CCDCamera.PixelResolution.X + 2 *
                m_chipRun.chipDefinition.AnalysisSettings.dChamberlOuterBorderInPixel + .5);

            m_iWellDimY = (int)(m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY /
                m_chipRun.CCDCamera.PixelResolution.Y + 2 *
                m_chipRun.chipDefinition.AnalysisSettings.dChamberlOuterBorderInPixel + .5);
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                int t = m_iWellDimX;
                m_iWellDimX = m_iWellDimY;
                m_iWellDimY = t;
            }

            prerequisites.Add(m_iWellDimX);
            prerequisites.Add(m_iWellDimY);

            val = 0;
            prerequisites.Add(val);
            prerequisites.Add(val);
            prerequisites.Add(val);
            prerequisites.Add(val);
            int backgroundPixelNum =
                (int)(m_chipRun.chipDefinition.AnalysisSettings.dBackgroundBoxSizeX /
                m_chipRun.CCDCamera.PixelResolution.X);
            prerequisites.Add(backgroundPixelNum);
            prerequisites.Add(val);
            prerequisites.Add(m_iNumXBlocks);
            prerequisites.Add(m_iNumYBlocks);

            m_chiprunWrapper.InitDAPrerequisite(prerequisites);
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Derives the BML folder from the data file path, with a trailing separator, and uses its
        /// Data subfolder for images when that exists. It then builds dye names and sorts each
        /// image with DataIndex &gt;= 0 into the reference list or a target list by dye name.
        /// Position in a list follows image order and serves as the shoot index.
        /// </summary>
        private ErrorHandle.eAnalysisERROR InitChipRunWrapper_fromBMLFile()
        {
            int index = m_strDataFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            m_chiprunWrapper.m_strBMLFolder = m_strDataFile.Substring(0, index);
            m_chiprunWrapper.m_strBMLFolder += System.IO.Path.DirectorySeparatorChar;

            m_chiprunWrapper.m_strDataFolder = m_chiprunWrapper.m_strBMLFolder + "Data" + System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(m_chiprunWrapper.m_strDataFolder))
            {
                m_chiprunWrapper.m_strDataFolder = m_chiprunWrapper.m_strBMLFolder;
            }

            m_chiprunWrapper.m_strReferences = new System.Collections.ArrayList();
            if (ApplicationType != Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix)
            {
                // One target list per non-reference color, so 4 colors give 3 lists.
                m_chiprunWrapper.m_strTargets = new System.Collections.ArrayList[m_iNumColors - 1];
                for (int i = 0; i < m_iNumColors - 1; i++)
                {
                    m_chiprunWrapper.m_strTargets[i] = new System.Collections.ArrayList();
                }
            }
            else if (ApplicationType == Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix && m_iNumColors > 0)
            {
                m_chiprunWrapper.m_strTargets = new System.Collections.ArrayList[m_iNumColors - 1];
                for (int i = 0; i < m_iNumColors - 1; i++)
                {
                    m_chiprunWrapper.m_strTargets[i] = new System.Collections.ArrayList();
                }
            }

            // Checked after the lists are created, so without a run the wrapper keeps empty lists.
            Pelmemex.VelnoRia.DataModel.ChipRun cprun = m_chipRun;
            if (cprun == null)
            {
                return ErrorHandle.eAnalysisERROR.ALGO_INITIAL_ERROR;
            }

            if (ApplicationType != Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix)
            {
                m_strDyeNames = new string[m_iNumColors];
                m_strDyeNames[0] = m_chipRun.PassiveReferenceDye.Name;
                int k = 1;
                foreach (Pelmemex.VelnoRia.DataModel.ProbeType probeType in m_chipRun.probeTypeArray)
                {
                    m_strDyeNames[k] = probeType.ReporterDye.Name;
                    k++;
                }
            }
            else if (ApplicationType == Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.ImmunoMatrix)
            {
                // With zero colors no dye name array is made, and the loop below runs only when
                // probe types exist.
                if (m_iNumColors != 0)
                {
                    m_strDyeNames = new string[m_iNumColors];
                    m_strDyeNames[0] = m_chipRun.PassiveReferenceDye.Name;
                }

                int k = 1;
                if (m_chipRun.probeTypeArray != null && m_chipRun.probeTypeArray.Length > 0)
                {
                    foreach (Pelmemex.VelnoRia.DataModel.ProbeType probeType in m_chipRun.probeTypeArray)
                    {
                        m_strDyeNames[k] = probeType.ReporterDye.Name;
                        k++;
                    }
                }
            }
            Pelmemex.VelnoRia.DataModel.Images.BMImage bmimage;

            string str;
            if (cprun.ImageDataArrayList != null)
            {
                for (int i = 0; i < cprun.ImageDataArrayList.Count; i++)
                {
                    bmimage = (Pelmemex.VelnoRia.DataModel.Images.BMImage)cprun.ImageDataArrayList[i];

                    if (bmimage.DataIndex >= 0)
                    {
                        str = bmimage.FileName;
                        for (int k = 0; k < m_iNumColors; k++)
                        {
                            // An image whose dye matches no name is skipped. A match at index 0
                            // goes to the references and a match at index k to target list k-1.
                            if (bmimage.DyeUsed.Name == m_strDyeNames[k] )
                            {
                                if (k == 0)
                                {
                                    m_chiprunWrapper.m_strReferences.Add(str);
                                }
                                else
                                {
                                    m_chiprunWrapper.m_strTargets[k - 1].Add(str);
                                }
                            }
                        }
                    }
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        //
        //  updates the Wrapper's image list from a saved ChipRun object
        //  the shoot number of an image is taken from its position in the image list
        //
        public ErrorHandle.eAnalysisERROR RefreshChipRunWrapperImageList()
        {
            Pelmemex.VelnoRia.DataModel.ChipRun cprun = m_chipRun;
            if (cprun == null)
            {
                return ErrorHandle.eAnalysisERROR.ALGO_INITIAL_ERROR;
            }

            if (cprun.ImageDataArrayList != null)
            {
                Pelmemex.VelnoRia.DataModel.Images.BMImage bmimage;
                string bmImageFilename;
                for (int AbsImageIdx = 0; AbsImageIdx < cprun.ImageDataArrayList.Count; AbsImageIdx++)
                {
                    bmimage = (Pelmemex.VelnoRia.DataModel.Images.BMImage)cprun.ImageDataArrayList[AbsImageIdx];

                    if (bmimage.DataIndex >= 0)
                    {
                        bmImageFilename = bmimage.FileName;
                        // Images are taken as stored shoot by shoot, with m_iNumColors images
                        // each, so with 3 colors image 7 belongs to shoot 2. An image is appended
                        // only while its list holds no more than ShootNum entries, so existing
                        // entries are never replaced and a repeated call adds nothing.
                        int ShootNum = AbsImageIdx / m_iNumColors;
  
                        for (int ColorNum = 0; ColorNum < m_iNumColors; ColorNum++)
                        {
                            if (bmimage.DyeUsed.Name == m_strDyeNames[ColorNum])
                            {
                                if (ColorNum == 0)
                                {
                                    if (ShootNum >= m_chiprunWrapper.m_strReferences.Count)
                                    {
                                        m_chiprunWrapper.m_strReferences.Add(bmImageFilename);
                                    }
                                }
                                else
                                {
                                    if (ShootNum >= m_chiprunWrapper.m_strTargets[ColorNum - 1].Count)
                                    {
                                        m_chiprunWrapper.m_strTargets[ColorNum - 1].Add(bmImageFilename);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Flattens the file lists color by color, all reference shoots first and then each target
        /// color's shoots: with 3 shoots and 3 colors, indexes 0-2 are references, 3-5 target 0 and
        /// 6-8 target 1. m_chipRun is replaced by the new run before the save is tried.
        /// </summary>
        private ErrorHandle.eAnalysisERROR SaveChipRunBMLFile(string fileName)
        {
            string[] imageFileNames = new string[m_iNumShoots * m_iNumColors];
            for (int j = 0; j < m_iNumShoots; j++)
            {
                imageFileNames[j] = (string)m_chiprunWrapper.m_strReferences[j];
            }
            for (int i = 1; i < m_iNumColors; i++)
            {
                for (int j = 0; j < m_iNumShoots; j++)
                {
                    imageFileNames[i * m_iNumShoots + j] = (string)m_chiprunWrapper.m_strTargets[i - 1][j];
                }
            }

            Pelmemex.VelnoRia.DataModel.ChipRun newChipRun = Pelmemex.VelnoRia.DataModel.ChipRun.CreatedNewChipRunFromImages(m_chipRun, m_strDyeNames, m_iNumShoots, imageFileNames);
            m_chipRun = newChipRun;
            if (!Pelmemex.VelnoRia.DataModel.ChipRun.SaveAs(newChipRun, fileName))
            {
                return ErrorHandle.eAnalysisERROR.ALGO_FILE_WRITE_ERROR;
            }
            return ErrorHandle.eAnalysisERROR.ALGO_NO_ERROR;
        }

        /// <summary>
        /// Finds all chambers on the first reference image. It loads the image from the data
        /// folder, passes its size to the wrapper, and runs ChamberFinder's well finding while
        /// forwarding progress and cancellation to this object's events. Returns false when the
        /// image cannot be found or loaded; otherwise it returns the finder's result, with obj set
        /// to GridResults when output was produced.
        /// </summary>
        public bool RegisterGridWithAllChambers(out object obj)
        {
            obj = null;
            bool success = true;

            string imageName = (string)m_chiprunWrapper.m_strReferences[0];
            Pelmemex.VelnoRia.DataModel.Images.BMImage bmimage = m_chipRun.FindBMImageFromFileName(imageName);
            if (bmimage == null || !bmimage.LoadFromFile(m_chiprunWrapper.m_strDataFolder + imageName))
            {
                return false;
            }

            int imgWidth, imgHeight;
            imgWidth = bmimage.size.Width;
            imgHeight = bmimage.size.Height;
            // The wrapper gets the image size before well finding runs.
            m_chiprunWrapper.SetImageDimension(imgWidth, imgHeight);

            DataModel.AnalysisDataType.C2DBoxData output = null;

            double dCovarR = 0, dCovarG = 0;
            // The handlers are attached only for this call. Removing a new delegate instance works
            // because delegate equality compares target and method.
            ChamberFinder.chamberFinder.ReportProgressEvent += new ChamberFinder.ReportProgressDelegate(OnReportProgress);
            ChamberFinder.chamberFinder.CancellationPendingEvent += new ChamberFinder.CancellationPendingDelegate(OnCancellationPending);
            success = ChamberFinder.chamberFinder.RunWellFindingAlgorithm(bmimage, out output, ref dCovarR, ref dCovarG);
            ChamberFinder.chamberFinder.ReportProgressEvent -= new ChamberFinder.ReportProgressDelegate(OnReportProgress);
            ChamberFinder.chamberFinder.CancellationPendingEvent -= new ChamberFinder.CancellationPendingDelegate(OnCancellationPending);

            if (output != null)
            {
                obj = SetOutputToGridResults(output);
                output = null;
            }
            return success;
        }

        //
        // Define a standard Event callback for forwarding from GridFinderModule to GUI clients
        //
        private void OnReportProgress(int n, string s)
        {
            if (ReportProgressEvent != null)
            {
                ReportProgressEvent(n, s);
            }
        }
        //
        // Define a standard Event callback for forwarding from GridFinderModule to GUI clients
        //
        private bool OnCancellationPending()
        {
            bool result = false;

            // if nobody is listening to the event return false as no cancellation event has happened
            // if some one is listening, call the event and let it return whether
            // user pressed cancel button
            if (CancellationPendingEvent != null)
            {
                result = CancellationPendingEvent();
            }

            return result;
        }


        /// <summary>
        /// Turns the found chamber top-left positions into rounded centers, listed row by row over
        /// the whole chip at index row * (X blocks x chambers per block X) + column; SetAllChambers
        /// reads this order back. A top-left of 96.2 with chamber width 8 gives a center of 100.2,
        /// stored as 100.
        /// </summary>
        private ModuleManagement.GridResults SetOutputToGridResults(DataModel.AnalysisDataType.C2DBoxData output)
        {
            ModuleManagement.GridResults chambers = new ModuleManagement.GridResults();

            int iNumChambersX = 0, iNumChambersY = 0;
            double dChamberWidth = 0.0, dChamberHeight = 0.0;

            GetChamberDimensions(ref iNumChambersX, ref iNumChambersY, ref dChamberWidth, ref dChamberHeight);

            int iTotalNumChambers = m_iNumXBlocks * iNumChambersX * m_iNumYBlocks * iNumChambersY;

            chambers.ChamberCenters = new Point[iTotalNumChambers];
            int index = 0;
            for (int j = 0; j < m_iNumYBlocks * iNumChambersY; j++)
            {
                for (int i = 0; i < m_iNumXBlocks * iNumChambersX; i++)
                {
                    double x = output.m_data[i, j].wellx + dChamberWidth / 2;
                    double y = output.m_data[i, j].welly + dChamberHeight / 2;

                    chambers.ChamberCenters[index].X = (int)(x + 0.5);
                    chambers.ChamberCenters[index].Y = (int)(y + 0.5);
                    index++;
                }
            }
            return chambers;
        }

        public void SetCornersWereManuallyFound(object obj)
        {
            // obj must be a boxed bool, because the unboxing cast throws for anything else, and
            // both wrapper flags get the same value.
            bool bManual = (bool)(obj);
            m_chiprunWrapper.m_bHasChipConrners = bManual;
            m_chiprunWrapper.m_bCornersWereManuallyFound = bManual;
        }

        /// <summary>
        /// True for three fixed combinations of block counts and total well counts; SetCorner sends
        /// the per-chamber positions from its multi-block fit only for these.
        /// </summary>
        private bool IsHighDensityChip()
        {
            bool isHDCA = (m_iNumXBlocks == 2 && m_iNumYBlocks == 24) ||    //Original HDCA chip
                (m_iNumXBlocks == 2 && m_iNumYBlocks == 1 && m_iNumXWells == 148 && m_iNumYWells == 275) || // HDCA Sub Arrays
                (m_iNumXBlocks == 2 && m_iNumYBlocks == 1 && m_iNumXWells == 398 && m_iNumYWells == 507);   // HDCA Sub Arrays

            return isHDCA;
        }

        /// <summary>
        /// Stores one picked corner (0 top-left, 1 bottom-left, 2 top-right, 3 bottom-right). Once
        /// all four are set, it shifts them inward, estimates the pixel resolution from their
        /// spacing and fits chip coordinates to them. It then sends block corners, and per-chamber
        /// positions for high-density chips, to the wrapper and ChamberFinder, and resets the flags
        /// for the next set.
        /// </summary>
        public void SetCorner(int iCorner, object obj)
        {
            Pelmemex.VelnoRia.DataModel.ChipDefinition.ChamberInfo chamberInfo = m_chipRun.chipDefinition.CamberInformation;
            // Detectable chamber counts replace the full per-block counts when they are set.
            int numX = (chamberInfo.NumOfXDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.X : chamberInfo.NumOfXDetectableChambersPerBlock;
            int numY = (chamberInfo.NumOfYDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.Y : chamberInfo.NumOfYDetectableChambersPerBlock;

            // InitCorners runs first so an unset array gets defaults before one entry is
            // overwritten.
            InitCorners();
            // set the corners
            m_ptChipCorners[iCorner] = (Point)obj;

            m_pCornerSetted[iCorner] = true;
            // check whether 4 corners have been finished
            int iAvailableCorners = 0;
            for (int i = 0; i < 4; i++)
            {
                if (m_pCornerSetted[i] == false)
                    iAvailableCorners++;
            }

            // Nothing more happens until every corner index from 0 to 3 has been set at least once
            // since the last reset.
            if (iAvailableCorners == 0)
            {
                // Adjust the corner to one pixel inside of the chip to avoid the chipSelection region.
                m_ptChipCorners[0].X += 1;
                m_ptChipCorners[0].Y += 1;

                m_ptChipCorners[1].X += 1;
                m_ptChipCorners[1].Y -= 1;

                m_ptChipCorners[2].X -= 1;
                m_ptChipCorners[2].Y += 1;

                m_ptChipCorners[3].X -= 1;
                m_ptChipCorners[3].Y -= 1;

                int totalNumBlocks = m_chiprunWrapper.m_iNumXBlocks * m_chiprunWrapper.m_iNumYBlocks;
                double dInterChamberSpacingX;
                double dInterChamberSpacingY;
                int wchamberPerBlockX;
                int wchamberPerBlockY;
                double width;
                double height;
                double dWChamberWidth;
                double dWChamberHeight;

                double wDeltaX;
                double wDeltaY;
                // For a rotated camera, spacings, per-block counts and chamber sizes are swapped
                // so every value is in image orientation. Width and height are one block's extent
                // in chip units: 10 chambers at 100 spacing with size 80 give 9 x 100 + 80 = 980.
                if (m_chipRun.IsCameraRotated90or270Degrees())
                {
                    dInterChamberSpacingX = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY;
                    dInterChamberSpacingY = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX;
                    wchamberPerBlockX = numY;
                    wchamberPerBlockY = numX;
                    wDeltaX = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY;
                    wDeltaY = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX;
                    dWChamberWidth = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                    dWChamberHeight = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                    width = (numY - 1) * m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY + m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                    height = (numX - 1) * m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX + m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                }
                else
                {
                    dInterChamberSpacingX = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX;
                    dInterChamberSpacingY = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY;
                    wchamberPerBlockX = numX;
                    wchamberPerBlockY = numY;
                    wDeltaY = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY;
                    wDeltaX = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX;
                    dWChamberWidth = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                    dWChamberHeight = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                    width = (numX - 1) * m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX + m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                    height = (numY - 1) * m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY + m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                }

                //Double precision is important.
                //Compute diestance between botton Right and top Left and bottom Left and Top Right.  Also 
                // we need to compute distance between Top Left and Bottom Right


                double diagDistanceA = Math.Sqrt((m_ptChipCorners[0].X - m_ptChipCorners[2].X) *
                                    (m_ptChipCorners[0].X - m_ptChipCorners[2].X) +
                                    (m_ptChipCorners[0].Y - m_ptChipCorners[2].Y) *
                                    (m_ptChipCorners[0].Y - m_ptChipCorners[2].Y));
                double diagDistanceB = Math.Sqrt((m_ptChipCorners[1].X - m_ptChipCorners[3].X) *
                                (m_ptChipCorners[1].X - m_ptChipCorners[3].X) +
                                (m_ptChipCorners[1].Y - m_ptChipCorners[3].Y) *
                                (m_ptChipCorners[1].Y - m_ptChipCorners[3].Y));

                double diagDistanceC = Math.Sqrt((m_ptChipCorners[0].X - m_ptChipCorners[1].X) *
                                   (m_ptChipCorners[0].X - m_ptChipCorners[1].X) +
                                   (m_ptChipCorners[0].Y - m_ptChipCorners[1].Y) *
                                   (m_ptChipCorners[0].Y - m_ptChipCorners[1].Y));

                double diagDistanceD = Math.Sqrt((m_ptChipCorners[2].X - m_ptChipCorners[3].X) *
                                  (m_ptChipCorners[2].X - m_ptChipCorners[3].X) +
                                  (m_ptChipCorners[2].Y - m_ptChipCorners[3].Y) *
                                  (m_ptChipCorners[2].Y - m_ptChipCorners[3].Y));

                // Corners 0-2 and 1-3 are the top and bottom edges and 0-1 and 2-3 the left and
                // right edges, so camWidth and camHeight are averaged edge lengths in pixels.
                double camWidth = (diagDistanceA + diagDistanceB) / 2.0;
                double camHeight = (diagDistanceC + diagDistanceD) / 2.0;
                // Chip extent in chip units: spacing between the first and last block, plus
                // chamber spacing within a block, plus one chamber.
                double totalColOfaProbeType = (m_iNumXBlocks - 1) * dInterChamberSpacingX;
                totalColOfaProbeType += (wchamberPerBlockX - 1) * wDeltaX;
                totalColOfaProbeType += dWChamberWidth;

                double totalRowOfaProbeType = (m_iNumYBlocks - 1) * dInterChamberSpacingY;
                totalRowOfaProbeType += (wchamberPerBlockY - 1) * wDeltaY;
                totalRowOfaProbeType += dWChamberHeight;


                DataModel.Images._PixelResolution pixelResolution;
                // Chip units per pixel, averaged over both axes: 18000 over a 1800-pixel width and
                // 9000 over a 900-pixel height give 10 for X and Y. If an edge length is zero, the
                // camera's resolution is used instead, or a fixed fallback when that is missing or
                // zero.
                if (camWidth != 0 && camHeight != 0)
                {
                    pixelResolution.X = pixelResolution.Y = (totalColOfaProbeType / camWidth +
                        totalRowOfaProbeType / camHeight) / 2;
                }
                else
                {
                    if (m_chipRun != null && m_chipRun.CCDCamera != null)
                    {
                        pixelResolution = m_chipRun.CCDCamera.PixelResolution;
                        if (pixelResolution.X == 0 || pixelResolution.Y == 0)
	                    {
                            pixelResolution.X = 15.15;
                            pixelResolution.Y = 15.15;
	                    }
                    }
                    else
                    {
                        pixelResolution.X = 15.15;
                        pixelResolution.Y = 15.15;
                    }
                }
                Point[] wpCorners = new Point[4];
                double fOneBlockHeightPixels = dInterChamberSpacingX / pixelResolution.X;
                double fOneBlockWidthPixels = dInterChamberSpacingY / pixelResolution.Y;
                double fOneChamberHeightPixels = wchamberPerBlockX / pixelResolution.X;
                double fOneChamberWidthPixels = wchamberPerBlockY / pixelResolution.Y;

                // wpCorners estimates the first block's corners: corner 0 as picked, and corners
                // 1, 2 and 3 pulled back from the picked ones by the block steps in Y, X and both,
                // plus the fOneChamber terms.
                wpCorners[0] = m_ptChipCorners[0];

                wpCorners[1].X = m_ptChipCorners[1].X;
                wpCorners[1].Y = (int)(m_ptChipCorners[1].Y - (m_chiprunWrapper.m_iNumYBlocks - 1) * fOneBlockWidthPixels + fOneChamberWidthPixels + 0.5);

                wpCorners[2].X = (int)(m_ptChipCorners[2].X - (m_chiprunWrapper.m_iNumXBlocks - 1) * fOneBlockHeightPixels + fOneChamberHeightPixels + 0.5);
                wpCorners[2].Y = m_ptChipCorners[2].Y;

                wpCorners[3].X = (int)(m_ptChipCorners[3].X - (m_chiprunWrapper.m_iNumXBlocks - 1) * fOneBlockHeightPixels + fOneChamberHeightPixels + 0.5);
                wpCorners[3].Y = (int)(m_ptChipCorners[3].Y - (m_chiprunWrapper.m_iNumYBlocks - 1) * fOneBlockWidthPixels + fOneChamberWidthPixels + 0.5);

                int index = 0;
                // Eight ints per block, x then y for its four corners in corner order. Blocks are
                // X-major, so block (i, j) starts at index (i * Y blocks + j) * 8.
                int[] pInt = new int[8 * totalNumBlocks];

                // Create initial chip corners

                for (int i = 0; i < m_chiprunWrapper.m_iNumXBlocks; i++)
                {
                    for (int j = 0; j < m_chiprunWrapper.m_iNumYBlocks; j++)
                    {

                        // Each first-block corner is stepped by whole block distances, and for a
                        // single-block chip these stay as the final corners.
                        for (int k = 0; k < 8; k += 2)
                        {
                            pInt[k + index * 8] = (int)(wpCorners[k / 2].X + i * fOneBlockHeightPixels + 0.5);
                        }

                        for (int k = 1; k < 8; k += 2)
                        {
                            pInt[k + index * 8] = (int)(wpCorners[k / 2].Y + j * fOneBlockWidthPixels + 0.5);
                        }

                        index++;
                    }
                }

                //
                // fit the block corners to the four given chip corners
                //
                if (m_chiprunWrapper.m_iNumXBlocks > 1 || m_chiprunWrapper.m_iNumYBlocks > 1)
                {
                    // For multi-block chips the estimate is replaced by a fit through the four
                    // picked corners.
                    DotNetMatrix.GeneralMatrix pointA = new DotNetMatrix.GeneralMatrix(4, 3);
                    DotNetMatrix.GeneralMatrix pointB = new DotNetMatrix.GeneralMatrix(4, 2);

                    double XoffAnchor = 0;      // ACD anchor index 0 is readback 0,0 some times its labled 1,1 depending on point of view
                    double YoffAnchor = 0;

                    double XoffMax = totalColOfaProbeType; // ACD anchor index 3 is last location on Camera
                    double YoffMax = totalRowOfaProbeType;

                    // The chip's four model corners in chip units, in the same order as the picked
                    // corners, with a column of ones for the translation.
                    double[][] data = pointA.Array;
                    data[0][0] = (0 + XoffAnchor);
                    data[0][1] = (0 + YoffAnchor);
                    data[1][0] = (0 + XoffAnchor);
                    data[1][1] = (YoffMax + YoffAnchor);
                    data[2][0] = (XoffMax + XoffAnchor);
                    data[2][1] = (0 + YoffAnchor);
                    data[3][0] = (XoffMax + XoffAnchor);
                    data[3][1] = (YoffMax + YoffAnchor);

                    double[][] bCoord = pointB.Array;

                    for (int i = 0; i < 4; i++)
                    {
                        bCoord[i][0] = m_ptChipCorners[i].X;
                        bCoord[i][1] = m_ptChipCorners[i].Y;
                        data[i][2] = 1;
                    }

                    // Inverse() of the 4x3 matrix times the 4x2 corner matrix gives the 3x2 matrix
                    // c, which maps a row (x, y, 1) in chip units to image pixels. DotNetMatrix
                    // inverts a non-square matrix by least squares, so the four corners are fitted
                    // rather than hit exactly.
                    DotNetMatrix.GeneralMatrix c = pointA.Inverse() * pointB;


                    // Four model corners per block at the block's offset (i or j times the
                    // inter-block spacing) plus 0 or the block width or height; k/2 picks the X
                    // side and k%2 the Y side, matching the corner order.
                    int nCND = m_iNumXBlocks * m_iNumYBlocks * 4;
                    DotNetMatrix.GeneralMatrix pA = new DotNetMatrix.GeneralMatrix(nCND, 3);
                    data = pA.Array;
                    for (int i = 0; i < m_iNumXBlocks; i++)
                    {
                        double deltaH_blocksTmp = XoffAnchor + i * dInterChamberSpacingX;

                        for (int j = 0; j < m_iNumYBlocks; j++)
                        {
                            double deltaV_blocksTmp = YoffAnchor + j * dInterChamberSpacingY;

                            for (int k = 0; k < 4; k++)
                            {
                                int ia = 4 * ((i * m_iNumYBlocks) + j) + k;
                                data[ia][0] = (k / 2) * width + deltaH_blocksTmp;
                                data[ia][1] = (k % 2) * height + deltaV_blocksTmp;
                                data[ia][2] = 1;
                            }
                        }
                    }


                    // Mapping through c gives pixel corners, which are rounded into pInt at the
                    // same positions as the initial estimate.
                    DotNetMatrix.GeneralMatrix dCUtmp = pA * c;

                    double[][] dCUtmpData = dCUtmp.Array;
                    for (int i = 0; i < m_chiprunWrapper.m_iNumXBlocks; i++)
                    {
                        for (int j = 0; j < m_chiprunWrapper.m_iNumYBlocks; j++)
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                int ll = 4 * (i * m_iNumYBlocks + j) + k;
                                pInt[2 * ll] = (int)(dCUtmpData[ll][0] + 0.5);
                                pInt[2 * ll + 1] = (int)(dCUtmpData[ll][1] + 0.5);
                            }
                        }
                    }

                    //
                    // same fit for the individual chambers at the block corners
                    //

                    int numWells = m_iNumXBlocks * m_iNumYBlocks * numX * numY;
                    // One model row per detectable chamber: the block offset plus the chamber
                    // index times the intra-block spacing, in block, row, column order.
                    DotNetMatrix.GeneralMatrix pW = new DotNetMatrix.GeneralMatrix(numWells, 3);
                    data = pW.Array;
                    int cnt = 0;
                    for (int i = 0; i < m_iNumXBlocks; i++)
                    {
                        double offsetX = i * dInterChamberSpacingX;

                        for (int j = 0; j < m_iNumYBlocks; j++)
                        {
                            double offsetY = j * dInterChamberSpacingY;

                            for (int l = 0; l < wchamberPerBlockY; l++)
                            {
                                double vOffset = offsetY + l * wDeltaY;

                                for (int k = 0; k < wchamberPerBlockX; k++)
                                {
                                    double hOffset = offsetX + k * wDeltaX;

                                    data[cnt][0] = hOffset;
                                    data[cnt][1] = vOffset;
                                    data[cnt][2] = 1;
                                    cnt++;
                                }
                            }
                        }
                    }

                    DotNetMatrix.GeneralMatrix pB = (pW * c);

                    double[][] pr = pB.Array;
                    // Indexed [row, column] over the whole chip and filled in the same loop order
                    // as the model rows, so cnt lines up with pr.
                    int[,] pDX = new int[m_iNumYBlocks * wchamberPerBlockY, m_iNumXBlocks * wchamberPerBlockX];
                    int[,] pDY = new int[m_iNumYBlocks * wchamberPerBlockY, m_iNumXBlocks * wchamberPerBlockX];

                    cnt = 0;
                    for (int i = 0; i < m_iNumXBlocks; i++)
                        for (int j = 0; j < m_iNumYBlocks; j++)
                            for (int k = 0; k < wchamberPerBlockY; k++)
                            {
                                int m = j * wchamberPerBlockY + k;
                                for (int l = 0; l < wchamberPerBlockX; l++)
                                {
                                    int n = i * wchamberPerBlockX + l;
                                    pDX[m, n] = (int)(pr[cnt][0]+0.5);
                                    pDY[m, n] = (int)(pr[cnt][1]+0.5);
                                    cnt++;
                                }
                            }

                    if (IsHighDensityChip())
                    {
                        m_chiprunWrapper.InputPredictedWellLocations(pDX, pDY);
                    }
                }

                //
                // Coordinates is right changed from RowWise to ColWise
                //
                SetChipCornersAndBlockCorners(totalNumBlocks, pInt);

                // Corners go to ChamberFinder first, through SetChipCornersAndBlockCorners, and
                // then to the wrapper, and both flags record that the corners exist and were set
                // by hand.
                m_chiprunWrapper.InputChipCornersBlockBased(pInt);
                m_chiprunWrapper.m_bHasChipConrners = true;
                m_chiprunWrapper.m_bCornersWereManuallyFound = true;

                // Clearing the flags starts a new set of four; the inward-shifted corners stay in
                // m_ptChipCorners and GetCorner returns them.
                for (int i = 0; i < 4; i++)
                {
                    m_pCornerSetted[i] = false;
                }
            }

        }


        /// <summary>
        /// Copies the picked chip corners, and turns the pInt pairs into ChamberFinder block corner
        /// Points at 4 * (i * Y blocks + j) + k, the same layout SetCorner filled.
        /// </summary>
        private void SetChipCornersAndBlockCorners(int numBlocksOnChip, int[] pInt)
        {
            ChamberFinder.chamberFinder.chipCorners = new Point[4];
            for (int i = 0; i < 4; i++)
            {
                ChamberFinder.chamberFinder.chipCorners[i] = m_ptChipCorners[i];
            }

            // set block corners
            ChamberFinder.chamberFinder.blockCorners = new Point[4 * numBlocksOnChip];
            for (int i = 0; i < m_chiprunWrapper.m_iNumXBlocks; i++)
            {
                for (int j = 0; j < m_chiprunWrapper.m_iNumYBlocks; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        int ii = 4 * (i * m_iNumYBlocks + j) + k;
                        int x = pInt[ii * 2];
                        int y = pInt[ii * 2 + 1];
                        ChamberFinder.chamberFinder.blockCorners[ii] = new Point(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a GridResults of chamber centers in the SetOutputToGridResults order. It sends
        /// chamber top-left positions, chip corners and, for multi-block runs, block corners to the
        /// wrapper and ChamberFinder. A null GridResults changes nothing.
        /// </summary>
        public void SetAllChambers(object obj)
        {
            int iNumChambersX = 0, iNumChambersY = 0;
            double iChamberWidth = 0.0f, iChamberHeight = 0.0f;

            GetChamberDimensions(ref iNumChambersX, ref iNumChambersY, ref iChamberWidth, ref iChamberHeight);

            ModuleManagement.GridResults chipChambers = (ModuleManagement.GridResults)obj;
            if (chipChambers == null)
            {
                return;
            }

            Point[] Chambers = chipChambers.ChamberCenters;
            int[,] pDX = new int[m_iNumYBlocks * iNumChambersY, m_iNumXBlocks * iNumChambersX];
            int[,] pDY = new int[m_iNumYBlocks * iNumChambersY, m_iNumXBlocks * iNumChambersX];

            for (int i = 0; i < m_iNumYBlocks; i++)
            {
                for (int j = 0; j < m_iNumXBlocks; j++)
                {
                    for (int k = 0; k < iNumChambersY; k++)
                    {
                        int l = i * iNumChambersY + k;
                        for (int m = 0; m < iNumChambersX; m++)
                        {
                            int n = j * iNumChambersX + m;
                            int index = l * m_iNumXBlocks * iNumChambersX + n;
                            Point ptTmp = Chambers[index];

                            // Center minus half a chamber, rounded: a center of 100 with width 8
                            // gives 96.5, stored as 96.
                            pDX[l, n] = (int)(ptTmp.X - iChamberWidth / 2 + .5);
                            pDY[l, n] = (int)(ptTmp.Y - iChamberHeight / 2 + .5);

                            index++;
                        }
                    }

                }
            }

            // Inputs pDX and pDY to statis class variable chamberX and chamberY
            m_chiprunWrapper.InputPredictedWellLocations(pDX, pDY);

            ChamberFinder.chamberFinder.chipCorners = new Point[4];

            // Chip corner order matches SetCorner: 0 is the first chamber's top-left, 1 the
            // bottom-left of the last row's first chamber, 2 the top-right of the first row's last
            // chamber, and 3 the bottom-right of the last chamber.
            ChamberFinder.chamberFinder.chipCorners[0].X = (int)(Chambers[0].X - iChamberWidth / 2 + .5);
            ChamberFinder.chamberFinder.chipCorners[0].Y = (int)(Chambers[0].Y - iChamberHeight / 2 + .5);

            // numXWells * (numYWells - 1) is the first chamber of the last row. The counts are those
            // of Chambers: the detectable chambers per block times the block counts.
            int numXWells = m_iNumXBlocks * iNumChambersX;
            int numYWells = m_iNumYBlocks * iNumChambersY;
            ChamberFinder.chamberFinder.chipCorners[1].X = (int)(Chambers[numXWells * (numYWells - 1)].X - iChamberWidth / 2 + .5);
            ChamberFinder.chamberFinder.chipCorners[1].Y = (int)(Chambers[numXWells * (numYWells - 1)].Y + iChamberHeight / 2 + .5);

            ChamberFinder.chamberFinder.chipCorners[2].X = (int)(Chambers[numXWells - 1].X + iChamberWidth / 2 + .5);
            ChamberFinder.chamberFinder.chipCorners[2].Y = (int)(Chambers[numXWells - 1].Y - iChamberHeight / 2 + .5);

            ChamberFinder.chamberFinder.chipCorners[3].X = (int)(Chambers[numXWells * numYWells - 1].X + iChamberWidth / 2 + .5);
            ChamberFinder.chamberFinder.chipCorners[3].Y = (int)(Chambers[numXWells * numYWells - 1].Y + iChamberHeight / 2 + .5);

            int[] chipCorners = new int[8];

            for (int i = 0; i < 8; i += 2)
            {
                int j = i / 2;
                chipCorners[i] = ChamberFinder.chamberFinder.chipCorners[j].X;
                chipCorners[i + 1] = ChamberFinder.chamberFinder.chipCorners[j].Y;
            }

            // Inputs chipCorners to statis class variable findCorners
            m_chiprunWrapper.InputChipCorners(chipCorners);

            // Set blockcorners for multiblock chips
            // set the block location as a fullchip registration across all blocks
            bool bMultiBlockChip = m_chipRun.GetBlockCount() > 1;
            if (bMultiBlockChip)
            {
                int numBlocksX = m_iNumXBlocks;
                int numBlocksY = m_iNumYBlocks;
                int numBlocks = numBlocksX * numBlocksY;

                int numChambersPerBlockX = iNumChambersX;
                int numChambersPerBlockY = iNumChambersY;
                int numChambersPerBlock = numChambersPerBlockX * numChambersPerBlockY;
                int rawWellCountX = numBlocksX * numChambersPerBlockX;

                ChamberFinder.chamberFinder.blockCorners = new Point[4 * numBlocks];

                for (int bx = 0; bx < numBlocksX; bx++)
                {
                    for (int by = 0; by < numBlocksY; by++)
                    {
                        // Same block corner layout as SetChipCornersAndBlockCorners: four Points
                        // per block at 4 * (bx * Y blocks + by).
                        int bi = 4 * (bx * numBlocksY + by);

                        // index in the chamber array of the first chamber of this block
                        int rowColChamIdxFirstBlock = by * numChambersPerBlockY * numBlocksX * numChambersPerBlockX +
                            bx * numChambersPerBlockX;

                        // Index arithmetic for 2 by 2 blocks of 3 by 2 chambers (6 chambers per
                        // chip row): block (1, 1) starts at 1*2*6 + 1*3 = 15, its last row starts
                        // at 21, and its corner chambers are 15, 17, 21 and 23.
                        int rowColChamIdx = rowColChamIdxFirstBlock + (numChambersPerBlockY - 1) * 1 * rawWellCountX;

                        int lastChamberInFirstRowIndex = rowColChamIdxFirstBlock + numChambersPerBlockX - 1;
                        int lastChamberInLastRowIndex = rowColChamIdx + numChambersPerBlockX - 1;

                        //first Top, first Left
                        ChamberFinder.chamberFinder.blockCorners[bi].X = (int)(Chambers[rowColChamIdxFirstBlock].X - iChamberWidth / 2 + .5);
                        ChamberFinder.chamberFinder.blockCorners[bi].Y = (int)(Chambers[rowColChamIdxFirstBlock].Y - iChamberHeight / 2 + .5);

                        //first Top second Left
                        ChamberFinder.chamberFinder.blockCorners[bi + 1].X = (int)(Chambers[rowColChamIdx].X - iChamberWidth / 2 + .5);
                        ChamberFinder.chamberFinder.blockCorners[bi + 1].Y = (int)(Chambers[rowColChamIdx].Y + iChamberHeight / 2 + .5);

                        //second Top first Left
                        ChamberFinder.chamberFinder.blockCorners[bi + 2].X = (int)(Chambers[lastChamberInFirstRowIndex].X + iChamberWidth / 2 + .5);
                        ChamberFinder.chamberFinder.blockCorners[bi + 2].Y = (int)(Chambers[lastChamberInFirstRowIndex].Y - iChamberHeight / 2 + .5);

                        //second Top second Left
                        ChamberFinder.chamberFinder.blockCorners[bi + 3].X = (int)(Chambers[lastChamberInLastRowIndex].X + iChamberWidth / 2 + .5);
                        ChamberFinder.chamberFinder.blockCorners[bi + 3].Y = (int)(Chambers[lastChamberInLastRowIndex].Y + iChamberHeight / 2 + .5);
                    }
                }

                // convert the data to a format that the registration function will support
                numBlocks = 4 * numBlocks;
                // Flattened to x, y pairs, so four Points per block give eight ints per block.
                chipCorners = new int[2 * numBlocks];

                for (int i = 0; i < 2 * numBlocks; i += 2)
                {
                    int j = i / 2;
                    chipCorners[i] = ChamberFinder.chamberFinder.blockCorners[j].X;
                    chipCorners[i + 1] = ChamberFinder.chamberFinder.blockCorners[j].Y;
                }

                m_chiprunWrapper.InputChipCornersBlockBased(chipCorners);
            }
        }

        /// <summary>
        /// Passes on only the chamber counts and the chamber size in pixels from
        /// GetChipConfigurationParameters, in image orientation.
        /// </summary>
        private void GetChamberDimensions(ref int numChambersX, ref int numChambersY, ref double chamberWidth, ref double chamberHeight)
        {
            double totalWidth = 0.0, totalHeight = 0.0;
            double blockWidth = 0.0, blockHeight = 0.0;

            double intraChamberDeltaX = 0.0, intraChamberDeltaY = 0.0;

            GetChipConfigurationParameters(ref totalWidth, ref totalHeight, ref blockWidth, ref blockHeight, ref chamberWidth, ref chamberHeight,
                ref intraChamberDeltaX, ref intraChamberDeltaY, ref numChambersX, ref numChambersY);
        }

        // get total width and total height and block width and height
        private void GetChipConfigurationParameters(
            ref double totalWidth, ref double totalHeight, ref double blockWidth, ref double blockHeight,
            ref double wellWidth, ref double wellHeight, ref double intraChamberDeltaX, ref double intraChamberDeltaY,
            ref int numChambersX, ref int numChambersY)
        {
            int blockNumberX = m_chiprunWrapper.m_iNumXBlocks;
            int blockNumberY = m_chiprunWrapper.m_iNumYBlocks;

            double intraBlockDistanceX;           // distance from the left of one block to the left of another
            double intraBlockDistanceY;           // distance from the left of one block to the left of another
            double blockWidthInMicrons;             // width of the chip in microns
            double blockHeightInMicrons;            // height of the chip in microns
            double wellWidthInMicrons;              // width of one chamber
            double wellHeightInMicrons;             // height of one chamber


            // Detectable chamber counts replace the full counts when they are set, and for a
            // rotated camera the X and Y values are swapped. Every length is then divided by the
            // pixel resolution, which falls back to a fixed value when the camera is missing or
            // reports zero.
            Pelmemex.VelnoRia.DataModel.ChipDefinition.ChamberInfo chamberInfo = m_chipRun.chipDefinition.CamberInformation;
            int numX = (chamberInfo.NumOfXDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.X : chamberInfo.NumOfXDetectableChambersPerBlock;
            int numY = (chamberInfo.NumOfYDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.Y : chamberInfo.NumOfYDetectableChambersPerBlock;
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                intraBlockDistanceX = chamberInfo.Inter_Block_Spacing.dY;
                intraBlockDistanceY = chamberInfo.Inter_Block_Spacing.dX;
                numChambersX = numY;
                numChambersY = numX;
                intraChamberDeltaY = chamberInfo.Intra_Block_ChamberSpacing.dX;
                intraChamberDeltaX = chamberInfo.Intra_Block_ChamberSpacing.dY;
                wellHeightInMicrons = chamberInfo.ChamberSize.dX;
                wellWidthInMicrons = chamberInfo.ChamberSize.dY;
                blockHeightInMicrons = ((numX - 1) * chamberInfo.Intra_Block_ChamberSpacing.dX) + chamberInfo.ChamberSize.dX;
                blockWidthInMicrons = ((numY - 1) * chamberInfo.Intra_Block_ChamberSpacing.dY) + chamberInfo.ChamberSize.dY;
            }
            else
            {
                intraBlockDistanceX = chamberInfo.Inter_Block_Spacing.dX;
                intraBlockDistanceY = chamberInfo.Inter_Block_Spacing.dY;
                numChambersX = numX;
                numChambersY = numY;
                intraChamberDeltaY = chamberInfo.Intra_Block_ChamberSpacing.dY;
                intraChamberDeltaX = chamberInfo.Intra_Block_ChamberSpacing.dX;
                wellWidthInMicrons = chamberInfo.ChamberSize.dX;
                wellHeightInMicrons = chamberInfo.ChamberSize.dY;
                blockWidthInMicrons = ((numX - 1) * chamberInfo.Intra_Block_ChamberSpacing.dX) + chamberInfo.ChamberSize.dX;
                blockHeightInMicrons = ((numY - 1) * chamberInfo.Intra_Block_ChamberSpacing.dY) + chamberInfo.ChamberSize.dY;
            }

            // Chip extent: 2 blocks at 5000 spacing and 10 chambers at 100 spacing with chamber
            // size 80 give 5000 + 900 + 80 = 5980, or 598 pixels at resolution 10.
            double chipWidthInMicrons = ((m_iNumXBlocks - 1) * intraBlockDistanceX) + ((numChambersX - 1) * intraChamberDeltaX) + wellWidthInMicrons;
            double chipHeightInMicrons = ((m_iNumYBlocks - 1) * intraBlockDistanceY) + ((numChambersY - 1) * intraChamberDeltaY) + wellHeightInMicrons;

            DataModel.Images._PixelResolution pixelResolution;
            if (m_chipRun != null && m_chipRun.CCDCamera != null)
            {
                pixelResolution = m_chipRun.CCDCamera.PixelResolution;
                if (pixelResolution.X == 0 || pixelResolution.Y == 0)
                {
                    pixelResolution.X = 15.15;
                    pixelResolution.Y = 15.15;
                }
            }
            else
            {
                pixelResolution.X = 15.15;
                pixelResolution.Y = 15.15;
            }

            totalWidth = chipWidthInMicrons / pixelResolution.X;
            totalHeight = chipHeightInMicrons / pixelResolution.Y;

            blockWidth = blockWidthInMicrons / pixelResolution.X;
            blockHeight = blockHeightInMicrons / pixelResolution.Y;

            intraChamberDeltaX = intraChamberDeltaX / pixelResolution.X;
            intraChamberDeltaY = intraChamberDeltaY / pixelResolution.Y;

            wellWidth = wellWidthInMicrons / pixelResolution.X;
            wellHeight = wellHeightInMicrons / pixelResolution.Y;
        }

        public void GetFirstRefereceImage(out object obj)
        {
            // Loads the first reference image from the data folder; obj stays null when that image
            // cannot be found or loaded.
            Pelmemex.VelnoRia.DataModel.Images.BMImage bmimage =
                m_chipRun.FindBMImageFromFileName((string)m_chiprunWrapper.m_strReferences[0]);
            obj = null;
            if (bmimage != null && bmimage.LoadFromFile(m_chiprunWrapper.m_strDataFolder +
                (string)m_chiprunWrapper.m_strReferences[0]))
            {
                obj = bmimage;
            }
        }

        private bool IsChipRunProcessed(string szBMLFileName)
        {
            // True when ChipRun.Processed.bin sits in the BML file's folder; any exception from
            // the path handling gives false.
            bool bRetVal = false;
            try
            {
                System.IO.FileInfo szFInfo = new System.IO.FileInfo(szBMLFileName);
                bRetVal = System.IO.File.Exists(System.IO.Path.Combine(szFInfo.DirectoryName, "ChipRun.Processed.bin"));
            }
            catch
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Creates the corners once, so later calls keep what SetCorner stored. Fixed fallback
        /// points are used when there is no camera or no image; otherwise the chip is centered in
        /// the first image.
        /// </summary>
        private void InitCorners()
        {
            if (m_ptChipCorners != null)
            {
                return;
            }

            m_ptChipCorners = new Point[] { new Point(59, 52), new Point(51, 1842), new Point(1844, 63), new Point(1834, 1856) };

            if (m_chipRun == null || m_chipRun.CCDCamera == null ||
                m_chipRun.ImageDataArrayList == null || m_chipRun.ImageDataArrayList.Count < 1)
            {
                return;
            }

            DataModel.Images._PixelResolution pixelResolution = m_chipRun.CCDCamera.PixelResolution;
            if (pixelResolution.X == 0 || pixelResolution.Y == 0)
            {
                pixelResolution.X = 15.15;
                pixelResolution.Y = 15.15;
            }

            Pelmemex.VelnoRia.DataModel.Images.BMImage firstImage = m_chipRun.ImageDataArrayList[0] as Pelmemex.VelnoRia.DataModel.Images.BMImage;
            int imgWidth = firstImage.size.Width;
            int imgHeight = firstImage.size.Height;

            Pelmemex.VelnoRia.DataModel.ChipDefinition.ChamberInfo chamberInfo = m_chipRun.chipDefinition.CamberInformation;
            int numX = (chamberInfo.NumOfXDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.X : chamberInfo.NumOfXDetectableChambersPerBlock;
            int numY = (chamberInfo.NumOfYDetectableChambersPerBlock == 0) ? chamberInfo.NumOfChambersPerBlock.Y : chamberInfo.NumOfYDetectableChambersPerBlock;

            // Chip size from the chip definition, swapped when the camera direction is rotated by
            // 90 degrees.
            double chipWidthInMicrons = chamberInfo.Inter_Block_Spacing.dX * (chamberInfo.NumOfBlocks.X - 1) +
                (numX - 1) * chamberInfo.Intra_Block_ChamberSpacing.dX + chamberInfo.ChamberSize.dX;
            double chipHeightInMicrons = chamberInfo.Inter_Block_Spacing.dY * (chamberInfo.NumOfBlocks.Y - 1) +
                (numY - 1) * chamberInfo.Intra_Block_ChamberSpacing.dY + chamberInfo.ChamberSize.dY;

            if (m_chipRun.CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                double tempValue = chipWidthInMicrons;
                chipWidthInMicrons = chipHeightInMicrons;
                chipHeightInMicrons = tempValue;
            }

            // center the predicted chip in the image, keeping at least 4 pixels from the border
            double marginX = (imgWidth - chipWidthInMicrons / pixelResolution.X) / 2;
            double marginY = (imgHeight - chipHeightInMicrons / pixelResolution.Y) / 2;

            int left = (int)Math.Max(4.0, marginX);
            int right = (int)Math.Min((double)(imgWidth - 4), imgWidth - marginX);
            int top = (int)Math.Max(4.0, marginY);
            int bottom = (int)Math.Min((double)(imgHeight - 4), imgHeight - marginY);

            // Corner order is top-left, bottom-left, top-right, bottom-right, the order that
            // SetCorner and the fits rely on.
            m_ptChipCorners[0] = new Point(left, top);
            m_ptChipCorners[1] = new Point(left, bottom);
            m_ptChipCorners[2] = new Point(right, top);
            m_ptChipCorners[3] = new Point(right, bottom);
        }
    }
}
