using System;
using System.Collections.Generic;

using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	/// <summary>
	/// Cached estimate of the distribution for one hit count; index i is a candidate true count,
	/// and dSum is the total of p.
	/// </summary>
	class ProbabilityHistogram
	{
		public int nCount;
		public double[] p;
		public double dSum;
	}

	/// <summary>
	/// Cached ratio distribution; bin i stands for the ratio dStart + i*dInc.
	/// </summary>
	class RatioProbabilityHistogram
	{
		public int nCount1, nCount2;
		public double[] p;
		public double dSum;
		public double dStart, dInc;
	}

	/// <summary>
	/// Cached difference distribution; bin i stands for the difference dStart + i.
	/// </summary>
	class DifferenceProbabilityHistogram
	{
		public int nCount1, nCount2;
		public double[] p;
		public double dSum;
		public double dStart;
	}

	public class PoissonStatistics
	{
		const int nMinProbabilityHistSize = 10000;								// minimal histogram range
		const double dProbabilityThre = 0.0000000001;							// cuttoff threshold for tail probabilities
		const int nRatioProbabilityHistSize = 2000;								// histogram range of the ratio
		const int nLargestMultipleRatio = 100;									// the maximum multiple ratio

		/// <summary>
		/// Histogram length; it must reach past the largest corrected count that can occur, so it
		/// grows with the number of chambers.
		/// </summary>
		private int nProbabilityHistSize = nMinProbabilityHistSize;

		private int m_nTotalNumChamber;											// total number of chambers in the device
		private int m_nOpID = -1;

		// store some histograms to avoid repeatedly generating them
		List<ProbabilityHistogram> m_Histograms;
		List<RatioProbabilityHistogram> m_RatioHistograms;
		List<DifferenceProbabilityHistogram> m_DiffHistograms;

		public int OpID
		{
			set
			{
				// The caches belong to one OpID; changing it drops all three caches so they are
				// rebuilt on next use.
				if (m_nOpID != value)
				{
					ClearHistogramCaches();
				}
				m_nOpID = value;
			}
		}

		public PoissonStatistics(int nTotalNumChamber)
		{
			TotalNumChamber = nTotalNumChamber;
		}

		public int TotalNumChamber
		{
			get { return m_nTotalNumChamber; }
			// Changing this clears the caches and resizes the histogram, so histograms are rebuilt
			// on next use. The size is five times the chamber count, with a floor of 10000; e.g.
			// 765 chambers give 10000 and 4000 chambers give 20000.
			set
			{
				if (m_nTotalNumChamber != value)
				{
					ClearHistogramCaches();
				}
				m_nTotalNumChamber = value;
				nProbabilityHistSize = Math.Max(nMinProbabilityHistSize, value * 5);
			}
		}

		private void ClearHistogramCaches()
		{
			m_Histograms = null;
			m_RatioHistograms = null;
			m_DiffHistograms = null;
		}

		public int CalculatePoissonCorrectedCount(int nNumHits)
		{
			// shortcut when nNumHits = 0
			if (nNumHits == 0)
			{
				return 0;
			}

			double dSum=0;
			double []p = GetHistogram(nNumHits, ref dSum);
			// Mean of the estimated distribution, rounded to the nearest integer.
			int nPCC = (int)(GetMeanOfHistogram(p) + 0.5);

			return nPCC;
		}

		public int CalculatePoissonCorrectedCountPercentile(int nNumHits, double percentile)
		{
			//shortcut when nNumHits = 0
			if (nNumHits == 0)
			{
				return 0;
			}

			double dSum = 0;
			double[] p = GetHistogram(nNumHits, ref dSum);
			// percentile is on a 0-100 scale; the threshold is taken against the unnormalised
			// total.
			double dThre = dSum * percentile / 100;

			int index = GetPercentileIndex(p, dThre);
			return index;
		}

		public double CalculatePoissonCorrectedRatio(int nCount1, int nCount2)
		{

			// if an error occurs, return -1
			double dPCRatio = -1;

			// a ratio is calculated only if there are valid assays
			if (nCount1 > 0 && nCount2 > 0)
			{
				dPCRatio = (double)CalculatePoissonCorrectedCount(nCount1) / (double)CalculatePoissonCorrectedCount(nCount2);
			}
			else
			{
				// division by zero always returns 0 
				if (nCount2 > 0 && nCount1 == 0)
				{
					dPCRatio = 0;
				}
			}

			if (dPCRatio > 0)
			{
				// Rounds to three decimals, e.g. 1.23456 becomes 1.235; the -1 error value is not
				// rounded.
				dPCRatio = (int)(dPCRatio * 1000 + 0.5) / 1000.0;
			}

			return dPCRatio;
		}

		public double CalculatePoissonCorrectedRatioPercentile(int nCount1, int nCount2, double percentile)
		{

			// if an error occurs, return -1
			double dPCRatioPercentile = -1;

			// a ratio is calculated only if there are valid assays
			if (nCount1 > 0 && nCount2 > 0)
			{
				double dSum = 0, dStart = 0, dInc = 0;
				double[] p = GetRatioHistogram(nCount1, nCount2, ref dSum, ref dStart, ref dInc);
				double dThre = dSum * percentile / 100;

				int index = GetPercentileIndex(p, dThre);
				// Maps the bin back to a ratio value.
				dPCRatioPercentile = index * dInc + dStart;
			}
			else if (nCount2 > 0 && nCount1 == 0)
			{
				// division by zero always returns 0 in VelnoRia (regardless of the percentile)
				dPCRatioPercentile = 0;
			}

			if (dPCRatioPercentile > 0)
			{
				dPCRatioPercentile = (int)(dPCRatioPercentile * 1000 + 0.5) / 1000.0;
			}

			return dPCRatioPercentile;
		}

		public double CalculatePoissonCorrectedDifference(int nCount1, int nCount2)
		{
			double dPCDifference = CalculatePoissonCorrectedCount(nCount1) - CalculatePoissonCorrectedCount(nCount2);

			return dPCDifference;
		}
	
		public double CalculatePoissonCorrectedDifferencePercentile(int nCount1, int nCount2, double percentile)
		{
			double dPCDifference = -1;

			// if either count is zero, use the counts instead since it is faster
			if (nCount1 == 0 || nCount2 == 0)
			{
				// A count of 0 gives a corrected count of 0 at every percentile, so each side can
				// be taken separately.
				dPCDifference = CalculatePoissonCorrectedCountPercentile(nCount1, percentile) - CalculatePoissonCorrectedCountPercentile(nCount2, percentile);
			}
			else
			{
				double dSum = 0, dStart = 0;
				double[] p = GetDifferenceHistogram(nCount1, nCount2, ref dSum, ref dStart);
				double dThre = dSum * percentile / 100;

				int index = GetPercentileIndex(p, dThre);
				// Bin index plus the offset gives the signed difference.
				dPCDifference = index + dStart;
			}

			return dPCDifference;
		}

		#region Private functions

		/// <summary>
		/// returns the pseudo-PMF stored in an array given nCount
		/// </summary>
		private double[] GetHistogram(int nCount, ref double dSum)
		{
			double[] p = null;

			// the sparse sampling problem occurs when nCount is too close to the total number of chambers
			// in this case, elements with nonzero probabilities are too sparsely distributed
			// we always cap nCount at 95% of the total number of chambers
			nCount = Math.Min(nCount, (int)(m_nTotalNumChamber * 0.95 + 0.5));

			// search the stored histograms
			if (m_Histograms != null)
			{
				for (int i = 0; i < m_Histograms.Count; i++)
				{
					ProbabilityHistogram tmp = m_Histograms[i];
					// The loop does not stop on a match; if duplicates existed, the last one would
					// win.
					if (tmp != null && tmp.nCount == nCount)
					{
						p = tmp.p;
						dSum = tmp.dSum;
					}
				}
			}

			// if the histogram doesn't exist, generate it now
			if (p == null)
			{
				// sum of the probabilities
				dSum = 0;

				// create a histogram to hold estimated probabilities
				p = new double[nProbabilityHistSize];

				// calculate the collision probability based on a valid assay count
				double dCollProb = (double)nCount / (double)m_nTotalNumChamber;

				// find the smallest k such that Λ = λ–1log(1–c) ≤ k
				double dLambda = -m_nTotalNumChamber * Math.Log(1 - dCollProb);

				// this is the mode of the distribution
				int nModeLoc = (int)dLambda;

				// this is the upper limit for the histogram
				nModeLoc = Math.Min(nModeLoc, nProbabilityHistSize - 1);

				// we use a smaller threshold factor for elements right next to the mode
				double dThre = EstimationProb(nModeLoc, nCount) * dProbabilityThre;

				// initialize the probabilities
				for (int i = 0; i < nProbabilityHistSize; i++)
				{
					p[i] = 0;
				}

				// generate the interval below the mode
				for (int i = nModeLoc; i >= 0; i--)
				{
					p[i] = EstimationProb(i, nCount);
					dSum = dSum + p[i];

					// stop generating the distribution if it is too close to zero
					if (p[i] < dThre)
					{
						// The value below the threshold has already been added, so each tail keeps
						// one value under the cutoff.
						break;
					}						
				}

				// generate the interval above the mode
				for (int i = nModeLoc + 1; i < nProbabilityHistSize; i++)
				{
					p[i] = EstimationProb(i, nCount);
					dSum = dSum + p[i];

					// stop generating the distribution if it is too close to zero
					if (p[i] < dThre)
					{
						break;
					}		
				}

				// create and store the histogram
				ProbabilityHistogram tmp = new ProbabilityHistogram();
				tmp.nCount = nCount;
				tmp.dSum = dSum;
				tmp.p = p;

				if (m_Histograms == null)
				{
					m_Histograms = new List<ProbabilityHistogram>();
				}

				m_Histograms.Add(tmp);
			}

			return p;
		}	
	
		/// <summary>
		/// returns the pseudo-PMF stored in an array given nCount1 and nCount2
		/// </summary>
		private double[] GetRatioHistogram(int nCount1, int nCount2, ref double dSum, ref double dStart, ref double dInc)
		{
			double[] p = null;

			if (nCount1 == 0 || nCount2 == 0)
			{
				return null;
			}

			// the sparse sampling problem occurs when nCount is too close to total number of chambers
			// in this case, elements with nonzero probabilities are too sparsely distributed
			// we always cap nCount at 95% of total number of chambers
			nCount1 = Math.Min(nCount1, (int)(m_nTotalNumChamber * 0.95 + 0.5));
			nCount2 = Math.Min(nCount2, (int)(m_nTotalNumChamber * 0.95 + 0.5));

			// search the stored histograms
			if (m_RatioHistograms != null)
			{
				for (int i = 0; i < m_RatioHistograms.Count; i++)
				{
					RatioProbabilityHistogram tmp = m_RatioHistograms[i];
					if (tmp != null && tmp.nCount1 == nCount1 && tmp.nCount2 == nCount2)
					{
						p = tmp.p;
						dSum = tmp.dSum;
						dStart = tmp.dStart;
						dInc = tmp.dInc;
					}
				}
			}

			// this ratio histogram has not been generated before
			// need to generate now
			if (p == null)  
			{
				// generate the two estimated PMF for nCount1 and nCount2
				double dSum1 = 0;
				double []p1 = GetHistogram(nCount1, ref dSum1);

				int nL1 = 0, nU1 = 0;
				double dLP1 = 0, dUP1 = 0;

				// find the 99.9% confidence intervals
				Get99p9pLocations(p1, dSum1, ref nL1, ref dLP1, ref nU1, ref dUP1);

				double dSum2 = 0;
				double []p2 = GetHistogram(nCount2, ref dSum2);

				int nL2 = 0, nU2 = 0;
				double dLP2 = 0, dUP2 = 0;

				// find the 99.9% confidence intervals
				Get99p9pLocations(p2, dSum2, ref nL2, ref dLP2, ref nU2, ref dUP2);

				// create a ratio histogram to hold estimated probabilities
				p = new double[nRatioProbabilityHistSize];
				for (int i = 0; i < nRatioProbabilityHistSize; i++)
				{
					p[i] = 0;
				}

				// The lowest ratio pairs the low end of count 1 with the high end of count 2.
				dStart = (double)nL1 / (double)nU2;

				double dEnd = 0;
				if (nL2 > 0)
				{
					dEnd = (double)nU1 / (double)nL2;
				}
				else
				{
					// When count 2's interval reaches 0, the upper end is set to 100 times the
					// ratio of the point estimates.
					if (nCount1 > 0 && nCount2 > 0)
					{
						double rPCC = (double)CalculatePoissonCorrectedCount(nCount1) / (double)CalculatePoissonCorrectedCount(nCount2);
						dEnd = (double)nLargestMultipleRatio * rPCC;
					}
				}

				// The range from dStart to dEnd is split into 2000 bins.
				dInc = (dEnd - dStart) / nRatioProbabilityHistSize;

				// fill the histogram
				for (int i1 = nL1; i1 <= nU1; i1++)
				{
					for (int i2 = nL2; i2 <= nU2; i2++)
					{
						double dRat = dEnd;
						// A denominator of 0 is placed at dEnd instead of dividing.
						if (i2 > 0)
						{
							dRat = (double)i1 / (double)i2;
						}

						int index = (int)((dRat - dStart) / dInc + 0.5);
						if (index >= nRatioProbabilityHistSize)
						{
							// in case things go wrong, place the outlier in the last bin
							index = nRatioProbabilityHistSize - 1;
						}
						p[index] += p1[i1] * p2[i2];
					}
				}

				// the histogram doesn't quite sum to 1 here
				// but since we only calculate CDF later, this does not change anything
				// no need for normalization

				// calculate the total probability after binning
				dSum = 0;
				for (int i = 0; i < nRatioProbabilityHistSize; i++)
				{
					dSum = dSum + p[i];
				}

				// create and store the histogram
				RatioProbabilityHistogram tmp = new RatioProbabilityHistogram();
				tmp.nCount1 = nCount1;
				tmp.nCount2 = nCount2;
				tmp.p = p;
				tmp.dSum = dSum;
				tmp.dStart = dStart;
				tmp.dInc = dInc;

				if (m_RatioHistograms == null)
				{
					m_RatioHistograms = new List<RatioProbabilityHistogram>();
				}

				m_RatioHistograms.Add(tmp);
			}

			return p;
		}	

		/// <summary>
		/// calculate the PMF of the difference between nCount1 and nCount2
		/// </summary>
		private double[] GetDifferenceHistogram(int nCount1, int nCount2, ref double dSum, ref double dStart)
		{
			double[] p = null;

			if (nCount1 == 0 || nCount2 == 0)
			{
				return null;
			}

			// the sparse sampling problem occurs when nCount is too close to total number of chambers
			// in this case, elements with nonzero probabilities are too sparsely distributed
			nCount1 = Math.Min(nCount1, m_nTotalNumChamber - 1);
			nCount2 = Math.Min(nCount2, m_nTotalNumChamber - 1);

			// search the stored histograms
			if (m_DiffHistograms != null)
			{
				for (int i = 0; i < m_DiffHistograms.Count; i++)
				{
					DifferenceProbabilityHistogram tmp = m_DiffHistograms[i];
					if (tmp != null && tmp.nCount1 == nCount1 && tmp.nCount2 == nCount2)
					{
						p = tmp.p;
						dSum = tmp.dSum;
						dStart = tmp.dStart;
					}
				}
			}

			// this difference histogram has not been generated before
			// need to generate now
			if (p == null)  
			{
				// generate the two estimated PMF for nCount1 and nCount2
				double dSum1 = 0;
				double []p1 = GetHistogram(nCount1, ref dSum1);

				int nL1 = 0, nU1 = 0;
				double dLP1 = 0, dUP1 = 0;

				// find the 99.9% confidence intervals
				Get99p9pLocations(p1, dSum1, ref nL1, ref dLP1, ref nU1, ref dUP1);

				double dSum2 = 0;
				double []p2 = GetHistogram(nCount2, ref dSum2);

				int nL2 = 0, nU2 = 0;
				double dLP2 = 0, dUP2 = 0;

				// find the 99.9% confidence intervals
				Get99p9pLocations(p2, dSum2, ref nL2, ref dLP2, ref nU2, ref dUP2);

				// allocate an array to hold estimated probabilities
				dStart = nL1 - nU2;
				double dEnd = nU1 - nL2;
				// One bin for each integer difference from nL1-nU2 to nU1-nL2 inclusive.
				int nSize = (int)(dEnd - dStart + 1);
				p = new double[nSize];
				
				for (int i = 0; i < nSize; i++)
				{
					p[i] = 0;
				}

				// fill the estimated probabilities
				for (int i1 = nL1; i1 <= nU1; i1++)
				{
					for (int i2 = nL2; i2 <= nU2; i2++)
					{
						int d = i1 - i2;
						int index = (int)(d - dStart);

						p[index] += p1[i1] * p2[i2];
					}
				}

				// the histogram doesn't quite sum to 1 here
				// but since we only calculate CDF later, this does not change anything
				// no need for normalization

				// calculate the total probability after binning
				dSum = 0;
				for (int i = 0; i < nSize; i++)
				{
					dSum = dSum + p[i];
				}

				// create and store the histogram
				DifferenceProbabilityHistogram tmp = new DifferenceProbabilityHistogram();
				tmp.nCount1 = nCount1;
				tmp.nCount2 = nCount2;
				tmp.p = p;
				tmp.dSum = dSum;
				tmp.dStart = dStart;

				if (m_DiffHistograms == null)
				{
					m_DiffHistograms = new List<DifferenceProbabilityHistogram>();
				}

				m_DiffHistograms.Add(tmp);
			}

			return p;
		}
	
		/// <summary>
		/// returns the index at which the cutoff is obtained
		/// </summary>
		private int GetPercentileIndex(double[] p, double dThre)
		{
			double dProbsum = 0;
			for (int i = 0; i < p.Length; i++)
			{
				dProbsum += p[i];
				if (dProbsum > dThre)
				{
					// e.g. for p = {0.2,0.5,0.3} and dThre 0.6, the sum first passes the threshold
					// at i=1, so this returns 0.
					return Math.Max(0, i-1);
				}
			}
			return -1;
		}

		/// <summary>
		/// compute the mean of the PMF
		/// </summary>
		private double GetMeanOfHistogram(double[] p)
		{
			double sum = 0.0;
			double d = 0.0;
			for (int i = 0 ; i < p.Length ; i++)
			{
				sum += i * p[i];
				d += p[i];
			}

			if (d > 0)
			{
				return sum / d;
			}
			// An all-zero histogram returns -1.
			return -1;
		}

		/// <summary>
		/// find the locations for 99.9% intervals given the PMF and sum
		/// </summary>
		private void Get99p9pLocations(double[] p, double dSum, ref int nL, ref double dLP, ref int nU, ref double dUP)
		{
			double dBottomThre = dSum * 0.0005;
			double dTopThre = dSum * 0.9995;
			dUP = 0;
			dLP = 0;

			double probSum = 0;
			// Scans nProbabilityHistSize entries, so p must be at least that long.
			for (int i = 0; i < nProbabilityHistSize; i++)
			{
				probSum += p[i];
				if (probSum < dBottomThre)
				{
					// If the very first value already passes 0.05%, nL keeps the value the caller
					// passed in, which is 0 at every call here.
					dLP = probSum;
					nL = i;
				}
				else if (probSum > dTopThre)
				{
					nU = i;
					dUP = dSum - probSum + p[i];
					break;
				}
			}
		}
	
		/// <summary>
		/// estimate the probability of a λ given actual number of nonempty chambers
		/// </summary>
		private double EstimationProb(int k, int nHits)
		{
			// Expected fill fraction for a true count k, compared against the observed fraction c
			// using a normal approximation with binomial spread sqrt(c(1-c)/N).
			double dLambda = 1 - Math.Exp(-k / (double)m_nTotalNumChamber);
			double c = (double)nHits /(double)m_nTotalNumChamber;
			// This spread is 0 when c is 0 or 1, so callers avoid 0 hits and cap the hits below
			// the chamber count.
			double delta = Math.Sqrt(c * (1.0 - c) / m_nTotalNumChamber);
			double prob = Math.Exp(-(dLambda - c) * (dLambda - c) / (2 * delta * delta));
			// The (1 - fill) factor weights each k.
			prob *= (1.0 - dLambda);
			return prob;
		}

		/// <summary>
		/// calculate the poisson pmf given λ and k
		/// 
		/// here we use the stirling's formula to approximate the log of k! separately 
		/// if k is a big number
		/// </summary>
		private double PoissonProb(double dLambda, int k)
		{
			double dLogfact = 0;

			if (k >= 2)
			{
				// stirling's formula is used to calculate log(k!) only for k>=2
				// k>=2 is only for robustness
				// k is not used to index probability histograms in poisson correction
				double v1 = k * Math.Log(k) - k;
				// Correction term for log(k!): ln(k(1+4k(1+2k)))/6 plus ln(pi)/2, added to k ln k
				// - k.
				double v2 = Math.Log(k * (1 + 4 * k * (1 + 2 * k))) / 6;
				double v3 = Math.Log(Math.PI) / 2;
				dLogfact = v1 + v2 + v3;
			}

			return Math.Exp(-dLambda + k*Math.Log(dLambda) - dLogfact);
		}

		#endregion
	}
}
