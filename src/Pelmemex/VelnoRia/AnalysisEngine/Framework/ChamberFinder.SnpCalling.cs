/*
 * Refines genotype clustering for each assay on the chip, optionally overrides labels and
 * confidences from an assay database, then turns per-chamber cluster labels into thresholded auto
 * calls, merges them with manual calls and converts the calls to strings.
 * ClusterAllelicIdentification pools chip-wide cluster statistics with per-assay statistics to
 * predict three allele cluster centers. It then relabels chambers by confidence, or clears the
 * assay when the predicted ellipses overlap. AutoSNPCalling and CombineAutoAndManualCalls work on
 * whole chip grids sized by m_iNumXWells and m_iNumYWells, and EnumToSymbolCall maps integer calls
 * to symbols. The per-assay passes go through ForEachAssay after SetupTanslationIndex, and they
 * index pointLabels and autoCallConfidence by a chamber's position in the assay's chamber
 * iterator. Label codes seen here are 0, 1 and 2 for the three genotype clusters, 3 for
 * toBeIgnored chambers, 4 for no call, and 5, which the relabelling steps also leave alone.
 */
#region Using Directives......common to all the Pelmemex C# Template Files
using System;
using System.Collections;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.ErrorHandle;

#endregion

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    #region Public class ChamberFinder
    /// <summary>
    /// Class ChamberFinder performs initial grid finding.
    /// </summary>
    public partial class ChamberFinder
    {
        #region Private Methods

        /// <summary>
        /// Returns true and changes nothing when the snp has at least one auto cluster. With zero
        /// clusters it gives the snp zeroed two-element axis and predicted-center arrays, zeroes
        /// its confidence and cluster number, and returns false so the caller skips the rest of the
        /// per-snp work. Later steps index m_majorAxisXX and the other axis arrays without checking
        /// them, and this allocation gives them arrays even for empty snps.
        /// </summary>
        private bool InitializeOuputDataForNoClusters(
            int snp,
            C2DClusterModel snpOutputClusterModel,
            C1DInt snpClusterNumber,
            C1DDouble snpClusterConfidence
            )
        {
            // The count was written earlier by LabelClustersBasedOnEntireChipRun for this snp.
            int numClusters = snpOutputClusterModel.m_data[snp].m_numAutoClusters;
            if (numClusters == 0)
            {
                // handle cases of no clusters found
                snpOutputClusterModel.m_data[snp].m_majorAxisXX = new double[2];
                snpOutputClusterModel.m_data[snp].m_majorAxisXY = new double[2];
                snpOutputClusterModel.m_data[snp].m_majorAxisYY = new double[2];
                snpOutputClusterModel.m_data[snp].m_minorAxisXX = new double[2];
                snpOutputClusterModel.m_data[snp].m_minorAxisXY = new double[2];
                snpOutputClusterModel.m_data[snp].m_minorAxisYY = new double[2];
                snpOutputClusterModel.m_data[snp].m_predictedCenterXX = new double[2];
                snpOutputClusterModel.m_data[snp].m_predictedCenterXY = new double[2];
                snpOutputClusterModel.m_data[snp].m_predictedCenterYY = new double[2];
                for (int i = 0; i < 2; i++)
                {
                    snpOutputClusterModel.m_data[snp].m_majorAxisXY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_minorAxisXY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_predictedCenterYY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_predictedCenterXY[i] = 0;
                    snpOutputClusterModel.m_data[snp].m_predictedCenterXX[i] = 0;
                }			
                // Output slots are indexed by snp, so they must already be sized for every assay
                // on the chip.
                snpClusterConfidence.m_data[snp] = 0;
                snpOutputClusterModel.m_data[snp].m_numAutoClusters = 0;
                snpClusterNumber.m_data[snp] = 0;
                return false;
            }
            return true;
        }

        #endregion
				
		#region Public methods
		/// <summary>
		/// Analysis module that iterates through snps, first finding clusters for each snp regardless
		/// of the state of badChambers input, then iterates again that for CURRENT snp finds new clusters
		/// identifies "toBeIgnored" cluster and snpCalls after additional clustering performed
		/// and then, also for CURRENT snp, computes autocallConfidence for the chambers in toBeIgnored cluster
		/// </summary>
		/// <param name="input">snpRatioData, input cluster model and optionally badChambers</param>
		/// <param name="pars">contains the weight for computing cluster center prior</param>
		/// <param name="output">snpOutputClusterModel, 
		/// numClustersCurrentSNP, clusterConfidenceSNPCurrentSNP, </param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Check later")]
		public eAnalysisERROR ClusterAllelicIdentification(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			// input layout: [0] ratio data, whose channels 1 and 2 hold the two allele ratios per
			// chamber; [1] the input cluster model; [2] optional bad-chamber mask.
			C1D2DDouble snpRatioData = (C1D2DDouble)input[0];
			C2DClusterModel snpInputClusterModel = (C2DClusterModel)input[1];

			// optionally input badChambers
			C2DBool badChambers=null;
			// Without a third input, badChambers stays null and no chamber is treated as bad in
			// the database pass.
			if (input.Count>=3)
			{
				badChambers = (C2DBool)input[2];
			}

			// The output objects are supplied by the caller and filled in place, and they are also
			// passed by ref to LabelClustersBasedOnEntireChipRun.
			C2DClusterModel snpOutputClusterModel = (C2DClusterModel)output[0];
			C1DInt snpClusterNumber = (C1DInt)output[1];
			C1DDouble snpClusterConfidence = (C1DDouble)output[2];
			
			double clusterWeightAllSNP = (double)pars[0];

			// The per-assay data weight scales with the number of X wells; for example 0.5 with 48
			// X wells gives 24, so each local point counts 24 times as much as a global point in
			// the pooling below.
			double localClusterWeight = clusterWeightAllSNP * m_iNumXWells;
			double defaultClusterWeight = 1.0;

			bool imagableChambersOnly = false;

			// pars[1] is optional; any nonzero int selects the second database labelling method
			// for the final relabel.
			if (pars.Count >= 2)
			{
				if ((int)pars[1] != 0)
				{
					imagableChambersOnly = true;
				}
			}

			int numCyclesPerSNP = this.ChipAssaysIterator.NumberOfAssays;
			int numChambersPerCycle = this.ChipAssaysIterator.NumberOfSamplesPerAssay;

            int numClustersAll = 0;
           	// Fills the output model with chip-wide cluster labels and allele identifications for
           	// every snp and reports the total cluster count. The per-snp m_numAutoClusters,
           	// m_pointLabels and m_clusterAlleleIdentification read below come from this call.
           	LabelClustersBasedOnEntireChipRun(snpInputClusterModel, 
                ref snpOutputClusterModel, 
                ref snpClusterNumber, 
                ref snpClusterConfidence,
                ref numClustersAll);


			// Covariance and mean priors:
			// XX = 0.03 0.01 | 0.01 0.012
			// XY = 0.025 0.012 | 0.012 0.025
			// YY = 0.012 0.01 | 0.01 0.03
			// cluster positions XX (1,0.3) | XY (1,1) | YY (0.3,1)
			double[,] covXX = { { 0.03, 0.01 }, { 0.01, 0.012 } };
			double[,] covXY = { { 0.025, 0.012 }, { 0.012, 0.025 } };
			double[,] covYY = { { 0.012, 0.01 }, { 0.01, 0.03 } };
			
			double[] meanXX = {1.0, 0.3};
			double[] meanXY = {1.0, 1.0};
			double[] meanYY = {0.3, 1.0};
			
			// Default prior counts split all chip chambers evenly into three genotypes; for
			// example 48 chambers per assay times 24 assays gives 1152 points, so 384 for each
			// cluster.
			int totalNumXX = numChambersPerCycle * numCyclesPerSNP / 3;
			int totalNumXY = numChambersPerCycle * numCyclesPerSNP / 3;
			int totalNumYY = numChambersPerCycle * numCyclesPerSNP / 3;

			// Compute covariance and means priors based on non-empty clusters only:
			if (numClustersAll > 0)
			{
				// Runs only when at least one cluster exists on the chip; otherwise the hard-coded
				// priors and the even split of counts stay as the global statistics.
				ComputeGlobalCovariancesAndMeans(
					snpOutputClusterModel,
					snpRatioData,
					ref covXX,
					ref covXY,
					ref covYY,
					ref meanXX,
					ref meanXY,
					ref meanYY,
					ref totalNumXX,
					ref totalNumXY,
					ref totalNumYY
					);
			}

			// Prepares chamber index translation before the per-assay passes; AutoSNPCalling makes
			// the same call before its own ForEachAssay.
			SetupTanslationIndex();

			ForEachAssay(delegate (int snp, AssayChambersIterator assayChambersIterator)
				{
					// A snp with no clusters keeps the zeroed outputs written by the helper and
					// gets no centers, labels or confidences from this pass.
					if (!InitializeOuputDataForNoClusters(snp, snpOutputClusterModel, snpClusterNumber, snpClusterConfidence))
					{
						return false;
					}

					// Per-snp statistics for the three genotype clusters, computed from this
					// assay's chambers only.
					double[,] covXXSNP1 = new double[2, 2];
					double[,] covXYSNP1 = new double[2, 2];
					double[,] covYYSNP1 = new double[2, 2];
					double[] meanXXSNP1 = new double[2];
					double[] meanXYSNP1 = new double[2];
					double[] meanYYSNP1 = new double[2];
					int numPointsXXSNP1 = 0;
					int numPointsXYSNP1 = 0;
					int numPointsYYSNP1 = 0;

					// localize covariances and means, etc. so that they don't have to be passed around
					ComputeLocalCovariancesAndMeans(
						snpOutputClusterModel,
						snpRatioData,
						snp,
						assayChambersIterator,
						ref covXXSNP1,
						ref covXYSNP1,
						ref covYYSNP1,
						ref meanXXSNP1,
						ref meanXYSNP1,
						ref meanYYSNP1,
						ref numPointsXXSNP1,
						ref numPointsXYSNP1,
						ref numPointsYYSNP1);

					// Pool local covariances and means with global ones:
					double[,] covXXSNP1Pool = Clustering.PoolCovarianceMatrices(
						covXX,
						covXXSNP1,
						totalNumXX,
						numPointsXXSNP1,
						defaultClusterWeight,
						localClusterWeight
						);

					// Each pooled covariance combines a global matrix with its point count and
					// weight 1.0 and the local matrix with its point count and localClusterWeight.
					// An assay with few points in a cluster therefore leans on the chip-wide
					// shape.
					double[,] covXYSNP1Pool = Clustering.PoolCovarianceMatrices(
						covXY,
						covXYSNP1,
						totalNumXY,
						numPointsXYSNP1,
						defaultClusterWeight,
						localClusterWeight
						);

					double[,] covYYSNP1Pool = Clustering.PoolCovarianceMatrices(
						covYY,
						covYYSNP1,
						totalNumYY,
						numPointsYYSNP1,
						defaultClusterWeight,
						localClusterWeight
						);

					// Compute major/minor axis
					double[,] axisXXSNP1 = Clustering.ComputeMajorMinorAxis(covXXSNP1Pool);
					// Row 0 of each result is stored as the major axis and row 1 as the minor
					// axis.
					double[,] axisXYSNP1 = Clustering.ComputeMajorMinorAxis(covXYSNP1Pool);
					double[,] axisYYSNP1 = Clustering.ComputeMajorMinorAxis(covYYSNP1Pool);

                    
                    // With isCallOrderSwitch set, the XX and YY point counts and axes are stored
                    // swapped, while XY is stored unchanged.
                    if (!isCallOrderSwitch)
                    {
                        snpOutputClusterModel.m_data[snp].m_numberOfPointsXX = numPointsXXSNP1;
                        snpOutputClusterModel.m_data[snp].m_numberOfPointsYY = numPointsYYSNP1;
                    }
                    else
                    {
                        snpOutputClusterModel.m_data[snp].m_numberOfPointsXX = numPointsYYSNP1;
                        snpOutputClusterModel.m_data[snp].m_numberOfPointsYY = numPointsXXSNP1;
                    }
                    
					snpOutputClusterModel.m_data[snp].m_numberOfPointsXY = numPointsXYSNP1;
					// Fresh arrays replace any written by earlier steps, and the database pass
					// later writes into these same arrays.
					snpOutputClusterModel.m_data[snp].m_majorAxisXX = new double[2];
					snpOutputClusterModel.m_data[snp].m_majorAxisXY = new double[2];
					snpOutputClusterModel.m_data[snp].m_majorAxisYY = new double[2];
					snpOutputClusterModel.m_data[snp].m_minorAxisXX = new double[2];
					snpOutputClusterModel.m_data[snp].m_minorAxisXY = new double[2];
					snpOutputClusterModel.m_data[snp].m_minorAxisYY = new double[2];

					for (int i = 0; i < 2; i++)
					{
						snpOutputClusterModel.m_data[snp].m_majorAxisXY[i] = axisXYSNP1[0, i];
						snpOutputClusterModel.m_data[snp].m_minorAxisXY[i] = axisXYSNP1[1, i];

                        if (!isCallOrderSwitch)
                        {
						    snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = axisXXSNP1[0, i];
						    snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = axisXXSNP1[1, i];
						    snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = axisYYSNP1[0, i];
						    snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = axisYYSNP1[1, i];
                        }
                        else
                        {
						    snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = axisYYSNP1[0, i];
						    snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = axisYYSNP1[1, i];
						    snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = axisXXSNP1[0, i];
						    snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = axisXXSNP1[1, i];
                        }  

					}


					// Compute predictor of cluster center to one of the three clusters:
					// 0 = "A1A1", 1 = "A1A2", 2 = "A2A2"

					snpOutputClusterModel.m_data[snp].m_predictedCenterXX = new double[2];
					snpOutputClusterModel.m_data[snp].m_predictedCenterXY = new double[2];
					snpOutputClusterModel.m_data[snp].m_predictedCenterYY = new double[2];
					// -1.0 marks a genotype with no cluster in this snp; the missing flags below
					// test this marker before the heuristics overwrite it.
					double[] meanXXPredictorSNP = new double[2];
					double[] meanXYPredictorSNP = new double[2];
					double[] meanYYPredictorSNP = new double[2];

					meanXXPredictorSNP[0] = -1.0;
					meanXXPredictorSNP[1] = -1.0;
					meanXYPredictorSNP[0] = -1.0;
					meanXYPredictorSNP[1] = -1.0;
					meanYYPredictorSNP[0] = -1.0;
					meanYYPredictorSNP[1] = -1.0;
		
					int numClustersCurrentSnp = snpOutputClusterModel.m_data[snp].m_numAutoClusters;

					// Each cluster copies the local mean of the genotype it was identified as.
					// Identifications other than 0, 1 or 2 copy nothing, and a repeated
					// identification copies the same mean again.
					for (int j = 0; j < numClustersCurrentSnp; j++)
					{
						if (snpOutputClusterModel.m_data[snp].m_clusterAlleleIdentification[j] == 0)
						{
							meanXXPredictorSNP[0] = meanXXSNP1[0];
							meanXXPredictorSNP[1] = meanXXSNP1[1];
						}
						else if (snpOutputClusterModel.m_data[snp].m_clusterAlleleIdentification[j] == 1)
						{
							meanXYPredictorSNP[0] = meanXYSNP1[0];
							meanXYPredictorSNP[1] = meanXYSNP1[1];
						}
						else if (snpOutputClusterModel.m_data[snp].m_clusterAlleleIdentification[j] == 2)
						{
							meanYYPredictorSNP[0] = meanYYSNP1[0];
							meanYYPredictorSNP[1] = meanYYSNP1[1];
						}
					}

					bool missingClusterXX, missingClusterXY, missingClusterYY;

					// Flags are taken before MissingClusterPositionHeuristics, which can replace
					// the -1.0 markers with estimated positions.
					missingClusterXX = (meanXXPredictorSNP[0] == -1.0);
					missingClusterXY = (meanXYPredictorSNP[0] == -1.0);
					missingClusterYY = (meanYYPredictorSNP[0] == -1.0);

					// Fills predictor positions for genotypes that have no cluster, using the
					// number of clusters found and the global means.
					MissingClusterPositionHeuristics(
						numClustersCurrentSnp,
						ref meanXXPredictorSNP,
						ref meanXYPredictorSNP,
						ref meanYYPredictorSNP,
						meanXX,
						meanXY,
						meanYY
						);

                    double[] centerXXSNP = new double[2];
					double[] centerXYSNP = new double[2];
					double[] centerYYSNP = new double[2];

					// Predicts the three centers from the global means and this snp's predictor
					// positions; the result is false when no centers could be predicted.
					bool centersFound = Clustering.PredictionOfClusterCenters(
						meanXX,
						meanXY,
						meanYY,
						meanXXPredictorSNP,
						meanXYPredictorSNP,
						meanYYPredictorSNP,
						ref centerXXSNP,
						ref centerXYSNP,
						ref centerYYSNP
						);

					if (centersFound)
					{
						// Should not update pool means if clusters missing
						if (!missingClusterXX)
						{
							// A center is a weighted mix of the predicted center and the local
							// mean. For example, with totalNumXX 384, localClusterWeight 24, 16
							// local points, predicted 1.0 and local 0.9: (384·1.0 + 24·16·0.9) /
							// (384 + 384) = 0.95. Missing genotypes keep the pure prediction.
							centerXXSNP[0] = (double)(totalNumXX * centerXXSNP[0] + localClusterWeight * numPointsXXSNP1 * meanXXPredictorSNP[0]) / (totalNumXX + localClusterWeight * numPointsXXSNP1);
							centerXXSNP[1] = (double)(double)(totalNumXX * centerXXSNP[1] + localClusterWeight * numPointsXXSNP1 * meanXXPredictorSNP[1]) / (totalNumXX + localClusterWeight * numPointsXXSNP1);
						}
						if (!missingClusterXY)
						{
							centerXYSNP[0] = (double)(totalNumXY * centerXYSNP[0] + localClusterWeight * numPointsXYSNP1 * meanXYPredictorSNP[0]) / (totalNumXY + localClusterWeight * numPointsXYSNP1);
							centerXYSNP[1] = (double)(totalNumXY * centerXYSNP[1] + localClusterWeight * numPointsXYSNP1 * meanXYPredictorSNP[1]) / (totalNumXY + localClusterWeight * numPointsXYSNP1);
						}
						if (!missingClusterYY)
						{
							centerYYSNP[0] = (double)(totalNumYY * centerYYSNP[0] + localClusterWeight * numPointsYYSNP1 * meanYYPredictorSNP[0]) / (totalNumYY + localClusterWeight * numPointsYYSNP1);
							centerYYSNP[1] = (double)(totalNumYY * centerYYSNP[1] + localClusterWeight * numPointsYYSNP1 * meanYYPredictorSNP[1]) / (totalNumYY + localClusterWeight * numPointsYYSNP1);
						}

						snpOutputClusterModel.m_data[snp].m_predictedCenterXX = centerXXSNP;
						snpOutputClusterModel.m_data[snp].m_predictedCenterXY = centerXYSNP;
						snpOutputClusterModel.m_data[snp].m_predictedCenterYY = centerYYSNP;
					}
					else
					{
						// The local center arrays keep their zero values and are still passed to
						// EllipseOverlap and, if there is no overlap, to the confidence
						// computation.
						snpOutputClusterModel.m_data[snp].m_predictedCenterXX = null;
						snpOutputClusterModel.m_data[snp].m_predictedCenterXY = null;
						snpOutputClusterModel.m_data[snp].m_predictedCenterYY = null;
					}

					// Overlap is judged from the pooled axes and the centers; when the three
					// ellipses overlap, the snp's calls are cleared.
					bool ellipseOverlap = Clustering.EllipseOverlap(axisXXSNP1, axisXYSNP1, axisYYSNP1, centerXXSNP, centerXYSNP, centerYYSNP);

					double averageAutoCallConfidence = 0;
					if (ellipseOverlap)
					{
						// This branch indexes labels 0 to numChambersPerCycle-1 directly, while
						// the other branch walks the assay iterator. Both assume that the iterator
						// yields that many chambers in label order.
						for (int i = 0; i < numChambersPerCycle; i++)
						{
							int label = snpOutputClusterModel.m_data[snp].m_pointLabels[i];

							// label 3 points may not have auto call. Leave them as is.
							if (label != 3)
							{
								// Every chamber other than label 3 becomes a no call with zero
								// confidence, including genotype and label 5 chambers.
								snpOutputClusterModel.m_data[snp].m_pointLabels[i] = 4;
								snpOutputClusterModel.m_data[snp].m_autoCallConfidence[i] = 0;
							}
						}
						for (int i = 0; i < 2; i++)
						{
							snpOutputClusterModel.m_data[snp].m_majorAxisXY[i] = 0;
							snpOutputClusterModel.m_data[snp].m_minorAxisXY[i] = 0;
							snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = 0;
							snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = 0;
							snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = 0;
							snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = 0;
						}
						// The snp is reported as having no clusters; its predicted centers stay as
						// set above.
						snpClusterConfidence.m_data[snp] = 0;
						snpOutputClusterModel.m_data[snp].m_numAutoClusters = 0;
						snpClusterNumber.m_data[snp] = 0;
					}
					else
					{
						// Calculate confidence levels for existing clusters
						int numChambersConfidenceComputed = 0;
						int bufCnt = 0;
						// bufCnt is the chamber's position in the assay, matching the index into
						// m_pointLabels and m_autoCallConfidence.
						foreach (Point currentPoint in assayChambersIterator)
						{
							int buffChamberIndexX = currentPoint.X;
							int buffChamberIndexY = currentPoint.Y;

							int label = snpOutputClusterModel.m_data[snp].m_pointLabels[bufCnt];

							// Only allele labels and ncall are relabelled; toBeIgnored and
							// other labels keep their original point labels
							if (label == 0 || label == 1 || label == 2 || label == 4)
							{
								// The ratio channels 1 and 2 at the chamber give the point scored
								// against genotype 0, 1 and 2, using the blended centers and
								// pooled covariances.
								double confidenceLevelCurrentClusterWithA1A1 = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[1].m_data[buffChamberIndexX, buffChamberIndexY], snpRatioData.m_data[2].m_data[buffChamberIndexX, buffChamberIndexY], 0, centerXXSNP, centerXYSNP, centerYYSNP, covXXSNP1Pool, covXYSNP1Pool, covYYSNP1Pool);
								double confidenceLevelCurrentClusterWithA1A2 = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[1].m_data[buffChamberIndexX, buffChamberIndexY], snpRatioData.m_data[2].m_data[buffChamberIndexX, buffChamberIndexY], 1, centerXXSNP, centerXYSNP, centerYYSNP, covXXSNP1Pool, covXYSNP1Pool, covYYSNP1Pool);
								double confidenceLevelCurrentClusterWithA2A2 = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[1].m_data[buffChamberIndexX, buffChamberIndexY], snpRatioData.m_data[2].m_data[buffChamberIndexX, buffChamberIndexY], 2, centerXXSNP, centerXYSNP, centerYYSNP, covXXSNP1Pool, covXYSNP1Pool, covYYSNP1Pool);

								// Ties go to the lowest genotype; for example, equal scores for
								// A1A1 and A1A2 give label 0. A label 4 chamber is always moved to
								// one of the three genotypes here.
								double confidenceLevelCurrentDataPoint = Math.Max(Math.Max(confidenceLevelCurrentClusterWithA1A1, confidenceLevelCurrentClusterWithA1A2), confidenceLevelCurrentClusterWithA2A2);

								// Base autocall solely upon confidence level.
								if (confidenceLevelCurrentDataPoint == confidenceLevelCurrentClusterWithA1A1)
								{
									snpOutputClusterModel.m_data[snp].m_pointLabels[bufCnt] = 0;
								}
								else if (confidenceLevelCurrentDataPoint == confidenceLevelCurrentClusterWithA1A2)
								{
									snpOutputClusterModel.m_data[snp].m_pointLabels[bufCnt] = 1;
								}
								else if (confidenceLevelCurrentDataPoint == confidenceLevelCurrentClusterWithA2A2)
								{
									snpOutputClusterModel.m_data[snp].m_pointLabels[bufCnt] = 2;
								}
								snpOutputClusterModel.m_data[snp].m_autoCallConfidence[bufCnt] = confidenceLevelCurrentDataPoint;

								averageAutoCallConfidence = averageAutoCallConfidence + snpOutputClusterModel.m_data[snp].m_autoCallConfidence[bufCnt];

								numChambersConfidenceComputed++;
							}
							bufCnt++;
						}

						// The snp confidence is the mean of the relabelled chambers' confidences,
						// or 0 when no chamber had a relabelable label.
						if (numChambersConfidenceComputed > 0)
						{
							snpClusterConfidence.m_data[snp] = averageAutoCallConfidence / numChambersConfidenceComputed;
						}
						else
						{
							snpClusterConfidence.m_data[snp] = 0;
						}
					}//ellipse overlap

					return true;
				});

			// When an assay database is in use, labels and confidences are
			// reassigned from the database classifiers
			bool hasAssayDatabase = false;
			{
				AssayClassifiers assayDatabase=null;
				// The database is used only when the chip run carries genotype application data
				// whose classifiers exist and have UseDatabase set.
				GenoTypeAppData genotypeData = m_chipRun.ApplicationData as GenoTypeAppData;
				if (genotypeData!=null)
				{
					assayDatabase = genotypeData.ChipRunAssayClassifiers;
					hasAssayDatabase = (assayDatabase != null) && assayDatabase.UseDatabase;
				}

				// if only one of the methodA or methodB is used as indicated by imagableChambersOnly,
				// then force only the successful method to be used

				bool methodA = true;
				// Both methods are always computed, and the choose flags below decide which result
				// is applied.
				bool methodB = true;

				// pars[1] nonzero selects method B; otherwise method A is applied.
				bool chooseMethodA=!imagableChambersOnly;
				bool chooseMethodB=imagableChambersOnly;

				if (hasAssayDatabase == true)
				{
					ForEachAssay(
						delegate(int snp, AssayChambersIterator assayChambersIterator)
						{
							// Maps this snp's image index to its reagent inlet to find the
							// database classifier; a snp without a classifier keeps the labels
							// from the first pass.
							int reagentInletIndex = GetReagentIndexFromImageIndex(snp);
							AssayClusterInfo reagentAssay = assayDatabase.GetClassifierByInletIndex(reagentInletIndex);
							if (reagentAssay != null)
							{
								// The centers of the reagent assay in the database replace
								// the centers computed for this snp
								double[] predictedCenterXXSNP = reagentAssay.A1A1.AlleleBasedCenter;
								double[] predictedCenterXYSNP = reagentAssay.A1A2.AlleleBasedCenter;
								double[] predictedCenterYYSNP = reagentAssay.A2A2.AlleleBasedCenter;
								
								// The database centers replace the predicted centers, including
								// for snps that the first pass left with null centers or cleared
								// for overlap.
								snpOutputClusterModel.m_data[snp].m_predictedCenterXX = predictedCenterXXSNP;
								snpOutputClusterModel.m_data[snp].m_predictedCenterXY = predictedCenterXYSNP;
								snpOutputClusterModel.m_data[snp].m_predictedCenterYY = predictedCenterYYSNP;

								double[,] covXXSNP1Pool = reagentAssay.A1A1.GetPoolCovariance();
								double[,] covXYSNP1Pool = reagentAssay.A1A2.GetPoolCovariance();
								double[,] covYYSNP1Pool = reagentAssay.A2A2.GetPoolCovariance();

								double[,] axisXXSNP1 = Clustering.ComputeMajorMinorAxis(covXXSNP1Pool);
								double[,] axisXYSNP1 = Clustering.ComputeMajorMinorAxis(covXYSNP1Pool);
								double[,] axisYYSNP1 = Clustering.ComputeMajorMinorAxis(covYYSNP1Pool);

								// These writes go into axis arrays allocated in the first pass,
								// either by the no-cluster helper or by the per-snp allocation.
								// The XX/YY swap follows isCallOrderSwitch as it does there.
								for (int i = 0; i < 2; i++)
								{
									snpOutputClusterModel.m_data[snp].m_majorAxisXY[i] = axisXYSNP1[0, i];
									snpOutputClusterModel.m_data[snp].m_minorAxisXY[i] = axisXYSNP1[1, i];

                                    if (!isCallOrderSwitch)
                                    {
                                        snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = axisXXSNP1[0, i];
                                        snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = axisXXSNP1[1, i];
                                        snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = axisYYSNP1[0, i];
                                        snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = axisYYSNP1[1, i];
                                    }
                                    else
                                    {
                                        snpOutputClusterModel.m_data[snp].m_majorAxisXX[i] = axisYYSNP1[0, i];
                                        snpOutputClusterModel.m_data[snp].m_minorAxisXX[i] = axisYYSNP1[1, i];
                                        snpOutputClusterModel.m_data[snp].m_majorAxisYY[i] = axisXXSNP1[0, i];
                                        snpOutputClusterModel.m_data[snp].m_minorAxisYY[i] = axisXXSNP1[1, i];
                                    }
								}

								// Both result sets start as no call (4) with zero confidence, so
								// any chamber a method does not fill stays a no call.
								int[] resultLbl_db_only = new int[numChambersPerCycle];
								double[] resultConf_db_only = new double[numChambersPerCycle];
								int[] resultLbl = new int[numChambersPerCycle];
								double[] resultConf = new double[numChambersPerCycle];

								for (int i = 0; i < numChambersPerCycle; i++)
								{
									resultLbl_db_only[i] = 4; //NCALL
									resultConf_db_only[i] = 0;
									resultLbl[i] = 4; //NCALL
									resultConf[i] = 0;
								}

								// Count the toBeIgnored chambers
								int numChambersToBeIgnored = 0;
								// Counts toBeIgnored (label 3) chambers as left by the first pass.
								for (int i = 0; i < numChambersPerCycle; i++)
								{
									if (snpOutputClusterModel.m_data[snp].m_pointLabels[i] == 3)
									{
										numChambersToBeIgnored++;
									}
								}

								// Labeling with the database is only done when there are
								// toBeIgnored chambers or NTC points
								bool useLabeling = true;
								// Method B is skipped only when there are no toBeIgnored chambers
								// and the classifier has no NTC points.
								if (numChambersToBeIgnored == 0 && reagentAssay.NTC.numPoints == 0)
								{
									useLabeling = false;
								}

								double averageConfidenceDb_only = 0;
								if (methodA)
								{
									// Method A places chambers using the database centers and
									// covariances, and returns its labels, confidences and average
									// confidence.
									AssayDatabaseForAutoCallsOnly(
										snp,
										assayChambersIterator,
										snpOutputClusterModel,
										snpRatioData,
										reagentAssay,
										predictedCenterXXSNP,
										predictedCenterXYSNP,
										predictedCenterYYSNP,
										covXXSNP1Pool,
										covXYSNP1Pool,
										covYYSNP1Pool,
										ref resultLbl_db_only,
										ref resultConf_db_only,
										ref averageConfidenceDb_only,
										badChambers);
								}

								double averageConfidence = 0;
								if (methodB)
								{
									if (useLabeling)
									{
										// When useLabeling is false, method B's results stay as
										// all no calls with zero confidence; if method B is the
										// chosen one, the relabel below turns every eligible
										// chamber into a no call.
										AssayDatabaseForLabelingAndAutoCalls(
											snp,
											assayChambersIterator,
											snpOutputClusterModel,
											snpRatioData,
											reagentAssay,
											ref resultLbl,
											ref resultConf,
											ref averageConfidence,
											badChambers);
									}
								}

								// Percentage of chambers (toBeIgnored chambers not counted) whose
								// database auto call agrees with the current label
								double numChambersMatching = 0;
								double numChambersCountable = 0;
								int j = 0;
								// Compatibility compares method A's labels with the labels before
								// the database relabel, leaving out label 3 chambers.
								for (j = 0; j < numChambersPerCycle; j++)
								{
									if (snpOutputClusterModel.m_data[snp].m_pointLabels[j] != 3)
									{
										numChambersCountable++;
										if (resultLbl_db_only[j] == snpOutputClusterModel.m_data[snp].m_pointLabels[j])
										{
											numChambersMatching++;
										}
									}
								}

								if (numChambersCountable > 0)
								{
									// Stored as a percentage on the classifier; for example 30
									// matches among 40 countable chambers gives 75.
									reagentAssay.AnalysisCompatibility = (numChambersMatching / numChambersCountable) * 100;
								}
								else
								{
									reagentAssay.AnalysisCompatibility = 0;
								}

								j = 0;
								// j must advance for every chamber, skipped or not, to stay
								// aligned with the label arrays.
								foreach (Point p in assayChambersIterator)
								{
									int buffChamberIndexX = p.X;
									int buffChamberIndexY = p.Y;

									// If the chamber is bad, ignore it.
									// Also, dont' change ToBeIgnored chambers
									if ((badChambers != null && badChambers.m_data[buffChamberIndexX, buffChamberIndexY])
									  || snpOutputClusterModel.m_data[snp].m_pointLabels[j] == 5
									  || snpOutputClusterModel.m_data[snp].m_pointLabels[j] == 3)
									{
										j++;
									}
									else
									{
										// Bad chambers and labels 3 and 5 were skipped above;
										// every other chamber takes the chosen method's label and
										// confidence.
										if (chooseMethodA == true)
										{
											snpOutputClusterModel.m_data[snp].m_pointLabels[j] = resultLbl_db_only[j];
											snpOutputClusterModel.m_data[snp].m_autoCallConfidence[j] = resultConf_db_only[j];
										}
										else if (chooseMethodB == true)
										{
              							snpOutputClusterModel.m_data[snp].m_pointLabels[j] = resultLbl[j];
											snpOutputClusterModel.m_data[snp].m_autoCallConfidence[j] = resultConf[j];
										}											

										j++;
									}
								}
							}

							return true;
						});
				}
			}

            // Rounds every confidence to two decimals after all passes, including values from the
            // database. For example, 0.8765 becomes 88.15, truncates to 88 and ends as 0.88.
            for (int i = 0; i < numCyclesPerSNP; i++)
            {
				for (int j = 0; j < numChambersPerCycle; j++)
				{
					double ftemp = snpOutputClusterModel.m_data[i].m_autoCallConfidence[j];
					ftemp = ftemp * 100 + 0.5f;
					int itemp = (int)ftemp;
					ftemp = itemp / 100.0;
					
					snpOutputClusterModel.m_data[i].m_autoCallConfidence[j] = ftemp;
					
				}
			}

			return eAnalysisERROR.ERROR_NO_ERROR;
		}
		
		/// <summary>
		/// Writes a chip-wide call and confidence for each chamber from the per-assay cluster
		/// labels, using the assay iterator position to find each chamber's label. pars[0] is the
		/// minimum confidence a genotype call must reach. Chambers not visited by any assay keep
		/// the initial no call.
		/// </summary>
		public eAnalysisERROR AutoSNPCalling(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C1D2DDouble snpRatioData = (C1D2DDouble)input[0];
			C2DClusterModel snpClusterModel = (C2DClusterModel)input[1];

			C2DInt snpAutoCalls = (C2DInt)output[0];
			C2DDouble snpAutoCallsConfidence = (C2DDouble)output[1];

			// For example, with threshold 0.7, a genotype label with confidence 0.65 becomes a no
			// call with confidence 0, while 0.7 is kept.
			double dMinimumAutoThre = (double)pars[0];

			// optionally input badChambers
			bool badChamberDataExists = false;
			C2DBool badChambers = null;
			if (input.Count >= 3)
			{
				badChamberDataExists = true;
				badChambers = (C2DBool)input[2];
			}

			SetupTanslationIndex();
			
			// initialize per chamber per assay auto call results to an empty call
			// and an 0 (lowest) call confidence
			for (int x = 0; x < m_iNumXWells; x++)
			for (int y = 0; y < m_iNumYWells; y++)
			{
				// Every chamber starts as a no call with zero confidence before the assays are
				// visited.
				snpAutoCallsConfidence.m_data[x, y] = 0;
				snpAutoCalls.m_data[x, y] = 4; // for now, no call
			}

			ForEachAssay(
				delegate(int snp, AssayChambersIterator assayChambersIterator)
				{
					// for each chamber of the current assay
					int bufCnt=0;
					// bufCnt counts the chamber's position within the assay and indexes that
					// assay's label and confidence arrays.
					foreach (Point p in assayChambersIterator)
					{
						int x = p.X;
						int y = p.Y;

						// the cluster label associated with this chamber as determined by
						// the clustering algorithm
						int label = snpClusterModel.m_data[snp].m_pointLabels[bufCnt];

						// set auto call confidence for this snp / chamber location
						snpAutoCallsConfidence.m_data[x, y] = snpClusterModel.m_data[snp].m_autoCallConfidence[bufCnt];
						// A bad chamber becomes a no call with zero confidence whatever its label
						// or confidence.
						if (badChamberDataExists && badChambers.m_data[x, y] == true)
						{
							snpAutoCalls.m_data[x, y] = 4;
							snpAutoCallsConfidence.m_data[x, y] = 0;
						}
						else
						{
							// Genotype labels (not NTC, no call or invalid) need the minimum confidence.
							if (label != 4 && label != 5 && label != 3)
							{
								// Apply threshold on confidence level to decide which chambers to consider
								if (snpAutoCallsConfidence.m_data[x, y] >= dMinimumAutoThre)
								{
									// Translate from the chamber indexing used during clustering
									// to the chamber indexing used during visualization / protocol based manual calling
									snpAutoCalls.m_data[x, y] = TranslateSNPCallsFromClusteringToSNPDefinition(label);
								}
								
								else
								{
									// A genotype label below the threshold becomes a no call, and
									// its stored confidence is also reset to 0.
									snpAutoCalls.m_data[x, y] = 4;
									snpAutoCallsConfidence.m_data[x, y] = 0;

								}
							}
							else
							{
								// Translate from the chamber indexing used during clustering
								// to the chamber indexing used during visualization / protocol based manual calling
								snpAutoCalls.m_data[x, y] = TranslateSNPCallsFromClusteringToSNPDefinition(label);
							}
						}
						// Labels 3, 4 and 5 skip the threshold and are translated as they are.
						bufCnt++;
					}

					return true;
				});
			
			
			
			return eAnalysisERROR.ERROR_NO_ERROR;
		}

		/// <summary>
		/// Combine the allele calls from auto analysis and allele calls from the user (manually or snpdb)
		/// </summary>
		/// <param name="input"></param>
		/// <param name="pars"></param>
		/// <param name="output"></param>
        public eAnalysisERROR CombineAutoAndManualCalls(ArrayList input, ArrayList pars, ref ArrayList output)
		{
            // manual calls from SNP database and from user
			C2DInt snpAutoCall = (C2DInt)input[0];              // these are auto-called
            // input[1] holds -1 where no manual call was set; any other value is used as the final
            // call.
            C2DInt snpAssayDatabaseManualCall = (C2DInt)input[1];  // set by the assay database or the user
            C2DDouble snpAutoCallConfidence = (C2DDouble)input[2];


			// optionally input badChambers
			bool badChamberDataExists = false;
			C2DBool badChambers = null;
			// A fourth input supplies the bad-chamber mask; without it no chamber is treated as
			// bad.
			if (input.Count>=4)
			{
				badChamberDataExists = true;
				badChambers = (C2DBool)input[3];
			}

            // Combine autocall with manual call:
            // 1. If a manual call has been set, it overwrites 
            //    autocalls regardless of their level of confidence.
            // 2. Otherwise, if the chamber is not a bad chamber, apply threshold on confidence 
            //    level to decide weather to keep results from the autocall or label chambers 
            //    as ncall.

            C2DInt snpCombinedCall = (C2DInt)output[0];

            // Same minimum confidence rule as in AutoSNPCalling, applied again to the auto call
            // grid.
            double dMinimumAutoThre = (double)pars[0];

            for (int i = 0; i < m_iNumXWells; i++)
            {
                for (int j = 0; j < m_iNumYWells; j++)
                {
                    bool bIsBadChamber = (badChamberDataExists == true) &&
                                          badChambers.m_data[i, j];

                    // A manual call is applied before the bad-chamber test, so it also overrides
                    // calls on bad chambers.
                    if (snpAssayDatabaseManualCall.m_data[i, j] != -1) //check to make sure the call has been set manually, database or user
                    {
                        snpCombinedCall.m_data[i, j] = snpAssayDatabaseManualCall.m_data[i, j];
                        continue;
                    }

                    if (bIsBadChamber)
                    {
                        snpCombinedCall.m_data[i, j] = 4; //Don't count this point if its a bad chamber
                    }
                    else if (snpAutoCallConfidence.m_data[i, j] >= dMinimumAutoThre)
                    {
                        // At or above the threshold, the auto call is kept whatever its value.
                        snpCombinedCall.m_data[i, j] = snpAutoCall.m_data[i, j];
                    }
                    else
                    {
                        // Below the threshold, a genotype call becomes a no call; for example,
                        // call 1 with confidence 0.6 and threshold 0.7 gives 4. Codes 3, 4 and 5
                        // pass through unchanged.
                        if (snpAutoCall.m_data[i, j] != 4 && snpAutoCall.m_data[i, j] != 5 && snpAutoCall.m_data[i, j] != 3)
                        {
                            snpCombinedCall.m_data[i, j] = 4;
                        }
                        else
                        {
                            snpCombinedCall.m_data[i, j] = snpAutoCall.m_data[i, j];
                        }
                    }
                }
            }

			return eAnalysisERROR.ERROR_NO_ERROR;
		}
		
		/// <summary>
		/// Converts each chamber's integer call to its symbol string. When both input[1] and
		/// output[1] are supplied, it also writes a symbol built from that chamber's two converted
		/// allele strings.
		/// </summary>
		public eAnalysisERROR EnumToSymbolCall(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2DInt snpCall = (C2DInt)input[0];
			C1D2DString convertedAlleleCalls=null;
			C2DString snpSymbolCall= (C2DString)output[0];
			C2DString snpConvertedSymbolCall=null;

			if (input.Count > 1)
			{
				convertedAlleleCalls = (C1D2DString)input[1];
			}

			if (output.Count > 1)
			{
				snpConvertedSymbolCall = (C2DString)output[1];
			}

			for (int i = 0; i < m_iNumXWells; i++)
			{
				for (int j = 0; j < m_iNumYWells; j++)
				{
					snpSymbolCall.m_data[i,j] = SNPEnumCallToString(snpCall.m_data[i,j]);
					if (convertedAlleleCalls != null && snpConvertedSymbolCall != null)
					{
						// Channels 1 and 2 of the converted allele calls supply the two allele
						// strings for the chamber.
						snpConvertedSymbolCall.m_data[i,j] = SNPEnumCallToConvertedAlleleCalls(snpCall.m_data[i,j],convertedAlleleCalls.m_data[1].m_data[i,j],convertedAlleleCalls.m_data[2].m_data[i,j]);
					}
				}
			}

			return eAnalysisERROR.ERROR_NO_ERROR;
		}
		#endregion
    }
		#endregion
}
