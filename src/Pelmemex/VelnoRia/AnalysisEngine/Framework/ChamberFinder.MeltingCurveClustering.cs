using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.ErrorHandle;//This is for the error code
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	public partial class ChamberFinder
	{		
        /// <summary>
        /// Estimates noise for chamber (x, y) in color c as a population standard deviation of
        /// dCurves over two windows on either side of nMaxLoc. The window offsets are converted
        /// from nSensitivityRange in temperature units into step counts using the chip's
        /// temperature resolution. When both windows hold more than one sample, the result is the
        /// mean of the two deviations. When only one does, that one is returned, and when neither
        /// does, 0 is returned.
        /// </summary>
        private double GetSensitivityStd(C2D2DDouble dCurves, int nSensitivityRange, int nMaxLoc, int c, int x, int y)
        {
            double chipBasedTemperatureResolution = 0;
            double global_dwmeltingStart = 0;
            double global_dwmeltingEnd = 0;
            // Only the resolution feeds the calculation below; it turns temperature distances into
            // step offsets.
            m_chipRun.GetMeltingTemperatureRange(ref global_dwmeltingStart, ref global_dwmeltingEnd, ref chipBasedTemperatureResolution);

            // Offsets are rounded to the nearest step and forced to at least 1, so the peak sample
            // itself never falls inside a window. Example: nSensitivityRange 2 and resolution 0.5
            // give Plus = (int)(4 + 0.5) = 4 and Minus = (int)(8 + 0.5) = 8. The windows then
            // cover steps nMaxLoc-8..nMaxLoc-4 and nMaxLoc+4..nMaxLoc+8, five samples each.
            int nSensitivityRangePlus = Math.Max(1, (int)(nSensitivityRange / chipBasedTemperatureResolution + 0.5));
            // With coarse resolution both offsets can clamp to 1. Example: resolution 10 with
            // nSensitivityRange 2 gives 1 and 1, so each window holds a single step, neither
            // reaches Count > 1, and the method returns 0.
            int nSensitivityRangeMinus = Math.Max(1, (int)((nSensitivityRange + 2) / chipBasedTemperatureResolution + 0.5));

            double dTempSum = 0, dTempSumSquare = 0;
            int Count = 0;
            // Left window. Steps before index 0 are skipped, so near the start of the curve the
            // window shrinks and may hold too few samples to be used.
            for (int i2 = nMaxLoc - nSensitivityRangeMinus; i2 <= nMaxLoc - nSensitivityRangePlus; i2++)
            {
                if (i2 >= 0)
                {
                    dTempSum += dCurves.m_data[i2, c].m_data[x, y];
                    dTempSumSquare += (dCurves).m_data[i2, c].m_data[x, y] * (dCurves).m_data[i2, c].m_data[x, y];
                    Count++;
                }
            }

            // Holds the left-window deviation until the right window has been measured.
            double basicSTD = 0.0; // basic standard deviation
            if (Count > 1)
            {
                // Population variance via the sum-of-squares identity (Σv² − (Σv)²/n)/n, then its
                // square root. At least two samples are required; a single sample would always
                // give zero.
                basicSTD = Math.Sqrt((dTempSumSquare - dTempSum * dTempSum / Count) / Count);
            }

            // The accumulators are reused for the right window, so they must be cleared here or
            // left-window samples would leak into the right deviation.
            dTempSum = 0.0;
            dTempSumSquare = 0.0;
            Count = 0;

            // Right window, mirrored on the other side of the peak. Steps at or beyond
            // m_iNumShoots are dropped, so that count must match the first dimension of dCurves.
            for (int i2 = nMaxLoc + nSensitivityRangePlus; i2 <= nMaxLoc + nSensitivityRangeMinus; i2++)
            {
                if (i2 < m_iNumShoots)
                {
                    dTempSum += dCurves.m_data[i2, c].m_data[x, y];
                    dTempSumSquare += dCurves.m_data[i2, c].m_data[x, y] * dCurves.m_data[i2, c].m_data[x, y];
                    Count++;
                }
            }

            if (Count > 1)
            {
                // A left deviation of exactly 0 is treated as absent. A perfectly flat left window
                // is therefore replaced by the right deviation instead of halving it.
                if (basicSTD > 0)
                {
                    basicSTD = (basicSTD + Math.Sqrt((dTempSumSquare - dTempSum * dTempSum / Count) / Count)) / 2;
                }
                else
                {
                    basicSTD = Math.Sqrt((dTempSumSquare - dTempSum * dTempSum / Count) / Count);
                }
            }

            return basicSTD;
        }//end of GetSensitivityStd

        /// <summary>
        /// Tests whether the peak at nMaxLoc stands out from the noise dSTD. The value from
        /// GetDifference is divided by dSTD, turned into a confidence written to the ref parameter,
        /// and compared with a threshold. The confidence is written whether or not the peak passes.
        /// </summary>
        private bool IsValidPeak(
            C2D2DDouble dCurves,
            int nSensitivity,
            int nSensitivityRange,
            double dSensScaler,
            double dSTD,
            int nMaxLoc,
            int nPeakDistance,
            int nOneD,
            int c,
            int x,
            int y,
            ref double confidence)
        {
            double difference = GetDifference(dCurves, nMaxLoc, nPeakDistance, nOneD, c, x, y);
            
            // A dSTD of 0 with a positive difference gives positive infinity, which always exceeds
            // the threshold.
            double signalNoiseRatio = difference / dSTD;
            
            confidence = CalculateConfidenceFromSignalNoiseRatio(signalNoiseRatio);
                        
            // The threshold falls as nSensitivity rises: dSensScaler + (11 − nSensitivity)³/40.
            // With dSensScaler 0, nSensitivity 10 gives 0.025, 5 gives 216/40 = 5.4, and 1 gives
            // 25. Values above 11 make the cubed term negative.
            double diffThreshold = dSensScaler + Math.Pow(10 - nSensitivity + 1, 3) / 40; // a rough guess after some experiments

            // The comparison is strict, so a ratio exactly equal to the threshold is rejected.
            return (signalNoiseRatio > diffThreshold);
        }

        /// <summary>
        /// Maps a signal-to-noise ratio onto a confidence from 0 to 100. Negative ratios are
        /// clamped to 0, the result is scaled by 0.6 and passed through (1 − e^−s)/(1 + e^−s),
        /// which rises smoothly from 0 toward 100. Example: ratio 5 gives s = 3, e^−3 ≈ 0.0498, and
        /// (0.9502 / 1.0498) × 100 ≈ 90.5. A ratio of 0 or below gives 0, and an infinite ratio
        /// gives exactly 100.
        /// </summary>
        private double CalculateConfidenceFromSignalNoiseRatio(double signalNoiseRatio)
        {
            double SNR = Math.Max(0.0, signalNoiseRatio);
            // The 0.6 factor sets how fast confidence saturates: without it, ratio 5 would already
            // reach about 98.7.
            double a = 0.6;
            SNR *= a;
            double exponentValue = Math.Exp(-SNR);

            double confidenceValue = ((1 - exponentValue) / (1 + exponentValue)) * 100;
            return confidenceValue;
        }
        
		/// <summary>
		/// Entry point for melting-curve clustering. input holds, in order, the derivative curves,
		/// Tm values, manual calls, sample types and the per-assay lower and upper range indices.
		/// output[0] and output[1] must already hold the label and confidence containers, which are
		/// filled in place.
		/// </summary>
		public eAnalysisERROR MeltingCurveClustering(ArrayList input, ref ArrayList output, ArrayList pars )
		{
			// Each cast throws InvalidCastException if the input list is not in this exact order.
			C2D2DDouble dCurves			 = (C2D2DDouble) input[0];
			C1D2DDouble tmArray			 = (C1D2DDouble) input[1];
			C1D2DInt	manualCallIndices= (C1D2DInt) input[2];
			C2DString	samples          = (C2DString) input[3];
			C2DDouble assayRangeDataStart  = (C2DDouble) input[4];	
			C2DDouble assayRangeDataEnd    = (C2DDouble) input[5];
			
			C1D2DInt clusteringLabels = (C1D2DInt) output[0];
			C1D2DDouble callConfidences = (C1D2DDouble) output[1];

			//initialize clusteringLabels and callConfidences
			for(int c=1;c<m_iNumColors;c++)
			{
				// dCurves.m_data[0, c] is the first step's grid for this color; its Dim sizes the
				// label and confidence grids for that color.
				C2DDouble derivative = dCurves.m_data[0,c];

                // Grids are allocated only when the slot is empty, so grids passed in already
                // filled are kept. Clustering later overwrites them only where it writes; skipped
                // chambers keep their earlier values.
                if (clusteringLabels.m_data[c] == null)
				{
                    clusteringLabels.m_data[c] = new C2DInt(derivative.Dim);
                    clusteringLabels.m_data[c].Init();
				}

                if (callConfidences.m_data[c] == null)
				{
                    callConfidences.m_data[c] = new C2DDouble(derivative.Dim);
                    callConfidences.m_data[c].Init();
				}
			}
						
			// When the run's application data is not melting-curve data, nothing is clustered and
			// the outputs stay as initialized.
			MeltingCurveAppData mcAppData = m_chipRun.ApplicationData as MeltingCurveAppData;
            
			if(mcAppData != null)
			{
				MeltingCurveAnalysis mcAnalysis = mcAppData.GetAnalysisObject();

				// Only diploid genotyping is clustered. Tm analysis, polyploid genotyping, mutant
				// detection and any other type leave the initialized outputs.
				switch(mcAnalysis.AnalysisType)
				{
					case MeltingCurveAnalysisType.TmAnalysis:
						break;
					case MeltingCurveAnalysisType.GenotypingPolyploid:						
						break;
					case MeltingCurveAnalysisType.GenotypingDiploid:
                        MCA_Genotyping_Diploid_Clustering(dCurves, tmArray, manualCallIndices, samples, assayRangeDataStart, assayRangeDataEnd,
					                                      ref clusteringLabels, ref callConfidences);
						break;
					case MeltingCurveAnalysisType.MutantDetection:
						break;
					default:
						break;
				}
			}

			// Returns OK on every path through the switch.
			return eAnalysisERROR.OK;
		}//end of MeltingCurveClustering
		
        /// <summary>
        ///   <para>    
        ///        Clusters the melting curves of each assay and assigns a label and a confidence to every chamber.
        ///   </para>
        /// </summary>        
		private eAnalysisERROR MCA_Genotyping_Diploid_Clustering(C2D2DDouble derivative, C1D2DDouble tmValues,
			                                                                             C1D2DInt manualCalls, C2DString sampleType,
                                                                                         C2DDouble assayRange2DLowerBound, C2DDouble assayRange2DUpperBound,
                                                                                         ref C1D2DInt clusteringLabels, ref C1D2DDouble callConfidences)
		{
            double chipBasedTemperatureResolution = 0;
            double global_dwmeltingStart = 0;
            double global_dwmeltingEnd = 0;
            m_chipRun.GetMeltingTemperatureRange(ref global_dwmeltingStart, ref global_dwmeltingEnd, ref chipBasedTemperatureResolution);

            // Each color and x index is clustered on its own. The chambers along y form the rows
            // of one data matrix, and their derivative values between the assay's range indices
            // form its columns.
            int y2_dim = m_iNumYWells;

            // Both settings are read once, before the loops. If either parameter is missing or the
            // framework data is not yet processed, the Bayesian path runs and the
            // reagent-selection check below is skipped.
            bool isStandardHierarchicalClusteringMethod = IsStandardHierarchicalClusteringMethod();
            int selectedAttributeIndex = GetSelectedAttributeIndex();
			for(int c=1;c<m_iNumColors;c++)
			{
				for(int x=0; x<m_iNumXWells; x++)
				{
                    // The used-sample mask is consulted only on the non-standard path with a
                    // selected attribute. An x index whose reagent is deselected is skipped
                    // entirely, so its labels and confidences keep their initialized values.
                    if (!isStandardHierarchicalClusteringMethod)
                    {
                        if (selectedAttributeIndex != -1)
                        {
                            //Check if this chamber is enabled
                            int reagentIndex = this.GetReagentIndexFromImageIndex(x);

                            IParameterStore ips = this.m_chipRun;
                            if (ips == null)
                            {
                                return eAnalysisERROR.INVALID_INPUT;
                            }
                            Parameter e_reagents = ips.Params[BaseParameters.UsedSampleMask];
                            bool selected = true;
                            if (e_reagents != null)
                            {
                                // The mask is indexed by reagent, not by x, so
                                // GetReagentIndexFromImageIndex must map each image index into the
                                // SelectionValues range. A missing mask leaves every reagent
                                // selected.
                                selected = (bool)e_reagents.SelectionValues[reagentIndex];

                            }
                            if (!selected)
                            {
                                continue;
                            }
                        }
                    }

                    // Range bounds are stored as doubles and truncated toward zero. Both are
                    // inclusive step indices into the first dimension of derivative, so the end
                    // must be at least the start and below the number of steps. Example: 10.0 and
                    // 40.0 give 31 columns per row.
                    int betweenTempstart = (int)assayRange2DLowerBound.m_data[c, x];
					int betweenTempEnd = (int)assayRange2DUpperBound.m_data[c, x];


					//==================== Valid for eDNA ======================
					//Get the number of chambers that should participate in the clustering
					int validEntriesCount = 0;
					// Records which y positions enter the matrix so results can be written back to
					// the same positions later. A chamber joins only if its manual call is not
					// NoCall and its sample type string is not NTC.
					bool[] isValidEntriesForCluster = new bool[y2_dim];
					for(int y=0;y<y2_dim;y++)
					{
						if((manualCalls.m_data[c].m_data[x, y] != (int)MeltingCurveCallDefinition.NoCall) &&
						   (sampleType.m_data[x, y] != eDNASampleType.NTC.ToString()))
						{
							validEntriesCount++;
							isValidEntriesForCluster[y] = true;
						}
						else
						{							
							isValidEntriesForCluster[y] = false;
						}
					}//for each Y
					//==================== End. Valid for eDNA ==================

					if(validEntriesCount==0) continue;//This can happen when all chambers are not selected or are NTC

                    // Rows are packed in ascending y with no gaps, so row k is the k-th valid y.
                    // The write-back loop relies on this same order.
                    double[][] data = new double[validEntriesCount][];
					int index = 0;
                    for (int y = 0; y < y2_dim; y++)
					{
                        if (isValidEntriesForCluster[y])
						{
                            data[index] = new double[betweenTempEnd - betweenTempstart + 1];
                            for (int t = betweenTempstart; t <= betweenTempEnd; t++)
                            {
                                data[index][t - betweenTempstart] = derivative.m_data[t, c].m_data[x, y];															
                            }
							index++;
						}
					}// for each Y in results

                    // Every slot starts as label -1 and confidence 0 before a clustering routine
                    // fills it.
                    int[] tempLabels = new int[validEntriesCount];
                    double[] tempConfidences = new double[validEntriesCount];
                    for (int i = 0; i < validEntriesCount; i++)
                    {
                        tempLabels[i] = -1;
                        tempConfidences[i] = 0;
                    }
                          
                    // estimatedNumClusters enters the Bayesian call as 3 by reference, and the
                    // bottom-up call overwrites it through out. Its final value is not read after
                    // clustering.
                    int estimatedNumClusters = 3;
                    bool success = false;
                    // The same 0.9 is passed to CurveBottomUpClustering on both the standard path
                    // and the fallback.
                    double threshold = 0.9;
                    if (isStandardHierarchicalClusteringMethod)
                    {
                        success = Clustering.CurveBottomUpClustering(data, ref tempLabels, ref tempConfidences, out estimatedNumClusters, threshold);
                    }
                    else
                    {
                        // If Bayesian clustering reports failure, the bottom-up method is run on
                        // the same data and the same label and confidence arrays as a second
                        // attempt.
                        success = BayesianHierarchicalClustering(data, ref tempLabels, ref tempConfidences, ref estimatedNumClusters);

                        //Apparently results were poor, using Bottom up solution instead as another attempt to get correct clusters
                        if (!success)
                        {
                            success = Clustering.CurveBottomUpClustering(data, ref tempLabels, ref tempConfidences, out estimatedNumClusters, threshold);
                        }
                    }

					//Transfer the clusters to the full labels array
                    if (success)
                    {
                        index = 0;
                        // Walks y in the same order as the packing loop, so the index counter
                        // pairs each valid y with its row. Excluded chambers are labelled here:
                        // NTC samples get the NTC call with confidence 100. The remaining excluded
                        // chambers, those with a NoCall manual call, get Blank with confidence 0.
                        for (int y = 0; y < y2_dim; y++)
                        {
                            if (isValidEntriesForCluster[y])
                            {
                                clusteringLabels.m_data[c].m_data[x, y] = tempLabels[index];
                                callConfidences.m_data[c].m_data[x, y] = tempConfidences[index];

                                index++;
                            }
                            else if (sampleType.m_data[x, y] == eDNASampleType.NTC.ToString())
                            {
                                clusteringLabels.m_data[c].m_data[x, y] = (int)MeltingCurveCallDefinition.NTC;
                                callConfidences.m_data[c].m_data[x, y] = 100;
                            }
                            else
                            {
                                clusteringLabels.m_data[c].m_data[x, y] = (int)MeltingCurveCallDefinition.Blank;
                                callConfidences.m_data[c].m_data[x, y] = 0;
                            }
                        }
					}
				}//for each X
			}//for each color

			return eAnalysisERROR.OK;
		}//end of MCA_Genotyping_Diploid_Clustering
		
        /// <summary>
        /// Returns true only when the chip run and framework exist, framework data has been
        /// processed, and the HierarchicalClusteringMethod parameter equals Standard. Every other
        /// case, including a missing parameter, selects the Bayesian path.
        /// </summary>
        private bool IsStandardHierarchicalClusteringMethod()
        {
            if(m_chipRun == null || m_fw == null)
            { 
                return false; 
            }
            if (m_fw != null && !m_fw.DataProcessed)
            {
                return false;
            }

            IParameterStore ips = this.m_chipRun;
            if (ips == null)
            {
                return false;
            }
            Parameter param_method = ips.Params["HierarchicalClusteringMethod"];
            if (param_method == null)
            {
                return false;
            }
            return param_method.IntValue == (int)HierarchicalClusteringMethod.Standard;
        }

        /// <summary>
        /// Uses the same guards as IsStandardHierarchicalClusteringMethod. A result of -1 means
        /// unavailable, and it disables the reagent-selection check in the diploid clustering.
        /// </summary>
        private int GetSelectedAttributeIndex()
        {
            if (m_chipRun == null || m_fw == null)
            {
                return -1;
            }
            if (m_fw != null && !m_fw.DataProcessed)
            {
                return -1;
            }

            IParameterStore ips = this.m_chipRun;
            if (ips == null)
            {
                return -1;
            }
            Parameter param_method = ips.Params["SelectedAttributeIndex"];
            if (param_method == null)
            {
                return -1;
            }
            return param_method.IntValue;
        }

        /// <summary>
        /// Runs BayesianHierarchicalClusteringAlgorithm in three steps that must come in this
        /// order. AdaptData turns the jagged rows into a GeneralMatrix plus a warm-start state, and
        /// RunAlgorithm clusters them with numClusters by reference. SetResults then fills labels
        /// and confidences, but only if RunAlgorithm succeeded. The first false stops the chain and
        /// is returned.
        /// </summary>
        private Boolean BayesianHierarchicalClustering(double[][] data, ref int[] labels, ref double[] confidences, ref int numClusters)
        {
            Boolean success = true;

            // ADAPT DATA
            DotNetMatrix.GeneralMatrix X;
            DotNetMatrix.GeneralMatrix warm_start_state;
            BayesianHierarchicalClusteringAlgorithm bhcAlgorithm = new BayesianHierarchicalClusteringAlgorithm();
            bhcAlgorithm.AdaptData(data, out X, out warm_start_state);
                        
            // RUN ALGORITHM
            if (success)
            {
                success = bhcAlgorithm.RunAlgorithm(X, warm_start_state, ref numClusters);
            }

            // GET RESULTS
            if (success)
            {
                success = bhcAlgorithm.SetResults(ref labels, ref confidences);
            }

            return success;
        }//end of BHC
		
		/// <summary>
		/// Returns "Unknown" when the application data is not melting-curve data or the integer is
		/// not a defined MeltingCurveCallDefinition value. Otherwise it returns the label the
		/// analysis call setup gives that call.
		/// </summary>
		private string MeltingCurveEnumCallToString(int enumCall)
		{
			// Application data is looked up on every call, which means once per chamber when used
			// from MeltingCurveEnumToSymbolCall.
			MeltingCurveAppData mcAppData = m_chipRun.ApplicationData as MeltingCurveAppData;

            string mcaCallStr = "Unknown";

			if(mcAppData != null && Enum.IsDefined(typeof(MeltingCurveCallDefinition), enumCall))
			{
				MeltingCurveAnalysis mcAnalysis = mcAppData.GetAnalysisObject();

				mcaCallStr = mcAnalysis.CallSetup.GetCallLabel((MeltingCurveCallDefinition)enumCall);
			}

			return mcaCallStr;
		}//end of MeltingCurveEnumCallToString
		
		/// <summary>
		/// Converts the per-color numeric call grids in input[0] to display labels in output[0].
		/// String grids are allocated with the call grids' Dim only where missing, then every
		/// chamber is overwritten.
		/// </summary>
		public eAnalysisERROR MeltingCurveEnumToSymbolCall(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DInt callsEnums		= (C1D2DInt) input[0];
			C1D2DString callsStrings = (C1D2DString) output[0];

			for(int color=1; color<m_iNumColors; color++)
			{
				ArrayList Dim = callsEnums.m_data[color].Dim;

                if (callsStrings.m_data[color] == null)
				{
                    callsStrings.m_data[color] = new C2DString(Dim);
                    callsStrings.m_data[color].Init();
				}
			}

			// Loop bounds come from the well counts, not from each grid's Dim, so every call grid
			// must be at least m_iNumXWells by m_iNumYWells.
			int num_x = m_iNumXWells;
			int num_y = m_iNumYWells;

			for(int color=1; color<m_iNumColors; color++)
			{
				for(int x=0; x<num_x; x++)
				{
					for(int y=0; y<num_y; y++)
					{
						callsStrings.m_data[color].m_data[x, y] = MeltingCurveEnumCallToString(callsEnums.m_data[color].m_data[x, y]);
					}// for each y
				}// for each x
			}// for each color

			return eAnalysisERROR.OK;
		}//end of MeltingCurveEnumToSymbolCall

        /// <summary>
        /// Summarizes call codes per color into one value per group, where a group is a chip block
        /// when there is more than one block and an x index otherwise. For each group it counts
        /// each call category and the percentage of chambers carrying a Type1 to Type10 call. It
        /// also computes the mean signal-to-noise ratio over chambers whose calls count as correct.
        /// </summary>
        public eAnalysisERROR MeltingCurveCallStatistics(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C1D2DInt callsEnums = (C1D2DInt)input[0];
            C1D2DInt correctCalls = (C1D2DInt)input[1];
            C1D2DDouble signalNoiseRatio = (C1D2DDouble)input[2];

            C1D1DDouble totalPercentages = (C1D1DDouble)output[0];
            C1D1DDouble totalConfidence = (C1D1DDouble)output[1];
            C1D1DInt assayFailedNoPeakFound = (C1D1DInt)output[2];
            C1D1DInt aboveTemperatureRange = (C1D1DInt)output[3];
            C1D1DInt belowTemperatureRange = (C1D1DInt)output[4];
            C1D1DInt assayFailedTooNoisy = (C1D1DInt)output[5];
            C1D1DInt assayFailedLowDetection = (C1D1DInt)output[6];
            C1D1DInt assayFailedOddMultiplePeaks = (C1D1DInt)output[7];
            C1D1DInt assayFailedOddVeryBroadPeak = (C1D1DInt)output[8];
            C1D1DInt assayFailedZeroTwoPeaks = (C1D1DInt)output[9];
            C1D1DInt specificTarget = (C1D1DInt)output[10];
            C1D1DInt primerDimer = (C1D1DInt)output[11];
            C1D1DInt NTC = (C1D1DInt)output[12];
            C1D1DInt chamberEmpty = (C1D1DInt)output[13];
            C1D1DInt chamberNotSelected = (C1D1DInt)output[14];

            int numOfBlocks = m_chipRun.GetBlockCount();
            // One length serves every output array: the number of blocks in block mode, otherwise
            // m_iNumXWells.
            ArrayList Dim = new ArrayList();
            if (numOfBlocks > 1)
            {
                Dim.Add(numOfBlocks);
            }
            else
            {
                Dim.Add(m_iNumXWells);
            }
            
            
            for (int color = 1; color < m_iNumColors; color++)
            {
                // Unlike the other methods here, outputs are always reallocated, so earlier
                // contents are discarded on each call. totalPercentages first accumulates raw
                // counts and is turned into a percentage at the end of each group.
                totalPercentages.m_data[color] = new C1DDouble(Dim);
                totalPercentages.m_data[color].Init();
                totalConfidence.m_data[color] = new C1DDouble(Dim);
                totalConfidence.m_data[color].Init();
                assayFailedNoPeakFound.m_data[color] = new C1DInt(Dim);
                assayFailedNoPeakFound.m_data[color].Init();
                aboveTemperatureRange.m_data[color] = new C1DInt(Dim);
                aboveTemperatureRange.m_data[color].Init();
                belowTemperatureRange.m_data[color] = new C1DInt(Dim);
                belowTemperatureRange.m_data[color].Init();
                assayFailedTooNoisy.m_data[color] = new C1DInt(Dim);
                assayFailedTooNoisy.m_data[color].Init();
                assayFailedLowDetection.m_data[color] = new C1DInt(Dim);
                assayFailedLowDetection.m_data[color].Init();
                assayFailedOddMultiplePeaks.m_data[color] = new C1DInt(Dim);
                assayFailedOddMultiplePeaks.m_data[color].Init();
                assayFailedOddVeryBroadPeak.m_data[color] = new C1DInt(Dim);
                assayFailedOddVeryBroadPeak.m_data[color].Init();
                assayFailedZeroTwoPeaks.m_data[color] = new C1DInt(Dim);
                assayFailedZeroTwoPeaks.m_data[color].Init();
                specificTarget.m_data[color] = new C1DInt(Dim);
                specificTarget.m_data[color].Init();                
                primerDimer.m_data[color] = new C1DInt(Dim);
                primerDimer.m_data[color].Init();                
                NTC.m_data[color] = new C1DInt(Dim);
                NTC.m_data[color].Init();                
                chamberEmpty.m_data[color] = new C1DInt(Dim);
                chamberEmpty.m_data[color].Init();                
                chamberNotSelected.m_data[color] = new C1DInt(Dim);
                chamberNotSelected.m_data[color].Init();                

                int num_x = m_iNumXWells;
                int num_y = m_iNumYWells;
                
                // In block mode num_y becomes the chamber count of one block and serves only as
                // the base of the percentage divisor. The chambers visited come from the block's
                // bounding box in image coordinates, with both edges inclusive.
                if (numOfBlocks > 1)
                {
                    //Calculate per block
                    num_y = this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                    //Calculate per-block statistics
                    for (int i = 0; i < numOfBlocks; i++)
                    {
                        int left = 0;
                        int top = 0;
                        int right = 0;
                        int bottom = 0;
                        this.m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(i, ref left, ref top, ref right, ref bottom);
                        int numCorrectCalls = 0;
                        for (int x = left; x <= right; x++)
                        {
                            for (int y = top; y <= bottom; y++)
                            {
                                // Each chamber falls into at most one category. Type1 to Type10
                                // also add to the running count in totalPercentages, while NTC and
                                // Blank are counted separately and add nothing to it. NoCall is
                                // tallied as not selected, and any other code leaves every counter
                                // unchanged.
                                if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type3)
                                {
                                    assayFailedNoPeakFound.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type4)
                                {
                                    aboveTemperatureRange.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type5)
                                {
                                    belowTemperatureRange.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type6)
                                {
                                    assayFailedTooNoisy.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type7)
                                {
                                    assayFailedLowDetection.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type8)
                                {
                                    assayFailedOddMultiplePeaks.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type9)
                                {
                                    assayFailedOddVeryBroadPeak.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type10)
                                {
                                    assayFailedZeroTwoPeaks.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type1)
                                {
                                    specificTarget.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Type2)
                                {
                                    primerDimer.m_data[color].m_data[i]++;
                                    totalPercentages.m_data[color].m_data[i]++;
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.NTC)
                                {
                                    NTC.m_data[color].m_data[i]++;
                                    // no contribution per total percentage 
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Blank)
                                {
                                    chamberEmpty.m_data[color].m_data[i]++;
                                    // no contribution per total percentage
                                }
                                else if (callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.NoCall)
                                {
                                    chamberNotSelected.m_data[color].m_data[i]++;
                                }

                                // A chamber counts as correct when its call equals the expected
                                // value in correctCalls or is Blank, unless the call is NoCall or
                                // NTC; a matching NoCall or NTC is counted nowhere. Only non-Blank
                                // correct calls add their ratio, yet Blank ones still raise
                                // numCorrectCalls and so lower the mean.
                                if (callsEnums.m_data[color].m_data[x, y] == correctCalls.m_data[color].m_data[x, y] ||
                                   callsEnums.m_data[color].m_data[x, y] == (int)MeltingCurveCallDefinition.Blank)
                                {
                                    if (callsEnums.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.NoCall &&
                                        callsEnums.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.NTC)
                                    {
                                        if (callsEnums.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.Blank)
                                        {
                                            totalConfidence.m_data[color].m_data[i] += (double)signalNoiseRatio.m_data[color].m_data[x, y];
                                        }
                                        numCorrectCalls++;
                                        continue;
                                    }
                                }
                                //user made specific manual call                                        
                                else if (callsEnums.m_data[color].m_data[x, y] != correctCalls.m_data[color].m_data[x, y] &&
                                        correctCalls.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.Blank &&
                                        correctCalls.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.NoCall &&
                                        correctCalls.m_data[color].m_data[x, y] != (int)MeltingCurveCallDefinition.NTC)
                                {
                                    numCorrectCalls++;
                                }
                            }
                        }
                        // The divisor drops NTC and not-selected chambers but keeps Blank ones.
                        // Example: 48 chambers with 4 NTC and 4 NoCall give 40, and 10 Type1 to
                        // Type10 calls then give 100 × 10 / 40 = 25. A divisor below 1 yields 0.
                        int divisor = num_y - NTC.m_data[color].m_data[i] -
                                      chamberNotSelected.m_data[color].m_data[i];
                        if (divisor >= 1)
                        {
                            totalPercentages.m_data[color].m_data[i] = (100 * totalPercentages.m_data[color].m_data[i]) /divisor;
                        }
                        else
                        {
                            totalPercentages.m_data[color].m_data[i] = 0;
                        }

                        if (numCorrectCalls > 0)
                        {
                            // Mean ratio over correct calls. Example: correct Type1 calls with
                            // ratios 10, 20 and 30 plus one Blank sum to 60 over 4, giving 15.
                            totalConfidence.m_data[color].m_data[i] = totalConfidence.m_data[color].m_data[i] / numCorrectCalls;
                        }
                        else
                        {
                            totalConfidence.m_data[color].m_data[i] = 0;
                        }
                    }
                }
                else
                {
                    //Calculate statistics on whole plate
                    for (int i = 0; i < num_x; i++)
                    {
                        int numCorrectCalls = 0;
                        for (int j = 0; j < num_y; j++)
                        {
                            if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type3)
                            {
                                assayFailedNoPeakFound.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type4)
                            {
                                aboveTemperatureRange.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type5)
                            {
                                belowTemperatureRange.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type6)
                            {
                                assayFailedTooNoisy.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type7)
                            {
                                assayFailedLowDetection.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type8)
                            {
                                assayFailedOddMultiplePeaks.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type9)
                            {
                                assayFailedOddVeryBroadPeak.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type10)
                            {
                                assayFailedZeroTwoPeaks.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type1)
                            {
                                specificTarget.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Type2)
                            {
                                primerDimer.m_data[color].m_data[i]++;
                                totalPercentages.m_data[color].m_data[i]++;
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.NTC)
                            {
                                NTC.m_data[color].m_data[i]++;
                                //no contribution per total
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Blank)
                            {
                                chamberEmpty.m_data[color].m_data[i]++;
                                //no contribution per total
                            }
                            else if (callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.NoCall)
                            {
                                chamberNotSelected.m_data[color].m_data[i]++;
                            }

                            if (callsEnums.m_data[color].m_data[i, j] == correctCalls.m_data[color].m_data[i, j] ||
                               callsEnums.m_data[color].m_data[i, j] == (int)MeltingCurveCallDefinition.Blank)
                            {
                                if (callsEnums.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.NoCall &&
                                    callsEnums.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.NTC)
                                {
                                    if (callsEnums.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.Blank)
                                    {
                                        totalConfidence.m_data[color].m_data[i] += (double)signalNoiseRatio.m_data[color].m_data[i, j];
                                    }
                                    numCorrectCalls++;
                                    continue;
                                }
                            }
                            //user made specific manual call                                        
                            else if (callsEnums.m_data[color].m_data[i, j] != correctCalls.m_data[color].m_data[i, j] &&
                                    correctCalls.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.Blank &&
                                    correctCalls.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.NoCall &&
                                    correctCalls.m_data[color].m_data[i, j] != (int)MeltingCurveCallDefinition.NTC)
                            {
                                numCorrectCalls++;
                            }
                        }
                        // Same divisor and percentage rules as the block branch, with num_y equal
                        // to m_iNumYWells.
                        int divisor = num_y - NTC.m_data[color].m_data[i] - chamberNotSelected.m_data[color].m_data[i];
                        if (divisor >= 1)
                        {
                            totalPercentages.m_data[color].m_data[i] = (100 * totalPercentages.m_data[color].m_data[i]) / divisor;
                        }
                        else
                        {
                            totalPercentages.m_data[color].m_data[i] = 0;
                        }

                        // With no correct calls the confidence is set to 0 rather than dividing by
                        // zero.
                        if (numCorrectCalls > 0)
                        {
                            totalConfidence.m_data[color].m_data[i] = totalConfidence.m_data[color].m_data[i] / numCorrectCalls;
                        }
                        else
                        {
                            totalConfidence.m_data[color].m_data[i] = 0;
                        }
                    }
                }
            }

            return eAnalysisERROR.OK;
        }//end of MeltingCurveCallStatistics
        
    }//end Class
}//end of Name space
