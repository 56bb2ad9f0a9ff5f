/*
 * Computes summary statistics of a sample and an ordinary least-squares line fit, returning
 * results through ref parameters and reporting empty or mismatched input with an error code.
 */
using System;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	public class AlgHelper
	{
		public static ErrorHandle.eAnalysisERROR BasicStatistics(double[] vInput,ref double dMedian,ref double dAve,ref double dStd, ref double dLow, ref double dHigh)
		{
			int iCount = vInput.Length;
			dMedian = 0;
			dAve = 0;
			dStd = 0;
			if (iCount == 0) return ErrorHandle.eAnalysisERROR.ERROR_ALG_INPUT_ERROR;
			// A single value is its own median and mean; std stays 0 and dLow/dHigh are left as
			// passed in.
			if (iCount == 1)
			{
				dMedian = vInput[0];
				dAve = vInput[0];
				return ErrorHandle.eAnalysisERROR.ERROR_NO_ERROR;
			}

			double[] values = new double[iCount];
			dLow = vInput[0];
			dHigh = vInput[0];
			for (int i = 0; i < iCount; i++)
			{
				values[i] = vInput[i];
				if (vInput[i] > dHigh) dHigh = vInput[i];
				if (vInput[i] < dLow) dLow = vInput[i];
			}

			Array.Sort(values);

			// Even counts average the two middle sorted values, e.g. {1,3,5,7} gives (3+5)/2 = 4.
			if (iCount % 2 == 0)
			{
				dMedian = (values[iCount / 2 - 1] + values[iCount /2]) / 2.0;
			}
			else
			{
				dMedian = values[iCount / 2];
			}

			int nStart = 0,nEnd = iCount;
			double dLeft = 0;
			double dStdSum = 0;
			for(int i = nStart ; i < nEnd ; i++)
			{
				dLeft += values[i];
				dStdSum += values[i]*values[i];
			}
			dAve = dLeft/(nEnd - nStart);


			dStd = 0;
			if (nEnd - nStart - 1 > 0)
			{
				// Sum of squares minus n times the mean squared; dividing by n-1 gives the sample
				// standard deviation.
				double dInternal = dStdSum - dLeft*dAve;
				dStd = Math.Sqrt((dInternal) / (nEnd - nStart - 1));

			}

			return ErrorHandle.eAnalysisERROR.ERROR_NO_ERROR;
		}


		public static ErrorHandle.eAnalysisERROR LeastSquareFitLine(double[] px,double[] py,ref double[] pRet)
		{
			int count = px.Length;
			if ((count==0) || (py.Length==0) || (count!=py.Length)) return ErrorHandle.eAnalysisERROR.ERROR_ALG_INPUT_ERROR;
			// A caller-supplied array needs at least four elements.
			if (pRet == null) pRet = new double[4];
			pRet[0] = py[0];//0 is A
			pRet[1] = 0;//1 is B
			pRet[2] = 0;//2 is stdY
			pRet[3] = 0;//3 is visYBase
			if (px.Length == 1) return ErrorHandle.eAnalysisERROR.ERROR_NO_ERROR;

			double sx=0,sy=0,l1=0,sxy=0,syy=0,b=0,a=0;

			for (int i = 0 ; i < count ; i++)
			{
				sx += px[i];
				sy += py[i];
				l1 += px[i]*px[i];
				sxy += px[i]*py[i];
				syy += py[i]*py[i];
			}
			// Slope is (Σxy − ΣxΣy/n) / (Σx² − (Σx)²/n); the intercept then follows from the sums.
			pRet[1] = b = (sxy-sx*sy/count)/(l1-sx*sx/count);
			pRet[0] = a = (sy-b*sx)/count;

			// Expanded form of the summed squared residuals Σ(y − a − bx)², divided by n−1.
			pRet[2] = Math.Sqrt((syy+count*a*a+b*b*l1-2*a*sy-2*b*sxy+2*a*b*sx)/(count-1));
			return ErrorHandle.eAnalysisERROR.ERROR_NO_ERROR;
		}

		
	}
}
