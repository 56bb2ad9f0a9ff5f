/*
 * Places and measures the wells of every dye after the first in immuno chip images, reusing the
 * well grid already found for dye 0 in the output box data. A first pass over the reference images
 * matches the trimmed reporter mask around each dye-0 well and shifts each later dye's whole grid
 * by the average offset. A second pass over the first target image set measures reporter,
 * background and reference-mask intensities at those positions. It then refines wells not classed
 * as dim with a weighted local-maximum search and remeasures them while ignoring speckle pixels.
 * Progress is reported per well through UpdateImmunoSecondaryRippipngProgress, which wraps any
 * failure of the progress handler in PelmemexProgressReportException.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Drawing;
using System.Drawing.Drawing2D;
using ModuleManagement.Exceptions;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;
using ModuleManagement;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /// <summary>
        /// output[0] must hold a C2D2DTwoDyeBoxData whose dye-0 entries are already filled, and
        /// pars[0] and pars[1] must be boxed ints giving the half-width of the refinement search;
        /// input is not read. With one colour or fewer nothing is changed and NoError is returned.
        /// An unreadable image returns ErrorReadImage at once, and whatever shoots and colours were
        /// already processed stay written.
        /// </summary>
        public eAnalysisERROR SecondaryRippingM1Immuno(System.Collections.ArrayList input, System.Collections.ArrayList pars, ref System.Collections.ArrayList output)
        {
            C2D2DTwoDyeBoxData ripping = (C2D2DTwoDyeBoxData)output[0];
            System.Drawing.Point iLocalSearch = new System.Drawing.Point();
            iLocalSearch.X = (int)pars[0];
            iLocalSearch.Y = (int)pars[1];

            // -1 means unset; the default 4 becomes a refinement half-window of 7 once 3 is added
            // in the second pass.
            if (iLocalSearch.X == -1)
            {
                iLocalSearch.X = 4;
            }
            if (iLocalSearch.Y == -1)
            {
                iLocalSearch.Y = 4;
            }
            // Grid dimensions passed to each newly allocated per-colour block.
            ArrayList shapeOfRegion = new ArrayList();
            shapeOfRegion.Add(this.m_iNumXWells);
            shapeOfRegion.Add(this.m_iNumYWells);

            if (m_iNumColors > 1) //Ripping the other dyes
            {
                // The masks and the search range are all scaled by 4.0 on both axes.
                _PixelResolution pixelResolution = new _PixelResolution();
                pixelResolution.X = 4.0;
                pixelResolution.Y = 4.0;
                ChamberInfoAD referenceScan = this.m_chipRun.chipDefinition.CamberInformation as ChamberInfoAD;
                // Three masks come from the same chamber description: the reporter mask measures
                // the well signal, the background mask its surroundings, and the reference mask's
                // result is stored as aveSecondDye.
                byte[,] primaryMask = CreateMaskFromChamberInfoAD(referenceScan, pixelResolution, "ReferenceCalc");
                byte[,] secondaryMask = CreateMaskFromChamberInfoAD(referenceScan, pixelResolution, "ReporterCalc");
                byte[,] speckleMask = CreateMaskFromChamberInfoAD(referenceScan, pixelResolution, "BackgroundCalc");

                System.Drawing.Point tl = System.Drawing.Point.Empty;
                // TrimMask returns a cropped mask and sets tl. Well positions are kept relative to
                // the untrimmed mask, so tl is added before matching with the trimmed mask and
                // subtracted afterwards.
                byte[,] secondaryMask2 = TrimMask(secondaryMask, ref tl);
                PointF searchArea = referenceScan.AnalysisDescription.ReporterRegions[0].SearchingRange;

                // The search range is converted to pixels with rounding: a range of 10 gives
                // (int)(2.5 + 0.5) = 3.
                System.Drawing.Point localsearch = new System.Drawing.Point((int)((searchArea.X / pixelResolution.X) + 0.5), (int)((searchArea.Y / pixelResolution.Y) + 0.5));
                // With the camera turned by 90 or 270 degrees the image axes are swapped, so the
                // range is swapped as well.
                if (m_chipRun.IsCameraRotated90or270Degrees())
                {
                    int itemp = localsearch.X;
                    localsearch.X = localsearch.Y;
                    localsearch.Y = itemp;
                }
                System.Drawing.Point wellSize = new Point((int)((referenceScan.ChamberSize.dX / pixelResolution.X) + 0.5), (int)((referenceScan.ChamberSize.dY / pixelResolution.Y) + 0.5));

                if (m_chipRun.IsCameraRotated90or270Degrees())
                {
                    int itemp = wellSize.X;
                    wellSize.X = wellSize.Y;
                    wellSize.Y = itemp;
                }
                // First pass: one reference image per shoot sets the position of each later dye.
                for (int iShoot = 0; iShoot < this.m_iNumShoots; iShoot++)
                {
                    string strCurrentImage = (string)m_chiprunWrapper.m_strReferences[iShoot];
                    BMImage cb = m_chipRun.FindBMImageFromFileName(strCurrentImage);
                    // A missing image record or a failed load aborts the whole method.
                    if (cb == null || !cb.LoadFromFile(m_chiprunWrapper.m_strDataFolder + strCurrentImage))
                    {
                        return eAnalysisERROR.ErrorReadImage; //Open the image failed
                    }

                    ushort[] pixelData = (ushort[])cb.PixelData;

                    for (int iColor = 1; iColor < m_iNumColors; iColor++)//the first dye has been ripped already. Starting from 2nd dye
                    {
                        // Blocks are allocated only when absent, so an output that already holds
                        // them is reused.
                        if (null == ripping.m_data[iShoot, iColor]) //Allocate memory
                        {
                            ripping.m_data[iShoot, iColor] = new C2DTwoDyeBoxData(shapeOfRegion);
                            ripping.m_data[iShoot, iColor].Init();
                        }

                        int cQuality = 0;
                        int totalXError = 0, totalYError = 0;
                        for (int ix = 0; ix < this.m_iNumXWells; ix++)
                        {
                            for (int iy = 0; iy < this.m_iNumYWells; iy++)
                            {
                                //borrow the corresponding value from the primary dye
                                if (null != ripping.m_data[iShoot, 0].m_data[ix, iy])
                                {
                                    // Every dye-0 well gets a fresh entry here. Wells with no
                                    // dye-0 entry are not written in this pass or in any later
                                    // one.
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy] = new CTwoDyeBoxData();

                                    System.Drawing.Point ptLastWell = new System.Drawing.Point();//Ripping the well at the same location as the primary dye did
                                    ptLastWell.X = tl.X + ripping.m_data[iShoot, 0].m_data[ix, iy].wellx;
                                    ptLastWell.Y = tl.Y + ripping.m_data[iShoot, 0].m_data[ix, iy].welly;

                                    // Match the trimmed reporter mask near the dye-0 position,
                                    // within localsearch pixels; the result is in the same
                                    // tl-shifted frame as ptLastWell.
                                    System.Drawing.Point ptLastWell2 = CorrelateMask(cb, secondaryMask2, ptLastWell, localsearch, true);

                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx = (ushort)(ptLastWell2.X - tl.X);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].welly = (ushort)(ptLastWell2.Y - tl.Y);

                                    // The ushort operands are promoted to int, so offsets to the
                                    // left or upward give negative contributions.
                                    totalXError += ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx - ripping.m_data[iShoot, 0].m_data[ix, iy].wellx;
                                    totalYError += ripping.m_data[iShoot, iColor].m_data[ix, iy].welly - ripping.m_data[iShoot, 0].m_data[ix, iy].welly;

                                    cQuality++;
                                }
                            }
                        }

                        // Only the mean shift is kept. For example, dye-0 x values of 100 and 200
                        // matched at 102 and 203 give 5 / 2 = 2, so both wells become 102 and 202.
                        // Integer division truncates toward zero. Each shoot needs at least one
                        // dye-0 well, because a cQuality of zero throws DivideByZeroException.
                        int dxAverage = totalXError / cQuality;
                        int dyAverage = totalYError / cQuality;
                        // Each individual match is overwritten with the dye-0 position plus the
                        // shared shift, so the later dye keeps the exact shape of the dye-0 grid.
                        for (int ix = 0; ix < this.m_iNumXWells; ix++)
                        {
                            for (int iy = 0; iy < this.m_iNumYWells; iy++)
                            {
                                if (null != ripping.m_data[iShoot, 0].m_data[ix, iy])
                                {
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx = (ushort)(ripping.m_data[iShoot, 0].m_data[ix, iy].wellx + dxAverage);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].welly = (ushort)(ripping.m_data[iShoot, 0].m_data[ix, iy].welly + dyAverage);
                                }
                            }
                        }
                    }
                    // Drop this image's pixel array before the next shoot is loaded.
                    cb.PixelData = null;
                }

                // The progress count runs across all shoots, colours and wells of the second pass.
                int nCounter = 0;
                for (int iShoot = 0; iShoot < this.m_iNumShoots; iShoot++)
                {
                    // The second pass measures on the first target image set, not on the reference
                    // images.
                    string strCurrentImage = (string)m_chiprunWrapper.m_strTargets[0][iShoot];
                    BMImage cb = m_chipRun.FindBMImageFromFileName(strCurrentImage);
                    if (cb == null || !cb.LoadFromFile(m_chiprunWrapper.m_strDataFolder + strCurrentImage))
                    {
                        return eAnalysisERROR.ErrorReadImage; //Open the image failed
                    }

                    // The speckle map is indexed [row, column]. It is fresh for each shoot but
                    // shared by all colours and wells of that shoot, so speckles marked for one
                    // well stay marked for later ones.
                    bool[,] bSpecklesInWell = new bool[cb.size.Height, cb.size.Width];
                    ArrayList curDimWells = new ArrayList();
                    ushort[] pixelData = (ushort[])cb.PixelData;

                    for (int iColor = 1; iColor < m_iNumColors; iColor++)
                    {
                        //extract the intensifty
                        for (int ix = 0; ix < this.m_iNumXWells; ix++)
                        {
                            for (int iy = 0; iy < this.m_iNumYWells; iy++)
                            {
                                if (null != ripping.m_data[iShoot, 0].m_data[ix, iy])
                                {
                                    double stderror = -1;
                                    // Initial measurement at the shifted-grid position for every
                                    // well; refined wells are measured again below, and dim wells
                                    // keep these values.
                                    ushort nret = ExtractIntensityUsingMask(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, secondaryMask, ref stderror);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].ave = (ushort)(nret);
                                    // Standard errors are rounded to the nearest whole number by
                                    // adding 0.5 before the ushort cast.
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrWell = (ushort)(stderror + 0.5);

                                    nret = ExtractIntensityUsingMask(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, speckleMask, ref stderror);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].aveBg = (ushort)(nret);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrBg = (ushort)(stderror + 0.5);

                                    nret = ExtractIntensityUsingMask(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, primaryMask, ref stderror);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].aveSecondDye = (ushort)(nret);
                                    ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrWellSecondDye = (ushort)(stderror + 0.5);
                                }
                            }
                        }

                        //search again for the dim wells
                        localsearch.X = iLocalSearch.X + 3;
                        // The refinement uses the caller's half-window plus 3, replacing the range
                        // from the first pass. With the default 4 it scans offsets -7 to 7 on each
                        // axis, 225 positions in all.
                        localsearch.Y = iLocalSearch.Y + 3;
                        for (int ix = 0; ix < this.m_iNumXWells; ix++)
                        {
                            for (int iy = 0; iy < this.m_iNumYWells; iy++)
                            {
                                if (null != ripping.m_data[iShoot, 0].m_data[ix, iy])
                                {
                                    // A well classed as dim at its grid position keeps that
                                    // position and the values just measured.
                                    bool bret = CheckForImmunoDimWell(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, speckleMask, secondaryMask, bSpecklesInWell);
                                    if (bret)
                                    {//It is able to find the speckles in the secondary dye 
                                        System.Drawing.Point bpt = new System.Drawing.Point();
                                        bpt.X = (int)ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx;
                                        bpt.Y = (int)ripping.m_data[iShoot, iColor].m_data[ix, iy].welly;
                                        curDimWells.Add(bpt);

                                        UpdateImmunoSecondaryRippipngProgress(nCounter);
                                        nCounter++;
                                        continue;
                                    }

                                    //Go to the local seeing the local maximum
                                    double maxJ = 0;
                                    int dx = 0, dy = 0;
                                    bool bbreak = false;
                                    int niter = 0, oldX = -1, oldY = -1;
                                    // Local-maximum search around the grid position. The window
                                    // stays centred on the unchanged wellx and welly, so dx and dy
                                    // are offsets from it. The loop stops after two iterations or
                                    // when the best offset equals the previous iteration's.
                                    while (!bbreak && niter < 2)
                                    {
                                        niter++;
                                        for (int dx1 = -localsearch.X; dx1 <= localsearch.X; dx1++)
                                        {
                                            for (int dy1 = -localsearch.Y; dy1 <= localsearch.Y; dy1++)
                                            {
                                                double dj = 0;
                                                // The border row and column of the trimmed mask are
                                                // left out of the score.
                                                for (int j = 1; j < secondaryMask2.GetLength(0) - 1; j++)
                                                {
                                                    int ypos = j + dy1 + ripping.m_data[iShoot, iColor].m_data[ix, iy].welly + tl.Y;
                                                    int xpos = dx1 + ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx + tl.X;

                                                    for (int i = 1; i < secondaryMask2.GetLength(1) - 1; i++)
                                                    {
                                                        int xpos2 = i + xpos;
                                                        int offset = xpos2;
                                                        // Mask entries of 255 are skipped, and every other
                                                        // entry weights its pixel by its value. No bounds
                                                        // check is made, so the mask plus the search window
                                                        // must stay inside the image.
                                                        if (secondaryMask2[j, i] != 255)
                                                        {
                                                            double iv = secondaryMask2[j, i] * pixelData[(ypos * cb.size.Width) + offset];
                                                            dj += iv;
                                                        }
                                                    }
                                                }
                                                // The comparison is strictly greater, so on ties the
                                                // first offset in scan order wins (dx1 outer, from
                                                // the negative end). If every score is 0, the offset
                                                // stays (0, 0). maxJ is not reset between
                                                // iterations.
                                                if (dj > maxJ)
                                                {
                                                    maxJ = dj;
                                                    dx = dx1;
                                                    dy = dy1;
                                                }
                                            }
                                        }
                                        if (oldX == dx && oldY == dy)
                                        {
                                            break;
                                        }
                                        oldX = dx;
                                        oldY = dy;

                                        // Mark speckle pixels in the shared map around the best
                                        // position found so far.
                                        FindSpecklesInWell(cb, (ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx + dx), (ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].welly + dy), secondaryMask, ref bSpecklesInWell);
                                    }

                                    // Re-test at the refined position using the updated speckle
                                    // map. A dim well is recorded at the refined point, but its
                                    // stored position and values are left as they were.
                                    bret = CheckForImmunoDimWell(cb, (ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx + dx), (ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].welly + dy), speckleMask, secondaryMask, bSpecklesInWell);
                                    if (bret)
                                    {
                                        System.Drawing.Point bpt = new System.Drawing.Point();
                                        bpt.X = (int)(ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx + dx);
                                        bpt.Y = (int)(ushort)(ripping.m_data[iShoot, iColor].m_data[ix, iy].welly + dy);
                                        curDimWells.Add(bpt);

                                        UpdateImmunoSecondaryRippipngProgress(nCounter);
                                        nCounter++;
                                        continue;
                                    }

                                    {
                                        double stderror = -1;
                                        double fraction = 0;
                                        // A negative offset works through ushort wrap-around:
                                        // wellx 100 with dx -2 gives 100 + 65534 = 65634, which
                                        // truncates to 98.
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx += (ushort)dx;
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].welly += (ushort)dy;

                                        //Extract whole signal
                                        ushort nret = ExtractIntensityUsingMaskIgnoringSpeckles(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, secondaryMask, bSpecklesInWell, ref stderror, ref fraction);
                                        // The reporter value is remeasured without the pixels
                                        // marked in the speckle map, and the fraction set by that
                                        // call is stored as percentSpeckleInPrimaryWell.
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].ave = (ushort)(nret);
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrWell = (ushort)(stderror + 0.5);
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].percentSpeckleInPrimaryWell = fraction;

                                        //Background
                                        nret = ExtractIntensityUsingMask(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, speckleMask, ref stderror);
                                        // Background and reference-mask values are remeasured at
                                        // the refined position with the plain masks.
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].aveBg = (ushort)(nret);
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrBg = (ushort)(stderror + 0.5);

                                        //Primary signal
                                        nret = ExtractIntensityUsingMask(cb, ripping.m_data[iShoot, iColor].m_data[ix, iy].wellx, ripping.m_data[iShoot, iColor].m_data[ix, iy].welly, primaryMask, ref stderror);
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].aveSecondDye = (ushort)(nret);
                                        ripping.m_data[iShoot, iColor].m_data[ix, iy].stderrWellSecondDye = (ushort)(stderror + 0.5);

                                        UpdateImmunoSecondaryRippipngProgress(nCounter);
                                        nCounter++;
                                        continue;
                                    }
                                }
                            }
                        }
                        // Report again after each colour, without advancing the count.
                        UpdateImmunoSecondaryRippipngProgress(nCounter);
                    }
                    // Release this target image's pixel array before the next shoot.
                    cb.PixelData = null;
                }
            }
            return eAnalysisERROR.NoError;
        }

        /// <summary>
        /// Sends nCounter as a percentage to m_backendReportProgress when a handler is attached.
        /// The total counts one step per well per shoot, but the caller also counts per colour, so
        /// the value is capped at 100. For example, 2 shoots of 10 by 10 wells give a total of 200,
        /// and a count of 50 reports 25.
        /// </summary>
        void UpdateImmunoSecondaryRippipngProgress(int nCounter)
        {
            if (null != m_backendReportProgress)
            {
                int ntotal = m_iNumShoots * m_iNumXWells * m_iNumYWells;
                try
                {
                    int procent = (int)(((double)nCounter / (double)ntotal) * 100);
                    if (procent > 100) { procent = 100; }
                 
                    m_backendReportProgress(this, new VelnoRiaProgressEventArgs(procent, strSecondaryMessages));
                }
                catch (Exception)
                {
                    // Any exception from the handler is replaced by this one, and the original
                    // exception is not attached.
                    throw new PelmemexProgressReportException("Progress failed at secondary ripping");
                }
            }

        }
    }
}
