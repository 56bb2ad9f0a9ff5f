/*
 * Finds melting temperatures (Tm) for each chamber from melting-curve derivative data, stored as a
 * grid of per-shoot, per-color 2D arrays. CalculateTm and CalculateQPCRTms create any missing
 * output grids and turn the configured temperature window into shoot indices. They then average a
 * per-well noise estimate with CalculateStdForValidatingPeaks and run a per-well peak routine for
 * each color from 1 upward. A well's search range can be replaced by probe-list bounds from
 * GetTemperatureRange, which also writes the snapped temperatures back into that parameter. Peaks
 * are located by a prominence score, moved to the local maximum, validated, fitted with a
 * five-point parabola and converted to a temperature, with 999 stored when no Tm is set.
 */
using System;
using System.Collections;
using System.Linq;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        #region Some General Function
        /// <summary>
        /// Remove the Baseline of the Melting Curve
        /// </summary>
        public void RemoveBaselineMeltingCurveLinear(ref double[] x, int a, int b, int c, int d)
        {
            // The lower baseline level d1 is the mean of x[c..a]; when c exceeds a the window
            // falls back to x[0..a]. Example: length 10, c=1, a=3 averages x[1], x[2] and x[3].
            int nLower = c;
            int nUpper = a;
            if (nLower > nUpper)
                nLower = 0;
            double dSum1 = 0;
            // An empty window, possible only when a is negative, makes the method return with x
            // unchanged.
            if (nUpper >= nLower)
            {
                for (int i = nLower; i <= nUpper; ++i)
                {
                    dSum1 += x[i]; 
                }
            }
            else
                return;

            double d1 = dSum1 / (nUpper - nLower + 1);

            // The upper level d2 is the mean of x[b..Length-d]; if b lies past that end the window
            // runs to the last element instead. Example: length 10, b=6, d=2 averages x[6], x[7]
            // and x[8].
            nLower = b;
            nUpper = x.Length - d;

            if (nLower > nUpper)
                nUpper = x.Length-1;
            double dSum2 = 0;
            // An empty window here, which means b is past the last index, also returns with x
            // unchanged.
            if (nUpper >= nLower)
            {
                for (int i = nLower; i <= nUpper; ++i)
                {
                    dSum2 += x[i];
                }
            }
            else
                return;
            double d2 = dSum2 / (nUpper - nLower + 1);

            // Running minimum of the corrected curve, used after the loop to shift the whole curve
            // so it starts at zero.
            double dMin1 = 1e49;
            // The copy keeps the original value at index Length-d, which the loop overwrites
            // before it reaches the later indices that blend with it.
            double[] temp = new double[x.Length];
            System.Array.Copy(x, temp, x.Length);
            for (int i = 0; i < x.Length; ++i)
            {                
                // Points before c are pulled 75% toward the original value at c before d1 is
                // removed, which flattens the leading tail; points after Length-d get the same
                // treatment using that index and d2.
                if (i < c)
                {
                    x[i] = x[i] * 0.25 + temp[c] * 0.75 - d1;
                }
                else if (i > x.Length - d)
                {
                    x[i] = x[i] * 0.25 + temp[x.Length - d] * 0.75 - d2;
                }
                else if (i < a)
                {
                    x[i] -= d1;
                }
                else if (i > b)
                {
                    x[i] -= d2;
                }
                else
                {
                    // Inside [a, b] the subtracted baseline runs linearly from d1 at a to d2 at b.
                    // Example: a=3, b=6, d1=2, d2=5, i=4 gives (1*5 + 2*2)/3 = 3.
                    double b1 = d1, b2 = d2;
                    double n = ((i - a) * b2 + (b - i) * b1) / (b - a);
                    x[i] = x[i] - n;
                }

                if (x[i] < dMin1)
                    dMin1 = x[i];        

            }

            // The shift makes the smallest corrected value exactly 0, so no value is negative
            // afterwards.
            for (int i = 0; i < x.Length; ++i)
                x[i] -= dMin1;


        }

        /// <summary>
        /// Line fitting 
        /// </summary>
        public void LineFitting(double[] x, double[] y, out double m, out double b)
        {
            // Both outputs stay 0 when the fit is undefined, that is when x is empty or all x
            // values are equal, giving a zero denominator.
            m = 0;
            b = 0;
        
            // y must have at least as many elements as x; any extra y values are ignored.
            double sumx = 0, sumy = 0, sumxx = 0, sumyy = 0, sumxy = 0;
            double n = x.Length;
            for (int i = 0; i < x.Length; ++i)
            {
                sumx += x[i];
                sumy += y[i];
                sumxx += x[i] * x[i];
                sumyy += y[i] * y[i];
                sumxy += x[i] * y[i];
            }
            // Closed-form least squares for y = m*x + b. Example: x={0,1,2} and y={1,3,5} give
            // sums 3, 9, 5 and 13, denominator 6, m = (39-27)/6 = 2 and b = (45-39)/6 = 1.
            double denominator = n * sumxx - sumx * sumx;
            if (denominator != 0)
            {
                m = (n * sumxy - sumx * sumy) / denominator;
                b = (sumxx * sumy - sumx * sumxy) / denominator;
            }
        }
        #endregion

        #region 
        /// <summary>
        /// Calls Tm for every color from 1 to m_iNumColors-1; color 0 is never processed. input[0]
        /// holds the derivative curves, and output[0..3] must already hold the four grid
        /// collections for first-range temperature, second-range temperature, label and confidence.
        /// The method always returns the enum's default value.
        /// </summary>
        public ErrorHandle.eAnalysisERROR CalculateTm(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            C2D2DDouble dCurves = (C2D2DDouble)input[0];
            C1D2DDouble peakL = (C1D2DDouble)output[0];
            C1D2DDouble peakW = (C1D2DDouble)output[1];
            C1D2DInt label = (C1D2DInt)output[2];
            C1D2DDouble confidence = (C1D2DDouble)output[3];

            // Defaults are kept when pars is null or has fewer than two entries; otherwise pars[0]
            // and pars[1] must be boxed ints, and the sensitivity is raised to at least 4.
            int c = 3;
            int nSensitivity = 4;
            // These bounds are only starting values; MeltingTMRange overwrites them for each
            // color.
            double dMin = 65, dMax = 90;
            if (pars != null && pars.Count > 1)
            {
                c = (int)pars[0];
                nSensitivity = Math.Max(4, (int)pars[1]);
            }


            // Missing grids are created with the dimensions of that color's shoot-0 curve, so
            // grids that already exist are reused and overwritten.
            for (int k = 1; k < m_iNumColors; ++k)
            {
                C2DDouble c2dDCurves = dCurves.m_data[0, k];
                if (peakL.m_data[k] == null)
                {
                    peakL.m_data[k] = new C2DDouble(c2dDCurves.Dim);
                    peakL.m_data[k].Init();
                }
                if (peakW.m_data[k] == null)
                {
                    peakW.m_data[k] = new C2DDouble(c2dDCurves.Dim);
                    peakW.m_data[k].Init();
                }
                if (label.m_data[k] == null)
                {
                    label.m_data[k] = new C2DInt(c2dDCurves.Dim);
                    label.m_data[k].Init();
                }
                if (confidence.m_data[k] == null)
                {
                    confidence.m_data[k] = new C2DDouble(c2dDCurves.Dim);
                    confidence.m_data[k].Init();
                }
            }

            // The single-or-dual decision is made once and applies to every color.
            bool dualPeaks = IsTmAnalysisDualPeaks();
            for (int n = 1; n < m_iNumColors; ++n)
            {                
                double increase = 0;
                double dMin1 = 0, dMax1 = 0;
                // The second value returned is used as the temperature of shoot index 0, and
                // increase as degrees per shoot; GetTemperatureRange uses the values from the same
                // call in the same way.
                m_chipRun.GetMeltingTemperatureRange(ref dMax1, ref dMin1, ref increase);
                m_fw.MeltingTMRange(n, ref dMin, ref dMax);

                #region cal  Tm of all chambers
                // Converts the temperature window to shoot indices. Example: origin 60, increase
                // 0.5 and window 65 to 90 give indices 10 to 60, each capped at the last shoot,
                // with the start also kept at 0 or above.
                int iStartSearch = Math.Max(0, Math.Min(m_iNumShoots - 1, (int)((dMin - dMin1) / increase)));
                int iEndSearch = Math.Min(m_iNumShoots - 1, (int)((dMax - dMin1) / increase));

                // nPeakDistance is the sensitivity in degrees expressed as a rounded number of
                // shoots, and nOneD is one degree in shoots; with increase 0.5 and sensitivity 4
                // these are 8 and 2.
                int nPeakDistance = (int)(nSensitivity / increase + 0.5);
                int nOneD = (int)(1 / increase + 0.5);

                // This noise level is averaged over all wells of the color and feeds the peak
                // validation below.
                double dSTD = 0;
                CalculateStdForValidatingPeaks(n, iStartSearch, iEndSearch, nPeakDistance, nOneD, nSensitivity, dMin1, increase, dCurves, ref dSTD);             

                double dSensScaler = 5; 
                double dSensScaler2 = dSensScaler;  
                // Arguments map by position: c becomes the callee's nSensitivity, nSensitivity
                // becomes nSensitivityRange, and both ranges get the same scaler and noise value.
                CalculateTmForSingleOrDualPeaks(dualPeaks, n, iStartSearch, iEndSearch, nPeakDistance, nOneD, c, nSensitivity, dMin1, increase, dSensScaler, dSensScaler2, dSTD, dSTD, dCurves, peakL, peakW, label, confidence);
                #endregion

            }


            return default(ErrorHandle.eAnalysisERROR);
        }

        /// <summary>
        /// qPCR variant. For each color and well it records the Tm inside the window, the Tm of the
        /// strongest peak outside it, the share of peak area inside the window, and a 0/1 flag
        /// comparing that share with a threshold.
        /// </summary>
        public ErrorHandle.eAnalysisERROR CalculateQPCRTms(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            C2D2DDouble dCurves = (C2D2DDouble)input[0];
            C1D2DDouble peakL = (C1D2DDouble)output[0];
            C1D2DDouble peakW = (C1D2DDouble)output[1];
            C1D2DDouble peakRatio = (C1D2DDouble)output[2];
            C1D2DByte validratio = (C1D2DByte)output[3];

            int c = 3;
            int nSensitivity = 4;
            double dMin = 65, dMax = 90; 
            double peakRatioThreshold = 1;

            // Unlike CalculateTm, pars is read without checks and must hold at least five entries,
            // with ints at 0 and 1 and a double at 4, so the defaults above are always replaced.
            c = (int)pars[0];
            nSensitivity = Math.Max(4, (int)pars[1]);
            peakRatioThreshold = (double)pars[4]; // for qPCR
       
            // Output grids are created as in CalculateTm; output[3] holds byte grids.
            for (int k = 1; k < m_iNumColors; ++k)
            {
                C2DDouble c2dDCurves = dCurves.m_data[0, k];
                if (peakL.m_data[k] == null)
                {
                    peakL.m_data[k] = new Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DDouble(c2dDCurves.Dim);
                    peakL.m_data[k].Init();
                }
                if (peakW.m_data[k] == null)
                {
                    peakW.m_data[k] = new Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DDouble(c2dDCurves.Dim);
                    peakW.m_data[k].Init();
                }
                if (peakRatio.m_data[k] == null)
                {
                    peakRatio.m_data[k] = new Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DDouble(c2dDCurves.Dim);
                    peakRatio.m_data[k].Init();
                }
                if (validratio.m_data[k] == null)
                {
                    validratio.m_data[k] = new Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DByte(c2dDCurves.Dim);
                    validratio.m_data[k].Init();
                }
            }


            for (int n = 1; n < m_iNumColors; ++n)
            {               
             
                double increase = 0;
                double dMin1 = 0, dMax1 = 0;
                m_chipRun.GetMeltingTemperatureRange(ref dMax1, ref dMin1, ref increase);
                m_fw.MeltingTMRange(n, ref dMin, ref dMax);

                #region cal  Tm of all chambers, first trial
                int iStartSearch = Math.Max(0, Math.Min(m_iNumShoots - 1, (int)((dMin - dMin1) / increase))); 
                int iEndSearch = Math.Min(m_iNumShoots - 1, (int)((dMax - dMin1) / increase));

                int nPeakDistance = (int)(nSensitivity / increase + 0.5);
                int nOneD = (int)(1 / increase + 0.5);

                double dSTD = 0;
                CalculateStdForValidatingPeaks(n, iStartSearch, iEndSearch, nPeakDistance, nOneD, nSensitivity, dMin1, increase, dCurves, ref dSTD);            

                // A smaller scaler than the 5 used in CalculateTm is passed to peak validation
                // here.
                double dSensScaler = 3;    

                // c and nSensitivity map to the callee's nSensitivity and nSensitivityRange; peakL
                // and peakW receive the in-window and out-of-window temperatures.
                CalculateQPCRTmsPeaks(n, iStartSearch, iEndSearch, nPeakDistance, nOneD, c, nSensitivity, dMin1, increase, dSensScaler, dSTD, peakRatioThreshold, dCurves, peakL, peakW, peakRatio, validratio);
                #endregion
            }


            return default(ErrorHandle.eAnalysisERROR);
        }
      
        /// <summary>
        /// For each well, takes the GetSensitivityStd value at the well's most prominent point and
        /// averages these over the wells where it is positive. dSTD is added to, so callers pass 0;
        /// if no well contributes, dSTD keeps its incoming value.
        /// </summary>
        private void CalculateStdForValidatingPeaks(int iColor, int nStartSearch, int nEndSearch, int nPeakDistance, int nOneD, int nSensitivityRange, double dMin, double dInc, C2D2DDouble derivative, ref double dSTD)
        {
            int nSTDCount = 0;
            for (int y = 0; y < m_iNumYWells; ++y) // # of columns
            {
                for (int x = 0; x < m_iNumXWells; ++x) // # of rows
                {
                    int lowerBound = -1, upperBound = -1;
                    // Probe-list bounds replace the search range. Because they are written into
                    // the parameters, a later well without its own entry searches the range set by
                    // the last well that had one.
                    bool boundsExist = GetTemperatureRange(iColor, x, y, ref lowerBound, ref upperBound);
                    if (boundsExist)
                    {
                        nStartSearch = lowerBound;
                        nEndSearch = upperBound;
                    }

                    int start = nStartSearch;
                    int end = nEndSearch;

    

                    SumStandardDeviationOnPeak(iColor, x, y, start, end, derivative, nPeakDistance, nOneD, nSensitivityRange, ref dSTD, ref nSTDCount);
                }
            }
            // Divides only when at least one well contributed, so a zero count never reaches the
            // division.
            if (nSTDCount > 0) dSTD /= nSTDCount;
        } // end of CalculateStdForValidatingPeaks 

  

        /// <summary>
        /// Calls one or two peaks per well. In single mode the whole range goes to tms and tms2 is
        /// set to 999; in dual mode the range is split at the probe's divide temperature, and both
        /// halves include the pivot index.
        /// </summary>
        private void CalculateTmForSingleOrDualPeaks(bool dualPeaks, int iColor, int nStartSearch, int nEndSearch, int nPeakDistance, int nOneD, int nSensitivity, int nSensitivityRange, double dMin, double dInc, double dSensScaler, double dSensScaler2, double dSTD, double dSTD2, C2D2DDouble derivative, C1D2DDouble tms, C1D2DDouble tms2, C1D2DInt clusteringLabels, C1D2DDouble callConfidences)
        {

            for (int y = 0; y < m_iNumYWells; ++y) // # of columns
            {
                for (int x = 0; x < m_iNumXWells; ++x) // # of rows
                {
                    int lowerBound = -1, upperBound = -1;                    
                    // As in CalculateStdForValidatingPeaks, probe-list bounds replace the range
                    // and carry over to later wells.
                    bool boundsExist = GetTemperatureRange(iColor, x, y, ref lowerBound, ref upperBound);
                    if (boundsExist)
                    {
                        nStartSearch = lowerBound;
                        nEndSearch = upperBound;
                    }

                    // -4 is the starting label; SetMeltingTemperature replaces it with 0 for a
                    // valid peak or 1 otherwise.
                    clusteringLabels.m_data[iColor].m_data[x, y] = -4;

                    if (!dualPeaks)
                    {
                        int start = nStartSearch;
                        int end = nEndSearch;               

                        SetMeltingTemperature(iColor, x, y, start, end, derivative, tms, clusteringLabels, callConfidences, nPeakDistance, nOneD, nSensitivity, nSensitivityRange, dSensScaler, dInc, dSTD, true);

                        tms2.m_data[iColor].m_data[x, y] = 999;
                    }
                    else
                    {                       
                        // Converts the divide temperature to a shoot index, clamped to the shoot
                        // range. Example: divide 75, origin 60 and step 0.5 give pivot 30. A
                        // missing entry returns 0, which clamps to index 0, so the lower range
                        // then tests only its start index.
                        double divideTemperaturePoint = GetTemperatureDivide(iColor, x, y);
                        int pivotTemperature = (int)((divideTemperaturePoint - dMin) / dInc);
                        pivotTemperature = Math.Max(0, pivotTemperature);
                        pivotTemperature = Math.Min(pivotTemperature, m_iNumShoots - 1);

                        int start = nStartSearch;
                        int end = pivotTemperature;
                        SetMeltingTemperature(iColor, x, y, start, end, derivative, tms, clusteringLabels, callConfidences, nPeakDistance, nOneD, nSensitivity, nSensitivityRange, dSensScaler, dInc, dSTD, true);

                        // This second call writes label and confidence again, so in dual mode
                        // those two grids hold the upper range's result.
                        start = pivotTemperature;
                        end = nEndSearch;
                        SetMeltingTemperature(iColor, x, y, start, end, derivative, tms2, clusteringLabels, callConfidences, nPeakDistance, nOneD, nSensitivity, nSensitivityRange, dSensScaler2, dInc, dSTD2, true);                        
                    }

                } // for each row
            } // for each column            
        } // end of CalculateTmForSingleOrDualPeaks 
     

        /// <summary>
        /// For each well, finds the best peak inside [start, end] and the best peak outside it, and
        /// stores peak1 / (peak1 + peak2) as the ratio.
        /// </summary>
        private void CalculateQPCRTmsPeaks(int iColor, int nStartSearch, int nEndSearch, int nPeakDistance, int nOneD, int nSensitivity, int nSensitivityRange, double dMin, double dInc, 
            double dSensScaler, double dSTD, double peakRatioThreshold, C2D2DDouble derivative, C1D2DDouble tms, C1D2DDouble tms2, C1D2DDouble peakRatio, C1D2DByte validratio)
        {
            for (int y = 0; y < m_iNumYWells; ++y) // # of columns
            {
                for (int x = 0; x < m_iNumXWells; ++x) // # of rows
                {
                    int lowerBound = -1, upperBound = -1;                    
                    bool boundsExist = GetTemperatureRange(iColor, x, y, ref lowerBound, ref upperBound);
                    if (boundsExist)
                    {
                        nStartSearch = lowerBound;
                        nEndSearch = upperBound;
                    }

                    int start = nStartSearch;
                    int end = nEndSearch;

                    double peak1 = 0;
                    double peak2 = 0;

                    // The first call searches inside the range and writes tms; the second, with
                    // the false flag, searches only outside it and writes tms2.
                    SetMeltingTemperatureAndPeak(iColor, x, y, start, end, derivative, tms, ref peak1, nPeakDistance, nOneD, nSensitivity, nSensitivityRange, dSensScaler, dInc, dSTD, true);
                    SetMeltingTemperatureAndPeak(iColor, x, y, start, end, derivative, tms2, ref peak2, nPeakDistance, nOneD, nSensitivity, nSensitivityRange, dSensScaler, dInc, dSTD, false);

                    // Ratio rules: no inside peak gives 0, and an inside peak with no outside peak
                    // gives 1. Example: areas 3 and 1 give 0.75, flagged 0 against a threshold of
                    // 0.8 and 1 against 0.7.
                    if (peak1 == 0) peakRatio.m_data[iColor].m_data[x, y] = 0;
                    else if (peak2 == 0) peakRatio.m_data[iColor].m_data[x, y] = 1;
                    else peakRatio.m_data[iColor].m_data[x, y] = peak1 / (peak1 + peak2);

                    if (peakRatio.m_data[iColor].m_data[x, y] < peakRatioThreshold) validratio.m_data[iColor].m_data[x, y] = 0;
                    else validratio.m_data[iColor].m_data[x, y] = 1;

                } // for each row
            } // for each column
        } // end of CalculateQPCRTmsPeaks 

        /// <summary>
        /// Gets the divide temperature of the probe for the given chamber.
        /// </summary>
        private double GetTemperatureDivide(int iColor, int x, int y)
        {
            // Here the reagent index always comes from GetReagentIndexFromImageIndex(x), unlike
            // GetTemperatureRange, which uses the block index on multi-block runs. Returns 0.0
            // when the store, its parameters, the probe list or the entry is missing.
            int reagent = GetReagentIndexFromImageIndex(x);
            double divide = 0.0;
            Common.IParameterStore paramStore = m_chipRun;
            if (paramStore != null)
            {
                if (paramStore.Params != null)
                {
                    Common.Parameter probeList = paramStore.Params[Common.BaseParameters.PROBE_LIST];
                    if (probeList != null)
                    {
                        Common.Parameter val = null;
                        if (UsesInletRangesParameter())
                        {
                            // The key is the probe name, two colons and the one-based reagent
                            // index; probeTypeArray is indexed by color minus 1 because colors
                            // start at 1.
                            string key = m_chipRun.probeTypeArray[iColor - 1].Name + ":" + ":" + (reagent + 1);
                            val = probeList[key];
                        }
                        else
                        {
                            // Otherwise the key uses the reagent name; if there is no name, no
                            // lookup is made and 0.0 is returned.
                            string reagentName = m_chipRun.GetReagentName(x, y, m_chipRun.probeTypeArray[iColor - 1].Name);
                            if (reagentName != null)
                            {
                                string key = m_chipRun.probeTypeArray[iColor - 1].Name + "::" + reagentName;
                                val = probeList[key];
                            }
                        }
                        if (val != null)
                        {
                            return val.DivideDoubleValue;
                        }
                    }
                }
            }               
            return divide;
        }


        /// <summary>
        /// True only when the run's application data is a MeltingCurveAppData whose AnalysisType
        /// differs from the enum's default value; any null along the way gives false. The result
        /// chooses between index-based and name-based probe-list keys.
        /// </summary>
        private bool UsesInletRangesParameter()
        {
            if (m_chipRun == null)
            {
                return false;
            }
            if (m_chipRun.ApplicationData == null)
            {
                return false;
            }
            DataModel.MeltingCurveAppData appData = m_chipRun.ApplicationData as DataModel.MeltingCurveAppData;
            if (appData == null)
            {
                return false;
            }
            if (appData.AnalysisType != default(DataModel.MeltingCurveAnalysisType))
            {
                return true;
            }
            return false;
        }
  

        /// <summary>
        /// If the well's probe-list entry is found, returns its temperature range as clamped shoot
        /// indices together with true; otherwise returns false and leaves the bounds as passed in.
        /// </summary>
        private bool GetTemperatureRange(int iColor, int x, int y, ref int lowerBound, ref int upperBound)
        {         
            bool boundsExist = false;
            int reagent = -1;
            // Single-block runs derive the reagent from x; multi-block runs ask for the block
            // index of the well.
            if (m_chipRun.GetBlockCount() == 1)
            {
                reagent = GetReagentIndexFromImageIndex(x);
            } 
            else    
            {
                reagent = m_chipRun.GetBlockIndex(x, y);
            }
            Common.IParameterStore paramStore = m_chipRun;
            if (paramStore != null)
            {
                if (paramStore.Params != null)
                {
                    Common.Parameter probeList = paramStore.Params[Common.BaseParameters.PROBE_LIST];
                    if (probeList != null)
                    {
                        Common.Parameter val = null;
                        if (UsesInletRangesParameter())
                        {
                            string key = m_chipRun.probeTypeArray[iColor - 1].Name + ":" + ":" + (reagent + 1);
                            val = probeList[key];
                        }
                        else
                        {
                            string reagentName = m_chipRun.GetReagentName(x, y, m_chipRun.probeTypeArray[iColor - 1].Name);
                            if (reagentName != null)
                            {
                                string key = m_chipRun.probeTypeArray[iColor - 1].Name + "::" + reagentName;
                                val = probeList[key];
                            }
                        }
                        if (val != null)
                        {           
                            #region new feature

                            // DoubleValue gives the lower temperature of the range and
                            // MaxDoubleValue the upper one.
                            double min = val.DoubleValue;
                            double max = val.MaxDoubleValue;

                            // convert temperatures to indexes
                            double dMin = 0, dMax = 0, dIncrmt = 0;
                            // The range comes from m_fw.m_chipRun, and its second value is the
                            // temperature at index 0. Math.Round rounds midpoints to even.
                            // Example: origin 60, step 0.5 and range 70.2 to 84.9 give indices 20
                            // and 50.
                            m_fw.m_chipRun.GetMeltingTemperatureRange(ref dMin, ref dMax, ref dIncrmt);                                                        
                            lowerBound = (int)Math.Round((min - dMax) / dIncrmt);
                            upperBound = (int)Math.Round((max - dMax) / dIncrmt);
                            // set indexes
                            ConstrainBounds(ref lowerBound, ref upperBound);
                            // convert back to temperature
                            val.Value = (lowerBound * dIncrmt) + dMax;
                            val.MaxValue = (upperBound * dIncrmt) + dMax;
                            
                            // By this point the entry has been rewritten to the snapped
                            // temperatures, 70 and 85 in the example, so every call changes the
                            // stored parameter.
                            return true;


                            #endregion
                        }
                    }
                }
            }
            return boundsExist;
        }

        /// <summary>
        /// Orders the pair and clamps both into [0, m_iNumShoots-1]. Example: (55, -3) with 50
        /// shoots swaps to (-3, 55) and then clamps to (0, 49).
        /// </summary>
        private void ConstrainBounds(ref int lowerBound, ref int upperBound)
        {
            if (upperBound < lowerBound)
            {
                int tmp = upperBound;
                upperBound = lowerBound;
                lowerBound = tmp;
            }
            lowerBound = Math.Max(0, lowerBound);
            lowerBound = Math.Min(m_iNumShoots - 1, lowerBound);
            upperBound = Math.Max(0, upperBound);
            upperBound = Math.Min(m_iNumShoots - 1, upperBound);
        }

        #region For Smart
        /// <summary>
        /// Finds the most prominent index in [start, end], keeping the earliest on ties, and adds
        /// GetSensitivityStd at that index to the running sum, counting it only when positive. If
        /// start is after end the loop is skipped and start is used.
        /// </summary>
        private void SumStandardDeviationOnPeak(int iColor, int x, int y, int start, int end, C2D2DDouble derivative, int nPeakDistance, int nOneD, int nSensitivityRange,
            ref double dSTD, ref int nSTDCount)
        {
            int nMaxLoc = start;
            double dMax = double.NegativeInfinity;
            for (int i = start; i <= end; ++i)
            {                               
                double diff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                if (diff > dMax)
                {
                    dMax = diff;
                    nMaxLoc = i;
                }
            }  

            double stdDev = GetSensitivityStd(derivative, nSensitivityRange, nMaxLoc, iColor, x, y);
            if (stdDev > 0)
            {
                dSTD += stdDev;
                ++nSTDCount;
            }
        }

     
        // set melting temperature either in searching range or out of searching range
        private void SetMeltingTemperature(int iColor, int x, int y, int start, int end, C2D2DDouble derivative, C1D2DDouble tms, C1D2DInt clusteringLabels, C1D2DDouble callConfidences,
              int nPeakDistance, int nOneD, int nSensitivity, int nSensitivityRange, double dSensScaler, double dInc, double dSTD, bool search_in_range)
        {
            // first step: search data range for peak
            int nMaxLoc = 0;
            // In range, the candidates are start..end; otherwise they are index 0 plus every index
            // below start and above end. The first candidate is scored before the loop, and the
            // strict comparison keeps the earliest of equal scores.
            double dMaxDiff = 0.0;
            if (search_in_range)
            {
                nMaxLoc = start;
                dMaxDiff = GetDifference(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);
                // if necessary, replace with data range for peak
                for (int i = start; i <= end; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }  
            }
            else
            {
                nMaxLoc = 0;
                dMaxDiff = GetDifference(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);
                // if necessary, replace with data range for peak
                for (int i = 0; i < start; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }

               
                for (int i = end + 1; i < m_iNumShoots; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }
            }




            double dMaxValue = -1.0;
            // Moves the most prominent point to the highest raw value within nPeakDistance of it,
            // limited to [nOneD, m_iNumShoots-nOneD-1].
            nMaxLoc = GetMaximaLoc(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);

            double confidence = 0;
            // IsValidPeak decides the label and supplies the confidence.
            if (IsValidPeak(derivative, nSensitivity, nSensitivityRange, dSensScaler, dSTD, nMaxLoc, nPeakDistance, nOneD, iColor, x, y, ref confidence))
            {
                int peak_distance = 2; // fit to a parabola with t(nMaxLoc-2) ~ t(nMaxLoc+2)
                int nDataLength = peak_distance * 2 + 1;  // the length for calculating peak with a second-degree  polynomial fit.

                dMaxValue = nMaxLoc;
                
                // The five-point fit needs two shoots on each side; near the ends the integer
                // location is kept. Adding nMaxLoc-2 maps the fit result from the window back to
                // shoot indices. Example: nMaxLoc 30 and a fit of 2.3 give 30.3.
                if ((nMaxLoc >= peak_distance) && (nMaxLoc < m_iNumShoots - peak_distance))
                {
                    double[] tmpPeakIndex = new double[nDataLength];
                    for (int i = 0; i < nDataLength; ++i)
                    {
                        tmpPeakIndex[i] = derivative.m_data[nMaxLoc - peak_distance + i, iColor].m_data[x, y];
                    }

                    dMaxValue = m_chiprunWrapper.CalculateTmUseSecondDegreePolynomialFit(tmpPeakIndex, nDataLength) + nMaxLoc - peak_distance;
                }
                clusteringLabels.m_data[iColor].m_data[x, y] = 0;
                callConfidences.m_data[iColor].m_data[x, y] = confidence;
            }
            else
            {
                clusteringLabels.m_data[iColor].m_data[x, y] = 1;
            }            

            // The fitted position must be positive and within one degree of the integer peak. With
            // step 0.5, 30.3 from 30 is kept, while 32.5 (1.25 degrees away) gives 999 and zero
            // confidence, as do an invalid peak (-1) and a location of exactly 0.
            if (dMaxValue > 0 && (Math.Abs(dMaxValue - nMaxLoc) * dInc <= 1))
            {
                tms.m_data[iColor].m_data[x, y] = m_chipRun.GetMeltingTemperature(dMaxValue);
                        
            }
            else
            {
                tms.m_data[iColor].m_data[x, y] = 999;
                callConfidences.m_data[iColor].m_data[x, y] = 0;
            }  
        }


        /// <summary>
        /// Runs the same peak search, refinement, validation and fit as SetMeltingTemperature but
        /// writes no label or confidence. It returns the peak area through peak instead, which is 0
        /// whenever the temperature is 999.
        /// </summary>
        private void SetMeltingTemperatureAndPeak(int iColor, int x, int y, int start, int end, C2D2DDouble derivative, C1D2DDouble tms, ref double peak, 
            int nPeakDistance, int nOneD, int nSensitivity, int nSensitivityRange, double dSensScaler, double dInc, double dSTD, bool search_in_range)
        {
            peak = 0;

            // first step: search data range for peak
            int nMaxLoc = 0;
            double dMaxDiff = 0.0;
            if (search_in_range)
            {
                nMaxLoc = start;
                dMaxDiff = GetDifference(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);
                // if necessary, replace with data range for peak
                for (int i = start; i <= end; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }  
            }
            else
            {
                nMaxLoc = 0;
                dMaxDiff = GetDifference(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);
                // if necessary, replace with data range for peak
                for (int i = 0; i < start; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }
               
                for (int i = end + 1; i < m_iNumShoots; ++i)
                {
                    double dDiff = GetDifference(derivative, i, nPeakDistance, nOneD, iColor, x, y);
                    if (dDiff > dMaxDiff)
                    {
                        dMaxDiff = dDiff;
                        nMaxLoc = i;
                    }
                }
            }

            double dMaxValue = -1.0;
            nMaxLoc = GetMaximaLoc(derivative, nMaxLoc, nPeakDistance, nOneD, iColor, x, y);            

            double confidence = 0;
            if (IsValidPeak(derivative, nSensitivity, nSensitivityRange, dSensScaler, dSTD, nMaxLoc, nPeakDistance, nOneD, iColor, x, y, ref confidence))
            {
                int peak_distance = 2; // fit to a parabola with t(nMaxLoc-2) ~ t(nMaxLoc+2)
                int nDataLength = peak_distance * 2 + 1; // the length for calculating peak with a second-degree polynomial fit.


                dMaxValue = nMaxLoc;

                if ((nMaxLoc >= peak_distance) && (nMaxLoc < m_iNumShoots - peak_distance))
                {
                    double[] tmpPeakIndex = new double[nDataLength];
                    for (int i = 0; i < nDataLength; ++i)
                    {
                        tmpPeakIndex[i] = derivative.m_data[nMaxLoc - peak_distance + i, iColor].m_data[x, y];
                    }

                    dMaxValue = m_chiprunWrapper.CalculateTmUseSecondDegreePolynomialFit(tmpPeakIndex, nDataLength) + nMaxLoc - peak_distance;
                }
            }

            if (dMaxValue > 0 && (Math.Abs(dMaxValue - nMaxLoc) * dInc <= 1))
            {
                tms.m_data[iColor].m_data[x, y] = m_chipRun.GetMeltingTemperature(dMaxValue);

                // If the fitted position lies on the wrong side, the integer location's
                // temperature is used: the in-range search falls back when the position is below
                // start or above end, and the outside search when it lies strictly between them.
                if (search_in_range)
                {
                    if ((dMaxValue < start || dMaxValue > end)) // out of range: use the maxima location
                    {

                        tms.m_data[iColor].m_data[x, y] = m_chipRun.GetMeltingTemperature(nMaxLoc);
                    }
                }
                else
                {
                    if (!search_in_range && (dMaxValue > start && dMaxValue < end))
                        tms.m_data[iColor].m_data[x, y] = m_chipRun.GetMeltingTemperature(nMaxLoc);
                }

                // The area is measured around the integer location, not the fitted one.
                peak = (getPeakValue(nMaxLoc, nPeakDistance, nOneD, iColor, x, y, derivative));
            }
            else
            {
                tms.m_data[iColor].m_data[x, y] = 999;
                peak = 0;
            }
        }

        // get the peak value for the first derivative curve
        // peak = sum(values not lower than their outer neighbors in the peak area) - average of the two boundaries * No. of values
        private double getPeakValue(int nMaxLoc, int nPeakDistance, int nOneD, int c, int x, int y, C2D2DDouble derivative)
        {
            // The walks stop at the first rise or at the window limits. Example: values 1,3,5,4,2
            // with the peak at 5 sum to 15, the subtracted part is (1+2)*5/2 = 7.5, and 7.5 is
            // returned; negative results become 0.
            int start = Math.Max(nOneD, nMaxLoc - nPeakDistance);
            int end = Math.Min(m_iNumShoots - nOneD - 1, nMaxLoc + nPeakDistance);

            double peak = 0.0;
            double peakVar = 0;
            double minv = 0;
            int left=0, right=0;
            // left boundary
            peakVar = derivative.m_data[nMaxLoc, c].m_data[x, y];
            minv = derivative.m_data[nMaxLoc, c].m_data[x, y];
            left = nMaxLoc;
            for (int i = nMaxLoc - 1; i >= start; --i)
            {
                if (derivative.m_data[i, c].m_data[x, y] > minv) break;
                peakVar += derivative.m_data[i, c].m_data[x, y];
                minv = derivative.m_data[i, c].m_data[x, y];
                left = i;
            }

            // right boundary
            minv = derivative.m_data[nMaxLoc, c].m_data[x, y];
            right = nMaxLoc;
            for (int i = nMaxLoc + 1; i <= end; ++i)
            {
                if (derivative.m_data[i, c].m_data[x, y] > minv) break;
                peakVar += derivative.m_data[i, c].m_data[x, y];
                minv = derivative.m_data[i, c].m_data[x, y];
                right = i;
            }

            peak = peakVar - (derivative.m_data[left, c].m_data[x, y] + derivative.m_data[right, c].m_data[x, y]) * (right - left + 1) / 2;

            if (peak < 0) peak = 0;
            return peak;
        }

       

        /// <summary>
        /// Walks downhill from nMaxLoc on each side within the window, stopping at the first rise,
        /// and returns the smaller of the two drops to the lowest points reached. The result is
        /// never negative and is 0 when a neighbour is higher. Example: 1,3,5,4,2,6 at the 5
        /// reaches 1 and 2, giving min(4, 3) = 3.
        /// </summary>
        private double GetDifference(C2D2DDouble dCurves, int nMaxLoc, int nPeakDistance, int nOneD, int c, int x, int y)
        {
            double m = 0;
            int nFirst = Math.Max(nOneD, nMaxLoc - nPeakDistance);
            int nLast = Math.Min(m_iNumShoots - nOneD - 1, nMaxLoc + nPeakDistance);

            double minv = 0;
            minv = dCurves.m_data[nMaxLoc, c].m_data[x, y];
            int nLeftMinLoc = nMaxLoc;
            int i;
            for (i = nMaxLoc - 1; i >= nFirst; --i)
            {
                if (dCurves.m_data[i, c].m_data[x, y] > minv)
                    break;
                minv = dCurves.m_data[i, c].m_data[x, y];
                nLeftMinLoc = i;
            }

            minv = dCurves.m_data[nMaxLoc, c].m_data[x, y];
            int nRightMinLoc = nMaxLoc;
            for (i = nMaxLoc + 1; i <= nLast; ++i)
            {
                if (dCurves.m_data[i, c].m_data[x, y] > minv)
                    break;
                minv = dCurves.m_data[i, c].m_data[x, y];
                nRightMinLoc = i;
            }

            m = Math.Min(dCurves.m_data[nMaxLoc, c].m_data[x, y] - dCurves.m_data[nLeftMinLoc, c].m_data[x, y], dCurves.m_data[nMaxLoc, c].m_data[x, y] - dCurves.m_data[nRightMinLoc, c].m_data[x, y]);
            return m;
        }

        /// <summary>
        /// Returns the index of the largest value in the same window. The search starts from
        /// nMaxLoc's own value, so nMaxLoc is kept unless a value is strictly higher, and among
        /// equal higher values the leftmost wins.
        /// </summary>
        private int GetMaximaLoc(C2D2DDouble dCurves, int nMaxLoc, int nPeakDistance, int nOneD, int c, int x, int y)
        {
            int nFirst = Math.Max(nOneD, nMaxLoc - nPeakDistance);
            int nLast = Math.Min(m_iNumShoots - nOneD - 1, nMaxLoc + nPeakDistance);

            double dMax = dCurves.m_data[nMaxLoc, c].m_data[x, y];
            int nfinalMaxLoc = nMaxLoc;
            for (int i = nFirst; i <= nLast; ++i)
            {
                if ((i >= 0) && (i < m_iNumShoots))
                {
                    if (dCurves.m_data[i, c].m_data[x, y] > dMax)
                    {
                        dMax = dCurves.m_data[i, c].m_data[x, y];
                        nfinalMaxLoc = i;
                    }
                }
            }
            return nfinalMaxLoc;
        }
        #endregion
        #endregion
    } // end of class ChamberFinder
}
