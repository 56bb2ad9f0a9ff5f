/*
 * Computes reference-normalised Ct values for each probe color and well of a chip: a sample pass
 * and a reagent pass each subtract the mean Ct of a well's matched reference wells. A delta-delta
 * pass then subtracts the sample delta Ct averaged over the grid of sample-reference rows and
 * reagent-replicate columns. Two helpers copy reference names into string matrices. The remaining
 * methods derive one Ct threshold per color and column, either from a percentile of a value
 * histogram or from averages of positive scores. Every routine reads `m_chipRun`, `m_fw` and the
 * color and well counts, skips color index 0, and reports results through preallocated output
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /// <summary>
        /// Normalises each well's Ct by its sample reference wells. Input and output lists hold
        /// four per-color containers in the same order: Ct, quality, accept/quality flag and used
        /// flag. The input accept matrix and `pars` are read into variables but take no part in the
        /// result. The method always returns `eERROR_None`; missing data shows up as the invalid Ct
        /// marker in the output instead.
        /// </summary>
        public eAnalysisERROR DeltaCtSampleCalculation(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            eAnalysisERROR returnValue = eAnalysisERROR.eERROR_None;

            // The output list must already hold these four containers in this order, or the casts
            // throw before any work starts.
            C1D2DDouble outdeltaCt = (C1D2DDouble)output[0];
            C1D2DDouble outQuality = (C1D2DDouble)output[1];
            C1D2DBool outQualityFlag = (C1D2DBool)output[2];
            C1D2DByte outUsedFlag = (C1D2DByte)output[3];

            // Does not contain reference dyes, do nothing
            if (!m_chipRun.SampleContainReference())
            {
                // Color 0 is never written here, so its slot keeps whatever the caller put there;
                // only colors 1 to m_iNumColors-1 are nulled so later stages can see that no
                // reference exists.
                for (int color = 1; color < m_iNumColors; color++)
                {
                    outdeltaCt.m_data[color] = null;
                    outQuality.m_data[color] = null;
                    outQualityFlag.m_data[color] = null;
                    outUsedFlag.m_data[color] = null;
                }
                return returnValue;
            }

            // construct matrices
            ArrayList dims = new ArrayList();
            // Matrices are indexed [x, y], with the X well count as the first dimension.
            dims.Add(m_iNumXWells);
            dims.Add(m_iNumYWells);

            // input variables
            C1D2DDouble ctC = (C1D2DDouble)input[0];
            C1D2DDouble qualityC = (C1D2DDouble)input[1];
            C1D2DBool acceptC = (C1D2DBool)input[2];
            C1D2DByte usedflagC = (C1D2DByte)input[3];

            // create output variables based on input variables dims
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                // Matrices left by an earlier call are reused and overwritten rather than
                // reallocated; only missing ones are created.
                if (outdeltaCt.m_data[c1] == null)
                {
                    outdeltaCt.m_data[c1] = new C2DDouble(dims);
                    outdeltaCt.m_data[c1].Init();
                }
                if (outQuality.m_data[c1] == null)
                {
                    outQuality.m_data[c1] = new C2DDouble(dims);
                    outQuality.m_data[c1].Init();
                }
                if (outQualityFlag.m_data[c1] == null)
                {
                    outQualityFlag.m_data[c1] = new C2DBool(dims);
                    outQualityFlag.m_data[c1].Init();
                }
                if (outUsedFlag.m_data[c1] == null)
                {
                    outUsedFlag.m_data[c1] = new C2DByte(dims);
                    outUsedFlag.m_data[c1].Init();
                }
            }


            // calculate outputs
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        // A well with no valid Ct of its own gets no delta Ct and quality 0, which
                        // later yields a false quality flag unless the threshold is 0 or below.
                        if (ctC.m_data[c1].m_data[x, y] == DataAnalysisConstants.INVALID_CT_VALUE)
                        {
                            outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                            outQuality.m_data[c1].m_data[x, y] = 0;
                            continue;
                        }

                        ArrayList indexes;
                        // The reference wells come back as Point entries whose X and Y index the
                        // same matrices; the reagent version of this call takes no boolean
                        // argument.
                        m_chipRun.GetSampleReferenceImageIndexes(x, y, m_fw.ProbeTypeNames[c1], true, out indexes);

                        // No reference well is matched, skip
                        if (indexes.Count == 0)
                        {
                            outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                            outQuality.m_data[c1].m_data[x, y] = 0;
                            continue;
                        }

                        double totalCt = 0;
                        double totalQuality = 0;
                        int totalFound = 0;
                        // First try only references whose used flag has bit 0 set and whose Ct is
                        // valid. Other bits of the flag byte are ignored.
                        for (int iref = 0; iref < indexes.Count; iref++)
                        {
                            int indexx = ((System.Drawing.Point)indexes[iref]).X;
                            int indexy = ((System.Drawing.Point)indexes[iref]).Y;

                            // if marked to be used and not undefined (minus infinity), calc average
                            if (((usedflagC.m_data[c1].m_data[indexx, indexy] & 1) != 0) &&
                                (ctC.m_data[c1].m_data[indexx, indexy] != DataAnalysisConstants.INVALID_CT_VALUE))
                            {
                                totalCt += ctC.m_data[c1].m_data[indexx, indexy];
                                totalQuality += qualityC.m_data[c1].m_data[indexx, indexy];
                                totalFound++;
                            }
                        }

                        if (totalFound > 0)
                        {
                            // Example: own Ct 25, used references at 20 and 22, so the mean is 21
                            // and the delta Ct is 25 - 21 = 4.
                            outdeltaCt.m_data[c1].m_data[x, y] = ctC.m_data[c1].m_data[x, y] - totalCt / totalFound;
                            outQuality.m_data[c1].m_data[x, y] = totalQuality / totalFound;
                            // Quality is the mean reference quality, capped at the well's own
                            // quality. With reference qualities 0.9 and 0.7 the mean is 0.8; own
                            // quality 0.85 keeps 0.8, and own quality 0.6 lowers it to 0.6.
                            if (outQuality.m_data[c1].m_data[x, y] > qualityC.m_data[c1].m_data[x, y])
                            {
                                outQuality.m_data[c1].m_data[x, y] = qualityC.m_data[c1].m_data[x, y];
                            }
                        }
                        // if fail to do replicate compare, use the total replicates average, for olny one reference column case
                        else
                        {
                            // The second scan drops the used-flag test, so references excluded by
                            // the user still serve when none are marked used, as long as their Ct
                            // is valid.
                            double totalCt2 = 0;
                            double totalQuality2 = 0;
                            int totalFound2 = 0;
                            for (int iref = 0; iref < indexes.Count; iref++)
                            {
                                int indexx = ((System.Drawing.Point)indexes[iref]).X;
                                int indexy = ((System.Drawing.Point)indexes[iref]).Y;

                                // if not undefined (minus infinity), calc average
                                if (ctC.m_data[c1].m_data[indexx, indexy] != DataAnalysisConstants.INVALID_CT_VALUE)
                                {
                                    totalCt2 += ctC.m_data[c1].m_data[indexx, indexy];
                                    totalQuality2 += qualityC.m_data[c1].m_data[indexx, indexy];
                                    totalFound2++;
                                }
                            }

                            if (totalFound2 > 0)
                            {
                                outdeltaCt.m_data[c1].m_data[x, y] = ctC.m_data[c1].m_data[x, y] - totalCt2 / totalFound2;
                                outQuality.m_data[c1].m_data[x, y] = totalQuality2 / totalFound2;
                                if (outQuality.m_data[c1].m_data[x, y] > qualityC.m_data[c1].m_data[x, y])
                                {
                                    outQuality.m_data[c1].m_data[x, y] = qualityC.m_data[c1].m_data[x, y];
                                }
                            }
                            else
                            {
                                // Every matched reference has an invalid Ct, so the well is
                                // treated like one with no reference at all.
                                outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                                outQuality.m_data[c1].m_data[x, y] = 0;
                                continue;
                            }
                        }
                    }
                }
            }


            // Flags are set in a separate pass after every delta Ct and quality exists, so they
            // read only final values.
            double qualityThreshold = m_fw.QualityThreshold();
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        // The threshold is compared with >=, so a quality exactly at the threshold
                        // passes.
                        outQualityFlag.m_data[c1].m_data[x, y] = (outQuality.m_data[c1].m_data[x, y] >= qualityThreshold);
                        // A well counts as used only when its delta Ct is valid and its own input
                        // used flag has bit 0 set; the output stores a plain 1 or 0 rather than
                        // copying the input byte.
                        if (outdeltaCt.m_data[c1].m_data[x, y] != DataAnalysisConstants.INVALID_CT_VALUE && (usedflagC.m_data[c1].m_data[x, y] & 1) != 0)
                        {
                            outUsedFlag.m_data[c1].m_data[x, y] = 1;
                        }
                        else
                        {
                            outUsedFlag.m_data[c1].m_data[x, y] = 0;
                        }
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Same steps as DeltaCtSampleCalculation, but the reference wells come from the reagent
        /// layout. The check for whether any reference exists uses only the probe type of color 1,
        /// and that answer applies to every color.
        /// </summary>
        public eAnalysisERROR DeltaCtReagentCalculation(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            eAnalysisERROR returnValue = eAnalysisERROR.eERROR_None;

            C1D2DDouble outdeltaCt = (C1D2DDouble)output[0];
            C1D2DDouble outQuality = (C1D2DDouble)output[1];
            C1D2DBool outQualityFlag = (C1D2DBool)output[2];
            C1D2DByte outUsedFlag = (C1D2DByte)output[3];

            // Does not contain reference dyes, do nothing
            if (!m_chipRun.ReagentContainReference(m_fw.ProbeTypeNames[1]))
            {
                // When color 1's probe type has no reagent reference, the result for every color
                // is cleared.
                for (int color = 1; color < m_iNumColors; color++)
                {
                    outdeltaCt.m_data[color] = null;
                    outQuality.m_data[color] = null;
                    outQualityFlag.m_data[color] = null;
                    outUsedFlag.m_data[color] = null;
                }
                return returnValue;
            }

            // construct matrices
            ArrayList dims = new ArrayList();
            dims.Add(m_iNumXWells);
            dims.Add(m_iNumYWells);

            // input variables
            C1D2DDouble ctC = (C1D2DDouble)input[0];
            C1D2DDouble qualityC = (C1D2DDouble)input[1];
            C1D2DBool acceptC = (C1D2DBool)input[2];
            C1D2DByte usedflagC = (C1D2DByte)input[3];

            // create output variables based on input variables dims
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                if (outdeltaCt.m_data[c1] == null)
                {
                    outdeltaCt.m_data[c1] = new C2DDouble(dims);
                    outdeltaCt.m_data[c1].Init();
                }
                if (outQuality.m_data[c1] == null)
                {
                    outQuality.m_data[c1] = new C2DDouble(dims);
                    outQuality.m_data[c1].Init();
                }
                if (outQualityFlag.m_data[c1] == null)
                {
                    outQualityFlag.m_data[c1] = new C2DBool(dims);
                    outQualityFlag.m_data[c1].Init();
                }
                if (outUsedFlag.m_data[c1] == null)
                {
                    outUsedFlag.m_data[c1] = new C2DByte(dims);
                    outUsedFlag.m_data[c1].Init();
                }
            }


            // calculate outputs
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        if (ctC.m_data[c1].m_data[x, y] == DataAnalysisConstants.INVALID_CT_VALUE)
                        {
                            outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                            outQuality.m_data[c1].m_data[x, y] = 0;
                            continue;
                        }

                        ArrayList indexes;
                        // Reagent references for the well and this color's probe type, returned as
                        // Point entries in the same [x, y] grid.
                        m_chipRun.GetReagentReferenceImageIndexes(x, y, m_fw.ProbeTypeNames[c1], out indexes);

                        if (indexes.Count == 0)
                        {
                            outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                            outQuality.m_data[c1].m_data[x, y] = 0;
                            continue;
                        }

                        double totalCt = 0;
                        double totalQuality = 0;
                        int totalFound = 0;
                        for (int iref = 0; iref < indexes.Count; iref++)
                        {
                            int indexx = ((System.Drawing.Point)indexes[iref]).X;
                            int indexy = ((System.Drawing.Point)indexes[iref]).Y;

                            // if marked to be used and not undefined (minus infinity), calc average
                            if (((usedflagC.m_data[c1].m_data[indexx, indexy] & 1) != 0) &&
                                (ctC.m_data[c1].m_data[indexx, indexy] != DataAnalysisConstants.INVALID_CT_VALUE))
                            {
                                totalCt += ctC.m_data[c1].m_data[indexx, indexy];
                                totalQuality += qualityC.m_data[c1].m_data[indexx, indexy];
                                totalFound++;
                            }
                        }

                        // The average, the quality cap and the fallback to all valid references
                        // follow the same rules as the sample pass.
                        if (totalFound > 0)
                        {
                            outdeltaCt.m_data[c1].m_data[x, y] = ctC.m_data[c1].m_data[x, y] - totalCt / totalFound;
                            outQuality.m_data[c1].m_data[x, y] = totalQuality / totalFound;
                            if (outQuality.m_data[c1].m_data[x, y] > qualityC.m_data[c1].m_data[x, y])
                            {
                                outQuality.m_data[c1].m_data[x, y] = qualityC.m_data[c1].m_data[x, y];
                            }
                        }
                        // if fail to do replicate compare, use the total replicates average, for olny one reference column case
                        else
                        {
                            // Only reached when no reference is both used and valid; the used flag
                            // is then ignored.
                            double totalCt2 = 0;
                            double totalQuality2 = 0;
                            int totalFound2 = 0;
                            for (int iref = 0; iref < indexes.Count; iref++)
                            {
                                int indexx = ((System.Drawing.Point)indexes[iref]).X;
                                int indexy = ((System.Drawing.Point)indexes[iref]).Y;

                                // if not undefined (minus infinity), calc average
                                if (ctC.m_data[c1].m_data[indexx, indexy] != DataAnalysisConstants.INVALID_CT_VALUE)
                                {
                                    totalCt2 += ctC.m_data[c1].m_data[indexx, indexy];
                                    totalQuality2 += qualityC.m_data[c1].m_data[indexx, indexy];
                                    totalFound2++;
                                }
                            }

                            if (totalFound2 > 0)
                            {
                                outdeltaCt.m_data[c1].m_data[x, y] = ctC.m_data[c1].m_data[x, y] - totalCt2 / totalFound2;
                                outQuality.m_data[c1].m_data[x, y] = totalQuality2 / totalFound2;
                                if (outQuality.m_data[c1].m_data[x, y] > qualityC.m_data[c1].m_data[x, y])
                                {
                                    outQuality.m_data[c1].m_data[x, y] = qualityC.m_data[c1].m_data[x, y];
                                }
                            }
                            else
                            {
                                outdeltaCt.m_data[c1].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                                outQuality.m_data[c1].m_data[x, y] = 0;
                                continue;
                            }
                        }
                    }
                }
            }


            // The flags are derived after all wells are done, with the same >= threshold and bit 0
            // rules as the sample pass.
            double qualityThreshold = m_fw.QualityThreshold();
            for (int c1 = 1; c1 < m_iNumColors; c1++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        outQualityFlag.m_data[c1].m_data[x, y] = (outQuality.m_data[c1].m_data[x, y] >= qualityThreshold);
                        if (outdeltaCt.m_data[c1].m_data[x, y] != DataAnalysisConstants.INVALID_CT_VALUE && (usedflagC.m_data[c1].m_data[x, y] & 1) != 0)
                        {
                            outUsedFlag.m_data[c1].m_data[x, y] = 1;
                        }
                        else
                        {
                            outUsedFlag.m_data[c1].m_data[x, y] = 0;
                        }
                    }
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Subtracts from each well's sample delta Ct the mean sample delta Ct of the reference
        /// cells for its row and column. Output slot 4, when present, receives 2 to the power of
        /// minus the result. It needs both a reagent reference (checked for color 1's probe type)
        /// and a sample reference, and returns `eERROR_None` on every path.
        /// </summary>
        public eAnalysisERROR DeltaDeltaCtCalculation(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            eAnalysisERROR returnValue = eAnalysisERROR.eERROR_None;

            C1D2DDouble outdeltaCt = (C1D2DDouble)output[0];
            C1D2DDouble outQuality = (C1D2DDouble)output[1];
            C1D2DBool outQualityFlag = (C1D2DBool)output[2];
            C1D2DByte outUsedFlag = (C1D2DByte)output[3];
            C1D2DDouble outPcrEfficiency = null;
            // The fifth output is optional; every write to it below is guarded by this null check.
            if (output.Count > 4)
            {
                outPcrEfficiency = (C1D2DDouble)output[4];
            }

            // Does not contain reference dyes, do nothing
            if (!m_chipRun.ReagentContainReference(m_fw.ProbeTypeNames[1]) || !m_chipRun.SampleContainReference())
            {
                // Either reference kind missing clears all colors, including the optional
                // efficiency matrix.
                for (int color = 1; color < m_iNumColors; color++)
                {
                    outdeltaCt.m_data[color] = null;
                    outQuality.m_data[color] = null;
                    outQualityFlag.m_data[color] = null;
                    outUsedFlag.m_data[color] = null;
                    if (outPcrEfficiency != null)
                    {
                        outPcrEfficiency.m_data[color] = null;
                    }
                }
                return returnValue;
            }

            // input variables
            C1D2DDouble deltaCtC = (C1D2DDouble)input[0];
            // Slot 4 supplies the values averaged and subtracted, and slots 5 and 7 supply the
            // quality and used flags that go with them. Slot 0 is only checked for null, and slots
            // 1, 2, 3 and 6 are read but not used.
            C1D2DDouble sampleDeltaCtC = (C1D2DDouble)input[4];
            // These early returns leave the outputs exactly as the caller passed them, neither
            // cleared nor allocated.
            if (deltaCtC.m_data[1] == null)
            {
                return returnValue;
            }
            if (sampleDeltaCtC.m_data[1] == null)
            {
                return returnValue;
            }


            // construct matrices
            ArrayList dims = new ArrayList();
            dims.Add(m_iNumXWells);
            dims.Add(m_iNumYWells);

            // C1D2DDouble  ctC in without use
            // C1D2DBool  acceptC in without use
            // C1D2DByte  usedflagC in without use
            // C1D2DBool  decQualityFlagC in without use
            C1D2DDouble ctC = (C1D2DDouble)input[1];
            C1D2DBool acceptC = (C1D2DBool)input[2];
            C1D2DByte usedflagC = (C1D2DByte)input[3];
            C1D2DDouble decQualityC = (C1D2DDouble)input[5];
            C1D2DBool decQualityFlagC = (C1D2DBool)input[6];
            C1D2DByte decUsedFlagC = (C1D2DByte)input[7];

            // Find the sample replicates first.
            int[,,] sampleNumReplicatesIndexes = new int[m_iNumColors, m_iNumYWells, m_iNumYWells + 1];
            int[,,] reagentNumReplicatesIndexes = new int[m_iNumColors, m_iNumXWells, m_iNumXWells + 1];

            // Both tables hold the count at index 0 and the coordinates from index 1 on. Sample
            // rows are looked up from column 0 and reagent columns from row 0, so one list serves
            // a whole row or a whole column.
            for (int color = 1; color < m_iNumColors; color++)
            {
                for (int row = 0; row < m_iNumYWells; row++)
                {
                    ArrayList numReplicates;
                    // Passing false here, where the delta Ct passes pass true, asks for the row's
                    // replicate list; only the Y coordinate of each Point is kept.
                    m_chipRun.GetSampleReferenceImageIndexes(0, row, m_fw.ProbeTypeNames[color], false, out numReplicates);
                    sampleNumReplicatesIndexes[color, row, 0] = 0;
                    if (numReplicates != null && numReplicates.Count > 0)
                    {
                        sampleNumReplicatesIndexes[color, row, 0] = numReplicates.Count;
                        for (int i = 0; i < numReplicates.Count; i++)
                        {
                            // The third dimension has m_iNumYWells + 1 slots, so a list longer
                            // than the Y well count would overflow this table.
                            sampleNumReplicatesIndexes[color, row, i + 1] = (((System.Drawing.Point)numReplicates[i]).Y);
                        }
                    }
                 
                }
                for (int col = 0; col < m_iNumXWells; col++)
                {
                    ArrayList numReplicates;
                    // Only the X coordinate of each returned Point is kept, and it must fit within
                    // m_iNumXWells + 1 slots.
                    m_chipRun.GetRegentReplicateImageIndexes(col, 0, m_fw.ProbeTypeNames[color], out numReplicates);
                    reagentNumReplicatesIndexes[color, col, 0] = 0;
                    if (numReplicates != null && numReplicates.Count > 0)
                    {
                        reagentNumReplicatesIndexes[color, col, 0] = numReplicates.Count;
                        for (int i = 0; i < numReplicates.Count; i++)
                        {
                            reagentNumReplicatesIndexes[color, col, i + 1] = (((System.Drawing.Point)numReplicates[i]).X);
                        }
                    }
                
                }

                // create output variables based on input variables dims
                if (outdeltaCt.m_data[color] == null)
                {
                    // Allocated inside the color loop after that color's tables are filled, and
                    // only when the caller did not already supply a matrix.
                    outdeltaCt.m_data[color] = new C2DDouble(dims);
                    outdeltaCt.m_data[color].Init();
                }
                if (outQuality.m_data[color] == null)
                {
                    outQuality.m_data[color] = new C2DDouble(dims);
                    outQuality.m_data[color].Init();
                }
                if (outQualityFlag.m_data[color] == null)
                {
                    outQualityFlag.m_data[color] = new C2DBool(dims);
                    outQualityFlag.m_data[color].Init();
                }
                if (outUsedFlag.m_data[color] == null)
                {
                    outUsedFlag.m_data[color] = new C2DByte(dims);
                    outUsedFlag.m_data[color].Init();
                }
                if (outPcrEfficiency != null && outPcrEfficiency.m_data[color] == null)
                {
                    outPcrEfficiency.m_data[color] = new C2DDouble(dims);
                    outPcrEfficiency.m_data[color].Init();
                }
            }


            // calculate outputs
            double qualityThreshold = m_fw.QualityThreshold();

            // The threshold is read once above; each well below gets its flags set directly rather
            // than in a second pass.
            for (int color = 1; color < m_iNumColors; color++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        // find out the average delta Ct and quality over the reference replicates
                        int totalFound = 0;
                        double totalDeltaCt = 0;
                        double totalQuality = 0;
                        // Every reference row for y is paired with every reference column for x.
                        // Example: 2 sample rows and 3 reagent columns give up to 6 cells to
                        // average.
                        for (int r1 = 0; r1 < sampleNumReplicatesIndexes[color, y, 0]; r1++)
                        {
                            for (int r2 = 0; r2 < reagentNumReplicatesIndexes[color, x, 0]; r2++)
                            {
                                int indexx = reagentNumReplicatesIndexes[color, x, r2+1];
                                int indexy = sampleNumReplicatesIndexes[color, y, r1+1];
                                // A cell counts only if its sample delta Ct is valid and bit 0 of
                                // its delta Ct used flag is set; unlike the delta Ct passes, there
                                // is no fallback that ignores the flag.
                                if (sampleDeltaCtC.m_data[color].m_data[indexx, indexy] != DataAnalysisConstants.INVALID_CT_VALUE &&
                                    (decUsedFlagC.m_data[color].m_data[indexx, indexy] & 1) != 0)
                                {
                                    totalFound++;
                                    totalDeltaCt += sampleDeltaCtC.m_data[color].m_data[indexx, indexy];
                                    totalQuality += decQualityC.m_data[color].m_data[indexx, indexy];
                                }
                            }
                        }

                        // Guarding the division keeps the sums at 0 rather than dividing by zero
                        // when nothing qualified; that case is sent to the invalid branch next.
                        if (totalFound > 0)
                        {
                            totalDeltaCt /= totalFound;
                            totalQuality /= totalFound;
                        }

                        // Invalid when no reference cell qualified or when the well's own sample
                        // delta Ct is invalid. The well's own used flag is not tested here.
                        if (totalFound == 0 || sampleDeltaCtC.m_data[color].m_data[x, y] == DataAnalysisConstants.INVALID_CT_VALUE)
                        {
                            outdeltaCt.m_data[color].m_data[x, y] = DataAnalysisConstants.INVALID_CT_VALUE;
                            outQuality.m_data[color].m_data[x, y] = 0;
                            outQualityFlag.m_data[color].m_data[x, y] = false;
                            outUsedFlag.m_data[color].m_data[x, y] = 0;
                            if (outPcrEfficiency != null)
                            {
                                // -1 marks a missing efficiency, since any computed efficiency is
                                // positive.
                                outPcrEfficiency.m_data[color].m_data[x, y] = -1;
                            }
                        }
                        else
                        {

                            // Example: own sample delta Ct 3.5 and reference mean 1.5 give 2.0.
                            outdeltaCt.m_data[color].m_data[x, y] = sampleDeltaCtC.m_data[color].m_data[x, y] - totalDeltaCt;
                            outQuality.m_data[color].m_data[x, y] = totalQuality;
                            // As in the delta Ct passes, the result's quality is the lower of the
                            // reference mean and the well's own quality.
                            if (decQualityC.m_data[color].m_data[x, y] < totalQuality)
                            {
                                outQuality.m_data[color].m_data[x, y] = decQualityC.m_data[color].m_data[x, y];
                            }
                            outQualityFlag.m_data[color].m_data[x, y] = (outQuality.m_data[color].m_data[x, y] >= qualityThreshold);
                            // The whole input byte is copied, not just bit 0, unlike the delta Ct
                            // passes, which write 1 or 0.
                            outUsedFlag.m_data[color].m_data[x, y] = decUsedFlagC.m_data[color].m_data[x, y];
                            if (outPcrEfficiency != null)
                            {
                                // Example: a result of 2 gives 2^-2 = 0.25, and a result of -1
                                // gives 2.
                                outPcrEfficiency.m_data[color].m_data[x, y] = Math.Pow(2, -outdeltaCt.m_data[color].m_data[x, y]);
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Writes the sample reference name of every well into the C2DString in output slot 0.
        /// Input and `pars` are not read.
        /// </summary>
        public eAnalysisERROR FillSampleReferenceInfo(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            eAnalysisERROR returnValue = eAnalysisERROR.eERROR_None;

            // Does not contain reference dyes, do nothing
            if (!m_chipRun.SampleContainReference())
            {
                // Replacing the slot with null signals that there is no sample reference; the
                // container itself is left untouched.
                output[0] = null;
                return returnValue;
            }

            // Get output variable C2DString
            C2DString dNameC = (C2DString)output[0];


            // calculate outputs
            for (int x = 0; x < m_iNumXWells; x++)
            {
                for (int y = 0; y < m_iNumYWells; y++)
                {
                    // The matrix is not allocated here, so the caller's C2DString must already
                    // span at least X by Y wells.
                    dNameC.m_data[x, y] = m_chipRun.GetSampleReferenceName(x, y);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Fills one name matrix per color with that well's reagent reference name for the color's
        /// probe type, allocating missing matrices.
        /// </summary>
        public eAnalysisERROR FillReagentReferenceInfo(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            eAnalysisERROR returnValue = eAnalysisERROR.eERROR_None;

            // Get output variable C1D2DString
            C1D2DString dNameC = (C1D2DString)output[0];

            // there are no reference dyes, clear the outputs
            if (!m_chipRun.ReagentContainReference(m_chipRun.GetProbeTypeNameFromDyeName(m_strDyeNames[1])))
            {
                // This existence check gets its probe type from m_strDyeNames[1] through
                // GetProbeTypeNameFromDyeName, while the name lookups below use
                // m_fw.ProbeTypeNames. Both must refer to the same probe type for the check to
                // match the data.
                for (int color = 1; color < m_iNumColors; color++)
                {
                    dNameC.m_data[color] = null;
                }
                return returnValue;
            }


            // construct matrices
            ArrayList dims = new ArrayList();
            dims.Add(m_iNumXWells);
            dims.Add(m_iNumYWells);

            // create output variables based on input variables dims
            for (int color = 1; color < m_iNumColors; color++)
            {
                if (dNameC.m_data[color] == null)
                {
                    // An existing matrix is reused and every cell is overwritten below.
                    dNameC.m_data[color] = new C2DString(dims);
                    dNameC.m_data[color].Init();
                }

                // calculate outputs
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        // Each color looks up names with its own probe type, so the same well can
                        // carry different names per color.
                        dNameC.m_data[color].m_data[x, y] = m_chipRun.GetReagentReferenceName(x, y, m_fw.ProbeTypeNames[color]);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Picks a value from th3 such that about dPercentTile percent of the qualifying values,
        /// counted from the largest down, lie at or above it. It uses the columns in colIndices and
        /// every row of the color's matrix, and builds a 1000-bin histogram between the smallest
        /// and largest qualifying value.
        /// </summary>
        private double AutoThresholdByPercentile(
            C1D2DDouble th3,
            C1D2DDouble quality,
            List<int> colIndices,
            int iColor,
            double dPercentTile)
        {
            double minv = 100000000;
            double maxv = 0;
            int num_bins = 1000;
            int numTotal = 0;
            C2DDouble th3c = th3.m_data[iColor];
            double qualityThreshold = m_fw.QualityThreshold();
            for (int x = 0; x < colIndices.Count; x++)
            {
                int xind = colIndices[x];
                for (int y = 0; y < (int)th3c.Dim[1]; y++)
                {
                    // A value qualifies only if it is above 0.0001 and the well's quality meets
                    // the framework threshold; both scans must use the same test so the bin counts
                    // match the min and max.
                    if (th3c.m_data[xind, y] > 0.0001 /* use a small number to avoid floating point zero */ && quality.m_data[iColor].m_data[xind, y] >= qualityThreshold)
                    {
                        if (th3c.m_data[xind, y] < minv)
                        {
                            minv = th3c.m_data[xind, y];
                        }
                        if (th3c.m_data[xind, y] > maxv)
                        {
                            maxv = th3c.m_data[xind, y];
                        }
                        numTotal++;

                    }
                }
            }
            if (numTotal == 0)
            {
                // With nothing qualifying, the fixed default 0.1 is returned.
                return 0.1;
            }
            if (minv == maxv)
            {
                // A single distinct value would make the bin scale divide by zero, so that value
                // itself is the threshold.
                return minv;
            }
            // Scale so that minv maps to bin 0 and maxv to bin 999. Example: min 0.2 and max 1.2
            // give 999 bins per unit, and 0.7 falls in bin (int)(0.5 * 999) = 499.
            double mutipl = (num_bins - 1) / (maxv - minv);
            int[] counts = new int[num_bins];
            for (int ibin = 0; ibin < num_bins; ibin++)
            {
                counts[ibin] = 0;
            }
            numTotal = 0;
            for (int x = 0; x < colIndices.Count; x++)
            {
                int xind = colIndices[x];
                for (int y = 0; y < (int)th3c.Dim[1]; y++)
                {
                    if (th3c.m_data[xind, y] > 0.0001 /* use a small number to avoid floating point zero */ && quality.m_data[iColor].m_data[xind, y] >= qualityThreshold)
                    {
                        // Truncation keeps every index in 0..999, because the largest value lands
                        // exactly on 999.
                        counts[(int)((th3c.m_data[xind, y] - minv) * mutipl)]++;
                        numTotal++;
                    }
                }
            }

            double ret = 0.1;
            if (numTotal > 0)
            {
                // Target count of values to collect from the top, truncated. Example: 10 values at
                // 70 percent give 7.
                int pos_90_percentile = (int)(numTotal * dPercentTile / 100.0);
                int counted = counts[num_bins - 1];
                int i;
                // Walks down from the top bin, adding counts until the target is reached. It never
                // adds bin 0, so if it has not reached the target it stops with i at 0.
                for (i = num_bins - 2; counted < pos_90_percentile && i > 0; i--)
                {
                    counted += counts[i];
                }

                // i + 1 is the last bin added, and this is its lower edge. If bin 999 alone met
                // the target, i stays 998 and the result is maxv; the smallest possible result is
                // minv + 1/mutipl.
                ret = minv + (i + 1) / mutipl;
            }

            return ret;
        }

        /// <summary>
        /// Note the argument order is (pars, input, output), the reverse of the delta Ct methods'
        /// first two. Input slot 0 holds the values to threshold and slot 1 their quality; output
        /// slot 0 is a [color, column] matrix.
        /// </summary>
        public eAnalysisERROR AutoCtThresholdGlobal_Distribution(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            // input
            C1D2DDouble cts = (C1D2DDouble)input[0];
            C1D2DDouble quality = (C1D2DDouble)input[1];
            // output
            C2DDouble threasholdPerWellPerColor = (C2DDouble)output[0];
            // Every X column takes part, so each color gets one threshold for the whole chip.
            List<int> goodColsIndex = new List<int>();
            for (int x = 0; x < m_iNumXWells; x++)
            {
                goodColsIndex.Add(x);
            }

            for (int c = 1; c < m_iNumColors; c++)
            {
                // 70 asks for the value with about 70 percent of the qualifying values at or above
                // it.
                double dThld = AutoThresholdByPercentile(cts, quality, goodColsIndex, c, 70);
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    // The same threshold is copied to every column of the color, so later
                    // per-column lookups all agree.
                    threasholdPerWellPerColor.m_data[c, x] = dThld;
                }
            }
            return eAnalysisERROR.eERROR_None;
        }

        public eAnalysisERROR AutoCtThresholdGlobal(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            // Calls the percentile version with the same arguments; the two average-based variants
            // below are not used here.
            return AutoCtThresholdGlobal_Distribution(pars, input, ref output);
        }

        // averages ALL non 0 values across all the wells
        public eAnalysisERROR AutoCtThresholdGlobal_Average(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            // input
            C1D2DDouble amplificationScore = (C1D2DDouble)input[0];


            // output
            C2DDouble stdCurvLin = (C2DDouble)output[0];

            // The loop variable col walks colors and row walks X columns. One mean over every well
            // of the color becomes the threshold of every column.
            for (int col = 1; col < m_iNumColors; col++)
            {
                int totalnum = 0;
                double totalval = 0.0;
                for (int row = 0; row < m_iNumXWells; row++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        if (amplificationScore.m_data[col].m_data[row, y] > 0.000001)
                        {
                            totalnum++;
                            totalval += amplificationScore.m_data[col].m_data[row, y];
                        }
                    }
                }
                // When no value exceeds 0.000001, this is 0.0 / 0, which gives NaN in double
                // arithmetic, and that NaN is written to every column.
                double average = totalval / totalnum;
                for (int row = 0; row < m_iNumXWells; row++)
                {
                    // Output is indexed [color, X column], the same layout the percentile version
                    // fills.
                    stdCurvLin.m_data[col, row] = average;
                }
            }
            return eAnalysisERROR.eERROR_None;
        }

        // averages non 0 values separately for each x well
        public eAnalysisERROR AutoCtThresholdDetectors_Average(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            // input
            C1D2DDouble amplificationScore = (C1D2DDouble)input[0];


            // output
            C2DDouble stdCurvLin = (C2DDouble)output[0];

            // These totals are reset for each column below, so no sums carry across columns or
            // colors.
            int totalnum = 0;
            double totalval = 0.0;
            for (int col = 1; col < m_iNumColors; col++)
            {
                for (int row = 0; row < m_iNumXWells; row++)
                {
                    // Each column's mean covers only that column's Y wells.
                    totalnum = 0;
                    totalval = 0;
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        if (amplificationScore.m_data[col].m_data[row, y] > 0.000001)
                        {
                            totalnum++;
                            totalval += amplificationScore.m_data[col].m_data[row, y];
                        }
                    }
                    // A column with no value above 0.000001 keeps whatever threshold the output
                    // matrix already held.
                    if (totalnum != 0)
                    {
                        stdCurvLin.m_data[col, row] = totalval / totalnum;
                    }
                }
            }
            return eAnalysisERROR.eERROR_None;
        }
    }
}
