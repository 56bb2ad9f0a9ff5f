/*
 * Helpers for finding chambers on a chip image. They locate the chip's four corners through a grid
 * finder, turn the chip definition and those corners into pixel dimensions, run native well
 * matching, and compute per-well quality maps and thresholds. GetChipConfigurationParameters and
 * the methods that call it read four points from chipCorners without checking it, so corners have
 * to be set first; MatchChambers returns false when chipCorners is null. Progress and cancellation
 * callbacks from the native wrapper reach this class's own subscribers only while MatchChambers
 * runs. The threshold helpers histogram well values over rectangular regions and cut either at a
 * percentile or at a sparse gap, while the two median filters smooth ratio values along the shot
 * axis.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;
using Pelmemex.VelnoRia.Common.ImagingProcessing;


namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /// <summary>
        /// Returns only the per-block chamber counts along each image axis, already swapped for a
        /// 90/270 degree camera; every pixel dimension computed alongside is thrown away. Because
        /// it goes through GetChipConfigurationParameters, chipCorners must already hold four
        /// points.
        /// </summary>
        private void GetChamberDimensions(ref int numChambersX, ref int numChambersY)
        {
            double totalWidth = 0, totalHeight = 0, blockWidth = 0, blockHeight = 0, intraChamberDeltaX = 0;
            double intraChamberDeltaY = 0, wellWidth = 0, wellHeight = 0;
            GetChipConfigurationParameters(ref totalWidth, ref totalHeight, ref blockWidth, ref blockHeight,
                                            ref wellWidth, ref wellHeight, ref intraChamberDeltaX, ref intraChamberDeltaY,
                                            ref numChambersX, ref numChambersY);
        }

        /// <summary>
        /// Add and remove are synchronized so that two threads subscribing or unsubscribing at once
        /// cannot lose each other's handler when the multicast delegate is rebuilt.
        /// </summary>
        public event ReportProgressDelegate ReportProgressEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { reportProgressDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { reportProgressDelegate -= value; }
        }

        /// <summary>
        /// Receives the wrapper's progress reports during MatchChambers and passes them on; does
        /// nothing when no handler is attached.
        /// </summary>
        private void OnReportProgress(int n, string s)
        {
            if (reportProgressDelegate != null) reportProgressDelegate(n, s);
        }


        public event CancellationPendingDelegate CancellationPendingEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { cancellationPendingDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { cancellationPendingDelegate -= value; }
        }

        /// <summary>
        /// Returns false when nobody is subscribed, so matching continues by default; with several
        /// handlers the multicast call yields the last handler's answer.
        /// </summary>
        private bool OnCancellationPending()
        {
            bool bRtn = false;
            if (cancellationPendingDelegate != null) bRtn = cancellationPendingDelegate();
            return bRtn;
        }

        /// <summary>
        /// Sizes the output grid as chambers per block times blocks on each axis, e.g. 48 chambers
        /// per block and 2 blocks give 96 columns, and initializes it before returning.
        /// </summary>
        private C2DBoxData SetupOutputData()
        {
            int numChambersX = 0;
            int numChambersY = 0;
            GetChamberDimensions(ref numChambersX, ref numChambersY);

            C2DBoxData pBoxData = new C2DBoxData(new ArrayList { numChambersX * m_iNumXBlocks, numChambersY * m_iNumYBlocks });
            pBoxData.Init();
            return pBoxData;
        }

        /// <summary>
        /// Runs native well finding on the image into output; returns false when no corners are set
        /// or the wrapper reports failure.
        /// </summary>
        private bool MatchChambers(Pelmemex.VelnoRia.DataModel.Images.BMImage bmImage, C2DBoxData output)
        {
            if (chipCorners == null) return false;

            bool bResult = true;
            // Requested interpolation factor; GetInterpolationFactor lowers it to 2 on large
            // chips.
            int cornerstep = 4;
            bool bnew = true;	// TRUE - new correlation match ; FALSE - old correlation match - Not supported

            // Forward the wrapper's progress and cancellation callbacks to this object's
            // subscribers only for the duration of the native call.
            m_chiprunWrapper.ReportProgressEvent += new ChipRunWrapper.ReportProgressDelegate(OnReportProgress);
            m_chiprunWrapper.CancellationPendingEvent += new ChipRunWrapper.CancellationPendingDelegate(OnCancellationPending);

            bool bSkipCorrellationChipHoleNotDetected = false;
            bool brefine = true;
            
            // Correlation stays enabled because its skip flag is false, and refinement is switched
            // on.
            if (!m_chiprunWrapper.FindWellsFromBMImage(bmImage, output, 
                                                       GetInterpolationFactor(cornerstep), bnew, 
                                                       !bSkipCorrellationChipHoleNotDetected, brefine))
                bResult = false;

            // Removing freshly created delegates works because delegate equality compares target
            // and method; without these removals every later call would add another pair of
            // handlers and reports would arrive more than once.
            m_chiprunWrapper.ReportProgressEvent -= new ChipRunWrapper.ReportProgressDelegate(OnReportProgress);
            m_chiprunWrapper.CancellationPendingEvent -= new ChipRunWrapper.CancellationPendingDelegate(OnCancellationPending);
            return bResult;
        }

        /// <summary>
        /// Converts the chip definition into pixel units. It takes chamber counts, spacings and
        /// sizes (swapping X and Y for a 90/270 degree camera), derives one units-per-pixel
        /// resolution from the measured chip corners, then divides every length by it. Needs at
        /// least four points in chipCorners.
        /// </summary>
        private void GetChipConfigurationParameters(ref double totalWidth, ref double totalHeight,
                                                    ref double blockWidth, ref double blockHeight,
                                                    ref double wellWidth, ref double wellHeight,
                                                    ref double intraChamberDeltaX, ref double intraChamberDeltaY,
                                                    ref int numChambersX, ref int numChambersY)
        {
            double interblock_spacing_x, interblock_spacing_y, intrablock_spacing_x, intrablock_spacing_y;
            double chamberWidth, chamberHeight;

            ChipDefinition.ChamberInfo chamberInfo = m_chipRun.chipDefinition.CamberInformation;
            // A detectable count of zero means the full chambers-per-block count is used; a
            // nonzero value replaces it, e.g. 0 detectable with 96 per block gives 96.
            int chamberInform_numChambersX = chamberInfo.NumOfXDetectableChambersPerBlock == 0
                ? chamberInfo.NumOfChambersPerBlock.X
                : chamberInfo.NumOfXDetectableChambersPerBlock;

            int chamberInform_numChambersY = chamberInfo.NumOfYDetectableChambersPerBlock == 0
                ? chamberInfo.NumOfChambersPerBlock.Y
                : chamberInfo.NumOfYDetectableChambersPerBlock;

            // if we have rotated the chip we need to swap a few things around.
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                // Rotation by 90 or 270 degrees exchanges the image axes, so every X quantity is
                // read from the definition's Y member and vice versa.
                interblock_spacing_x = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY;
                interblock_spacing_y = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX;
                numChambersX = chamberInform_numChambersY;
                numChambersY = chamberInform_numChambersX;

                intrablock_spacing_x = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY;
                intrablock_spacing_y = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX;
                chamberWidth = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                chamberHeight = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;

                // Block extent is (chambers - 1) spacings plus one chamber, e.g. 48 chambers with
                // spacing 100 and size 80 span 47*100+80 = 4780 definition units.
                blockWidth = (double)(chamberInform_numChambersY - 1) * 
                                     m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY + 
                                     m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
                blockHeight = (double)(chamberInform_numChambersX - 1) * 
                                      m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX + 
                                      m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
            }
            else // for the 0 and 180 of it all stays the same
            {
                interblock_spacing_x = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX;
                interblock_spacing_y = m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY;
                numChambersX = chamberInform_numChambersX;
                numChambersY = chamberInform_numChambersY;

                intrablock_spacing_y = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY;
                intrablock_spacing_x = m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX;
                chamberWidth = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                chamberHeight = m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;

                blockWidth = (double)(chamberInform_numChambersX - 1) * 
                                     m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX + 
                                     m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX;
                blockHeight = (double)(chamberInform_numChambersY - 1) * 
                                      m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY + 
                                      m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY;
            }

            // Distance in pixels from corner 0 to corner 2; the next three measure corners 1 to 3,
            // 0 to 1 and 2 to 3.
            double left_side_length = Math.Sqrt((double)(
                      (chipCorners[0].X - chipCorners[2].X) * 
                      (chipCorners[0].X - chipCorners[2].X) + 
                      (chipCorners[0].Y - chipCorners[2].Y) * 
                      (chipCorners[0].Y - chipCorners[2].Y)));

            double right_side_length = Math.Sqrt((double)(
                      (chipCorners[1].X - chipCorners[3].X) * 
                      (chipCorners[1].X - chipCorners[3].X) + 
                      (chipCorners[1].Y - chipCorners[3].Y) * 
                      (chipCorners[1].Y - chipCorners[3].Y)));

            double top_side_length = Math.Sqrt((double)(
                     (chipCorners[0].X - chipCorners[1].X) * 
                     (chipCorners[0].X - chipCorners[1].X) + 
                     (chipCorners[0].Y - chipCorners[1].Y) * 
                     (chipCorners[0].Y - chipCorners[1].Y)));

            double bottom_side_length = Math.Sqrt((double)(
                     (chipCorners[2].X - chipCorners[3].X) * 
                     (chipCorners[2].X - chipCorners[3].X) + 
                     (chipCorners[2].Y - chipCorners[3].Y) * 
                     (chipCorners[2].Y - chipCorners[3].Y)));

            // horizontal_avg_ averages the 0–2 and 1–3 distances and vertical_avg_ the 0–1 and 2–3
            // distances; below, total_width_ is divided by the first and total_height_ by the
            // second.
            double horizontal_avg_ = (left_side_length + right_side_length) / 2.0;
            double vertical_avg_ = (top_side_length + bottom_side_length) / 2.0;

            // Physical chip extent is (blocks - 1) inter-block gaps plus (chambers - 1)
            // intra-block gaps plus one chamber. With 2 blocks, gap 4500, 48 chambers, spacing 100
            // and size 80: 4500 + 4700 + 80 = 9280.
            double total_width_ = (double)(m_iNumXBlocks - 1) * interblock_spacing_x;
            total_width_ += (numChambersX - 1) * intrablock_spacing_x;
            total_width_ += chamberWidth;

            double total_height_ = (double)(m_iNumYBlocks - 1) * interblock_spacing_y;
            total_height_ += (numChambersY - 1) * intrablock_spacing_y;
            total_height_ += chamberHeight;

            Pelmemex.VelnoRia.DataModel.Images._PixelResolution cameraResolution;

            // Both axes get the same resolution, the mean of the width and height ratios; e.g.
            // 9280 over 928 px and 4780 over 478 px both give 10 units per pixel. Zero-length
            // sides fall back to the camera's resolution, then to a fixed default.
            if (horizontal_avg_ != 0.0 && vertical_avg_ != 0.0)
            {
                cameraResolution.X = cameraResolution.Y = (total_width_ / horizontal_avg_ + total_height_ / vertical_avg_) / 2.0;
            }
            else if (m_chipRun != null && m_chipRun.CCDCamera != null)
            {
                cameraResolution = m_chipRun.CCDCamera.PixelResolution;
                if (cameraResolution.X == 0.0 || cameraResolution.Y == 0.0)
                {
                    cameraResolution.X = 15.15; // these are just defaults ... unless we can match the 
                    cameraResolution.Y = 15.15; // camera size in future
                }
            }
            else
            {
                cameraResolution.X = 15.15; // these are just defaults ... unless we can match the 
                cameraResolution.Y = 15.15; // camera size in future
            }

            // compute dimensions in units of pixels which match camera resolution
            totalWidth = total_width_ / cameraResolution.X;
            totalHeight = total_height_ / cameraResolution.Y;
            // Every output is a definition length divided by units per pixel, so at 10 units per
            // pixel a 4780-unit block is 478 pixels wide.
            blockWidth = blockWidth / cameraResolution.X;
            blockHeight = blockHeight / cameraResolution.Y;
            intraChamberDeltaX = intrablock_spacing_x / cameraResolution.X;
            intraChamberDeltaY = intrablock_spacing_y / cameraResolution.Y;
            wellWidth = chamberWidth / cameraResolution.X;
            wellHeight = chamberHeight / cameraResolution.Y;
        }

        /// <summary>
        /// Index 0 always uses its reference; a later index uses its own only when its reference
        /// string differs in content from index 0's, since string == compares text.
        /// </summary>
        private bool UseReferenceImage(int index)
        {
            if (index == 0) return true;
            if (m_chiprunWrapper.m_strReferences[index] == m_chiprunWrapper.m_strReferences[0])
                return false;
            return true;
        }

        private void DebugOutput(string fileName, C1D2DDouble data)
        {
        }

        /// <summary>
        /// False for chips with at most one block. Otherwise true only when every entry of row 1 of
        /// threshold, from column GetBlockCount() up to m_iNumXWells - 1, equals
        /// PanelBasedThresholdIndicator; an empty range also gives true.
        /// </summary>
        private bool IsCtThresholdPanelBased(C2DDouble threshold)
        {
            if (m_chipRun.GetBlockCount() <= 1) return false;

            for (int i = m_chipRun.GetBlockCount(); i < m_iNumXWells; i++)
            {
                if (threshold.m_data[1, i] != PanelBasedThresholdIndicator) return false;
            }
            return true;
        }


        /// <summary>
        /// Caps interpolation at 2 when the well grid has more than 20000 wells, e.g. 398 x 507 =
        /// 201786 wells turns a request of 4 into 2; requests of 2 or less pass through unchanged.
        /// </summary>
        private int GetInterpolationFactor(int interpFactor)
        {
            if (m_iNumXWells * m_iNumYWells > 20000)
            {
                return Math.Min(interpFactor, 2);
            }
            return interpFactor;
        }


        private void CopyData(C2DBoxData src, C2DBoxData dest)
        {
            dest.CopyToThis(src);
        }


        /// <summary>
        /// Finds the value above which about dPercentTile percent of usable cells lie, within the
        /// inclusive rectangle x0..x1, y0..y1 of color iColor. A cell is usable when its value
        /// exceeds 0.0001 and its quality meets the framework's quality threshold; both passes
        /// apply the same test, so their counts agree.
        /// </summary>
        private double AutoPanelThresholdByPercentile(C1D2DDouble th3, C1D2DDouble quality, int x0, int y0, int x1, int y1, int iColor, double dPercentTile)
        {
            double dMin = 100000000.0;
            double dMax = 0.0;
            int nHistSize = 1000;
            int nTotalCount = 0;
            C2DDouble th = th3.m_data[iColor];

            double dQualityThreshold = m_fw.QualityThreshold();
            for (int ix = x0; ix <= x1; ix++)
            {
                for (int iy = y0; iy <= y1; iy++)
                {
                    if (th.m_data[ix, iy] > 0.0001 && quality.m_data[iColor].m_data[ix, iy] >= dQualityThreshold)
                    {
                        if (th.m_data[ix, iy] < dMin)
                        {
                            dMin = th.m_data[ix, iy];
                        }
                        if (th.m_data[ix, iy] > dMax)
                        {
                            dMax = th.m_data[ix, iy];
                        }
                        nTotalCount++;
                    }
                }
            }
            if (nTotalCount == 0)
            {
                return 0.1; // All cells are empty
            }

            // A single distinct value would make the gain below divide by zero, so that value is
            // returned directly.
            if (dMin == dMax)
            {
                return dMin;
            }

            // calculate histogram
            double gain = (nHistSize - 1) / (dMax - dMin);
            // Gain 999/(dMax - dMin) puts dMin in bin 0 and dMax exactly in bin 999, so every
            // index stays inside the 1000 bins.
            int[] hist = new int[nHistSize];
            for (int i = 0; i < nHistSize; i++)
            {
                hist[i] = 0;
            }
            nTotalCount = 0;
            for (int ix = x0; ix <= x1; ix++)
            {
                for (int iy = y0; iy <= y1; iy++)
                {
                    if (th.m_data[ix, iy] > 0.0001 && quality.m_data[iColor].m_data[ix, iy] >= dQualityThreshold)
                    {
                        hist[(int)((th.m_data[ix, iy] - dMin) * gain)]++;
                        nTotalCount++;
                    }
                }
            }

            double dPanelBasedThreshold = 0.1;

            if (nTotalCount > 0)
            {
                // Walks down from the top bin until at least n cells are accumulated; bin 0 is
                // never added. When the loop ends, i + 1 is the last bin added, and the result is
                // that bin's lower edge.
                int n = (int)(nTotalCount * dPercentTile / 100.0);
                int countAccumulated = hist[nHistSize - 1];
                int i;
                for (i = nHistSize - 2; countAccumulated < n && i > 0; i--)
                {
                    countAccumulated += hist[i];
                }
                // Example: dMin 0, dMax 999 (gain 1), 100 cells and 10 percent give n = 10; with
                // 3, 4 and 5 cells in bins 999, 998 and 997 the walk stops after bin 997, so the
                // threshold is 997. If bin 999 alone reaches n, the result is dMax.
                dPanelBasedThreshold = dMin + (double)(i + 1) / gain;
            }

            return dPanelBasedThreshold;
        }

        /// <summary>
        /// True for any of the three block and well layouts tested below.
        /// </summary>
        private bool IsHighDensityChip()
        {
            bool isHD24x2 = IsHD24x2();
            bool isHD2x1 = IsHD2x1();
            bool isHD200k = IsHD200k();

            return isHD24x2 || isHD2x1 || isHD200k;
        }

        private bool IsHD24x2()
        {
            // Matches on block layout alone, 2 by 24 blocks, whatever the well counts.
            return m_iNumXBlocks == 2 && m_iNumYBlocks == 24;
        }

        private bool IsHD2x1()
        {
            return m_iNumXBlocks == 2 && m_iNumYBlocks == 1 && m_iNumXWells == 148 && m_iNumYWells == 275;
        }

        private bool IsHD200k()
        {
            return m_iNumXBlocks == 2 && m_iNumYBlocks == 1 && m_iNumXWells == 398 && m_iNumYWells == 507;
        }

        /// <summary>
        /// Returns true if the current m_chiprun is a M96 configuration that matches AE2
        /// configuration
        /// </summary>
        private bool IsM96ChipRun()
        {
            return m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X == 1 &&
                m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y == 1 &&
                m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X == 96 &&
                m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y == 96;
        }

        /// <summary>
        /// Wraps find_four_corners. A forced manual-find setting returns its own error before any
        /// detection, the M96 layout gets one retry, and every other failure is reported as
        /// ERROR_IMAGE_FINDCHIP, so callers see 0, that code or the manual-find code.
        /// </summary>
        private ErrorHandle.eAnalysisERROR FindFourCorners(BMImage myBMimg, ref System.Drawing.Point[] pts, int sensitivity)
        {
            if (m_fw.ForceManualFinding)
            {
                return ErrorHandle.eAnalysisERROR.ERROR_FILE_MANUAL_FIND;
            }
      
            ErrorHandle.eAnalysisERROR sResult = find_four_corners(myBMimg, ref pts, sensitivity);

            //
            // DF00128019 - Special Handling for M96 to compensate for missing chambers
            //              attempts FourCorner detection with a wider oblong instead of square
            //
            if (sResult == ErrorHandle.eAnalysisERROR.ERROR_IMAGE_EVADED_CHIP && IsM96ChipRun())
            {
                // The widened chamber size is undone right after the retry so the chip definition
                // keeps its configured value for later steps.
                m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX += 30;
                sResult = find_four_corners(myBMimg, ref pts, sensitivity);
                m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX -= 30;
            }

            // Any nonzero code, including a second evaded-chip result, collapses into one generic
            // failure.
            if (sResult != 0)
            {
                sResult = ErrorHandle.eAnalysisERROR.ERROR_IMAGE_FINDCHIP;
            }

            return sResult;
        }

        /// <summary>
        ///  Finds the outer four corners of the pelmemex chip.
        ///      if successful points[0-3] will be assigned the top-left, top-right, bottom-left, bottom-right corners respectively
        ///      otherwise ErrorHandle.eAnalysisERROR.ERROR_IMAGE_EVADED_CHIP is returned
        /// </summary>
        private ErrorHandle.eAnalysisERROR find_four_corners(BMImage myBMimg, ref System.Drawing.Point[] pts, int sensitivity)
        {
            // Puts detectable chamber counts into cp for the grid finder, runs it, turns its 2 by
            // 2 corner grid into four points and checks the found row and column counts. The
            // original per-block counts are written back on every return path.
            ChipDefinition.ChamberInfo cp = m_chipRun.chipDefinition.CamberInformation;
            _PixelResolution cameraResolution = myBMimg.PixelResolution;
            // A missing resolution is replaced by the default and stored back on the image, so
            // later users of this image see the same value.
            if (cameraResolution.X == 0.0 || cameraResolution.Y == 0.0)
            {
                cameraResolution.X = 15.15; // these are just defaults ... unless we can match the 
                cameraResolution.Y = 15.15; // camera size in future
                myBMimg.PixelResolution = cameraResolution;
            }

            // Zero or a negative value leaves the grid finder's previous sensitivity in place.
            if (sensitivity > 0)
                myGridFinder.SetSensitivity(sensitivity);

            myGridFinder.SetImage(myBMimg);

            int originalXCount = cp.NumOfChambersPerBlock.X;
            int originalYCount = cp.NumOfChambersPerBlock.Y;

            // When a detectable count is set, the grid finder is told only the detectable
            // chambers; zero keeps the full count.
            if (cp.NumOfXDetectableChambersPerBlock != 0)
                cp.NumOfChambersPerBlock.X = cp.NumOfXDetectableChambersPerBlock;

            if (cp.NumOfYDetectableChambersPerBlock != 0)
                cp.NumOfChambersPerBlock.Y = cp.NumOfYDetectableChambersPerBlock;

            myGridFinder.SetChamberInfo(cp);

            // Some barcode prefixes select a special grid finder chip type; other barcodes leave
            // ChipType unset here.
            if (m_chipRun.Barcode.StartsWith("168") || 
                m_chipRun.Barcode.StartsWith("166"))
            {
                //We set the chip type to type 5 HD200k on the grid finder
                myGridFinder.ChipType = GridFinderManagedLayer.EChipTypes.EGFChipTypeHD200k;
            }
            else if (m_chipRun.Barcode.StartsWith("160"))
            {
                //We set the chip type to type 6 HELENA384 on the grid finder
                myGridFinder.ChipType = GridFinderManagedLayer.EChipTypes.EGFChipTypeHELENA384;
            }

            Trace.Write("Enter Jordan's code.\n");
            myGridFinder.Run();
            Trace.Write("Leaving Jordan's code.\n");

            GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs res = myGridFinder.GetVelnoRiaResults();

            int NumberOfFoundRows = res.NumberOfFoundRows; 
            int NumberOfFoundColumns = res.NumberOfFoundColumns;

            // CornerXPositions and CornerYPositions are indexed [row, column], so [0,0], [0,1],
            // [1,0] and [1,1] become points 0 to 3.
            pts[0].X = res.CornerXPositions[0, 0];
            pts[0].Y = res.CornerYPositions[0, 0];
            pts[1].X = res.CornerXPositions[0, 1];
            pts[1].Y = res.CornerYPositions[0, 1];
            pts[2].X = res.CornerXPositions[1, 0];
            pts[2].Y = res.CornerYPositions[1, 0];
            pts[3].X = res.CornerXPositions[1, 1];
            pts[3].Y = res.CornerYPositions[1, 1];

            // Corners are extended by one chamber in pixels, truncated to int: Y of points 1 and 3
            // and X of points 2 and 3. A size of 85 at resolution 10 adds 8 pixels; for a 90/270
            // degree camera the X size drives the Y shift and the Y size the X shift.
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                pts[1].Y += (int)(cp.ChamberSize.dX / cameraResolution.X);
                pts[3].Y += (int)(cp.ChamberSize.dX / cameraResolution.X);
                pts[2].X += (int)(cp.ChamberSize.dY / cameraResolution.Y);
                pts[3].X += (int)(cp.ChamberSize.dY / cameraResolution.Y);
            }
            else //for the 0 and 180 =of it all stays the same
            {
                pts[1].Y += (int)(cp.ChamberSize.dY / cameraResolution.Y);
                pts[3].Y += (int)(cp.ChamberSize.dY / cameraResolution.Y);
                pts[2].X += (int)(cp.ChamberSize.dX / cameraResolution.X);
                pts[3].X += (int)(cp.ChamberSize.dX / cameraResolution.X);
            }

            ErrorHandle.eAnalysisERROR sResult = 0;
            // Any row or column missing at either end counts as evading the chip.
            if ((res.NumberOfColumnsMissingInBeginningOrEnd != 0) || (res.NumberOfRowsMissingInBeginningOrEnd != 0))
            {
                cp.NumOfChambersPerBlock.X = originalXCount;
                cp.NumOfChambersPerBlock.Y = originalYCount;
                return ErrorHandle.eAnalysisERROR.ERROR_IMAGE_EVADED_CHIP;
            }
            else
            {
                // Finding more rows or columns than the grid holds also fails; with the camera
                // rotated, found columns are checked against the Y count and rows against X.
                if (m_chipRun.IsCameraRotated90or270Degrees())
                {
                    if (NumberOfFoundColumns > cp.NumOfChambersPerBlock.Y ||
                        NumberOfFoundRows > cp.NumOfChambersPerBlock.X)
                    {
                        cp.NumOfChambersPerBlock.X = originalXCount;
                        cp.NumOfChambersPerBlock.Y = originalYCount;
                        return ErrorHandle.eAnalysisERROR.ERROR_IMAGE_EVADED_CHIP;
                    }
                }
                else
                {
                    if (NumberOfFoundColumns > cp.NumOfChambersPerBlock.X ||
                        NumberOfFoundRows > cp.NumOfChambersPerBlock.Y)
                    {
                        cp.NumOfChambersPerBlock.X = originalXCount;
                        cp.NumOfChambersPerBlock.Y = originalYCount;
                        return ErrorHandle.eAnalysisERROR.ERROR_IMAGE_EVADED_CHIP;
                    }
                }
            }

            cp.NumOfChambersPerBlock.X = originalXCount;
            cp.NumOfChambersPerBlock.Y = originalYCount;
            return sResult;
        }    

        /// <summary>
        /// Maps each found well's stderrWell/ave ratio linearly so dZero becomes 0 and dOne becomes
        /// 1, clamped outside that range; wells not found or with ave 0 get 0, and the result code
        /// is always 0. Example: dZero 0.05 and dOne 0.15 give factor 10, so a ratio of 0.1 scores
        /// 0.5.
        /// </summary>
        private ErrorHandle.eAnalysisERROR Uniformity(
            Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBoxData pBoxData, 
            double dOne, 
            double dZero, 
            Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DDouble uniform)
        {
            // When the bounds nearly coincide, dOne is nudged up by a millionth of itself so the
            // factor stays finite.
            if (Math.Abs(dZero - dOne) < 0.000001 * dOne)
                dOne = dZero + 0.000001 * dOne;
            double factor = 1.0 / (dOne - dZero);

            int iJump = 1;
            int ii = 1, jj = 1;
            for (ii = 0; ii < m_iNumXWells; ii += iJump)
            {
                for (jj = 0; jj < m_iNumYWells; jj += iJump)
                {
                    uniform.m_data[ii, jj] = 0;
                    if (pBoxData.m_data[ii, jj].bwellfound && pBoxData.m_data[ii, jj].ave != 0)
                    {
                        double ratio = pBoxData.m_data[ii, jj].stderrWell / pBoxData.m_data[ii, jj].ave;
                        if (ratio < dZero) 
                            uniform.m_data[ii, jj] = 0.0;
                        else if (ratio > dOne)
                            uniform.m_data[ii, jj] = 1.0;
                        else
                            uniform.m_data[ii, jj] = (ratio - dZero) * factor;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// For each interior well, compares its signal above background with the spread of
        /// background among found wells in its 3 by 3 neighbourhood, itself included, and maps that
        /// statistic to 0..1 between dZero and dOne. Border rows and columns are then copied from
        /// their inner neighbours, which needs at least two wells on each axis.
        /// </summary>
        private ErrorHandle.eAnalysisERROR DimWell(
            Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBoxData pBoxData, 
            double dOne, 
            double dZero, 
            ref Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DDouble dimwell)
        {
            if (Math.Abs(dZero - dOne) < 0.000001 * dOne) dOne = dZero + 0.000001 * dOne;
            double factor = 1.0 / (dOne - dZero);
            int ninst = 0;
            // Cleared first so wells with fewer than two found neighbours end at 0.
            for (int ii = 0; ii < m_iNumXWells; ii++)
                for (int jj = 0; jj < m_iNumYWells; jj++) dimwell.m_data[ii, jj] = 0;
            for (int ii = 1; ii < m_iNumXWells - 1; ii++)
            {
                for (int jj = 1; jj < m_iNumYWells - 1; jj++)
                {
                    ninst = 0;
                    double tempsum = 0.0;
                    double ssq = 0.0;


                    for (int i = -1; i < 2; i++)
                    {
                        for (int j = -1; j < 2; j++)
                        {
                            if (pBoxData.m_data[ii + i, jj + j].bwellfound)
                            {
                                tempsum += pBoxData.m_data[ii + i, jj + j].aveBg;
                                ninst++;
                                ssq += pBoxData.m_data[ii + i, jj + j].aveBg * pBoxData.m_data[ii + i, jj + j].aveBg;
                            }
                        }
                    }

                    if (ninst >= 2)
                    {
                        double tempmean = tempsum / ninst;
                        // Sample standard deviation as (sum of squares - sum*mean)/(n - 1).
                        // Example: backgrounds 10, 12, 14 give sum 36, mean 12, squares 440,
                        // variance (440 - 432)/2 = 4 and sd 2; a centre with ave 20 and aveBg 12
                        // then scores (20 - 12)/2 = 4.
                        double sd = Math.Sqrt((ssq - tempsum * tempmean) / (ninst - 1));

                        // The centre well's own ave and aveBg are used even when that well itself
                        // was not found.
                        double tempstat = pBoxData.m_data[ii, jj].ave - pBoxData.m_data[ii, jj].aveBg;
                        tempstat /= sd;
                        if (tempstat > dOne) dimwell.m_data[ii, jj] = 1.0;
                        else if (tempstat < dZero) dimwell.m_data[ii, jj] = 0.0;
                        else dimwell.m_data[ii, jj] = (tempstat - dZero) * factor;
                    }
                }
            }
            // X edges are copied before Y edges, so each corner ends with the value of its
            // diagonal inner well, e.g. [0,0] takes [1,1].
            for (int jj = 0; jj < m_iNumYWells; jj++)
            {
                dimwell.m_data[0, jj] = dimwell.m_data[1, jj];
            }
            for (int jj = 0; jj < m_iNumYWells; jj++)
            {
                dimwell.m_data[m_iNumXWells - 1, jj] = dimwell.m_data[m_iNumXWells - 2, jj];
            }
            for (int ii = 0; ii < m_iNumXWells; ii++)
            {
                dimwell.m_data[ii, 0] = dimwell.m_data[ii, 1];
            }
            for (int ii = 0; ii < m_iNumXWells; ii++)
            {
                dimwell.m_data[ii, m_iNumYWells - 1] = dimwell.m_data[ii, m_iNumYWells - 2];
            }

            return 0;
        }


        /// <summary>
        /// Replaces each interior shot k of every well, for every color except color 0, with the
        /// median of shots k-1, k and k+1, read from the unfiltered values because results are
        /// buffered in temparray. Example: 5, 9, 6 yields 6. The last shot is left unchanged.
        /// </summary>
        private void MedianFilter3(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DDouble ratio)
        {
            double[] temparray = new double[m_iNumShoots];
            for (int ic = 1; ic < m_iNumColors; ic++)
            {
                for (int ii = 0; ii < m_iNumXWells; ii += 1)
                {
                    for (int jj = 0; jj < m_iNumYWells; jj += 1)
                    {
                        for (int k = 1; k < m_iNumShoots - 1; k++)
                        {
                            double a1 = ratio.m_data[k - 1, ic].m_data[ii, jj];
                            double a2 = ratio.m_data[k, ic].m_data[ii, jj];
                            double a3 = ratio.m_data[k + 1, ic].m_data[ii, jj];
                            // Picks a1 if it lies between the other two, else a2 if it does, else
                            // a3; ties go to the earlier value.
                            if ((a1 >= a2 && a1 <= a3) || (a1 >= a3 && a1 <= a2))
                                temparray[k] = a1;
                            else if ((a2 >= a1 && a2 <= a3) || (a2 >= a3 && a2 <= a1))
                                temparray[k] = a2;
                            else
                                temparray[k] = a3;
                        }

                        for (int k = 1; k < m_iNumShoots - 1; k++)
                        {
                            ratio.m_data[k, ic].m_data[ii, jj] = temparray[k];
                        }

                        // The first shot is replaced by the second when its jump to shot 1 is more
                        // than three times the jump from shot 2 to shot 1, using the already
                        // filtered shots 1 and 2.
                        if (m_iNumShoots > 2)
                        {
                            double tempAbs1 = Math.Abs(ratio.m_data[0, ic].m_data[ii, jj] - ratio.m_data[1, ic].m_data[ii, jj]);
                            double tempAbs2 = Math.Abs(ratio.m_data[2, ic].m_data[ii, jj] - ratio.m_data[1, ic].m_data[ii, jj]);
                            if (tempAbs1 > 3 * tempAbs2)
                                ratio.m_data[0, ic].m_data[ii, jj] = ratio.m_data[1, ic].m_data[ii, jj];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same three-shot median, but written in place, so each window sees the already filtered
        /// previous shot. Example: shots 1, 10, 2, 10, 3 become 1, 2, 2, 3, 3, where the buffered
        /// MedianFilter3 gives 1, 2, 10, 3, 3. Color 0 and the first and last shots are untouched.
        /// </summary>
        private void MedianRecursiveFilter3(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DDouble ratio)
        {
            for (int ic = 1; ic < m_iNumColors; ic++)
            {
                for (int ii = 0; ii < m_iNumXWells; ii++)
                {
                    for (int jj = 0; jj < m_iNumYWells; jj++)
                    {
                        for (int k = 1; k < m_iNumShoots - 1; k++)
                        {
                            double a1 = ratio.m_data[k - 1, ic].m_data[ii, jj];
                            double a2 = ratio.m_data[k, ic].m_data[ii, jj];
                            double a3 = ratio.m_data[k + 1, ic].m_data[ii, jj];
                            if ((a1 >= a2 && a1 <= a3) || (a1 >= a3 && a1 <= a2))
                                ratio.m_data[k, ic].m_data[ii, jj] = a1;
                            else if ((a2 >= a1 && a2 <= a3) || (a2 >= a3 && a2 <= a1))
                                ratio.m_data[k, ic].m_data[ii, jj] = a2;
                            else
                                ratio.m_data[k, ic].m_data[ii, jj] = a3;
                        }
                    }
                }
            }
        }

        private int GetReagentIndexFromImageIndex(int imageIndex)
        {

            // Shifts the chip run's index down by one.
            int res = m_chipRun.GetReagentIndexFromImageIndex(imageIndex)-1;
            return res;
        }

        /// <summary>
        /// Writes one line per shot and color: the two indices followed by x,y pairs for every
        /// chamber, with Y chambers in the outer loop and X in the inner, indexing m_data[j, i].
        /// Totals come from the full definition counts, not detectable ones, and an existing file
        /// is overwritten.
        /// </summary>
        private void SaveRippingResultsForDebugging(C2D2DBoxData ddBox, string filename)
        {
            int xch = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X * m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            int ych = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y * m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;

            StreamWriter sw = new StreamWriter(filename, false);
            for (int k = 0; k < m_iNumShoots; k++)
            {
                for (int l = 0; l < m_iNumColors; l++)
                {
                    sw.Write(k); sw.Write(","); sw.Write(l);
                    for (int j = 0; j < ych; j++)
                    {
                        for (int i = 0; i < xch; i++)
                        {
                            int x = ddBox.m_data[k, l].m_data[j, i].wellx;
                            int y = ddBox.m_data[k, l].m_data[j, i].welly;
                            sw.Write(","); sw.Write(x);
                            sw.Write(","); sw.Write(y);
                        }
                    }
                    sw.WriteLine();
                }
            }
            sw.Close();
        }

        /// <summary>
        /// Scans shot 0 of color ic over all wells whose manCall byte has bit 0 set. If none
        /// qualify, dMin stays 1e10 and dMax 0, so dMin ends above dMax.
        /// </summary>
        private void GetRatioMaxMin(
            C2D2DDouble ratioValues, 
            C1D2DByte manCall, 
            int ic, 
            ref double dMin, 
            ref double dMax)
        {
            dMin = 1.0e10;
            dMax = 0.0;
            for (int ix = 0; ix < m_iNumXWells; ix++)
            {
                for (int iy = 0; iy < m_iNumYWells; iy++)
                {
                    if ((manCall.m_data[ic].m_data[ix, iy] & 0x01) == 1)
                    {
                        if (dMin > ratioValues.m_data[0, ic].m_data[ix, iy])
                        {
                            dMin = ratioValues.m_data[0, ic].m_data[ix, iy];
                        }

                        if (dMax < ratioValues.m_data[0, ic].m_data[ix, iy])
                        {
                            dMax = ratioValues.m_data[0, ic].m_data[ix, iy];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a 100-bin histogram through GetHistogram and cuts at a gap between populations
        /// when GetGap finds one, converting the gap's bin position with dGapPos * dStdev + dMin.
        /// Without a gap it moves five mean deviations away from the mean. Returns 1.0 when
        /// GetHistogram fails.
        /// </summary>
        private double CalculateRatioThreshold(
            C2D2DDouble ratioValues, 
            C1D2DByte manCall, 
            int ic,
            int x0, int y0, int x1, int y1, // analysis region in at wells.  Not I/O ranges
            double dMin, double dMax,
            bool bGlobalAnalysis)
        {
            double dThreshold = 1.0;
            int nHistSize = 100;
            int[] nHist = new int[nHistSize];
            int nTotalCount = 0;
            double dMeanCount = 0;
            double dMeanDeviation = 0;
            double dStdev = 0;
            if (GetHistogram(ratioValues, manCall, ic, x0, y0, x1, y1, nHistSize, dMin, dMax, 
                    ref dMeanCount, ref dMeanDeviation, ref nHist, ref dStdev, ref nTotalCount))
            {
                double dGapPos = 0;
                // The gap search slides a window 10 bins wide.
                if (GetGap(nHist, nHistSize, nTotalCount, 10, ref dGapPos))
                    dThreshold = dGapPos * dStdev + dMin;
                else
                    if (bGlobalAnalysis)
                        dThreshold = Math.Min(dMeanCount + 5 * dMeanDeviation, dMax);
                    else
                    {
                        // For a local region, a mean below the range midpoint is pushed upward,
                        // otherwise downward with a floor of 0. Example: dMin 0, dMax 10, mean 7
                        // and deviation 0.5 give 4.5; a global analysis would give min(9.5, 10) =
                        // 9.5.
                        double mid = (dMax + dMin) / 2.0;
                        if (dMeanCount < mid)
                            dThreshold = Math.Min(dMeanCount + 5 * dMeanDeviation, dMax);
                        else
                            dThreshold = Math.Max(0, dMeanCount - 5 * dMeanDeviation);           
                    }
            }

            return dThreshold;
        }

        /// <summary>
        /// Looks for a sparse window of nGapSize bins beside the histogram's densest window.
        /// Returns false with dGapPos -1 when no window has more cells beyond it than inside it;
        /// otherwise dGapPos is the chosen window's start plus half its width, e.g. a window
        /// starting at bin 30 with width 10 gives 35.
        /// </summary>
        private bool GetGap(int[] nHist, int nHistSize, int nTotalCount, int nGapSize, ref double dGapPos)
        {
            bool bRtn = false;
            dGapPos = -1.0;
                int ii;
                int jj;
                // Number of window positions: 100 bins with width 10 give 91 sliding sums.
                int nMaxGapSize = nHistSize - nGapSize + 1;
                double[] dGapCount = new double[nMaxGapSize];
                for (ii = 0; ii < nMaxGapSize; ii++)
                {
                    dGapCount[ii] = 0.0;
                    for (jj = 0; jj < nGapSize; jj++)
                    {
                        dGapCount[ii] += nHist[ii + jj];
                    }
                }

                double dMaxGapCount = 0.0;
                int iMaxGapIndex = -1;
                // The first window with the largest count wins ties; iMaxGapIndex is its centre,
                // start + nGapSize/2.
                for (ii = 0; ii < nMaxGapSize; ii++)
                {
                    if (dGapCount[ii] > dMaxGapCount)
                    {
                        dMaxGapCount = dGapCount[ii];
                        iMaxGapIndex = ii + nGapSize / 2;
                    }
                }

                double dCount;
                double dRightCount;
                double dRightGap = -1.0;
                int iRightGapIndex = -1;
                // Right side: each window is scored by cells after it minus cells in it; the best
                // positive score is kept, and the search stops at the first empty window that also
                // improves the best.
                for (ii = iMaxGapIndex; ii < nMaxGapSize; ii++)
                {
                    dCount = dGapCount[ii];
                    dRightCount = 0.0;
                    for (jj = ii + nGapSize; jj < nHistSize; jj++)
                    {
                        dRightCount += nHist[jj];
                    }
                    double dTemp = dRightCount - dCount;
                    if (dTemp > 0 && dTemp > dRightGap)
                    {
                        dRightGap = dTemp;
                        iRightGapIndex = ii;
                        if (dCount == 0)
                        {
                            break;
                        }
                    }
                }

                double dLeftCount;
                double dLeftGap = -1.0;
                int iLeftGapIndex = -1;
                // Left side: windows from 1 up to nGapSize bins before the peak centre, scored by
                // cells before the window minus cells inside it.
                for (ii = 1; ii <= (iMaxGapIndex - nGapSize); ii++)
                {
                    dCount = dGapCount[ii];
                    dLeftCount = 0;
                    for (jj = 0; jj < ii; jj++)
                    {
                        dLeftCount += nHist[jj];
                    }
                    double dTemp = dLeftCount - dCount;
                    if (dTemp > 0 && dTemp > dLeftGap)
                    {
                        dLeftGap = dTemp;
                        iLeftGapIndex = ii;
                        if (dCount == 0)
                        {
                            break;
                        }
                    }
                }

                // If only one side has a candidate it is used; if both do, the larger score wins
                // and equal scores go to the right side.
                if (iRightGapIndex >= 0 && iLeftGapIndex < 0)
                {
                    bRtn = true;
                    dGapPos = iRightGapIndex + nGapSize / 2.0;
                }
                else if (iLeftGapIndex >= 0 && iRightGapIndex < 0)
                {
                    bRtn = true;
                    dGapPos = iLeftGapIndex + nGapSize / 2.0;
                }
                else if (iLeftGapIndex >= 0 && iRightGapIndex >= 0)
                {
                    bRtn = true;
                    if (dLeftGap > dRightGap)
                    {
                        dGapPos = iLeftGapIndex + nGapSize / 2.0;
                    }
                    else
                    {
                        dGapPos = iRightGapIndex + nGapSize / 2.0;
                    }
                }
            return bRtn;
        }
    }
}
