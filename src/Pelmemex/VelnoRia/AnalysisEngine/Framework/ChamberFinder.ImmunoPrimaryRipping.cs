/*
 * Locates the chamber grid in each shoot's reference image for an immuno chip. It fills the first
 * colour slot of the two-dye output with each chamber's position, three masked intensity means and
 * their rounded standard deviations. Four chamber masks are built from the chip's chamber
 * information at a 4x4 pixel resolution: the line-match mask guides position searches, and the
 * other three give the reference, reporter and background readings. Positions come from the native
 * grid finder run over blocks when the chip run has no stored corners. Otherwise four corners are
 * refined by edge correlation, fitted to an affine grid, and each chamber is refined again.
 * Progress goes to the backend callback, and any exception thrown by that callback is rethrown as
 * a progress-report exception.
 */
using System;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;
using System.Collections;
using DotNetMatrix;
using ModuleManagement.Exceptions;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Drawing;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    /// <summary>
    /// This class is the find the grid
    /// </summary>
    public partial class ChamberFinder
    {
        /// <summary>
        /// Reads the sensitivity from pars[0] and writes results into the container at output[0];
        /// returns an error code as soon as an image fails to load, grid finding fails, or a block
        /// has missing edge rows or columns.
        /// </summary>
        public eAnalysisERROR PrimaryRippingM1Immuno(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            // The cast throws if output[0] is not a C2D2DTwoDyeBoxData; its m_data is indexed
            // [shoot, colour].
            C2D2DTwoDyeBoxData o = (C2D2DTwoDyeBoxData)output[0];

            int iSensitivity = (int)pars[0];
            // A sensitivity of -1 selects the default of 55.
            if (iSensitivity == -1)
                iSensitivity = 55;

            ArrayList chipdim = new ArrayList();
            chipdim.Add(m_iNumXWells);
            chipdim.Add(m_iNumYWells);

            // Allocates only the missing shoot/colour slots and keeps existing ones, although only
            // colour 0 is written below.
            for (int iShoot = 0; iShoot < m_iNumShoots; iShoot++)
            {
                for (int iColor = 0; iColor < m_iNumColors; iColor++)
                {
                    if (o.m_data[iShoot, iColor] == null)
                    {
                        o.m_data[iShoot, iColor] = new C2DTwoDyeBoxData(chipdim);
                        o.m_data[iShoot, iColor].Init();
                    }
                }
            }

            //Setting src for reorient image
            _PixelResolution res = new _PixelResolution();
            // The image is given this same resolution before grid finding, so the masks and the
            // image share one pixel scale.
            res.X = 4;
            res.Y = 4;

            ChamberInfoAD info = m_chipRun.chipDefinition.CamberInformation as ChamberInfoAD;

            //Create the masks.
            byte[,] sensMask = CreateMaskFromChamberInfoAD(info, res, "LineMatch");
            byte[,] reference50Mask = CreateMaskFromChamberInfoAD(info, res, "ReferenceCalc");
            byte[,] reference20Mask = CreateMaskFromChamberInfoAD(info, res, "ReporterCalc");
            byte[,] backgroundMask = CreateMaskFromChamberInfoAD(info, res, "BackgroundCalc");

            // Chamber size in mask pixels, rounded to nearest; for example a size of 30 x 18 gives
            // 30/4+0.5 = 8 and 18/4+0.5 = 5. It is used only to shift stored corners in the
            // corners branch.
            Point ptChamberOffset = new Point((int)(info.ChamberSize.dX / res.X + 0.5), (int)(info.ChamberSize.dY / res.Y + 0.5));
            // On a 90 or 270 degree camera rotation the image axes are swapped, so the width and
            // height of a chamber swap too.
            if (m_chipRun.IsCameraRotated90or270Degrees() == true)
            {
                int temp = ptChamberOffset.X;
                ptChamberOffset.X = ptChamberOffset.Y;
                ptChamberOffset.Y = temp;
            }

            //sensitivity
            int primerRefSensitivity = iSensitivity;
            //pass the grid finding mask as a parameter
            //the mask is converted to a single dim array for SetMaskImage.
            byte[] byteMask = new byte[sensMask.GetLength(0) * sensMask.GetLength(1)];
            // The mask is flattened row by row, so element [i, j] lands at i * columns + j.
            int iIndex = 0;

            for (int i = 0; i < sensMask.GetLength(0); i++)
            {
                for (int j = 0; j < sensMask.GetLength(1); j++)
                {
                    byteMask[iIndex++] = (byte)sensMask[i, j];
                }
            }

            // Denominator for progress percentages: one step per chamber per shoot.
            double maxLength = m_iNumShoots * m_iNumYWells * m_iNumXWells;

            //Now create the outputs
            for (int i = 0; i < m_iNumShoots; i++)
            {
                // Each shoot has one reference image, found by file name and loaded from the data
                // folder; a missing image or failed load ends the whole call with a read error.
                string fileName = (string)(m_chiprunWrapper.m_strReferences[i]);
                BMImage img = m_chipRun.FindBMImageFromFileName(fileName);
                if (img == null || !(img.LoadFromFile(m_chiprunWrapper.m_strDataFolder + fileName)))
                    return eAnalysisERROR.FITTINGPLUGINRESULTREADERR;

                ChamberInfo info1 = m_chipRun.chipDefinition.CamberInformation;

                img.PixelResolution = res;
                myGridFinder.SetImage(img);
                myGridFinder.SetChamberInfo(info1);
                myGridFinder.SetSensitivity(primerRefSensitivity);
                myGridFinder.SetMaskImage(byteMask);
                // Counts chambers handled for progress; it restarts at zero for every shoot.
                int index = 0;

                if (m_backendReportProgress != null)
                {
                    try
                    {
                        m_backendReportProgress(this, new ModuleManagement.VelnoRiaProgressEventArgs(0, "Initializing Immuno Grid Finder.  This may take a while."));
                    }
                    catch
                    {
                        throw new PelmemexProgressReportException("Progress failed at Initializing immuno grid finder.");
                    }
                }

                myGridFinder.MyManagedProgressCallback += new ManagedProgressCallback(SetProgress);

                if (m_chiprunWrapper.m_bHasChipConrners == false)
                {
                    GridFinderManagedLayer.EGridFinderResults ret = myGridFinder.RunOnBlocks();

                    // The progress handler is detached as soon as RunOnBlocks returns, before the
                    // result is checked.
                    myGridFinder.MyManagedProgressCallback -= new ManagedProgressCallback(SetProgress);

                    if (ret != GridFinderManagedLayer.EGridFinderResults.GridFinderSuccess)
                    {
                        return eAnalysisERROR.MISCWELLFINDINGTOLERANCE;
                    }
                    else
                    {
                        //Check to see if the wells are within tolerance on all sides
                        GridFinderManagedLayer.BlockGridFinderManagedVelnoRiaOutputs bismo = myGridFinder.GetVelnoRiaBlockResults();
                
                        // A single block with any column or row missing at its start or end stops
                        // the whole call with WellsNeedPatching, before any chamber of this shoot
                        // is written.
                        for(int j = 0; j < bismo.ArrayBlockOutputs.Length; ++j)
                        {
                               GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs outputresults = bismo.ArrayBlockOutputs[j];
                
                               if ( outputresults.NumberOfColumnsMissingInBeginningOrEnd!= 0 || outputresults.NumberOfRowsMissingInBeginningOrEnd != 0)
                               {
                                  return eAnalysisERROR.WellsNeedPatching;
                               }
                        }
                        // Every block writes the full X-by-Y grid into the same shoot slot, so the
                        // values from the last block are the ones kept.
                        for (int j = 0; j < bismo.ArrayBlockOutputs.Length; ++j)
                        {
                            GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs outputresults = bismo.ArrayBlockOutputs[j];
                            for (int m = 0; m < m_iNumXWells; m++)
                            {
                                for (int n = 0; n < m_iNumYWells; n++)
                                {
                                    // The output index [m, n] is [x, y].
                                    o.m_data[i, 0].m_data[m, n] = new CTwoDyeBoxData();
                                    // The grid finder returns the chambers' top-left pixels,
                                    // where the chamber-sized masks are anchored. The position
                                    // arrays are indexed [y, x], while the output is indexed [x,
                                    // y].
                                    o.m_data[i, 0].m_data[m, n].wellx = (UInt16)(outputresults.WellXPositions[n, m]);
                                    o.m_data[i, 0].m_data[m, n].welly = (UInt16)(outputresults.WellYPositions[n, m]);
                                    // stdev is filled through ref by each extraction and reused,
                                    // so each rounded value must be taken before the next call
                                    // overwrites it.
                                    double stdev = -1;
                                    o.m_data[i, 0].m_data[m, n].ave = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, reference50Mask, ref stdev);
                                    // Adding 0.5 before the cast rounds a non-negative deviation
                                    // to nearest; 3.6 becomes 4.
                                    o.m_data[i, 0].m_data[m, n].stderrWell = (UInt16)(stdev + 0.5);
                                
                                    o.m_data[i, 0].m_data[m, n].aveBg = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, backgroundMask, ref stdev);
                                    o.m_data[i, 0].m_data[m, n].stderrBg = (UInt16)(stdev + 0.5);

                                    o.m_data[i, 0].m_data[m, n].aveSecondDye = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, reference20Mask, ref stdev);
                                    o.m_data[i, 0].m_data[m, n].stderrWellSecondDye = (UInt16)(stdev + 0.5);

                                    ++index;

                                    if (m_backendReportProgress != null)
                                    {
                                        try
                                        {
                                            // maxLength is a double, so the division is
                                            // fractional; index 50 of 400 gives 12. The clamp
                                            // keeps the value at 100 because, with several blocks,
                                            // index can pass maxLength.
                                            int progress = (int)(((index / maxLength)) * 100);
                                            if (progress > 100)
                                                progress = 100;

                                            m_backendReportProgress(this, new ModuleManagement.VelnoRiaProgressEventArgs(progress, strPrimaryMessages));
                                        }
                                        catch (Exception)
                                        {
                                            throw new PelmemexProgressReportException("Progress failed at primary ripping.");
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    // A corner left null by GetCorner stays at (0, 0), the default Point, and is
                    // still shifted and searched from there.
                    Point[] corners = new Point[4];

                    for (int p = 0; p < 4; p++)
                    {
                        object objPt;
                        m_fw.GetCorner(p, out objPt);
                        if (objPt != null)
                            corners[p] = (Point)objPt;

                        // Corners are shifted from centre to mask origin.
                        corners[p].X -= ptChamberOffset.X / 2;
                        corners[p].Y -= ptChamberOffset.Y / 2;

                        Point src = new Point();
                        src.X = corners[p].X;
                        src.Y = corners[p].Y;

                        // Corners get a search range of 10, wider than the range of 7 used later
                        // to refine each chamber.
                        Point searchRange = new Point();
                        searchRange.X = 10;
                        searchRange.Y = 10;

                         Point gdResult = CorrelateEdgeMask(img, sensMask, src, searchRange);

                        corners[p].X = (UInt16)(gdResult.X);
                        corners[p].Y = (UInt16)(gdResult.Y);
                    }
                    //Create matrix.  
                    //Transform:
                    //[a11 a12 tx][xin]      xout
                    //[a21 a22 ty][yin]  =   yout
                    //[ 0   0   1][ 1 ]      1
                    GeneralMatrix mat = new GeneralMatrix(4, 3);

                    //Set up the input matrix
                    GeneralMatrix input1 = new GeneralMatrix(4, 2);

                    // Each row of input1 holds one refined corner's pixel position, and the
                    // matching row of mat holds that corner's grid coordinates plus a constant 1,
                    // so that a translation can be fitted.
                    for (int k = 0; k < 4; k++)
                    {
                        input1.Array[k][0] = corners[k].X;
                        input1.Array[k][1] = corners[k].Y;
                        mat.Array[k][0] = 0;
                        mat.Array[k][1] = 0;
                        mat.Array[k][2] = 1;
                    }

                    //set up the 'idea' matrix
                    //Y
                    //index 0 = 0,0
                    //index 1 = 0,1
                    //index 2 = 1,0
                    //index 3 = 1,1
                    mat.Array[1][1] = (m_iNumYWells - 1);
                    // Grid coordinates of the corners: index 0 is (0, 0), index 1 is (0, NY-1),
                    // index 2 is (NX-1, 0) and index 3 is (NX-1, NY-1), in the order the corners
                    // were read.
                    mat.Array[2][0] = (m_iNumXWells - 1);
                    mat.Array[3][0] = (m_iNumXWells - 1);
                    mat.Array[3][1] = (m_iNumYWells - 1);

                    // mat is 4x3, and DotNetMatrix inverts a non-square matrix by least squares
                    // through QR decomposition, so the four corners over-determine the six affine
                    // coefficients and are fitted in the least-squares sense.
                    GeneralMatrix inv = mat.Inverse();

                    // transformMat is 3x2; a row [gx, gy, 1] times it gives the pixel [x, y] of a
                    // grid position.
                    GeneralMatrix transformMat = inv * input1;

                    // Indexed [y, x]. For example, with 20 by 10 wells and corners at (100,100),
                    // (100,290), (480,100) and (480,290), the x step is 380/19 = 20 and the y step
                    // is 190/9 ≈ 21.1, so well (1, 0) maps to (120, 100).
                    Point[,] correctedChamberCenters = new Point[m_iNumYWells, m_iNumXWells];
                    for (int k = 0; k < m_iNumXWells; k++)
                    {
                        for (int m = 0; m < m_iNumYWells; m++)
                        {
                            GeneralMatrix inm = new GeneralMatrix(1, 3);
                            inm.Array[0][0] = k;
                            inm.Array[0][1] = m;
                            inm.Array[0][2] = 1;

                            GeneralMatrix outm = inm * transformMat;

                            // Adding 0.5 before truncating rounds non-negative coordinates to the
                            // nearest pixel.
                            correctedChamberCenters[m, k].X = (int)(outm.Array[0][0] + 0.5);
                            correctedChamberCenters[m, k].Y = (int)(outm.Array[0][1] + 0.5);

                        }
                    }

                    for (int m = 0; m < m_iNumXWells; m++)
                    {
                        for (int n = 0; n < m_iNumYWells; n++)
                        {
                            o.m_data[i, 0].m_data[m, n] = new CTwoDyeBoxData();
                            o.m_data[i, 0].m_data[m, n].wellx = (UInt16)(correctedChamberCenters[n, m].X);
                            o.m_data[i, 0].m_data[m, n].welly = (UInt16)(correctedChamberCenters[n, m].Y);

                            Point pt = new Point((int)(o.m_data[i, 0].m_data[m, n].wellx), (int)(o.m_data[i, 0].m_data[m,n].welly));

                            Point searchRange = new Point();
                            searchRange.X = 7;
                            searchRange.Y = 7;

                            // Each fitted position is refined separately within a range of 7,
                            // which allows for local deviation from the affine fit before
                            // intensities are read.
                            Point gdResult = CorrelateEdgeMask(img, sensMask, pt, searchRange);

                            o.m_data[i, 0].m_data[m, n].wellx = (UInt16)(gdResult.X);
                            o.m_data[i, 0].m_data[m, n].welly = (UInt16)(gdResult.Y);

                            double stdev = -1;
                            o.m_data[i, 0].m_data[m, n].ave = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, reference50Mask, ref stdev);
                            o.m_data[i, 0].m_data[m, n].stderrWell = (UInt16)(stdev + 0.5);

                            o.m_data[i, 0].m_data[m, n].aveBg = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, backgroundMask, ref stdev);
                            o.m_data[i, 0].m_data[m, n].stderrBg = (UInt16)(stdev + 0.5);

                            o.m_data[i, 0].m_data[m, n].aveSecondDye = ExtractIntensityUsingMask(img, o.m_data[i, 0].m_data[m, n].wellx, o.m_data[i, 0].m_data[m, n].welly, reference20Mask, ref stdev);
                            o.m_data[i, 0].m_data[m, n].stderrWellSecondDye = (UInt16)(stdev + 0.5);

                            ++index;

                            if (m_backendReportProgress != null)
                            {
                                try
                                {
                                    int progress = (int)(((index / maxLength)) * 100);
                                    if(progress > 100)
                                        progress = 100;
                                    
                                    m_backendReportProgress(this, new ModuleManagement.VelnoRiaProgressEventArgs(progress, strPrimaryMessages));
                                }
                                catch (Exception)
                                {
                                    throw new PelmemexProgressReportException("Progress failed at primary ripping.");
                                }
                            }
                        }

                    }
                }

                // Clears the loaded pixel data before the next shoot's image is loaded.
                img.PixelData = null;

            }

            // Reached only after every shoot has been processed without an early error return.
            return eAnalysisERROR.NOERROR;
        }
    }
}
