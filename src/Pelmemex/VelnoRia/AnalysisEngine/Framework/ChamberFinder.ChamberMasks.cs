using System;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using System.Collections;
using Pelmemex.VelnoRia.DataModel;
using System.IO;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Drawing;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;


namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder 
    {
        /// <summary> generate a binary mask from the defined chamber and analysis region.
        /// mask is the size of the chamber </summary>
        private byte[,] CreateMaskFromChamberInfoAD(ChipDefinition.ChamberInfoAD chinfo, DataModel.Images._PixelResolution pixRes,
            string typeOfMask)
        {
            // Converts physical size to pixels by rounding to the nearest pixel, e.g. a size of
            // 100 at a resolution of 3 gives 33.33 + 0.5, truncated to 33.
            int nXPixels = (int)(chinfo.ChamberSize.dX / pixRes.X + 0.5);
            int nYPixels = (int)(chinfo.ChamberSize.dY / pixRes.Y + 0.5);
            //Switch (horixontal and vertical is switched for color camera) if Camera is rotated 90 or 270
            if (m_chipRun.IsCameraRotated90or270Degrees())
            {
                // With a 90 or 270 degree camera the chamber's width and height swap places, so
                // the mask dimensions are exchanged before allocation.
                int temp = nXPixels;
                nXPixels = nYPixels;
                nYPixels = temp;
            }

            // The mask is indexed [row, column], i.e. [y, x], and every later write and read uses
            // that order.
            byte[,] mask = new byte[nYPixels, nXPixels];
            int i, j;
            // Every cell starts at 255, which TrimMask and both correlation methods treat as
            // empty, so only cells drawn below take part in matching.
            for (i = 0; i < nYPixels; i++)
            {
                for (j = 0; j < nXPixels; j++)
                {
                    mask[i, j] = 255;
                }
            }

            // A mask type other than the four handled here falls through and returns the all-255
            // mask unchanged.
            switch (typeOfMask)
            {
                case "LineMatch":
                    {
                        // All match lines are drawn into one mask, so overlapping lines add to the
                        // same cells.
                        for (int ll = 0; ll < chinfo.AnalysisDescription.MatchingCoordinates.Count; ll++)
                        {
                            ChipDefinition.ChamberAnalysisDescription.MatchLine ml = (ChipDefinition.ChamberAnalysisDescription.MatchLine)chinfo.AnalysisDescription.MatchingCoordinates[ll];

                            System.Drawing.Point start = new Point();
                            System.Drawing.Point end = new Point();


                            //Switch (horixontal and vertical is switched for color camera) if Camera is rotated 90 or 270
                            if (!m_chipRun.IsCameraRotated90or270Degrees())
                            {
                                // Start and end points get the same round-to-nearest conversion as
                                // the mask size, so they land in the same pixel grid.
                                start.X = (int)(ml.StartPos.X / pixRes.X + 0.5);
                            start.Y = (int)(ml.StartPos.Y / pixRes.Y + 0.5);
                            
                            end.X = (int)(ml.EndPos.X / pixRes.X + 0.5);
                            end.Y = (int)(ml.EndPos.Y / pixRes.Y + 0.5);
                            }
                            else
                            {
                                // When rotated, the converted X value goes to the row coordinate
                                // and Y to the column coordinate, matching the swapped mask
                                // dimensions.
                                start.Y = (int)(ml.StartPos.X / pixRes.X + 0.5);
                                start.X = (int)(ml.StartPos.Y / pixRes.Y + 0.5);

                                end.Y = (int)(ml.EndPos.X / pixRes.X + 0.5);
                                end.X = (int)(ml.EndPos.Y / pixRes.Y + 0.5);
                            }

                            // Thickness uses the X resolution in both orientations and is
                            // truncated, not rounded, e.g. thickness 5 at resolution 2 gives 2.
                            int thk = (int)(ml.LineThickness / pixRes.X);
                            RasterizeLine(mask, start, end, thk, ml.GradientDirections);
                        }
                        break;
                    }
                case "ReferenceCalc":
                    {
                        // Each passive reference polygon is filled into the same mask, so several
                        // regions build up one combined mask.
                        for (int region = 0; region < chinfo.AnalysisDescription.PassiveReferenceRegions.Length; region++)
                        {
                            System.Drawing.Point[] tmpPoints = new System.Drawing.Point[chinfo.AnalysisDescription.PassiveReferenceRegions[region].Positions.Length];

                            for (int pix = 0; pix < tmpPoints.Length; pix++)
                            {
                                //Switch (horixontal and vertical is switched for color camera) if Camera is rotated 90 or 270
                                if (!m_chipRun.IsCameraRotated90or270Degrees())
                                {
                                tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.PassiveReferenceRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.PassiveReferenceRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                            }
                                else
                                {
                                    tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.PassiveReferenceRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                    tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.PassiveReferenceRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                                }
                            }
                            // Vertices are passed in their stored order, which RasterizePolygon
                            // relies on to draw the outline edge by edge.
                            RasterizePolygon(tmpPoints, ref mask);
                        }
                        break;
                    }
                case "ReporterCalc":
                    {
                        // Reporter regions use the same conversion and polygon fill as the
                        // reference regions, only from a different list.
                        for (int region = 0; region < chinfo.AnalysisDescription.ReporterRegions.Length; region++)
                        {
                            System.Drawing.Point[] tmpPoints = new System.Drawing.Point[chinfo.AnalysisDescription.ReporterRegions[region].Positions.Length];

                            for (int pix = 0; pix < tmpPoints.Length; pix++)
                            {
                                //Switch (horixontal and vertical is switched for color camera) if Camera is rotated 90 or 270
                                if (!m_chipRun.IsCameraRotated90or270Degrees())
                                {
                                tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.ReporterRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.ReporterRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                            }
                                else
                                {
                                    tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.ReporterRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                    tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.ReporterRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                                }
                            }
                            RasterizePolygon(tmpPoints, ref mask);
                        }
                        break;
                    }
                case "BackgroundCalc":
            {
                        // Background regions follow the same pattern again, drawn into the one
                        // shared mask.
                        for (int region = 0; region < chinfo.AnalysisDescription.BackgroundRegions.Length; region++)
                        {
                            System.Drawing.Point[] tmpPoints = new System.Drawing.Point[chinfo.AnalysisDescription.BackgroundRegions[region].Positions.Length];
                            for (int pix = 0; pix < tmpPoints.Length; pix++)
                            {
                                //Switch (horixontal and vertical is switched for color camera) if Camera is rotated 90 or 270
                                if (!m_chipRun.IsCameraRotated90or270Degrees())
                    {
                                tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.BackgroundRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.BackgroundRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                            }
                            else
                            {
                                    tmpPoints[pix].Y = (int)(chinfo.AnalysisDescription.BackgroundRegions[region].Positions[pix].X / pixRes.X + 0.5);
                                    tmpPoints[pix].X = (int)(chinfo.AnalysisDescription.BackgroundRegions[region].Positions[pix].Y / pixRes.Y + 0.5);
                                }
                            }
                            RasterizePolygon(tmpPoints, ref mask);
                        }
                        break;
                    }
            }

            // The returned mask keeps the full chamber size; TrimMask is the step that crops it.
            return mask;
        }

        /// <summary>rasterizes a polygon (assumes points are ordered!) 
        /// and connects them to the center of the chamber </summary>
        private void RasterizePolygon(System.Drawing.Point[] points, ref byte[,] mask)
        {
            // extreme values for the pixel locations
            int minX = 99999999, maxX = 0, minY = 99999999, maxY = 0;

            // Each vertex is joined to the next, and the last one back to the first, so a polygon
            // with n vertices gets n edges.
            int i;
            for (i = 0; i < points.Length; i++)
            {
                System.Drawing.Point startLine = new System.Drawing.Point();
                System.Drawing.Point endLine = new System.Drawing.Point();

                startLine.X = points[i].X;
                startLine.Y = points[i].Y;
                if (i < points.Length - 1)
                {
                    endLine.X = points[i + 1].X;
                    endLine.Y = points[i + 1].Y;
                }
                else // last point needs to be connected to the first one
                {
                    endLine.X = points[0].X;
                    endLine.Y = points[0].Y;
                }

                // Outline edges are drawn one pixel thick with grade 1, the value FloodFill stops
                // at and IsFillSeed treats as outline.
                int thickness = 1;
                byte grade = 1;
                RasterizeLine(mask, startLine, endLine, thickness, grade);

                // update extremes
                if (startLine.X < minX)
                    minX = startLine.X;
                // The bounding box comes from the vertices only; FindFillSeed limits its search to
                // it.
                if (startLine.X > maxX)
                    maxX = startLine.X;
                if (startLine.Y < minY)
                    minY = startLine.Y;
                if (startLine.Y > maxY)
                    maxY = startLine.Y;
            }

            // The fill starts at the midpoint of the bounding box when it lies inside the polygon
            // and off the outline. Otherwise the first such pixel in the bounding box is used.
            System.Drawing.Point pt = new System.Drawing.Point((minX + maxX) / 2, (minY + maxY) / 2);                         
            // When no pixel inside the polygon is left off the outline, no fill is made.
            if (FindFillSeed(points, mask, minX, maxX, minY, maxY, ref pt))
                FloodFill(pt, ref mask);
        }

        /// <summary> finds a pixel inside the polygon that is not on its outline, trying pt first </summary>
        private bool FindFillSeed(System.Drawing.Point[] points, byte[,] mask, int minX, int maxX, int minY, int maxY, ref System.Drawing.Point pt)
        {
            // The bounding-box midpoint is tried first, because for a convex polygon it is
            // normally inside and the raster scan is not needed.
            if (IsFillSeed(points, mask, pt.X, pt.Y))
                return true;
            // Scans the bounding box row by row, left to right, and returns the first pixel that
            // qualifies, writing it back through pt.
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    if (IsFillSeed(points, mask, x, y))
                    {
                        pt = new System.Drawing.Point(x, y);
                        return true;
                    }
                }
            }
            // Returns false when every pixel in the box is outside the mask, on an outline, or
            // outside the polygon, e.g. a polygon so thin its interior is all outline.
            return false;
        }

        /// <summary> true when (x, y) is inside the mask, not on an outline and inside the polygon </summary>
        private bool IsFillSeed(System.Drawing.Point[] points, byte[,] mask, int x, int y)
        {
            // Pixels already at 1 are excluded so the flood fill never starts on the outline,
            // where it could leak out.
            if (x < 0 || x >= mask.GetLength(1) || y < 0 || y >= mask.GetLength(0) || mask[y, x] == 1)
                return false;
            // Even-odd ray cast: each polygon edge crossed by a ray from (x, y) toward +X flips
            // the flag, so an odd count means inside.
            bool inside = false;
            // b trails a by one, starting at the last vertex, so the closing edge from the last
            // vertex to the first is tested too.
            for (int a = 0, b = points.Length - 1; a < points.Length; b = a++)
            {
                // An edge counts only when its end points lie on opposite sides of row y, which
                // also skips horizontal edges and avoids dividing by zero; the right side is the X
                // where the edge meets row y.
                if ((points[a].Y > y) != (points[b].Y > y) &&
                    x < (double)(points[b].X - points[a].X) * (y - points[a].Y) / (points[b].Y - points[a].Y) + points[a].X)
                    inside = !inside;
            }
            // Example: a square with corners (0,0),(10,0),(10,10),(0,10) and the point (5,5)
            // crosses only the right edge, giving one crossing and therefore inside.
            return inside;
        }


        /// <summary> flood filling algorithm </summary>
        private void FloodFill(System.Drawing.Point pt, ref byte[,] mask)
        {
            // if the edge was exceeded or the point was already considered
            // we return
            int nRows = mask.GetLength(0);
            // Recursive four-way fill that sets each reached cell to 1 and spreads left, up, right
            // and down until it meets cells already at 1; a neighbour is entered only when it is
            // in range and not yet 1, so each cell is set once.
            int nCols = mask.GetLength(1);
            // Out-of-range points end the recursion without writing, so a seed just outside the
            // mask leaves it unchanged.
            if (pt.X < 0 || pt.X >= nCols || pt.Y < 0 || pt.Y >= nRows)
                return;

            // set mask at current position
            mask[pt.Y, pt.X] = 1;

            // set mask at the left location
            if (pt.X > 0 && mask[pt.Y, pt.X - 1] != 1)
                FloodFill(new System.Drawing.Point(pt.X - 1, pt.Y), ref mask);
            
            // set mask at up location
            if (pt.Y > 0 && mask[pt.Y - 1, pt.X] != 1)
                FloodFill(new System.Drawing.Point(pt.X, pt.Y - 1), ref mask);


            // set mask at right location
            if (pt.X < nCols - 1 && mask[pt.Y, pt.X + 1] != 1)
                FloodFill(new System.Drawing.Point(pt.X + 1, pt.Y), ref mask);

            // set mask at down location
            if (pt.Y < nRows - 1 && mask[pt.Y + 1, pt.X] != 1)
                FloodFill(new System.Drawing.Point(pt.X, pt.Y + 1), ref mask);
        }

        /// <summary> trim the image-matching mask so that it just covers the polygon defined regions </summary>
        private byte[,] TrimMask(byte[,] mask, ref System.Drawing.Point cornerPt)
        {
            // cornerPt returns the top-left of the kept box in the source mask, so the caller can
            // map trimmed coordinates back by adding it.
            cornerPt.X = 0;
            cornerPt.Y = 0;
            // find first nonzero from top
            bool bxfound = false;
            int i, j;
            // A cell counts as marked when it is neither 0 nor 255; the first row holding such a
            // cell becomes the top edge.
            for (i = 0; i < mask.GetLength(0) && !bxfound; i++)
            {
                for (j = 0; j < mask.GetLength(1); j++)
                {
                    if (mask[i, j] != 0 && mask[i, j] != 255)
                    {
                        cornerPt.Y = i;
                        bxfound = true;
                        break;
                    }
                } 
            }
            // find first nonzero from left
            bxfound = false;
            // Scans column by column to find the leftmost marked column, independent of the row
            // found above.
            for (j = 0; j < mask.GetLength(1) && !bxfound; j++)
            {
                for (i = 0; i < mask.GetLength(0); i++)
                {
                    if (mask[i, j] != 0 && mask[i, j] != 255)
                    {
                        cornerPt.X = j;                        
                        bxfound = true;
                        break;
                    }
                }
            }
            // The bottom-right corner defaults to the last row and column, so a mask with no
            // marked cell keeps its full extent.
            System.Drawing.Point cornerPt2 = new System.Drawing.Point(mask.GetLength(1) - 1, mask.GetLength(0) - 1);
            // find first nonzero from bottom
            bxfound = false;
            // Scans rows upward from the bottom to find the last row holding a marked cell.
            for (i = mask.GetLength(0) - 1; i >= 0 && !bxfound; i--)
            {
                for (j = 0; j < mask.GetLength(1); j++)
                {
                    if (mask[i, j] != 0 && mask[i, j] != 255)
                    {
                        cornerPt2.Y = i;
                        bxfound = true;
                        break;
                    }
                }
            }
            // find first nonzero from right
            bxfound = false;
            // Scans columns leftward from the right edge to find the last marked column.
            for (j = mask.GetLength(1) - 1; j >= 0 && !bxfound; j--)
            {
                for (i = 0; i < mask.GetLength(0); i++)
                {
                    if (mask[i, j] != 0 && mask[i, j] != 255)
                    {
                        cornerPt2.X = j;
                        bxfound = true;
                        break;
                    }
                }
            }
            
            // create the trimmed image
            byte[,] trimmedMask = new byte[(cornerPt2.Y - cornerPt.Y + 1), (cornerPt2.X - cornerPt.X + 1)];
            // Copies the inclusive box, e.g. corners (3,2) and (7,5) give a 4-row by 5-column
            // result.
            for (i = cornerPt.Y; i <= cornerPt2.Y; i++)
            {
                for (j = cornerPt.X; j <= cornerPt2.X; j++)
                {
                    trimmedMask[i - cornerPt.Y, j - cornerPt.X] = mask[i, j];
                }
            }

            // With no marked cell the corners stay (0,0) and the full extent, so the result is a
            // full copy of the input.
            return trimmedMask;
        }

        /// <summary>
        /// Slides the mask over the image within ±searchRadius of initialPosition and returns the
        /// offset whose mask-weighted pixel sum is smallest (dark search) or largest (bright
        /// search).
        /// </summary>
        private System.Drawing.Point CorrelateMask(BMImage bmImage, byte[,] TrimmedImmunoRepoMask,
            System.Drawing.Point initialPosition, System.Drawing.Point searchRadius, bool lookingForDarkArea) 
        {
            // Pixel data is read as a flat row-major array, so pixel (row, col) sits at row *
            // width + col.
            ushort[] pixData = (ushort[])bmImage.PixelData;
            int cols = bmImage.size.Width;

            // If no offset beats the starting score, the method returns initialPosition.
            System.Drawing.Point optimalPoint = new System.Drawing.Point(initialPosition.X, initialPosition.Y);
            double minCorrelation;
            // The dark search starts with a huge value so the first window always replaces it; the
            // bright search starts at 0, so only a positive sum can win.
            if (lookingForDarkArea)
            {
                minCorrelation = 1.0E49; 
            }
            else
            {
                minCorrelation = 0;
            }

            
            int m, n;
            // Tests (2*rx+1)*(2*ry+1) offsets, e.g. a radius of (2,1) gives 5*3 = 15 placements,
            // each costing a full pass over the mask.
            for (m = -searchRadius.X; m <= searchRadius.X; m++)
            {
                for (n = -searchRadius.Y; n <= searchRadius.Y; n++)
                {
                    // A long sum keeps many byte-times-ushort products from overflowing.
                    long crrltn = 0;   
                    int i, j;
                    for (i = 0; i < TrimmedImmunoRepoMask.GetLength(0); i++)
                    {
                        // ii and jj are the image row and column under mask cell (i, j) at the
                        // current offset.
                        int ii = i + n + initialPosition.Y;

                        for (j = 0; j < TrimmedImmunoRepoMask.GetLength(1); j++)
                        {
                            int jj = j + m + initialPosition.X;
                            // Cells still at 255 are skipped, so only drawn cells weigh the pixels
                            // beneath them.
                            if (TrimmedImmunoRepoMask[i, j] != 255)
                            {
                                // One product is at most 254 * 65535, which fits in an int.
                                int tmp = TrimmedImmunoRepoMask[i, j] * pixData[ii * cols + jj];
                                crrltn = crrltn + tmp;
                            }
                        }
                    }
                    // Strict comparisons mean a tie keeps the earlier offset, scanning m from -rx
                    // and n from -ry.
                    if (minCorrelation > crrltn && lookingForDarkArea == true)
                    {
                        minCorrelation = crrltn;
                        optimalPoint.X = initialPosition.X + m;
                        optimalPoint.Y = initialPosition.Y + n;
                    }
                    else if (minCorrelation < crrltn && lookingForDarkArea == false)
                    {
                        minCorrelation = crrltn;
                        optimalPoint.X = initialPosition.X + m;
                        optimalPoint.Y = initialPosition.Y + n;
                    }
                }
            }

            return optimalPoint;
        }

        /// <summary> method to propose an edge (e.g., X and Y) from a given  mask and image </summary>
        private System.Drawing.Point CorrelateEdgeMask(BMImage bmImage, byte[,] TrimmedImmunoRepoMask,
            System.Drawing.Point initialPosition, System.Drawing.Point searchRadius)
        {
            // Same flat row-major pixel layout as in CorrelateMask.
            ushort[] pixData = (ushort[])bmImage.PixelData;
            int cols = bmImage.size.Width;

            System.Drawing.Point optimalPoint = new System.Drawing.Point(initialPosition.X, initialPosition.Y);
            // Starts at 0, so only a positive correlation can move the result away from
            // initialPosition.
            double minCorrelation = 0;


            int i, j;
            int m, n;
            // Offsets are scanned in the same order as CorrelateMask, and a tie again keeps the
            // earlier offset.
            for (m = -searchRadius.X; m <= searchRadius.X; m++)
            {
                for (n = -searchRadius.Y; n <= searchRadius.Y; n++)
                {
                    // The running sums of products, values, squares and the cell count give the
                    // Pearson correlation without a second pass.
                    double sy = 0;
                    double sm = 0;
                    double sp = 0;
                    double smp = 0;
                    double sm2 = 0;
                    double sp2 = 0;
                    double counter = 0;
                    for (i = 0; i < TrimmedImmunoRepoMask.GetLength(0); i++)
                    {
                        int ii = i + n + initialPosition.Y;
                        for (j = 0; j < TrimmedImmunoRepoMask.GetLength(1); j++)
                        {
                            int jj = j + m + initialPosition.X;
                            // Cells at 255 are left out of every sum, so counter holds only the
                            // drawn cells.
                            if (TrimmedImmunoRepoMask[i, j] != 255)
                            {
                                // Mask values act as the template signal and pixels as the
                                // observed signal in the correlation below.
                                double ym = (double)TrimmedImmunoRepoMask[i, j];
                                double yp = (double)pixData[ii * cols + jj];
                                sy = sy + ym * yp;
                                sm = sm + ym;
                                sp = sp + yp;
                                sm2 = sm2 + ym * ym;
                                sp2 = sp2 + yp * yp;
                                counter = counter + 1;
                            }
                        }
                    }

                    // Covariance of mask and pixels over the unmasked cells, divided by the square
                    // root of the product of both variances. A flat window gives a zero pixel
                    // variance and a non-finite score, and a NaN score never replaces the current best.
                    double correlation = (sy - sm * sp / counter) / System.Math.Sqrt((sm2 - sm * sm / counter) * (sp2 - sp * sp / counter));
                    // Because the score is normalized, bright and dark images score alike; only
                    // the pattern's shape decides.
                    if (minCorrelation < correlation)
                    {
                        minCorrelation = correlation;
                        optimalPoint.X = initialPosition.X + m;
                        optimalPoint.Y = initialPosition.Y + n;
                    }
                }
            }
            // The returned point is in image coordinates: initialPosition plus the winning offset.
            return optimalPoint;
        }


        /// <summary> this function is saving the wellMask (speckleLocations array) and the DimWellLocations
        /// array into a csv file. It is meant only for debugging the Immuno Repo algorithm </summary>
        private void SaveImmunoResultsForDebugging(bool[,] speckleLocations, string filenameSpeckles,
            ArrayList dimWellLocations, string filenameDimWells)
        {
            // save speckles
            StreamWriter sw = new StreamWriter(filenameSpeckles, false);
            // Both files are opened with append set to false, so earlier contents are replaced.
            int i;
            for (i = 0; i < speckleLocations.GetLength(0); i++)
            {
                int j;
                for (j = 0; j < speckleLocations.GetLength(1); j++)
                {
                    // Each set cell becomes one "row,column" line.
                    if (speckleLocations[i, j])
                    {
                        sw.Write(i);
                        sw.Write(",");
                        sw.Write(j);
                        sw.WriteLine();
                    }
                }
            }
            // The first file is closed before the second writer is assigned to sw.
            sw.Close();


            // save the dim locations
            sw = new StreamWriter(filenameDimWells, false);
            // Dim well points are written as "X,Y", the reverse of the row-first order used for
            // speckles.
            for (i = 0; i < dimWellLocations.Count; i++)
            {
                // Every element must be a boxed Point, or the cast throws.
                Point dimPt = (Point)dimWellLocations[i];
                sw.Write(dimPt.X);
                sw.Write(",");
                sw.Write(dimPt.Y);
                sw.WriteLine();
            }
            sw.Close();
        }


        /// <summary> initialize MCA manual post processing.  This is called at the start of auto calls of manual calls. </summary>
        public eAnalysisERROR InitialiseMCAManualGenotypingCalls(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            // output[0] is filled in place; the method returns nothing new.
            C1D2DInt manualMutationCalls = (C1D2DInt)output[0];
            ArrayList dim = new ArrayList();
            // New grids are sized X wells by Y wells and indexed [x, y].
            dim.Add(m_iNumXWells);
            dim.Add(m_iNumYWells);
            // Grids are created only where missing; existing grids are kept and then reset below.
            for (int i = 1; i < m_iNumColors; i++)
            {
                if (manualMutationCalls.m_data[i] == null)
                {
                    manualMutationCalls.m_data[i] = new C2DInt(dim);
                    manualMutationCalls.m_data[i].Init();
                }
            }
            // Every cell of every color from 1 up is set to -4, including cells of grids that held
            // earlier calls.
            for (int i = 1; i < m_iNumColors; i++)
            {
                for (int j = 0; j < m_iNumXWells; j++)
                {
                    for (int k = 0; k < m_iNumYWells; k++)
                    {
                        // CombineMCAAutoAndManualCallsIntoFinalCalls reads -4 as no manual call
                        // and falls back to the auto call.
                        manualMutationCalls.m_data[i].m_data[j, k] = -4;
                    }
                }
            }
            // Color index 0 is never touched.
            return eAnalysisERROR.eSUCCESS;
        }


        /// <summary> combine MCA auto calls and manual calls into final calls. </summary>
        public eAnalysisERROR CombineMCAAutoAndManualCallsIntoFinalCalls(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            // Inputs are expected in the order auto calls, manual calls, absolute Tm, with the
            // final-calls container at output[0].
            C1D2DInt autoCalls = (C1D2DInt)input[0];
            C1D2DInt manualCalls = (C1D2DInt)input[1];
            C1D2DDouble absTM = (C1D2DDouble)input[2];

            C1D2DInt finalCalls = (C1D2DInt)output[0];

            // pars[0] must be a boxed double, or the unboxing cast throws.
            double minAbsTm = (double)pars[0];

            ArrayList dim = new ArrayList();
            dim.Add(m_iNumXWells);
            dim.Add(m_iNumYWells);
            // Missing final-call grids are created the same way as in
            // InitialiseMCAManualGenotypingCalls.
            for (int i = 1; i < m_iNumColors; i++)
            {
                if (finalCalls.m_data[i] == null)
                {
                    finalCalls.m_data[i] = new C2DInt(dim);
                    finalCalls.m_data[i].Init();
                }
            }
            // Each well of each color from 1 up gets exactly one final value from the branches
            // below.
            for (int i = 1; i < m_iNumColors; i++)
            {
                for (int j = 0; j < m_iNumXWells; j++)
                {
                    for (int k = 0; k < m_iNumYWells; k++)
                    {
                        // A manual call other than -4 always wins; only -4 cells take the
                        // automatic path.
                        if (manualCalls.m_data[i].m_data[j, k] == -4)
                        {
                            // For Tm analysis a well whose Tm is below minAbsTm is forced to call
                            // 1, and the input auto-call grid is changed as well.
                            if( IsTmAnalysisType() ) 
                            {
                                // Example: with minAbsTm 70, a Tm of 72 keeps the auto call and a
                                // Tm of 65 turns it into 1.
                                if (absTM.m_data[i].m_data[j, k] >= minAbsTm)
                                {
                                    autoCalls.m_data[i].m_data[j, k] = (int)autoCalls.m_data[i].m_data[j, k]; 
                                }
                                else
                                {
                                    // This writes into the input autoCalls grid, so callers that
                                    // read it afterwards see the 1.
                                    autoCalls.m_data[i].m_data[j, k] = 1;
                                }
                                // In Tm mode the final call always mirrors the auto call as
                                // adjusted above.
                                finalCalls.m_data[i].m_data[j, k] = autoCalls.m_data[i].m_data[j, k];
                            }
                            else if (absTM.m_data[i].m_data[j, k] >= minAbsTm)
                            {
                                // Outside Tm mode a Tm at or above minAbsTm copies the auto call
                                // without changing it.
                                finalCalls.m_data[i].m_data[j, k] = autoCalls.m_data[i].m_data[j, k];
                            }
                            else
                            {
                                // Outside Tm mode a Tm below minAbsTm gives -1 rather than an auto
                                // call.
                                finalCalls.m_data[i].m_data[j, k] = -1;
                            }
                        }
                        else
                        {
                            // Manual calls pass through unchanged.
                            finalCalls.m_data[i].m_data[j, k] = manualCalls.m_data[i].m_data[j, k];
                        }
                    }
                }
            }
            return eAnalysisERROR.eSUCCESS;
        }

        /// <summary> compute the melting temp curve analysis mutation score. </summary>
        public eAnalysisERROR CalculateMutationScores(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            // fluoData is indexed [shot, color], each entry a per-well grid; melTmData holds one
            // Tm grid per color.
            C2D2DDouble fluoData = (C2D2DDouble)input[0];
            C1D2DDouble melTmData = (C1D2DDouble)input[1];

            C1D2DDouble mutationScores = (C1D2DDouble)output[0];

            // Score grids take their dimensions from the first shot's grid of the same color.
            for (int c = 1; c < m_iNumColors; c++)
            {
                C2DDouble tempData = fluoData.m_data[0, c];
                if (mutationScores.m_data[c] == null)
                {
                    // The cast to ZenrevioData_base is needed to reach Dim for sizing the new
                    // grid.
                    mutationScores.m_data[c] = new C2DDouble(((ZenrevioData_base)tempData).Dim);
                    mutationScores.m_data[c].Init();
                }
            }

            // baseTm is used as the temperature step per shot when converting temperatures to shot
            // indices.
            double baseTm = 0;
            double minTemp=0;
            double maxTemp=0;
            // The range call takes maximum first, then minimum, then step, so the argument order
            // differs from the names.
            m_chipRun.GetMeltingTemperatureRange(ref maxTemp, ref minTemp, ref baseTm);
            for (int color = 1; color < m_iNumColors; color++)
            {
                double assayMaxTemp = maxTemp;
                double assayMinTemp = minTemp;
                // Each color can narrow the chip-wide range to its own assay range, starting from
                // the chip's values.
                m_fw.MeltingTMRange(color, ref assayMinTemp, ref assayMaxTemp);
                // Converts temperatures to shot indices, e.g. minTemp 60, step 0.5, assay minimum
                // 65 gives index 10; clamped to at least 0.
                int startTmIdx = System.Math.Max(0, (int)((assayMinTemp-minTemp) / baseTm));
                // The end index is clamped to the last shot, so an assay maximum above the
                // recorded range cannot index past the data.
                int endTmIdx = System.Math.Min(m_iNumShoots-1, (int)((assayMaxTemp-minTemp) / baseTm));
                for (int i = 0; i < m_iNumYWells; i++)
                {
                    for (int j = 0; j < m_iNumXWells; j++)
                    {
                        // Copies one well's curve across all shots so the scoring method sees a
                        // plain array.
                        double[] fluo = new double[m_iNumShoots];
                        int tempShoot;
                        for (tempShoot = 0; tempShoot < m_iNumShoots; tempShoot++)
                        {
                            // Grids are indexed [x, y], so j (the X well) comes first and i (the Y
                            // well) second.
                            fluo[tempShoot] = fluoData.m_data[tempShoot, color].m_data[j, i];
                        }
                        double abTm = melTmData.m_data[color].m_data[j, i];
                        // Example: Tm 72.3, minTemp 60, step 0.5 gives 24.6, truncated to index
                        // 24.
                        int abTmIdx = (int)((abTm - minTemp) / baseTm); 
                        double mutationScore = 999;
                        // 999 marks an invalid Tm; such a well, or one whose Tm falls outside the
                        // assay window, scores 999 without calling the scoring method.
                        if (abTmIdx < startTmIdx || abTmIdx > endTmIdx || abTm == 999 )
                        {
                            mutationScore = 999;
                        }
                        else
                        {
                            // Returns a fraction in [0, 1], or -1 when the curve cannot be scored.
                            mutationScore = AsymmetryMeltingDerivativeCurve(fluo, startTmIdx, endTmIdx, abTmIdx);
                        }
                        // Scores are stored as fractions here and scaled in the second pass.
                        mutationScores.m_data[color].m_data[j, i] = mutationScore;
                    }
                }
            }

            // check if any wells have invalid abTm values. If it has then, assign 999 to corresponding mutation score.
            for (int color = 1; color < m_iNumColors; color++)
            {
                for (int i = 0; i < m_iNumYWells; i++)
                {
                    for (int j = 0; j < m_iNumXWells; j++)
                    {
                        // The second pass needs the Tm again to catch any 999 Tm that reached this
                        // point.
                        double abTm = melTmData.m_data[color].m_data[j, i];
                        // Only a valid, non-negative score is kept; the -1 returned by the scoring
                        // method also becomes 999 here.
                        if (abTm != 999 && mutationScores.m_data[color].m_data[j, i] != 999 && mutationScores.m_data[color].m_data[j, i] >= 0)
                        {
                            // Converts the fraction to a percentage, e.g. 0.42 becomes 42, the
                            // scale MakeAutoMutationCalls compares against.
                            mutationScores.m_data[color].m_data[j, i] = mutationScores.m_data[color].m_data[j, i] * 100;
                        }
                        else
                        {
                            // 999 is the single invalid marker stored in the output.
                            mutationScores.m_data[color].m_data[j, i] = 999; 
                        }
                    }
                }
            }
            
            return eAnalysisERROR.eSUCCESS;
        }

        /// <summary> This function evaluates the asymmetry of the melting derivative curve to decide mutation type </summary>
        private double AsymmetryMeltingDerivativeCurve(double[] x, int start, int end, int tmIdx)
        {
            // -1 is returned for every case that cannot be scored, and CalculateMutationScores
            // turns it into 999.
            double mutationScore = -1; //initialize to invalid score
            //Check the range of index tmIdx
            if (tmIdx < start || tmIdx > end)
                return mutationScore;
            // start must be at least 1 so the baseline has a sample, and end must leave room
            // before the last index.
            if (start < 1 || end > x.Length - 2)
                return mutationScore;
            // Step 1: get a baseline from background signal and noise range of the well
            int n = 0;
            double sum = 0;
            double sumsq = 0;
            // Shots before start are treated as background, giving the baseline mean and spread.
            for (n = 0; n < start; n++)
            {
                sum += x[n];
                sumsq += x[n] * x[n];
            }
            // start is at least 1 here, so the division is defined.
            double avg = sum / start;
            // Population standard deviation: sqrt(mean of squares minus squared mean).
            double std = System.Math.Sqrt((sumsq - start * avg * avg) / start);

            // Step 2: trace out small peak on both sides of abTm if avaiable
            double TM = x[tmIdx];
            // n0 is the Tm index the two walks start from.
            int n0 = tmIdx;

            // Step 3: Isolate the small left peak in the range
            double threshold = System.Math.Max(avg + 3 * std, 0.1 * TM);  // baseline mutation threshold
            // left and right hold the summed signal on each side of the Tm, both counting x[n0].
            double left = 0;
            double right = 0;

            // move to left until left is below the threshold
            for (n = n0; n >= start; n--)
            {
                // The left walk stops at the first value below the threshold or after start, so n
                // ends one step past the last summed index.
                if (x[n] < threshold)
                    break;
                // Example: threshold 10 with x[10]=100, x[9]=60, x[8]=5 gives left 160 and stops
                // with n at 8.
                left += x[n];
            }

            // Step 4: Isolate the small right peak in the range
            int sideLen = n0 - n;
            // move to right until right is below the threshold
            for (n = n0; n <= System.Math.Min(n0 + sideLen, x.Length - 1); n++)
            {
                // The right walk covers at most as many points as the left walk did, so the two
                // sides are compared over equal widths.
                if (x[n] < threshold)
                    break;
                // Continuing the example: sideLen 2 lets n run 10..12; with x[11]=30 and x[12]=20,
                // right is 150.
                right += x[n];
            }

            // Step 5: calculate the mutation score
            if ((left + right) > 0)
            {
                // Left share of the total, e.g. 160 / (160 + 150) ≈ 0.516; a symmetric peak scores
                // about 0.5.
                mutationScore = (left) / (left + right);
                // The clamps keep the score in [0, 1].
                mutationScore = System.Math.Max(mutationScore, 0);
                mutationScore = System.Math.Min(mutationScore, 1);
            }

            return mutationScore;
        }

        /// <summary> generate auto calls for melting curve analysis based on mutation scores  </summary>
        public eAnalysisERROR MakeAutoMutationCalls(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            // Output grids are indexed [x, y], like the score grids they are read from.
            C1D2DInt autoMutationCalls = (C1D2DInt)output[0];
            C1D2DDouble mutationScores = (C1D2DDouble)input[0];
            // pars[0] must be a boxed int; it is compared with scores on the percentage scale,
            // e.g. 60.
            int cutoff = (int)pars[0];

            // Missing call grids are sized from the matching score grid of the same color.
            for (int c = 1; c < m_iNumColors; c++)
            {
                C2DDouble tempData = mutationScores.m_data[c];
                if (autoMutationCalls.m_data[c] == null)
                {
                    autoMutationCalls.m_data[c] = new C2DInt(((ZenrevioData_base)tempData).Dim);
                    autoMutationCalls.m_data[c].Init();
                }

            }
            for (int k = 1; k < m_iNumColors; k++)
            {
                for (int i = 0; i < m_iNumYWells; i++)
                {
                    for (int j = 0; j < m_iNumXWells; j++)
                    {
                        // A score at or above the cutoff gives 1, otherwise 0; a 999 score is at
                        // or above any cutoff up to 999 and so yields 1.
                        if (mutationScores.m_data[k].m_data[j, i] >= cutoff)
                        {
                            autoMutationCalls.m_data[k].m_data[j, i] = 1;
                        }
                        else
                        {
                            autoMutationCalls.m_data[k].m_data[j, i] = 0;
                        }
                    }
                }
            }
            return eAnalysisERROR.eSUCCESS;
        }


        /// <summary> Call from front end to calculate the normalized derivative of entire chip </summary>
        public eAnalysisERROR CalculateDerivative(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            // Inputs are fluorescence and a per-well data filter; the four outputs are derivative,
            // absolute Tm, melt amplitude and peak positions, all filled by TmAlgorithm.
            C2D2DDouble fluo = (C2D2DDouble)input[0];
            C2DString dataFilter = (C2DString)input[1];
            C2D2DDouble deriv = (C2D2DDouble)output[0];
            C2DDouble absTM = (C2DDouble)output[1];
            C2DDouble meltAmp = (C2DDouble)output[2];
            C2D2DDouble peakPos = (C2D2DDouble)output[3];

            // Each parameter is optional: a missing or wrongly typed entry makes the cast or index
            // throw, and the catch keeps the default.
            double smoothing = 0.5;
            // smoothing is a temperature width in the same units as the melting range.
            try { smoothing = (double)pars[0]; }
            catch { smoothing = 0.5; }
            int detectionType = 1;
            // detectionType is read but not passed to TmAlgorithm.
            try { detectionType = (int)pars[1]; }
            catch { }
            int dataMode = 2;
            try { dataMode = (int)pars[2]; }
            catch { dataMode = 2; }
            // The value is unboxed as int, so a boxed double here also falls back to 3.
            double filterPeakTemp = 3;
            // filterPeakTemp sets the peak-filter window width below.
            try { filterPeakTemp = (int)pars[3]; }
            catch { filterPeakTemp = 3; }
            // isLowTempOrder is passed straight to TmAlgorithm.
            bool isLowTempOrder = false;
            try { isLowTempOrder = (bool)pars[4]; }
            catch { isLowTempOrder = false; }

            //generate input params
            double assayRegion = 0;
            double minTemp=0;
            double maxTemp=0;
            // assayRegion is the temperature step per shot and divides every width below.
            m_chipRun.GetMeltingTemperatureRange(ref maxTemp, ref minTemp, ref assayRegion);

            // Example: smoothing 0.5 and step 0.1 give 0.5 / 0.1 * 2 + 0.5 = 10.5, truncated to a
            // derivative half width of 10 shots.
            int cHalfWidthDerivative = (int)(smoothing / assayRegion * 2.0 + 0.5);
            // The bin width is the smoothing width in shots, e.g. 5 in the same example.
            double cBinWidth = smoothing / assayRegion;
            // Example: 3 degrees with step 0.1 gives 3 * 0.5 / 0.1 + 0.5 = 15.5, i.e. a half
            // window of 15 shots.
            int nFilterHalfWindow = (int)(filterPeakTemp * 0.5 / assayRegion + 0.5);
            // The lower bound of 2 is applied first, so when the shot count is below 4 the upper
            // bound wins.
            nFilterHalfWindow = System.Math.Max(nFilterHalfWindow, 2);
            // The half window never exceeds half the shot count, so the full window fits in the
            // curve.
            nFilterHalfWindow = System.Math.Min(nFilterHalfWindow, m_iNumShoots / 2);
            int nMoveWindow = nFilterHalfWindow;
            int nWindowLeftHalfWidth = nFilterHalfWindow;
            int nWindowRightHalfWidth = nFilterHalfWindow;
            int numPeaks = 1;
            int numSlope = dataMode;
            // Both analysis-type flags are read once here and passed to TmAlgorithm's constructor.
            bool isTM = IsTmAnalysisType();
            bool isDiploideProbe = IsGenotypingDiploidUnlabeledProbeMethod();


            // TmAlgorithm receives the chip, wrapper, framework, grid sizes and temperature range.
            TmAlgorithm alg = new TmAlgorithm(m_chipRun, m_chiprunWrapper,
                m_fw, m_iNumShoots, m_iNumColors, m_iNumXWells, m_iNumYWells,
                minTemp, maxTemp, assayRegion, isLowTempOrder, isDiploideProbe, isTM);
            // Initialize must be called before CalculateDerivative; the window widths are passed
            // by ref.
            alg.Initialize(cHalfWidthDerivative, cBinWidth, numPeaks, numSlope,
                ref nWindowLeftHalfWidth, ref nWindowRightHalfWidth);


            // Assay selection is only worked out outside Tm analysis and outside standard
            // hierarchical clustering; otherwise -1 and null are passed on.
            bool enableDataFiltering = IsStandardHierarchicalClusteringMethod();
            int selectedAttributeIndex = -1;
            bool[] mappedSelectedAttributes = null;
            // In the other cases selectedAttributeIndex stays -1 and mappedSelectedAttributes
            // stays null.
            if (!IsTmAnalysisType() && !enableDataFiltering)
            {
                // The selected inlet is mapped to an image index so it matches the layout of the
                // fluorescence data.
                int inletIndex = GetSelectedAttributeIndex();
                selectedAttributeIndex = GetImageIndexFromReagentInletIndex(inletIndex);
                mappedSelectedAttributes = GetMappedDirtyAssayFlags();
                // With no stored assay flags, every assay is treated as selected.
                if (mappedSelectedAttributes == null)
                {
                    // The fallback has one flag per X well.
                    int numAssays = m_iNumXWells;
                    mappedSelectedAttributes = new bool[numAssays];
                    for (int i = 0; i < numAssays; i++)
                    {
                        mappedSelectedAttributes[i] = true;
                    }
                }
            }
            
            
            // All results are written by TmAlgorithm into the containers taken from output.
            alg.CalculateDerivative(selectedAttributeIndex, mappedSelectedAttributes, fluo, dataFilter,
                deriv, peakPos, absTM, meltAmp);

            return eAnalysisERROR.eSUCCESS;
        }

        /// <summary> assay attributes are only available for non-tabular formats and ReagentInlets are arranged from bottom
        /// to top, not left to write. To align assay index, must do mapping from selected Attribute (inlet index) maps to n
        /// appropriate image index </summary>
        private bool[] GetMappedDirtyAssayFlags()
        {
            // A null chip run returns null, which makes CalculateDerivative fall back to all-true
            // flags.
            Pelmemex.VelnoRia.Common.IParameterStore ipStore = this.m_chipRun;
            if (ipStore == null)
                return null;

            // The assay attribute parameter holds one selection flag per reagent inlet.
            Pelmemex.VelnoRia.Common.Parameter p = ipStore.Params[Pelmemex.VelnoRia.Common.BaseParameters.CHIP_ASSAY_ATTRIBUTES];
            if (p == null)
                return null;

            // The result has one slot per inlet, filled in image order rather than inlet order.
            bool[] mappedSelectedAttributes = new bool[p.SelectionValues.Count];
            for (int assayIdx = 0; assayIdx < p.SelectionValues.Count; assayIdx++)
            {
                // Each inlet flag is written at the image index its inlet maps to, so the array
                // can be read by image index.
                int imageIdx = GetImageIndexFromReagentInletIndex(assayIdx);
                mappedSelectedAttributes[imageIdx] = (bool)p.SelectionValues[assayIdx];
            }

            // Slots whose index no inlet maps to stay false.
            return mappedSelectedAttributes;  
        }

        /// <summary> convert selected ReagentInlet index into associated image index. </summary>
        private int GetImageIndexFromReagentInletIndex(int inletIndex)
        {
            // Only the bay index is returned; the sub-bay index is discarded.
            int imgBayIdx = -1;
            int imgSubBayIdx = -1;

            // A negative inlet index yields -1 without querying the chip.
            if (inletIndex < 0)
            {
                return -1;
            }
            else
            {

                // The lookup reports success through its return value, and the out values are used
                // only when it succeeds.
                bool isValid = m_fw.m_chipRun.ChamberInletIndexToImageIndex(
                    1, // any image should do for the sake of converting from inlet to image idx
                    inletIndex + 1, //chamberAssayIds are 1 based 
                    out imgBayIdx, out imgSubBayIdx
                    );

                // A failed lookup returns -1, the same value as a negative input.
                if (isValid)
                {
                    return imgBayIdx;
                }
                else
                {
                    return -1;
                }
            }
        }





        /// <summary>
        /// True only when the application data is melting-curve data whose analysis object is Tm
        /// analysis; false for any other data or a missing analysis object.
        /// </summary>
        private bool IsTmAnalysisType()
        {
            // The as cast yields null for other application-data types, which leads to false.
            MeltingCurveAppData appData = m_chipRun.ApplicationData as MeltingCurveAppData;
            if (appData != null)
            {
                MeltingCurveAnalysis analysisObject = appData.GetAnalysisObject();
                // The analysis object is checked for null before its type is read.
                if ((analysisObject != null) && (analysisObject.AnalysisType == MeltingCurveAnalysisType.TmAnalysis))
                {
                    return true;
                }
            }

            return false;
        

        }

        /// <summary>
        /// True only for Tm analysis configured for two peaks.
        /// </summary>
        private bool IsTmAnalysisDualPeaks()
        {
            MeltingCurveAppData appData = m_chipRun.ApplicationData as MeltingCurveAppData;
            if (appData != null)
            {
                MeltingCurveAnalysis analysisObject = appData.GetAnalysisObject();
                if ((analysisObject != null) && (analysisObject.AnalysisType == MeltingCurveAnalysisType.TmAnalysis))
                {
                    MeltingCurveTMAnalysis meltingCurveTMAnalysisObj = analysisObject as MeltingCurveTMAnalysis;
                    // The cast is reached only after the type check above confirms Tm analysis.
                    if (meltingCurveTMAnalysisObj.NumberOfPeaks == 2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns false only for genotyping-diploid analysis using standard hierarchical
        /// clustering; every other case, including non-melting-curve data, returns true.
        /// </summary>
        private bool IsGenotypingDiploidUnlabeledProbeMethod()
        {
            MeltingCurveAppData appData = m_chipRun.ApplicationData as MeltingCurveAppData;
            if (appData != null)
            {
                MeltingCurveAnalysis analysisObject = appData.GetAnalysisObject();
                // Any analysis type other than genotyping diploid skips this block and reaches the
                // true at the end.
                if ((analysisObject != null) && (analysisObject.AnalysisType == MeltingCurveAnalysisType.GenotypingDiploid))
                {
                    MeltingCurveGenotypingDiploidAnalysis meltingCurveAnalysisObject = analysisObject as MeltingCurveGenotypingDiploidAnalysis;
                    if ( (meltingCurveAnalysisObject != null)  &&
                        (meltingCurveAnalysisObject.MeltingCurveGenotypingAnalysisMethod == 
                            MeltingCurveGenotypingAnalysisMethod.STANDARD_HIERARCHICAL_CLUSTERING) )
                    {
                        return false;
                    }
                }
            }

            // Reached for every case other than the one excluded above.
            return true;
        }

    }

}
