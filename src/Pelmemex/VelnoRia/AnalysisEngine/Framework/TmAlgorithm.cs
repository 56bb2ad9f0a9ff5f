/*
 * Converts melting-curve ratio data, indexed by cycle and color, into negated first derivatives
 * and per-color cycle ranges for each assay column or chip block. CalculateDerivative drives the
 * work. For each color from 1 upward and each selected assay or block, it loads a working curve
 * matrix, fData. In Tm analysis fData is the raw ratio; otherwise it is Gaussian-smoothed,
 * range-detected, baseline-corrected and normalized. A Savitzky-Golay derivative is then written
 * into dfData and its negation goes to the output. fData and dfData are shared scratch fields
 * rebuilt for every assay or block, so the helpers must run in the order CalculateDerivative and
 * FirstDerivativesPreprocessor call them. Ranges pass to and from the run's TmAnalysisRanges
 * parameter by converting between temperatures and cycle indices.
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.Common;


namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// Construct an instance, then call Initialize once to build the Gaussian and Savitzky-Golay
    /// kernels, before calling CalculateDerivative. Every smoothing, derivative and range-detection
    /// step reads the kernels and sizes set there. Calls on one instance must not overlap, because
    /// fData and dfData are instance fields overwritten for each assay or block.
    /// </summary>
    public class TmAlgorithm
    {
        #region Local member variables and constants
        /// <summary>
        /// Values below this count as zero. It guards the edge-window moment ratio and the Gaussian
        /// weight sum, tests the exponential fit inputs, and floors the median range used for
        /// normalization.
        /// </summary>
        private const double EPSILON = 0.000000000001d;
        /// <summary>
        /// Flat-run threshold on dff, the Savitzky-Golay-filtered relative derivative divided by
        /// its largest magnitude. Because dff lies in [-1, 1], a cycle counts toward a run when its
        /// magnitude is at most 1% of that sample's peak.
        /// </summary>
        private const double runLengthThreshold = 0.01;
        /// <summary>
        /// Supplies the block count, the image-to-reagent mapping, chamber geometry, the melting
        /// temperature grid and, cast to IParameterStore, the TmAnalysisRanges entries that are
        /// read and written here.
        /// </summary>
        ChipRun chipRun;
        /// <summary>
        /// Used here only to compute the Savitzky-Golay coefficients in SetupSavitzkyGolayFilter.
        /// </summary>
        ChipRunWrapper chipRunWrapper;
        CZenrevioAlgFW fw;
        /// <summary>
        /// The MinValue and NaN starting values are placeholders that the constructor always
        /// overwrites.
        /// </summary>
        int numberOfCycles = System.Int32.MinValue;
        int numberOfColors = System.Int32.MinValue;
        int numberOfXWells = System.Int32.MinValue;
        int numberOfYWells = System.Int32.MinValue;
        /// <summary>
        /// Temperature grid: cycle n corresponds to minT + n * incT. CalculateDerivative uses it to
        /// turn each color's temperature range into default cycle bounds.
        /// </summary>
        double minT = System.Double.NaN;
        double maxT = System.Double.NaN;
        double incT = System.Double.NaN;
        /// <summary>
        /// When true, RangeDetection ignores any stored TmAnalysisRanges entry and always runs
        /// automatic detection.
        /// </summary>
        bool forceAutoDetection = false;
        /// <summary>
        /// Chooses the run-counting direction and which bound each detection pass sets. When true,
        /// runs are counted forward, the first pass sets lowerBound and the second sets upperBound.
        /// When false, runs are counted backward and the two passes swap roles.
        /// </summary>
        bool unlabeledProbeMethod = true;
        /// <summary>
        /// When true, CalculateDerivative differentiates the unsmoothed ratio and takes ranges only
        /// from stored entries. It then skips smoothing, range detection, baseline removal and
        /// normalization.
        /// </summary>
        bool tmAnalysis = false;
        #endregion


        /// <summary>
        /// Stores references and dimensions only; no kernels are built here, so Initialize must
        /// follow before any derivative is computed.
        /// </summary>
        public TmAlgorithm(ChipRun chipRun, ChipRunWrapper chipRunWrapper, CZenrevioAlgFW fw, int numberOfCycles, int numberOfColors, int numberOfXWells, int numberOfYWells,
            double minT, double maxT, double incT, bool forceAutoDetection, bool unlabeledProbeMethod, bool tmAnalysis
            )
        {
            this.chipRun = chipRun;
            this.chipRunWrapper = chipRunWrapper;
            this.fw = fw;
            this.numberOfCycles = numberOfCycles;
            this.numberOfColors = numberOfColors;
            this.numberOfXWells = numberOfXWells;
            this.numberOfYWells = numberOfYWells;
            this.minT = minT;
            this.maxT = maxT;
            this.incT = incT;
            this.forceAutoDetection = forceAutoDetection;
            this.unlabeledProbeMethod = unlabeledProbeMethod;
            this.tmAnalysis = tmAnalysis;
        }

        /// <summary>
        /// Builds both kernels. leftFilterSize and rightFilterSize are read from the caller but,
        /// although passed by ref, are never written back. When the polynomial degree forces a
        /// wider window, the widened sizes live only in the fields.
        /// </summary>
        public void Initialize(int filterHalfLength, double sigmaInCycles,
            int orderOfDerivatives, int degreeOfPolynomials,
            ref int leftFilterSize, ref int rightFilterSize)
        {
            SetupGaussianFilter(filterHalfLength, sigmaInCycles);
            SetupSavitzkyGolayFilter(orderOfDerivatives, degreeOfPolynomials, ref leftFilterSize, ref rightFilterSize);
        }

        /// <summary>
        /// Shape of the Gaussian kernel set by SetupGaussianFilter: 2 * half + 1 weights that sum
        /// to 1, centered at index gaussianFilterHalfSize.
        /// </summary>
        private int gaussianFilterHalfSize = System.Int32.MinValue;
        private int gaussianFilterSize = System.Int32.MinValue;
        double[] gaussian = null;
        /// <summary>
        /// Savitzky-Golay half widths actually in use. They can exceed the values passed to
        /// Initialize, and savitzkyGolay holds leftFilterSize + rightFilterSize + 1 coefficients
        /// with its center at index leftFilterSize.
        /// </summary>
        int leftFilterSize = System.Int32.MinValue;
        int rightFilterSize = System.Int32.MinValue;
        double[] savitzkyGolay = null;

        /// <summary>
        /// Working curves for the current assay or block, with one row per well and one column per
        /// cycle. A row is a y well on single-block chips and a block-local chamber on multi-block
        /// chips. fData holds intensities and dfData their first derivative; both are reallocated
        /// for each assay or block.
        /// </summary>
        double[,] fData = null;
        double[,] dfData = null;

        
        /// <summary>
        /// Processes each color from 1 upward and each assay column (single-block chip) or block
        /// (multi-block chip). An assayOrBlockIndex of -1 selects all of them; otherwise
        /// mappedDirtyAssayFlags, indexed by attribute, picks them and must cover every attribute.
        /// For each selected one it stores cycle bounds at [color, attribute] in the two bound
        /// outputs and writes the negated derivative into derivative. Unselected attributes keep
        /// the values derivative already held.
        /// </summary>
        public void CalculateDerivative(int assayOrBlockIndex,
            bool[] mappedDirtyAssayFlags,
            C2D2DDouble ratio,
            C2DString sampleType,
            C2D2DDouble derivative,
            C2D2DDouble origionalDerivative,
            C2DDouble assayRange2DLowerBound,
            C2DDouble assayRange2DUpperBound)
        {
            // Allocates any missing per-cycle, per-color output matrix with the ratio's
            // dimensions, so the writes below never meet a null matrix. Matrices that already
            // exist keep their values.
            this.InitializeOutputDerivativeData(ratio, derivative);                

            int lowerBound = 0;
            int upperBound = 0;
            
            // Color 0 is never processed, which is why probe types and reagents are indexed
            // elsewhere with c - 1.
            for (int x = 1; x < numberOfColors; ++x)
            {
                // lowerRange and upperRange start at the full minT..maxT span and are passed by
                // ref to MeltingTMRange for color x. The truncating conversion then clamps them
                // into [0, numberOfCycles - 1]. With minT 60, incT 0.5 and a range of 65.3 to 90,
                // the bounds are 10 and 60, and 60 is clamped to 59 when there are 60 cycles.
                double lowerRange = minT;
                double upperRange = maxT;
                fw.MeltingTMRange(x, ref lowerRange, ref upperRange);
                int lowerBoundDefault = Math.Max(0, (int)((lowerRange - minT) / incT));
                int upperBoundDefault = Math.Min(numberOfCycles - 1, (int)((upperRange - minT) / incT));

                // A single-block chip is processed per assay column, numberOfXWells of them; any
                // other chip is processed per block.
                int attributeLimit = chipRun.GetBlockCount();
                if (attributeLimit == 1)
                {
                    attributeLimit = numberOfXWells;
                }

                for (int i = 0; i < attributeLimit; ++i)
                {
                    if (assayOrBlockIndex == -1 || mappedDirtyAssayFlags[i])
                    {
                        // Bounds restart from the color defaults for each attribute, so one
                        // attribute's stored or detected range does not carry into the next.
                        lowerBound = lowerBoundDefault;
                        upperBound = upperBoundDefault;

                        // Tm analysis uses the raw ratio and replaces the defaults only with a
                        // stored range. The other branch may detect and store a new range, and it
                        // rewrites fData through the whole preprocessing chain.
                        if (tmAnalysis)
                        {
                            //this is Tm analysis, where previous step was ND1 or ND2
                            GetFData(ratio, x, i);
                            GetAssayRange(x, i, ref lowerBound, ref upperBound);
                        }
                        else
                        {
                            FirstDerivativesPreprocessor(sampleType, ratio, x, i, ref lowerBound, ref upperBound, origionalDerivative);
                        }
                        // The bounds recorded are those in force after preprocessing, expressed as
                        // cycle indices.
                        assayRange2DLowerBound.m_data[x, i] = lowerBound;
                        assayRange2DUpperBound.m_data[x, i] = upperBound;

                        // Runs after preprocessing, so the output derivative is taken from the
                        // final fData (baseline-corrected and normalized when not in Tm analysis).
                        // It is not the derivative FirstDerivativesPreprocessor computed first.
                        CalculateNegativeFirstDerivatives(derivative, x, i);
                    }
                }
            }
        }

        /// <summary>
        /// The run's reagent index is 1-based; subtracting 1 makes it 0-based. A run value of 0
        /// becomes -1, which GetAssayRange treats as no reagent.
        /// </summary>
        private int GetReagentIndexFromImageIndex(int imageIndex)
        {
            return chipRun.GetReagentIndexFromImageIndex(imageIndex) - 1;
        }

        /// <summary>
        /// Picks the entry naming scheme. It returns true only for melting-curve application data
        /// whose analysis type is not GenotypingDiploid, and those entries are keyed by probe type
        /// and inlet number. It returns false for a missing run, missing or other application data,
        /// and diploid genotyping.
        /// </summary>
        private bool UsesInletRangesParameter()
        {
            if (chipRun == null)
            {
                return false;
            }

            if (chipRun.ApplicationData == null)
            {
                return false;
            }

            MeltingCurveAppData applicationData = chipRun.ApplicationData as MeltingCurveAppData;
            if (applicationData == null)
            {
                return false;
            }

            if (applicationData.AnalysisType != MeltingCurveAnalysisType.GenotypingDiploid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the default bounds with the stored TmAnalysisRanges entry for color c and this
        /// assay or block, if one exists, and otherwise leaves them unchanged. Unlike
        /// RangeDetection, it does not check NeedsInitialization, so any entry that exists is
        /// applied.
        /// </summary>
        private void GetAssayRange(int c, int attributeIndex, ref int lowerBound, ref int upperBound)
        {
            int reagentIndex = -1;
            // On a single-block chip the attribute is an image index mapped to a reagent. On a
            // multi-block chip the block index itself serves as the reagent index.
            if (chipRun.GetBlockCount() == 1)
            {
                int assayIndex = attributeIndex;
                reagentIndex = GetReagentIndexFromImageIndex(assayIndex);
            }
            else
            {
                reagentIndex = attributeIndex;
            }
            if (reagentIndex == -1)
            {
                return;
            }

            // If the run is not a parameter store, or has no parameters or no TmAnalysisRanges,
            // the default bounds stay as they are.
            IParameterStore iparameterStore = chipRun as IParameterStore;
            if (iparameterStore != null && iparameterStore.Params != null)
            {
                Parameter tmAnalysisRangesParameter = iparameterStore.Params[BaseParameters.TmAnalysisRanges];
                if (tmAnalysisRangesParameter != null)
                {
                    Parameter tmAnalysisRangesIndividualInletParameter = null;

                    if (this.UsesInletRangesParameter() == true)
                    {
                        // Entry names take the form "probe type::suffix", with the color shifted
                        // down by one. The suffix is the 1-based inlet number here. Otherwise it
                        // is the reagent name when the inlet has a reagent mix, and the run's
                        // inlet name when it does not.
                        string name = string.Format("{0}::{1}", chipRun.probeTypeArray[c - 1].Name, reagentIndex + 1);
                        tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                    }
                    else
                    {
                        ReagentMix reagentMix = chipRun.GetReagentMixByInlet(reagentIndex + 1);
                        if (reagentMix != null)
                        {
                            string name = string.Format("{0}::{1}", 
                                reagentMix.ReagentArray[c - 1].GetProbeTypeName(), 
                                reagentMix.ReagentArray[c - 1].Name);
                            tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                        }
                        else
                        {
                            string inletName = chipRun.GetReagentInletIndexName(reagentIndex + 1, true);
                            string name = string.Format("{0}::{1}", chipRun.probeTypeArray[c - 1].Name, inletName);
                            tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                        }
                    }
                    
                    if (tmAnalysisRangesIndividualInletParameter != null)
                    {
                        // The entry holds a temperature pair: DoubleValue is the lower temperature
                        // and MaxDoubleValue the upper one.
                        double lowerRange = tmAnalysisRangesIndividualInletParameter.DoubleValue;
                        double upperRange = tmAnalysisRangesIndividualInletParameter.MaxDoubleValue;

                        double lowerBoundDefault = 0.0;
                        double upperBoundDefault = 0.0;
                        double incT = 0.0;
                        // The run reports the upper temperature first, then the lower one and the
                        // step, so lowerBoundDefault receives the temperature of cycle 0. This
                        // local incT hides the field of the same name.
                        chipRun.GetMeltingTemperatureRange(ref upperBoundDefault, ref lowerBoundDefault, ref incT);
                        // Temperatures become cycle indices by rounding. With a start of 60 and a
                        // step of 0.5, a stored 65.2 gives round(10.4) = 10.
                        lowerBound = (int)Math.Round((lowerRange - lowerBoundDefault) / incT);
                        upperBound = (int)Math.Round((upperRange - lowerBoundDefault) / incT);
                    
                        // Swaps reversed bounds and clamps both into [0, numberOfCycles - 1]
                        // before they serve as array indices.
                        ConstrainBounds(ref lowerBound, ref upperBound);
                    
                        // Writes back the temperatures of the chosen cycles, snapping the stored
                        // range onto the grid. Cycle 10 becomes 10 * 0.5 + 60 = 65.0.
                        tmAnalysisRangesIndividualInletParameter.Value = (lowerBound * incT + lowerBoundDefault);
                        tmAnalysisRangesIndividualInletParameter.MaxValue = (upperBound * incT + lowerBoundDefault);
                    }
                }
            }            
        }

        /// <summary>
        /// Recomputes dfData from the current fData and stores its negation in derivative[cycle,
        /// color]. On a single-block chip, y well i of assay column attributeIndex goes to
        /// [assayIndex, i]. On a multi-block chip the block's bounding box is walked x-major and
        /// then by y. This is the same order GetFData used to fill the rows, so each row maps back
        /// to its chip coordinates.
        /// </summary>
        private void CalculateNegativeFirstDerivatives(C2D2DDouble derivative, int c, int attributeIndex)
        {
            CalculateFirstDerivatives(attributeIndex);

            if (chipRun.GetBlockCount() == 1)
            {
                int assayIndex = attributeIndex;

                for (int i = 0; i < numberOfYWells; ++i)
                {
                    for (int j = 0; j < numberOfCycles; ++j)
                    {
                        derivative.m_data[j, c].m_data[assayIndex, i] = -dfData[i, j];
                    }
                }

            }
            else
            {
                int blockIndex = attributeIndex;

                int minX = -1, minY = -1, maxX = -1, maxY = -1;
                // The bounding box must hold exactly as many chambers as dfData has rows (chambers
                // per block in X times Y), and the index walk below depends on that.
                chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(blockIndex, ref minX, ref minY, ref maxX, ref maxY);

                int index = 0;
                for (int i = minX; i <= maxX; ++i)
                {
                    for (int j = minY; j <= maxY; ++j)
                    {
                        for (int k = 0; k < numberOfCycles; ++k)
                        {
                            derivative.m_data[k, c].m_data[i, j] = -dfData[index, k];
                        }
                        ++index;
                    }
                }
            }
        }


        /// <summary>
        /// Applies the Savitzky-Golay kernel along the cycles of every fData row to produce dfData.
        /// Interior cycles use the full kernel. Within a half width of either end, the window
        /// shrinks symmetrically and the sum is rescaled. Cycle 0 is finally replaced by a value
        /// built from cycles 1 to 4, so numberOfCycles must be at least 5.
        /// </summary>
        private void CalculateFirstDerivatives(int attributeIndex)
        {
            #region Initialize dfData
            if (chipRun.GetBlockCount() == 1)
            {
                dfData = new double[numberOfYWells, numberOfCycles];
            }
            else
            {
                int assayNum = chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X *
                               chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                dfData = new double[assayNum, numberOfCycles];
            }
            #endregion
            // innerProdc is the first moment of the kernel's right half: the sum of
            // savitzkyGolay[leftFilterSize + d] * d for d = 1 .. rightFilterSize. Edge windows
            // compute the same moment over the coefficients they use and scale their sum by the
            // ratio of the two.
            double innerProdc = 0;
            double innerProd2;
            int endSlice;
            for (endSlice = (leftFilterSize + 1); endSlice < (leftFilterSize + rightFilterSize + 1); ++endSlice)
            {
                innerProd2 = (double)(endSlice - leftFilterSize);
                innerProdc += savitzkyGolay[endSlice] * innerProd2;
            }

            if (chipRun.GetBlockCount() == 1)
            {
                for (int j = 0; j < numberOfYWells; ++j)
                {
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        dfData[j, i] = 0;
                        #region left side and right side:Do not reach leftWindowSize and rightWindowSize
                        // Near an end, the window narrows to currentLeftFilterSize on each side
                        // and starts at kernel index shiftOffset, so only the central coefficients
                        // are applied. With leftFilterSize 3 and i = 1, shiftOffset is 2, the
                        // window covers cycles 0..2 and uses savitzkyGolay[2..4]. With 20 cycles,
                        // i = 18 also gives shiftOffset 2, now over cycles 17..19.
                        if (i < leftFilterSize || i > numberOfCycles - 1 - rightFilterSize)
                        {
                            int shiftOffset = 0;
                            int currentLeftFilterSize = leftFilterSize;
                            double innerProd1 = 0;
                            if (i < currentLeftFilterSize)
                            {
                                shiftOffset = currentLeftFilterSize - i;
                            }
                            else if (i > numberOfCycles - 1 - currentLeftFilterSize)
                            {
                                shiftOffset = i - (numberOfCycles - 1 - currentLeftFilterSize);
                            }
                            if (shiftOffset != 0)
                            {
                                currentLeftFilterSize = currentLeftFilterSize - shiftOffset;
                            }


                            endSlice = shiftOffset;
                            innerProd2 = 0;
                            // Only coefficients right of the kernel center (endSlice >
                            // leftFilterSize) add to innerProd1, each weighted by its distance 1,
                            // 2, ... from the center, mirroring innerProdc. In the i = 1 example,
                            // innerProd1 is savitzkyGolay[4] * 1.
                            for (int k = i - currentLeftFilterSize; k <= (i + currentLeftFilterSize); ++k)
                            {
                                if (endSlice > leftFilterSize)
                                {
                                    innerProd2 += 1; //index = innerProd2
                                    innerProd1 += savitzkyGolay[endSlice] * innerProd2;
                                }
                                dfData[j, i] += (savitzkyGolay[endSlice] * fData[j, k]);
                                endSlice += 1;
                            }

                            // The rescale is skipped when the truncated moment is not positive. At
                            // i = 0, for example, the window is the center coefficient alone, so
                            // innerProd1 stays 0 and the raw sum is kept.
                            if (innerProd1 > EPSILON)
                            {
                                double quad = innerProdc / innerProd1;
                                dfData[j, i] *= quad;
                            }

                        }
                        #endregion
                        else
                        {
                            // Interior cycles have the full window, i - leftFilterSize .. i +
                            // rightFilterSize, and coefficient e multiplies fData at cycle i -
                            // leftFilterSize + e.
                            endSlice = 0;
                            for (int k = i - leftFilterSize; k <= (i + rightFilterSize); ++k)
                            {
                                dfData[j, i] += (savitzkyGolay[endSlice++] * fData[j, k]);
                            }
                        }
                    }
                    // Cycle 0 is overwritten with a fixed weighted combination of the derivatives
                    // at cycles 1 to 4, replacing its single-point edge value.
                    dfData[j, 0] = (0.257 * dfData[j, 1] - 0.086 * dfData[j, 2] - 0.143 * dfData[j, 3] + 0.086 * dfData[j, 4]) / 0.886;
                }
            }
            else
            {
                // Same computation for a multi-block chip. Rows are block-local chambers in the
                // bounding-box order GetFData used, and localIndex advances once per chamber.
                int blockIndex = attributeIndex;

                int minX = -1, minY = -1, maxX = -1, maxY = -1;
                chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(blockIndex, ref minX, ref minY, ref maxX, ref maxY);

                int localIndex = 0;
                for (int i = minX; i <= maxX; ++i)
                {
                    for (int j = minY; j <= maxY; ++j)
                    {
                        for (int k = 0; k < numberOfCycles; ++k)
                        {
                            dfData[localIndex, k] = 0;
                            #region left side and right side:Do not reach leftWindowSize and rightWindowSize
                            if (k < leftFilterSize || k > numberOfCycles - 1 - rightFilterSize)
                            {
                                int shiftOffset = 0;
                                int currentLeftFilterSize = leftFilterSize;
                                double innerProd1 = 0;
                                if (k < currentLeftFilterSize)
                                {
                                    shiftOffset = currentLeftFilterSize - k;
                                }
                                else if (k > numberOfCycles - 1 - currentLeftFilterSize)
                                {
                                    shiftOffset = k - (numberOfCycles - 1 - currentLeftFilterSize);
                                }
                                if (shiftOffset != 0)
                                {
                                    currentLeftFilterSize = currentLeftFilterSize - shiftOffset;
                                }

                                endSlice = shiftOffset;
                                innerProd2 = 0;
                                for (int m = k - currentLeftFilterSize; m <= (k + currentLeftFilterSize); ++m)
                                {
                                    if (endSlice > leftFilterSize)
                                    {
                                        innerProd2 += 1; //index = innerProd2
                                        innerProd1 += savitzkyGolay[endSlice] * innerProd2;
                                    }
                                    dfData[localIndex, k] += (savitzkyGolay[endSlice] * fData[localIndex, m]);
                                    endSlice += 1;
                                }

                                if (innerProd1 > EPSILON)
                                {
                                    double quad = innerProdc / innerProd1;
                                    dfData[localIndex, k] *= quad;
                                }

                            }
                            #endregion
                            else
                            {
                                endSlice = 0;
                                for (int m = k - leftFilterSize; m <= (k + rightFilterSize); ++m)
                                {
                                    dfData[localIndex, k] += (savitzkyGolay[endSlice++] * fData[localIndex, m]);
                                }
                            }
                        }
                        dfData[localIndex, 0] = (0.257 * dfData[localIndex, 1] - 0.086 * dfData[localIndex, 2] - 0.143 * dfData[localIndex, 3] + 0.086 * dfData[localIndex, 4]) / 0.886;
                        ++localIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Fills gaussian with exp(-(x / sigmaInCycles)^2) for offsets x = -half .. half, then
        /// divides by the total so the weights sum to 1. With a half length of 2 and sigma 1, the
        /// raw weights are about 0.018, 0.368, 1, 0.368 and 0.018 (sum 1.772), giving a center
        /// weight near 0.564.
        /// </summary>
        private void SetupGaussianFilter(int filterHalfLength, double sigmaInCycles)
        {
            gaussianFilterHalfSize = filterHalfLength;
            gaussianFilterSize = 2 * gaussianFilterHalfSize + 1;
            gaussian = new double[gaussianFilterSize];
            double sum = 0.0;
            for (int i = 0; i < gaussianFilterSize; ++i)
            {
                double x = i - gaussianFilterHalfSize;
                double arg = Math.Pow(x / sigmaInCycles, 2.0);
                gaussian[i] = Math.Exp(-arg);
                sum += gaussian[i];
            }
            for (int i = 0; i < gaussianFilterSize; ++i)
            {
                gaussian[i] /= sum;
            }
        }

        /// <summary>
        /// Keeps the caller's sizes unless the polynomial degree needs more points than the window
        /// holds. In that case the window becomes symmetric with half width (int)((degree + 1) /
        /// 2.0 + 0.5). For sizes 1 and 1 (3 points) and degree 4, this gives a half width of 3 and
        /// 7 coefficients. The ref parameters are read but never assigned.
        /// </summary>
        private void SetupSavitzkyGolayFilter(int orderOfDerivatives, int degreeOfPolynomials,
            ref int leftFilterSize, ref int rightFilterSize)
        {
            this.leftFilterSize = leftFilterSize;
            this.rightFilterSize = rightFilterSize;

            int coefficientsSize = this.leftFilterSize + this.rightFilterSize + 1;

            if (degreeOfPolynomials > (coefficientsSize - 1))
            {
                coefficientsSize = degreeOfPolynomials + 1;
                this.leftFilterSize = (int)(((double)coefficientsSize) / 2.0 + 0.5);
                this.rightFilterSize = this.leftFilterSize;
                coefficientsSize = this.leftFilterSize * 2 + 1;
            }

            savitzkyGolay = new double[coefficientsSize];


            // Passes the field sizes, which may have been widened, so the coefficients fill the
            // whole kernel. The ref parameters keep the caller's original sizes.
            chipRunWrapper.LocalPolynomialRegressionCoefficients(savitzkyGolay,
                this.leftFilterSize, this.rightFilterSize, orderOfDerivatives, degreeOfPolynomials);
        }

        /// <summary>
        /// Creates and initializes only the matrices that are missing, leaving existing ones and
        /// their values alone. ratio must hold a matrix at every cycle for colors 1 and up, because
        /// its dimensions size each new output matrix.
        /// </summary>
        private void InitializeOutputDerivativeData(C2D2DDouble ratio, C2D2DDouble derivative)
        {
            for (int probeIndex = 1; probeIndex < numberOfColors; ++probeIndex)
            {
                for (int cycleIndex = 0; cycleIndex < numberOfCycles; ++cycleIndex)
                {
                    C2DDouble chamberRatio = (C2DDouble)ratio.m_data[cycleIndex, probeIndex];

                    if (derivative.m_data[cycleIndex, probeIndex] == null)
                    {
                        derivative.m_data[cycleIndex, probeIndex] = new C2DDouble(chamberRatio.Dim);
                        derivative.m_data[cycleIndex, probeIndex].Init();
                    }
                }
            }
        }

        private void SmoothEndCyclesDerivatives(int sampleCount, int numberOfEndPoints)
        {
            numberOfEndPoints = gaussian.Length / 2;

            double[] dfDataValues = new double[numberOfEndPoints];
            int dataIndex = 0;
            for (int i = numberOfCycles - numberOfEndPoints; i < numberOfCycles; ++i)
            {
                int n = 0;
                dfDataValues[dataIndex] = 0;
                double sum = 0;
                for (int j = i - numberOfEndPoints; j <= i + numberOfEndPoints; ++j)
                {
                    double temp = dfData[sampleCount, i];
                    if (j < numberOfCycles)
                    {
                        dfDataValues[dataIndex] += gaussian[n] * dfData[sampleCount, j];
                        sum += gaussian[n];
                    }
                    ++n;
                }
                dfDataValues[dataIndex] /= sum;
                ++dataIndex;
            }
            dataIndex = 0;
            for (int i = numberOfCycles - numberOfEndPoints; i < numberOfCycles; ++i)
            {
                dfData[sampleCount, i] = dfDataValues[dataIndex++];
            }
        }



        /// <summary>
        /// Runs the non-Tm chain for one color and one assay, and each step depends on the one
        /// before. It smooths into fData, differentiates into dfData and records that derivative as
        /// the original. It then picks cycle bounds, subtracts an exponential background from fData
        /// using dfData at the bounds, and rescales fData to a common intensity range. The caller
        /// differentiates the result again.
        /// </summary>
        private void FirstDerivativesPreprocessor(C2DString sampleType, 
            C2D2DDouble ratio, 
            int currentProbeIndx, 
            int currentAssayIndx, 
            ref int lowerBound, 
            ref int upperBound, 
            C2D2DDouble origionalDerivative)
        {

            // On multi-block chips fData is filled unsmoothed, in the block layout of GetFData.
            GaussianFiltering(ratio, currentProbeIndx, currentAssayIndx);  //smoothing fData            


            CalculateFirstDerivatives(currentAssayIndx);  //calculate dfData


            // Captured before baseline removal and normalization change fData, so
            // origionalDerivative keeps the derivative of the smoothed curve alone.
            SetOrigionalFirstOrderDerivative(currentProbeIndx, currentAssayIndx, ratio, origionalDerivative);


            // May replace lowerBound and upperBound with a stored or newly detected range. The
            // chosen bounds feed the next two steps and are also returned to the caller.
            RangeDetection(sampleType, currentProbeIndx, currentAssayIndx, ref lowerBound, ref upperBound);    


            bool[] validCurvesArray = RemoveBaselineMeltingCurveExponential(currentProbeIndx,
                                                                            currentAssayIndx,
                                                                            sampleType,
                                                                            lowerBound,  
                                                                            upperBound);   //remove baseline melting curves

            PerAssayNormalization(sampleType, lowerBound, upperBound, validCurvesArray);    //per-assay normalization
        }

        /// <summary>
        /// Writes the negated current dfData into origionalDerivative[cycle, color] at [assay, y
        /// well] for every y well. Missing matrices are allocated with ratio's dimensions, as
        /// InitializeOutputDerivativeData does for the main output.
        /// </summary>
        private void SetOrigionalFirstOrderDerivative(int currentProbeIndx, int currentAssayIndx, C2D2DDouble ratio, C2D2DDouble origionalDerivative)
        {
            for (int attributeIndex = 0; attributeIndex < numberOfYWells; ++attributeIndex)
            {
                for (int cycleIndex = 0; cycleIndex < numberOfCycles; ++cycleIndex)
                {
                    C2DDouble chamberRatio = (C2DDouble)ratio.m_data[cycleIndex, currentProbeIndx];

                    if (origionalDerivative.m_data[cycleIndex, currentProbeIndx] == null)
                    {
                        origionalDerivative.m_data[cycleIndex, currentProbeIndx] = new C2DDouble(chamberRatio.Dim);
                        origionalDerivative.m_data[cycleIndex, currentProbeIndx].Init();
                    }

                    origionalDerivative.m_data[cycleIndex, currentProbeIndx].m_data[currentAssayIndx, attributeIndex] = -dfData[attributeIndex, cycleIndex];
                }
            }
        }

        /// <summary>
        /// Fits an exponential background through the derivative values at the two bounds. Both
        /// values must be non-zero and their ratio below 1. Then a = ln(d_upper / d_lower) /
        /// (upperBound - lowerBound) and C = d_lower / a. For d_lower 2 and d_upper 0.5, twenty
        /// cycles apart, a = ln 0.25 / 20 ≈ -0.0693 and C ≈ -28.85. validCurve is only ever set to
        /// false here, so the caller must start it at true.
        /// </summary>
        private void CalculateExponentialCoefficients(int sampleIndex,
                                                        int lowerBound,
                                                        int upperBound,
                                                        ref bool validCurve,
                                                        ref double a,
                                                        ref double C)
        {
            if (Math.Abs(dfData[sampleIndex, lowerBound]) > EPSILON &&
                    Math.Abs(dfData[sampleIndex, upperBound]) > EPSILON &&
                    dfData[sampleIndex, upperBound] / dfData[sampleIndex, lowerBound] < 1)
            {
                a = Math.Log(dfData[sampleIndex, upperBound] / dfData[sampleIndex, lowerBound]) / (upperBound - lowerBound);
                C = dfData[sampleIndex, lowerBound] / a;
                try
                {
                    // Values of opposite sign give a negative ratio, which passes the test above,
                    // but Math.Log then returns NaN and the curve is marked invalid.
                    if (Double.IsNaN(a) || Double.IsNaN(C))
                    {
                        validCurve = false;
                        return;
                    }
                }
                catch
                {
                    validCurve = false;
                }
            }
            else
            {
                validCurve = false;
            }
        }

        /// <summary>
        /// Subtracts C * exp(a * (k - lowerBound)) from every cycle k of each valid fData row. The
        /// slope of that exponential is C * a * exp(a * (k - lowerBound)). At k = lowerBound it
        /// equals dfData there, and at k = upperBound it equals dfData there too. So the removed
        /// background matches the curve's derivative at both bounds. Returns one validity flag per
        /// y well.
        /// </summary>
        public bool[] RemoveBaselineMeltingCurveExponential(int c,
                                        int x,
                                        C2DString sampleType,
                                        int lowerBound,
                                        int upperBound)
        {
            bool[] validCurves = new bool[numberOfYWells];
            for (int i = 0; i < numberOfYWells; ++i)
            {
                validCurves[i] = true;
            }
            for (int i = 0; i < numberOfYWells; ++i)
            {
                double a = 0;
                double C = 0;
                // The bounds are the same for every row, so an empty or reversed range fails on
                // the first row. Every flag is then cleared and the method returns before any row
                // changes.
                if (upperBound > lowerBound)
                {
                    CalculateExponentialCoefficients(i, lowerBound, upperBound, ref validCurves[i], ref a, ref C);
                }
                else //this should not happen -should be fixed in range Detection
                {
                    for (int j = 0; j < numberOfYWells; ++j)
                    {
                        validCurves[j] = false;
                    }
                    return validCurves;
                }

                if (validCurves[i])
                {
                    // The subtraction spans all cycles, not just the bounded range, so the whole
                    // row shifts consistently.
                    for (int k = 0; k < fData.GetLength(1); ++k)
                    {
                        double valuetoSubtract = 0;
                        valuetoSubtract = C*Math.Exp(a * (k - lowerBound));
                        fData[i, k] -= valuetoSubtract;
                    }
                }
            }

            return validCurves;
        }

        private void SmoothExponentialBackgroundSubtractedfData(bool[] validCurves)
        {
            double[,] temp = new double[numberOfYWells, numberOfCycles];
            for (int j = 0; j < numberOfYWells; ++j)
            {
                if (validCurves[j])
                {
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        temp[j, i] = 0;
                        if (i < gaussianFilterHalfSize || i > numberOfCycles - 1 - gaussianFilterHalfSize)
                        {
                            //---------------------------------
                            //gaussian window padding when the cycle is within window size from left or right border
                            int shiftOffset = 0;
                            int leftGF = gaussianFilterHalfSize;
                            if (i < leftGF)
                            {
                                shiftOffset = leftGF - i; // the index of gaussian weights
                            }
                            else if (i > numberOfCycles - 1 - leftGF)
                            {
                                shiftOffset = i - (numberOfCycles - 1 - leftGF);  // the index of gaussian weights
                            }
                            if (shiftOffset != 0)
                            {
                                leftGF = leftGF - shiftOffset;
                            }
                            // the start index of the gaussian window is "shiftOffset
                            //---------------------------------

                            int gaussIndex = shiftOffset;
                            double sumOfGauss = 0;
                            for (int k = i - leftGF; k <= (i + leftGF); ++k)
                            {
                                if (k >= 0 && k <= numberOfCycles - 1)
                                {
                                    temp[j, i] += (gaussian[gaussIndex] * fData[j, i]);
                                    sumOfGauss += gaussian[gaussIndex];
                                }
                                gaussIndex += 1;
                            }
                            if (sumOfGauss > EPSILON)
                            {
                                temp[j, i] /= sumOfGauss;
                            }

                        }
                        else
                        {
                            int gaussIndex = 0;
                            for (int k = i - gaussianFilterHalfSize; k <= (i + gaussianFilterHalfSize); ++k)
                            {
                                temp[j, i] += (gaussian[gaussIndex++] * fData[j, i]);
                            }
                        }
                    }
                }
            }

            for (int j = 0; j < numberOfYWells; ++j)
            {
                if (validCurves[j])
                {
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        fData[j, i] = temp[j, i];
                    }
                }
            }
        }

        /// <summary>
        /// Chooses cycle bounds for color c and image index x. Unless forceAutoDetection is set, a
        /// stored TmAnalysisRanges entry that no longer needs initialization is turned into
        /// rounded, clamped cycle indices and used. Otherwise the bounds are detected from flat
        /// runs of dff and stored through SetDetectedRanges. That call clears NeedsInitialization,
        /// so later calls reuse the stored range.
        /// </summary>
        private void RangeDetection(C2DString sampleType, int c, int x, ref int lowerBound, ref int upperBound)
        {
            // The 0-based reagent index names the stored entry and is also where a detected range
            // is saved.
            int reagentIndex = GetReagentIndexFromImageIndex(x);
            if (forceAutoDetection == false)
            {
                IParameterStore iparameterStore = chipRun as IParameterStore;
                if (iparameterStore != null && iparameterStore.Params != null)
                {
                    Parameter tmAnalysisRangesParameter = iparameterStore.Params[BaseParameters.TmAnalysisRanges];
                    if (tmAnalysisRangesParameter != null)
                    {
                        Parameter tmAnalysisRangesIndividualInletParameter = null;

                        if (this.UsesInletRangesParameter() == true)
                        {
                            string name = string.Format("{0}::{1}", chipRun.probeTypeArray[c - 1].Name, reagentIndex + 1);
                            tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                        }
                        else
                        {
                            ReagentMix reagentMix = chipRun.GetReagentMixByInlet(reagentIndex + 1);
                            if (reagentMix != null)
                            {
                                string name = string.Format("{0}::{1}", 
                                    reagentMix.ReagentArray[c - 1].GetProbeTypeName(), 
                                    reagentMix.ReagentArray[c - 1].Name);
                                tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                            }
                            else
                            {
                                string inletName = chipRun.GetReagentInletIndexName(reagentIndex + 1, true);
                                string name = string.Format("{0}::{1}", chipRun.probeTypeArray[c - 1].Name, inletName);
                                tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                            }
                        }
                        
                        // An entry still flagged NeedsInitialization is ignored, so a placeholder
                        // range falls through to automatic detection.
                        if (tmAnalysisRangesIndividualInletParameter != null && !tmAnalysisRangesIndividualInletParameter.NeedsInitialization)
                        {
                            double lowerRange = tmAnalysisRangesIndividualInletParameter.DoubleValue;
                            double upperRange = tmAnalysisRangesIndividualInletParameter.MaxDoubleValue;

                            double lowerBoundDefault = 0.0;
                            double upperBoundDefault = 0.0;
                            double incT = 0.0;
                            chipRun.GetMeltingTemperatureRange(ref upperBoundDefault, ref lowerBoundDefault, ref incT);
                            lowerBound = (int)Math.Round((lowerRange - lowerBoundDefault) / incT);
                            upperBound = (int)Math.Round((upperRange - lowerBoundDefault) / incT);
                        
                            ConstrainBounds(ref lowerBound, ref upperBound);
                        
                            tmAnalysisRangesIndividualInletParameter.Value = (lowerBound * incT + lowerBoundDefault);
                            tmAnalysisRangesIndividualInletParameter.MaxValue = (upperBound * incT + lowerBoundDefault);
                            return;
                        }
                    }
                }
            }

            // runLengthPerCycle[i] will hold the average length of the flat run that starts at
            // cycle i, averaged over non-NTC samples.
            double[] runLengthPerCycle = new double[numberOfCycles];
            for (int i = 0; i < numberOfCycles; ++i)
            {
                runLengthPerCycle[i] = 0.0;
            }

            double[] dC_ = new double[numberOfCycles];

            double[,] dff = new double[numberOfYWells, numberOfCycles];  //dff = smoothed first-derivatives
            int numberOfAnalyzed = 0;

            #region first-derivative -> normalized second-derivatives
            // For each non-NTC sample, dC_ is the derivative relative to intensity, dfData /
            // fData. It is filtered with the Savitzky-Golay kernel, where indices beyond either
            // end take the first or last value. The result is divided by its largest magnitude so
            // that dff lies in [-1, 1]. NTC rows of dff stay 0, and because DetectRunLength needs
            // a positive start value, they add no runs.
            for (int sampleIndex = 0; sampleIndex < numberOfYWells; ++sampleIndex)
            {
                if (sampleType.m_data[0, sampleIndex] != eDNASampleType.NTC.ToString())
                {
                    ++numberOfAnalyzed;

                    for (int cyclIndex = 0; cyclIndex < numberOfCycles; ++cyclIndex)
                    {
                        dC_[cyclIndex] = dfData[sampleIndex, cyclIndex] / fData[sampleIndex, cyclIndex];
                    }

                    double maxier = double.NegativeInfinity;
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        int offset = 0;

                        dff[sampleIndex, i] = 0;

                        for (int k = i - leftFilterSize; k <= (i + rightFilterSize); ++k)
                        {
                            double mee;
                            if (k <= 0)
                            {
                                mee = dC_[0];
                            }
                            else if (k >= numberOfCycles)
                            {
                                mee = dC_[numberOfCycles - 1];
                            }
                            else
                            {
                                mee = dC_[k];
                            }
                            dff[sampleIndex, i] += savitzkyGolay[offset++] * mee;
                        }

                        if (Math.Abs(dff[sampleIndex, i]) > maxier)
                        {
                            maxier = Math.Abs(dff[sampleIndex, i]);
                        }
                    }
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        dff[sampleIndex, i] /= maxier;
                    }
                }
            }
            #endregion

            #region count run lengths
            // Run lengths from every row are summed for each start cycle and then divided by the
            // count of non-NTC samples.
            for (int attributeIndex = 0; attributeIndex < numberOfYWells; ++attributeIndex)
            {
                for (int cyclIndex = 0; cyclIndex < numberOfCycles; ++cyclIndex)
                {
                    int runLength = DetectRunLength(attributeIndex, cyclIndex, dff);
                    runLengthPerCycle[cyclIndex] += runLength;
                }
            }

            for (int i = 0; i < numberOfCycles; ++i)
            {
                runLengthPerCycle[i] /= numberOfAnalyzed;
            }
            #endregion

            // The first pass searches the near third of the cycles, the start for unlabeled probes
            // and the end otherwise. The second pass searches beyond a margin from that result,
            // and each pass moves one bound.
            DetectFirstBound(sampleType, dff, runLengthPerCycle, ref lowerBound, ref upperBound);
            DetectSecondBound(sampleType, dff, runLengthPerCycle, ref lowerBound, ref upperBound);           

            SetDetectedRanges(c, reagentIndex, lowerBound, upperBound);
        }

        /// <summary>
        /// Swaps reversed bounds, then clamps each into [0, numberOfCycles - 1]. With 60 cycles,
        /// bounds of 70 and -3 become -3 and 70 after the swap, then 0 and 59 after clamping.
        /// </summary>
        private void ConstrainBounds(ref int lowerBound, ref int upperBound)
        {
            if (upperBound < lowerBound)
            {
                int swap = upperBound;
                upperBound = lowerBound;
                lowerBound = swap;
            }

            lowerBound = Math.Max(0, lowerBound);
            lowerBound = Math.Min(numberOfCycles - 1, lowerBound);
            upperBound = Math.Max(0, upperBound);
            upperBound = Math.Min(numberOfCycles - 1, upperBound);
        }

        /// <summary>
        /// Looks at the first third of the cycles (unlabeled probes) or the last third (otherwise)
        /// and finds the highest average run length there by sorting a copy. It takes the first
        /// scanned cycle that holds that value. The bound becomes that cycle plus half the mean
        /// forward run there (lowerBound), or minus half (upperBound). With 60 cycles the window is
        /// cycles 0..19; if cycle 7 tops it with a mean run of 6, lowerBound becomes 10.
        /// </summary>
        private void DetectFirstBound(C2DString sampleType, double[,] dC_, double[] runLengths, ref int lowerBound, ref int upperBound)
        {
            int numberOfBins = numberOfCycles / 3;
            double[] dd = new double[numberOfBins];

            if (unlabeledProbeMethod == true)
            {
                for (int i = 0; i < numberOfBins; ++i)
                    dd[i] = runLengths[i];
            }
            else
            {
                for (int i = numberOfCycles - 1; i > numberOfCycles - 1 - numberOfBins; --i)
                    dd[numberOfCycles - 1 - i] = runLengths[i];
            }
            // Sorting a copy leaves runLengths untouched, so the scan can find the cycle whose
            // value equals the maximum. numberOfCycles must be at least 3 so that dd is not empty.
            QuickSort(dd, 0, numberOfBins - 1);

            int max = 0;
            if (unlabeledProbeMethod == true)
            {
                for (int i = 0; i < numberOfBins; ++i)
                {
                    if (runLengths[i] == dd[numberOfBins - 1])
                    {
                        max = DetectSampleMeanRunLength(sampleType, i, dC_);
                        lowerBound = i + max / 2;
                        break;
                    }
                }
            }
            else
            {
                // The scan runs from the last cycle downward, so ties resolve to the latest cycle.
                for (int i = numberOfCycles - 1; i > numberOfCycles - 1 - numberOfBins; --i)
                {
                    if (runLengths[i] == dd[numberOfBins - 1])
                    {
                        max = DetectSampleMeanRunLength(sampleType, i, dC_);
                        upperBound = i - max / 2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the cycles beyond a margin from the bound DetectFirstBound set, and sets the
        /// other bound the same way: from the cycle with the highest average run length and half
        /// the mean run there. For unlabeled probes the margin is lowerBound + numberOfBins / 2 and
        /// the search runs from the margin to the last cycle. With 60 cycles and lowerBound 10 that
        /// is cycles 20..59, and a peak at 40 with a mean run of 8 gives upperBound 44.
        /// </summary>
        private void DetectSecondBound(C2DString sampleType, double[,] dC_, double[] runLengths, ref int lowerBound, ref int upperBound)
        {
            int numberOfBins = numberOfCycles / 3;
            double[] dd = new double[numberOfBins];
            int margin = unlabeledProbeMethod ? lowerBound + numberOfBins / 2 : upperBound - numberOfBins / 4;
            int sizeOfBin = numberOfCycles - margin;
            dd = new double[sizeOfBin];

            if (unlabeledProbeMethod == true)
            {
                for (int i = margin; i < numberOfCycles; ++i)
                    dd[i - margin] = runLengths[i];
            }
            else
            {
                // Otherwise dd receives up to numberOfBins run lengths, read downward from cycle
                // numberOfCycles - 1 - margin, and the rest of dd stays 0. The scan below starts
                // at the same cycle and continues down to cycle 0.
                int first = numberOfCycles - 1 - margin - numberOfBins;
                first = Math.Max(-1, first);
                for (int i = numberOfCycles - 1 - margin; i > first; --i)
                    dd[numberOfCycles - 1 - margin - i] = runLengths[i];
            }
            QuickSort(dd, 0, sizeOfBin - 1);

            int max = 0;
            if (unlabeledProbeMethod == true)
            {
                for (int i = margin; i < numberOfCycles; ++i)
                {
                    if (runLengths[i] == dd[sizeOfBin - 1])
                    {
                        max = DetectSampleMeanRunLength(sampleType, i, dC_);
                        upperBound = i + max / 2;
                        break;
                    }
                }
            }
            else
            {
                for (int i = numberOfCycles - 1 - margin; i >= 0; --i)
                {
                    if (runLengths[i] == dd[sizeOfBin - 1])
                    {
                        max = DetectSampleMeanRunLength(sampleType, i, dC_);
                        lowerBound = i - max / 2;
                        break;
                    }
                }
            }
        }

        private Reagent GetReagentByProbeAndImageIndices(int probeIndex, int imageIndex)
        {
            int reagentIndex = GetReagentIndexFromImageIndex(imageIndex);
            ReagentMix reagentMix = chipRun.GetReagentMixByInlet(reagentIndex + 1);
            if (reagentMix != null)
            {
                return reagentMix.ReagentArray[probeIndex - 1];
            }
            return null;
        }

        /// <summary>
        /// Stores the bounds as temperatures (cycle * step + start temperature) under the same
        /// naming scheme that GetAssayRange and RangeDetection use. It then clears
        /// NeedsInitialization so RangeDetection reuses them unless detection is forced. Nothing is
        /// stored when the parameter store, TmAnalysisRanges or the entry is missing. With a start
        /// of 60 and a step of 0.5, bounds of 10 and 44 become 65.0 and 82.0.
        /// </summary>
        private void SetDetectedRanges(int probeIndex, int reagentIndex, int lowerBound, int upperBound)
        {
            IParameterStore iparameterStore = chipRun as IParameterStore;
            if (iparameterStore != null && iparameterStore.Params != null)
            {
                Parameter tmAnalysisRangesParameter = iparameterStore.Params[BaseParameters.TmAnalysisRanges];
                if (tmAnalysisRangesParameter != null)
                {
                    Parameter tmAnalysisRangesIndividualInletParameter = null;

                    if (this.UsesInletRangesParameter() == true)
                    {
                        string name = string.Format("{0}::{1}", chipRun.probeTypeArray[probeIndex - 1].Name, reagentIndex + 1);
                        tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                    }
                    else
                    {
                        ReagentMix reagentMix = chipRun.GetReagentMixByInlet(reagentIndex + 1);
                        if (reagentMix != null)
                        {
                            string name = string.Format("{0}::{1}", 
                                reagentMix.ReagentArray[probeIndex - 1].GetProbeTypeName(), 
                                reagentMix.ReagentArray[probeIndex - 1].Name);
                            tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                        }
                        else
                        {
                            string inletName = chipRun.GetReagentInletIndexName(reagentIndex + 1, true);
                            string name = string.Format("{0}::{1}", chipRun.probeTypeArray[probeIndex - 1].Name, inletName);
                            tmAnalysisRangesIndividualInletParameter = tmAnalysisRangesParameter[name];
                        }
                    }
                    
                    if (tmAnalysisRangesIndividualInletParameter != null)
                    {
                        double lowerBoundDefault = 0.0;
                        double upperBoundDefault = 0.0;
                        double incT = 0.0;
                        chipRun.GetMeltingTemperatureRange(ref upperBoundDefault, ref lowerBoundDefault, ref incT);
                        tmAnalysisRangesIndividualInletParameter.Value = (lowerBound * incT + lowerBoundDefault);
                        tmAnalysisRangesIndividualInletParameter.MaxValue = (upperBound * incT + lowerBoundDefault);
                        tmAnalysisRangesIndividualInletParameter.NeedsInitialization = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 unless dff at the start cycle is positive and within runLengthThreshold.
        /// Otherwise it counts the consecutive cycles whose magnitude stays within the threshold,
        /// including the start. It counts forward for unlabeled probes and backward otherwise. For
        /// dff of 0.005, 0.003, -0.002, 0.2 going forward the run is 3, while a start value of
        /// -0.002 gives 0.
        /// </summary>
        private int DetectRunLength(int attributeIndex, int cyclIndex, double[,] dff)
        {
            int runLength = 0;

            if (dff[attributeIndex, cyclIndex] > 0 && Math.Abs(dff[attributeIndex, cyclIndex]) <= runLengthThreshold)
            {
                if (unlabeledProbeMethod == true)
                {
                    for (int k = cyclIndex; k < numberOfCycles; ++k)
                        if (Math.Abs(dff[attributeIndex, k]) <= runLengthThreshold) ++runLength;
                        else break;
                }
                else
                {
                    for (int k = cyclIndex; k >= 0; --k)
                        if (Math.Abs(dff[attributeIndex, k]) <= runLengthThreshold) ++runLength;
                        else break;
                }
            }

            return runLength;
        }

        /// <summary>
        /// Mean forward run length at cyclIndex over non-NTC samples. It uses DetectRunLength's
        /// positive-start rule but always counts forward, whatever the probe method. The integer
        /// division truncates: runs of 4, 6 and 0 over three samples give 10 / 3 = 3. It returns 0
        /// when every sample is NTC.
        /// </summary>
        private int DetectSampleMeanRunLength(C2DString sampleType, int cyclIndex, double[,] dC_)
        {
            int runLength = 0;
            int numberOfAnalyzed = 0;
            for (int attributeIndex = 0; attributeIndex < numberOfYWells; ++attributeIndex)
            {
                if (sampleType.m_data[0, attributeIndex] != eDNASampleType.NTC.ToString())
                {
                    ++numberOfAnalyzed;
                    if (dC_[attributeIndex, cyclIndex] > 0 && Math.Abs(dC_[attributeIndex, cyclIndex]) <= runLengthThreshold)
                    {
                        for (int j = cyclIndex; j < numberOfCycles; ++j)
                            if (Math.Abs(dC_[attributeIndex, j]) <= runLengthThreshold)
                                ++runLength;
                            else break;
                    }
                }
            }
            if (numberOfAnalyzed == 0)
                return 0;
            return ((int)runLength / numberOfAnalyzed);
        }

        /// <summary>
        /// Copies the raw ratio values for color c into a fresh fData with no smoothing. On a
        /// single-block chip the rows are the y wells of assay column attributeIndex. On a
        /// multi-block chip they are the block's chambers, walked over the bounding box x-major and
        /// then by y, in the row order the derivative code maps back to chip coordinates.
        /// </summary>
        private void GetFData(C2D2DDouble ratio, int c, int attributeIndex)
        {
            int numberOfAssays = numberOfYWells;
            if (chipRun.GetBlockCount() > 1)
            {
                numberOfAssays = chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X *
                                    chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }

            //populate fData
            fData = new double[numberOfAssays, numberOfCycles];

            if (chipRun.GetBlockCount() == 1)
            {
                int assayIndex = attributeIndex;

                for (int attributeIndexLocal = 0; attributeIndexLocal < numberOfAssays; ++attributeIndexLocal)
                {
                    for (int cyclIndex = 0; cyclIndex < numberOfCycles; ++cyclIndex)
                    {
                        double newVal = ratio.m_data[cyclIndex, c].m_data[assayIndex, attributeIndexLocal];
                        fData[attributeIndexLocal, cyclIndex] = newVal;
                    }
                }

            }
            else
            {
                int blockIndex = attributeIndex;

                int minX = -1, minY = -1, maxX = -1, maxY = -1;
                chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(blockIndex, ref minX, ref minY, ref maxX, ref maxY);

                int localIndex = 0;
                for (int i = minX; i <= maxX; ++i)
                {
                    for (int j = minY; j <= maxY; ++j)
                    {
                        for (int k = 0; k < numberOfCycles; ++k)
                        {
                            double newValue = ratio.m_data[k, c].m_data[i, j];
                            fData[localIndex, k] = newValue;
                        }
                        ++localIndex;
                    }
                }
            }

        }

        /// <summary>
        /// On single-block chips, fills fData for color c and assay column x with Gaussian-smoothed
        /// ratio values. Multi-block chips get the raw copy from GetFData instead.
        /// </summary>
        private void GaussianFiltering(C2D2DDouble ratio, int c, int x)
        {
            if (chipRun.GetBlockCount() > 1)
            {
                GetFData(ratio, c, x);
                return;
            }
            fData = new double[numberOfYWells, numberOfCycles];
            for (int j = 0; j < numberOfYWells; ++j)
            {
                for (int i = 0; i < numberOfCycles; ++i)
                {
                    fData[j, i] = 0;
                    // Near an end, the window narrows symmetrically and starts at kernel index
                    // shiftOffset. The sum is divided by the weights actually used, so the result
                    // stays a weighted mean. With a half size of 2 at i = 0, shiftOffset is 2 and
                    // only the center weight applies, so fData[j, 0] equals the raw value. At i =
                    // 1 the weights gaussian[1..3] are renormalized over cycles 0..2.
                    if (i < gaussianFilterHalfSize || i > numberOfCycles - 1 - gaussianFilterHalfSize)
                    {
                        //---------------------------------
                        //gaussian window padding when the cycle is within window size from left or right border
                        int shiftOffset = 0;
                        int leftGF = gaussianFilterHalfSize;
                        if (i < leftGF)
                        {
                            shiftOffset = leftGF - i; // the index of gaussian weights
                        }
                        else if (i > numberOfCycles - 1 - leftGF)
                        {
                            shiftOffset = i - (numberOfCycles - 1 - leftGF);  // the index of gaussian weights
                        }
                        if (shiftOffset != 0)
                        {
                            leftGF = leftGF - shiftOffset;
                        }
                        // the start index of the gaussian window is "shiftOffset
                        //---------------------------------

                        int gaussIndex = shiftOffset;
                        double sumOfGauss = 0;
                        for (int k = i - leftGF; k <= (i + leftGF); ++k)
                        {
                            if (k >= 0 && k <= numberOfCycles - 1)
                            {
                                double tmp = ratio.m_data[k, c].m_data[x, j];
                                fData[j, i] += (gaussian[gaussIndex] * tmp);
                                sumOfGauss += gaussian[gaussIndex];
                            }
                            gaussIndex += 1;
                        }
                        if (sumOfGauss > EPSILON)
                        {
                            fData[j, i] /= sumOfGauss;
                        }

                    }
                    else
                    {
                        // Interior cycles use the full kernel, whose weights already sum to 1, so
                        // no renormalization is needed.
                        int gaussIndex = 0;
                        for (int k = i - gaussianFilterHalfSize; k <= (i + gaussianFilterHalfSize); ++k)
                        {
                            fData[j, i] += (gaussian[gaussIndex++] * ratio.m_data[k, c].m_data[x, j]);
                        }
                    }
                }
            }
        }

        private void PerAssayNormalization(C2DString sampleType, int lowerBound, int upperBound, bool[] validCurves)
        {
            IntensityRangesNormalization(sampleType, lowerBound, upperBound, validCurves);
        }

        /// <summary>
        /// Rescales each fData row by its minimum and its range, both taken only over
        /// lowerBound..upperBound, so the in-range minimum maps to 0 and the maximum to 1. A row
        /// with minimum 0.2 and maximum 1.0 maps 0.6 to 0.5. NTC rows, and rows whose range is
        /// below EPSILON, still subtract their own minimum but divide by the median non-NTC range
        /// instead.
        /// </summary>
        private void IntensityRangesNormalization(C2DString sampleType, int lowerBound, int upperBound, bool[] validCurves)
        {
            double[] valMin = new double[numberOfYWells];
            double[] valMax = new double[numberOfYWells];

            IntensityRangesMinMax(lowerBound, upperBound, ref valMin, ref valMax);



            double[] ranges = new double[numberOfYWells];
            for (int j = 0; j < numberOfYWells; ++j)
            {
                if (sampleType.m_data[0, j] != eDNASampleType.NTC.ToString())
                {
                    ranges[j] = valMax[j] - valMin[j];
                }
            }
            // The median is floored at EPSILON so the divisor below is never zero.
            double medRange = GetMedianRange(ranges);
            if (medRange < EPSILON) medRange = EPSILON;
            for (int j = 0; j < numberOfYWells; ++j)
            {
                double range = ranges[j];
                if (sampleType.m_data[0, j] == eDNASampleType.NTC.ToString() || range < EPSILON)
                {
                    range = medRange;
                }

                for (int i = 0; i < numberOfCycles; ++i)
                {
                    double incT = (fData[j, i] - valMin[j]) / range;
                    fData[j, i] = incT;
                }
            }
        }

        /// <summary>
        /// Each row's extremes come only from cycles lowerBound..upperBound; values outside that
        /// range are ignored.
        /// </summary>
        private void IntensityRangesMinMax(int lowerBound, int upperBound, ref double[] valMin, ref double[] valMax)
        {
            for (int j = 0; j < numberOfYWells; ++j)
            {
                valMin[j] = double.PositiveInfinity;
                valMax[j] = double.NegativeInfinity;
            }
            for (int j = 0; j < numberOfYWells; ++j)
            {
                for (int i = 0; i < numberOfCycles; ++i)
                {
                    if (i >= lowerBound && i <= upperBound)
                    {
                        if (fData[j, i] < valMin[j]) valMin[j] = fData[j, i];
                        if (fData[j, i] > valMax[j]) valMax[j] = fData[j, i];
                    }
                }
            }
        }

        /// <summary>
        /// Returns the upper middle of the ranges that are not below EPSILON; NTC entries are 0 and
        /// so drop out. After sorting, the scan from the top finds the last near-zero entry, and
        /// lower starts just above it. With no near-zero entries lower stays 0, so four ranges give
        /// index 0 + 4 / 2 = 2. With all entries near zero, lower clamps to the last index and that
        /// entry is returned.
        /// </summary>
        private double GetMedianRange(double[] ranges)
        {
            double[] sranges = new double[ranges.Length];
            Array.Copy(ranges, sranges, ranges.Length);
            int lower = 0;
            int upper = sranges.Length - 1;
            QuickSort(sranges, lower, upper);
            for (int i = sranges.Length - 1; i >= 0; --i)
            {
                if (sranges[i] < EPSILON)
                {
                    lower = i + 1;
                    lower = Math.Min(lower, sranges.Length - 1);
                    break;
                }
            }
            // The index is lower plus half the count of non-zero entries, clamped into [lower, upper]. For 8
            // entries of which 3 are zero, lower = 3, 3 + (7 - 3 + 1) / 2 = 5.
            int medianIndex = lower + (upper - lower + 1) / 2;
            // The clamps keep the index inside [lower, upper], including when lower was pushed to
            // the last index.
            medianIndex = Math.Max(medianIndex, lower);
            medianIndex = Math.Min(medianIndex, upper);
            return sranges[medianIndex];
        }

        /// <summary>
        /// Sorts array[lower..upper] ascending in place by recursive partitioning around the
        /// element at lower. A range with fewer than two elements is left as it is.
        /// </summary>
        private void QuickSort(double[] array, int lower, int upper)
        {
            if (lower < upper)
            {
                int middle = Pivot(array, lower, upper);
                QuickSort(array, lower, middle - 1);
                QuickSort(array, middle + 1, upper);
            }
        }

        /// <summary>
        /// Partitions array[lower..upper] with array[lower] as the reference. up advances over
        /// values at most the reference, down retreats over larger values, and out-of-place pairs
        /// swap until the indices cross. The reference then moves to position down, which is
        /// returned. For [5, 3, 8, 1], up stops at 8 and down at 1, and they swap to give [5, 3, 1,
        /// 8]. The indices then cross, and moving 5 into index 2 gives [1, 3, 5, 8].
        /// </summary>
        private int Pivot(double[] array, int lower, int upper)
        {
            int up = lower + 1;
            double reference = array[lower];
            int down = upper;

            while (true)
            {
                while ((up <= down) && (array[up] <= reference)) ++up;
                while ((up <= down) && (array[down] > reference)) --down;
                if (up < down)
                {
                    Swap(array, up, down);
                    ++up;
                    --down;
                }
                if (up > down) break;
            }
            Swap(array, lower, down);
            return down;
        }

        private void Swap(double[] array, int left, int right)
        {
            double t = array[left];
            array[left] = array[right];
            array[right] = t;
        }

        private void TemperatureShift(C2DString sampleType, int lowerBound, int upperBound)
        {
            double[] fractionalShifts = FractionalShiftsByFittingParabola(sampleType, lowerBound, upperBound, 0.075);
            ExecuteFractionalShifting(sampleType, ref fractionalShifts);
        }

        private double[] FractionalShiftsByFittingParabola(C2DString sampleType, int lowerBound, int upperBound, double maximumIntensity)
        {
            double[] fractionalShifts = new double[numberOfYWells];
            for (int i = 0; i < numberOfYWells; ++i)
            {
                fractionalShifts[i] = 0.0;
            }

            for (int attributeIndex = 0; attributeIndex < numberOfYWells; ++attributeIndex)
            {
                if (sampleType.m_data[0, attributeIndex] == eDNASampleType.NTC.ToString())
                {
                    fractionalShifts[attributeIndex] = -1.0;
                }
                else
                {
                    int firstIndex = -1;
                    double[] lowerCurvePointsArray = CollectLowerCurvePoints(attributeIndex, lowerBound, upperBound, maximumIntensity, ref firstIndex);
                    if (lowerCurvePointsArray.Length < 3)
                    {
                        fractionalShifts[attributeIndex] = -1.0;
                    }
                    else
                    {
                        CalculateFractionalShifts(ref lowerCurvePointsArray, attributeIndex, firstIndex, maximumIntensity, ref fractionalShifts);
                    }
                }
            }
            return fractionalShifts;
        }

        private double[] CollectLowerCurvePoints(int attributeIndex, int lowerBound, int upperBound, double maximumIntensity, ref int firstIndex)
        {
            List<double> lowerCurvePoints = new List<double>();
            for (int i = 0; i < numberOfCycles; ++i)
            {
                if (i >= lowerBound && i <= upperBound)
                {
                    if (fData[attributeIndex, i] <= maximumIntensity)
                    {
                        if (firstIndex == -1)
                        {
                            firstIndex = i;
                        }
                        lowerCurvePoints.Add(fData[attributeIndex, i]);
                        if (fData[attributeIndex, i] < maximumIntensity * 0.1) break;
                    }
                }
            }
            return lowerCurvePoints.ToArray();
        }

        private void CalculateFractionalShifts(ref double[] lowerCurvePointsArray, int attributeIndex, 
            int firstIndex, double maximumIntensity, ref double[] fractionalShifts)
        {
            DotNetMatrix.GeneralMatrix At_d = new DotNetMatrix.GeneralMatrix(3, 1);
            DotNetMatrix.GeneralMatrix At_A = new DotNetMatrix.GeneralMatrix(3, 3);
            ComputeNormalEquationMatricesForQuadraticCurve(At_A, At_d, ref lowerCurvePointsArray);


            DotNetMatrix.GeneralMatrix est = At_A.Inverse() * At_d;

            double termA = (est.Array[0][0]) - maximumIntensity / 2.0;
            double termB = est.Array[1][0];
            double termC = est.Array[2][0];

            double discriminant = termB * termB - 4 * termC * termA;
            if (discriminant < EPSILON ||
                Math.Abs(termC) < EPSILON)
            {
                fractionalShifts[attributeIndex] = firstIndex;
            }
            else
            {
                double squareRootOfDiscriminant = Math.Sqrt(discriminant);
                double fractionalShift = (termC >= 0.0) ? ((-termB - squareRootOfDiscriminant) / (2.0 * termC)) :
                                                           ((-termB + squareRootOfDiscriminant) / (2.0 * termC));
                fractionalShifts[attributeIndex] = fractionalShift + firstIndex;
            }
        }

        private void ComputeNormalEquationMatricesForQuadraticCurve(
            DotNetMatrix.GeneralMatrix At_A, DotNetMatrix.GeneralMatrix At_d, 
            ref double[] lowerCurvePointsArray)
        {
            //initialize normal equation matrices
            for (int i = 0; i < 3; ++i)
            {
                At_d.Array[i][0] = 0.0;
                for (int j = 0; j < 3; ++j)
                {
                    At_A.Array[i][j] = 0.0;
                }
            }

            double coefficient = lowerCurvePointsArray.Length;
            At_A.Array[0][0] = coefficient;
            for (int k = 0; k < lowerCurvePointsArray.Length; ++k)
            {
                double cycleIndex = k;
                double fluorscenceValue = lowerCurvePointsArray[k];
                double temp = cycleIndex * fluorscenceValue;
                At_d.Array[0][0] += fluorscenceValue;
                At_d.Array[1][0] += temp;
                At_d.Array[2][0] += (cycleIndex * temp);

                double cycleIndex2 = cycleIndex * cycleIndex;
                double cycleIndex3 = cycleIndex2 * cycleIndex;
                double cycleIndex4 = cycleIndex3 * cycleIndex;

                At_A.Array[0][1] += cycleIndex;
                At_A.Array[0][2] += cycleIndex2;
                At_A.Array[1][2] += cycleIndex3;
                At_A.Array[2][2] += cycleIndex4;
            }

            At_A.Array[1][1] = At_A.Array[0][2];
            At_A.Array[1][0] = At_A.Array[0][1];
            At_A.Array[2][0] = At_A.Array[0][2];
            At_A.Array[2][1] = At_A.Array[1][2];
        }

        private void ExecuteFractionalShifting(C2DString sampleType, ref double[] fractionalShifts)
        {
            double averageShift = 0.0;
            int countOfUsed = 0;
            for (int j = 0; j < numberOfYWells; ++j)
            {
                if (sampleType.m_data[0, j] != eDNASampleType.NTC.ToString() &&
                    fractionalShifts[j] != -1.0)
                {
                    averageShift += fractionalShifts[j];
                    ++countOfUsed;
                }
            }
            averageShift /= countOfUsed;

            for (int j = 0; j < numberOfYWells; ++j)
            {
                if (sampleType.m_data[0, j] != eDNASampleType.NTC.ToString() &&
                    fractionalShifts[j] != -1.0)
                {
                    double[] newCurve = new double[numberOfCycles];
                    double value = fractionalShifts[j] - averageShift;
                    int boundaryIndex = (int)(value + 0.5);
                    double r = boundaryIndex - value;
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        if (boundaryIndex > 0 && i < boundaryIndex)
                        {
                            newCurve[i] = fData[j, 0];
                        }
                        else if (boundaryIndex < 0 && i > (numberOfCycles - 1 - boundaryIndex))
                        {
                            newCurve[i] = fData[j, numberOfCycles - 1];
                        }
                        else
                        {
                            if (value >= 0.0)
                            {
                                int idx0 = i + boundaryIndex;
                                int idx1 = idx0 + 1;
                                ConstrainIndices(ref idx0, ref idx1);
                                newCurve[i] = (1.0 - r) * fData[j, idx0] + r * fData[j, idx1];
                            }
                            else
                            {
                                int idx0 = i + boundaryIndex;
                                int idx1 = idx0 - 1;
                                ConstrainIndices(ref idx1, ref idx0);
                                newCurve[i] = r * fData[j, idx1] + (1.0 - r) * fData[j, idx0];
                            }
                        }
                    }
                    for (int i = 0; i < numberOfCycles; ++i)
                    {
                        fData[j, i] = newCurve[i];
                    }
                }
            }
        }

        private void ConstrainIndices(ref int left, ref int right)
        {
            left = Math.Max(0, left);
            left = Math.Min(numberOfCycles - 1, left);
            right = Math.Max(0, right);
            right = Math.Min(numberOfCycles - 1, right);
        }
    }
}
