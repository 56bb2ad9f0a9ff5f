/*
 * Turns per-well fluorescence curves into quantities through a chain of analysis steps that all
 * take ArrayList arguments and return eAnalysisERROR.Success. Color index 0 is always skipped, and
 * every grid is indexed [X well, Y well]. The baseline steps hand fluorescence to m_chiprunWrapper
 * and get back baseline-corrected curves plus thresholds. Ct then finds a cycle value per well
 * from fluorescence and a threshold table, which the threshold steps fill per color and X well.
 * Quality steps score curves, and QualityFactoring turns scores into calls and flags.
 * CalibrationModelComputation fits a slope and intercept per reagent, and
 * CalibrationModelApplication inverts that fit into dilution factors; the Constant and Linear
 * baseline steps share a cache in szLastBaselineRemoveMethod and dLastQualityScore.
 */
using System;
using System.Collections.Generic;
using System.Collections;



using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.QualityAssurance;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using System.Drawing.Imaging;


using DotNetMatrix;



namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {

        /// <summary>
        /// Fills output[0] with one threshold per (color, reagent) group. For each color from 1, it
        /// gathers the X wells whose reagent for that color's probe type matches the group's name.
        /// AutoThresholdByPercentile then computes a single value from both Cq inputs over those
        /// wells, and that value is written to every X well in the group.
        /// </summary>
        public eAnalysisERROR AutoCtThresholdDetectors_Distribution(System.Collections.ArrayList pars,
                                                 System.Collections.ArrayList input,
                                                 ref System.Collections.ArrayList output)
        {
            C1D2DDouble CqInitial1 = (C1D2DDouble)input[0];
            C1D2DDouble CqInitial2 = (C1D2DDouble)input[1];

            C2DDouble CqInitialN = (C2DDouble)output[0];
            // The list is reused for every reagent and cleared before each group is gathered, so
            // indices never carry over from one group to the next.
            List<int> listIndices = new List<int>();
            for (int j = 1; j < m_iNumColors; j++)
            {
                List<string> reagentNames = m_chipRun.GetReagentNames(m_fw.ProbeTypeNames[j]);
                for (int k = 0; k < reagentNames.Count; k++)
                {
                    listIndices.Clear();
                    for (int i = 0; i < m_iNumXWells; ++i)
                    {

                        // The reagent is looked up at Y index 0 only, so grouping assumes one
                        // reagent per X well (column) for a given probe type.
                        String reagentName = m_chipRun.GetReagentName(i, 0, m_fw.ProbeTypeNames[j]);
                        // Null and empty both count as "no reagent", so a well with a null name
                        // joins a group whose listed name is empty, and the other way round.
                        if ((string.IsNullOrEmpty(reagentName) && string.IsNullOrEmpty(reagentNames[k])) ||
                            (reagentName == reagentNames[k]))
                        {
                            listIndices.Add(i);
                        }
                    }

                    double valToUse = AutoThresholdByPercentile(CqInitial1, CqInitial2, listIndices, j, 70);
                    for (int i = 0; i < listIndices.Count; ++i)
                    {
                        // X wells in no group keep whatever value output[0] already held for this
                        // color.
                        CqInitialN.m_data[j, listIndices[i]] = valToUse;
                    }
                }
            }
           

            return eAnalysisERROR.Success;
        }

       /// <summary>
       /// Forwards unchanged to the distribution-based version, so both entry points give the same
       /// results.
       /// </summary>
       public eAnalysisERROR AutoCtThresholdDetectors(System.Collections.ArrayList pars,
                                                System.Collections.ArrayList input,
                                                ref System.Collections.ArrayList output)
        {
            return AutoCtThresholdDetectors_Distribution(pars, input, ref output);
        }

        /// <summary>
        /// Sets every X well of color j to pars[j-1]. When there are fewer pars than colors, the
        /// last par is reused: with 2 pars and colors 1..4, colors 2, 3 and 4 all get pars[1]. An
        /// empty pars gives index -1, and the ArrayList indexer throws.
        /// </summary>
        public eAnalysisERROR InputCtThresholdGlobal(System.Collections.ArrayList pars,
                                                     System.Collections.ArrayList input,
                                                     ref System.Collections.ArrayList output)
        {
            C2DDouble CqInitialMethod2 = (C2DDouble)output[0];
            for (int j = 1; j < m_iNumColors; ++j)
            {
                for (int i = 0; i < m_iNumXWells; ++i)
                {
                    // Each pars entry must be a boxed double; a boxed int or other type makes the
                    // unboxing cast throw InvalidCastException.
                    CqInitialMethod2.m_data[j, i] = (double)pars[Math.Min(j - 1, pars.Count - 1)];
                }
            }

            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Takes one par per (color, reagent) pair, in order of ascending color and then reagent in
        /// GetReagentNames order. It writes that par to every X well of the matching group in
        /// output[0].
        /// </summary>
        public eAnalysisERROR InputCtThresholdDetectors(System.Collections.ArrayList pars,
                                                        System.Collections.ArrayList input,
                                                        ref System.Collections.ArrayList output)
        {

            C2DDouble CqInitialMethod2 = (C2DDouble)output[0];
            List<int> listIndices = new List<int>();

            // parIndex advances once per reagent even when no well matched, so pars must hold an
            // entry for every reagent of every color, matched or not.
            int parIndex = 0;
            for (int j = 1; j < m_iNumColors; ++j)
            {
                List<string> reagentNames = m_chipRun.GetReagentNames(m_fw.ProbeTypeNames[j]);
                for (int k = 0; k < reagentNames.Count; k++)
                {
                    listIndices.Clear();
                    for (int i = 0; i < m_iNumXWells; ++i)
                    {
                        String reagentName = m_chipRun.GetReagentName(i, 0, m_fw.ProbeTypeNames[j]);
                        if ((string.IsNullOrEmpty(reagentName) && string.IsNullOrEmpty(reagentNames[k])) || 
                            (reagentName == reagentNames[k]))
                        {
                            listIndices.Add(i);
                        }
                    }

                    for (int i = 0; i < listIndices.Count; ++i)
                    {
                        // In manual-init mode the current threshold of each well is rounded to 3
                        // decimals, stored into pars and written back. Each well therefore keeps
                        // its own rounded value, such as 0.12345 becoming 0.123, and pars ends up
                        // holding the last well's value for the group.
                        if (m_fw.m_appDefinition.m_bInitManualThreshold)
                        {
                            pars[parIndex] = Math.Round(CqInitialMethod2.m_data[j, listIndices[i]], 3);
                        }
                        CqInitialMethod2.m_data[j, listIndices[i]] = (double)pars[parIndex];
                    }
                    // Advances once per reagent, after all of its wells, keeping pars aligned with
                    // the (color, reagent) order described above.
                    parIndex++;
                }
            }

            return eAnalysisERROR.Success;
 
        }

        /// <summary>
        /// Turns per-well quality scores into a boolean call and a quality flag per color. A score
        /// passes when it is at or above pars[0], which must be a boxed double.
        /// </summary>
        public eAnalysisERROR QualityFactoring(System.Collections.ArrayList pars,
                                               System.Collections.ArrayList input,
                                               ref System.Collections.ArrayList output)
        {

            // The X by Y size used for any call or flag grid that has to be allocated here.
            System.Collections.ArrayList dim = new System.Collections.ArrayList();
            dim.Add(m_iNumXWells);
            dim.Add(m_iNumYWells);

            double qualityThreshold = (double)pars[0];
            C1D2DDouble qualityScore = (C1D2DDouble)input[0];
            C1D2DBool  discreteCall = (C1D2DBool)output[0];
            C1D2DByte qualityFlag = (C1D2DByte)output[1];


            // Allocates and initializes any color grid that is still null, so later steps can fill
            // existing grids in place without losing their earlier contents.
            for (int j = 1; j < m_iNumColors; ++j)
            {

                if (discreteCall.m_data[j] == null)
                {
                    discreteCall.m_data[j] = new C2DBool(dim);
                    discreteCall.m_data[j].Init();

                }


                if (qualityFlag.m_data[j] == null)
                {
                    qualityFlag.m_data[j] = new C2DByte(dim);
                    qualityFlag.m_data[j].Init();

                }

            }

            for (int i = 0; i < m_iNumXWells; ++i)
            { 
                for (int jj = 0; jj < m_iNumYWells; ++jj)
                {
                    for (int j = 1; j < m_iNumColors; ++j)
                    {

                        // A score equal to the threshold counts as a pass. A NaN score fails the
                        // comparison, so its call is false.
                        if (qualityScore.m_data[j].m_data[i, jj] >= qualityThreshold)
                        {
                            discreteCall.m_data[j].m_data[i, jj] = true;
                        }
                        else
                        {
                            discreteCall.m_data[j].m_data[i, jj] = false;
                        }

                        // set quality flag
                        if ((qualityFlag.m_data[j].m_data[i, jj] & 0x02) != 0x02)
                        {
                            // Reached only when bit 0x02 of the existing flag is clear; wells with
                            // that bit set keep their flag as it was. The whole byte is replaced
                            // here, so any other bits set earlier are lost.
                            if (discreteCall.m_data[j].m_data[i, jj] == true)
                            {
                                qualityFlag.m_data[j].m_data[i, jj] = (byte)QualityFlag.QFLAG_USED;
                                
                                 }
                            else
                            {
                                // A failed call is flagged off-scale-high only for endpoint SNP
                                // runs; every other run marks it not used.
                                if (m_chipRun.IsEndPointRun == true && m_chipRun.ApplicationType == VelnoRiaApplications.SNP)
                                {

                                    qualityFlag.m_data[j].m_data[i, jj] = (byte)QualityFlag.QFLAG_OFFSCALE_HIGH;
                                
                                }
                                else
                                {
                                    qualityFlag.m_data[j].m_data[i, jj] = (byte)QualityFlag.QFLAG_NOT_USED;
                                }
                            }
                        }
                    }
                }
            }
            return eAnalysisERROR.Success;
        }

        
        /// <summary>
        /// Scores each well's curve for every color and stores the score in output[0]. The argument
        /// order here is (input, pars, ref output), unlike the threshold steps. pars is not read.
        /// </summary>
        public eAnalysisERROR Quality_QualityMetric(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C2D2DDouble fluor = (C2D2DDouble)input[0];
            C1D2DDouble quality = (C1D2DDouble)output[0];
            ArrayList dim = new ArrayList();

            dim.Add(m_iNumXWells);
            dim.Add(m_iNumYWells);

           

            // Allocates any missing per-color score grid before it is filled.
            for (int j = 1; j < m_iNumColors; ++j)
            {
                if (quality.m_data[j] == null)
                {
                    quality.m_data[j] = new C2DDouble(dim);
                    quality.m_data[j].Init();
                }
            }
            int jj, i;
            // A single metric instance and a single curve buffer are shared by all wells and
            // colors.
            CtCurveQualityMetric metric = new CtCurveQualityMetric();
            double[] curve = new double[m_iNumShoots];
            for (int color = 1; color < m_iNumColors; ++color)
            {
                            
                for (i = 0; i < m_iNumXWells; ++i)
                {
                    for (jj = 0; jj < m_iNumYWells; ++jj)
                    {
                        // Copies the well's value at each shoot from fluor.m_data[shoot, color].
                        // The buffer has exactly m_iNumShoots slots, so every slot is overwritten
                        // and nothing is left over from the previous well.
                        for (int shoot = 0; shoot < m_iNumShoots; ++shoot)
                        {
                            curve[shoot] = fluor.m_data[shoot, color].m_data[i, jj];
                        }


                        quality.m_data[color].m_data[i, jj] = metric.GetQualityMetric(curve);
                     }

                }
            }

            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Works like Quality_QualityMetric, but also passes the corner value of each well from
        /// input[1] to the metric before scoring.
        /// </summary>
        public eAnalysisERROR Quality_QualityMetricWithCorner(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C2D2DDouble fluor = (C2D2DDouble)input[0];
            C1D2DInt corner = (C1D2DInt)input[1];
            C1D2DDouble quality = (C1D2DDouble)output[0];
            ArrayList dim = new ArrayList();

            dim.Add(m_iNumXWells);
            dim.Add(m_iNumYWells);

            for (int j = 1; j < m_iNumColors; ++j)
            {
                if (quality.m_data[j] == null)
                {
                    quality.m_data[j] = new C2DDouble(dim);
                    quality.m_data[j].Init();
                }
            }
            int jj, i;
            CtCurveQualityMetric metric = new CtCurveQualityMetric();
            double[] curve = new double[m_iNumShoots];
            for (int color = 1; color < m_iNumColors; ++color)
            {
                for (i = 0; i < m_iNumXWells; ++i)
                {
                    for (jj = 0; jj < m_iNumYWells; ++jj)
                    {
                        for (int shoot = 0; shoot < m_iNumShoots; ++shoot)
                        {
                            curve[shoot] = fluor.m_data[shoot, color].m_data[i, jj];
                        }


                        // Corner is set on the shared metric instance before every call; without
                        // this, a well would be scored with the previous well's corner.
                        metric.Corner = corner.m_data[color].m_data[i, jj];
                        quality.m_data[color].m_data[i, jj] = metric.GetQualityMetric(curve);
                    }
                }
            }


            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Fits, for each color and reagent, the line mean Cq = slope * log10(concentration) +
        /// intercept over the standard samples. Each standard is weighted by its replicate count
        /// and spread. Row x of stdCurve holds 2*(colors-1) values: slope at slot 2*(c-1) and
        /// intercept at the slot after it for color c.
        /// </summary>
        public eAnalysisERROR CalibrationModelComputation(ArrayList input, ArrayList pars, ref ArrayList output)
        {

            C2DString refSampleNames = (C2DString)input[0];
            C2DString refSampleMunits = (C2DString)input[1];
            C2DDouble refSampleValues = (C2DDouble)input[2];
            C1D2DString assayNames = (C1D2DString)input[3];
            C1D2DString assayCompoundNames = (C1D2DString)input[4];
            C1D2DByte qualityFlag = (C1D2DByte)input[5];
            C1D2DDouble fCq = (C1D2DDouble)input[6];

            // input[5] supplies quality flags and input[6] supplies Cq values; the other inputs
            // are cast here but not used further.
            C2DCalibrationModel stdCurve = (C2DCalibrationModel)output[0];


            int iNumXWells = m_iNumXWells;
            int iNumYWells = m_iNumYWells;
            for (int i = 0; i < iNumXWells; ++i)
            {
                // Every model slot starts at zero. A reagent that is skipped or whose fit fails
                // keeps 0, 0, which CalibrationModelApplication treats as having no model and
                // answers with -1.
                stdCurve.m_data[i] = new double[2 * (m_iNumColors - 1)];
                for (int j = 0; j < 2 * (m_iNumColors - 1); ++j)
                {
                    stdCurve.m_data[i][j] = 0;
                }
            }
            for (int stdCurveIndex = 1; stdCurveIndex < m_iNumColors; ++stdCurveIndex)
            {


                //
                // Loops through all reagents for this color.
                //

                List<string> reagentsForColor = m_chipRun.GetReagentNames(m_fw.ProbeTypeNames[stdCurveIndex]);
                int numReagentsForColor = reagentsForColor.Count;

                List<string> standardSampleNames;
                List<double> standardSampleConcentrations;
                int numStandardSamples;

                // Standard samples and their concentrations come from the run, the same list for
                // every color; their order sets the first index of the accumulators below.
                numStandardSamples = m_chipRun.GetStandardSampleNamesAndConcentrations(out standardSampleNames, out standardSampleConcentrations);

                // Per (standard sample, reagent) accumulators. After the loop, sum_AverageCt holds
                // the mean Cq and sum_square_AverageCt the standard deviation, whenever there are
                // more than one replicate.
                double[,] sum_AverageCt = new double[numStandardSamples, numReagentsForColor];
                double[,] sum_square_AverageCt = new double[numStandardSamples, numReagentsForColor];
                double[,] total_count = new double[numStandardSamples, numReagentsForColor];


                for (int reagentIndex = 0; reagentIndex < numReagentsForColor; ++reagentIndex)
                {
                    string reagentName = reagentsForColor[reagentIndex];
                    // Reagent indices address X and sample indices address Y in the flag and Cq
                    // grids, so each (reagent well, sample well) pair is one chamber.
                    List<Int32> indicesOfReagent = m_chipRun.GetIndicesOfReagent(reagentName, m_fw.ProbeTypeNames[stdCurveIndex]);
                    
                    for (int stdSample = 0; stdSample < numStandardSamples; ++stdSample)
                    {
                        string sampleName = (string)(standardSampleNames[stdSample]);
                        double sampleConcentration = (double)standardSampleConcentrations[stdSample];
                        


                        //
                        // Determine how many wells for this sample
                        //
                        List<Int32> indicesOfSampleWithGivenConcentration = m_chipRun.GetIndicesOfSampleWithGivenConcentration(sampleName, sampleConcentration);

                        for (int i = 0; i < indicesOfReagent.Count; ++i)
                        {
                            int reagentIndex2 = (Int32)indicesOfReagent[i];
                            for (int j = 0; j < indicesOfSampleWithGivenConcentration.Count; ++j)
                            {
                                int sampleIndex = (Int32)indicesOfSampleWithGivenConcentration[j];

                                // Only chambers whose flag has bit 0x01 set count, and among those
                                // any INVALID_CT_VALUE Cq is dropped.
                                if ((qualityFlag.m_data[stdCurveIndex].m_data[reagentIndex2, sampleIndex] & 0x01) == 0x01)
                                {
                                    double dCurrentVal = (double)fCq.m_data[stdCurveIndex].m_data[reagentIndex2, sampleIndex];
                                    if (dCurrentVal != DataAnalysisConstants.INVALID_CT_VALUE)
                                    {
                                        sum_AverageCt[stdSample, reagentIndex] = sum_AverageCt[stdSample, reagentIndex] + dCurrentVal;
                                        sum_square_AverageCt[stdSample, reagentIndex] = sum_square_AverageCt[stdSample, reagentIndex] + dCurrentVal * dCurrentVal;
                                        total_count[stdSample, reagentIndex] = total_count[stdSample, reagentIndex] + 1;
                                    }
                                }
                            }
                        }
                        // With more than one replicate, the sums become a population standard
                        // deviation (dividing by n) and a mean. For example, Cq 20 and 22 give sum
                        // 42 and sum of squares 884; then 884 - 42*42/2 = 2, divided by 2 is 1,
                        // its root is SD 1, and the mean is 21. With one replicate the sum already
                        // equals the mean.
                        if (total_count[stdSample, reagentIndex] > 1)
                        {
                            // The variance step must run before the sum is divided into a mean,
                            // because it needs the raw sum.
                            sum_square_AverageCt[stdSample, reagentIndex] = sum_square_AverageCt[stdSample, reagentIndex] - sum_AverageCt[stdSample, reagentIndex] * sum_AverageCt[stdSample, reagentIndex] / total_count[stdSample, reagentIndex];
                            sum_square_AverageCt[stdSample, reagentIndex] = sum_square_AverageCt[stdSample, reagentIndex] / total_count[stdSample, reagentIndex];
                            sum_square_AverageCt[stdSample, reagentIndex] = Math.Sqrt(sum_square_AverageCt[stdSample, reagentIndex]);
                            sum_AverageCt[stdSample, reagentIndex] = sum_AverageCt[stdSample, reagentIndex] / total_count[stdSample, reagentIndex];
                        }

                    }
                    
                    //
                    // Determine the coefficient using simple regression
                    //

                    try
                    {
                        // Counts usable standards: at least one valid replicate and a positive
                        // concentration, since log10 needs a value above zero.
                        int numStdConValid = 0;
                        for (int stdSample = 0; stdSample < numStandardSamples; ++stdSample)
                        {
                            double standard_con_j = (double)standardSampleConcentrations[stdSample];
                            if (total_count[stdSample, reagentIndex] == 0 || standard_con_j <= 0)
                            {
                                continue;
                            }
                            numStdConValid++;
                        }

                        // Fewer than two usable standards cannot define a line, so the reagent is
                        // skipped and keeps its zero model.
                        if (numStdConValid < 2)
                        {
                            continue;
                        }
                        //
                        // Obtain the list of indicies for this reagent name
                        //
                        string reagent_name_i = (string)reagentsForColor[reagentIndex];
                        List<Int32> indicesOfReagent_i = m_chipRun.GetIndicesOfReagent(reagent_name_i, m_fw.ProbeTypeNames[stdCurveIndex]);


                        // One row per usable standard, with columns for log10 concentration and a
                        // constant of 1, and a target of the mean Cq.
                        GeneralMatrix A = new GeneralMatrix(numStdConValid, 2);
                        GeneralMatrix y = new GeneralMatrix(numStdConValid, 1);

                        int numStdConLocal = 0;
                        for (int stdSample = 0; stdSample < numStandardSamples; ++stdSample)
                        {
                            double standard_con_j = (double)standardSampleConcentrations[stdSample];
                            if (total_count[stdSample, reagentIndex] == 0 || standard_con_j <= 0)
                            {
                                continue;
                            }

                            // Row weight p = n / sqrt(SD), and p = 1 for a single replicate or
                            // zero spread. For example, n = 2 and SD = 1 give p = 2, while n = 3
                            // and SD = 4 give p = 1.5. Scaling the whole row by p makes the fit
                            // weighted least squares.
                            double p = 1;
                            if (total_count[stdSample, reagentIndex] > 1 && sum_square_AverageCt[stdSample, reagentIndex] > 0)
                            {
                                p = ((double)1 / Math.Sqrt(sum_square_AverageCt[stdSample, reagentIndex])) * total_count[stdSample, reagentIndex];
                            }

                            A.Array[numStdConLocal][0] = p * Math.Log10(standard_con_j);
                            A.Array[numStdConLocal][1] = (Double)p * 1.0;
                            y.Array[numStdConLocal][0] = (Double)p * sum_AverageCt[stdSample, reagentIndex];

                            ++numStdConLocal;
                        }

                        // GeneralMatrix.Inverse solves against the identity. It uses LU when
                        // exactly two standards make A square, and QR least squares when there are
                        // more, so B is the best-fit (slope, intercept). A singular or
                        // rank-deficient A, such as one where all concentrations are equal, throws
                        // and ends up in the catch.
                        GeneralMatrix Pinv = A.Inverse();

                        GeneralMatrix B = Pinv * y;


                        // Slot offset for this color; for example, color 2 writes its slope to
                        // slot 2 and its intercept to slot 3.
                        int calibrationModelIndex = (stdCurveIndex - 1) * 2;
                        for (int i = 0; i < indicesOfReagent_i.Count; ++i)
                        {
                            int iReagentIndex = indicesOfReagent_i[i];
                            stdCurve.m_data[iReagentIndex][calibrationModelIndex] = B.Array[0][0];
                            stdCurve.m_data[iReagentIndex][1 + calibrationModelIndex] = B.Array[1][0];
                           
                        }
                    }
                    catch
                    {
                        // If the fit throws, every X well of this reagent gets a 0, 0 model, so a
                        // failed fit reads the same as a skipped one.
                        string reagent_name_i = (string)reagentsForColor[reagentIndex];
                        List<Int32> indicesOfReagent_i = m_chipRun.GetIndicesOfReagent(reagent_name_i, m_fw.ProbeTypeNames[stdCurveIndex]);
                        int calibrationModelIndex = (stdCurveIndex - 1) * 2;
                        for (int i = 0; i < indicesOfReagent_i.Count; ++i)
                        {
                            int iReagentIndex = indicesOfReagent_i[i];
                            stdCurve.m_data[iReagentIndex][calibrationModelIndex] = 0;
                            stdCurve.m_data[iReagentIndex][1 + calibrationModelIndex] = 0;
                        }
                    
                    
                    }

                }
            
            
            
            }

            return eAnalysisERROR.Success;
        }

       

        private eAnalysisERROR FiveParametersRegression(int NPT, ref double[] initial, int N, double[] xdata, double[] ydata)
        {

            eAnalysisERROR eReturn = eAnalysisERROR.Success;
            return eReturn;
        }

        /// <summary>
        /// Inverts the calibration line for each well: log10 quantity = (Cq - intercept) / slope.
        /// The model row is chosen by the X index, so every Y well in a column shares one model.
        /// Wells with an invalid Cq or no model get -1.
        /// </summary>
        public eAnalysisERROR CalibrationModelApplication(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C2DString refSampleNames = (C2DString)input[0];
            C2DString refSampleMunits = (C2DString)input[1];
            C2DDouble refSampleValues = (C2DDouble)input[2];
            C1D2DString assayNames = (C1D2DString)input[3];
            C1D2DString assayCompoundNames = (C1D2DString)input[4];
            C2DCalibrationModel standCurve = (C2DCalibrationModel)input[5];
            C1D2DDouble fCq = (C1D2DDouble)input[6];

            C1D2DDouble dilutionFactor = (C1D2DDouble)output[0];

            int iNumXWells = m_iNumXWells;
            int iNumYWells = m_iNumYWells;

            // quantity
            ArrayList dim2D = new ArrayList();
            dim2D.Add(iNumXWells);
            dim2D.Add(iNumYWells);

            for (int j = 1; j < m_iNumColors; ++j)
            {
                if (dilutionFactor.m_data[j] == null)
                {
                    dilutionFactor.m_data[j] = new C2DDouble(dim2D);
                    dilutionFactor.m_data[j].Init();
                }
            }

            for (int j = 1; j < m_iNumColors; ++j)
            {
                // Slot of this color's slope in the model row; its intercept sits at the next
                // slot.
                int stdCurveIndex = (j - 1) * 2;
                for (int i = 0; i < iNumXWells; ++i)
                {
                    for (int ii = 0; ii < iNumYWells; ++ii)
                    {
                        if (fCq.m_data[j].m_data[i, ii] != DataAnalysisConstants.INVALID_CT_VALUE) // invalid ct in channel
                        {

                            double invalue = -1;
                            // A zero slope, including the zeros left by skipped or failed fits,
                            // leaves -1; a NaN slope also fails this test.
                            if (Math.Abs(standCurve.m_data[i][stdCurveIndex]) > 0)
                            {
                                invalue = ((double)1 / standCurve.m_data[i][stdCurveIndex]) * (fCq.m_data[j].m_data[i, ii] - standCurve.m_data[i][1 + stdCurveIndex]);
                                // Clamping the exponent to [-100, 100] keeps 10^x between 1e-100
                                // and 1e100. For example, slope -3.3, intercept 40 and Cq 26.8
                                // give (26.8 - 40) / -3.3 = 4, so the result is 1e4.
                                if (invalue > 100)
                                {
                                    invalue = 100;
                                }
                                else if (invalue < -100)
                                {
                                    invalue = -100;
                                }
                                invalue = Math.Pow(10, invalue);
                            }  
        
                            dilutionFactor.m_data[j].m_data[i, ii] = invalue;
                        }
                        else
                        {
                            dilutionFactor.m_data[j].m_data[i, ii] = -1;
                        }
                    }
                }
            }




            return eAnalysisERROR.Success;
        }


        /// <summary>
        /// Computes Cq for each well and color from fluorescence and a threshold table. Results
        /// below 0.1 are treated as no crossing and set to INVALID_CT_VALUE. When output has a
        /// second grid, that grid gets the threshold used for each well.
        /// </summary>
        public eAnalysisERROR Ct(System.Collections.ArrayList input, ref System.Collections.ArrayList output, System.Collections.ArrayList pars)
        {
            C2D2DDouble data1 = (C2D2DDouble)input[0];
            C2DDouble threshold = (C2DDouble)input[1];

            C1D2DDouble Cq = (C1D2DDouble)output[0];
            C1D2DDouble Fq = null;
            if (output.Count > 1)
            {
                Fq = (C1D2DDouble)output[1];
            }
            // Decides whether column k of the threshold table indexes panels (blocks) or X wells;
            // the two branches below read it differently.
            bool isPanelBased = IsCtThresholdPanelBased(threshold);

            ArrayList dim2D = new ArrayList();
            dim2D.Add(m_iNumXWells);
            dim2D.Add(m_iNumYWells);

            // Allocates any missing Cq grid, and Fq grid when present, before the native call
            // fills them.
            for (int j = 1; j < m_iNumColors; ++j)
            {
                if (Cq.m_data[j] == null)
                {
                    Cq.m_data[j] = new C2DDouble(dim2D);
                    Cq.m_data[j].Init();
                }
                if (Fq !=null && Fq.m_data[j] == null)
                {
                    Fq.m_data[j] = new C2DDouble(dim2D);
                    Fq.m_data[j].Init();
                }
            }
            if (isPanelBased)
            {
                int nPanels = m_chipRun.GetBlockCount();
                for (int k = 1; k < m_iNumColors; ++k)
                {
                    for (int panel = 0; panel < nPanels; ++panel)
                    { 
                        int xMin=0, yMin=0, xMax=0, yMax=0;
                        m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(panel, ref xMin, ref yMin, ref xMax, ref yMax);
                        // Computes Cq only inside this panel's bounding box, using the panel's
                        // threshold for color k.
                        m_chiprunWrapper.CtPanel(threshold.m_data[k,panel], k, xMin, yMin, xMax, yMax, data1, Cq);

                        // Bounds are inclusive, and the loop variable j here is the Y index, not a
                        // color.
                        for (int i = xMin; i <= xMax; i++)
                        {
                            for (int j = yMin; j <= yMax; j++)
                            {
                                // Values below 0.1 are treated as zero, so that wells that never
                                // crossed the threshold get the invalid marker.
                                if (Cq.m_data[k].m_data[i, j] < 0.1) // aka is zero
                                {
                                    Cq.m_data[k].m_data[i, j] = DataAnalysisConstants.INVALID_CT_VALUE; // invalid ct
                                }
                                if (Fq != null)
                                {
                                    Fq.m_data[k].m_data[i, j] = threshold.m_data[k, panel];
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Computes Cq for the whole grid in one native call. In this branch, column i of
                // the threshold table is the X well.
                m_chiprunWrapper.Ct(threshold, data1, Cq);

                // zero Cq -> make this 999
                for (int k = 1; k < m_iNumColors; ++k)
                {
                    for (int i = 0; i < m_iNumXWells; i++)
                    {
                        for (int j = 0; j < m_iNumYWells; ++j)
                        {
                            if (Cq.m_data[k].m_data[i, j] < 0.1) // aka is zero
                            {
                                Cq.m_data[k].m_data[i, j] = DataAnalysisConstants.INVALID_CT_VALUE; // invalid ct
                            }
                            if (Fq != null)
                            {
                                // Every Y well in a column is recorded with that column's
                                // threshold.
                                Fq.m_data[k].m_data[i, j] = threshold.m_data[k, i];
                            }
                        }
                    }
                }
            }

            
            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Removes the baseline through the native wrapper and produces baseline-corrected
        /// fluorescence in output[0] and thresholds in output[1]. pars[2] and pars[3] must be boxed
        /// ints.
        /// </summary>
        public eAnalysisERROR BaselineRemoval(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C2D2DDouble fluor = (C2D2DDouble)input[0];
            C1D2DInt badChamber = (C1D2DInt)input[1];
            C1D2DDouble initialCq = (C1D2DDouble)input[2];
            C2D2DDouble fluorB = (C2D2DDouble)output[0];
            C1D2DDouble threshold = (C1D2DDouble)output[1];
            // Grid size comes from the shoot 0, color 1 entry of fluor, so that entry must exist.
            ArrayList dim = ((ZenrevioData_base)(fluor.m_data[0, 1])).Dim;

            for (int j = 1; j < m_iNumColors; j++)
            {
                for (int i = 0; i < m_iNumShoots; ++i)
                {
                    if (fluorB.m_data[i, j] == null)
                    {
                        fluorB.m_data[i, j] = new C2DDouble(dim);
                        fluorB.m_data[i, j].Init();
                    }
                }

                if (threshold.m_data[j] == null)
                {
                    threshold.m_data[j] = new C2DDouble(dim);
					threshold.m_data[j].Init();
                }
            }
            int nStoredBaseline = (int)pars[2];
            int nCalculateBaseline = (int) pars[3];
            // A negative count means the baseline is computed over all shoots.
            if (nCalculateBaseline < 0)
            {
                nCalculateBaseline = m_iNumShoots;
            }

            // Clears the cached method name, so that a later Constant or Linear call recomputes
            // instead of reusing outputs this call has just overwritten.
            szLastBaselineRemoveMethod = "";
            m_chiprunWrapper.BaselineRemovalAndThresholds(nStoredBaseline, nCalculateBaseline, fluor, badChamber, initialCq, fluorB, threshold);

            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Removes a constant baseline over all shoots. The call is skipped when the previous
        /// removal was also Constant at the same quality threshold.
        /// </summary>
        public eAnalysisERROR BaselineConstantRemoval(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            // The cache check compares only the method name and the threshold, so a skip keeps
            // whatever output grids the earlier call left behind.
            if (szLastBaselineRemoveMethod == "Constant" &&
                dLastQualityScore == m_fw.QualityThreshold())
            {
                return eAnalysisERROR.Success;
            }
            szLastBaselineRemoveMethod = "Constant";
            dLastQualityScore = m_fw.QualityThreshold();

            C2D2DDouble fluor = (C2D2DDouble)input[0];
            C1D2DInt badChamber = (C1D2DInt)input[1];
            C1D2DDouble initialCq = (C1D2DDouble)input[2];
            C2D2DDouble fluorB = (C2D2DDouble)output[0];
            C1D2DDouble threshold = (C1D2DDouble)output[1];
            // Size of the output grids, taken from the shoot 0, color 1 fluorescence entry; the
            // constant remover runs over shoots 0 to m_iNumShoots right after allocation.
            ArrayList dim = ((ZenrevioData_base)(fluor.m_data[0, 1])).Dim;

            for (int j = 1; j < m_iNumColors; j++)
            {
                for (int i = 0; i < m_iNumShoots; ++i)
                {
                    if (fluorB.m_data[i, j] == null)
                    {
                        fluorB.m_data[i, j] = new C2DDouble(dim);
                        fluorB.m_data[i, j].Init();
                    }
                }

                if (threshold.m_data[j] == null)
                {
                    threshold.m_data[j] = new C2DDouble(dim);
                    threshold.m_data[j].Init();
                }
            }

            // call constant baseline remover
            m_chiprunWrapper.BaselineConstantRemovalAndThresholds(0, m_iNumShoots, fluor, badChamber, initialCq, fluorB, threshold);

            return eAnalysisERROR.Success;
        }

        /// <summary>
        /// Removes a linear baseline, using the same name-and-threshold cache as the constant
        /// method. pars[0] and pars[1], both boxed ints, are passed to the native remover.
        /// </summary>
        public eAnalysisERROR BaselineLinearRemoval(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            if (szLastBaselineRemoveMethod == "Linear" &&
                dLastQualityScore == m_fw.QualityThreshold())
            {
                return eAnalysisERROR.Success;
            }
            szLastBaselineRemoveMethod = "Linear";
            dLastQualityScore = m_fw.QualityThreshold();


            C2D2DDouble fluor = (C2D2DDouble)input[0];
            C1D2DInt badChamber = (C1D2DInt)input[1];
            C1D2DDouble initialCq = (C1D2DDouble)input[2];
            C2D2DDouble fluorB = (C2D2DDouble)output[0];
            C1D2DDouble threshold = (C1D2DDouble)output[1];

            int stop = (int)(pars[0]);
            int num = (int)(pars[1]);

            ArrayList dim = ((ZenrevioData_base)(fluor.m_data[0, 1])).Dim;

            for (int j = 1; j < m_iNumColors; j++)
            {
                for (int i = 0; i < m_iNumShoots; ++i)
                {
                    if (fluorB.m_data[i, j] == null)
                    {
                        fluorB.m_data[i, j] = new C2DDouble(dim);
                        fluorB.m_data[i, j].Init();
                    }
                }

                if (threshold.m_data[j] == null)
                {
                    threshold.m_data[j] = new C2DDouble(dim);
                    threshold.m_data[j].Init();
                }
            }

            // call linear removal
            if (m_chipRun.ApplicationType == VelnoRiaApplications.SNP)
            {
                // For SNP runs each block is processed on its own. index runs from 0 to
                // rows*cols-1 with X varying fastest, and each block's bounding box is looked up
                // from that index.
                int index = 0;
                for (int nPanelRows = 0; nPanelRows < m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y; ++nPanelRows)  
                {
                    for (int nPanelCols = 0; nPanelCols < m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X; ++nPanelCols) 
                    {
                        int xMin, yMin, xMax, yMax;
                        yMax = xMax = yMin = xMin = 0;

                        m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(index,ref xMin, ref yMin,ref xMax,ref yMax);

                        m_chiprunWrapper.DIDBlockBaselineLinearRemovalAndThresholds(xMin, yMin, xMax, yMax, m_iNumXWells,  m_iNumYWells, 
													0, m_iNumShoots, stop, num, fluor, badChamber, initialCq, m_fw.QualityThreshold(), fluorB, threshold);
                        ++index;
                    }
                }                
            } 
            else
            {
                // Runs the sample-based linear removal over the whole grid and all shoots in one
                // native call.
                m_chiprunWrapper.BaselineSampleBasedLinearRemovalAndThresholds(0, m_iNumShoots, stop, num, fluor, badChamber, initialCq, m_fw.QualityThreshold(), fluorB, threshold, false);
            }
          
            return eAnalysisERROR.Success;
        }

        

    }
      
}
