/*
 * Scores how closely the rise in a sampled curve matches bell-shaped templates, returning 0 to 1.
 * GetQualityMetric takes first differences and finds the steepest positive step. It bounds the
 * rise around that step, builds a symmetric Gaussian and a two-sided Gaussian peaked at it, and
 * correlates each against the differences. An optional Corner value, set beforehand, widens the
 * range of trial start points.
 */
using System;
namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
	/// <summary> Summary description for CtCurveQualityMetric.</summary>
	public class CtCurveQualityMetric
	{
		/// <summary>
		/// Stays -1 until Corner is set, and is used only when it falls between 1 and the
		/// steepest-step index.
		/// </summary>
		protected int corner;
		int N;

		public CtCurveQualityMetric()
		{
			N = 0;
			corner = - 1;
		}

		public int Corner
		{
			set
			{
				corner = value;
			}
		}

		public double GetQualityMetric(double[] data)
		{
			double metric = 0;

			N = data.Length;

			//First derivative-like
			double maxDif = 0.0;
			// Stays -1 when no difference is positive (flat or falling data), so the method
			// returns 0.
			int ind = - 1;
			int i;
			double[] dif = new double[N - 1];
			for (i = 0; i < N - 1; i++)
			{
				dif[i] = data[i + 1] - data[i];
			}

			//Find max dif
			for (i = 0; i < N - 1; i++)
			{
				if (dif[i] > maxDif)
				{
					maxDif = dif[i];
					ind = i;
				}
			}

			//Find amplification range (curve subset)
			if (ind >= 0)
			{
				// End of the rise is the first step at or after the peak that drops to 10% of the
				// largest step, else the last difference.
				int endInd = N - 1;
				for (i = ind; i < N - 1; i++)
				{
					if (dif[i] <= 0.1 * maxDif)
					{
						endInd = i; 
						break;
					}
				}
				// Scans backward for a step at or below 2% of the peak and falls back to index 0.
				int start2 = 0 ;
				for (i = ind; i >= 0; i--)
				{
					if (dif[i] <= 0.02 * maxDif)
					{
						start2 = i;
						break;
					}
				}

				//Fit to Gaussian and half-Gaussian functions

				bool cornerOv = false;
				if (corner >= 1 && corner <= ind)
				{
					cornerOv = true;
				}

				int kStart;
				int kEnd;
				if (cornerOv == true)
				{
					kStart = Math.Min(start2, corner);
					kEnd = Math.Max(start2, corner);
				}
				else
				{
					kStart = start2;
					kEnd = start2;
				}
				for (int startK = kStart; startK <= kEnd; startK++)
				{
					double[] b = new double[N - 1];
					double[] c = new double[N - 1];

					// Approximate components
					double a0 = (endInd + startK) * 0.5;
					double b0 = ind;
					double c0 = ind;
					// Width is a quarter of the span, floored at 3: start 10 and end 20 give a0 15
					// and a1 2.5, raised to 3.
					double a1 = (endInd - startK) * 0.5 * 0.5;
					double b1b = (b0 - startK) * 0.5;
					double c1 = (endInd - c0) * 0.5;
					if (a1 < 3)
						a1 = 3;
					if (b1b < 3)
						b1b = 3;
					if (c1 < 3)
						c1 = 3;

					//from component function
					double Sb = 0;
					double Sb2 = 0;
					double Sc = 0;
					double Sc2 = 0;
					double Sy = 0;
					double Sy2 = 0;
					double Sbi = 0;
					double Sci = 0;

					int upperLimiter = N - 1;
					// With N 40, a0 15 and a1 3, 22.5 < 35, so only the first 36 differences are
					// correlated.
					if ((N - 5) > (a0 + 2.5 * a1))
					{
						upperLimiter = N - 5 + 1;
					}
					for (i = 0; i < upperLimiter; i++)
					{
						b[i] = Math.Exp(- (i - a0) * (i - a0) / a1 / a1);
						if (i <= ind)
							c[i] = Math.Exp(- (i - b0) * (i - b0) / b1b / b1b);
						else
							c[i] = Math.Exp(- (i - c0) * (i - c0) / c1 / c1);

						Sb += b[i];
						Sb2 += b[i] * b[i];
						Sc += c[i];
						Sc2 += c[i] * c[i];
						Sy += dif[i];
						Sy2 += dif[i] * dif[i];
						Sbi += b[i] * dif[i];
						Sci += c[i] * dif[i];
					}

					double Mb = Sb / upperLimiter;
					double Mc = Sc / upperLimiter;
					double My = Sy / upperLimiter;
					// Squared Pearson correlation of each template with the differences.
					double thCorr1 = (Sbi - upperLimiter * My * Mb) * (Sbi - upperLimiter * My * Mb) / (Sb2 - upperLimiter * Mb * Mb) / (Sy2 - upperLimiter * My * My);
					double thCorr2 = (Sci - upperLimiter * My * Mc) * (Sci - upperLimiter * My * Mc) / (Sc2 - upperLimiter * Mc * Mc) / (Sy2 - upperLimiter * My * My);
					thCorr1 = Math.Sqrt(thCorr1);
					thCorr2 = Math.Sqrt(thCorr2);
					double thCorr = 0.0;
					// The symmetric fit counts alone only when it beats the two-sided fit.
					if (thCorr1 > thCorr2)
					{
						thCorr = thCorr1;
					}
					else
					{
						thCorr = (thCorr1 + thCorr2) * 0.5;
					}
					if (thCorr > metric)
					{
						metric = thCorr;
					}
				}
			}

			return metric;
		}

	}
}
