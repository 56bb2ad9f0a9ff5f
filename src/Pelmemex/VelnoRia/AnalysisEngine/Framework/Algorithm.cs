/*
 * Runs one analysis step chosen by its string name. ExcuteAlgorithm finds the name's position in
 * m_strAlgNames, and InitAlgorithmList fills m_Algorithms so that the same position holds that
 * step's private wrapper. Each wrapper uses Verify to check that the caller-built input and output
 * ArrayLists hold elements whose runtime type names match a fixed sequence. It then passes the
 * lists and pars to the shared static chamberFinder, which fills the containers already in the
 * output list. Callers must assign chamberFinder and pre-populate the output list before
 * dispatching. AlgorithmVersionInfo is a separate table that dispatch never reads.
 */
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    using System.Collections;
    using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
    using Pelmemex.VelnoRia.ErrorHandle;

    /// <summary>
    /// Algorithm class contains all the algorithms used in the RV2 framework
    /// </summary>
    public class Algorithm
    {
        /// <summary>
        /// Every wrapper except RawCalculation calls into this one static object. It is therefore
        /// shared by all callers of ExcuteAlgorithm, and reassigning it redirects every later step
        /// at once. The wrappers check only the shapes of the input and output lists, so whatever
        /// validation pars needs is left to the methods of this object.
        /// </summary>
        public static ChamberFinder chamberFinder;

        // List of Algorithm name and version
        public static CAlgorithmVersionInfo[] AlgorithmVersionInfo = new CAlgorithmVersionInfo[] { 
            new CAlgorithmVersionInfo("PrimaryRippingM1", "1.000"), 
            new CAlgorithmVersionInfo("SecondaryRippingM1", "1.000"), 
            new CAlgorithmVersionInfo("Quality_ChamberUniformityByCV", "1.000"), 
            new CAlgorithmVersionInfo("Quality_ReferenceStabilityByCV", "1.000"), 
            new CAlgorithmVersionInfo("Quality_AmplificationBySlope", "1.000"), 
            new CAlgorithmVersionInfo("Quality_BrightnessByStdLocalBackground", "1.000"), 
            new CAlgorithmVersionInfo("QualityScore_WeightedFour", "1.000"),
            new CAlgorithmVersionInfo("QualityFactoring", "1.000"), 
            new CAlgorithmVersionInfo("RawCalculation", "1.000"), 
            new CAlgorithmVersionInfo("RatioOfReferences", "1.000"), 
            new CAlgorithmVersionInfo("RatioByBkdgAndReferenceAverage", "1.000"), 
            new CAlgorithmVersionInfo("RatioByReferenceAverage", "1.000"), 
            new CAlgorithmVersionInfo("AutoCtThresholdGlobal", "1.100"), 
            new CAlgorithmVersionInfo("AutoCtThresholdDetectors", "1.100"), 
            new CAlgorithmVersionInfo("InputCtThresholdGlobal", "1.000"), 
            new CAlgorithmVersionInfo("InputCtThresholdDetectors", "1.000"), 
            new CAlgorithmVersionInfo("CtCalculation", "1.100"), 
            new CAlgorithmVersionInfo("Quality_ChamberLocationConsistency", "1.000"), 
            new CAlgorithmVersionInfo("QualityScore_MinimumOfFour", "1.000"), 
            new CAlgorithmVersionInfo("QualityScore_MinimumOfTwo", "1.000"), 
            new CAlgorithmVersionInfo("QualityScore_MinimumOfTwoWithCt", "1.000"), 
            new CAlgorithmVersionInfo("QualityScore_ClippedWithCt", "1.000"), 
            new CAlgorithmVersionInfo("FillSampleInfo", "1.200"), 
            new CAlgorithmVersionInfo("Quality_QualityMetric", "1.000"),
            new CAlgorithmVersionInfo("Quality_QualityMetricWithCorner", "1.000"),
            new CAlgorithmVersionInfo("CornerPoint", "1.100"),
            new CAlgorithmVersionInfo("BaselineRemoval", "1.000"),
            new CAlgorithmVersionInfo("BaselineConstantRemoval", "1.000"),
            new CAlgorithmVersionInfo("BaselineLinearRemoval", "1.000"),
            new CAlgorithmVersionInfo("DeltaCtSampleCalculation", "0.100"),
            new CAlgorithmVersionInfo("DeltaCtReagentCalculation", "0.100"),
            new CAlgorithmVersionInfo("DeltaDeltaCtCalculation", "0.100"),
            new CAlgorithmVersionInfo("FillSampleReferenceInfo", "0.000"),
            new CAlgorithmVersionInfo("FillReagentReferenceInfo", "0.000"),
            new CAlgorithmVersionInfo("CalibrationModelComputation", "0.000"),
            new CAlgorithmVersionInfo("CalibrationModelApplication", "0.000"),
            new CAlgorithmVersionInfo("FillDIDSampleInfo", "1.000"),
            new CAlgorithmVersionInfo("CtTargetHitMarking", "1.000"),
            new CAlgorithmVersionInfo("TargetHitCountingPerBlock", "1.000"),
            new CAlgorithmVersionInfo("CtTargetConcentrationComputingPerBlock", "1.000"),
            new CAlgorithmVersionInfo("AutoCrossTalkAndBackgroundCorrection", "1.000"),
            new CAlgorithmVersionInfo("SNPRatioOfReferences", "1.000"),
            new CAlgorithmVersionInfo("SelectCyclePoint", "1.000"),
            new CAlgorithmVersionInfo("SNPRatioDataNormalization", "1.000"),
            new CAlgorithmVersionInfo("SNPRatioDataIdentityComputation", "1.000"),
            new CAlgorithmVersionInfo("SNPRatioDataManualCorrection", "1.000"),
            new CAlgorithmVersionInfo("kMeansClustering", "1.000"),
            new CAlgorithmVersionInfo("AutoSNPCalling", "1.000"),
            new CAlgorithmVersionInfo("CombineAutoAndManualCalls", "1.000"),
            new CAlgorithmVersionInfo("FillSNPSampleInfo", "1.000"),
            new CAlgorithmVersionInfo("InitializeManualCalls", "1.000"),
            new CAlgorithmVersionInfo("EnumToSymbolCall", "1.001"),
            new CAlgorithmVersionInfo("ClusterAllelicIdentification", "1.000"),
            new CAlgorithmVersionInfo("SNPCallStatistics", "1.000"),
            new CAlgorithmVersionInfo("MarkShiftedChambers", "1.000"),
            new CAlgorithmVersionInfo("FillImmunoSampleInfo", "1.000"),
            new CAlgorithmVersionInfo("ImmunoWarpingCorrection", "1.000"),
            new CAlgorithmVersionInfo("PrimaryRippingM1Immuno", "1.000"),
            new CAlgorithmVersionInfo("SecondaryRippingM1Immuno", "1.000"),
            new CAlgorithmVersionInfo("CalculateDerivative", "1.000"),
            new CAlgorithmVersionInfo("CalculateTm", "1.000"),
            new CAlgorithmVersionInfo("RealTimePrimaryRippingM1", "1.000"),
            new CAlgorithmVersionInfo("RealTimeSecondaryRippingM1", "1.000"),
            new CAlgorithmVersionInfo("RatioTargetHitMarking", "1.000"),
            new CAlgorithmVersionInfo("EndPointQualityScore", "1.000"),
            new CAlgorithmVersionInfo("AutoCtThresholdPanel", "1.000"),
            new CAlgorithmVersionInfo("InputCtThresholdPanel", "1.000"),
            new CAlgorithmVersionInfo("RatioAutoThresholdGlobal", "1.000"),
            new CAlgorithmVersionInfo("RatioAutoThresholdPanel", "1.000"),
            new CAlgorithmVersionInfo("RatioUserThresholdGlobal", "1.000"),
            new CAlgorithmVersionInfo("RatioUserThresholdPanel", "1.000"),
            new CAlgorithmVersionInfo("MeltingCurveClustering", "1.000"),
            new CAlgorithmVersionInfo("InitialiseMCAManualGenotypingCalls", "1.000"),
            new CAlgorithmVersionInfo("CombineMCAAutoAndManualCallsIntoFinalCalls", "1.000"),
            new CAlgorithmVersionInfo("BaselineIndvLinearRemoval", "1.000"),
            new CAlgorithmVersionInfo("NormalizedRatioOfReferences", "1.000"),
            new CAlgorithmVersionInfo("MeltingCurveEnumToSymbolCall", "1.000"),
            new CAlgorithmVersionInfo("MeltingCurveCallStatistics", "1.000"),
            new CAlgorithmVersionInfo("SmoothCurves", "1.000"), 
            new CAlgorithmVersionInfo("CalculateQPCRTms", "1.000")
        };

        /// <summary>
        /// These are the dispatch keys, matched by exact string equality in ExcuteAlgorithm. The
        /// matching index selects the delegate, so a name's position, not just its presence,
        /// decides which routine runs. This table cannot be swapped for AlgorithmVersionInfo: that
        /// array has no FillSNPInfo entry and places ClusterAllelicIdentification later, so the
        /// same index can name different steps in the two arrays.
        /// </summary>
        private static string[] m_strAlgNames =
                { "PrimaryRippingM1",
                  "SecondaryRippingM1",
                  "Quality_ChamberUniformityByCV",
                  "Quality_ReferenceStabilityByCV",
                  "Quality_AmplificationBySlope",
                  "Quality_BrightnessByStdLocalBackground",
                  "QualityScore_WeightedFour",
                  "QualityFactoring",
                  "RawCalculation",
                  "RatioOfReferences",
                  "RatioByBkdgAndReferenceAverage",
                  "RatioByReferenceAverage",
                  "AutoCtThresholdGlobal",
                  "AutoCtThresholdDetectors",
                  "InputCtThresholdGlobal",
                  "InputCtThresholdDetectors",
                  "CtCalculation",
                  "Quality_ChamberLocationConsistency",
                  "QualityScore_MinimumOfFour",
                  "QualityScore_MinimumOfTwo",
                  "QualityScore_MinimumOfTwoWithCt",
                  "QualityScore_ClippedWithCt",
                  "FillSampleInfo",
                  "Quality_QualityMetric",
                  "Quality_QualityMetricWithCorner",
                  "CornerPoint",
                  "BaselineRemoval",
                  "BaselineConstantRemoval",
                  "BaselineLinearRemoval",
                  "DeltaCtSampleCalculation",
                  "DeltaCtReagentCalculation",
                  "DeltaDeltaCtCalculation",
                  "FillSampleReferenceInfo",
                  "FillReagentReferenceInfo",
                  "CalibrationModelComputation",
                  "CalibrationModelApplication",
                  "FillDIDSampleInfo",
                  "CtTargetHitMarking",
                  "TargetHitCountingPerBlock",
                  "CtTargetConcentrationComputingPerBlock",
                  "FillSNPInfo",
                  "AutoCrossTalkAndBackgroundCorrection",
                  "SNPRatioOfReferences",
                  "SelectCyclePoint",
                  "SNPRatioDataNormalization",
                  "SNPRatioDataIdentityComputation",
                  "SNPRatioDataManualCorrection",
                  "kMeansClustering",
                  "ClusterAllelicIdentification",
                  "AutoSNPCalling",
                  "CombineAutoAndManualCalls",
                  "FillSNPSampleInfo",
                  "InitializeManualCalls",
                  "EnumToSymbolCall",
                  "SNPCallStatistics",
                  "MarkShiftedChambers",
                  "FillImmunoSampleInfo",
                  "ImmunoWarpingCorrection",
                  "PrimaryRippingM1Immuno",
                  "SecondaryRippingM1Immuno",
                  "CalculateDerivative",
                  "CalculateTm",
                  "RealTimePrimaryRippingM1",
                  "RealTimeSecondaryRippingM1",
                  "RatioTargetHitMarking",
                  "EndPointQualityScore",
                  "AutoCtThresholdPanel",
                  "InputCtThresholdPanel",
                  "RatioAutoThresholdGlobal",
                  "RatioAutoThresholdPanel",
                  "RatioUserThresholdGlobal",
                  "RatioUserThresholdPanel",
                  "MeltingCurveClustering",
                  "InitialiseMCAManualGenotypingCalls",
		          "CombineMCAAutoAndManualCallsIntoFinalCalls",
	              "BaselineIndvLinearRemoval",
                  "NormalizedRatioOfReferences",
                  "MeltingCurveEnumToSymbolCall",
                  "MeltingCurveCallStatistics",
                  "SmoothCurves",
                  "CalculateQPCRTms"
                };

        /// <summary>
        /// Null until InitAlgorithmList first runs. It is indexed with the position found in
        /// m_strAlgNames. Every entry has the shared wrapper shape: an input list, an output list
        /// passed by ref and a parameter list, returning an eAnalysisERROR.
        /// </summary>
        private static AlgorithmDelegate[] m_Algorithms;
        /// <summary>
        /// Static field initializers run in declaration order, so m_strAlgNames is already assigned
        /// when this reads its Length. Moving this declaration above that array would make the type
        /// initializer throw. ExcuteAlgorithm uses this value as its search bound, and
        /// InitAlgorithmList writes the same value again.
        /// </summary>
        static private int m_iNumAlgorithms = m_strAlgNames.Length;
        /// <summary>
        /// ExcuteAlgorithm calls InitAlgorithmList whenever this reads false, and it does so before
        /// any name lookup.
        /// </summary>
        private static bool m_bInited = false;

        /// <summary>
        /// It verifies the given name vs the algorithm list
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static eAnalysisERROR VerifyName(string strName)
        {
            // Matching here ignores case, while ExcuteAlgorithm uses exact Equals, so a name
            // accepted here is only dispatched if its case also matches the table.
            for (int i = 0; i < m_strAlgNames.Length; ++i)
            {
                // Both sides are upper-cased with the current culture on every pass, so the two
                // strings go through the same mapping. A null strName throws
                // NullReferenceException instead of returning ERROR_ALG_NOT_FOUND. Example:
                // ctcalculation matches the CtCalculation entry here, but ExcuteAlgorithm rejects
                // it.
                if (strName.ToUpper() == m_strAlgNames[i].ToUpper())
                {
                    // This only confirms that the name is listed. Nothing is initialised or run,
                    // so NOERROR here says nothing about whether chamberFinder or m_Algorithms is
                    // ready for the step.
                    return eAnalysisERROR.NOERROR;
                }
            }

            // Returned once every entry has failed to match. It is the same code that
            // ExcuteAlgorithm returns for an unknown name, so callers can treat the two paths
            // alike.
            return eAnalysisERROR.ERROR_ALG_NOT_FOUND;
        }

        /// <summary>
        /// It calls the algorithm matching the given algorithm key and conduct some data type verification
        /// </summary>
        /// <param name="strAlgName"></param>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static eAnalysisERROR ExcuteAlgorithm(string strAlgName, ArrayList input, ref ArrayList output, ArrayList pars)
        {
            // The delegate table is built lazily on first dispatch, so no step can run before
            // InitAlgorithmList has filled m_Algorithms.
            if (!m_bInited)
            {
                // Fills m_Algorithms with a new delegate array. Without this call, m_Algorithms
                // would still be null when the index found below is used to invoke a wrapper at
                // the end of this method.
                InitAlgorithmList();
            }
            //
            // Search for the algorithm
            //
            int ind = -1;
            // The index found in m_strAlgNames is used directly into m_Algorithms, so both arrays
            // must list the same steps in the same order.
            for (int i = 0; i < m_iNumAlgorithms; ++i)
            {
                // Exact, case-sensitive comparison; a null strAlgName throws here instead of
                // returning ERROR_ALG_NOT_FOUND.
                if (strAlgName.Equals(m_strAlgNames[i]))
                {
                    // No name appears twice in m_strAlgNames, so the first match is the only one.
                    // A duplicate added further down the table would never be reached.
                    ind = i;
                    break;
                }
            }

            // ind keeps its starting value of -1 only when the loop has compared every entry
            // without an exact, case-sensitive match.
            if (ind == -1)
            {
                // Returned before any wrapper runs, so neither list is checked or modified, and
                // chamberFinder is not touched.
                return eAnalysisERROR.ERROR_ALG_NOT_FOUND;
            }

            // Each step returns its own error code; this method adds none apart from
            // ERROR_ALG_NOT_FOUND.
            return m_Algorithms[ind](input, ref output, pars);
        }

        /// <summary>
        /// It binds the algorithm key names with the corresponding methods (e.g. Ripping, RawCalculation etc)
        /// </summary>
        private static void InitAlgorithmList()
        {
            // Read from the table each time, so the bound always equals the current number of
            // names.
            int numAlgorithms = m_strAlgNames.Length;

            // The delegate array below must be at least this long. A name whose index lies past
            // the array's end would throw IndexOutOfRangeException in ExcuteAlgorithm. As written,
            // the two arrays line up entry for entry.
            m_iNumAlgorithms = numAlgorithms;
            // Entry i must be the routine for m_strAlgNames[i]. Inserting, removing or reordering
            // an entry in only one of the two arrays makes the name dispatch to a different
            // routine without any error.
            m_Algorithms = new AlgorithmDelegate[]{
                        new AlgorithmDelegate(PrimaryRippingM1),
                        new AlgorithmDelegate(SecondaryRippingM1),
                        new AlgorithmDelegate(Quality_ChamberUniformityByCV),
                        new AlgorithmDelegate(Quality_ReferenceStabilityByCV),
                        new AlgorithmDelegate(Quality_AmplificationBySlope),
                        new AlgorithmDelegate(Quality_BrightnessByStdLocalBackground),
                        new AlgorithmDelegate(QualityScore_WeightedFour),
                        new AlgorithmDelegate(QualityFactoring),
                        new AlgorithmDelegate(RawCalculation),
                        new AlgorithmDelegate(RatioOfReferences),
                        new AlgorithmDelegate(RatioByBkdgAndReferenceAverage),
                        new AlgorithmDelegate(RatioByReferenceAverage),
                        new AlgorithmDelegate(AutoCtThresholdGlobal),
                        new AlgorithmDelegate(AutoCtThresholdDetectors),
                        new AlgorithmDelegate(InputCtThresholdGlobal),
                        new AlgorithmDelegate(InputCtThresholdDetectors),
                        new AlgorithmDelegate(CtCalculation),
                        new AlgorithmDelegate(Quality_ChamberLocationConsistency),
                        new AlgorithmDelegate(QualityScore_MinimumOfFour),
                        new AlgorithmDelegate(QualityScore_MinimumOfTwo),
                        new AlgorithmDelegate(QualityScore_MinimumOfTwoWithCt),
                        new AlgorithmDelegate(QualityScore_ClippedWithCt),
                        new AlgorithmDelegate(FillSampleInfo), 
                        new AlgorithmDelegate(Quality_QualityMetric),
                        new AlgorithmDelegate(Quality_QualityMetricWithCorner),
                        new AlgorithmDelegate(CornerPoint),
                        new AlgorithmDelegate(BaselineRemoval),
                        new AlgorithmDelegate(BaselineConstantRemoval),
                        new AlgorithmDelegate(BaselineLinearRemoval),
                        new AlgorithmDelegate(DeltaCtSampleCalculation),
                        new AlgorithmDelegate(DeltaCtReagentCalculation),
                        new AlgorithmDelegate(DeltaDeltaCtCalculation),
                        new AlgorithmDelegate(FillSampleReferenceInfo),
                        new AlgorithmDelegate(FillReagentReferenceInfo),
                        new AlgorithmDelegate(CalibrationModelComputation),
                        new AlgorithmDelegate(CalibrationModelApplication),
                        new AlgorithmDelegate(FillDIDSampleInfo),
                        new AlgorithmDelegate(CtTargetHitMarking),
                        new AlgorithmDelegate(TargetHitCountingPerBlock),
                        new AlgorithmDelegate(CtTargetConcentrationComputingPerBlock),
                        new AlgorithmDelegate(FillSNPInfo),
                        new AlgorithmDelegate(AutoCrossTalkAndBackgroundCorrection),
                        new AlgorithmDelegate(SNPRatioOfReferences),
                        new AlgorithmDelegate(SelectCyclePoint),
                        new AlgorithmDelegate(SNPRatioDataNormalization),
                        new AlgorithmDelegate(SNPRatioDataIdentityComputation),
                        new AlgorithmDelegate(SNPRatioDataManualCorrection),
                        new AlgorithmDelegate(kMeansClustering),
                        new AlgorithmDelegate(ClusterAllelicIdentification),
                        new AlgorithmDelegate(AutoSNPCalling),
                        new AlgorithmDelegate(CombineAutoAndManualCalls),
                        new AlgorithmDelegate(FillSNPSampleInfo),
                        new AlgorithmDelegate(InitializeManualCalls),
                        new AlgorithmDelegate(EnumToSymbolCall),
                        new AlgorithmDelegate(SNPCallStatistics),
                        new AlgorithmDelegate(MarkShiftedChambers),
                        new AlgorithmDelegate(FillImmunoSampleInfo),
                        new AlgorithmDelegate(ImmunoWarpingCorrection),
                        new AlgorithmDelegate(PrimaryRippingM1Immuno),
                        new AlgorithmDelegate(SecondaryRippingM1Immuno),
                        new AlgorithmDelegate(CalculateDerivative),
                        new AlgorithmDelegate(CalculateTm),
                        new AlgorithmDelegate(RealTimePrimaryRippingM1),
                        new AlgorithmDelegate(RealTimeSecondaryRippingM1),
                        new AlgorithmDelegate(RatioTargetHitMarking),
                        new AlgorithmDelegate(EndPointQualityScore),
                        new AlgorithmDelegate(AutoCtThresholdPanel),
                        new AlgorithmDelegate(InputCtThresholdPanel),
                        new AlgorithmDelegate(RatioAutoThresholdGlobal),
                        new AlgorithmDelegate(RatioAutoThresholdPanel),
                        new AlgorithmDelegate(RatioUserThresholdGlobal),
                        new AlgorithmDelegate(RatioUserThresholdPanel),
                        new AlgorithmDelegate(MeltingCurveClustering),
                        new AlgorithmDelegate(InitialiseMCAManualGenotypingCalls),
	                    new AlgorithmDelegate(CombineMCAAutoAndManualCallsIntoFinalCalls),
	                    new AlgorithmDelegate(BaselineIndvLinearRemoval),
                        new AlgorithmDelegate(NormalizedRatioOfReferences),
                        new AlgorithmDelegate(MeltingCurveEnumToSymbolCall),
                        new AlgorithmDelegate(MeltingCurveCallStatistics),
                        new AlgorithmDelegate(SmoothCurves),
                        new AlgorithmDelegate(CalculateQPCRTms)
            };
        }

        //--------------------------------------------------------------------
        //
        // Analysis Algorithms
        //
        //-------------------------------------------------------------------
        /// <summary>
        /// Top layer method for Ripping algorithm
        /// </summary>
        private static eAnalysisERROR PrimaryRippingM1(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            // The output list must already hold one C2D2DBoxData when the call is made. Verify
            // checks the container the caller supplies; the ripping routine fills that container
            // and does not create it. The input list is not checked.
            TypeArray.Add("C2D2DBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                // Verify's more specific count or type result is dropped here. Any mismatch in the
                // output list yields this one code, and the ripping routine is never reached.
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            // chamberFinder is a public static field that nothing in this class assigns, so it
            // must be set before any step that uses it runs, or this call throws.
            return chamberFinder.PrimaryRippingM1(input, pars, ref output);
        }

        /// <summary>
        /// Same contract as PrimaryRippingM1: exactly one C2D2DBoxData in output, the input list
        /// passed through unchecked, and the generic mismatch code on failure.
        /// </summary>
        private static eAnalysisERROR SecondaryRippingM1(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            // output is passed on by ref. If the routine assigns a new ArrayList to it, that list,
            // and not the one just verified, reaches the caller of ExcuteAlgorithm.
            return chamberFinder.SecondaryRippingM1(input, pars, ref output);
        }

        /// <summary>
        /// Checks exactly what the two non-real-time ripping wrappers check. Only the chamberFinder
        /// routine that is called differs, so one pre-built output list shape serves all four
        /// ripping steps.
        /// </summary>
        private static eAnalysisERROR RealTimePrimaryRippingM1(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RealTimePrimaryRippingM1(input, pars, ref output);
        }

        /// <summary>
        /// Mirrors SecondaryRippingM1 in its check. An output list of any other length or element
        /// type is rejected before chamberFinder is used.
        /// </summary>
        private static eAnalysisERROR RealTimeSecondaryRippingM1(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RealTimeSecondaryRippingM1(input, pars, ref output);
        }

        /// <summary>
        /// Needs exactly one C2D2DBoxData input and exactly one C1D2DDouble output. The input is
        /// checked first, so when both lists are wrong only the input check runs. Both failures
        /// return the same generic code.
        /// </summary>
        private static eAnalysisERROR Quality_ChamberLocationConsistency(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that input is a sequence
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            // Verify reports either a count problem or a type problem, but this wrapper returns
            // one code for both, so the caller cannot tell them apart.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that output is a 1D_Dim_2 sequence of double
            //
            TypeArray.Clear();
            // TypeArray was cleared just before this, so the output is compared only against this
            // single name and not against the input names added earlier.
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_ChamberLocationConsistency(input, pars, ref output);
        }

        /// <summary>
        /// Same list shapes as Quality_ChamberLocationConsistency: one C2D2DBoxData in, one
        /// C1D2DDouble out, and the generic code on any failure.
        /// </summary>
        private static eAnalysisERROR Quality_ChamberUniformityByCV(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that input is a sequence
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that output is a 1D_Dim_2 sequence of double
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_ChamberUniformityByCV(input, pars, ref output);
        }

        /// <summary>
        /// Identical checks to Quality_ChamberUniformityByCV; only the routine reached on success
        /// differs.
        /// </summary>
        private static eAnalysisERROR Quality_ReferenceStabilityByCV(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that input is a sequence
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that output is a 1D_Dim_2 sequence of double
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_ReferenceStabilityByCV(input, pars, ref output);
        }

        /// <summary>
        /// This is the one quality metric here whose input is a C2D2DDouble instead of a
        /// C2D2DBoxData. The output is still one C1D2DDouble.
        /// </summary>
        private static eAnalysisERROR Quality_AmplificationBySlope(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that input is a sequence
            // 
            ArrayList TypeArray = new ArrayList();
            // Example: an input list holding one C2D2DBoxData fails here on type, although the
            // same list passes the input check of Quality_BrightnessByStdLocalBackground.
            TypeArray.Add("C2D2DDouble");
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that output is a 1D_Dim_2 sequence of double
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_AmplificationBySlope(input, pars, ref output);
        }

        /// <summary>
        /// Uses the input and output shapes shared with the CV-based quality steps: one
        /// C2D2DBoxData in, one C1D2DDouble out.
        /// </summary>
        private static eAnalysisERROR Quality_BrightnessByStdLocalBackground(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that input is a sequence
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that output is a 1D_Dim_2 sequence of double
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_BrightnessByStdLocalBackground(input, pars, ref output);
        }

        /// <summary>
        /// Needs exactly four C1D2DDouble inputs, the same type that the single-metric quality
        /// wrappers require as output, and writes into one C1D2DDouble output.
        /// </summary>
        private static eAnalysisERROR QualityScore_WeightedFour(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that the first argument is a sequence of 1D array of float
            // 

            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            // Count is compared first, so three or five inputs fail on count even if every element
            // is a C1D2DDouble.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Check the second argument
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.QualityScore_WeightedFour(input, pars, ref output);
        }

        /// <summary>
        /// Same input and output shapes as QualityScore_WeightedFour; the two differ only in the
        /// chamberFinder routine that is called.
        /// </summary>
        private static eAnalysisERROR QualityScore_MinimumOfFour(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that the first argument is a sequence of 1D array of float
            // 

            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Check the second argument
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.QualityScore_MinimumOfFour(input, pars, ref output);
        }

        /// <summary>
        /// Needs exactly two C1D2DDouble inputs. QualityScore_MinimumOfTwoWithCt takes the same two
        /// followed by a third.
        /// </summary>
        private static eAnalysisERROR QualityScore_MinimumOfTwo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that the first argument is a sequence of 1D array of float
            // 

            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");

            // Example: an input list of three C1D2DDouble elements fails here on count, because
            // only two names are expected.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Check the second argument
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.QualityScore_MinimumOfTwo(input, pars, ref output);
        }

        /// <summary>
        /// Here the input count selects which layout is expected, so the caller chooses between the
        /// two layouts by how many elements it supplies.
        /// </summary>
        private static eAnalysisERROR QualityScore_ClippedWithCt(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that the first argument is a sequence of 1D array of float
            // 

            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            // The last two inputs are optional as a pair. With 2 inputs only the first two types
            // are checked. With 4 the check is Double, Double, Double, then a C2D2DDouble. With 3
            // the expected count is 2, so Verify fails on count.
            if (input.Count >= 4)      //  For Global Calculation
            {
                TypeArray.Add("C1D2DDouble");
                TypeArray.Add("C2D2DDouble");
            }

            // Example: with five inputs the expected list still has four names, so Verify fails on
            // count.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Check the second argument
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.QualityScore_ClippedWithCt(input, pars, ref output);
        }

        /// <summary>
        /// Needs exactly three C1D2DDouble inputs and allows no optional elements, unlike
        /// QualityScore_ClippedWithCt.
        /// </summary>
        private static eAnalysisERROR QualityScore_MinimumOfTwoWithCt(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that the first argument is a sequence of 1D array of float
            // 

            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");

            // A two-element list, which QualityScore_MinimumOfTwo accepts, fails here on count.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Check the second argument
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.QualityScore_MinimumOfTwoWithCt(input, pars, ref output);
        }

        /// <summary>
        /// Copies each box's ave value into a ushort grid without calling chamberFinder, so this
        /// step runs even when chamberFinder is unset.
        /// </summary>
        private static eAnalysisERROR RawCalculation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs is a sequence of C2D2DBoxData
            //
            ArrayList TypeArray = new ArrayList();
            // Input and output each hold one element, and both are cast below without further
            // checks, so these checks guard the casts.
            TypeArray.Add("C2D2DBoxData");

            // Failure here returns the input-specific code, whereas the ripping and quality
            // wrappers return the generic one.
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify that $output is a 2D_Dim_2 sequence of <unsigned short>
            //
            TypeArray.Clear();
            // The output container must already be present in the list. This method fills the
            // container's cells but never creates the outer C2D2DUshort.
            TypeArray.Add("C2D2DUshort");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            //
            // Conversion: C2D2DBoxData --> C2D2DUshort
            //
            C2D2DBoxData tmpSrc = (C2D2DBoxData)input[0];
            // tmpDst refers to the object held in output[0], so writing through it fills the
            // caller's container in place. The output list itself is neither replaced nor resized.
            C2D2DUshort tmpDst = (C2D2DUshort)output[0];

            //
            // Convert mode (1-bit, 2-bit, 4-bit, 6-bit, 8-bit, 10-bit)
            //
            int mode = 0;
            // Each of pars[0..5] must be a boxed int. Unboxing a long, short or other boxed type
            // with (int) throws InvalidCastException. Fewer than six pars throw
            // ArgumentOutOfRangeException.
            if ((int)pars[0] != 0)
            {
                // 1 bit
                mode |= 0x00000001;
            }

            if ((int)pars[1] != 0)
            {
                // 2 bit
                mode |= 0x00000002;
            }

            if ((int)pars[2] != 0)
            {
                // 4 bit
                mode |= 0x00000004;
            }

            if ((int)pars[3] != 0)
            {
                // 6 bit
                mode |= 0x00000008;
            }

            if ((int)pars[4] != 0)
            {
                // 8 bit
                mode |= 0x00000010;
            }
            if ((int)pars[5] != 0)
            {
                // 10 bit
                mode |= 0x00000020;
            }

            //
            // Start conversion
            //
            for (int di1 = 0; di1 < (int)tmpSrc.Dim[2]; ++di1)
            {
                // The outer grid is walked using Dim[2] and Dim[3] of the source. tmpDst.m_data
                // must already be at least that large, since only its cells are created here.
                // Example: Dim[2] = 2 and Dim[3] = 3 visit six positions, (0,0) through (1,2).
                for (int di2 = 0; di2 < (int)tmpSrc.Dim[3]; ++di2)
                {
                    // Each destination cell is rebuilt from this box grid's own Dim. Inner grids
                    // may therefore differ in size from one outer position to the next, and any
                    // matrix an earlier run left at that position is replaced.
                    C2DBoxData	subSrc = tmpSrc.m_data[di1, di2];
                    
                    //
                    // Build the dst matrix ($output)
                    //
                    tmpDst.m_data[di1, di2] = new C2DUshort(subSrc.Dim);

                    //
                    // Init
                    tmpDst.m_data[di1, di2].Init();

                    //
                    // Computation loop
                    //
                    for (int ri = 0; ri < (int)subSrc.Dim[0]; ++ri)
                    {
                        // The row bound is Dim[0] and the column bound is Dim[1] of the same
                        // subSrc whose Dim sized the destination matrix just created.
                        for (int ci = 0; ci < (int)subSrc.Dim[1]; ++ci)
                        {
                            // Only the ave field of each box is carried over; the other box
                            // statistics are dropped by this conversion.
                            tmpDst.m_data[di1, di2].m_data[ri, ci] = subSrc.m_data[ri, ci].ave;
                        }
                    }
                }
            }


            // RawCalculation is the only step here that does its own work instead of delegating to
            // chamberFinder.
            return eAnalysisERROR.NOERROR;
        }

        /// <summary>
        /// Takes one C2D2DBoxData in and one C2D2DDouble out. A failure returns the input-specific
        /// or output-specific code, and the routine takes its arguments as (input, ref output,
        /// pars).
        /// </summary>
        private static eAnalysisERROR RatioOfReferences(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            // Count is checked as well as type, so an output list carrying an extra container
            // fails here.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.RatioOfReferences(input, ref output, pars);
        }

        /// <summary>
        /// Same shapes, error codes and argument order as RatioOfReferences.
        /// </summary>
        private static eAnalysisERROR NormalizedRatioOfReferences(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.NormalizedRatioOfReferences(input, ref output, pars);
        }

        /// <summary>
        /// Same shapes and error codes as RatioOfReferences; only the chamberFinder routine
        /// differs.
        /// </summary>
        private static eAnalysisERROR RatioByBkdgAndReferenceAverage(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.RatioByBkdgAndReferenceAverage(input, ref output, pars);
        }

        /// <summary>
        /// Identical checks to RatioByBkdgAndReferenceAverage.
        /// </summary>
        private static eAnalysisERROR RatioByReferenceAverage(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.RatioByReferenceAverage(input, ref output, pars);
        }

        /// <summary>
        /// Input and output each hold exactly one C2D2DDouble. Nothing here requires them to be
        /// different list objects, so one list passed as both would pass both checks.
        /// </summary>
        private static eAnalysisERROR SmoothCurves(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.SmoothCurves(input, ref output, pars);
        }

        /// <summary>
        /// Needs two C1D2DDouble inputs and one C2DDouble output. That output type is the one
        /// CtCalculation takes as its second input.
        /// </summary>
        private static eAnalysisERROR AutoCtThresholdGlobal(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            // A C2D2DDouble or C1D2DDouble here fails, because the name must be exactly C2DDouble.
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            // The Ct threshold routines take (pars, input, ref output); the argument order differs
            // from the ripping and quality routines.
            return chamberFinder.AutoCtThresholdGlobal(pars, input, ref output);
        }

        /// <summary>
        /// Same shapes, error codes and argument order as AutoCtThresholdGlobal.
        /// </summary>
        private static eAnalysisERROR AutoCtThresholdDetectors(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.AutoCtThresholdDetectors(pars, input, ref output);
        }

        /// <summary>
        /// Checks only the single C2DDouble output. The input list may have any length and content
        /// when it reaches chamberFinder.
        /// </summary>
        private static eAnalysisERROR InputCtThresholdGlobal(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the output
            //
            ArrayList TypeArray = new ArrayList();
            // Only the output is checked; the input is passed through unverified, so the routine
            // itself must cope with whatever the caller supplies.
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.InputCtThresholdGlobal(pars, input, ref output);
        }

        /// <summary>
        /// Same single-output check and error code as InputCtThresholdGlobal.
        /// </summary>
        private static eAnalysisERROR InputCtThresholdDetectors(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the output
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.InputCtThresholdDetectors(pars, input, ref output);
        }

        /// <summary>
        /// Same checks as AutoCtThresholdGlobal and AutoCtThresholdDetectors: two C1D2DDouble
        /// inputs and one C2DDouble output.
        /// </summary>
        private static eAnalysisERROR AutoCtThresholdPanel(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.AutoCtThresholdPanel(pars, input, ref output);
        }

        /// <summary>
        /// Same single-output check as the other InputCtThreshold wrappers, with the input left
        /// unchecked.
        /// </summary>
        private static eAnalysisERROR InputCtThresholdPanel(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the output
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.InputCtThresholdPanel(pars, input, ref output);
        }

        /// <summary>
        /// This is the only wrapper that never returns a type-mismatch code, so every result from
        /// this step comes from chamberFinder.
        /// </summary>
        private static eAnalysisERROR QualityFactoring(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            // No type checks are made, so input and output shapes are entirely up to
            // QualityFactoring.
            return chamberFinder.QualityFactoring(pars, input, ref output);
        }

        /// <summary>
        /// Needs three inputs in the order C2D2DDouble, C2DDouble, C1D2DDouble. The second has the
        /// type that the Ct threshold wrappers require as output.
        /// </summary>
        private static eAnalysisERROR CtCalculation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Check the output
            //
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            // The output holds either one C1D2DDouble or two. Any count above 1 expects exactly
            // two, so 3 or more fails the count check.
            if (output.Count > 1 )
            {
                TypeArray.Add("C1D2DDouble");
            }
            // Example: an output list of three C1D2DDouble elements is compared against two names
            // and fails on count.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            // Ct takes its arguments as (input, ref output, pars), unlike the (input, pars, ref
            // output) order used by most other routines.
            return chamberFinder.Ct(input, ref output, pars);
        }

        private static eAnalysisERROR CalibrationModelComputation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            // Seven inputs. CalibrationModelApplication uses the same layout except that position
            // 5 holds a C2DCalibrationModel in place of the C1D2DByte.
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DByte");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // verify the output
            //
            TypeArray.Clear();
            // The output is a single C2DCalibrationModel, the same type that
            // CalibrationModelApplication requires at input position 5.
            TypeArray.Add("C2DCalibrationModel");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                // Input failures here return the generic code, but output failures return the
                // output-specific one.
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.CalibrationModelComputation(input, pars, ref output);
        }

        /// <summary>
        /// Shares the seven-element input layout of CalibrationModelComputation except at position
        /// 5. It writes one C1D2DDouble output instead of a calibration model.
        /// </summary>
        private static eAnalysisERROR CalibrationModelApplication(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DString");
            // A C1D2DByte here, which CalibrationModelComputation takes, fails this check.
            TypeArray.Add("C2DCalibrationModel");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.CalibrationModelApplication(input, pars, ref output);
        }

        private static eAnalysisERROR FillSampleInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            // Only the output shape is checked. The caller must pre-populate all eight containers
            // in exactly this order.
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                // The input is never checked, so a mismatch can only come from the output list.
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillSampleInfo(input, pars, ref output);
        }

        /// <summary>
        /// Takes seven outputs with a C2DInt at position 4. Compare FillSampleInfo, which takes
        /// eight outputs and no int container.
        /// </summary>
        private static eAnalysisERROR FillDIDSampleInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            // Seven output containers, in this order, must be supplied by the caller; the input is
            // unchecked.
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DString");
            TypeArray.Add("C1D2DString");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillDIDSampleInfo(input, pars, ref output);
        }

        /// <summary>
        /// Like FillDIDSampleInfo, this takes seven outputs, but the layouts differ, so one
        /// pre-built output list cannot serve both.
        /// </summary>
        private static eAnalysisERROR FillSNPSampleInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            // Seven output containers, with the single C1D2DString in fourth place.
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillSNPSampleInfo(input, pars, ref output);
        }

        /// <summary>
        /// Checks only that output holds a single C1D2DInt; input and pars go through unchecked.
        /// </summary>
        private static eAnalysisERROR InitialiseMCAManualGenotypingCalls(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DInt");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.InitialiseMCAManualGenotypingCalls(input, pars, ref output);
        }

        /// <summary>
        /// Takes two C1D2DInt inputs and a C1D2DDouble, and writes one C1D2DInt, the same type
        /// InitialiseMCAManualGenotypingCalls fills.
        /// </summary>
        private static eAnalysisERROR CombineMCAAutoAndManualCallsIntoFinalCalls(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // verify the output
            //
            TypeArray.Clear();
            // Input failures return the input-specific code, but output failures return the
            // generic one.
            TypeArray.Add("C1D2DInt");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.CombineMCAAutoAndManualCallsIntoFinalCalls(input, pars, ref output);
        }

        /// <summary>
        /// Checks only that output holds a single C2DInt, the type CombineAutoAndManualCalls
        /// requires at its first two input positions.
        /// </summary>
        private static eAnalysisERROR InitializeManualCalls(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DInt");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.InitializeManualCalls(input, pars, ref output);
        }

        /// <summary>
        /// Takes one C2D2DDouble in and one C1D2DDouble out. Quality_QualityMetricWithCorner takes
        /// the same plus a C1D2DInt.
        /// </summary>
        private static eAnalysisERROR Quality_QualityMetric(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify that the output is a pointer to a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_QualityMetric(input, pars, ref output);
        }

        /// <summary>
        /// The second input must be a C1D2DInt, the same type that CornerPoint requires as its
        /// first output.
        /// </summary>
        private static eAnalysisERROR Quality_QualityMetricWithCorner(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            // A single-element input list, which Quality_QualityMetric accepts, fails here on
            // count.
            TypeArray.Add("C1D2DInt");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify that the output is a pointer to a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.Quality_QualityMetricWithCorner(input, pars, ref output);
        }


        /// <summary>
        /// Follows the same pattern as PrimaryRippingM1, but the output container must be a
        /// C2D2DTwoDyeBoxData, so a C2D2DBoxData fails.
        /// </summary>
        private static eAnalysisERROR PrimaryRippingM1Immuno(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DTwoDyeBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.PrimaryRippingM1Immuno(input, pars, ref output);
        }

        /// <summary>
        /// Mirrors the check in PrimaryRippingM1Immuno.
        /// </summary>
        private static eAnalysisERROR SecondaryRippingM1Immuno(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Check data type
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DTwoDyeBoxData");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SecondaryRippingM1Immuno(input, pars, ref output);
        }

        /// <summary>
        /// The input must be a single C2D2DTwoDyeBoxData, the type that the Immuno ripping wrappers
        /// require as output.
        /// </summary>
        private static eAnalysisERROR ImmunoWarpingCorrection(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DTwoDyeBoxData
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DTwoDyeBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify that the output is six C1D2DInt followed by a C1D2DDouble
            //
            TypeArray.Clear();
            // Six C1D2DInt outputs followed by one C1D2DDouble; the order is fixed because Verify
            // compares by position.
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");
            // Example: a list with the C1D2DDouble first fails at position 0, and one with only
            // five C1D2DInt fails on count.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.ImmunoWarpingCorrection(input, pars, ref output);
        }

        private static eAnalysisERROR FillImmunoSampleInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // verify the output
            //
            ArrayList TypeArray = new ArrayList();
            // Ten output containers, in this order; the input is unchecked.
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C1D2DString");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DString");
            // The C1D2DString entries sit at positions 2, 5, 6 and 7, position 1 is the only
            // C2DDouble, and every other position is a C2DString.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillImmunoSampleInfo(input, pars, ref output);
        }

        /// <summary>
        /// Shared check for every step. The list lengths must be equal first, which makes every
        /// position required; a shorter or longer list returns ERROR_DATATYPE_NOT_MATCH_COUNT. Each
        /// element is then compared by its short runtime type name only: namespace is ignored, case
        /// must match, and a subclass or interface does not match its base type's name.
        /// </summary>
        private static eAnalysisERROR Verify(ArrayList input, ArrayList DataTypeList)
        {
            // Comparing counts first means a list with an extra or missing trailing element fails
            // here even if every element present has the right type. The optional-element branches
            // in the callers rely on this. A null list argument throws NullReferenceException at
            // this point.
            if (input.Count != DataTypeList.Count)
            {
                // Every wrapper in this class replaces this code with its own, so it never leaves
                // the class.
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_COUNT;
            }

            // Set at the first mismatching position. The loop stops there, so later positions are
            // never inspected.
            bool bError = false;

            // Positions are compared pairwise in order, so two lists with the same types in a
            // different order fail. Example: expected C1D2DInt then C1D2DDouble, supplied
            // C1D2DDouble then C1D2DInt, fails at position 0.
            for (int ind = 0; ind < input.Count; ++ind)
            {
                // input[ind] must not be null, because GetType is called on it.
                if (!input[ind].GetType().Name.Equals(DataTypeList[ind]))
                {
                    bError = true;
                    break;
                }
            }

            if (bError)
            {
                // Every type mismatch returns this one code, even when the list being checked is
                // an output list. Callers replace it with their own code, so only the fact of
                // failure reaches ExcuteAlgorithm.
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            // Two empty lists would also reach here, although no wrapper passes an empty expected
            // list.
            return eAnalysisERROR.NOERROR;
        }


        /// <summary>
        /// Takes one C2D2DDouble in and two outputs, a C1D2DInt and a C1D2DDouble. Every failure
        /// returns the generic code.
        /// </summary>
        private static eAnalysisERROR CornerPoint(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // Two output containers, in the order int then double.
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");        
            
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.CornerPoint(input, pars, ref output);
        }

        private static eAnalysisERROR BaselineRemoval(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            // Three inputs, in this order: the curves, a C1D2DInt and a C1D2DDouble. The same
            // shape is shared by all the baseline removal steps.
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // The outputs are a C2D2DDouble and a C1D2DDouble. All four baseline wrappers check
            // these same two.
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DDouble");               

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.BaselineRemoval(input, pars, ref output);
        }

        /// <summary>
        /// The checks are identical to BaselineRemoval; only the chamberFinder routine called
        /// differs.
        /// </summary>
        private static eAnalysisERROR BaselineConstantRemoval(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DDouble");             


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.BaselineConstantRemoval(input, pars, ref output);
        }

        /// <summary>
        /// Same checks again as BaselineRemoval, with the generic code on either failure.
        /// </summary>
        private static eAnalysisERROR BaselineLinearRemoval(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DDouble");             


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.BaselineLinearRemoval(input, pars, ref output);
        }

        /// <summary>
        /// Individual baseline linear removal
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        private static eAnalysisERROR BaselineIndvLinearRemoval(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            // Same three-input and two-output shapes as the other baseline removal wrappers.
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DDouble");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.BaselineIndvLinearRemoval(input, pars, ref output);
        }

        private static eAnalysisERROR DeltaCtSampleCalculation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            // Input and output have the identical four-element shape Double, Double, Bool, Byte.
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");         

            // An output list with a fifth element fails here. Only DeltaDeltaCtCalculation accepts
            // a fifth output.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.DeltaCtSampleCalculation(input, pars, ref output);
        }

        /// <summary>
        /// Same four-element input and output checks as DeltaCtSampleCalculation.
        /// </summary>
        private static eAnalysisERROR DeltaCtReagentCalculation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.DeltaCtReagentCalculation(input, pars, ref output);
        }

        private static eAnalysisERROR DeltaDeltaCtCalculation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify the input
            //
            ArrayList TypeArray = new ArrayList();
            // The input is two of the four-element groups used by the DeltaCt steps, placed back
            // to back.
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DBool");
            TypeArray.Add("C1D2DByte");
            // The output holds either four or five elements, and a fifth must be a C1D2DDouble;
            // six or more fails the count check.
            if (output.Count > 4)
            {
                TypeArray.Add("C1D2DDouble");
            }       

            // Example: five outputs ending in a C1D2DInt fail at position 4, while five ending in
            // a C1D2DDouble pass.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.DeltaDeltaCtCalculation(input, pars, ref output);
        }

        /// <summary>
        /// Checks only the single C2DString output; the input is passed on unchecked.
        /// </summary>
        private static eAnalysisERROR FillSampleReferenceInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $output is a C2DString
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DString");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillSampleReferenceInfo(input, pars, ref output);
        }

        /// <summary>
        /// Checks only the single C1D2DString output; the input is passed on unchecked.
        /// </summary>
        private static eAnalysisERROR FillReagentReferenceInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $output is a C1D2DString
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DString");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillReagentReferenceInfo(input, pars, ref output);
        }

        /// <summary>
        /// Needs a C1D2DDouble then a C1D2DByte as input, and writes one C1D2DBool, the type
        /// TargetHitCountingPerBlock requires as input.
        /// </summary>
        private static eAnalysisERROR CtTargetHitMarking(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C1D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DByte");


            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DBool
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DBool");            


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.CtTargetHitMarking(input, pars, ref output);
        }

        /// <summary>
        /// Takes a C2D2DDouble then a C1D2DByte as input, and one C1D2DDouble as output.
        /// </summary>
        private static eAnalysisERROR RatioAutoThresholdGlobal(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DByte");


            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RatioAutoThresholdGlobal(input, pars, ref output);
        }
        /// <summary>
        /// Same checks as RatioAutoThresholdGlobal.
        /// </summary>
        private static eAnalysisERROR RatioAutoThresholdPanel(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DByte");


            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RatioAutoThresholdPanel(input, pars, ref output);
        }
        /// <summary>
        /// Only the output is checked; the user threshold presumably comes through pars or input,
        /// neither of which is verified.
        /// </summary>
        private static eAnalysisERROR RatioUserThresholdGlobal(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $output is a C1D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            // Any element beyond the single C1D2DDouble fails the count check.
            TypeArray.Add("C1D2DDouble");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RatioUserThresholdGlobal(input, pars, ref output);
        }
        /// <summary>
        /// Same single-output check as RatioUserThresholdGlobal.
        /// </summary>
        private static eAnalysisERROR RatioUserThresholdPanel(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $output is a C1D2DDouble
            //
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RatioUserThresholdPanel(input, pars, ref output);
        }
        /// <summary>
        /// Takes three inputs, a C2D2DDouble, a C1D2DByte and a C1D2DDouble, and one C1D2DBool
        /// output, the same output type as CtTargetHitMarking.
        /// </summary>
        private static eAnalysisERROR RatioTargetHitMarking(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DByte");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DBool
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DBool");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.RatioTargetHitMarking(input, pars, ref output);
        }

        /// <summary>
        /// Takes one C2D2DBoxData in and one C1D2DDouble out, the same shapes as the CV-based
        /// quality steps.
        /// </summary>
        private static eAnalysisERROR EndPointQualityScore(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DBoxData
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DBoxData");
            

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");            


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.EndPointQualityScore(input, pars, ref output);
        }

        /// <summary>
        /// The single C1D2DBool input has the type that both hit-marking wrappers write. The output
        /// is one C2DInt.
        /// </summary>
        private static eAnalysisERROR TargetHitCountingPerBlock(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C1D2DBool
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DBool");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C2DInt
            //
            TypeArray.Clear();
            TypeArray.Add("C2DInt");            


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.TargetHitCountingPerBlock(input, pars, ref output);
        }

        /// <summary>
        /// The input is a C2DInt, the type TargetHitCountingPerBlock writes, followed by a
        /// C1D2DDouble.
        /// </summary>
        private static eAnalysisERROR CtTargetConcentrationComputingPerBlock(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2DInt
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DInt");
            TypeArray.Add("C1D2DDouble");           


            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // Two outputs; the second is a one-dimensional C1DString.
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C1DString");            


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.CtTargetConcentrationComputingPerBlock(input, pars, ref output);
        }

        /// <summary>
        /// This function Marks shifted chambers
        /// </summary>
        /// <param name="input">input $expData</param>
        /// <param name="output">output $shiftedChambers</param>
        /// <param name="pars">pars</param>
        /// <returns></returns>
        private static eAnalysisERROR MarkShiftedChambers(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $input is a C2D2DBoxData
            // 
            ArrayList TypeArray = new ArrayList();
            // Takes a single C2D2DBoxData input, the same input the quality wrappers take.
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C2DBool
            //
            TypeArray.Clear();
            // The output must be a two-dimensional C2DBool, not the C1D2DBool used by the
            // hit-marking steps.
            TypeArray.Add("C2DBool");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.MarkShiftedChambers(input, pars, ref output);
        }

        /// <summary>
        /// Fill SNP INFO
        /// </summary>
        /// <param name="input">input</param>
        /// <param name="output">output</param>
        /// <param name="pars">pars</param>
        /// <returns></returns>
        private static eAnalysisERROR FillSNPInfo(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $output is a C1D2DString
            //
            ArrayList TypeArray = new ArrayList();
            // Checks only the single C1D2DString output, the same check as
            // FillReagentReferenceInfo.
            TypeArray.Add("C1D2DString");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.FillSNPInfo(input, pars, ref output);
        }

        /// <summary>
        /// This function computes cross talk and background corrections
        /// </summary>
        /// <param name="input"> input $expData</param>
        /// <param name="output">output $pureFluor</param>
        /// <param name="pars">pars</param>
        /// <returns></returns>
        private static eAnalysisERROR AutoCrossTalkAndBackgroundCorrection(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $input is a C2D2DBoxData
            // 
            ArrayList TypeArray = new ArrayList();
            // Takes a single C2D2DBoxData input. Failures on either list return the generic code.
            TypeArray.Add("C2D2DBoxData");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2D2DUshort
            //
            TypeArray.Clear();
            // The output is a C2D2DUshort, the type that RawCalculation writes and
            // SNPRatioOfReferences requires as input.
            TypeArray.Add("C2D2DUshort");


            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            return chamberFinder.AutoCrossTalkAndBackgroundCorrection(input, pars, ref output);
        }
        /// <summary>
        /// This function Computes SNP ratio of reference images
        /// </summary>
        /// <param name="input">$pureFluor</param>
        /// <param name="output">$ratioOfRef</param>
        /// <param name="pars">pars</param>
        /// <returns></returns>
        private static eAnalysisERROR SNPRatioOfReferences(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $input is a C2D2DUshort
            // 
            ArrayList TypeArray = new ArrayList();
            // The input must be a C2D2DUshort, not the C2D2DBoxData that RatioOfReferences takes.
            // The output is one C2D2DDouble.
            TypeArray.Add("C2D2DUshort");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SNPRatioOfReferences(input, pars, ref output);
        }
        /// <summary>
        /// Takes one C2D2DDouble in and one C1D2DDouble out.
        /// </summary>
        private static eAnalysisERROR SelectCyclePoint(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $input is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SelectCyclePoint(input, pars, ref output);
        }
        private static eAnalysisERROR SNPRatioDataNormalization(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1. SNPRatio 2.pointFlags 3.spec 4. referenceMarks (optional)
            // 
            ArrayList TypeArray = new ArrayList();
            // The three required inputs come in the order C1D2DDouble, C2DInt, C2DString.
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DString");
            // The fourth input, the reference marks, is optional. Supplying it as anything other
            // than a C2DBool fails the check.
            if (input.Count > 3)
            {
                TypeArray.Add("C2DBool");
            }           

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SNPRatioDataNormalization(input, pars, ref output);
        }

        /// <summary>
        /// Input and output are each a single C1D2DDouble.
        /// </summary>
        private static eAnalysisERROR SNPRatioDataIdentityComputation(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.normSNPRatio 
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SNPRatioDataIdentityComputation(input, pars, ref output);
        }

        /// <summary>
        /// Same single-element checks as SNPRatioDataIdentityComputation.
        /// </summary>
        private static eAnalysisERROR SNPRatioDataManualCorrection(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.normSNPRatio 
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C1D2DDouble
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SNPRatioDataManualCorrection(input, pars, ref output);
        }

        private static eAnalysisERROR kMeansClustering(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.SNPRatios 2.spec 3.Common Flags 
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DString");
            // Same optional fourth C2DBool as in SNPRatioDataNormalization; three inputs are the
            // minimum.
            if (input.Count > 3)
            {
                TypeArray.Add("C2DBool");
            }

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2DClusterModel
            //
            TypeArray.Clear();
            // The output is one C2DClusterModel, the type that ClusterAllelicIdentification and
            // AutoSNPCalling require at input position 1.
            TypeArray.Add("C2DClusterModel");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.kMeansClustering(input, pars, ref output);
        }

        private static eAnalysisERROR ClusterAllelicIdentification(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.SNPRatios 2.clusterModel 3.Common Flags (optional)
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C2DClusterModel");
            // The C2DBool flags are optional at position 3. Only 2 or 3 inputs pass.
            if (input.Count > 2)
            {
                TypeArray.Add("C2DBool");
            }

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2DClusterModel, a C1DInt and a C1DDouble
            //
            TypeArray.Clear();
            // Three outputs: the updated cluster model, then a C1DInt and a C1DDouble.
            TypeArray.Add("C2DClusterModel");// newClusterModel
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DDouble");

            // Example: three outputs with the C1DDouble before the C1DInt fail at position 1.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.ClusterAllelicIdentification(input, pars, ref output);
        }

        private static eAnalysisERROR AutoSNPCalling(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.SNPRatios 2.clusterModel 3.Common Flags (optional)
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C2DClusterModel");
            // Same input shape as ClusterAllelicIdentification: 2 inputs, or 3 with a trailing
            // C2DBool.
            if (input.Count > 2)
            {
                TypeArray.Add("C2DBool");
            }

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2DInt and a C2DDouble
            //
            TypeArray.Clear();
            // The outputs are a C2DInt and a C2DDouble, two-dimensional containers and not the C1D
            // ones that ClusterAllelicIdentification takes.
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.AutoSNPCalling(input, pars, ref output);
        }

        private static eAnalysisERROR SNPCallStatistics(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.manualAndAutoCallList 2.autoCallList 3.noCallCTThreshold  
            // 
            ArrayList TypeArray = new ArrayList();
            // Inputs are two C2DInt call grids, then a C2DDouble.
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify the output statistics
            //
            TypeArray.Clear();
            // Eight outputs: two C1DDouble followed by six C1DInt.
            TypeArray.Add("C1DDouble");
            TypeArray.Add("C1DDouble");
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DInt");
            TypeArray.Add("C1DInt");


            // Example: an output list of seven or nine elements fails on count.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.SNPCallStatistics(input, pars, ref output);
        }

        private static eAnalysisERROR CombineAutoAndManualCalls(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.manualCalls 2.autoCalls 3.noCallCTThreshold  4.CommonFlags
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DInt");
            TypeArray.Add("C2DDouble");
            // The fourth input, the common flags, is optional; 3 or 4 inputs pass.
            if (input.Count > 3)
            {
                TypeArray.Add("C2DBool");
            }

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2DInt
            //
            TypeArray.Clear();
            // Takes a single C2DInt output, the same type as the first two inputs.
            TypeArray.Add("C2DInt");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.CombineAutoAndManualCalls(input, pars, ref output);
        }

        /// <summary>
        /// The input is one C2DInt, optionally followed by a C1D2DString. The output is one or two
        /// C2DString.
        /// </summary>
        private static eAnalysisERROR EnumToSymbolCall(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.manualAndAutoCallList 2.CommonFlags
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2DInt");
            // The C1D2DString second input is optional.
            if (input.Count > 1)
            {
                TypeArray.Add("C1D2DString");
            }


            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a C2DString  3. Common Flags (optional)
            //
            TypeArray.Clear();
            // Example: one input with two outputs passes, and so do two inputs with one output,
            // because the two lengths are checked separately.
            TypeArray.Add("C2DString");
            // The output holds one C2DString or two. Its length is checked independently of the
            // input length.
            if (output.Count > 1)
            {
                TypeArray.Add("C2DString");
            }

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.EnumToSymbolCall(input, pars, ref output);
        }

        /// <summary>
        /// Takes two inputs, a C2D2DDouble and a C2DString, and the routine takes (input, ref
        /// output, pars). Failures return the input-specific or output-specific code.
        /// </summary>
        private static eAnalysisERROR CalculateDerivative(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C2DString");
            
            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // Four outputs, in the order C2D2DDouble, C2DDouble, C2DDouble, C2D2DDouble.
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C2D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.CalculateDerivative(input, ref output, pars);
        }

        /// <summary>
        /// Takes a single C2D2DDouble input with the four outputs below. The arguments go to the
        /// routine as (input, ref output, pars).
        /// </summary>
        private static eAnalysisERROR CalculateTm(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // Four outputs; the third is the only int one.
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.CalculateTm(input, ref output, pars);
        }

        /// <summary>
        /// Takes the same single C2D2DDouble input as CalculateTm, but the outputs differ: three
        /// C1D2DDouble then a C1D2DByte, with no int output.
        /// </summary>
        private static eAnalysisERROR CalculateQPCRTms(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C2D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // Four outputs; the last is a C1D2DByte.
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DByte");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.CalculateQPCRTms(input, ref output, pars);
        }

        private static eAnalysisERROR MeltingCurveClustering(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify that $inputs[0] is a C2D2DDouble
            // 
            ArrayList TypeArray = new ArrayList();
            // Six inputs, in this fixed order; a missing or extra one fails the count check.
            TypeArray.Add("C2D2DDouble");
            TypeArray.Add("C1D2DDouble");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C2DString");
            TypeArray.Add("C2DDouble");
            TypeArray.Add("C2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_INPUT;
            }

            //
            // Verify the output
            //
            TypeArray.Clear();
            // The outputs are a C1D2DInt and a C1D2DDouble. The first is the same type that
            // CombineMCAAutoAndManualCallsIntoFinalCalls reads at its first two positions.
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH_OUTPUT;
            }

            return chamberFinder.MeltingCurveClustering(input, ref output, pars);
        }

        /// <summary>
        /// Takes a single C1D2DInt in and a single C1D2DString out. Both failures return the
        /// generic code.
        /// </summary>
        private static eAnalysisERROR MeltingCurveEnumToSymbolCall(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            ArrayList TypeArray = new ArrayList();
            TypeArray.Add("C1D2DInt");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            //
            // Verify that $output is a C1D2DString
            //
            TypeArray.Clear();
            TypeArray.Add("C1D2DString");
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.MeltingCurveEnumToSymbolCall(input, pars, ref output);
        }

        private static eAnalysisERROR MeltingCurveCallStatistics(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            //
            // Verify inputs list:  1.manualCalls 2.autoCalls 3.Tm 
            // 
            ArrayList TypeArray = new ArrayList();
            // The inputs are two C1D2DInt then a C1D2DDouble, the same layout that
            // CombineMCAAutoAndManualCallsIntoFinalCalls requires.
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DInt");
            TypeArray.Add("C1D2DDouble");

            if (Verify(input, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }
            //
            // Verify that $output is a list of C1D1DDouble and C1D1DInt
            //
            TypeArray.Clear();
            // Fifteen outputs: two C1D1DDouble followed by thirteen C1D1DInt. The count must match
            // exactly.
            TypeArray.Add("C1D1DDouble");
            TypeArray.Add("C1D1DDouble");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");
            TypeArray.Add("C1D1DInt");

            // Example: fourteen outputs fail on count, and fifteen with a C1D1DDouble at position
            // 2 fail at that position.
            if (Verify(output, TypeArray) != eAnalysisERROR.NOERROR)
            {
                return eAnalysisERROR.ERROR_DATATYPE_NOT_MATCH;
            }

            return chamberFinder.MeltingCurveCallStatistics(input, pars, ref output);
        }
    }
}
