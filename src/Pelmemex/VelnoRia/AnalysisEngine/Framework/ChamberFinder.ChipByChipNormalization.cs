/*
 * Normalises each assay's two dye signals (colours 1 and 2 as X and Y) for a run combined from
 * nNumCombinedChipRuns chip runs. The three passes share their state through instance fields
 * rather than arguments. Pass 1 fills meanNTCXs, meanNTCYs and validNTC and sets bContainAnyNTCs.
 * Pass 2 reads those centres and appends centred vectors to data. Pass 3 uses the centres with
 * scaleX and scaleY to rewrite snpRatioDataNormalized and, with the assay database in use, stores
 * the same linear transform per assay through UpdateNormalizationOfOneAssay.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// State and per-assay passes of the chip-by-chip (composite run) NTC normalisation. The step
    /// (SNPRatioNTCChipByChipNormalization) sets the inputs below and runs the three passes in turn:
    /// NTC centres per assay and chip run, NTC-centred vectors for scaling, then the scaled ratios.
    /// </summary>
    public partial class ChamberFinder
    {
        /// <summary>
        /// Per-colour chamber grids indexed [row, col]; colour 0 is copied through unchanged in
        /// pass 3, and colours 1 and 2 supply the X and Y of each point.
        /// </summary>
        private C1D2DDouble singleCycleData;
        private C1D2DDouble snpRatioDataNormalized;
        /// <summary>
        /// A chamber whose manual call is Invalid is left out of the NTC centres, of the vectors
        /// and of the minimum in pass 3.
        /// </summary>
        private C2DInt snpManualCalls;
        private C2DString sampleType;
        private bool badChamberDataExists;
        /// <summary>
        /// Read only when badChamberDataExists is true.
        /// </summary>
        private C2DBool badChambers;
        private bool useAssayDatabase;
        private AssayClassifiers assayDatabase;
        private bool isAlignNTCs;
        private int nNumCombinedChipRuns = 1;

        /// <summary>
        /// Indexed [assay index, chip-run index]; pass 1 writes them and NTCCenterX/NTCCenterY read
        /// them.
        /// </summary>
        private double[,] meanNTCXs;
        private double[,] meanNTCYs;
        private bool[,] validNTC;
        /// <summary>
        /// Accumulated over every assay and never reset here; it ends up equal to the number of
        /// vectors pass 2 writes.
        /// </summary>
        private int validPointCount;
        /// <summary>
        /// Once any assay finds an NTC in pass 1, pass 3 adds the 0.1 offset to every assay it
        /// processes.
        /// </summary>
        private bool bContainAnyNTCs;
        /// <summary>
        /// Fallback centres used only where validNTC stays false for an assay and chip run.
        /// </summary>
        private double meanMeanNTCXs;
        private double meanMeanNTCYs;
        private double validNTCount;
        /// <summary>
        /// Pass 2 output; idx is the write position and keeps advancing across assays, so data must
        /// hold at least validPointCount entries.
        /// </summary>
        private double[][] data;
        private int idx;
        private double scaleX;
        private double scaleY;
        private double dDoseMeterReference;
        private double dDoseMeterReporterFAM;
        private double dDoseMeterReporterVIC;

        private readonly ErrorLog info = new ErrorLog();

        /// <summary>
        /// Builds a new manager over ChipAssaysIterator on every read.
        /// </summary>
        private AssayChambersIteratorManager assayChambersIteratorManager
        {
            get { return new AssayChambersIteratorManager(ChipAssaysIterator); }
        }

        /// <summary>Hands error lines on to the application log.</summary>
        private sealed class ErrorLog
        {
            public void Error(string message)
            {
                Logger.Log.AppendError(message);
            }
        }

        /// <summary>
        /// A chamber is usable unless its manual call is Invalid or, when bad-chamber data exists,
        /// it is marked bad.
        /// </summary>
        private bool IsUsableSample(int row, int col)
        {
            return snpManualCalls.m_data[row, col] != (int)SNPCallDefinition.Invalid
                && (!badChamberDataExists || !badChambers.m_data[row, col]);
        }

        private bool IsNTC(int row, int col)
        {
            return sampleType.m_data[row, col] == eDNASampleType.NTC.ToString();
        }

        /// <summary>
        /// Pass 1: NTC centre of each chip run for the assay (the database NTC centre when the run
        /// has none), and the count of non-NTC points. Runs without NTCs then take the mean of the
        /// runs that have them.
        /// </summary>
        private bool AssayDelegateCollectNTCInfoMultipleChipRuns(int snp, AssayChambersIterator assayChambersIterator)
        {
            // Sums of the centres that turned out valid, used after the loop to fill the chip runs
            // without one.
            double sumValidMeanX = 0, sumValidMeanY = 0;
            int validChipRunCount = 0;
            for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
            {
                double sumX = 0, sumY = 0, count = 0;
                foreach (Point p in assayChambersIterator)
                {
                    if (!IsUsableSample(p.X, p.Y))
                        continue;
                    if (IsNTC(p.X, p.Y))
                    {
                        sumX += singleCycleData.m_data[1].m_data[p.X, p.Y];
                        sumY += singleCycleData.m_data[2].m_data[p.X, p.Y];
                        count++;
                        bContainAnyNTCs = true;
                    }
                    else
                    {
                        // Counted under exactly the condition pass 2 uses to write a vector.
                        validPointCount++;
                    }
                }

                validNTC[snp, chipRunIdx] = count > 0;
                // With no NTC the centre is 0 and validNTC false, unless the database branch below
                // supplies one.
                meanNTCXs[snp, chipRunIdx] = count > 0 ? sumX / count : 0;
                meanNTCYs[snp, chipRunIdx] = count > 0 ? sumY / count : 0;
                // The database centre is taken only when the stored classifier exists and holds
                // NTC points.
                if (count == 0 && useAssayDatabase)
                {
                    AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(GetReagentIndexFromImageIndex(snp));
                    if (assayInfo != null && assayInfo.NTC.numPoints > 0)
                    {
                        meanNTCXs[snp, chipRunIdx] = assayInfo.NTC.AlleleBasedCenter[0];
                        meanNTCYs[snp, chipRunIdx] = assayInfo.NTC.AlleleBasedCenter[1];
                        validNTC[snp, chipRunIdx] = true;
                        bContainAnyNTCs = true;
                    }
                }
                if (validNTC[snp, chipRunIdx])
                {
                    sumValidMeanX += meanNTCXs[snp, chipRunIdx];
                    sumValidMeanY += meanNTCYs[snp, chipRunIdx];
                    validChipRunCount++;
                }
            }

            // Runs only when some but not all chip runs have a centre; for example, valid X
            // centres 0.2 and 0.4 give the third run 0.3. With none valid, all stay invalid and
            // the meanMean fallback applies.
            if (validChipRunCount > 0 && validChipRunCount != nNumCombinedChipRuns)
            {
                for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
                {
                    if (!validNTC[snp, chipRunIdx])
                    {
                        meanNTCXs[snp, chipRunIdx] = sumValidMeanX / validChipRunCount;
                        meanNTCYs[snp, chipRunIdx] = sumValidMeanY / validChipRunCount;
                        validNTC[snp, chipRunIdx] = true;
                    }
                }
            }
            // Always true; the manager ignores delegate results anyway.
            return true;
        }

        private double NTCCenterX(int snp, int chipRunIdx)
        {
            return validNTC[snp, chipRunIdx] ? meanNTCXs[snp, chipRunIdx] : meanMeanNTCXs;
        }

        private double NTCCenterY(int snp, int chipRunIdx)
        {
            return validNTC[snp, chipRunIdx] ? meanNTCYs[snp, chipRunIdx] : meanMeanNTCYs;
        }

        /// <summary>
        /// Pass 2: the NTC-centred (X, Y) of every usable non-NTC chamber, written to data at idx,
        /// in the same order pass 1 counted them.
        /// </summary>
        private bool AssayDelegateBothNTCAndUserCallSamples_UpdateVectors(int snp, AssayChambersIterator assayChambersIterator)
        {
            for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
            {
                foreach (Point p in assayChambersIterator)
                {
                    if (!IsUsableSample(p.X, p.Y) || IsNTC(p.X, p.Y))
                        continue;
                    // Vectors are stored as offsets from the NTC centre, so the NTC cluster sits
                    // at the origin.
                    data[idx] = new double[2];
                    data[idx][0] = singleCycleData.m_data[1].m_data[p.X, p.Y] - NTCCenterX(snp, chipRunIdx);
                    data[idx][1] = singleCycleData.m_data[2].m_data[p.X, p.Y] - NTCCenterY(snp, chipRunIdx);
                    idx++;
                }
            }
            return true;
        }

        /// <summary>
        /// Pass 3: every chamber's ratio, NTC-centred and scaled (NTCs land at 0.1 when any exist),
        /// shifted so the lowest usable value is 0.01 and clamped at 0. With the assay database in
        /// use, the same transform is stored as the assay's normalisation.
        /// </summary>
        private bool AssayDelegateBothNTCAndUserCallSamples_UpdateRatio(int snp, AssayChambersIterator assayChambersIterator)
        {
            // Shifting by 0.1 puts an NTC centre at (0.1, 0.1) after scaling, before the shift
            // below.
            double offset = bContainAnyNTCs ? 0.1 : 0.0;
            // The minima consider only chambers not called Invalid; bad chambers still count here.
            double minX = double.MaxValue, minY = double.MaxValue;
            double meanCenterX = 0, meanCenterY = 0;
            for (int chipRunIdx = 0; chipRunIdx < nNumCombinedChipRuns; chipRunIdx++)
            {
                double centerX = NTCCenterX(snp, chipRunIdx);
                double centerY = NTCCenterY(snp, chipRunIdx);
                meanCenterX += centerX;
                meanCenterY += centerY;
                foreach (Point p in assayChambersIterator)
                {
                    snpRatioDataNormalized.m_data[0].m_data[p.X, p.Y] = singleCycleData.m_data[0].m_data[p.X, p.Y];
                    // Example: raw X 0.5, centre 0.2, scaleX 2 and offset 0.1 give (0.5 - 0.2) * 2
                    // + 0.1 = 0.7.
                    double x = (singleCycleData.m_data[1].m_data[p.X, p.Y] - centerX) * scaleX + offset;
                    double y = (singleCycleData.m_data[2].m_data[p.X, p.Y] - centerY) * scaleY + offset;
                    if (snpManualCalls.m_data[p.X, p.Y] != (int)SNPCallDefinition.Invalid)
                    {
                        minX = Math.Min(minX, x);
                        minY = Math.Min(minY, y);
                    }
                    snpRatioDataNormalized.m_data[1].m_data[p.X, p.Y] = x;
                    snpRatioDataNormalized.m_data[2].m_data[p.X, p.Y] = y;
                }
            }
            meanCenterX /= nNumCombinedChipRuns;
            meanCenterY /= nNumCombinedChipRuns;

            // A negative minimum is moved to 0.01: minX -0.3 gives c1 -0.31, so that chamber
            // becomes 0.01. A non-negative minimum leaves values unshifted, and Invalid chambers
            // below the minimum are clamped to 0.
            double c1 = minX < 0 ? minX - 0.01 : 0;
            double c2 = minY < 0 ? minY - 0.01 : 0;
            foreach (Point p in assayChambersIterator)
            {
                snpRatioDataNormalized.m_data[1].m_data[p.X, p.Y] = Math.Max(0, snpRatioDataNormalized.m_data[1].m_data[p.X, p.Y] - c1);
                snpRatioDataNormalized.m_data[2].m_data[p.X, p.Y] = Math.Max(0, snpRatioDataNormalized.m_data[2].m_data[p.X, p.Y] - c2);
            }

            if (useAssayDatabase)
            {
                int reagentIndex = GetReagentIndexFromImageIndex(snp);
                NormalizationInfo normalizationInfo = new NormalizationInfo();
                normalizationInfo.scaleA1 = scaleX;
                normalizationInfo.scaleA2 = scaleY;
                // The stored transform maps raw X to raw * scaleA1 + transA1, which equals (raw -
                // meanCenter) * scale + offset - c1, using the centre averaged over chip runs.
                normalizationInfo.transA1 = -c1 - meanCenterX * scaleX + offset;
                normalizationInfo.transA2 = -c2 - meanCenterY * scaleY + offset;
                // With NTC alignment, the translation moves the stored NTC mean, rescaled by the
                // reporter/reference dose-meter ratio and by the scale, to 0.1 after the shift.
                if (validNTCount != 0 && assayDatabase.AlignNTCs)
                {
                    // Stored NTCs are placed at 0.1 instead of at this run's NTC centre.
                    double meanSumNTCA1 = 0, meanSumNTCA2 = 0;
                    AssayClusterInfo assayInfo = assayDatabase.GetClassifierByInletIndex(reagentIndex);
                    if (assayInfo != null && assayInfo.NTC.numPoints > 0)
                    {
                        meanSumNTCA1 = assayInfo.NTC.ntcSumA1 / assayInfo.NTC.numPoints * (dDoseMeterReporterFAM / dDoseMeterReference) * scaleX;
                        meanSumNTCA2 = assayInfo.NTC.ntcSumA2 / assayInfo.NTC.numPoints * (dDoseMeterReporterVIC / dDoseMeterReference) * scaleY;
                    }
                    normalizationInfo.transA1 = -c1 + 0.1 - meanSumNTCA1;
                    normalizationInfo.transA2 = -c2 + 0.1 - meanSumNTCA2;
                }
                normalizationInfo.dosemeterRef = dDoseMeterReference;
                normalizationInfo.dosemeterA1 = dDoseMeterReporterFAM;
                normalizationInfo.dosemeterA2 = dDoseMeterReporterVIC;
                assayDatabase.UpdateNormalizationOfOneAssay(normalizationInfo, reagentIndex);
            }
            return true;
        }
    }

    /// <summary>
    /// Runs per-assay delegates over the chip's assays in assay order; ApplyTwoTimes finishes the
    /// first delegate for every assay before the second starts.
    /// </summary>
    public class AssayChambersIteratorManager
    {
        private readonly ChipAssaysIterator m_assays;

        public AssayChambersIteratorManager(ChipAssaysIterator assays)
        {
            m_assays = assays;
        }

        /// <summary>
        /// snp is the assay's position in iteration order starting at 0, and each delegate's return
        /// value is discarded.
        /// </summary>
        public void Apply<T>(Func<int, AssayChambersIterator, T> apply)
        {
            int snp = 0;
            foreach (AssayChambersIterator assayChambersIterator in m_assays)
            {
                apply(snp++, assayChambersIterator);
            }
        }

        public void ApplyTwoTimes<T1, T2>(Func<int, AssayChambersIterator, T1> first, Func<int, AssayChambersIterator, T2> second)
        {
            Apply(first);
            Apply(second);
        }
    }

    /// <summary>Diagnostic print of a composite run's NTC normalisation.</summary>
    public static class CompositeChipRunCalculation
    {
        /// <summary>
        /// Writes each chamber's call and normalised X and Y through Debug.WriteLine, which only
        /// emits in debug builds, and skips chambers marked bad.
        /// </summary>
        public static void PrintNTCInfo(AssayChambersIterator assayChambersIterator, C2DInt snpManualCalls, C1D2DDouble snpRatioDataNormalized,
            double meanMeanNTCXs, double meanMeanNTCYs, double[] meanNTCXs, double[] meanNTCYs, bool[] validNTC,
            double scaleX, double scaleY, bool badChamberDataExists, C2DBool badChambers)
        {
            foreach (Point p in assayChambersIterator)
            {
                if (badChamberDataExists && badChambers.m_data[p.X, p.Y])
                    continue;
                Debug.WriteLine("Chamber " + p.X + "," + p.Y + " call " + snpManualCalls.m_data[p.X, p.Y]
                    + " normalized " + snpRatioDataNormalized.m_data[1].m_data[p.X, p.Y] + " " + snpRatioDataNormalized.m_data[2].m_data[p.X, p.Y]);
            }
        }
    }
}
