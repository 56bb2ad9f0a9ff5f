/*
 * Turns per-chamber two-channel signal into normalized data and genotype calls for SNP assays on a
 * chip. DyeNormalize handles one chip run and MultiChipNormalization handles several combined
 * runs. Each builds anonymous per-assay passes and hands them to assayChambersIteratorManager: an
 * earlier pass finds the mean of the NTC chambers, and a later pass subtracts it, scales the
 * result and shifts it to be non-negative. When an assay database is in use, that later pass also
 * stores the same scale and shift there. AssayDatabaseForAutoCallsOnly scores usable chambers
 * against database cluster centers, then rebuilds the centers from those calls and scores again,
 * while the helpers map clustering labels to SNP call definitions and text using the allele order
 * that SetupTanslationIndex finds.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Common.ImagingProcessing;

using Pelmemex.VelnoRia.ErrorHandle;
using static Pelmemex.VelnoRia.Common.ImagingProcessing.Clustering;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	public partial class ChamberFinder
	{
		#region PelmemexFindSNPData Implementation

        private string szLastBaselineRemoveMethod = "";
        private double dLastQualityScore = -1; // 20120426.. Add quality final score      
        private readonly string strProcessMessages = "Extracting amplification data..."; // progress message..
        private readonly string strPrimaryMessages = "Extracting primary data..."; // progress message..
        private readonly string strSecondaryMessages = "Extracting secondary data..."; // progress message..

		/// <summary>
		/// Callback shape for progress reporting: an integer and a message string, such as the
		/// progress texts held in the fields above.
		/// </summary>
		public delegate void ReportProgressDelegate(int n, string s);
		/// <summary>
		/// Callback shape for polling cancellation; it takes no arguments and answers with a bool.
		/// </summary>
		public delegate bool CancellationPendingDelegate();

        private List<int> shotIndexesToProcess = new List<int>(); // Hold index to shots not to be processed i.e. these that are offline..

		private enum ProjectionDirection
		{
			Horizontal = 0,
			Vertical = 1,
		}

		#endregion

		#region private methods

		/// <summary>
		/// Produces a call and a confidence for each chamber of one SNP assay in three passes over
		/// assayChambersIterator. The first pass scores against the database-predicted centers, the
		/// second averages the FAM/VIC ratios of the chambers given each call, and the third
		/// rescores against those averages and overwrites the first-pass calls and confidences.
		/// chamberIndex follows iteration order and indexes m_pointLabels, so the iterator must
		/// restart from its first chamber on every foreach and yield chambers in label order. The
		/// method always returns ERR_OK.
		/// </summary>
		private eAnalysisERROR AssayDatabaseForAutoCallsOnly(int snp, AssayChambersIterator assayChambersIterator, C2DClusterModel snpOutputClusterModel, C1D2DDouble snpRatioData, AssayClusterInfo assayInfo, double[] predictedXX, double[] predictedXY, double[] predictedYY, double[,] poolXX, double[,] poolXY, double[,] poolYY, ref int[] methodA_autocalls, ref double[] methodA_conf, ref double sumConfA, C2DBool badChambers)
		{
			// The three validity flags are computed once and passed unchanged to every confidence
			// call in both the first and the third pass.
			bool isDBCentersA1A1Valid = !assayInfo.A1A1.IsEmptyClusterWithZeroPoints();
			bool isDBCentersA1A2Valid = !assayInfo.A1A2.IsEmptyClusterWithZeroPoints();
			bool isDBCentersA2A2Valid = !assayInfo.A2A2.IsEmptyClusterWithZeroPoints();

			int chamberIndex = 0;

			foreach (Point p in assayChambersIterator)
			{
				int row = p.X;
				int col = p.Y;

				// The incoming cluster label is copied first, so chambers skipped below keep their
				// original label with confidence 0.
				methodA_autocalls[chamberIndex] = snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex];
				methodA_conf[chamberIndex] = 0.0;

				// Chambers marked bad, or labelled NTC or Invalid, are left out of scoring and out
				// of sumConfA; badChambers may be null, and then only the labels are tested.
				if ((badChambers != null && badChambers.m_data[row, col]) || snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.NTC
					|| snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.Invalid)
				{
					chamberIndex++;
					continue;
				}

				// A score of -1 stands for a genotype whose database cluster has no points, so it
				// loses to any real score that is not negative.
				double Conf_A1A1_A = -1;
				double Conf_A1A2_A = -1;
				double Conf_A2A2_A = -1;

				if (!assayInfo.A1A1.IsEmptyClusterWithZeroPoints())
				{
					// The third argument picks the genotype being scored (0 for A1A1, 1 for A1A2,
					// 2 for A2A2), and the FAM and VIC ratios of the chamber are the point's
					// coordinates.
					Conf_A1A1_A = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row, col],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row, col],
						0,
						predictedXX, predictedXY, predictedYY, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				if (!assayInfo.A1A2.IsEmptyClusterWithZeroPoints())
				{
					Conf_A1A2_A = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row, col],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row, col],
						1,
						predictedXX, predictedXY, predictedYY, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				if (!assayInfo.A2A2.IsEmptyClusterWithZeroPoints())
				{
					Conf_A2A2_A = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row, col],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row, col],
						2,
						predictedXX, predictedXY, predictedYY, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				// Ties resolve in the order A1A1, A1A2, A2A2. If all three database clusters are
				// empty, every score is -1, the first test matches, and the chamber gets A1A1 with
				// confidence -1.
				double conf_maxA = Math.Max(Math.Max(Conf_A1A1_A, Conf_A1A2_A), Conf_A2A2_A);

				if (conf_maxA == Conf_A1A1_A)
				  methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A1A1;
				else if (conf_maxA == Conf_A1A2_A)
				  methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A1A2;
				else if (conf_maxA == Conf_A2A2_A)
				  methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A2A2;

				methodA_conf[chamberIndex] = conf_maxA;
				// sumConfA accumulates onto whatever the caller passed in, but it is reset to zero
				// before the third pass, so the value returned reflects only the rescoring.
				sumConfA += methodA_conf[chamberIndex];
				chamberIndex++;
			}

			#region recalculate clusters for confidence score
			int row2, col2;

			// Index 0 of each center holds the FAM ratio and index 1 holds the VIC ratio, matching
			// the coordinate order used in the confidence calls.
			double[] dAvgCenterA1 = new double[2];
			double[] dAvgCenterA1A2 = new double[2];
			double[] dAvgCenterA2 = new double[2];
			dAvgCenterA1[0] = dAvgCenterA1[1] = 0.0;
			dAvgCenterA1A2[0] = dAvgCenterA1A2[1] = 0.0;
			dAvgCenterA2[0] = dAvgCenterA2[1] = 0.0;

			int nCenterCountA1 = 0;
			int nCenterCountA1A2 = 0;
			int nCenterCountA2 = 0;

			// Recompute cluster center for confidence scores.
			chamberIndex = 0;
			// This second walk must use the same skip rule as the first, so that chamberIndex
			// stays aligned with m_pointLabels and with the call arrays.
			foreach (Point p in assayChambersIterator)
			{
				row2 = p.X;
				col2 = p.Y;

				if ((badChambers != null && badChambers.m_data[row2, col2]) || snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.NTC
					|| snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.Invalid)
				{
					chamberIndex++;
					continue;
				}

				if (methodA_autocalls[chamberIndex] == (int)Clustering.ClusterLabel.A1A1)
				{
					dAvgCenterA1[0] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2];
					dAvgCenterA1[1] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2];
					nCenterCountA1++;
				}
				else if (methodA_autocalls[chamberIndex] == (int)Clustering.ClusterLabel.A1A2)
				{
					dAvgCenterA1A2[0] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2];
					dAvgCenterA1A2[1] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2];
					nCenterCountA1A2++;
				}
				else if (methodA_autocalls[chamberIndex] == (int)Clustering.ClusterLabel.A2A2)
				{
					dAvgCenterA2[0] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2];
					dAvgCenterA2[1] += snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2];
					nCenterCountA2++;
				}

				chamberIndex++;
			}

			// A genotype with no chambers keeps a center of (0, 0), but the third pass never
			// scores against that center because it tests the same count first.
			if (nCenterCountA1 > 0)
			{
				dAvgCenterA1[0] /= nCenterCountA1;
				dAvgCenterA1[1] /= nCenterCountA1;
			}
			if (nCenterCountA1A2 > 0)
			{
				dAvgCenterA1A2[0] /= nCenterCountA1A2;
				dAvgCenterA1A2[1] /= nCenterCountA1A2;
			}
			if (nCenterCountA2 > 0)
			{
				dAvgCenterA2[0] /= nCenterCountA2;
				dAvgCenterA2[1] /= nCenterCountA2;
			}

			// The first-pass confidences are discarded from the sum here; the sum is rebuilt from
			// the rescored values only.
			sumConfA = 0.0;

			// Confidence Calculation
			chamberIndex = 0;
			foreach (Point p in assayChambersIterator)
			{
				row2 = p.X;
				col2 = p.Y;

				if ((badChambers != null && badChambers.m_data[row2, col2]) || snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.NTC
				  || snpOutputClusterModel.m_data[snp].m_pointLabels[chamberIndex] == (int)ClusterLabel.Invalid)
				{
					chamberIndex++;
					continue;
				}

				double Conf_A1A1_B = -1;
				// Scoring now depends on whether any chamber received this genotype in the first
				// pass, not on the database cluster. The database validity flags are still passed
				// along unchanged.
				if (nCenterCountA1 > 0)
				{
					Conf_A1A1_B = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2],
						0,
						dAvgCenterA1, dAvgCenterA1A2, dAvgCenterA2, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				double Conf_A1A2_B = -1;
				if (nCenterCountA1A2 > 0)
				{
					Conf_A1A2_B = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2],
						1,
						dAvgCenterA1, dAvgCenterA1A2, dAvgCenterA2, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				double Conf_A2A2_B = -1;
				if (nCenterCountA2 > 0)
				{
					Conf_A2A2_B = Clustering.AutoCallConfidenceBasedOnCenters(snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_FAM].m_data[row2, col2],
						snpRatioData.m_data[(int)Pelmemex.VelnoRia.DataModel.eCHANNELID.CHANNEL_VIC].m_data[row2, col2],
						2,
						dAvgCenterA1, dAvgCenterA1A2, dAvgCenterA2, poolXX, poolXY, poolYY,
						isDBCentersA1A1Valid, isDBCentersA1A2Valid, isDBCentersA2A2Valid);
				}

				// choose from methodB (closest clusters), which has highest confidence on methodA (winning cluster)                    
				double conf_maxB = Math.Max(Math.Max(Conf_A1A1_B, Conf_A1A2_B), Conf_A2A2_B);

				// The same tie order applies as in the first pass. A chamber whose three counts
				// are all zero cannot reach this point, because it would itself have added to one
				// of them.
				if (conf_maxB == Conf_A1A1_B)
					methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A1A1;
				else if (conf_maxB == Conf_A1A2_B)
					methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A1A2;
				else if (conf_maxB == Conf_A2A2_B)
					methodA_autocalls[chamberIndex] = (int)Clustering.ClusterLabel.A2A2;

				methodA_conf[chamberIndex] = conf_maxB;
				sumConfA += methodA_conf[chamberIndex];
				chamberIndex++;
			}
			#endregion

			return eAnalysisERROR.ERR_OK;
		}


		/// <summary>
		/// Delegate with the same shape as the Func passes used by the normalization methods: an
		/// assay index plus its chamber iterator, returning bool.
		/// </summary>
		private delegate bool AssayDelegate(int snp, AssayChambersIterator assayChambersIterator);


		#region utility methods
        // Convert Pelmemex SNP Enum Type to Printable Character Strings.
		private string SNPEnumCallToString(int enumCall)
		{
			GenoTypeAppData appData = m_chipRun.ApplicationData as GenoTypeAppData;

            String retString = "Unknown"; // Default

			if (appData != null && Enum.IsDefined(typeof(SNPCallDefinition), enumCall))
			{
				retString = appData.LabelSetup.GetCallLabel((SNPCallDefinition)enumCall);
			}

			return retString;
		}

        // Convert Pelmemex SNP Enum Type to allele name pairs.
		private string SNPEnumCallToConvertedAlleleCalls(int enumCall, string szAllele1Name, string szAllele2Name)
		{
			string retString = "Unknown"; // Default

			if (enumCall == (int)SNPCallDefinition.Allele11)
			{
                if( string.IsNullOrEmpty(szAllele1Name) )
                {
                    retString = "";
                }
                else
    				retString = (szAllele1Name + ":" + szAllele1Name);
			}
			else if (enumCall == (int)SNPCallDefinition.Allele12)
			{
                if (string.IsNullOrEmpty(szAllele1Name) && string.IsNullOrEmpty(szAllele2Name))
                {
                    retString = "";
                }
                else if( string.IsNullOrEmpty(szAllele1Name) )
                {
                    retString = ":" + szAllele2Name;
                }
                else if( string.IsNullOrEmpty(szAllele2Name) )
                {
                    retString = szAllele1Name + ":";
                }
                else
    			    retString = (szAllele1Name + ":" + szAllele2Name);
			}
			else if (enumCall == (int)SNPCallDefinition.Allele22)
			{
                if( string.IsNullOrEmpty(szAllele2Name) )
                {
                    retString = "";
                }
                else
    				retString = (szAllele2Name + ":" + szAllele2Name);
			}
			else
			{
				retString = SNPEnumCallToString(enumCall);
			}

			return retString;
		}

        // 20121126.. We NEED to know if ProbeTypeArray[0] is A1.. or is it A2..  
        // For now just investigate 1st element
		private void SetupTanslationIndex()
		{
			GenoTypeAppData appData = m_chipRun.ApplicationData as GenoTypeAppData;

			if (appData != null)
			{
				if (appData.LabelSetup.GetAlleleLabelFromProbeType(m_chipRun.probeTypeArray[0].Name) == appData.LabelSetup.Allele1Label)
				{
					isCallOrderSwitch = false;
				}
				else
				{
					isCallOrderSwitch = true;
				}
			}
		} // SetupTanslationIndex.

		// 20121203.. Note this function is called after SetupTanslationIndex, which has global order of alleles
		// (A1, A2) i.e. checks if the call is flipped because for Ampli-Taq Gold, globaly the probe type order
		// can get switched.
		private int TranslateSNPCallsFromClusteringToSNPDefinition( int clusteringCall )
		{
			int newEnum = (int)SNPCallDefinition.NoCall; // Default

			if( clusteringCall == (int)ClusterLabel.NTC )
			{
				newEnum = (int)SNPCallDefinition.Invalid;
			}
			else if( clusteringCall == (int)ClusterLabel.A2A2 )
			{
				// When the allele order is switched, the two homozygous calls trade places, so
				// A2A2 reports as Allele11 and A1A1 reports as Allele22.
				if( isCallOrderSwitch )
				{
					newEnum = (int)SNPCallDefinition.Allele11;
				}
				else
				{
					newEnum = (int)SNPCallDefinition.Allele22;
				}
			}
			else if( clusteringCall == (int)ClusterLabel.A1A1 )
			{
				if( isCallOrderSwitch )
				{
					newEnum = (int)SNPCallDefinition.Allele22;
				}
				else
				{
					newEnum = (int)SNPCallDefinition.Allele11;
				}
			}
			else if( clusteringCall == (int)ClusterLabel.A1A2 )
			{
				newEnum = (int)SNPCallDefinition.Allele12;
			}
			else
			{
				newEnum = (int)SNPCallDefinition.NoCall;
			}

			return newEnum;
		}

		#endregion

        /// <summary>
        /// Normalizes one chip run. bContainAnyNTCs is a value parameter captured by both passes,
        /// so FirstApply setting it to true changes what SecondApply sees, but the caller's
        /// variable is not changed. Channel 1 is treated as X and channel 2 as Y, and channel 0 is
        /// copied through unchanged. The method returns false, after logging, if either pass
        /// throws.
        /// </summary>
        private bool DyeNormalize(bool[] validNTC, double[] meanNTCXs, double[] meanNTCYs, double meanMeanNTCXs, double meanMeanNTCYs, bool bContainAnyNTCs, double scaleX, double scaleY)
        {
            Func<int, AssayChambersIterator, bool> FirstApply =
            delegate(int snpIndex, AssayChambersIterator assayChambersIterator)
            {

                #region Collect NTC statistics

                double sumX = 0;
                double sumY = 0;
                double count = 0;

                foreach (Point p in assayChambersIterator)
                {
                    int row = p.X;
                    int col = p.Y;

                    // An NTC mean uses only chambers whose sample type string equals the NTC enum
                    // name, whose manual call is not Invalid and which are not flagged bad.
                    // badChambers is read only when badChamberDataExists is set.
                    if (sampleType.m_data[row, col] == eDNASampleType.NTC.ToString() && snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid)
                    {
                        if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[row, col]))
                        {
                            sumX += singleCycleData.m_data[1].m_data[row, col];
                            sumY += singleCycleData.m_data[2].m_data[row, col];
                            count++;
                            bContainAnyNTCs = true;
                        }
                    }
                    // validPointCount counts the usable non-NTC chambers. It is a field and is
                    // only incremented here, so it grows across all assays visited.
                    if (snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid && sampleType.m_data[row, col] != eDNASampleType.NTC.ToString())
                    {
                        if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[row, col]))
                        {
                            validPointCount++;
                        }
                    }

                }

                // count is a double, so the division is floating point. For example, three NTC
                // chambers with X values 190, 200 and 210 give a mean of 200.
                if (count > 0)
                {
                    meanNTCXs[snpIndex] = sumX / count;
                    meanNTCYs[snpIndex] = sumY / count;
                    validNTC[snpIndex] = true;
                }
                else
                {
                    meanNTCXs[snpIndex] = 0;
                    meanNTCYs[snpIndex] = 0;
                    validNTC[snpIndex] = false;

                    // When the chip has no usable NTC chamber for this assay, the NTC center
                    // stored in the assay database stands in for it, if that center has any
                    // points.
                    if (useAssayDatabase)
                    {
                        int reagentIndex = GetReagentIndexFromImageIndex(snpIndex);
                        AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                        if (assayInfo != null && assayInfo.NTC.numPoints > 0)
                        {
                            double[] ntcCenter = assayInfo.NTC.AlleleBasedCenter;
                            meanNTCXs[snpIndex] = ntcCenter[0];
                            meanNTCYs[snpIndex] = ntcCenter[1];
                            validNTC[snpIndex] = true;
                            bContainAnyNTCs = true;
                        }
                    }
                }
                #endregion

                return true;
            };

            Func<int, AssayChambersIterator, bool> SecondApply =
            delegate(int snpIndex, AssayChambersIterator assayChambersIterator)
            {

                #region Normalization

                double minX = 1000000000, minY = 1000000000;

                double center_mean_NTCX, center_mean_NTCY;

                // Assays without an NTC mean of their own, from the chip or from the database, are
                // centered on meanMeanNTCXs and meanMeanNTCYs supplied by the caller.
                if (validNTC[snpIndex])
                {
                    center_mean_NTCX = meanNTCXs[snpIndex];
                    center_mean_NTCY = meanNTCYs[snpIndex];
                }
                else
                {
                    center_mean_NTCX = meanMeanNTCXs;
                    center_mean_NTCY = meanMeanNTCYs;
                }

                foreach (Point p in assayChambersIterator)
                {
                    int row = p.X;
                    int col = p.Y;

                    snpRatioDataNormalized.m_data[0].m_data[row, col] = singleCycleData.m_data[0].m_data[row, col];

                    // Example: with an NTC mean of 200, a scaleX of 0.001 and a raw value of 1000,
                    // X is 0.8, or 0.9 when any NTC was found.
                    double X = (singleCycleData.m_data[1].m_data[row, col] - center_mean_NTCX) * scaleX;
                    if (bContainAnyNTCs) X += 0.1;

                    // Only chambers whose manual call is not Invalid set the minimum. If none
                    // qualify, minX stays at its 1e9 sentinel and c1 remains 0.
                    if (X < minX && snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid) minX = X;
                    snpRatioDataNormalized.m_data[1].m_data[row, col] = X;

                    double Y = (singleCycleData.m_data[2].m_data[row, col] - center_mean_NTCY) * scaleY;
                    if (bContainAnyNTCs) Y += 0.1;

                    if (Y < minY && snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid) minY = Y;
                    snpRatioDataNormalized.m_data[2].m_data[row, col] = Y;

                }

                double c1 = 0;
                // c1 is set only when the lowest valid X is negative, and it sits 0.01 below that
                // value. Example: a minimum of -0.05 gives a c1 of -0.06, so subtracting it lifts
                // every X by 0.06 and the lowest valid value becomes 0.01.
                if (minX < 0) c1 = Math.Min(minX, 0) - 0.01;

                double c2 = 0;
                if (minY < 0) c2 = Math.Min(minY, 0) - 0.01;

                foreach (Point p in assayChambersIterator)
                {
                    int row = p.X;
                    int col = p.Y;

                    snpRatioDataNormalized.m_data[1].m_data[row, col] -= c1;
                    snpRatioDataNormalized.m_data[2].m_data[row, col] -= c2;
                    // The clamp catches values that did not take part in the minimum, such as
                    // those of Invalid chambers, which can still fall below zero after the shift.
                    if (snpRatioDataNormalized.m_data[1].m_data[row, col] < 0) snpRatioDataNormalized.m_data[1].m_data[row, col] = 0;
                    if (snpRatioDataNormalized.m_data[2].m_data[row, col] < 0) snpRatioDataNormalized.m_data[2].m_data[row, col] = 0;

                }

                // The shift and scale stored for the assay describe the same affine map applied
                // above, raw times scale plus trans, before the clamp. For example, (raw - center)
                // * scaleX + 0.1 - c1 expands to raw * scaleX + (-c1 - center * scaleX + 0.1).
                if (useAssayDatabase)
                {
                    int reagentIndex = GetReagentIndexFromImageIndex(snpIndex);
                    NormalizationInfo normalizationInfo = new NormalizationInfo();
                    normalizationInfo.dosemeterRef = dDoseMeterReference;
                    normalizationInfo.dosemeterA1 = dDoseMeterReporterFAM;
                    normalizationInfo.dosemeterA2 = dDoseMeterReporterVIC;

                    if (bContainAnyNTCs)
                    {
                        // In this mode the translation uses the database NTC center instead of the
                        // chip's NTC mean. The average NTC sum is converted by the dose-meter
                        // ratio and scale, and the result is placed at lamda.
                        if (assayDatabase.AlignNTCs)
                        {
                            normalizationInfo.scaleA1 = scaleX;
                            normalizationInfo.scaleA2 = scaleY;

                            double meanSumNTCA1 = 0;
                            double meanSumNTCA2 = 0;
                            AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                            if (assayInfo != null)
                            {
                                // Example: dosemeter FAM/Ref = 2 and scaleX = 0.001 give normA1 =
                                // 0.002. With ntcSumA1 = 400 over 4 points the average is 100,
                                // meanSumNTCA1 is 0.2, newAval is -0.1 and transA1 is -c1 - 0.1.
                                double normA1 = (dDoseMeterReporterFAM / dDoseMeterReference)*scaleX;
                                double normA2 = (dDoseMeterReporterVIC / dDoseMeterReference)*scaleY;
                                if (assayInfo.NTC.numPoints > 0)
                                {
                                    double ntcSumA1 = assayInfo.NTC.ntcSumA1 / assayInfo.NTC.numPoints;
                                    double ntcSumA2 = assayInfo.NTC.ntcSumA2 / assayInfo.NTC.numPoints;
                                    meanSumNTCA1 = ntcSumA1 * normA1;
                                    meanSumNTCA2 = ntcSumA2 * normA2;
                                }
                            }

                            double lamda = 0.1;

                            double newAval = lamda - meanSumNTCA1;
                            double newBval = lamda - meanSumNTCA2;

                            normalizationInfo.transA1 = -c1 + newAval;
                            normalizationInfo.transA2 = -c2 + newBval;
                        }
                        else
                        {
                            normalizationInfo.scaleA1 = scaleX;
                            normalizationInfo.scaleA2 = scaleY;

                            normalizationInfo.transA1 = -c1 - center_mean_NTCX * scaleX + 0.1;
                            normalizationInfo.transA2 = -c2 - center_mean_NTCY * scaleY + 0.1;
                        }
                    }
                    else
                    {
                        normalizationInfo.scaleA1 = scaleX;
                        normalizationInfo.scaleA2 = scaleY;

                        // With no NTCs anywhere, the data got no 0.1 offset, so none is added to
                        // the translation here.
                        normalizationInfo.transA1 = -c1 - center_mean_NTCX * scaleX;
                        normalizationInfo.transA2 = -c2 - center_mean_NTCY * scaleY;
                    }

                    assayDatabase.UpdateNormalizationOfOneAssay(normalizationInfo, reagentIndex);
                }


                #endregion

                return true;
            };


            // ResetNormalization clears the stored normalization before any assay is written
            // again. AlignNTCs is set before the passes run because SecondApply reads it.
            if (useAssayDatabase)
            {
                assayDatabase.ResetNormalization();
                assayDatabase.AlignNTCs = isAlignNTCs;
            }
            try
            {
                // SecondApply reads validNTC and the NTC means that FirstApply writes for the same
                // assay, so for each assay it must run after FirstApply.
                assayChambersIteratorManager.ApplyTwoTimes < bool, bool >(FirstApply, SecondApply);
            }
            catch (Exception e)
            {
                info.Error("Error in dye normalization block: " + e.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// This method implements multi-chip normalization (Mean centering approach)
        /// 
        /// </summary>
        /// <param name="validNTC"> validNTC is a 2D array of boolean flags which indicates 
        /// that number of cambers per chip for which ntc is calculated </param>
        /// <param name="meanNTCXs"> mean of ntc's channel1 data in a chip</param>
        /// <param name="meanNTCYs">mean of ntc's channel2 data in a chip</param>
        /// <param name="meanMeanNTCXs">mean of combined chip ntc channel1 data</param>
        /// <param name="meanMeanNTCYs">mean of combined chip ntc channel2 data</param>
        /// <param name="bContainAnyNTCs">NTC exists</param>
        /// <param name="scaleX"> scaleX is the  Normalization scale factor for channel 1</param>
        /// <param name="scaleY"> scaleY is the  Normalization scale factor for channel 2</param>
        /// <returns></returns>
        private bool MultiChipNormalization(bool[,] validNTC, double[,] meanNTCXs, double[,] meanNTCYs, double meanMeanNTCXs, double meanMeanNTCYs, bool bContainAnyNTCs, double scaleX, double scaleY)
        {

            Func<int, AssayChambersIterator, bool> FirstApply =
            delegate(int snpIndex, AssayChambersIterator assayChambersIterator)
            {

                #region Collect NTC statistics

                double sumValidMeanX = 0;
                double sumValidMeanY = 0;
                int validChipRunCount = 0;

                // Each chip-run iteration walks the same chamber iterator and applies the same
                // selection rules as DyeNormalize. It also increments validPointCount once per
                // chip run.
                for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
                {

                    double sumX = 0;
                    double sumY = 0;
                    double count = 0;

                    foreach (Point p in assayChambersIterator)
                    {
                        int row = p.X;
                        int col = p.Y;

                        if (sampleType.m_data[row, col] == eDNASampleType.NTC.ToString() && snpManualCalls.m_data[row,col] != (int)ClusterLabel.Invalid)
                        {
                            if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[row, col]))
                            {
                                sumX += singleCycleData.m_data[1].m_data[row, col];
                                sumY += singleCycleData.m_data[2].m_data[row, col];
                                count++;
                                bContainAnyNTCs = true;
                            }
                        }

                        if (snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid && sampleType.m_data[row, col] != eDNASampleType.NTC.ToString())
                        {
                            if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[row, col]))
                            {
                                validPointCount++;
                            }
                        }
                    }

                    if (count > 0)
                    {
                        meanNTCXs[snpIndex, chipRunIdx] = sumX / count;
                        meanNTCYs[snpIndex, chipRunIdx] = sumY / count;
                        validNTC[snpIndex, chipRunIdx] = true;
                        sumValidMeanX += meanNTCXs[snpIndex, chipRunIdx];
                        sumValidMeanY += meanNTCYs[snpIndex, chipRunIdx];
                        // Only means measured on the chip add to the average used to fill chip
                        // runs that lack NTCs. A center borrowed from the database sets validNTC
                        // but does not add to validChipRunCount.
                        validChipRunCount++;
                    }
                    else
                    {
                        meanNTCXs[snpIndex, chipRunIdx] = 0;
                        meanNTCYs[snpIndex, chipRunIdx] = 0;
                        validNTC[snpIndex, chipRunIdx] = false;

                        if (useAssayDatabase)
                        {
                            int reagentIndex = GetReagentIndexFromImageIndex(snpIndex);
                            AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                            if (assayInfo != null && assayInfo.NTC.numPoints > 0)
                            {
                                double[] ntcCenter = assayInfo.NTC.AlleleBasedCenter;
                                meanNTCXs[snpIndex, chipRunIdx] = ntcCenter[0];
                                meanNTCYs[snpIndex, chipRunIdx] = ntcCenter[1];
                                validNTC[snpIndex, chipRunIdx] = true;
                                bContainAnyNTCs = true;
                            }
                        }
                    }
                }

                // Chip runs without NTCs take the mean of the chip runs that have them.
                if (validChipRunCount > 0 && validChipRunCount != nNumCombinedChipRuns)
                {
                    // Example: of three chip runs, two with X means of 180 and 220 give 200 to the
                    // third. If no run has a measured NTC mean, nothing is filled, and runs
                    // without a database center stay invalid.
                    for (int chipIdx = 0; chipIdx < nNumCombinedChipRuns; chipIdx++)
                    {
                        if (validNTC[snpIndex, chipIdx] == false)
                        {
                            meanNTCXs[snpIndex, chipIdx] = sumValidMeanX / validChipRunCount;
                            meanNTCYs[snpIndex, chipIdx] = sumValidMeanY / validChipRunCount;
                            validNTC[snpIndex, chipIdx] = true;
                        }
                    }
                }
                #endregion

                return true;
            };

            Func<int, AssayChambersIterator, bool> SecondApply =
            delegate(int snpIndex, AssayChambersIterator assayChambersIterator)
            {

                #region Collect stats

                // Collects the NTC-centered but unscaled X and Y of every usable non-NTC chamber
                // into the data field. The idx field is advanced without being reset here, so
                // entries from successive assays and chip runs follow one another.
                for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
                {
                    foreach (Point p in assayChambersIterator)
                    {
                        int row = p.X;
                        int col = p.Y;

                        if (snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid && sampleType.m_data[row, col] != eDNASampleType.NTC.ToString())
                        {
                            if (!badChamberDataExists || (badChamberDataExists && !badChambers.m_data[row, col]))
                            {
                                // A run still marked invalid after FirstApply is centered on the
                                // caller-supplied mean of means, as in the normalization pass.
                                data[idx] = new double[2];
                                if (validNTC[snpIndex, chipRunIdx])
                                {
                                    data[idx][0] = singleCycleData.m_data[1].m_data[row, col] - meanNTCXs[snpIndex, chipRunIdx];
                                    data[idx][1] = singleCycleData.m_data[2].m_data[row, col] - meanNTCYs[snpIndex, chipRunIdx];
                                }
                                else
                                {
                                    data[idx][0] = singleCycleData.m_data[1].m_data[row, col] - meanMeanNTCXs;
                                    data[idx][1] = singleCycleData.m_data[2].m_data[row, col] - meanMeanNTCYs;
                                }
                                idx++;
                            }
                        }
                    }
                }
                #endregion

                return true;
            };

            Func<int, AssayChambersIterator, bool> ThirdApply =
              delegate (int snpIndex, AssayChambersIterator assayChambersIterator)
              {

                #region Normalization

                double minX = 1000000000, minY = 1000000000;
                double meanCenterX = 0;
                double meanCenterY = 0;

                // Each chip-run iteration writes the same chamber positions, so the normalized
                // values left behind are those of the last chip run. minX and minY, however, take
                // the lowest values over all runs.
                for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
                {
                    double center_mean_NTCX, center_mean_NTCY;

                    if (validNTC[snpIndex, chipRunIdx])
                    {
                        center_mean_NTCX = meanNTCXs[snpIndex, chipRunIdx];
                    }
                    else
                    {
                        center_mean_NTCX = meanMeanNTCXs;
                    }

                    if (validNTC[snpIndex, chipRunIdx])
                    {
                        center_mean_NTCY = meanNTCYs[snpIndex, chipRunIdx];
                    }
                    else
                    {
                        center_mean_NTCY = meanMeanNTCYs;
                    }

                    // meanCenterX and meanCenterY average the centers actually used across chip
                    // runs; the stored translation, when it does not use AlignNTCs, is built from
                    // these averages.
                    meanCenterX += center_mean_NTCX;
                    meanCenterY += center_mean_NTCY;

                    foreach (Point p in assayChambersIterator)
                    {
                        int row = p.X;
                        int col = p.Y;

                        snpRatioDataNormalized.m_data[0].m_data[row, col] = singleCycleData.m_data[0].m_data[row, col];

                        double X = (singleCycleData.m_data[1].m_data[row, col] - center_mean_NTCX) * scaleX;
                        if (bContainAnyNTCs) X += 0.1;

                        if (X < minX && snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid) minX = X;
                        snpRatioDataNormalized.m_data[1].m_data[row, col] = X;

                        double Y = (singleCycleData.m_data[2].m_data[row, col] - center_mean_NTCY) * scaleY;
                        if (bContainAnyNTCs) Y += 0.1;

                        if (Y < minY && snpManualCalls.m_data[row, col] != (int)ClusterLabel.Invalid) minY = Y;
                        snpRatioDataNormalized.m_data[2].m_data[row, col] = Y;
                    }
                }

                // The sums are divided by the run count, so the count must be positive for the
                // averages to be finite.
                meanCenterX /= nNumCombinedChipRuns;
                meanCenterY /= nNumCombinedChipRuns;

                // Same shift rule as the single-run pass: c1 and c2 sit 0.01 below the lowest
                // negative value, or are 0 when no valid value is negative.
                double c1 = 0;
                if (minX < 0) c1 = Math.Min(minX, 0) - 0.01;

                double c2 = 0;
                if (minY < 0) c2 = Math.Min(minY, 0) - 0.01;

                foreach (Point p in assayChambersIterator)
                {
                    int row = p.X;
                    int col = p.Y;

                    snpRatioDataNormalized.m_data[1].m_data[row, col] -= c1;
                    snpRatioDataNormalized.m_data[2].m_data[row, col] -= c2;
                    if (snpRatioDataNormalized.m_data[1].m_data[row, col] < 0) snpRatioDataNormalized.m_data[1].m_data[row, col] = 0;
                    if (snpRatioDataNormalized.m_data[2].m_data[row, col] < 0) snpRatioDataNormalized.m_data[2].m_data[row, col] = 0;

                }

                if (useAssayDatabase)
                {
                    int reagentIndex = GetReagentIndexFromImageIndex(snpIndex);
                    NormalizationInfo normalizationInfo = new NormalizationInfo();

                    // This branch tests validNTCount rather than bContainAnyNTCs. The last path
                    // adds the 0.1 offset only when it was applied to the data.
                    if (validNTCount != 0)
                    {
                        if (assayDatabase.AlignNTCs)
                        {
                            normalizationInfo.scaleA1 = scaleX;
                            normalizationInfo.scaleA2 = scaleY;

                            double meanSumNTCA1 = 0;
                            double meanSumNTCA2 = 0;
                            AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                            if (assayInfo != null)
                            {
                                double normA1 = (dDoseMeterReporterFAM / dDoseMeterReference) * scaleX;
                                double normA2 = (dDoseMeterReporterVIC / dDoseMeterReference) * scaleY;
                                if (assayInfo.NTC.numPoints > 0)
                                {
                                    double ntcSumA1 = assayInfo.NTC.ntcSumA1 / assayInfo.NTC.numPoints;
                                    double ntcSumA2 = assayInfo.NTC.ntcSumA2 / assayInfo.NTC.numPoints;
                                    meanSumNTCA1 = ntcSumA1 * normA1;
                                    meanSumNTCA2 = ntcSumA2 * normA2;
                                }
                            }

                            double lamda = 0.1;

                            double newAval = lamda - meanSumNTCA1;
                            double newBval = lamda - meanSumNTCA2;

                            normalizationInfo.transA1 = -c1 + newAval;
                            normalizationInfo.transA2 = -c2 + newBval;
                        }
                        else
                        {
                            normalizationInfo.scaleA1 = scaleX;
                            normalizationInfo.scaleA2 = scaleY;

                            normalizationInfo.transA1 = -c1 - meanCenterX * scaleX + 0.1;
                            normalizationInfo.transA2 = -c2 - meanCenterY * scaleY + 0.1;
                        }
                    }
                    else
                    {
                        normalizationInfo.scaleA1 = scaleX;
                        normalizationInfo.scaleA2 = scaleY;

                        normalizationInfo.transA1 = -c1 - meanCenterX * scaleX + (bContainAnyNTCs ? 0.1 : 0);
                        normalizationInfo.transA2 = -c2 - meanCenterY * scaleY + (bContainAnyNTCs ? 0.1 : 0); 
                    }

                    // The dose-meter values are stored with each assay entry whichever translation
                    // branch was taken.
                    normalizationInfo.dosemeterRef = dDoseMeterReference;
                    normalizationInfo.dosemeterA1 = dDoseMeterReporterFAM;
                    normalizationInfo.dosemeterA2 = dDoseMeterReporterVIC;
                    assayDatabase.UpdateNormalizationOfOneAssay(normalizationInfo, reagentIndex);
                }

                #endregion

                return true;
              };

            // Unlike the single-run path, this sets AlignNTCs without calling ResetNormalization
            // first.
            if (useAssayDatabase)
            {
                assayDatabase.AlignNTCs = isAlignNTCs;
            }
            try
            {
                // ThirdApply runs after the two-pass call returns, so by then every assay's NTC
                // means and validity flags are final. Any exception from either call is logged and
                // turned into false.
                assayChambersIteratorManager.ApplyTwoTimes<bool, bool>(FirstApply, SecondApply);
                assayChambersIteratorManager.Apply<bool>(ThirdApply);
            }
            catch (Exception e)
            {
                info.Error("Error in Multi chip run normalization block: " + e.ToString());
                return false;
            }

            return true;
        }

		#endregion private methods

        /// <summary>
        /// Does no work beyond the field initializers declared above.
        /// </summary>
        public ChamberFinder()
        {
            

        }
	} // end class ChamberFinder
}
