// The project's native analysis library behind ChipRunWrapper, rewritten as managed code (none of the C++ exists and
// nothing is imported): memory, the text run-log reader, well-finding set-up (corners to chamber regions), chamber box
// statistics, Ct threshold crossing, baseline removal with thresholds, polynomial, 5-parameter logistic and
// Savitzky-Golay fits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp
{
    public struct CPoint
    {
        public int x;
        public int y;
    }

    public struct CFindWellPars
    {
        public int realTimeAnalysis, FreeRunUsed, RemovePhosphorscence, UseUniformWeights;
        public int XWellNum, YWellNum, ChipModelType, XBlockNum, YBlockNum, TailOfChannel, StartOfChannel;
        public int XChipCornerPosition, YChipCornerPosition, XChipCornerRegionSize, YChipCornerRegionSize;
        public int WellXSize, WellYSize, WellBodyShiftInX, WellBodyShiftInY, XOffsetToWellBodyLeft, YOffsetToWellBodyTop;
    }

    // Chamber layout of the chip in the image. WellX/WellY hold the top-left pixel of each chamber box, [y * XDWellNum + x].
    public unsafe struct CDAPrerequisite
    {
        public int XDWellNum, YDWellNum, XWellWidth, YWellWidth, XWellGap, YWellGap, XImgSize, YImgSize;
        public int XOffsetToWellBodyLeft, YOffsetToWellBodyTop, BoxSize;
        public int XWellMapping, XWellMappingOffset, YWellMapping, YWellMappingOffset;
        public int NumCorners;
        public CPoint* Corners;
        public int* WellX;
        public int* WellY;
    }

    public unsafe struct CTextLogFileReader
    {
        public int NumberOfFrames;
        public int NumberOfChannels;
        public sbyte* DyeSmallestNames;
        public sbyte* ReferenceSmallestNames;
        public sbyte* TargetSmallestNames;
        public int* SpotIsPresent;
    }

    // One 16-bit grey image held for box measurement.
    public unsafe struct CSingleImage
    {
        public void* reportProgressFunc;
        public void* cancel;
        public ushort* Pixels;
        public int Width;
        public int Height;
    }

    internal static unsafe class NativeMethods
    {
        private const int NameLength = 255;
        private const int MaxFrames = 100;
        private const int MaxChannels = 8;
        private const double NotFound = 99999;

        #region memory
        public static void* Alloc(uint size)
        {
            return Marshal.AllocHGlobal((int)Math.Max(size, 1u)).ToPointer();
        }

        public static void Free(void* p)
        {
            if (p != null)
                Marshal.FreeHGlobal(new IntPtr(p));
        }

        public static void* New(uint size)
        {
            byte* p = (byte*)Alloc(size);
            for (uint i = 0; i < size; i++)
                p[i] = 0;
            return p;
        }

        public static void Delete(void* p)
        {
            Free(p);
        }
        #endregion

        #region run log
        public static CTextLogFileReader* CTextLogFileReader_Constructor(CTextLogFileReader* p)
        {
            p->NumberOfFrames = 0;
            p->NumberOfChannels = 0;
            p->DyeSmallestNames = (sbyte*)New(MaxChannels * NameLength);
            p->ReferenceSmallestNames = (sbyte*)New(MaxFrames * NameLength);
            p->TargetSmallestNames = (sbyte*)New(2 * MaxFrames * NameLength);
            p->SpotIsPresent = (int*)New(4 * sizeof(int));
            for (int i = 0; i < 4; i++)
                p->SpotIsPresent[i] = -1;
            return p;
        }

        private static void CopyName(string s, sbyte* dst)
        {
            int n = Math.Min(s.Length, NameLength - 1);
            for (int i = 0; i < n; i++)
                dst[i] = (sbyte)s[i];
            dst[n] = 0;
        }

        // Tab-separated text log: "Dyes<TAB>reporter...<TAB>reference" (passive reference last), then one line per frame
        // "Frame<TAB>reference image<TAB>target image[<TAB>second target image]" (names without extension).
        // Returns 0 when the file cannot be read or holds no frame.
        public static int CTextLogFileReader_LoadFile(CTextLogFileReader* p, sbyte* path)
        {
            string file = new string(path);
            if (!File.Exists(file))
                return 0;
            int targets = 0;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split('\t');
                if (f[0] == "Dyes" && f.Length > 1)
                {
                    p->NumberOfChannels = Math.Min(f.Length - 1, MaxChannels);
                    for (int i = 0; i < p->NumberOfChannels; i++)
                        CopyName(f[i + 1].Trim(), p->DyeSmallestNames + i * NameLength);
                }
                else if (f[0] == "Frame" && f.Length > 2 && p->NumberOfFrames < MaxFrames)
                {
                    int n = p->NumberOfFrames++;
                    CopyName(f[1].Trim(), p->ReferenceSmallestNames + n * NameLength);
                    for (int t = 0; t < 2 && t + 2 < f.Length; t++)
                    {
                        CopyName(f[t + 2].Trim(), p->TargetSmallestNames + (n + t * MaxFrames) * NameLength);
                        targets = Math.Max(targets, t + 1);
                    }
                }
            }
            // the target columns sit on spot positions 0 and 2
            for (int t = 0; t < targets; t++)
                p->SpotIsPresent[2 * t] = t;
            return p->NumberOfFrames > 0 && p->NumberOfChannels > 0 ? 1 : 0;
        }
        #endregion

        #region well-finding set-up
        public static CDAPrerequisite* CDAPrerequisite_Constructor(CDAPrerequisite* p)
        {
            *p = new CDAPrerequisite();
            return p;
        }

        public static void DAPrerequisite_Release(CDAPrerequisite* p)
        {
            Free(p->Corners);
            Free(p->WellX);
            Free(p->WellY);
            p->Corners = null;
            p->WellX = p->WellY = null;
            p->NumCorners = 0;
        }

        public static void DAPrerequisite_SetWellMappingPars(CDAPrerequisite* p, int xMapping, int xOffset, int yMapping, int yOffset)
        {
            p->XWellMapping = xMapping;
            p->XWellMappingOffset = xOffset;
            p->YWellMapping = yMapping;
            p->YWellMappingOffset = yOffset;
        }

        private static void SetCorners(CDAPrerequisite* p, CPoint* corners, int n)
        {
            Free(p->Corners);
            p->Corners = (CPoint*)Alloc((uint)(n * sizeof(CPoint)));
            for (int i = 0; i < n; i++)
                p->Corners[i] = corners[i];
            p->NumCorners = n;
        }

        // Four points per block, blocks X-major; the block counts are the well-mapping numbers.
        public static void CDAPrerequisite_SetChipCornerPositions(CDAPrerequisite* p, CPoint* corners)
        {
            SetCorners(p, corners, 4 * Math.Max(1, p->XWellMapping) * Math.Max(1, p->YWellMapping));
        }

        // The chip's four outer corners: top-left, bottom-left, top-right, bottom-right.
        public static void CDAPrerequisite_SetChipCornerPositions2(CDAPrerequisite* p, CPoint* corners)
        {
            SetCorners(p, corners, 4);
        }

        public static void CDAPrerequisite_AssignRegions(CDAPrerequisite* p)
        {
            AssignRegions(p, p->NumCorners / 4 == 1 ? 1 : Math.Max(1, p->XWellMapping), p->NumCorners / 4 == 1 ? 1 : Math.Max(1, p->YWellMapping));
        }

        public static void CDAPrerequisite_AssignRegions(CDAPrerequisite* p, int mode)
        {
            AssignRegions(p, 1, 1);
        }

        // Each block's chambers are spread bilinearly between the top-left pixels of its four corner chambers.
        private static void AssignRegions(CDAPrerequisite* p, int nbx, int nby)
        {
            int nx = p->XDWellNum, ny = p->YDWellNum;
            if (nx < 1 || ny < 1 || p->NumCorners < 4 * nbx * nby)
                return;
            Free(p->WellX);
            Free(p->WellY);
            p->WellX = (int*)Alloc((uint)(nx * ny * sizeof(int)));
            p->WellY = (int*)Alloc((uint)(nx * ny * sizeof(int)));
            int cx = nx / nbx, cy = ny / nby;
            int w = Math.Max(1, p->XWellWidth), h = Math.Max(1, p->YWellWidth);
            for (int x = 0; x < nx; x++)
            {
                for (int y = 0; y < ny; y++)
                {
                    int bx = Math.Min(x / cx, nbx - 1), by = Math.Min(y / cy, nby - 1);
                    CPoint* c = p->Corners + 4 * (bx * nby + by);
                    double u = cx > 1 ? (double)(x - bx * cx) / (cx - 1) : 0;
                    double v = cy > 1 ? (double)(y - by * cy) / (cy - 1) : 0;
                    double px = (1 - u) * (1 - v) * c[0].x + (1 - u) * v * c[1].x + u * (1 - v) * (c[2].x - w) + u * v * (c[3].x - w);
                    double py = (1 - u) * (1 - v) * c[0].y + (1 - u) * v * (c[1].y - h) + u * (1 - v) * c[2].y + u * v * (c[3].y - h);
                    p->WellX[y * nx + x] = (int)Math.Round(px);
                    p->WellY[y * nx + x] = (int)Math.Round(py);
                }
            }
        }
        #endregion

        #region image
        public static CSingleImage* CSingleImage_Constructor(CSingleImage* p)
        {
            *p = new CSingleImage();
            return p;
        }

        public static void CSingleImage_SetImage(CSingleImage* p, ushort[] pixels, int width, int height)
        {
            CSingleImage_ReleaseImage(p);
            p->Pixels = (ushort*)Alloc((uint)(width * height * sizeof(ushort)));
            fixed (ushort* src = pixels)
                Buffer.MemoryCopy(src, p->Pixels, (long)width * height * sizeof(ushort), (long)width * height * sizeof(ushort));
            p->Width = width;
            p->Height = height;
        }

        public static void CSingleImage_ReleaseImage(CSingleImage* p)
        {
            Free(p->Pixels);
            p->Pixels = null;
            p->Width = p->Height = 0;
        }

        public static void CSingleImage_Release(CSingleImage* p)
        {
            CSingleImage_ReleaseImage(p);
        }

        public static double CSingleImage_BoxMean(CSingleImage* p, int x0, int y0, int w, int h)
        {
            double sum = 0;
            int n = 0;
            for (int y = Math.Max(0, y0); y < Math.Min(p->Height, y0 + h); y++)
                for (int x = Math.Max(0, x0); x < Math.Min(p->Width, x0 + w); x++, n++)
                    sum += p->Pixels[y * p->Width + x];
            return n > 0 ? sum / n : 0;
        }

        // stats: ave, median, stddev, min, max of the box; ave and stddev of the ring of width bg around it.
        // Returns 0 when the box is not wholly inside the image.
        public static int CSingleImage_BoxStatistics(CSingleImage* p, int x0, int y0, int w, int h, int bg, double* stats)
        {
            if (p->Pixels == null || x0 < 0 || y0 < 0 || x0 + w > p->Width || y0 + h > p->Height || w < 1 || h < 1)
                return 0;
            List<ushort> box = new List<ushort>(w * h);
            double s = 0, s2 = 0, bs = 0, bs2 = 0;
            int nb = 0;
            for (int y = Math.Max(0, y0 - bg); y < Math.Min(p->Height, y0 + h + bg); y++)
            {
                for (int x = Math.Max(0, x0 - bg); x < Math.Min(p->Width, x0 + w + bg); x++)
                {
                    ushort v = p->Pixels[y * p->Width + x];
                    if (x >= x0 && x < x0 + w && y >= y0 && y < y0 + h)
                    {
                        box.Add(v);
                        s += v;
                        s2 += (double)v * v;
                    }
                    else
                    {
                        bs += v;
                        bs2 += (double)v * v;
                        nb++;
                    }
                }
            }
            box.Sort();
            int n = box.Count;
            stats[0] = s / n;
            stats[1] = box[n / 2];
            stats[2] = Math.Sqrt(Math.Max(0, s2 / n - stats[0] * stats[0]));
            stats[3] = box[0];
            stats[4] = box[n - 1];
            stats[5] = nb > 0 ? bs / nb : 0;
            stats[6] = nb > 0 ? Math.Sqrt(Math.Max(0, bs2 / nb - stats[5] * stats[5])) : 0;
            return 1;
        }
        #endregion

        #region Ct and baselines
        // Ct: the fractional cycle index (0-based, linear interpolation) of the last upward crossing of the threshold
        // before the curve's maximum; 0 when the curve never crosses. peak[0] receives the maximum's index.
        public static double CtThresholdInterpolationCpp2(double threshold, int n, double* curve, int* peak)
        {
            int m = 0;
            for (int j = 1; j < n; j++)
                if (curve[j] > curve[m])
                    m = j;
            peak[0] = m;
            for (int j = m; j >= 1; j--)
            {
                if (curve[j] >= threshold && curve[j - 1] < threshold)
                    return (j - 1) + (threshold - curve[j - 1]) / (curve[j] - curve[j - 1]);
            }
            return 0;
        }

        // Corner point: the first index from which three points in a row rise more than maxDev residual deviations above
        // the line fitted to the first third of the curve; 0 when there is none. endRatio: mean of the last three points
        // over the mean of the first three.
        public static int CtCornerPointCpp(int n, double* curve, int maxDev, double* endRatio)
        {
            int k = Math.Min(3, n);
            double first = 0, last = 0, a, s;
            for (int j = 0; j < k; j++)
            {
                first += curve[j];
                last += curve[n - 1 - j];
            }
            *endRatio = first != 0 ? last / first : 1;
            int bEnd = Math.Max(3, n / 3);
            if (n < bEnd + 3)
                return 0;
            double sd = FitLine(curve, 0, bEnd, true, out a, out s);
            sd = Math.Max(sd, 1e-9 * Math.Max(1, Math.Abs(a)));
            for (int j = 1; j + 2 < n; j++)
            {
                bool above = true;
                for (int i = j; i < j + 3; i++)
                    above &= curve[i] - a - s * i > maxDev * sd;
                if (above)
                    return j;
            }
            return 0;
        }

        // Least squares line (or constant) over [b, e): level = a, slope = s; returns the residual standard deviation.
        private static double FitLine(double* y, int b, int e, bool linear, out double a, out double s)
        {
            double n = e - b, sx = 0, sy = 0, sxx = 0, sxy = 0;
            for (int j = b; j < e; j++)
            {
                sx += j;
                sy += y[j];
                sxx += (double)j * j;
                sxy += j * y[j];
            }
            double d = n * sxx - sx * sx;
            s = linear && d > 0 ? (n * sxy - sx * sy) / d : 0;
            a = (sy - s * sx) / n;
            double r = 0;
            for (int j = b; j < e; j++)
                r += (y[j] - a - s * j) * (y[j] - a - s * j);
            return Math.Sqrt(r / n);
        }

        // Baseline window: from iB up to the corner point when that leaves 3 points, else the first third of the curve.
        private static int BaselineEnd(int iB, int iE, int corner)
        {
            if (corner >= iB + 3 && corner <= iE)
                return corner;
            return Math.Min(iE, iB + Math.Max(3, (iE - iB) / 3));
        }

        // The threshold is a fifth of the curve's rise above its baseline (the smoothed maximum after the window);
        // 0 when the curve does not rise.
        private static double RiseThreshold(double* result, int from, int iE, int span)
        {
            double max = 0;
            span = Math.Max(1, span);
            for (int j = from; j + span <= iE; j++)
            {
                double m = 0;
                for (int k = j; k < j + span; k++)
                    m += result[k];
                max = Math.Max(max, m / span);
            }
            return 0.2 * max;
        }

        private static double RemoveAndThreshold(int iB, int iE, int bEnd, bool linear, double* ratio, double* result)
        {
            double a, s;
            iB = Math.Max(0, Math.Min(iB, iE - 2));
            bEnd = Math.Max(iB + 2, Math.Min(bEnd, iE));
            FitLine(ratio, iB, bEnd, linear, out a, out s);
            for (int j = 0; j < iE; j++)
                result[j] = ratio[j] - a - s * j;
            return RiseThreshold(result, bEnd, iE, 1);
        }

        public static double CtBaselineRemovalAndThresholdCpp(int iB, int iE, int corner, double quality, double* ratio, double* result)
        {
            return RemoveAndThreshold(iB, iE, BaselineEnd(iB, iE, corner), true, ratio, result);
        }

        public static double CtBaselineConstantRemovalAndThresholdCpp(int iB, int iE, int corner, double quality, double* ratio, double* result)
        {
            return RemoveAndThreshold(iB, iE, BaselineEnd(iB, iE, corner), false, ratio, result);
        }

        // The first difference of the curve with its baseline constant removed; with clipping it holds its maximum after the peak.
        public static double CtDerivativeConstantRemovalAndThresholdCpp(int iB, int iE, bool bClippingAtMax, int corner, double quality, double* ratio, double* result)
        {
            double* d = (double*)Alloc((uint)(Math.Max(iE, 1) * sizeof(double)));
            for (int j = 0; j < iE; j++)
                d[j] = j == 0 ? 0 : ratio[j] - ratio[j - 1];
            double th = RemoveAndThreshold(iB, iE, BaselineEnd(iB, iE, corner), false, d, result);
            if (bClippingAtMax)
            {
                int m = 0;
                for (int j = 1; j < iE; j++)
                    if (result[j] > result[m])
                        m = j;
                for (int j = m + 1; j < iE; j++)
                    result[j] = result[m];
            }
            Free(d);
            return th;
        }

        // Baseline noise: the smallest residual deviation of a line over any minLength-long window in [iB, iE).
        public static double CtBaselineLinearRemovalClassCpp(int iB, int iE, int minLength, double* ratio)
        {
            double best = NotFound, a, s;
            minLength = Math.Max(3, minLength);
            for (int b = Math.Max(0, iB); b + minLength <= iE; b++)
                best = Math.Min(best, FitLine(ratio, b, b + minLength, true, out a, out s));
            return best;
        }

        // Baseline level: the mean of the longest window (minLength..maxLength points, in [iB, iE)) whose residual about a
        // line (bLinear) or a constant stays within tolerance; 99999 when no window is that flat.
        public static double CtBaselineLinearRemovalClassCpp(int iB, int iE, int minLength, int maxLength, double tolerance, double* ratio, bool bLinear)
        {
            double a, s;
            iB = Math.Max(0, iB);
            minLength = Math.Max(3, minLength);
            for (int len = Math.Min(maxLength, iE - iB); len >= minLength; len--)
            {
                for (int b = iB; b + len <= iE; b++)
                {
                    if (FitLine(ratio, b, b + len, bLinear, out a, out s) <= tolerance)
                        return a + s * (b + (len - 1) / 2.0);
                }
            }
            return NotFound;
        }

        public static double CtBaselineLinearRemovalAndThresholdCpp(int iB, int iE, int minLength, int maxLength, double noise, int corner, double quality, double* ratio, double* result)
        {
            double a, s;
            int bEnd = BaselineEnd(iB, iE, corner);
            minLength = Math.Max(3, minLength);
            for (int len = Math.Min(maxLength, iE - iB); len >= minLength; len--)
            {
                if (iB + len <= iE && FitLine(ratio, iB, iB + len, true, out a, out s) <= 3 * noise)
                {
                    bEnd = iB + len;
                    break;
                }
            }
            return RemoveAndThreshold(iB, iE, bEnd, true, ratio, result);
        }

        // Removes a known baseline level; the threshold comes from the curve smoothed over nSmooth points.
        public static double CtBaselineCorrectedRemovalAndThresholdCpp(int iB, int iE, int nSmooth, double level, int corner, double* ratio, double* result)
        {
            for (int j = 0; j < iE; j++)
                result[j] = ratio[j] - level;
            return RiseThreshold(result, BaselineEnd(iB, iE, corner), iE, nSmooth);
        }
        #endregion

        #region fits
        // Solves a (n x n, row-major) * x = b into b, by MathNet's LU decomposition; false when singular.
        internal static bool Solve(double[] a, double[] b, int n)
        {
            var lu = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(n, n, (r, c) => a[r * n + c]).LU();
            if (lu.Determinant == 0.0)
                return false;
            lu.Solve(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(b)).ToArray().CopyTo(b, 0);
            return true;
        }

        // Least squares polynomial y = p[0] + p[1] x + ... + p[degree] x^degree.
        public static void LSFPRegression(int n, double* x, double* y, double* p, int degree)
        {
            int m = degree + 1;
            double[] a = new double[m * m];
            double[] b = new double[m];
            for (int i = 0; i < n; i++)
            {
                for (int r = 0; r < m; r++)
                {
                    b[r] += Math.Pow(x[i], r) * y[i];
                    for (int c = 0; c < m; c++)
                        a[r * m + c] += Math.Pow(x[i], r + c);
                }
            }
            bool ok = Solve(a, b, m);
            for (int r = 0; r < m; r++)
                p[r] = ok ? b[r] : 0;
        }

        // 5-parameter logistic y = p3 + (p0 - p3) / (1 + (x / p2)^p1)^p4, fitted from the start values in p by
        // Levenberg-Marquardt; p receives the fit.
        public static void FLHFitPointsNonLinearRegression(int nPar, double* p, int n, double* x, double* y)
        {
            int np = Math.Min(nPar, 5);
            double[] q = new double[5] { 0, 1, 1, 1, 1 };
            for (int i = 0; i < np; i++)
                q[i] = p[i];
            Func<double[], double, double> f = (c, xv) => c[3] + (c[0] - c[3]) / Math.Pow(1 + Math.Pow(Math.Abs(xv / c[2]), c[1]), c[4]);
            Func<double[], double> sse = c =>
            {
                double r = 0;
                for (int i = 0; i < n; i++)
                    r += (y[i] - f(c, x[i])) * (y[i] - f(c, x[i]));
                return double.IsNaN(r) ? double.MaxValue : r;
            };
            double lambda = 1e-3, err = sse(q);
            for (int iter = 0; iter < 200 && err > 0; iter++)
            {
                double[] jtj = new double[np * np], jtr = new double[np];
                for (int i = 0; i < n; i++)
                {
                    double[] g = new double[np];
                    for (int k = 0; k < np; k++)
                    {
                        double h = 1e-6 * Math.Max(1e-3, Math.Abs(q[k]));
                        double[] t = (double[])q.Clone();
                        t[k] += h;
                        g[k] = (f(t, x[i]) - f(q, x[i])) / h;
                    }
                    double r = y[i] - f(q, x[i]);
                    for (int k = 0; k < np; k++)
                    {
                        jtr[k] += g[k] * r;
                        for (int l = 0; l < np; l++)
                            jtj[k * np + l] += g[k] * g[l];
                    }
                }
                for (int k = 0; k < np; k++)
                    jtj[k * np + k] *= 1 + lambda;
                double[] trial = (double[])q.Clone();
                if (Solve(jtj, jtr, np))
                    for (int k = 0; k < np; k++)
                        trial[k] += jtr[k];
                double e = sse(trial);
                if (e < err)
                {
                    bool done = err - e < 1e-12 * err;
                    q = trial;
                    err = e;
                    lambda *= 0.3;
                    if (done) break;
                }
                else if ((lambda *= 10) > 1e12)
                    break;
            }
            for (int i = 0; i < np; i++)
                p[i] = q[i];
        }

        // Savitzky-Golay coefficients for nl points left and nr right of the centre, derivative ld, polynomial degree m;
        // c[k] weighs the point at offset k - nl.
        public static void LocalPolynomialRegressionCoefficientsCpp(double* c, int nl, int nr, int ld, int m)
        {
            int np = nl + nr + 1, mm = m + 1;
            if (ld > m || mm > np)
                return;
            double[] a = new double[mm * mm];
            for (int r = 0; r < mm; r++)
                for (int q = 0; q < mm; q++)
                    for (int k = -nl; k <= nr; k++)
                        a[r * mm + q] += Math.Pow(k, r + q);
            double[] b = new double[mm];
            b[ld] = 1;
            if (!Solve(a, b, mm))
                return;
            double fact = 1;
            for (int i = 2; i <= ld; i++)
                fact *= i;
            for (int k = -nl; k <= nr; k++)
            {
                double s = 0;
                for (int q = 0; q < mm; q++)
                    s += b[q] * Math.Pow(k, q);
                c[k + nl] = s * fact;
            }
        }
        #endregion
    }
}
