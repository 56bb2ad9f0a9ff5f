/*
 * Finds chamber positions on a 16-bit image held in a native image object, then measures each
 * chamber box there. FindWellsFromBMImage starts from one of three sources: predictions, the
 * previous result, or the chamber regions assigned in m_pPre. It can shift the whole grid to its
 * brightest offset, then move each chamber to its brightest nearby box, and keeps the outcome in
 * m_foundWellX/Y for the next call. FindWellsFromBMImageUseReference copies positions from another
 * result instead. Both need LoadImage to succeed first, and both end in BoxDataFromImage.
 * CornerPoint and MaxDeviationFromFitting analyse per-chamber curves through native helpers, using
 * buffers they free themselves.
 */
using System;
using System.Runtime.InteropServices;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp
{
    public partial class ChipRunWrapper
    {
        /// <summary>
        /// Predictions are used only when their shape is exactly [YDWellNum, XDWellNum].
        /// </summary>
        private int[,] m_predictedWellX;//[row, column], top-left pixel of each chamber
        private int[,] m_predictedWellY;
        private int[,] m_foundWellX;//[x, y], positions of the last reference image
        private int[,] m_foundWellY;

        /// <summary>
        /// Stores the given arrays themselves, not copies. While their shape matches, they take
        /// priority over every other start in FindWellsFromBMImage.
        /// </summary>
        public void InputPredictedWellLocations(int[,] pDX, int[,] pDY)
        {
            m_predictedWellX = pDX;
            m_predictedWellY = pDY;
        }

        /// <summary>
        /// Fails for a null or non-16-bit image, or while m_pPre is null. The native image object
        /// is allocated once and then reused, with only its pixels replaced.
        /// </summary>
        unsafe private bool LoadImage(BMImage pImage)
        {
            ushort[] pixels = pImage == null ? null : pImage.PixelData as ushort[];
            if (pixels == null || m_pPre == null)
                return false;
            if (m_pImage == null)
                m_pImage = NativeMethods.CSingleImage_Constructor((CSingleImage*)NativeMethods.New((uint)sizeof(CSingleImage)));
            NativeMethods.CSingleImage_SetImage(m_pImage, pixels, pImage.size.Width, pImage.size.Height);
            return true;
        }

        /// <summary>
        /// Sums the box means of every step-th chamber in both x and y, shifted by (dx, dy). The
        /// box has the chamber size from m_pPre.
        /// </summary>
        unsafe private double SumOfBoxMeans(int[,] wx, int[,] wy, int dx, int dy, int step)
        {
            double sum = 0;
            for (int x = 0; x < wx.GetLength(0); x += step)
                for (int y = 0; y < wx.GetLength(1); y += step)
                    sum += NativeMethods.CSingleImage_BoxMean(m_pImage, wx[x, y] + dx, wy[x, y] + dy, m_pPre->XWellWidth, m_pPre->YWellWidth);
            return sum;
        }

        //bFirstReference: start from the chamber regions (else from the last reference image's positions);
        //bCorrelate: shift the whole grid to the brightest match; bRefine: move each chamber to its brightest box nearby.
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindWellsFromBMImage(BMImage pImage, C2DBoxData pOutput, int interpolation, [MarshalAs(UnmanagedType.U1)] bool bFirstReference,
            [MarshalAs(UnmanagedType.U1)] bool bCorrelate, [MarshalAs(UnmanagedType.U1)] bool bRefine)
        {
            if (!LoadImage(pImage))
                return false;
            int nx = m_pPre->XDWellNum, ny = m_pPre->YDWellNum, x, y;
            int[,] wx = new int[nx, ny], wy = new int[nx, ny];
            // Prediction arrays are [row, column], so their first dimension must equal ny.
            bool bPredicted = m_predictedWellX != null && m_predictedWellX.GetLength(0) == ny && m_predictedWellX.GetLength(1) == nx;
            if (!bPredicted && m_pPre->WellX == null && m_foundWellX == null)
                return false;
            for (x = 0; x < nx; x++)
            {
                for (y = 0; y < ny; y++)
                {
                    if (bPredicted)
                    {
                        wx[x, y] = m_predictedWellX[y, x];
                        wy[x, y] = m_predictedWellY[y, x];
                    }
                    else if ((!bFirstReference || m_pPre->WellX == null) && m_foundWellX != null && m_foundWellX.GetLength(0) == nx && m_foundWellX.GetLength(1) == ny)
                    {
                        wx[x, y] = m_foundWellX[x, y];
                        wy[x, y] = m_foundWellY[x, y];
                    }
                    else if (m_pPre->WellX != null)
                    {
                        // Assigned regions are stored flat, row by row, at index y * nx + x.
                        wx[x, y] = m_pPre->WellX[y * nx + x];
                        wy[x, y] = m_pPre->WellY[y * nx + x];
                    }
                }
            }

            if (bCorrelate)
            {
                // The search radius is half the smaller chamber side. For example, a 12 x 10
                // chamber gives r = 5, which means 11 x 11 shifts, each scored over the sampled
                // chambers.
                int r = Math.Max(1, Math.Min(m_pPre->XWellWidth, m_pPre->YWellWidth) / 2), bestX = 0, bestY = 0;
                // Large grids are sampled more sparsely. For example, 20000 chambers give
                // sqrt(10), truncated to 3, so every third x and y is scored.
                int step = Math.Max(1, (int)Math.Sqrt(nx * ny / 2000.0));
                double best = double.MinValue;
                for (int dx = -r; dx <= r; dx++)
                {
                    for (int dy = -r; dy <= r; dy++)
                    {
                        double s = SumOfBoxMeans(wx, wy, dx, dy, step);
                        // Strict > keeps the first best shift on ties, in the scan order dx then
                        // dy, starting from -r.
                        if (s > best)
                        {
                            best = s;
                            bestX = dx;
                            bestY = dy;
                        }
                    }
                }
                for (x = 0; x < nx; x++)
                    for (y = 0; y < ny; y++)
                    {
                        wx[x, y] += bestX;
                        wy[x, y] += bestY;
                    }
            }

            if (bRefine)
            {
                // Each chamber searches its own square of half side interpolation / 2 (at least
                // 1), independently of its neighbours.
                int r = Math.Max(1, interpolation / 2);
                for (x = 0; x < nx; x++)
                {
                    // Cancellation is checked once per column. Returning here leaves the stored
                    // found positions and pOutput untouched.
                    if (raise_CancellationPendingEvent())
                        return false;
                    raise_ReportProgressEvent(x * 100 / nx, "Finding wells");
                    for (y = 0; y < ny; y++)
                    {
                        int bx = wx[x, y], by = wy[x, y];
                        double best = double.MinValue;
                        for (int dx = -r; dx <= r; dx++)
                            for (int dy = -r; dy <= r; dy++)
                            {
                                // The search is centred on the chamber's start position, not on
                                // the best box found so far.
                                double m = NativeMethods.CSingleImage_BoxMean(m_pImage, wx[x, y] + dx, wy[x, y] + dy, m_pPre->XWellWidth, m_pPre->YWellWidth);
                                if (m > best)
                                {
                                    best = m;
                                    bx = wx[x, y] + dx;
                                    by = wy[x, y] + dy;
                                }
                            }
                        wx[x, y] = bx;
                        wy[x, y] = by;
                    }
                }
            }
            // Stored before the output is written, so the next call with bFirstReference false
            // starts from these positions.
            m_foundWellX = wx;
            m_foundWellY = wy;

            // Only the part that overlaps pOutput is written. Negative positions are floored to 0
            // for the ushort fields, and missing boxes are created.
            for (x = 0; x < Math.Min(nx, pOutput.m_data.GetLength(0)); x++)
            {
                for (y = 0; y < Math.Min(ny, pOutput.m_data.GetLength(1)); y++)
                {
                    if (pOutput.m_data[x, y] == null)
                        pOutput.m_data[x, y] = new CBoxData();
                    pOutput.m_data[x, y].wellx = (ushort)Math.Max(0, wx[x, y]);
                    pOutput.m_data[x, y].welly = (ushort)Math.Max(0, wy[x, y]);
                }
            }
            raise_ReportProgressEvent(100, "Finding wells");
            // Statistics are measured at the positions just written.
            return BoxDataFromImage(m_pImage, pOutput, true);
        }

        //the chambers sit where the reference image's chambers were found
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool FindWellsFromBMImageUseReference(BMImage pImage, C2DBoxData pReference, C2DBoxData pOutput, int interpolation)
        {
            // Copies positions only; m_foundWellX/Y are not updated. Output boxes with no
            // reference entry keep their current position, or stay null and are then skipped by
            // BoxDataFromImage.
            if (pReference == null || !LoadImage(pImage))
                return false;
            for (int x = 0; x < Math.Min(pReference.m_data.GetLength(0), pOutput.m_data.GetLength(0)); x++)
            {
                for (int y = 0; y < Math.Min(pReference.m_data.GetLength(1), pOutput.m_data.GetLength(1)); y++)
                {
                    if (pReference.m_data[x, y] == null)
                        continue;
                    if (pOutput.m_data[x, y] == null)
                        pOutput.m_data[x, y] = new CBoxData();
                    pOutput.m_data[x, y].wellx = pReference.m_data[x, y].wellx;
                    pOutput.m_data[x, y].welly = pReference.m_data[x, y].welly;
                }
            }
            return BoxDataFromImage(m_pImage, pOutput, true);
        }

        //bUseOutputPositions: measure at the positions already in pOutput, else at the assigned chamber regions
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool BoxDataFromImage(CSingleImage* pImage, C2DBoxData pOutput, [MarshalAs(UnmanagedType.U1)] bool bUseOutputPositions)
        {
            if (pImage == null || pImage->Pixels == null || m_pPre == null)
                return false;
            if (!bUseOutputPositions && m_pPre->WellX == null)
                return false;
            // The chamber and background box sizes are floored at 1.
            int w = Math.Max(1, m_pPre->XWellWidth), h = Math.Max(1, m_pPre->YWellWidth), bg = Math.Max(1, m_pPre->BoxSize);
            // The native statistics are read back from this buffer in the order used below.
            double* s = stackalloc double[8];
            for (int x = 0; x < pOutput.m_data.GetLength(0); x++)
            {
                for (int y = 0; y < pOutput.m_data.GetLength(1); y++)
                {
                    CBoxData box = pOutput.m_data[x, y];
                    // When output positions are used, a missing box has no position and is
                    // skipped. Otherwise it is created and placed from the assigned regions.
                    if (box == null)
                    {
                        if (bUseOutputPositions)
                            continue;
                        box = pOutput.m_data[x, y] = new CBoxData();
                    }
                    if (!bUseOutputPositions)
                    {
                        // Boxes beyond the assigned grid are created but neither placed nor
                        // measured.
                        if (x >= m_pPre->XDWellNum || y >= m_pPre->YDWellNum)
                            continue;
                        box.wellx = (ushort)Math.Max(0, m_pPre->WellX[y * m_pPre->XDWellNum + x]);
                        box.welly = (ushort)Math.Max(0, m_pPre->WellY[y * m_pPre->XDWellNum + x]);
                    }
                    // wellx - bg is computed as an int, so the floor at 0 applies before the cast.
                    // For example, wellx 5 and bg 8 give 0.
                    box.bkgndx = (ushort)Math.Max(0, box.wellx - bg);
                    box.bkgndy = (ushort)Math.Max(0, box.welly - bg);
                    box.bwellfound = NativeMethods.CSingleImage_BoxStatistics(pImage, box.wellx, box.welly, w, h, bg, s) != 0;
                    // A failed measurement clears bwellfound and keeps the box's earlier
                    // statistics.
                    if (!box.bwellfound)
                        continue;
                    box.ave = ToUShort(s[0]);
                    box.median = ToUShort(s[1]);
                    box.stderrWell = ToUShort(s[2]);
                    box.min = ToUShort(s[3]);
                    box.max = ToUShort(s[4]);
                    box.aveBg = ToUShort(s[5]);
                    box.stderrBg = ToUShort(s[6]);
                    // Quality is the well mean minus the background mean, in units of the
                    // background standard error, with the divisor floored at 1. For example, 1200,
                    // 200 and 50 give 20. A box darker than its background gets 0.
                    box.quality = ToUShort((s[0] - s[5]) / Math.Max(1.0, s[6]));
                }
            }
            return true;
        }

        private static ushort ToUShort(double d)
        {
            // Rounds half up and clamps to 0..65535, so out-of-range statistics saturate instead
            // of wrapping.
            return (ushort)Math.Max(0.0, Math.Min(65535.0, d + 0.5));
        }

        unsafe private void StrToLPSTR(string str, sbyte* pStr, int nLength)
        {
            // Writes at most nLength - 1 characters plus a terminating zero, keeping the low byte
            // of each char. For example, "ABCDE" with nLength 4 becomes "ABC".
            int n = Math.Min(str.Length, nLength - 1);
            for (int i = 0; i < n; i++)
                pStr[i] = (sbyte)str[i];
            pStr[n] = 0;
        }

        //outliers receive each curve's corner point (the shot where it leaves its baseline, 0 when it never does),
        //pw_ratios the ratio of its end level to its start level
        public unsafe void CornerPoint(int iStartShot, int iNumShots, int maxDev, C2D2DDouble ratio, C1D2DInt outliers, C1D2DDouble pw_ratios)
        {
            // The curve length is cut to the shots that exist after iStartShot. For example, 40
            // shots, start 30 and 20 asked give 10.
            int n = Math.Min(iNumShots, m_iNumShoots - iStartShot);
            if (n < 1)
                return;
            // One native buffer is reused for every curve and freed after all the loops.
            double* pCurve = (double*)NativeMethods.Alloc((uint)(n * sizeof(double)));
            // The colour index starts at 1, so colour 0 gets no corner point or ratio.
            for (int i = 1; i < m_iNumColors; i++)
            {
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        for (int j = 0; j < n; j++)
                            pCurve[j] = ratio.m_data[iStartShot + j, i].m_data[x, y];
                        double endRatio;
                        int corner = NativeMethods.CtCornerPointCpp(n, pCurve, maxDev, &endRatio);
                        // The native corner index is relative to the curve. For example, corner 4
                        // with start shot 30 is stored as 34.
                        outliers.m_data[i].m_data[x, y] = corner > 0 ? corner + iStartShot : 0;
                        pw_ratios.m_data[i].m_data[x, y] = endRatio;
                    }
                }
            }
            NativeMethods.Free(pCurve);
        }

        //the largest distance of v[0 .. iEnd - iStart) from its least squares line
        public unsafe void MaxDeviationFromFitting(double[] v, int iStart, int iEnd, ref double err)
        {
            // Reads v from index 0 for iEnd - iStart values, at most v.Length. Fewer than 2 points
            // leave err at 0.
            int n = Math.Min(iEnd - iStart, v.Length);
            err = 0;
            if (n < 2)
                return;
            double* x = (double*)NativeMethods.Alloc((uint)(n * 8));
            double* y = (double*)NativeMethods.Alloc((uint)(n * 8));
            double* p = (double*)NativeMethods.Alloc(2 * 8);
            for (int i = 0; i < n; i++)
            {
                // The abscissae are the sample indices 0..n-1. p receives the intercept p[0] and
                // the slope p[1], as they are read below.
                x[i] = i;
                y[i] = v[i];
            }
            NativeMethods.LSFPRegression(n, x, y, p, 1);
            for (int i = 0; i < n; i++)
                err = Math.Max(err, Math.Abs(v[i] - p[0] - p[1] * i));
            NativeMethods.Free(x);
            NativeMethods.Free(y);
            NativeMethods.Free(p);
        }
    }
}
