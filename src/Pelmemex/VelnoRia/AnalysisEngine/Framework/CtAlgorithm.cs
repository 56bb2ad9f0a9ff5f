/*
 * Computes a crossing cycle value, dCt, for one curve of doubles, using settings held in static
 * fields that InitPars fills from a parameter list. CtValue can subtract a least-squares line
 * fitted over the baseline window, and can subtract the mean of the DeltaRN window with negatives
 * clamped to zero. It then derives a threshold from statistics of the baseline window and scans
 * for the first point at or above it. Every caller shares the static settings, so InitPars must
 * run before CtValue for them to apply, and any step's error code is returned at once.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public class CtAlgorithm
    {
        /// <summary>
        /// These settings are shared by every method here and keep these defaults until InitPars
        /// overwrites them. The windows are inclusive index ranges, so 3 to 15 covers 13 points.
        /// </summary>
        public static bool m_bDeltaRN = false;
        public static bool m_bRemoveTrend = false;
        public static bool m_bPreprocessBadWells = false;
        public static bool m_bRemoveBadCurves = false;
        public static bool m_bChipAveCorrection = false;

        public static int m_iDeltaRNBegin = 3;
        public static int m_iDeltaRNEnd = 15;
        public static int m_iBaselineBegin = 3;
        public static int m_iBaselineEnd = 15;
        public static double m_dBaselineMultiple = 1.0;
        public static double m_dSDMultiple = 5.0;
        public static double m_dThresholdOffset = 0.0;

        /// <summary>
        /// Each value is the 1-based position of that setting in the list InitPars reads, so
        /// ThresholdOffset, the last one, also gives the minimum list length of 12.
        /// </summary>
        public enum MC
        {
            DeltaRN = 1
            ,RemoveTrend = 2
            ,PreprocessBadWells = 3
            ,RemoveBadCurves = 4
            ,ChipAveCorrection = 5
            ,DeltaRNBegin = 6
            ,DeltaRNEnd = 7
            ,BaselineBegin = 8
            ,BaselineEnd = 9
            ,BaselineMultiple = 10
            ,SDMultiple = 11
            ,ThresholdOffset = 12
        }

        public static eAnalysisERROR InitPars(ArrayList alPars)
        {
            // A list shorter than 12 items leaves every field unchanged, and items past the
            // twelfth are ignored.
            if (alPars.Count < (int)MC.ThresholdOffset)
            {
                return eAnalysisERROR.ALG_WRONG_PARS;
            }
            // Items 0 to 8 must be boxed ints and items 9 to 11 boxed doubles. Unboxing any other
            // type throws InvalidCastException, and fields assigned before the failing item keep
            // their new values.
            m_bDeltaRN = ((int)alPars[0] != 0);
            m_bRemoveTrend = ((int)alPars[1] != 0);
            m_bPreprocessBadWells = ((int)alPars[2] != 0);
            m_bRemoveBadCurves = ((int)alPars[3] != 0);
            m_bChipAveCorrection = ((int)alPars[4] != 0);
            m_iDeltaRNBegin = (int)alPars[5];
            m_iDeltaRNEnd = (int)alPars[6];
            m_iBaselineBegin = (int)alPars[7];
            m_iBaselineEnd = (int)alPars[8];
            m_dBaselineMultiple = (double)alPars[9];
            m_dSDMultiple = (double)alPars[10];
            m_dThresholdOffset = (double)alPars[11];

            return eAnalysisERROR.SUCCESS;
        }

        /// <summary>
        /// dCt stays 0.0 when no crossing is found, including when the point at m_iBaselineEnd
        /// already meets the threshold. pData must be longer than m_iBaselineEnd and than the end
        /// of each enabled window.
        /// </summary>
        public static eAnalysisERROR CtValue(double[] pData, ref double[] pOutput, ref double dCt)
        {
            eAnalysisERROR result = eAnalysisERROR.SUCCESS;
            double[] data1 = null;
            double[] data2 = null;
            double[] data3 = pData;
            dCt = 0.0;
            // data3 always points at the latest stage, so each enabled step feeds the next. With
            // both steps off, pOutput becomes pData itself.
            if (m_bRemoveTrend)
            {
                result = BaselineRemoval(pData, ref data1);
                if (result != eAnalysisERROR.SUCCESS)
                {
                    return result;
                }
                data3 = data1;
            }

            if (m_bDeltaRN)
            {
                result = DeltatRN(data3, ref data2);
                if (result != eAnalysisERROR.SUCCESS)
                {
                    return result;
                }
                data3 = data2;
            }

            double dThreshold = 0.0;
            result = Threshold(data3, ref dThreshold);
            if (result != eAnalysisERROR.SUCCESS)
            {
                return result;
            }
            pOutput = data3;
            // The scan starts at the end of the baseline window, so the crossing is looked for
            // only after the points the threshold was computed from.
            long index = m_iBaselineEnd;
            long length = data3.Length;
            if (!(data3[index] >= dThreshold))
            {
                while (index < length && data3[index] < dThreshold) index++;
                if(index < length)
                {
                    // This interpolates linearly between the last point below the threshold and
                    // the first at or above it. For example, threshold 1.0, data3[19] = 0.6 and
                    // data3[20] = 1.4 give 19 + 0.4 / 0.8 = 19.5.
                    double dy1 = data3[index];
                    double dy2 = data3[index-1];
                    // A near-flat step would divide by almost zero, so the crossing is placed
                    // midway between the two points.
                    if (Math.Abs(dy1 - dy2) < 1e-06)
                    {
                        dCt = (double)index - 0.5;
                    }
                    else
                    {
                        dCt = (double)(index - 1) + (dThreshold - dy2) / (dy1 - dy2);
                    }
                }
            }
            return eAnalysisERROR.SUCCESS;
        }

        /// <summary>
        /// Fits a line to the (index, value) pairs of the baseline window and subtracts it from
        /// every point from m_iBaselineBegin on, setting earlier points to zero. A non-null pOutput
        /// is written into, so it must be at least as long as pData.
        /// </summary>
        public static eAnalysisERROR BaselineRemoval(double[] pData, ref double[] pOutput)
        {
            if (pOutput == null)
            {
                pOutput = new double[pData.Length];
            }
            double[] x = new double[m_iBaselineEnd - m_iBaselineBegin + 1];
            double[] y = new double[m_iBaselineEnd - m_iBaselineBegin + 1];
            for (int ic = m_iBaselineBegin; ic <= m_iBaselineEnd; ic++)
            {
                x[ic - m_iBaselineBegin] = ic;
                y[ic - m_iBaselineBegin] = pData[ic];
            }
            double[] pPara = null;
            eAnalysisERROR result = AlgHelper.LeastSquareFitLine(x, y, ref pPara);
            if (result != eAnalysisERROR.SUCCESS)
            {
                return result;
            }
            for (int ic = 0; ic < m_iBaselineBegin; ic++)
            {
                pOutput[ic] = 0.0; 
            }
            for (int ic = m_iBaselineBegin; ic < pData.Length; ic++)
            {
                pOutput[ic] = pData[ic] - pPara[0] - pPara[1] * ic;
            }
            return eAnalysisERROR.SUCCESS;
        }

        public static eAnalysisERROR Threshold(double[] pData, ref double dTreshold)
        {
            double dMedian = 0.0;
            double dMean = 0.0;
            double dSD = 0.0;
            double dLow = 0.0;
            double dHigh = 0.0;
            dTreshold = 0.0;

            // The statistics come from whichever stage CtValue passes in, so the threshold is on
            // the same scale as the curve being scanned.
            double[] x = new double[m_iBaselineEnd - m_iBaselineBegin + 1];
            for (int ic = m_iBaselineBegin; ic <= m_iBaselineEnd; ic++)
            {
                x[ic - m_iBaselineBegin] = pData[ic];
            }
            eAnalysisERROR result = AlgHelper.BasicStatistics(x, ref dMedian, ref dMean, ref dSD, ref dLow, ref dHigh);
            if (result != eAnalysisERROR.SUCCESS)
            {
                return result;
            }
            // m_dBaselineMultiple scales the baseline's mean and m_dSDMultiple its standard
            // deviation. Example with defaults: mean 0.1, SD 0.2 gives 0.1 + 1.0 = 1.1.
            dTreshold = m_dBaselineMultiple * dMean + dSD * m_dSDMultiple + m_dThresholdOffset;
            return eAnalysisERROR.SUCCESS;
        }

        /// <summary>
        /// Subtracts the mean of the DeltaRN window from each point and clamps anything at or below
        /// it to 0.0. For example, a window mean of 2.0 maps 3.5 to 1.5 and 1.8 to 0.0.
        /// </summary>
        public static eAnalysisERROR DeltatRN(double[] pData, ref double[] pOutput)
        {
            if (pOutput == null)
            {
                pOutput = new double[pData.Length];
            }
            // An inverted window yields an unchanged copy but still returns an error, which makes
            // CtValue stop.
            if (m_iDeltaRNEnd < m_iDeltaRNBegin)
            {
                for (int ic = 0; ic < pData.Length; ic++)
                {
                    pOutput[ic] = pData[ic];
                }
                return eAnalysisERROR.WHL_DeltaRn_InputParms;
            }
            double daddend = 0.0;
            for (int ic = m_iDeltaRNBegin; ic <= m_iDeltaRNEnd; ic++)
            {
                daddend += pData[ic];
            }
            daddend = daddend / (m_iDeltaRNEnd - m_iDeltaRNBegin + 1);
            for (int ic = 0; ic < pData.Length; ic++)
            {
                if (pData[ic] > daddend)
                {
                    pOutput[ic] = pData[ic] - daddend;
                }
                else
                {
                    pOutput[ic] = 0.0;
                }
            }
            return eAnalysisERROR.SUCCESS;
        }
    }
}
