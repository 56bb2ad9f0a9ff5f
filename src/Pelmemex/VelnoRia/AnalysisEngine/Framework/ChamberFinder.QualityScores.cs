/*
 * Per-well quality scores for a grid of m_iNumXWells by m_iNumYWells wells are computed here, and
 * each result is written as one C2DDouble grid per color index from 1 up to m_iNumColors - 1, with
 * slot 0 left alone. The single-measure scorers read box or signal data indexed by cycle and
 * color. They turn a value such as a coefficient of variation, a drift from a fitted line or a log
 * slope into a score by a linear ramp between two thresholds taken from pars. The combining
 * scorers read earlier score grids from their input list and merge them by minimum, by a baseline
 * clip or by a weighted sum. Every method shares the instance's well, color and shot counts, takes
 * the ArrayList signature (input, pars, output) and returns eOK.
 */
using System;
using System.Collections;
using System.Windows.Forms;



using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// This is the analysis framework.
    /// It includes all analysis tools and the attributions need.
    /// </summary>
    public partial class ChamberFinder
    {
        #region old version for the quailty score
        /// <summary>
        /// Scores uniformity from the first cycle and color 0 only. For each found well, stderrWell
        /// / ave is ramped: values below pars[0] give 1, values above pars[1] give 0, and values in
        /// between fall linearly. The same score is copied to every color from 1 up. Wells not
        /// found, or with an ave of zero, are skipped and keep whatever the output grid already
        /// held.
        /// </summary>
        public eAnalysisERROR Quality_ChamberUniformityByCV(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int i, j;
            C2D2DBoxData boxData = (C2D2DBoxData)input[0];
            C1D2DDouble Cv_data = (C1D2DDouble)output[0];

            // A negative endIndex means the range runs through the last shot, m_iNumShoots.
            int startIndex = (int)pars[2];
            int endIndex = (int)pars[3];
            if (endIndex < 0)
                endIndex = m_iNumShoots;

            double measure_min = (double)pars[0];
            double measure_max = (double)pars[1];

            ArrayList xx = new ArrayList();
            xx.Add(this.m_iNumXWells);
            xx.Add(this.m_iNumYWells);

            // When the range is tiny or inverted, measure_min is moved just above measure_max so
            // that, for a nonzero measure_min, delta_scale stays finite. For example, both bounds
            // at 0.2 give measure_min 0.2000002 and a scale of 5e6. No value can then lie between
            // the bounds, so the ramp becomes a step at 0.2.
            if ((measure_max - measure_min) < 1E-6 * measure_min)
            {
                measure_min = measure_max + 1E-6 * measure_min;
            }

            // Negative for an ordinary range with min below max, so (fDegradation - measure_max) *
            // delta_scale equals (measure_max - fDegradation) / (measure_max - measure_min). For
            // example, bounds 0.1 and 0.3 with a ratio of 0.2 give 0.5.
            double delta_scale =1/(measure_min-measure_max);

           

            double fDegradation;
            int index = 0;
            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                // Only slots that are still null get a new grid; existing grids are reused as they
                // are, which is why skipped wells keep earlier values.
                if (Cv_data.m_data[i] == null)
                {
                    Cv_data.m_data[i] = new C2DDouble(xx);
                    Cv_data.m_data[i].Init();
                }
            }

            int iColorIndex = 0;
            for (i = 0; i < this.m_iNumXWells; i++)
                for (j = 0; j < this.m_iNumYWells; j++)
                {
                    // index and iColorIndex stay 0, so cycle 0 of color 0 alone feeds the score of
                    // every color.
                    if (!boxData.m_data[index, iColorIndex].m_data[i, j].bwellfound)
                        continue;
                    if (boxData.m_data[index, iColorIndex].m_data[i, j].ave == 0)
                        continue;
                    fDegradation = boxData.m_data[index, iColorIndex].m_data[i, j].stderrWell
                        / boxData.m_data[index, iColorIndex].m_data[i, j].ave;

                    double quality;
                    if (fDegradation > measure_max)
                        quality = 0;
                    else if (fDegradation < measure_min)
                        quality = 1;
                    else
                    {
                        quality = (fDegradation - measure_max) * delta_scale;
                    }

                    //assign the quality score to every color,
                    //the result of this process can be improved by 
                    //using the results of every color
                    for (int k = 1; k < m_iNumColors; k++)
                        Cv_data.m_data[k].m_data[i, j] = quality;

                }

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Scores stability of the background-subtracted signal (ave - aveBg) in color 0 over
        /// cycles startIndex to endIndex - 1. Its coefficient of variation is ramped between
        /// pars[0] (score 1) and pars[1] (score 0) and copied to every color from 1 up. Wells
        /// missing in any cycle of the range, or with a mean below 1e-6, are skipped.
        /// </summary>
        public eAnalysisERROR Quality_ReferenceStabilityByCV(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int startIndex = (int)pars[2];
            int endIndex = (int)pars[3];
            if (endIndex < 0)
                endIndex = m_iNumShoots;

            int i, j;
            C1D2DDouble Cv_data = (C1D2DDouble)output[0];

            ArrayList aBoardData = new ArrayList();
            aBoardData.Add(this.m_iNumXWells);
            aBoardData.Add(this.m_iNumYWells);

            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (Cv_data.m_data[i] == null)
                {
                    Cv_data.m_data[i] = new C2DDouble(aBoardData);
                    Cv_data.m_data[i].Init();
                }
            }

            // A sample standard deviation needs at least two cycles; with fewer, the grids are
            // allocated but no well is scored.
            if (endIndex - startIndex < 2)
                return eAnalysisERROR.eOK;

            double measure_min = (double)pars[0];
            double measure_max = (double)pars[1];

            int k;
            C2D2DBoxData boxData = (C2D2DBoxData)input[0];

            double sumAll = 0;
            double sumAllSqr = 0;
            int cycleNum = 0;
            double tempBox;
            double CV, iave;
            double deltaScale = 1.0 / (measure_min - measure_max);
            double quality = 0;

            for (i = 0; i < m_iNumXWells; i++)
                for (j = 0; j < m_iNumYWells; j++)
                {
                    sumAll = 0;
                    sumAllSqr = 0;
                    cycleNum = 0;
                    for (k = startIndex; k < endIndex; k++)
                    {
                        // The scan stops at the first cycle where the well was not found. The
                        // count check below then drops that well, so only wells found in every
                        // cycle of the range get a score.
                        if (!boxData.m_data[k, 0].m_data[i, j].bwellfound)
                            break;
                        cycleNum++;

                        tempBox = boxData.m_data[k, 0].m_data[i, j].ave - boxData.m_data[k, 0].m_data[i, j].aveBg;
                        sumAll = sumAll + tempBox;
                        sumAllSqr = sumAllSqr + tempBox * tempBox;
                    }

                    if (cycleNum < endIndex - startIndex)
                        continue;

                    iave = sumAll / cycleNum;

                    // Sample standard deviation from running sums, since sumAll * iave equals n
                    // times the squared mean. For example, 100, 110 and 90 give sums 300 and
                    // 30200, mean 100, sqrt(200 / 2) = 10 and a CV of 0.1. With bounds 0.05 and
                    // 0.2 that scores (0.1 - 0.2) / (0.05 - 0.2), about 0.67.
                    CV = Math.Sqrt((sumAllSqr - sumAll * iave) / (cycleNum - 1));

                    // Zero, negative and near-zero means are dropped before the spread is divided
                    // by the mean.
                    if (iave < 0.000001)
                        continue;

                    CV = CV / iave;

                    if (CV > measure_max)
                        quality = 0;
                    else if (CV < measure_min)
                        quality = 1;
                    else
                    {
                        quality = (CV - measure_max) * deltaScale;
                    }

                    //assign the quality score to every color,
                    //the result of this process can be improved by 
                    //using the results of every color
                    for (k = 1; k < m_iNumColors; k++)
                        Cv_data.m_data[k].m_data[i, j] = quality;

                } //j loop

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Scores how steady a well's position is. For each well found in every cycle of the range,
        /// its welly and wellx series go to MaxDeviationFromFitting. The larger of the two returned
        /// deviations is ramped to a score and copied to every color from 1 up.
        /// </summary>
        public eAnalysisERROR Quality_ChamberLocationConsistency(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int startIndex = (int)pars[2];
            int endIndex = (int)pars[3];
            if (endIndex < 0)
                endIndex = m_iNumShoots;


            int i, j;
            C1D2DDouble Cv_data = (C1D2DDouble)output[0];

            // Here measure_max holds pars[0] and measure_min holds pars[1]. So measure_min is the
            // upper cutoff (score 0 above it) and measure_max the lower one (score 1 below it).
            // For example, pars 0.5 and 2.5 with a deviation of 1.0 give (1.0 - 2.5) / (0.5 - 2.5)
            // = 0.75.
            double measure_max = (double)pars[0];
            double measure_min = (double)pars[1];

            int k;
            C2D2DBoxData boxData = (C2D2DBoxData)input[0];

            // The buffers are sized to the cycle range, filled from index 0 and reused for every
            // well.
            double[] tempY = new double[endIndex - startIndex];
            double[] tempX = new double[endIndex - startIndex];


            ArrayList xx = new ArrayList();
            xx.Add(this.m_iNumXWells);
            xx.Add(this.m_iNumYWells);
            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (Cv_data.m_data[i] == null)
                {
                    Cv_data.m_data[i] = new C2DDouble(xx);
                    Cv_data.m_data[i].Init();
                }
            }

            double delta_scale = 1.0 / (measure_max - measure_min);
            double fitXError = 0.0;
            double fitYError = 0.0;
            double maxOffsetGrade = 0, quality = 0;
            int cycleNum = 0;

            for (i = 0; i < m_iNumXWells; i++)
                for (j = 0; j < m_iNumYWells; j++)
                {
                    //init
                    cycleNum = 0;
                    for (k = startIndex; k < endIndex; k++)
                    {
                        if (!boxData.m_data[k, 0].m_data[i, j].bwellfound)
                            break;
                        tempY[k - startIndex] = boxData.m_data[k, 0].m_data[i, j].welly;
                        tempX[k - startIndex] = boxData.m_data[k, 0].m_data[i, j].wellx;
                        cycleNum++;
                    }

                    if (cycleNum < endIndex - startIndex)
                        continue;

                    // The buffers are passed with the original startIndex and endIndex, and the
                    // results come back through fitYError and fitXError by ref.
                    m_chiprunWrapper.MaxDeviationFromFitting(tempY, startIndex, endIndex, ref fitYError);
                    m_chiprunWrapper.MaxDeviationFromFitting(tempX, startIndex, endIndex, ref fitXError);

                    // The worse of the two axes decides the score.
                    maxOffsetGrade = fitYError;
                    if (fitXError > maxOffsetGrade)
                        maxOffsetGrade = fitXError;

                    if (maxOffsetGrade > measure_min)
                        quality = 0;
                    else if (maxOffsetGrade < measure_max)
                        quality = 1;
                    else
                    {
                        quality = (maxOffsetGrade - measure_min) * delta_scale;
                    }

                    //assign the quality score to every color,
                    //the result of this process can be improved by 
                    //using the results of every color
                    for (k = 1; k < m_iNumColors; k++)
                        Cv_data.m_data[k].m_data[i, j] = quality;
                } //j loop

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Scores amplification from the steepest sustained rise of log10 of the signal across the
        /// cycle range. Central-difference slopes are averaged over windows of extendLen cycles.
        /// Unlike the per-well scorers above, each color is scored from its own data rather than by
        /// copying one value.
        /// </summary>
        public eAnalysisERROR Quality_AmplificationBySlope(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int startIndex = (int)pars[2];
            int endIndex = (int)pars[3];
            if (endIndex < 0)
                endIndex = m_iNumShoots;

            // pars[4] is optional and defaults to 3; a window length below 2 is raised to 2.
            int extendLen = 3;
            if (pars.Count > 4)
                extendLen = (int)pars[4];
            if (extendLen < 2)
                extendLen = 2;

            int i, j, k;
            C1D2DDouble amplificationQ_data = (C1D2DDouble)output[0];

            double measure_min = (double)pars[0];
            double measure_max = (double)pars[1];

            int m;
            C2D2DDouble amplify_data = (C2D2DDouble)input[0];

            // Both buffers have one slot beyond the range and are shared across all colors and
            // wells.
            double[] tempB = new double[endIndex - startIndex + 1];
            double[] deltaBTemp = new double[endIndex - startIndex + 1];


            ArrayList xx = new ArrayList();
            xx.Add(this.m_iNumXWells);
            xx.Add(this.m_iNumYWells);
            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (amplificationQ_data.m_data[i] == null)
                {
                    amplificationQ_data.m_data[i] = new C2DDouble(xx);
                    amplificationQ_data.m_data[i].Init();
                }
            }

            double tempData;
            // The names are swapped relative to pars: log_min is log10(pars[1]) and marks score 0,
            // while log_max is log10(pars[0]) and marks score 1. So here a higher slope scores
            // better, and both pars must be positive for Log10 to give finite values.
            double log_min = Math.Log10(measure_max);
            double log_max = Math.Log10(measure_min);

            double delta_scale = 1.0 / (log_max - log_min);

            for (int icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        m = icolor;
                        // Fewer than two cycles leaves this well's score untouched.
                        if (endIndex - startIndex < 2)
                            continue;

                        for (k = startIndex; k < endIndex; k++)
                        {
                            tempData = amplify_data.m_data[k, m].m_data[i, j];
                            // Clamping at 1e-6 keeps Log10 finite for zero or negative signal, so
                            // the log is floored at -6.
                            if (tempData <= 1E-6)
                                tempData = 1E-6;
                            tempB[k - startIndex] = Math.Log10(tempData);
                        }

                        ////Get the max slope of the first derivative
                        double deltaMax = 0;
                        for (k = 1; k < endIndex - startIndex; k++)
                        {
                            // Central difference in log10 units per cycle; for example, logs 1.0,
                            // 1.2 and 1.6 around k give (1.6 - 1.0) / 2 = 0.3. deltaBTemp[0] is
                            // not written here.
                            deltaBTemp[k] = (tempB[k + 1] - tempB[k - 1]) / 2;
                            if (deltaBTemp[k] > deltaMax)
                                deltaMax = deltaBTemp[k];
                        }

                        double deltaMaxTemp = 0;
                        // deltaMax restarts at 0 and can only grow from there, so the final value
                        // is never negative.
                        deltaMax = 0;
                        int validCount;

                        // The range must exceed the window length, or the well is left unscored.
                        if (endIndex - startIndex - extendLen < 1)
                            continue;

                        // Each window starting at k averages deltaBTemp[k] through deltaBTemp[k +
                        // extendLen - 1]; for example, 10 cycles and extendLen 3 give windows
                        // starting at 1 through 6. A window counts only if at most one of its
                        // slopes is below log_min.
                        for (k = 1; k < endIndex - startIndex - extendLen; k++)
                        {
                            deltaMaxTemp = 0;
                            validCount = 0;
                            for (int ee = k; ee < k + extendLen; ee++)
                            {
                                deltaMaxTemp += deltaBTemp[ee];

                                if (deltaBTemp[ee] >= log_min)
                                    validCount++;
                            }
                            deltaMaxTemp /= extendLen;

                            if (deltaMax < deltaMaxTemp && validCount >= extendLen - 1)
                                deltaMax = deltaMaxTemp;
                        }

                        // For example, pars 100 and 1 give log_max 2, log_min 0 and a scale of
                        // 0.5, so a best window average of 0.3 scores 0.15.
                        if (deltaMax > log_max)
                            tempData = 1;
                        else if (deltaMax < log_min)
                            tempData = 0;
                        else
                        {
                            tempData = (deltaMax - log_min) * delta_scale;
                        }
                        // Only the current color's grid is written.
                        amplificationQ_data.m_data[icolor].m_data[i, j] = tempData;

                    } //j loop
                }
            }
            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Brightness scoring hands DimWell cycle 0 of color 0, the bounds pars[0] and pars[1], and
        /// the output grid of each color from 1 up. Every color is therefore scored from the same
        /// source data.
        /// </summary>
        public eAnalysisERROR Quality_BrightnessByStdLocalBackground(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            ArrayList xx = new ArrayList();
            xx.Add(this.m_iNumXWells);
            xx.Add(this.m_iNumYWells);
            int startIndex = (int)pars[2];
            int endIndex = (int)pars[3];
            if (endIndex < 0)
                endIndex = m_iNumShoots;

            double min = (double)pars[0];
            double max = (double)pars[1];

            C2D2DBoxData boxData = (C2D2DBoxData)input[0];
            C1D2DDouble rocketQ_data = (C1D2DDouble)output[0];

            int k;
            //to make sure this chip is real
            for (k = 1; k < m_iNumColors; k++)
            {
                if (rocketQ_data.m_data[k] == null)
                {
                    rocketQ_data.m_data[k] = new C2DDouble(xx);
                    rocketQ_data.m_data[k].Init();
                }
            }

            int cycleIndex = 0;
            int iColorIndex = 0;

            for (int i = 1; i < this.m_iNumColors; i++)
            {
                // The grid is passed by ref, so whatever grid DimWell leaves in the slot is what
                // the caller sees.
                this.DimWell(boxData.m_data[cycleIndex, iColorIndex], min, max, ref rocketQ_data.m_data[i]);
            }

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Combines four score grids, read in the order CV, pulse, rocket, amplify, into their
        /// minimum per color and well. For example, 0.9, 0.7, 1.2 and 0.8 give 0.7.
        /// </summary>
        public eAnalysisERROR QualityScore_MinimumOfFour(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int icolor, i, j;

            ArrayList aBoardData = new ArrayList();
            aBoardData.Add(this.m_iNumXWells);
            aBoardData.Add(this.m_iNumYWells);
            C1D2DDouble inCV = (C1D2DDouble)input[0];
            C1D2DDouble inPulse = (C1D2DDouble)input[1];
            C1D2DDouble inRocket = (C1D2DDouble)input[2];
            C1D2DDouble inAmplify = (C1D2DDouble)input[3];

            C1D2DDouble outScore = (C1D2DDouble)output[0];
            // Unlike the other methods, this one always replaces the output grids with new ones
            // instead of reusing existing grids.
            for (i = 1; i < m_iNumColors; i++)
            {
                outScore.m_data[i] = new C2DDouble(aBoardData);
                outScore.m_data[i].Init();
            }


            double score;
            for (icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        // Starting at 1 caps the combined score at 1, even when every input is
                        // higher.
                        score = 1;
                        if (inPulse.m_data[icolor].m_data[i, j] < score)
                            score = inPulse.m_data[icolor].m_data[i, j];

                        if (inCV.m_data[icolor].m_data[i, j] < score)
                            score = inCV.m_data[icolor].m_data[i, j];

                        if (inRocket.m_data[icolor].m_data[i, j] < score)
                            score = inRocket.m_data[icolor].m_data[i, j];

                        if (inAmplify.m_data[icolor].m_data[i, j] < score)
                            score = inAmplify.m_data[icolor].m_data[i, j];

                        outScore.m_data[icolor].m_data[i, j] = score;

                    }
                }
            }

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Takes the smaller of the rocket and amplify scores for each color and well and rounds it
        /// to two decimals; nothing caps the result at 1.
        /// </summary>
        public eAnalysisERROR QualityScore_MinimumOfTwo(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int icolor, i, j;

            ArrayList aBoardData = new ArrayList();
            aBoardData.Add(this.m_iNumXWells);
            aBoardData.Add(this.m_iNumYWells);
            C1D2DDouble inRocket = (C1D2DDouble)input[0];
            C1D2DDouble inAmplify = (C1D2DDouble)input[1];


            C1D2DDouble outScore = (C1D2DDouble)output[0];

            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (outScore.m_data[i] == null)
                {
                    outScore.m_data[i] = new C2DDouble(aBoardData);
                    outScore.m_data[i].Init();
                }
            }


            for (icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        outScore.m_data[icolor].m_data[i, j] = inRocket.m_data[icolor].m_data[i, j];

                        if (inAmplify.m_data[icolor].m_data[i, j] < inRocket.m_data[icolor].m_data[i, j])
                            outScore.m_data[icolor].m_data[i, j] = inAmplify.m_data[icolor].m_data[i, j];

                        // Adding 0.5 before the int cast rounds a non-negative score to the
                        // nearest hundredth; for example, 0.836 becomes 84.1, then 84, then 0.84.
                        outScore.m_data[icolor].m_data[i, j] = (int)(outScore.m_data[icolor].m_data[i, j] * 100 + 0.5);
                        outScore.m_data[icolor].m_data[i, j] = outScore.m_data[icolor].m_data[i, j] / 100;
                      
                    }
                }
            }

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Same minimum-and-round as QualityScore_MinimumOfTwo, except that wells whose third-grid
        /// value equals exactly 999 get 0.
        /// </summary>
        public eAnalysisERROR QualityScore_MinimumOfTwoWithCt(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int icolor, i, j;

            ArrayList aBoardData = new ArrayList();
            aBoardData.Add(this.m_iNumXWells);
            aBoardData.Add(this.m_iNumYWells);
            C1D2DDouble inRocket = (C1D2DDouble)input[0];
            C1D2DDouble inAmplify = (C1D2DDouble)input[1];
            C1D2DDouble inFinalSignal = (C1D2DDouble)input[2];


            C1D2DDouble outScore = (C1D2DDouble)output[0];

            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (outScore.m_data[i] == null)
                {
                    outScore.m_data[i] = new C2DDouble(aBoardData);
                    outScore.m_data[i].Init();
                }
            }


            for (icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        // The comparison is exact, so only a stored value of 999 takes the zero
                        // branch.
                        if (inFinalSignal.m_data[icolor].m_data[i, j] != 999)
                        {
                            outScore.m_data[icolor].m_data[i, j] = inRocket.m_data[icolor].m_data[i, j];

                            if (inAmplify.m_data[icolor].m_data[i, j] < inRocket.m_data[icolor].m_data[i, j])
                                outScore.m_data[icolor].m_data[i, j] = inAmplify.m_data[icolor].m_data[i, j];

                            outScore.m_data[icolor].m_data[i, j] = (int)(outScore.m_data[icolor].m_data[i, j] * 100 + 0.5);
                            outScore.m_data[icolor].m_data[i, j] = outScore.m_data[icolor].m_data[i, j] / 100;
                        }
                        else
                            outScore.m_data[icolor].m_data[i, j] = 0;

                    }
                }
            }

            return eAnalysisERROR.eOK;
        }

        /// <summary>
        /// Scores from the rocket grid alone and zeroes wells whose final-signal value is 999. When
        /// both optional grids are present (input count at least 4) and m_fw does not report the
        /// derivative baseline method, the score is also limited by how high the baseline sits
        /// relative to the per-cycle peak. Only that adjusted path rounds to two decimals; the
        /// plain path copies the rocket score as is.
        /// </summary>
        public eAnalysisERROR QualityScore_ClippedWithCt(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            int icolor, i, j;

            ArrayList aBoardData = new ArrayList();
            aBoardData.Add(this.m_iNumXWells);
            aBoardData.Add(this.m_iNumYWells);
            C1D2DDouble inRocket = (C1D2DDouble)input[0];
            C1D2DDouble inFinalSignal = (C1D2DDouble)input[1];
            C1D2DDouble inFinalSignalBL = null;
            C2D2DDouble inFinalSignalBox = null;
            if (input.Count >= 4)
            {
                inFinalSignalBL = (C1D2DDouble)input[2];
                inFinalSignalBox = (C2D2DDouble)input[3];
            }

            // pars[0] is the baseline-to-peak ratio at which the penalty starts; it defaults to
            // 0.5 when pars is null or empty.
            double fPercentkBLEndClipped = 0.5;
            if ((pars != null) && (pars.Count > 0))
            {
                fPercentkBLEndClipped = (double)pars[0];
            }

            C1D2DDouble outScore = (C1D2DDouble)output[0];

            //to make sure this chip is real
            for (i = 1; i < m_iNumColors; i++)
            {
                if (outScore.m_data[i] == null)
                {
                    outScore.m_data[i] = new C2DDouble(aBoardData);
                    outScore.m_data[i].Init();
                }
            }

            // Both optional grids must be present, and the derivative baseline method must be off,
            // for the baseline clip to apply.
            bool bAdjustScoreWithBL = (!(m_fw.IsDerivativeBaselineMethod()) &&
                (inFinalSignalBL != null) && (inFinalSignalBox != null));

            for (icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        if (inFinalSignal.m_data[icolor].m_data[i, j] != 999)
                        {
                            if (bAdjustScoreWithBL)
                            {
                                // fBLMax starts from the baseline value and is raised by any
                                // larger value over all m_iNumShoots cycles, so fBLRatio is at
                                // most 1 for positive values.
                                double fBLMax = inFinalSignalBL.m_data[icolor].m_data[i, j];
                                int kk;
                                for (kk = 0; kk < m_iNumShoots; kk++)
                                {
                                    if (inFinalSignalBox.m_data[kk, icolor].m_data[i, j] > fBLMax)
                                    {
                                        fBLMax = inFinalSignalBox.m_data[kk, icolor].m_data[i, j];
                                    }
                                }
                                double fBLRatio = inFinalSignalBL.m_data[icolor].m_data[i, j] / fBLMax;
                                double fStepRatio = 1.0;
                                if (fBLRatio > fPercentkBLEndClipped)
                                {
                                    // The step falls linearly from 1 at the start ratio to 0 at a
                                    // ratio of 1. For example, a start of 0.5, baseline 80 and
                                    // peak 100 give a ratio of 0.8 and a step of 1 - 0.3 / 0.5 =
                                    // 0.4, so a rocket score of 0.9 becomes 0.4.
                                    fStepRatio = 1.0 - ((fBLRatio - fPercentkBLEndClipped) / (1.0 - fPercentkBLEndClipped));
                                }
                                outScore.m_data[icolor].m_data[i, j] = Math.Min(inRocket.m_data[icolor].m_data[i, j], fStepRatio);
                                outScore.m_data[icolor].m_data[i, j] = (int)(outScore.m_data[icolor].m_data[i, j] * 100 + 0.5);
                                outScore.m_data[icolor].m_data[i, j] = outScore.m_data[icolor].m_data[i, j] / 100;
                            }
                            else
                            {
                                outScore.m_data[icolor].m_data[i, j] = inRocket.m_data[icolor].m_data[i, j];
                            }
                        }
                        else
                            outScore.m_data[icolor].m_data[i, j] = 0;

                    }
                }
            }

            return eAnalysisERROR.eOK;
        }

        #endregion

        #region New version
        /// <summary>
        /// Weighted sum of four score grids, read in the order rocket, pulse, amplify, CV. The
        /// weights come from pars[0] (rocket), pars[1] (pulse), pars[2] (slope, applied to amplify)
        /// and pars[3] (CV). For example, weights 0.4, 0.3, 0.2 and 0.1 with scores 1, 0.5, 0.8 and
        /// 0.6 give 0.77. Weights are not normalised; the result stays within 0 to 1 when the
        /// scores are in that range and non-negative weights sum to 1.
        /// </summary>
        public eAnalysisERROR QualityScore_WeightedFour(ArrayList input
            , ArrayList pars, ref ArrayList output)
        {
            ArrayList xx = new ArrayList();
            xx.Add(this.m_iNumXWells);
            xx.Add(this.m_iNumYWells);
            int icolor, i, j;
            double CVWeight = (double)pars[3];
            double pulseWeight = (double)pars[1];
            double rocketWeight = (double)pars[0];
            double slopeWeight = (double)pars[2];


            C1D2DDouble inRocket = (C1D2DDouble)input[0];
            C1D2DDouble inPulse = (C1D2DDouble)input[1];
            C1D2DDouble inAmplify = (C1D2DDouble)input[2];
            C1D2DDouble inCV = (C1D2DDouble)input[3];

            C1D2DDouble outScore = (C1D2DDouble)output[0];
            // Only null slots get a new grid; existing grids are overwritten well by well.
            for (i = 1; i < m_iNumColors; i++)
            {
                if (outScore.m_data[i] == null)
                {
                    outScore.m_data[i] = new C2DDouble(xx);
                    outScore.m_data[i].Init();
                }
            }

            for (icolor = 1; icolor < m_iNumColors; icolor++)
            {
                for (i = 0; i < m_iNumXWells; i++)
                {
                    for (j = 0; j < m_iNumYWells; j++)
                    {
                        // A -1 in any of the four inputs is passed on as -1 instead of entering
                        // the sum.
                        if (inPulse.m_data[icolor].m_data[i, j] == -1
                            || inRocket.m_data[icolor].m_data[i, j] == -1
                            || inAmplify.m_data[icolor].m_data[i, j] == -1
                            || inCV.m_data[icolor].m_data[i, j] == -1
                            )
                        {
                            outScore.m_data[icolor].m_data[i, j] = -1;
                        }
                        else
                            outScore.m_data[icolor].m_data[i, j] =
                                inRocket.m_data[icolor].m_data[i, j] * rocketWeight
                                + inPulse.m_data[icolor].m_data[i, j] * pulseWeight
                                + inAmplify.m_data[icolor].m_data[i, j] * slopeWeight
                                + inCV.m_data[icolor].m_data[i, j] * CVWeight;


                    }
                }
            }

            return eAnalysisERROR.eOK;
        }


        #endregion
    }
}
