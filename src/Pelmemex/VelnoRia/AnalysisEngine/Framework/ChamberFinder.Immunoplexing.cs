/*
 * Turns a z-stack of two-channel per-well measurements into one value per well and channel, plus
 * helpers that work on a single image and well mask. ImmunoWarpingCorrection first loads each
 * shot's image only to read its stage Z, then fits a quadratic of channel 1 well average against Z
 * to find each well's peak height. SmoothWarpSurface replaces those heights with a quadratic
 * surface fitted over the well grid. ConstrainedQuadraticCurveFitting then evaluates fits of
 * background, well and second-dye values at that smoothed height. The speckle, dim-well,
 * masked-extraction and line-rasterizing helpers are not called from ImmunoWarpingCorrection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.XPath;
using System.Xml.Serialization;

using DotNetMatrix;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        #region ACE / Immunoplexing functions
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        //uses a set of 2D images acquired for Immunofingering to register the chamber layout
        /// </summary>
        //////////////////////////////////////////////////////////////////////
        public eAnalysisERROR ImmunoWarpingCorrection(ArrayList input, ArrayList pars, ref ArrayList output) 
        {
            // INPUT
            C2D2DTwoDyeBoxData chamberData = (C2D2DTwoDyeBoxData)input[0];
            
            // OUTPUT
            C1D2DInt bkgd = (C1D2DInt)output[0];
            // The output list must already hold seven containers in this order, each with at least
            // two chip slots; a container of another type makes the cast throw
            // InvalidCastException.
            C1D2DInt bkgdNoAdjust = (C1D2DInt)output[1];
            C1D2DInt well = (C1D2DInt)output[2];
            C1D2DInt bkgdStdev = (C1D2DInt)output[3];
            C1D2DInt bkgdSecondDye = (C1D2DInt)output[4];
            C1D2DInt bkgdNoAdjustSecondDye = (C1D2DInt)output[5];
            C1D2DDouble secondDyeSpecklePercent = (C1D2DDouble)output[6];
            
            // The grid dimensions, X count then Y count, are passed to every per-chip grid
            // constructor below, so each output grid matches the well grid that all later loops
            // index as [x, y].
            ArrayList tempArryList = new ArrayList();
            tempArryList.Add(m_iNumXWells);
            tempArryList.Add(m_iNumYWells);

            int chipIndex = 0;
            // Slots 0 and 1 of every output are rebuilt and initialised on each call. Entries that
            // the fitting pass never writes, such as the single-shot-only fields when there are
            // several shots, keep whatever Init leaves in them.
            for (chipIndex = 0; chipIndex < 2; chipIndex++)
            {
                bkgd.m_data[chipIndex] = new C2DInt(tempArryList);
                bkgd.m_data[chipIndex].Init();
                bkgdNoAdjust.m_data[chipIndex] = new C2DInt(tempArryList);
                bkgdNoAdjust.m_data[chipIndex].Init();
                well.m_data[chipIndex] = new C2DInt(tempArryList);
                well.m_data[chipIndex].Init();
                bkgdStdev.m_data[chipIndex] = new C2DInt(tempArryList);
                bkgdStdev.m_data[chipIndex].Init();
                bkgdSecondDye.m_data[chipIndex] = new C2DInt(tempArryList);
                bkgdSecondDye.m_data[chipIndex].Init();
                bkgdNoAdjustSecondDye.m_data[chipIndex] = new C2DInt(tempArryList);
                bkgdNoAdjustSecondDye.m_data[chipIndex].Init();
                secondDyeSpecklePercent.m_data[chipIndex] = new C2DDouble(tempArryList);
                secondDyeSpecklePercent.m_data[chipIndex].Init();
            }

            // get z-stack heights
            double[] zHeights = new double[m_iNumShoots];
            int zInd;
            for (zInd = 0; zInd < m_iNumShoots; zInd++)
            {
                /////////////////////////////////////////////////////////////
                // STEP 0/1: read the z height of each image
                // get image for this particular data
                string fileName = (string)m_chiprunWrapper.m_strTargets[0][zInd];
                // The image for shot zInd comes from the first target list, which must therefore
                // hold at least m_iNumShoots file names in z-stack order.
                BMImage bmImg = m_chipRun.FindBMImageFromFileName(fileName);
                // A missing or unreadable image stops the whole call at once with
                // ERROR_CHIP_IMAGE. By then the output grids are already reset, but none of them
                // is filled.
                if (bmImg == null || bmImg.LoadFromFile(m_chiprunWrapper.m_strDataFolder + fileName) == false)
                {
                    return eAnalysisERROR.ERROR_CHIP_IMAGE;
                }

                // Only the stage Z position of the image is used from here on. The heights keep
                // the shot order, so zHeights[i] pairs with chamberData.m_data[i, *].
                zHeights[zInd] = bmImg.Position.Z;

                // release pixel data
                bmImg.PixelData = null;
            }

            /////////////////////////////////////////////////////////////
            // STEP 3: do surface fitting for each step defined for each well
            double[,] maxHeightArr = new double[m_iNumXWells, m_iNumYWells];

            // calculate, for each well, the z-height that provides the maximum primary dye intensity
            int yInd; int xInd; double[] intensityArrBg;
            // The peak-height search fits the well averages of chamber-data channel index 1 from
            // every shot. chamberData.m_data is indexed [shot, channel] and then [x, y] per well.
            for (xInd = 0; xInd < m_iNumXWells; xInd++)
            {
                for (yInd = 0; yInd < m_iNumYWells; yInd++)
                {
                    // find plane that best fits intensities as function of z height
                    intensityArrBg = new double[m_iNumShoots];
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        intensityArrBg[zInd] = chamberData.m_data[zInd, 1].m_data[xInd, yInd].ave;
                    }

                    // Example: shots at z 0, 1, 2 with intensities 10, 14, 12 fit 10 + 7z - 3z²,
                    // whose vertex is near z 1.1667. The sampled search returns a height within
                    // 0.0002 of that value.
                    maxHeightArr[xInd, yInd] = QuadraticCurveFitting(intensityArrBg, zHeights);
                }
            }

            // Smoothing couples the wells: each well's own peak height is replaced by the value of
            // a single quadratic surface fitted to all wells. One badly fitted well therefore
            // cannot set its own height alone.
            double[,] smoothWarpedZHeightArr = SmoothWarpSurface(maxHeightArr);

            /////////////////////////////////////////////////////////////
            // STEP 4: correct background and well intensities to reflect 
            //         highest immuno intensity
            for (int xInd2 = 0; xInd2 < m_iNumXWells; xInd2++)
            {
                for (int yInd2 = 0; yInd2 < m_iNumYWells; yInd2++)
                {
                    // One buffer serves every fit for this well. Each fill loop writes all
                    // m_iNumShoots entries before the following fit reads the buffer.
                    double[] intensityArr = new double[m_iNumShoots];

                    // for non-immuno pixels, simply use the background intensities from the maximum intensitye background image
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        // Channel 0 background averages are fitted here and evaluated at the
                        // smoothed height of this well.
                        intensityArr[zInd] = chamberData.m_data[zInd, 0].m_data[xInd2, yInd2].aveBg;
                    }
                    // Example: with the same points as above and a smoothed height of 1.1667, the
                    // fit gives about 14.08. This is stored as 14 after rounding.
                    bkgdNoAdjust.m_data[0].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                                   smoothWarpedZHeightArr[xInd2, yInd2]);
                    // secondary dye
                    if (m_iNumShoots >= 1)
                    {
                        // The loop reads the channel 1 background of every shot in the z-stack.
                        for (zInd = 0; zInd < m_iNumShoots; zInd++)
                        {
                            // Channel 1 background feeds slot 1 of the unadjusted background grid,
                            // in the same way as channel 0 fed slot 0.
                            intensityArr[zInd] = chamberData.m_data[zInd, 1].m_data[xInd2, yInd2].aveBg;
                        }
                        bkgdNoAdjust.m_data[1].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                                       smoothWarpedZHeightArr[xInd2, yInd2]);
                    }

                    // make stdev background and well and intensity value
                    if (m_iNumShoots == 1)
                    {
                        // Standard errors are copied only when the stack has exactly one shot;
                        // with more shots the stdev grid keeps its initial values.
                        bkgdStdev.m_data[0].m_data[xInd2, yInd2] = chamberData.m_data[0, 0].m_data[xInd2, yInd2].stderrBg;
                        bkgdStdev.m_data[1].m_data[xInd2, yInd2] = chamberData.m_data[0, 1].m_data[xInd2, yInd2].stderrBg;
                    }
                    // primary dye
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        // The bkgd grids receive the fitted well averages ('ave') of each channel,
                        // while the well grids receive stderrWell values, and only in the
                        // single-shot case.
                        intensityArr[zInd] = chamberData.m_data[zInd, 0].m_data[xInd2, yInd2].ave;
                    }
                    bkgd.m_data[0].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                            smoothWarpedZHeightArr[xInd2, yInd2]);

                    if (m_iNumShoots == 1)
                    {
                        // Slot 0 takes the value from channel 0 and, further down, slot 1 takes it
                        // from channel 1.
                        well.m_data[0].m_data[xInd2, yInd2] = chamberData.m_data[0, 0].m_data[xInd2, yInd2].stderrWell;
                    }
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        intensityArr[zInd] = chamberData.m_data[zInd, 1].m_data[xInd2, yInd2].ave;
                    }
                    bkgd.m_data[1].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                            smoothWarpedZHeightArr[xInd2, yInd2]);
                    if (m_iNumShoots == 1)
                    {
                        well.m_data[1].m_data[xInd2, yInd2] = chamberData.m_data[0, 1].m_data[xInd2, yInd2].stderrWell;
                    }

                    // get intensity and stdev for secondary dye
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        // Second-dye averages of channel 1 fill slot 1, and those of channel 0
                        // fill slot 0 below.
                        intensityArr[zInd] = chamberData.m_data[zInd, 1].m_data[xInd2, yInd2].aveSecondDye;
                    }
                    bkgdSecondDye.m_data[1].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                                     smoothWarpedZHeightArr[xInd2, yInd2]);
                    if (m_iNumShoots == 1)
                    {
                        // In the single-shot case the second-dye standard errors are stored
                        // crosswise: channel 1 goes to slot 0 and channel 0 goes to slot 1.
                        bkgdNoAdjustSecondDye.m_data[0].m_data[xInd2, yInd2] = chamberData.m_data[0, 1].m_data[xInd2, yInd2].stderrWellSecondDye;
                    }

                    // get intensity and stdev for primary dye
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        intensityArr[zInd] = chamberData.m_data[zInd, 0].m_data[xInd2, yInd2].aveSecondDye;
                    }
                    bkgdSecondDye.m_data[0].m_data[xInd2, yInd2] = ConstrainedQuadraticCurveFitting(intensityArr, zHeights,
                                                                                                     smoothWarpedZHeightArr[xInd2, yInd2]);
                    if (m_iNumShoots == 1)
                    {
                        bkgdNoAdjustSecondDye.m_data[1].m_data[xInd2, yInd2] = chamberData.m_data[0, 0].m_data[xInd2, yInd2].stderrWellSecondDye;
                    }

                    // average speckle percentage over all z heights
                    double percentSpeckle = 0;
                    for (zInd = 0; zInd < m_iNumShoots; zInd++)
                    {
                        // Only the channel 1 speckle percentage is summed, so only slot 1 of
                        // secondDyeSpecklePercent is written.
                        percentSpeckle += chamberData.m_data[zInd, 1].m_data[xInd2, yInd2].percentSpeckleInPrimaryWell;
                    }

                    // Plain mean over the shots. Example: 10, 20 and 30 percent over three shots
                    // store 20.
                    secondDyeSpecklePercent.m_data[1].m_data[xInd2, yInd2] = percentSpeckle / m_iNumShoots;
                }
            }

            // done!
            return eAnalysisERROR.ERROR_OK;
        }

        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// fits intensities for increasing z heights to quadratic curves (in case z height is not part of 3-D/quadratic curve,
        /// use measured samples to fit a curve)
        /// determines z height that provides optimum (max) intensity
        /// </summary>
        //////////////////////////////////////////////////////////////////////
        private double QuadraticCurveFitting(double[] intensityArr, double[] zHeights)
        {
            // With a single shot there is nothing to fit, so that shot's height is the peak.
            if (zHeights.Length == 1)
            {
                return zHeights[0];
            }

            else if (zHeights.Length == 2)
            {
                // With two shots the brighter shot's height wins; on equal intensities the second
                // height is returned.
                if (intensityArr[0] > intensityArr[1])
                {
                    return zHeights[0];
                }
                else
                {
                    return zHeights[1];
                }
            }

            // note: if any z heights are the same, matrix cannot be solved
            bool zHeightsNotCommon = false;
            int ind1; int ind2;
            // Pairwise exact-equality test. The break leaves only the inner loop, but once the
            // flag is set it stays true, so any repeated height returns the first height.
            for (ind1 = 0; ind1 < zHeights.Length - 1; ind1++)
            {
                for (ind2 = ind1 + 1; ind2 < zHeights.Length; ind2++)
                {
                    if (zHeights[ind1] == zHeights[ind2])
                    {
                        zHeightsNotCommon = true;
                        break;
                    }
                }
            }
            if (zHeightsNotCommon)
            {
                // Repeated heights would make the design matrix singular, so the first height is
                // returned instead of fitting.
                return zHeights[0];
            }

            // The rows of A are [1, z, z²] for each shot and b holds the intensities, so solving
            // A·p = b gives the coefficients p0 + p1·z + p2·z².
            GeneralMatrix b = new GeneralMatrix(intensityArr.Length, 1);
            GeneralMatrix A = new GeneralMatrix(zHeights.Length, 3);

            // create measured input matrices
            double zHeightMin = 1e49; double zHeightMax = -1e49;
            int zInd; int exp;
            for (zInd = 0; zInd < zHeights.Length; zInd++)
            {
                // intensities
                b.Array[zInd][0] = intensityArr[zInd];

                // z heights
                for (exp = 0; exp < 3; exp++)
                {
                    // Powers are taken of the raw heights here. The constrained variant shifts
                    // them by zMax instead.
                    A.Array[zInd][exp] = Math.Pow((double)zHeights[zInd], (double)exp);
                }

                // The search below covers only the measured height range.
                if (zHeights[zInd] > zHeightMax)
                {
                    zHeightMax = zHeights[zInd];
                }
                if (zHeights[zInd] < zHeightMin)
                {
                    zHeightMin = zHeights[zInd];
                }
            }
          
            // With exactly three distinct heights A is square and the fit passes through all three
            // points. With more heights A is tall and, in this JAMA-style matrix library, Inverse
            // solves by QR, so the product is the least-squares coefficient vector.
            GeneralMatrix poly = A.Inverse() * b;

            // find z-height with maxiumum intensity value
            double numSamples = 10000;
            // The curve is sampled at 10000 even steps between the lowest and highest height
            // instead of using the vertex formula. The result always lies inside the measured
            // range; for an upward-opening curve the maximum falls at an end of the range.
            double delZ = (zHeightMax - zHeightMin)/numSamples;

            double intensity; double optZ; double z;
            double maxIntensity = -1e49;
            // The midpoint is returned only if no sample beats -1e49, as happens with NaN
            // coefficients. Because z is advanced by repeated addition, the top height itself may
            // fall just outside the last sample.
            optZ = (zHeightMin + zHeightMax) / 2;
            for (z = zHeightMin; z <= zHeightMax; z += delZ)
            {
                // Evaluates p0 + p1·z + p2·z² with the fitted coefficients.
                intensity = poly.Array[0][0] + z * poly.Array[1][0] + z * z * poly.Array[2][0];
                if (intensity > maxIntensity)
                {
                    maxIntensity = intensity;
                    optZ = z;
                }
            }

            return optZ;
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private double[,] SmoothWarpSurface(double[,] zArr)
        {
            // Fits z = c0 + c1·x + c2·y + c3·xy + c4·x² + c5·y² to the whole grid by least squares
            // and returns the fitted values at each cell. The input's first index is read as y and
            // the second as x, and the output uses the same layout, so callers get back an array
            // shaped and indexed like the one they passed.
            int xMax = zArr.GetLength(1);
            int yMax = zArr.GetLength(0);

            double[,] polyFitArr = new double[yMax, xMax];

            GeneralMatrix b = new GeneralMatrix(xMax*yMax, 1);
            GeneralMatrix A = new GeneralMatrix(xMax*yMax, 6);

            // create measured input matrices
            for (int y = 0; y < yMax; y++)
            {
                for (int x = 0; x < xMax; x++)
                {
                    // Cells are stored row-major, so cell (y, x) is row y·xMax + x of A and b.
                    int ind = (y*xMax) + x;

                    // z values
                    b.Array[ind][0] = zArr[y, x];

                    // x and y values
                    A.Array[ind][0] = 1;
                    // There are six unknowns, so at least six cells are needed. Each dimension
                    // needs at least three distinct values: with only 0 and 1, x² equals x, the
                    // columns repeat, and the QR solve cannot proceed.
                    A.Array[ind][1] = x;
                    A.Array[ind][2] = y;
                    A.Array[ind][3] = x*y;
                    A.Array[ind][4] = x*x;
                    A.Array[ind][5] = y*y;
                }
            }

            // find coeffecients for optimzed polynomial surface
            GeneralMatrix poly = A.Inverse() * b;
            // Multiplying the design matrix by the coefficients gives the fitted surface at every
            // cell. The output is the smoothed surface, not the measured heights.
            GeneralMatrix test = A * poly;

            for (int y = 0; y < yMax; y++)
            {
                for (int x = 0; x < xMax; x++)
                {
                    int ind = (y * xMax) + x;

                    // The fitted value is written back to the same (y, x) cell it came from.
                    polyFitArr[y, x] = test.Array[ind][0];

                }
            }

            return polyFitArr;
        }

        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// fits intensities for increasing z heights to quadratic curves (in case z height is not part of 3-D/quadratic curve,
        /// use measured samples to fit a curve)
        /// returns the fitted intensity at the given z height
        /// </summary>
        //////////////////////////////////////////////////////////////////////
        private int ConstrainedQuadraticCurveFitting(double[] intensityArr, double[] zHeights, double zMax)
        {
            // Single shot: the measured intensity is returned, and the int cast drops the fraction
            // instead of rounding as the fitted path does.
            if (zHeights.Length == 1)
            {
                return (int)intensityArr[0];
            }

            else if (zHeights.Length == 2)
            {
                // Two shots: the brighter intensity is returned and zMax is ignored.
                if (intensityArr[0] > intensityArr[1])
                {
                    return (int)intensityArr[0];
                }
                else
                {
                    return (int)intensityArr[1];
                }
            }

            // note: if any z heights are the same, matrix cannot be solved
            bool zHeightsNotCommon = false;
            int ind1; int ind2;
            for (ind1 = 0; ind1 < zHeights.Length - 1; ind1++)
            {
                for (ind2 = ind1 + 1; ind2 < zHeights.Length; ind2++)
                {
                    if (zHeights[ind1] == zHeights[ind2])
                    {
                        zHeightsNotCommon = true;
                        break;
                    }
                }
            }
            if (zHeightsNotCommon)
            {
                // Repeated heights fall back to the first shot's intensity, mirroring the peak
                // search.
                return (int)intensityArr[0];
            }

            GeneralMatrix b = new GeneralMatrix(intensityArr.Length, 1);
            GeneralMatrix A = new GeneralMatrix(zHeights.Length, 3);

            // create measured input matrices
            double zHeightMin = 1e49; double zHeightMax = -1e49;
            int zInd; int exp;
            for (zInd = 0; zInd < zHeights.Length; zInd++)
            {
                // intensities
                b.Array[zInd][0] = intensityArr[zInd];

                // z heights
                for (exp = 0; exp < 3; exp++)
                {
                    // The powers are taken of (z - zMax), so the fitted polynomial is centred on
                    // zMax. Its constant coefficient is therefore the fitted intensity at zMax
                    // itself, and no search is needed.
                    A.Array[zInd][exp] = Math.Pow((double)zHeights[zInd] - zMax, (double)exp);
                }

                if (zHeights[zInd] > zHeightMax)
                {
                    zHeightMax = zHeights[zInd];
                }
                if (zHeights[zInd] < zHeightMin)
                {
                    zHeightMin = zHeights[zInd];
                }
            }

            GeneralMatrix poly = A.Inverse() * b;

            // Example: for the points 10, 14, 12 at z 0, 1, 2 and zMax 1.1667, the constant term
            // is about 14.08.
            double result = poly.Array[0][0];

            // Adding 0.5 before the int cast rounds half up for non-negative values; 14.08 becomes
            // 14 and 14.5 becomes 15.
            return (int)(result+0.5);
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private void FindSpecklesInWell(BMImage bmImg, ushort wellX, ushort wellY,
                                        byte[,] maskWell, ref bool[,] specklePixMask)
        {
            // SPECKLE BKGD MEASUREMENT PARAMETERS
            // used to extract speckle pixels
            double alpha2 = 2.8;

            // used to extract speckle pixels
            // used to grow speckle pixels
            double alpha1 = 1.8;

            // Flags speckle pixels inside one well by working through four stages. First it
            // measures the well's mean and spread, skipping pixels that are already flagged.
            // Bright seeds are then grown into clusters, and only clusters passing the shape test
            // are marked in specklePixMask. The pixel buffer must be a ushort array stored
            // row-major with bmImg.size.Width pixels per row.
            ushort[] imgData = (ushort[])bmImg.PixelData;
            // The mask is indexed [row, column], and its origin sits at (wellX, wellY) in the
            // image.
            int maskWidth = maskWell.GetLength(1);
            int maskHeight = maskWell.GetLength(0);
            double aveObj = 0; double aveSqrObj = 0;
            int numMaskPixels = 0;
            int maskX; int maskY; int x; int y;
            for (maskX = 0; maskX < maskWidth; maskX++)
            {
                for (maskY = 0; maskY < maskHeight; maskY++)
                {
                    if (maskWell[maskY, maskX] == 1)
                    {
                        x = maskX + wellX;
                        y = maskY + wellY;

                        // Off-image pixels and pixels already marked by earlier calls are left out
                        // of the statistics. Speckles found for overlapping wells therefore do not
                        // inflate this well's spread.
                        if (x < 0 || x > bmImg.size.Width - 1 || y < 0 || y > bmImg.size.Height - 1 ||
                            specklePixMask[y, x])
                        {
                            continue;
                        }

                        double pixVal = imgData[y * bmImg.size.Width + x];
                        aveObj += pixVal;
                        aveSqrObj += pixVal * pixVal;
                        numMaskPixels++;
                    }
                }
            }
            // The mean is rounded to a ushort, and the spread is computed as the sum of squares
            // minus n·mean², divided by n - 1, using that rounded mean.
            ushort aveObjRnd = (ushort)(aveObj / numMaskPixels + 0.5);
            double delObj = aveSqrObj - (double)numMaskPixels * aveObjRnd * aveObjRnd;
            delObj = Math.Sqrt(delObj / (numMaskPixels - 1));

            // This ratio is the spread relative to the mean. Below 0.8 the well is treated as too
            // uniform to hold speckles; for example, mean 100 and spread 50 give 0.5, and the
            // method returns without marking anything.
            double percDelObjTmp = delObj / aveObjRnd;

            if (percDelObjTmp < 0.8)
            {
                return;
            }

            // A seed must exceed mean + 2.8·spread and growth only needs mean + 1.8·spread.
            // Example: mean 100 and spread 90 give a seed threshold of 352 and a growth threshold
            // of 262.
            double minIntensity = aveObjRnd + alpha2 * delObj;
            double peakIntensity = aveObjRnd + alpha1 * delObj;

            ArrayList pixelPoints = new ArrayList();

            // count the number of pixels to be 
            // checked; use alpha parameter to screen
            int[,] clustIdArr = new int[maskHeight, maskWidth];
            // Cluster id 0 means the cell is unassigned; seeds are numbered from 1.
            Array.Clear(clustIdArr, 0, clustIdArr.Length);

            // find peaks
            int clustId = 1;
            // Every pixel above the seed threshold starts as its own cluster with a fresh id.
            // Points are kept in mask coordinates.
            for (maskX = 0; maskX < maskWidth; maskX++)
            {
                for (maskY = 0; maskY < maskHeight; maskY++)
                {
                    if (maskWell[maskY, maskX] == 1)
                    {
                        x = maskX + wellX;
                        y = maskY + wellY;
                        if (x < 0 || x > bmImg.size.Width - 1 || y < 0 || y > bmImg.size.Height - 1 ||
                            specklePixMask[y, x])
                        {
                            continue;
                        }

                        double pixVal = imgData[y * bmImg.size.Width + x];

                        // Seeds are screened against the same mask-cell, bounds and
                        // already-flagged rules as the statistics pass.
                        if (pixVal > minIntensity)
                        {
                            Point peakPoint = new Point();
                            peakPoint.X = maskX; peakPoint.Y = maskY;
                            pixelPoints.Add(peakPoint);
                            clustIdArr[maskY, maskX] = clustId;
                            clustId++;
                        }
                    }
                }
            }

            // Grows the clusters in repeated passes. Each pass copies the current points and adds
            // every unlabelled 8-neighbour brighter than the growth threshold, labelling it with
            // its source's id. The loop ends after a pass that adds nothing.
            while (true)
            {
                ArrayList prevPixPoints = new ArrayList();
                int curr;
                for (curr = 0; curr < pixelPoints.Count; curr++)
                {
                    // grow peaks
                    Point peakPoint = (Point)pixelPoints[curr];
                    prevPixPoints.Add(peakPoint);

                    int maskDelX; int maskDelY;
                    for (maskDelX = -1; maskDelX <= 1; maskDelX++)
                    {
                        for (maskDelY = -1; maskDelY <= 1; maskDelY++)
                        {
                            if (maskDelY == 0 && maskDelX == 0)
                            {
                                continue;
                            }

                            // Growth is limited only by the mask rectangle and the image edges.
                            // Neighbours on 0-cells of the mask and already flagged pixels can
                            // still join a cluster.
                            maskX = peakPoint.X + maskDelX;
                            maskY = peakPoint.Y + maskDelY;
                            // make sure this pixel lies in the well mask and the screen
                            if (maskX < 0 || maskX > maskWidth - 1 ||
                                maskY < 0 || maskY > maskHeight - 1 ||
                                maskX + wellX < 0 || maskY + wellY < 0 ||
                                maskX + wellX >= bmImg.size.Width || maskY + wellY >= bmImg.size.Height)
                            {
                                continue;
                            }

                            double pixVal = imgData[(maskY + wellY) * bmImg.size.Width + (maskX + wellX)];

                            if (pixVal <= peakIntensity)
                            {
                                continue;
                            }

                            // An unlabelled bright neighbour joins the current cluster and is
                            // queued for later passes.
                            if (clustIdArr[maskY, maskX] == 0)
                            {
                                Point newPoint = new Point();
                                newPoint.X = maskX; newPoint.Y = maskY;
                                prevPixPoints.Add(newPoint);
                                clustIdArr[maskY, maskX] = clustIdArr[peakPoint.Y, peakPoint.X];
                            }
                            else
                            {
                                // A labelled neighbour merges clusters by relabelling every cell
                                // that carries the neighbour's id to the smaller id. If the
                                // neighbour already holds the smaller id nothing changes here, and
                                // the merge happens when that neighbour is processed and sees this
                                // pixel.
                                int newBlobId = Math.Min(clustIdArr[maskY, maskX], clustIdArr[peakPoint.Y, peakPoint.X]);
                                int oldBlobId = clustIdArr[maskY, maskX];
                                int row; int col;
                                for (row = 0; row < maskHeight; row++)
                                {
                                    for (col = 0; col < maskWidth; col++)
                                    {
                                        if (clustIdArr[row, col] == oldBlobId)
                                        {
                                            clustIdArr[row, col] = newBlobId;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // If the copied list is no longer than the list it came from, this pass added no
                // pixels and growth is finished.
                if (pixelPoints.Count == prevPixPoints.Count)
                {
                    break;
                }

                // The grown list becomes the work list for the next pass.
                pixelPoints.Clear();
                int initInd;
                for (initInd = 0; initInd < prevPixPoints.Count; initInd++)
                {
                    pixelPoints.Add(prevPixPoints[initInd]);
                }
            }

            // check the points with the same clusterID
            ArrayList checkedMaskClusterIds = new ArrayList();

            // make a copy of pixpoints
            ArrayList specklePixelPoints = new ArrayList();
            for (x = 0; x < pixelPoints.Count; x++)
            {
                specklePixelPoints.Add(pixelPoints[x]);
            }

            int ind;
            // Each distinct cluster id is examined once. All its points are gathered and passed to
            // the shape test.
            for (ind = 0; ind < pixelPoints.Count; ind++)
            {
                Point currPoint = (Point)pixelPoints[ind];
                int maskClusterId = clustIdArr[currPoint.Y, currPoint.X];

                // make sure this cluster is valid for a speckle
                bool clusterIdChecked = false;
                int index;
                for (index = 0; index < checkedMaskClusterIds.Count; index++)
                {
                    if ((int)checkedMaskClusterIds[index] == maskClusterId)
                    {
                        clusterIdChecked = true;
                        break;
                    }
                }
                if (clusterIdChecked)
                {
                    continue;
                }

                checkedMaskClusterIds.Add(maskClusterId);

                // push all points belonging to this cluster
                ArrayList currClusterPoints = new ArrayList();
                int ind1;
                for (ind1 = 0; ind1 < pixelPoints.Count; ind1++)
                {
                    Point testPoint = (Point)pixelPoints[ind1];
                    if (clustIdArr[testPoint.Y, testPoint.X] == maskClusterId)
                    {
                        currClusterPoints.Add(testPoint);
                    }
                }

                // see if this cluster needs to be removed; if so, remove all points from this cluster
                // note: this is only intended for secondary dye!! if the well was evaluated using a secondary dye,
                // then the classification if based on whether spikes satify criteria defined for speckles...
                // more work is needed for a more general specification
                bool keepCluster = CheckForSpeckleShape(currClusterPoints);

                // Rejected clusters lose all their points from the copy. System.Drawing.Point
                // compares by X and Y, and each point appears only once, so Remove takes out
                // exactly that pixel.
                if (keepCluster == false)
                {
                    int index1;
                    for (index1 = 0; index1 < currClusterPoints.Count; index1++)
                    {
                        specklePixelPoints.Remove((Point)currClusterPoints[index1]);
                    }
                }
            }

            for (ind = 0; ind < specklePixelPoints.Count; ind++)
            {
                Point currPoint = (Point)specklePixelPoints[ind];
                // Surviving points are converted to image coordinates and set in the caller's
                // mask. Nothing here clears earlier marks, so the mask accumulates across calls.
                specklePixMask[currPoint.Y + wellY, currPoint.X + wellX] = true;
            }
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private bool CheckForSpeckleShape(ArrayList objectPts)
        {
            bool isSpeckle = false;

            // Clusters smaller than 3 pixels or larger than 30 pixels are rejected outright.
            if (objectPts.Count < 3 || objectPts.Count > 30)
            {
                return false;
            }

            // Clusters of 3 to 8 pixels are accepted without a shape test.
            if (objectPts.Count < 9)
            {
                return true;
            }

            // find major and minor axes of this object, 
            // only keep the pixels that are along the major axis
            double[][] PixelLocArr = new double[objectPts.Count][];
            int ind0;
            for (ind0 = 0; ind0 < objectPts.Count; ind0++)
            {
                PixelLocArr[ind0] = new double[2];
                PixelLocArr[ind0][0] = ((Point)objectPts[ind0]).X;
                PixelLocArr[ind0][1] = ((Point)objectPts[ind0]).Y;
            }

            // The principal axes come from the 2×2 covariance of the pixel coordinates. The two
            // rows of the result are read as axis vectors, and their Euclidean lengths are
            // compared.
            double[,] pAxisArr = Clustering.ComputeMajorMinorAxis(Clustering.CovarianceMatrix2x2(PixelLocArr));
            double lenMajorAxis = pAxisArr[0, 0] * pAxisArr[0, 0] + pAxisArr[0, 1] * pAxisArr[0, 1];
            double lenMinorAxis = pAxisArr[1, 0] * pAxisArr[1, 0] + pAxisArr[1, 1] * pAxisArr[1, 1];
            lenMajorAxis = Math.Sqrt(lenMajorAxis);
            lenMinorAxis = Math.Sqrt(lenMinorAxis);
            // The test (major - minor)/(major + minor) > 0.5 holds exactly when the major length
            // is more than three times the minor. Example: 4 and 1 give 0.6 and the cluster is
            // rejected as elongated, while 2 and 1 give 0.33 and it is kept.
            double percentAxisDel = (lenMajorAxis - lenMinorAxis) / (lenMajorAxis + lenMinorAxis);
            if (percentAxisDel > 0.5)
            {
                isSpeckle = false;
            }
            else
            {
                isSpeckle = true;
            }

            return isSpeckle;
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private bool CheckForImmunoDimWell(BMImage bmImg, ushort wellX, ushort wellY,
                                            byte[,] maskBkgd, byte[,] maskWell, bool[,] specklePixMask)
        {
            bool immunoDimWellFound = false;

            // Compares the median of the well pixels with the median of the background pixels and
            // reports the well as dim when the ratio is below 1.5. Both masks share the (wellX,
            // wellY) origin.
            ushort[] imgData = (ushort[])bmImg.PixelData;

            ////////////////////////////////////////////////////////////
            // get background statistics
            int maskWidth = maskBkgd.GetLength(1);
            int maskHeight = maskBkgd.GetLength(0);
            // The 1-cells are counted first so that the value arrays have one slot per mask cell.
            int maskArea = 0;
            int imgX; int imgY;
            for (imgX = 0; imgX < maskWidth; imgX++)
            {
                for (imgY = 0; imgY < maskHeight; imgY++)
                {
                    if (maskBkgd[imgY, imgX] == 1)
                    {
                        maskArea++;
                    }
                }
            }

            double[] bkgdObjs = new double[maskArea];
            int start = 0;
            int maskX; int maskY; int x; int y;
            for (maskX = 0; maskX < maskWidth; maskX++)
            {
                for (maskY = 0; maskY < maskHeight; maskY++)
                {
                    if (maskBkgd[maskY, maskX] == 1)
                    {
                        x = maskX + wellX;
                        y = maskY + wellY;

                        // check bounds
                        x = Math.Max(0, x);
                        // Off-image coordinates are clamped onto the nearest edge instead of being
                        // skipped, so an edge pixel can be counted more than once.
                        x = Math.Min(bmImg.size.Width - 1, x);
                        y = Math.Max(0, y);
                        y = Math.Min(bmImg.size.Height - 1, y);

                        // A speckle pixel leaves its slot at 0 while start still advances. Those
                        // zeros sort to the front and lower the median.
                        if (!specklePixMask[y, x])
                        {
                            double pixVal = imgData[y * bmImg.size.Width + x];
                            bkgdObjs[start] = pixVal;
                        }
                        start++;
                    }
                }
            }

            ////////////////////////////////////////////////////////////
            // get well statistics
            maskWidth = maskWell.GetLength(1);
            maskHeight = maskWell.GetLength(0);
            maskArea = 0;
            for (imgX = 0; imgX < maskWidth; imgX++)
            {
                for (imgY = 0; imgY < maskHeight; imgY++)
                {
                    if (maskWell[imgY, imgX] == 1)
                    {
                        maskArea++;
                    }
                }
            }

            double[] wellObjs = new double[maskArea];
            start = 0;
            for (maskX = 0; maskX < maskWidth; maskX++)
            {
                for (maskY = 0; maskY < maskHeight; maskY++)
                {
                    if (maskWell[maskY, maskX] == 1)
                    {
                        x = maskX + wellX;
                        y = maskY + wellY;

                        // check bounds
                        x = Math.Max(0, x);
                        x = Math.Min(bmImg.size.Width - 1, x);
                        y = Math.Max(0, y);
                        y = Math.Min(bmImg.size.Height - 1, y);

                        if (!specklePixMask[y, x])
                        {
                            double pixVal = imgData[y * bmImg.size.Width + x];
                            wellObjs[start] = pixVal;
                        }
                        start++;
                    }
                }
            }

            // get medians
            Array.Sort(bkgdObjs); Array.Sort(wellObjs);
            // For an even count the upper of the two middle values is taken. A mask with no
            // 1-cells gives an empty array, and this index then throws IndexOutOfRangeException.
            double medBkgd = bkgdObjs[bkgdObjs.Length/2];
            double medWell = wellObjs[wellObjs.Length/2];

            // Example: well median 140 over background median 100 gives 1.4, so the well is
            // reported dim. A background median of 0 gives infinity or NaN, and both compare
            // false, so such a well is reported as not dim.
            if (medWell/medBkgd < 1.5)
            {
                immunoDimWellFound = true;
            }
            else
            {
                immunoDimWellFound = false;
            }

            return immunoDimWellFound;
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private ushort ExtractIntensityUsingMask(BMImage bmImg, ushort wellX, ushort wellY, byte[,] mask,
                                                 ref double std)
        {
            int xMask; int yMask; int xImg; int yImg;

            ////////////////////////////////////////////////////////////
            // get well statistics
            int maskWidth = mask.GetLength(1);
            int maskHeight = mask.GetLength(0);

            double spixTmp = 0;
            double numPixTmp = 0;
            double pix1StdTmp = 0;

            // Returns the rounded mean of the image under the mask's 1-cells and sets std from the
            // sum of squares. Coordinates are clamped onto the image, so edge pixels may repeat.
            ushort[] imgData = (ushort[])bmImg.PixelData;
            for (xMask = 0; xMask < maskWidth; xMask++)
            {
                for (yMask = 0; yMask < maskHeight; yMask++)
                {
                    if (mask[yMask, xMask] == 1)
                    {
                        xImg = xMask + wellX;
                        yImg = yMask + wellY;

                        // check bounds
                        xImg = Math.Max(0, xImg);
                        xImg = Math.Min(bmImg.size.Width - 1, xImg);
                        yImg = Math.Max(0, yImg);
                        yImg = Math.Min(bmImg.size.Height - 1, yImg);

                        double pixVal = imgData[yImg * bmImg.size.Width + xImg];

                        spixTmp = spixTmp + pixVal;
                        pix1StdTmp += pixVal * pixVal;
                        numPixTmp++;
                    }
                }
            }

            // Example: pixels 10, 12 and 14 give mean 12 and sum of squares 440. Then 440 - 3·144
            // = 8, divided by 2 gives 4, so std is 2.
            ushort result = (ushort)(spixTmp / numPixTmp + 0.5);

            std = pix1StdTmp - numPixTmp * result * result;
            std = Math.Sqrt(std / (numPixTmp - 1));

            return result;
        }

        /// <summary>
        /// Works like ExtractIntensityUsingMask, but pixels flagged in speckleLocations are left
        /// out of the mean and std. Instead, those pixels are counted to report their percentage of
        /// the mask.
        /// </summary>
        private ushort ExtractIntensityUsingMaskIgnoringSpeckles(BMImage bmImg, ushort wellX, ushort wellY, byte[,] mask,
                                                                 bool[,] speckleLocations, ref double std, 
                                                                 ref double specklePercent)
        {
            int xMask; int yMask; int xImg; int yImg;

            ////////////////////////////////////////////////////////////
            // get well statistics
            int maskWidth = mask.GetLength(1);
            int maskHeight = mask.GetLength(0);

            double spixTmp = 0;
            double numPixTmp = 0;
            double pix1StdTmp = 0;

            ushort[] imgData = (ushort[])bmImg.PixelData;

            double totPix = 0;
            for (xMask = 0; xMask < maskWidth; xMask++)
            {
                for (yMask = 0; yMask < maskHeight; yMask++)
                {
                    if (mask[yMask, xMask] == 1)
                    {
                        xImg = xMask + wellX;
                        yImg = yMask + wellY;

                        // check bounds
                        xImg = Math.Max(0, xImg);
                        xImg = Math.Min(bmImg.size.Width - 1, xImg);
                        yImg = Math.Max(0, yImg);
                        yImg = Math.Min(bmImg.size.Height - 1, yImg);

                        double pixVal = imgData[yImg * bmImg.size.Width + xImg];

                        // The speckle lookup uses the clamped image coordinates, so the flags must
                        // be indexed [row, column] in image space.
                        if (!speckleLocations[yImg, xImg])
                        {
                            spixTmp = spixTmp + pixVal;
                            pix1StdTmp += pixVal * pixVal;
                            numPixTmp++;
                        }
                        else
                        {
                            // totPix counts only speckle pixels. Example: 20 mask cells with 5
                            // flagged give 5/(5 + 15)·100 = 25 percent. A mask with no 1-cells
                            // gives 0/0, which is NaN.
                            totPix++;
                        }
                    }
                }
            }

            // percentage of speckle pixels within the mask
            specklePercent = (totPix / (totPix + numPixTmp))*100;

            ushort result = 0;
            std = 0;
            // With at most one clean pixel the n - 1 divisor would be zero or invalid, so the
            // result and std stay 0.
            if (numPixTmp > 1)
            {
                result = (ushort)(spixTmp / numPixTmp + 0.5);

                std = pix1StdTmp - numPixTmp * result * result;
                std = Math.Sqrt(std / (numPixTmp - 1));
            }

            return result;
        }

        //////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////
        private void RasterizeLine(byte[,] mask, Point start, Point end, int thickness, byte direction)
        {
            // A zero-length line draws nothing. This also guarantees a non-zero span in the loop
            // below.
            if ((start.X == end.X) && (start.Y == end.Y))
            {
                return;
            }

            int imgwidth = mask.GetLength(1);
            int imgheight = mask.GetLength(0);

            // The thickness is split around the line: offsets run from -t2 to t1, which gives
            // exactly thickness samples. Example: thickness 4 gives t1 = 1 and t2 = 2, so the
            // offsets are -2, -1, 0 and 1.
            int t1 = (thickness - 1) / 2;
            int t2 = thickness - 1 - t1;

            bool start2end = true;
            // Direction values 2 and 8 reverse the order of the values written across the width.
            if (direction == 2 || direction == 8)
            {
                start2end = false;
            }

            double angle;
            if (end.X != start.X)
            {
                // Atan covers only -π/2 to π/2; a vertical line is set to π/2 directly to avoid
                // dividing by zero.
                angle = Math.Atan((double)(end.Y - start.Y) / (end.X - start.X));
            }
            else
            {
                angle = Math.PI / 2;
            }


            // A line going down and to the left is turned by π. The normal is re-oriented below
            // anyway, so this affects only angleSin and angleCos before that flip.
            if (end.Y - start.Y > 0 && end.X - start.X < 0)
            {
                angle = angle + Math.PI;
            }
            double angleSin = Math.Sin(angle);
            double angleCos = Math.Cos(angle);

            // A steep line walks along rows instead of columns, so that each step of the loop
            // advances one pixel along the longer span.
            bool steep = Math.Abs(start.Y - end.Y) > Math.Abs(start.X - end.X);
            // The width runs along the normal of the line, turned to point down for flat lines and
            // right for steep ones, the sides that axis-aligned lines have always used.
            double normalCol = -angleSin, normalRow = angleCos;
            // The normal is (-sin, cos). It is flipped so that its row part is non-negative for
            // flat lines and its column part is non-negative for steep lines. Example: a
            // horizontal line has normal (0, 1), so the width runs downward.
            if ((steep ? normalCol : normalRow) < 0)
            {
                normalCol = -normalCol;
                normalRow = -normalRow;
            }

            int x1 = start.X; int y1 = start.Y;
            int x2 = end.X; int y2 = end.Y;

            // Swapping the coordinates lets one Bresenham-style loop serve both orientations; r
            // and c are swapped back inside the loop.
            if (steep)
            {
                x1 = start.Y;
                y1 = start.X;

                x2 = end.Y;
                y2 = end.X;
            }

            int tmp;
            // The endpoints are ordered so that x always increases. dx is then positive, because
            // the early return and the steep choice rule out a zero span.
            if (x1 > x2)
            {
                tmp = x2;
                x2 = x1;
                x1 = tmp;

                tmp = y2;
                y2 = y1;
                y1 = tmp;
            }

            int dx = x2 - x1;
            int dy = Math.Abs(y2 - y1);

            double error = 0.0;
            // The error accumulates the minor-axis slope, and the minor coordinate steps once it
            // reaches 0.5. Example: from (0,0) to (4,2) the plotted pixels are (0,0), (1,1), (2,1)
            // and (3,2); the end point itself is not drawn.
            double errorStep = (double)dy / (double)dx;

            int yStep;
            if (y1 < y2)
            {
                yStep = 1;
            }
            else
            {
                yStep = -1;
            }

            int z = y1;
            for (int x = x1; x < x2; x++)
            {
                int c;
                int r;
                if (steep)
                {
                    c = z;
                    r = x;
                }
                else
                {
                    c = x;
                    r = z;
                }

                //draw the short radial directions along the line
                for (int i = -t2; i <= t1; i++)
                {
                    // The width is laid along the normal; out-of-range results are clamped onto
                    // the border.
                    int r2 = (int)(r + i * normalRow + 0.5);
                    int c2 = (int)(c + i * normalCol + 0.5);

                    r2 = Math.Max(r2, 0);
                    r2 = Math.Min(r2, imgheight - 1);

                    c2 = Math.Max(c2, 0);
                    c2 = Math.Min(c2, imgwidth - 1);

                    byte value;
                    if (start2end)
                    {
                        // Values ramp across the width from 1 to thickness. Example: thickness 3
                        // writes 1, 2, 3 across the offsets -1, 0, 1, or 3, 2, 1 when the order is
                        // reversed.
                        value = (byte)(i + t2);
                    }
                    else
                    {
                        value = (byte)(t1 - i);
                    }
                    value = (byte)(value + 1);
                    // Overlapping samples add to what the cell already holds, and the byte sum
                    // wraps past 255. A cell that holds exactly 255 is overwritten with the new
                    // value instead.
                    if (mask[r2, c2] != 255)
                    {
                        mask[r2, c2] += value;
                    }
                    else
                    {
                        mask[r2, c2] = value;
                    }
                }

                // This error update runs after the current column is drawn, so the minor
                // coordinate changes only on the next step.
                error = error + errorStep;
                if (error >= 0.5)
                {
                    z = z + yStep;
                    error = error - 1.0;
                }
            }
        }
        #endregion
    }
}
