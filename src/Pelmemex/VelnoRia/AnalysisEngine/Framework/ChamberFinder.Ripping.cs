/*
 * Finds chamber boxes shot by shot and stores them in the C2D2DBoxData passed as output[0], slot
 * [shot, colour]. The four public steps differ only in the primary and real-time flags they hand
 * to RipShots. A secondary rip depends on the primary rip having stored colour 0 of the same shot.
 * RipShots also records in shotIndexesToProcess every shot that got at least one box, so later
 * steps know which shots have data.
 */
using System;
using System.Collections;
using System.IO;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// Ripping steps: chamber finding on each shot's images into RippingResults (C2D2DBoxData
    /// [shot, colour]). Primary rips the reference dye (colour 0), secondary the other dyes at the
    /// reference positions. The real-time forms rip only the shots whose images are already on disk.
    /// pars: [0] sensitivity (-1: 55), [1] interpolation factor (-1: 4); both optional.
    /// </summary>
    public partial class ChamberFinder
    {
        /// <summary>
        /// The one shared instance; the step dispatcher reaches the same object as
        /// Algorithm.chamberFinder.
        /// </summary>
        public static ChamberFinder chamberFinder
        {
            get { return Algorithm.chamberFinder; }
            set { Algorithm.chamberFinder = value; }
        }

        /// <summary>
        /// output[0] must be a C2D2DBoxData; it is filled in place, and existing boxes are reused.
        /// </summary>
        public eAnalysisERROR PrimaryRippingM1(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            return RipShots((C2D2DBoxData)output[0], pars, true, false);
        }

        public eAnalysisERROR SecondaryRippingM1(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            return RipShots((C2D2DBoxData)output[0], pars, false, false);
        }

        public eAnalysisERROR RealTimePrimaryRippingM1(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            return RipShots((C2D2DBoxData)output[0], pars, true, true);
        }

        public eAnalysisERROR RealTimeSecondaryRippingM1(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            return RipShots((C2D2DBoxData)output[0], pars, false, true);
        }

        /// <summary>
        /// A null or short list, or a -1 entry, yields the default; for example, pars {-1, 6} gives
        /// sensitivity 55 and interpolation 6. Entries must be boxed ints, or the unboxing cast
        /// throws.
        /// </summary>
        private static int GetRippingPar(ArrayList pars, int index, int defaultValue)
        {
            if (pars == null || pars.Count <= index || (int)pars[index] == -1)
                return defaultValue;
            return (int)pars[index];
        }

        private eAnalysisERROR RipShots(C2D2DBoxData ripping, ArrayList pars, bool primary, bool realTime)
        {
            int sensitivity = GetRippingPar(pars, 0, 55);
            int interpolation = GetRippingPar(pars, 1, 4);

            // Corners picked by hand are held by the wrapper; chamber finding then skips the search.
            if (m_chiprunWrapper.m_bHasChipConrners)
            {
                m_bHasChipConrners = true;
                m_bCornersWereManuallyFound = m_chiprunWrapper.m_bCornersWereManuallyFound;
            }

            ArrayList chipdim = new ArrayList();
            chipdim.Add(m_iNumXWells);
            chipdim.Add(m_iNumYWells);

            // Primary covers colour 0 only; secondary covers colours 1 to m_iNumColors - 1. Max(…,
            // 1) keeps total above zero when that range is empty.
            int firstColor = primary ? 0 : 1;
            int lastColor = primary ? 1 : m_iNumColors;
            int total = m_iNumShoots * Math.Max(lastColor - firstColor, 1);
            int done = 0;
            // Only the first box actually ripped in a primary run passes true as the last argument
            // of chamber finding.
            bool firstImage = true;
            shotIndexesToProcess.Clear();

            for (int iShoot = 0; iShoot < m_iNumShoots; iShoot++)
            {
                bool shotRipped = false;
                for (int iColor = firstColor; iColor < lastColor; iColor++)
                {
                    // Checked before every image; boxes stored so far stay in ripping.
                    if (OnCancellationPending())
                        return eAnalysisERROR.ALGO_USER_CANCELLED;

                    // Target names are indexed [colour - 1][shot] because colour 0 has no target
                    // list.
                    string strImage = primary ? (string)m_chiprunWrapper.m_strReferences[iShoot]
                                              : (string)m_chiprunWrapper.m_strTargets[iColor - 1][iShoot];
                    // The path is the data folder string and the image name joined with no
                    // separator added.
                    if (realTime && !File.Exists(m_chiprunWrapper.m_strDataFolder + strImage))
                        continue;

                    C2DBoxData reference = primary ? null : ripping.m_data[iShoot, 0];
                    if (!primary && reference == null)
                    {
                        if (realTime)
                            continue;
                        return eAnalysisERROR.ERROR_INPUT_DATA_MISSING;
                    }

                    // An existing box is refilled; a missing one is created at the chip's well
                    // dimensions and initialised.
                    C2DBoxData box = ripping.m_data[iShoot, iColor];
                    if (box == null)
                    {
                        box = new C2DBoxData(chipdim);
                        box.Init();
                    }

                    eAnalysisERROR err = eAnalysisERROR.NOERROR;
                    // A shot that shares the first shot's reference image takes its positions.
                    if (primary && !firstImage && !UseReferenceImage(iShoot) && ripping.m_data[0, 0] != null)
                        CopyData(ripping.m_data[0, 0], box);
                    else if (m_iNumXBlocks * m_iNumYBlocks > 1)
                        err = ChamberFindingBlockBased(strImage, reference, ref box, interpolation, sensitivity, primary && firstImage);
                    else
                        err = ChamberFinding(strImage, reference, ref box, interpolation, sensitivity, primary && firstImage);
                    // An error returns at once, leaving earlier boxes and a partial
                    // shotIndexesToProcess.
                    if (err != eAnalysisERROR.NOERROR)
                        return err;

                    ripping.m_data[iShoot, iColor] = box;
                    firstImage = false;
                    shotRipped = true;
                    done++;
                    // Example: 4 shots and 3 colours in a secondary rip give total 8, so the third
                    // box reports 3 * 100 / 8 = 37 percent.
                    SetProgress(Math.Min(100, done * 100 / total), primary ? strPrimaryMessages : strSecondaryMessages);
                }
                // A shot is listed once, however many colours it ripped.
                if (shotRipped)
                    shotIndexesToProcess.Add(iShoot);
            }
            return eAnalysisERROR.NOERROR;
        }
    }
}
