using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;

using Pelmemex.VelnoRia.AnalysisEngine.COM.PelmemexAnalysisAlgorithms;
using Pelmemex.VelnoRia.AnalysisEngine.COM.PelmemexAnalysisFramework;

using Pelmemex.VelnoRia.ErrorHandle;

using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.ImagingProcessing;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /**
         * Calcualte following values:
         * - snpCallRate
         * - snpCallConf
         * - snpCall11
         * - snpCall12
         * - snpCall22
         * - snpCallNTC
         * - snpCallNoCall
         * - snpCallInvalid
         * @param input
         *              input[0] : snpFinalCalls (user call)
         *              input[1] : snpAutoCalls
         *              input[2] : snpAutoConfidence
         * @param pars
         * @param output
         *              output[0] : snpCallRate
         *              output[1] : snpCallConf
         *              output[2] : snpCall11
         *              output[3] : snpCall12
         *              output[4] : snpCall22
         *              output[5] : snpCallNTC
         *              output[6] : snpCallNoCall
         *              output[7] : snpCallInvalid
         * @return
         */
        public eAnalysisERROR SNPCallStatistics(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            // The user calls in input[0] are the reference for every count. Auto calls and
            // confidence only feed the concordance figures. The loops below only add to the
            // outputs, so they are reset first.
            C2DInt snpFinalCalls = (C2DInt)input[0];
            C2DInt snpAutoCalls = (C2DInt)input[1];
            C2DDouble snpAutoConfidence = (C2DDouble)input[2];

            C1DDouble snpCallRate = (C1DDouble)output[0];
            C1DDouble snpCallConf = (C1DDouble)output[1];
            C1DInt snpCall11 = (C1DInt)output[2];
            C1DInt snpCall12 = (C1DInt)output[3];
            C1DInt snpCall22 = (C1DInt)output[4];
            C1DInt snpCallNTC = (C1DInt)output[5];
            C1DInt snpCallNoCall = (C1DInt)output[6];
            C1DInt snpCallInvalid = (C1DInt)output[7];

            snpCallRate.Init();
            snpCallConf.Init();
            snpCall11.Init();
            snpCall12.Init();
            snpCall22.Init();
            snpCallNTC.Init();
            snpCallNoCall.Init();
            snpCallInvalid.Init();

            // Samples per assay are the same for every assay. This count includes no-calls, so
            // no-calls lower the call rate.
            int numPoints = ChipAssaysIterator.NumberOfSamplesPerAssay;
            ForEachAssay(delegate(int snp, AssayChambersIterator assayChambersIterator)
            {
                // Chambers where the auto call matches a user genotype call, plus chambers where
                // the auto call is a genotype the user disagrees with. NTC, no-call and invalid
                // user calls that match are left out.
                int totalSampleCountExcalidINVAndNTC = 0;

                int c, r;
                foreach (Point point in assayChambersIterator)
                {
                    c = point.X;
                    r = point.Y;
                    // Compute important metrics
                    if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_AA)
                    {
                        snpCall11.m_data[snp]++;
                        // Until the end of the assay, snpCallRate holds the number of genotype
                        // calls (AA, AB or BB). It becomes a percentage after the loop.
                        snpCallRate.m_data[snp] += 1;
                    }
                    else if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_AB)
                    {
                        snpCall12.m_data[snp]++;
                        snpCallRate.m_data[snp] += 1;
                    }
                    else if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_BB)
                    {
                        snpCall22.m_data[snp]++;
                        snpCallRate.m_data[snp] += 1;
                    }
                    else if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_NOAMPAUT)
                    {
                        snpCallNTC.m_data[snp]++;
                    }
                    else if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_NOCLASS)
                    {
                        snpCallNoCall.m_data[snp]++;
                    }
                    else if (snpFinalCalls.m_data[c, r] == (int)eSNPCalls.SNP_INVALID)
                    {
                        snpCallInvalid.m_data[snp]++;
                    }

                    // compute concordance stats, ignoring NTC and invalids
                    if (snpFinalCalls.m_data[c, r] == snpAutoCalls.m_data[c, r] && snpFinalCalls.m_data[c, r] != (int)eSNPCalls.SNP_NOCLASS && snpFinalCalls.m_data[c, r] != (int)eSNPCalls.SNP_INVALID && snpFinalCalls.m_data[c, r] != (int)eSNPCalls.SNP_NOAMPAUT)
                    {
                        // agreement found

                        snpCallConf.m_data[snp] += snpAutoConfidence.m_data[c, r];
                        totalSampleCountExcalidINVAndNTC++;
                    }
                    else if (snpFinalCalls.m_data[c, r] != snpAutoCalls.m_data[c, r] && snpAutoCalls.m_data[c, r] != (int)eSNPCalls.SNP_NOCLASS && snpAutoCalls.m_data[c, r] != (int)eSNPCalls.SNP_INVALID && snpAutoCalls.m_data[c, r] != (int)eSNPCalls.SNP_NOAMPAUT)
                    {
                        // valid call disagreemenT
                        totalSampleCountExcalidINVAndNTC++;
                    }
                }

                // The denominator drops NTC and invalid chambers but keeps no-calls. Example: 96
                // samples, 4 NTC, 2 invalid and 81 genotype calls gives 100 * 81 / 90 = 90.
                int totalSampleCountIncludeINV = numPoints - snpCallNTC.m_data[snp] - snpCallInvalid.m_data[snp];
                if (totalSampleCountIncludeINV >= 1)
                    snpCallRate.m_data[snp] = 100 * snpCallRate.m_data[snp] / totalSampleCountIncludeINV;
                else
                    snpCallRate.m_data[snp] = 0;


                // Only agreeing chambers add confidence, but disagreements still add to the count,
                // so disagreements pull the mean down. Example: 9 agreements at 1.0 each plus 3
                // disagreements gives 9 / 12 = 0.75. With an empty set the result is 0, not NaN.
                if (totalSampleCountExcalidINVAndNTC > 0)
                    snpCallConf.m_data[snp] /= totalSampleCountExcalidINVAndNTC;
                else
                    snpCallConf.m_data[snp] = 0;

                return true;
            });

            return eAnalysisERROR.eANALYSIS_OK;
        }

        /// <summary>
        /// True when no chip run is set, or when reagents map by reagent number and sample number.
        /// False otherwise.
        /// </summary>
        private bool IsAssayAsColumn()
        {
            if (null == m_chipRun)
            {
                return true;
            }
            else if (ChipDefinition.ChamberInfo.eMappingMethod.ReagentNumberAndSampleNumber == m_chipRun.GetReagentMappingMethod())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /**
        * Copy SNP ratio data without normalization and record default normalization info for each assay.
        * @param input
        * @param output
        * @return
        */
        private eAnalysisERROR SNPRatioNoNormalization(ArrayList input, ref ArrayList output)
        {
            //	// singleCycleData is an array, actually its sized 5, with only the first 3 being initialized, (i) is the 'page #' of the memory copy format
            //	// the 1th page 'assumed' to contain mean values, 2nd page being variances and 3rd values are counts (the # of points selected for mean and variance)
            //	// this is done like this b/c when NTC ends we do not know how many pts we have before hand thouogh at the end of NTCs we know how many we mean value to dump into arrays.
            C1D2DDouble singleCycleData = (C1D2DDouble)input[0];
            C1D2DDouble snpRatioDataNormalized = (C1D2DDouble)output[0];
            //	// <manual call> can be from folder specified in config file by GT_USER_CALL_FOLDER_NAME
            C2DInt snpManualCalls = (C2DInt)input[1];
            C2DString sampleType = (C2DString)input[2];

            //	// iterate over the assay runs
            ChipAssaysIterator assaysIterator = ChipAssaysIterator;
            int numAssayRuns = assaysIterator.NumberOfAssays;
            int numTestsPerAssayRun = assaysIterator.NumberOfSamplesPerAssay;

            ArrayList boardInfo = new ArrayList();
            boardInfo.Add(m_iNumXWells);
            boardInfo.Add(m_iNumYWells);

            // check for mem leak
            for (int color = 0; color < m_iNumColors; color++)
            {
                // An output page is allocated only when it is absent, so an existing buffer is
                // reused and every chamber is overwritten below.
                if (null == (snpRatioDataNormalized.m_data[color]))
                {
                    snpRatioDataNormalized.m_data[color] = new C2DDouble(boardInfo);
                    snpRatioDataNormalized.m_data[color].Init();
                }
            }

            // Every colour page is copied unchanged. The output must have at least m_iNumColors
            // pages.
            for (int chamberX = 0; chamberX < m_iNumXWells; chamberX++)
            {
                for (int chamberY = 0; chamberY < m_iNumYWells; chamberY++)
                {
                    for (int color = 0; color < m_iNumColors; color++)
                    {
                        snpRatioDataNormalized.m_data[color].m_data[chamberX, chamberY] = singleCycleData.m_data[color].m_data[chamberX, chamberY];
                    }
                }
            }

            // handle database
            bool useAssayDatabase = false;
            // The database is used only when the app data is genotyping data with a classifier set
            // whose UseDatabase flag is on. Otherwise nothing is stored.
            GenoTypeAppData appData = m_fw.m_chipRun.ApplicationData as GenoTypeAppData;
            AssayClassifiers assayDatabase = null;
            if (null != appData)
            {
                assayDatabase = appData.ChipRunAssayClassifiers;
                useAssayDatabase = (null != assayDatabase) && assayDatabase.UseDatabase;
            }

            // populate normalization info
            double dDoseMeterReference = 1.0;
            double dDoseMeterReporterFAM = 1.0;
            double dDoseMeterReporterVIC = 1.0;
            // Without the database, the dose-meter values stay 1.0 and are never read.
            if (useAssayDatabase)
            {
                GetDoseMeterReadings(ref dDoseMeterReference, ref dDoseMeterReporterFAM, ref dDoseMeterReporterVIC);
            }
            for (int assayIndex = 0; assayIndex < numAssayRuns; assayIndex++)
            {
                if (useAssayDatabase)
                {
                    // Identity normalization: scale 1 and translation 0 on both alleles, keyed by
                    // the reagent index mapped from the assay's image index.
                    NormalizationInfo assayNormInfo = new NormalizationInfo();
                    assayNormInfo.scaleA1 = 1.0;
                    assayNormInfo.scaleA2 = 1.0;
                    assayNormInfo.transA1 = 0.0;
                    assayNormInfo.transA2 = 0.0;
                    assayNormInfo.dosemeterRef = dDoseMeterReference;
                    assayNormInfo.dosemeterA1 = dDoseMeterReporterFAM;
                    assayNormInfo.dosemeterA2 = dDoseMeterReporterVIC;
                    int reagentIndex = GetReagentIndexFromImageIndex(assayIndex);
                    assayDatabase.UpdateNormalizationOfOneAssay(assayNormInfo, reagentIndex);
                }
            }

            return eAnalysisERROR.eANALYSIS_OK;
        }


        /**
        * @param input
        * @param output
        * @return
        */
        private eAnalysisERROR SNPRatioNTCNormalization(ArrayList input, ref ArrayList output)
        {
            // singleCycleData is an array, actually its sized 5, with only the first 3 being initialized, (i) is the 'page #' of the memory copy format
            // the 1th page 'assumed' to contain mean values, 2nd page being variances and 3rd values are counts (the # of points selected for mean and variance)
            // this is done like this b/c when NTC ends we do not know how many pts we have before hand though at the end of NTCs we know how many we mean value to dump into arrays.
            C1D2DDouble singleCycleData = (C1D2DDouble)input[0];
            C1D2DDouble snpRatioDataNormalized = (C1D2DDouble)output[0];
            // <manual call> can be from folder specified in config file by GT_USER_CALL_FOLDER_NAME
            C2DInt snpManualCalls = (C2DInt)input[1];
            C2DString sampleType = (C2DString)input[2];

            // check if input has bad chamber info to identity 'special' chambers

            bool badChamberDataExists = false;
            C2DBool badChambers = null;

            // The bad-chamber map is optional fourth input. When it is present, chambers flagged
            // true are left out of the scale estimate.
            if (input.Count >= 4)
            {
                badChamberDataExists = true;
                badChambers = (C2DBool)input[3];
            }

            // handle database
            bool useAssayDatabase = false;
            GenoTypeAppData appData = m_fw.m_chipRun.ApplicationData as GenoTypeAppData;
            AssayClassifiers assayDatabase = null;
            if (null != appData)
            {
                assayDatabase = appData.ChipRunAssayClassifiers;
                useAssayDatabase = (null != assayDatabase) && assayDatabase.UseDatabase;
            }

            // populate normalization info
            double dDoseMeterReference = 1.0;
            double dDoseMeterReporterFAM = 1.0;
            double dDoseMeterReporterVIC = 1.0;

            if (useAssayDatabase)
            {
                GetDoseMeterReadings(ref dDoseMeterReference, ref dDoseMeterReporterFAM, ref dDoseMeterReporterVIC);
            }

            // iterate over the assay runs
            ChipAssaysIterator assaysIterator = ChipAssaysIterator;
            int numAssayRuns = assaysIterator.NumberOfAssays;
            int numTestsPerAssayRun = assaysIterator.NumberOfSamplesPerAssay;

            // loop through all the assays
            ArrayList boardInfo = new ArrayList();
            boardInfo.Add(m_iNumXWells);
            boardInfo.Add(m_iNumYWells);

            // Identity records are written first. The per-assay pass at the end overwrites them
            // with the real scale and translation.
            for (int assayIndex = 0; assayIndex < numAssayRuns; assayIndex++)
            {
                if (useAssayDatabase)
                {
                    NormalizationInfo assayNormInfo = new NormalizationInfo();
                    assayNormInfo.scaleA1 = 1.0;
                    assayNormInfo.scaleA2 = 1.0;
                    assayNormInfo.transA1 = 0.0;
                    assayNormInfo.transA2 = 0.0;
                    assayNormInfo.dosemeterRef = dDoseMeterReference;
                    assayNormInfo.dosemeterA1 = dDoseMeterReporterFAM;
                    assayNormInfo.dosemeterA2 = dDoseMeterReporterVIC;
                    int reagentIndex = GetReagentIndexFromImageIndex(assayIndex);
                    assayDatabase.UpdateNormalizationOfOneAssay(assayNormInfo, reagentIndex);
                }
            }

            // check for mem leak
            for (int color = 0; color < m_iNumColors; color++)
            {
                if (null == (snpRatioDataNormalized.m_data[color]))
                {
                    snpRatioDataNormalized.m_data[color] = new C2DDouble(boardInfo);
                    snpRatioDataNormalized.m_data[color].Init();
                }
            }

            // there may be a number of ntc assays we iterate through
            double[] meanNTCXs = new double[numAssayRuns];
            double[] meanNTCYs = new double[numAssayRuns];
            bool[] validNTC = new bool[numAssayRuns];
            // id this chip contains any NTCs

            int validPointCount = 0;
            bool bContainAnyNTCs = false;

            ForEachAssay(delegate(int assayNumber, AssayChambersIterator assayChambersIterator)
            {
                int snpNTCAutoCount = 0;
                int snpAutoCallCount = 0;
                double sumXNTC = 0.0;
                double sumYNTC = 0.0;

                int chamberX, chamberY;
                // ns from this snp window to NUMPOINTSPERAY
                foreach (Point point in assayChambersIterator)
                {
                    chamberX = point.X;
                    chamberY = point.Y;


                    // NTCs are chambers the user marked SNP_NOAMPAUT. VIC is the X axis and FAM
                    // the Y axis throughout.
                    if (snpManualCalls.m_data[chamberX, chamberY] == (int)eSNPCalls.SNP_NOAMPAUT)
                    {
                        // use one tailed t-test to see if this is a NTC
                        snpNTCAutoCount++;

                        sumXNTC += singleCycleData.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY]; // ((int)IMG_PN_X_DATA)
                        sumYNTC += singleCycleData.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY]; // ((int)IMG_PN_Y_DATA)
                        bContainAnyNTCs = true;
                    }

                    // This filter must match the one in the second pass exactly. vec is sized from
                    // validPointCount, and a mismatch would overrun or leave null rows.
                    if (snpManualCalls.m_data[chamberX, chamberY] != (int)eSNPCalls.SNP_INVALID)
                    {
                        // skip a control sample or bad chamber sample
                        if (!sampleType.m_data[chamberX, chamberY].Equals(eDNASampleType.Control.ToString())) // skip a control sample
                        {
                            if (badChamberDataExists == false || (badChamberDataExists && (badChambers.m_data[chamberX, chamberY] == false)))
                            {
                                snpAutoCallCount++;
                                validPointCount++;
                            }
                        }
                    }
                }

                // The per-assay NTC centre is a plain mean. An assay with no NTC is flagged so it
                // falls back to the chip-wide centre.
                if (snpNTCAutoCount > 0)
                {
                    meanNTCXs[assayNumber] = sumXNTC / snpNTCAutoCount;
                    meanNTCYs[assayNumber] = sumYNTC / snpNTCAutoCount;
                    Debug.WriteLine("Assay " + assayNumber + " number of NTC = " + snpNTCAutoCount);
                    Debug.WriteLine("Mean NTC X = " + meanNTCXs[assayNumber] + " Mean NTC Y = " + meanNTCYs[assayNumber]);
                    validNTC[assayNumber] = true;
                }
                else
                {
                    meanNTCXs[assayNumber] = 0.0;
                    meanNTCYs[assayNumber] = 0.0;
                    validNTC[assayNumber] = false;
                }

                return true;
            });

            // modified to average values of assays with NTCs
            double meanMeanNTCXs = 0;
            double meanMeanNTCYs = 0;
            double nValidAssayNTCRuns = 0;
            for (int assayIndex = 0; assayIndex < numAssayRuns; assayIndex++)
            {
                if (validNTC[assayIndex])
                {
                    //valid run containing NTCs
                    meanMeanNTCXs += meanNTCXs[assayIndex];
                    meanMeanNTCYs += meanNTCYs[assayIndex];
                    nValidAssayNTCRuns += 1.0;
                }
            }
            if (nValidAssayNTCRuns > 0.0)
            {
                meanMeanNTCXs /= nValidAssayNTCRuns;
                meanMeanNTCYs /= nValidAssayNTCRuns;
            }

            double[][] vec = new double[validPointCount][];
            int vi = 0;

            int tidx = 0;
            // tidx follows enumerator order and indexes the per-assay arrays filled by
            // ForEachAssay, so both must visit assays in the same order.
            for (IEnumerator iterator = assaysIterator.GetEnumerator(); iterator.MoveNext(); tidx++)
            {
                AssayChambersIterator assayChambersIterator = (AssayChambersIterator)iterator.Current;
                foreach (Point point in assayChambersIterator)
                {
                    int chamberX = point.X;
                    int chamberY = point.Y;

                    if (snpManualCalls.m_data[chamberX, chamberY] != (int)eSNPCalls.SNP_INVALID)
                    {
                        // skip a control sample
                        if (sampleType.m_data[chamberX, chamberY] != eDNASampleType.Control.ToString()) // skip a control sample
                        {
                            if (badChamberDataExists == false || (badChamberDataExists && (badChambers.m_data[chamberX, chamberY] == false)))
                            {
                                vec[vi] = new double[2];
                                if (validNTC[tidx])
                                {
                                    // Each point is shifted by its own assay's NTC centre, or by
                                    // the chip-wide centre when the assay has none.
                                    vec[vi][(int)COM.PelmemexAnalysisFramework.SNP_CALC_APPLICATION.INDEX_X] = singleCycleData.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY]
                                            - meanNTCXs[tidx];
                                    vec[vi][(int)COM.PelmemexAnalysisFramework.SNP_CALC_APPLICATION.INDEX_Y] = singleCycleData.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY]
                                            - meanNTCYs[tidx];
                                }
                                else
                                {

                                    vec[vi][(int)COM.PelmemexAnalysisFramework.SNP_CALC_APPLICATION.INDEX_X] = singleCycleData.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY]
                                             - meanMeanNTCXs;
                                    vec[vi][(int)COM.PelmemexAnalysisFramework.SNP_CALC_APPLICATION.INDEX_Y] = singleCycleData.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY]
                                            - meanMeanNTCYs;
                                }
                                vi++;
                            }
                        }
                    }
                }
            }

            // polar[i][0] is read as an angle in degrees, since it is compared against 90 and 0.
            double[][] polar = Clustering.ConvertToPolarCoordinates(vec);

            double thetaThreshold = 0.0;
            // Angles above 90 count as 90. Negative angles add nothing but still count in the
            // divisor, which pulls the mean angle down.
            for (int i = 0; i < validPointCount; i++)
            {
                // clamp angles to the range 0 to 90 degrees
                if (polar[i][0] > 90.0)
                    thetaThreshold += 90.0;
                else if (!(polar[i][0] < 0.0))
                    thetaThreshold += polar[i][0];
            }
            // The mean angle splits points into an X-dominant cloud and a Y-dominant cloud,
            // instead of a fixed 45 degrees.
            thetaThreshold /= validPointCount;

            // cannot hard coded to abtain 45 theta angle which divides VIC and FAM cluster clouds 
            double maxXXXX1 = 0;
            double maxXXXXsquare1 = 0;
            double countPoint1 = 0;
            double maxYYYYY1 = 0;
            double maxYYYYYsquare1 = 0;
            double countPoint2 = 0;
            // Despite their names, the maxXXXX1 and maxYYYYY1 variables hold sums of squares, and
            // the maxXXXXsquare1 and maxYYYYYsquare1 variables hold plain sums.
            for (int i = 0; i < validPointCount; i++)
            {
                if (polar[i][0] < thetaThreshold)
                {
                    maxXXXX1 += vec[i][0] * vec[i][0];
                    maxXXXXsquare1 += vec[i][0];
                    countPoint1++;
                }
                else
                {
                    maxYYYYY1 += vec[i][1] * vec[i][1];
                    maxYYYYYsquare1 += vec[i][1];
                    countPoint2++;
                }
            }

            // variance of VIC
            double ymaxX1 = Math.Sqrt((maxXXXX1 - maxXXXXsquare1 * maxXXXXsquare1 / countPoint1) / countPoint1);

            // variance of FAM
            double ymaxY1 = Math.Sqrt((maxYYYYY1 - maxYYYYYsquare1 * maxYYYYYsquare1 / countPoint2) / countPoint2);

            // Get average of one cluster cloud (VIC)
            double xMaxAvg1 = maxXXXXsquare1 / countPoint1;

            // Get average of the other cracter (FAM)
            double xMaxAvg2 = maxYYYYYsquare1 / countPoint2;

            double scaleX;
            double scaleY;

            // use average of cluster cloud for scaling
            if (xMaxAvg1 > 0)
            {
                // The cloud's mean plus 2.33 standard deviations maps to 1.0. Example: mean 0.5
                // and sd 0.1 give scale 1 / 0.733, about 1.364. A non-positive mean keeps scale 1.
                scaleX = 1.0 / (xMaxAvg1 + 2.33 * ymaxX1);
            }
            else
                scaleX = 1.0;

            if (xMaxAvg2 > 0)
            {
                scaleY = 1.0 / (xMaxAvg2 + 2.33 * ymaxY1);
            }
            else
                scaleY = 1.0;

            ForEachAssay(delegate(int assayNumber, AssayChambersIterator assayChambersIterator)
            {
                // The diagnostic printout runs only for composite chip runs and does not change
                // any data.
                if (null != m_chipRun.CompositeChipRun)
                {
                    Debug.WriteLine("--- Assay Number:"+assayNumber+ " ---");
                    Debug.WriteLine("meanNTCXs "+(meanMeanNTCXs + meanNTCXs[assayNumber])+" meanNTCYs "+(meanMeanNTCYs + meanNTCYs[assayNumber]));
                    if(validNTC[assayNumber])
                    {
                        Debug.WriteLine("Use NTC center of "+meanNTCXs[assayNumber]+" "+meanNTCYs[assayNumber]+" for assay "+assayNumber);
                    }
                    else
                    {
                        Debug.WriteLine("Use Mean of All NTC center of "+meanMeanNTCXs+" "+meanMeanNTCYs+" for assay "+assayNumber);
                    }
                    Debug.WriteLine("scalex " + scaleX + " scaleY " + scaleY);
                    CompositeChipRunCalculation.PrintNTCInfo(assayChambersIterator, snpManualCalls, snpRatioDataNormalized, meanMeanNTCXs, meanMeanNTCYs, meanNTCXs, meanNTCYs, validNTC, scaleX, scaleY, badChamberDataExists, badChambers);
                }

                int snpAutoCallCount = 0;
                double snpIntensity11 = 0;
                double snpIntensity12 = 0;
                double snpIntensity22 = 0;
                int snpCall11 = 0;
                int snpCall12 = 0;
                int snpCall22 = 0;

                int chamberX, chamberY;
                foreach (Point point in assayChambersIterator)
                {
                    chamberX = point.X;
                    chamberY = point.Y;

                    // User codes 1, 2 and 3 are offset by the NTC centre and scaled. Code 4 is
                    // copied raw. Any other code leaves the output chamber as it was.
                    if (1 == snpManualCalls.m_data[chamberX, chamberY] || 2 == snpManualCalls.m_data[chamberX, chamberY] || 3 == snpManualCalls.m_data[chamberX, chamberY])
                    {
                        double dIntensityX = singleCycleData.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY];
                        double dIntensityY = singleCycleData.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY];

                        if (1 == snpManualCalls.m_data[chamberX, chamberY])
                        {
                            if (validNTC[assayNumber])
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanNTCXs[assayNumber]) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanNTCYs[assayNumber]) * scaleY;
                            }
                            else
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanMeanNTCXs) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanMeanNTCYs) * scaleY;
                            }

                            snpCall11++;

                            // Per-class intensity is the sum of both normalized channels over its
                            // chambers. It is used only for the class 1 versus class 3 balance
                            // below.
                            snpIntensity11 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY];
                            snpIntensity11 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY];
                        }
                        else if (2 == snpManualCalls.m_data[chamberX, chamberY])
                        {
                            if (validNTC[assayNumber])
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanNTCXs[assayNumber]) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanNTCYs[assayNumber]) * scaleY;
                            }
                            else
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanMeanNTCXs) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanMeanNTCYs) * scaleY;
                            }
                            snpCall12++;

                            snpIntensity12 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY];
                            snpIntensity12 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY];
                        }
                        else if (3 == snpManualCalls.m_data[chamberX, chamberY])
                        {
                            if (validNTC[assayNumber])
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanNTCXs[assayNumber]) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanNTCYs[assayNumber]) * scaleY;
                            }
                            else
                            {
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = (dIntensityX - meanMeanNTCXs) * scaleX;
                                snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = (dIntensityY - meanMeanNTCYs) * scaleY;
                            }
                            snpCall22++;

                            snpIntensity22 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY];
                            snpIntensity22 += snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY];
                        }

                        snpAutoCallCount++;
                    }
                    else if (4 == snpManualCalls.m_data[chamberX, chamberY])
                    {
                        // copy raw data as normalized
                        snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY] = singleCycleData.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX, chamberY];
                        snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY] = singleCycleData.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX, chamberY];
                    }
                }

                // perform this for each assay !!!
                double snpMag11 = Math.Sqrt(snpIntensity11 / snpCall11);
                double snpMag22 = Math.Sqrt(snpIntensity22 / snpCall22);
                // Both magnitudes are floored at 2, so the greater-than-1 test passes whenever
                // neither is NaN.
                if (snpMag11 < 2)
                    snpMag11 = 2;
                if (snpMag22 < 2)
                    snpMag22 = 2;

                if (snpMag11 > 1 && snpMag22 > 1)
                {
                    // Ratios below 0.5 become 0.6 and ratios above 2.0 become 1.6. Example:
                    // magnitudes 2 and 5 give 2.5, which is clamped to 1.6.
                    double normRatio = snpMag22 / snpMag11;
                    if (normRatio < 0.5)
                    {
                        normRatio = 0.6;
                    }
                    else if (normRatio > 2.0)
                    {
                        normRatio = 1.6;
                    }

                    foreach (Point point in assayChambersIterator)
                    {
                        int chamberX2 = point.X;
                        int chamberY2 = point.Y;

                        // Only class 3 chambers are moved: VIC is divided by the ratio and FAM is
                        // multiplied by it.
                        if (3 == snpManualCalls.m_data[chamberX2, chamberY2])
                        {
                            snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX2, chamberY2] = snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_VIC].m_data[chamberX2, chamberY2] / normRatio;
                            snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX2, chamberY2] = snpRatioDataNormalized.m_data[(int)eDataImageDyes.IMG_FAM].m_data[chamberX2, chamberY2] * normRatio;
                        }
                    }
                }

                // After this, the stored X and Y translations are the assay's own centre plus the
                // chip-wide centre. For an assay without NTCs, the own centre is 0, so the stored
                // value is the chip-wide centre alone.
                meanNTCXs[assayNumber] += meanMeanNTCXs;
                meanNTCYs[assayNumber] += meanMeanNTCYs;


                // force write normalization again because sometimes we need to force update some values such as
                // scaleX and scaleY, which will impact the cluster center for dynamic cluster which should not be saved in the normalization info.
                if (useAssayDatabase)
                {
                    // This replaces the identity record written before the NTC pass for the same
                    // reagent index.
                    NormalizationInfo assayNormInfo = new NormalizationInfo();
                    assayNormInfo.scaleA1 = scaleX;
                    assayNormInfo.scaleA2 = scaleY;
                    assayNormInfo.transA1 = meanNTCXs[assayNumber];
                    assayNormInfo.transA2 = meanNTCYs[assayNumber];
                    assayNormInfo.dosemeterRef = dDoseMeterReference;
                    assayNormInfo.dosemeterA1 = dDoseMeterReporterFAM;
                    assayNormInfo.dosemeterA2 = dDoseMeterReporterVIC;
                    int reagentIndex = GetReagentIndexFromImageIndex(assayNumber);
                    assayDatabase.UpdateNormalizationOfOneAssay(assayNormInfo, reagentIndex);
                }

                return true;
            });

            return eAnalysisERROR.eANALYSIS_OK;
        }

        /// <summary>
        /// get dosemeter info from one-cycle or multi-cycle multilab
        /// </summary>
        /// <param name="dDoseMeterReference"></param>
        /// <param name="dDoseMeterReporterFAM"></param>
        /// <param name="dDoseMeterReporterVIC"></param>
        private void GetDoseMeterReadings(ref double dDoseMeterReference, ref double dDoseMeterReporterFAM, ref double dDoseMeterReporterVIC)
        {
            // find dosemeter readings from the first image of the ROX, FAM or VIC dyes
            // only images with rescaled dosemeter reading are valid, not the raw 1st image
            int uiFirstImgIndex = m_iNumShoots - 1;
            int uiSelectCyclePointAlgoIndex = m_fw.m_appDefinition.GetAlgoirthmIndexFromName("SelectCyclePoint");
            if (uiSelectCyclePointAlgoIndex != -1)
            {
                uiFirstImgIndex = (int)m_fw.m_appDefinition.m_algList[uiSelectCyclePointAlgoIndex].Parameters[0];
                if (uiFirstImgIndex < 0)
                    uiFirstImgIndex = m_iNumShoots - 1;
            }
            GenoTypeAppData appData = m_fw.m_chipRun.ApplicationData as GenoTypeAppData;
            GenoTypeLabelingSetup cLabelSetup = appData.LabelSetup;
            // Composite runs use averaged readings. Slots 1 and 2 swap between FAM and VIC
            // according to which allele sits on which axis.
            if (null != appData.CompositeChipRun)
            {
                double[] dDoseMeters = m_fw.m_chipRun.GetCompositeChipRunAverageDoseMeterReading();
                dDoseMeterReference = dDoseMeters[0];
                if (cLabelSetup.Allele1Axis == AlleleAxis.X)
                {
                    dDoseMeterReporterFAM = dDoseMeters[1];
                    dDoseMeterReporterVIC = dDoseMeters[2];
                }
                else
                {
                    dDoseMeterReporterFAM = dDoseMeters[2];
                    dDoseMeterReporterVIC = dDoseMeters[1];
                }
            }
            else
            {
                // Dye names 0, 1 and 2 are taken as reference, FAM and VIC. Each reading is the
                // raw dose meter divided by the normalized one.
                BMImage imgReference = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], uiFirstImgIndex);
                dDoseMeterReference = imgReference.DoseMeterReading / imgReference.NormalizedDoseMeterReading;
                BMImage imgFam = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[1], uiFirstImgIndex);
                dDoseMeterReporterFAM = imgFam.DoseMeterReading / imgFam.NormalizedDoseMeterReading;
                BMImage imgVic = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[2], uiFirstImgIndex);
                dDoseMeterReporterVIC = imgVic.DoseMeterReading / imgVic.NormalizedDoseMeterReading;
            }
            // A zero reading falls back to the neutral 1.0 used when no database is in play.
            if (dDoseMeterReference == 0)
                dDoseMeterReference = 1;
            if (dDoseMeterReporterFAM == 0)
                dDoseMeterReporterFAM = 1;
            if (dDoseMeterReporterVIC == 0)
                dDoseMeterReporterVIC = 1;
        }

        /// <summary>
        /// Normalize SNP ratio data for mutli chip run.
        /// This method can work for single chip run and composite chip run flow.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        private eAnalysisERROR SNPRatioNTCChipByChipNormalization(ArrayList input, ref ArrayList output)
        {
            // singleCycleData is an array, actually its sized 5, with only the first 3 being initialized, (i) is the 'page #' of the memory copy format
            // the 1th page 'assumed' to contain mean values, 2nd page being variances and 3rd values are counts (the # of points selected for mean and variance)
            // this is done like this b/c when NTC ends we do not know how many pts we have before hand though at the end of NTCs we know how many we mean value to dump into arrays.
            singleCycleData = (C1D2DDouble)input[0];
            snpRatioDataNormalized = (C1D2DDouble)output[0];
            // <manual call> can be from folder specified in config file by GT_USER_CALL_FOLDER_NAME
            snpManualCalls = (C2DInt)input[1];
            sampleType = (C2DString)input[2];

            // iterate over the assay runs
            ChipAssaysIterator assaysIterator = ChipAssaysIterator;
            int numAssayRuns = assaysIterator.NumberOfAssays;
            int numSnpTestCount = assaysIterator.NumberOfSamplesPerAssay;

            // loop through all the assays
            ArrayList boardInfo = new ArrayList();
            boardInfo.Add(m_iNumXWells);
            boardInfo.Add(m_iNumYWells);

            // check if input has bad chamber info to identity 'special' chambers
            badChamberDataExists = false;
            badChambers = null;

            if (input.Count >= 4)
            {
                badChamberDataExists = true;
                badChambers = (C2DBool)input[3];
            }

            // handle database
            useAssayDatabase = false;
            GenoTypeAppData appData = m_chipRun.ApplicationData as GenoTypeAppData;
            assayDatabase = null;
            if (null != appData)
            {
                assayDatabase = appData.ChipRunAssayClassifiers;
                useAssayDatabase = (null != assayDatabase) && assayDatabase.UseDatabase;
            }

            // check for mem leak
            for (int color = 0; color < m_iNumColors; color++)
            {
                if (null == (snpRatioDataNormalized.m_data[color]))
                {
                    snpRatioDataNormalized.m_data[color] = new C2DDouble(boardInfo);
                    snpRatioDataNormalized.m_data[color].Init();
                }
            }

            // Each assay gets one NTC centre per combined chip run. A single run uses one column.
            nNumCombinedChipRuns = 1;
            if(null != appData && null != appData.CompositeChipRun)
            {
                nNumCombinedChipRuns = appData.CompositeChipRun.ChipRunFileNames.Length;
                int nNumTestCountPerChipRun = numSnpTestCount / nNumCombinedChipRuns;
            }
            // there may be a number of ntc assays we iterate through
            meanNTCXs = new double[numAssayRuns, nNumCombinedChipRuns];
            meanNTCYs = new double[numAssayRuns, nNumCombinedChipRuns];
            // number of NTC samples >0 in each chip, assay
            validNTC = new bool[numAssayRuns, nNumCombinedChipRuns];

            // These fields are shared with the delegates and must be reset before each pass, or
            // counts from an earlier call would carry over.
            validPointCount = 0;
            bContainAnyNTCs = false;
            ForEachAssay(AssayDelegateCollectNTCInfoMultipleChipRuns); 

            // modified to average values of assays with NTCs
            meanMeanNTCXs = 0;
            meanMeanNTCYs = 0;
            validNTCount = 0;
            // The chip-wide centre averages every assay and chip cell that has NTCs, each cell
            // counted once.
            for (int iAssayIndex = 0; iAssayIndex < numAssayRuns; iAssayIndex++)
            {
                for (int iChipIndex = 0; iChipIndex < nNumCombinedChipRuns; iChipIndex++)
                {
                    if (validNTC[iAssayIndex, iChipIndex])
                {
                    //valid run containing NTCs
                        meanMeanNTCXs += meanNTCXs[iAssayIndex, iChipIndex];
                        meanMeanNTCYs += meanNTCYs[iAssayIndex, iChipIndex];
                        validNTCount += 1.0;
                }
            }
            }
            if (validNTCount > 0.0)
            {
                // calculate mean of mean NTC
                meanMeanNTCXs /= validNTCount;
                meanMeanNTCYs /= validNTCount;
            }

            data = new double[validPointCount][];
            idx = 0;
            // this loop is dependend on that this function is not multi-threaded execution,
            // otherwise we need to use two tier loop structures
            ForEachAssay(AssayDelegateBothNTCAndUserCallSamples_UpdateVectors); 

            double[][] polar = Clustering.ConvertToPolarCoordinates(data);

            double thetaThreshold = 0.0;
            // Unlike the single-run path, angles are averaged without clamping to 0 to 90.
            for (int i = 0; i < validPointCount; i++)
            {
                thetaThreshold += polar[i][0];
            }
            thetaThreshold /= validPointCount;

            // cannot hard coded to abtain 45 theta angle which divides VIC and FAM cluster clouds 
            double maxXXXX1 = 0;
            double maxXXXXsquare1 = 0;
            double countPoint1 = 0;
            double maxYYYY1 = 0;
            double maxYYYYsquare1 = 0;
            double countPoint2 = 0;
            for (int i = 0; i < validPointCount; i++)
            {
                if (polar[i][0] < thetaThreshold)
                {
                    maxXXXX1 += data[i][0] * data[i][0];
                    maxXXXXsquare1 += data[i][0];
                    countPoint1++;
                }
                else
                {
                    maxYYYY1 += data[i][1] * data[i][1];
                    maxYYYYsquare1 += data[i][1];
                    countPoint2++;
                }
            }

            // variance of VIC
            double ymaxX1 = Math.Sqrt((maxXXXX1 - maxXXXXsquare1 * maxXXXXsquare1 / countPoint1) / countPoint1);

            // variance of FAM
            double ymaxY1 = Math.Sqrt((maxYYYY1 - maxYYYYsquare1 * maxYYYYsquare1 / countPoint2) / countPoint2);

            // Get average of one cluster cloud (VIC)
            double xMaxAvg1 = maxXXXXsquare1 / countPoint1;

            // Get average of the other cracter (FAM)
            double xMaxAvg2 = maxYYYYsquare1 / countPoint2;

            // use average of cluster cloud for scaling
            if (xMaxAvg1 > 0)
            {
                // scaleX and scaleY are fields read by the ratio-update delegate, so they must be
                // set before it runs.
                scaleX = 1.0 / (xMaxAvg1 + 2.33 * ymaxX1);
            }
            else
                scaleX = 1.0;

            if (xMaxAvg2 > 0)
            {
                scaleY = 1.0 / (xMaxAvg2 + 2.33 * ymaxY1);
            }
            else
                scaleY = 1.0;

            // populate normalization info
            dDoseMeterReference = 1.0;
            dDoseMeterReporterFAM = 1.0;
            dDoseMeterReporterVIC = 1.0;
            if (useAssayDatabase)
            {
                GetDoseMeterReadings(ref dDoseMeterReference, ref dDoseMeterReporterFAM, ref dDoseMeterReporterVIC);
            }

            // use tier loop structure to compute normalized value for both NTC chambers and user call chambers
            ForEachAssay(AssayDelegateBothNTCAndUserCallSamples_UpdateRatio); 

            return eAnalysisERROR.eANALYSIS_OK;
        }

        // In single chip run, AP generates 96 cluster seeds per assay.
        // These clusters do not move.
        // 
        // If we have an assay database, we want to use the spatial orientation of 
        // the clusters from the database to identify the most probable clusters from AP
        // i.e. we KMEANS the cluster seeds by forcing them to move to the nearest locations in
        // the current chip that look like the database clusters.
        //
        // We only make this change for single assay runs. For assays with multiple runs
        // we can find individual sets of 96 clusters using AP, but we don't know which run
        // belongs to which category in the database, (it may also be the case that some runs
        // are polymorphic, some may be wild-type, some may be mutant).
        //
        // The number of svc clusters will depend on the number of clusters in the database as
        // well as the AP cluster density of the current run.
        private void EstimateKmeansInitialSeedsAndClustersFromDatabase(AssayClusterInfo snpInfoInDatabase,
                                                                        bool alignNTCs,
                                                                        double[][] dataPoints,
                                                                        out int estNumClus,
                                                                        out double[][] estSeeds)
        {
            // When no data point is assigned to any database cluster, the outputs are 0 and null.
            estNumClus = 0;
            estSeeds = null;
            double[][] dbSeeds = snpInfoInDatabase.ClusterCenters;
            int dbNumClus = snpInfoInDatabase.NumberOfClusters;
            int numDataPts = dataPoints.GetLength(0);

            int[] nearestDBCluster = new int[numDataPts];
            int[] clusterCount = new int[dbNumClus];
            for (int i = 0; i < dbNumClus; i++)
            {
                clusterCount[i] = 0;
            }
            for (int i = 0; i < numDataPts;i++)
            {
                // A point keeps -1 only when there are no database clusters or no distance falls
                // below this start value. Such points join no cluster.
                double closest = 1.0e49;
                int closestDBClus = -1;
                for (int j = 0; j < dbNumClus; j++)
                {
                    // When alignNTCs is true, Mahalanobis distance is used. Otherwise Euclidean.
                    double distance = alignNTCs ?
                            Clustering.MahalanobisDistance(dataPoints[i], dbSeeds[j], null) :
                            Clustering.EuclideanDistance(dataPoints[i], dbSeeds[j], null);

                    if (distance < closest)
                    {
                        closest = distance;
                        closestDBClus = j;
                    }
                }
                nearestDBCluster[i] = closestDBClus;
                if (closestDBClus != -1)
                {
                    clusterCount[closestDBClus] += 1;
                }
            }
            // Database clusters that receive no points are dropped, so there may be fewer seeds
            // than database clusters.
            for (int i = 0; i < dbNumClus; i++)
            {
                if (clusterCount[i] > 0)
                {
                    ++estNumClus;
                }
            }
            if (estNumClus == 0)
            {
                return;
            }
            // Seeds keep the database cluster order. Each seed is the centroid of its assigned
            // points. Example: points (0,0) and (2,2) give seed (1,1).
            estSeeds = new double[estNumClus][];
            int outIndex = 0;
            for (int i = 0; i < dbNumClus;i++)
            {
                if (clusterCount[i] != 0)
                {
                    double sumX = 0.0;
                    double sumY = 0.0;
                    // Points are rescanned once per surviving cluster, so the cost grows with
                    // points times clusters.
                    for (int j = 0; j < numDataPts; j++)
                    {
                        if (nearestDBCluster[j] == i)
                        {
                            sumX += dataPoints[j][0];
                            sumY += dataPoints[j][1];
                        }
                    }
                    estSeeds[outIndex] = new double[2];
                    estSeeds[outIndex][0] = sumX / clusterCount[i];
                    estSeeds[outIndex][1] = sumY / clusterCount[i];
                    ++outIndex;
                }
            }
        }
    }
}
