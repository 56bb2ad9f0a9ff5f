using System;
using System.Collections.Generic;

using Pelmemex.VelnoRia.DataModel.Images;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
    public delegate void ManagedProgressCallback(int nPercentage, string szMessage);

    // Finds the chamber grid of a chip image. Chambers are the runs of bright lines in the column and row profiles of the
    // pixels above an Otsu threshold; the first and last chamber of each axis and the chip definition's geometry (chamber
    // counts, chamber and block pitches) place every chamber. Positions are the top-left pixels of the chambers.
    public class GridFinderManagedLayer
    {
        public enum EGridFinderResults
        {
            GridFinderSuccess = 0,
            GridFinderFailure = 1
        }

        public enum EChipTypes
        {
            EGFChipTypeStandard = 0,
            NON_HD_1x16 = 1,
            EGFChipTypeHD200k = 5,
            EGFChipTypeHELENA384 = 6
        }

        public class GridFinderManagedVelnoRiaOutputs
        {
            public int[,] CornerXPositions;//[left/right, top/bottom]
            public int[,] CornerYPositions;
            public int[,] WellXPositions;//[row, column]
            public int[,] WellYPositions;
            public int NumberOfFoundRows;
            public int NumberOfFoundColumns;
            public int NumberOfRowsMissingInBeginningOrEnd;
            public int NumberOfColumnsMissingInBeginningOrEnd;
        }

        public class BlockGridFinderManagedVelnoRiaOutputs
        {
            public GridFinderManagedVelnoRiaOutputs[] ArrayBlockOutputs;
        }

        public event ManagedProgressCallback MyManagedProgressCallback;

        private BMImage m_image;
        private ChamberInfo m_chamberInfo;
        private int m_sensitivity = 2;
        private byte[] m_mask;//chamber template; the profile search needs none
        private GridFinderManagedVelnoRiaOutputs m_results;
        private BlockGridFinderManagedVelnoRiaOutputs m_blockResults;

        public EChipTypes ChipType { get; set; }

        public void SetImage(BMImage image) { m_image = image; }

        public void SetChamberInfo(ChamberInfo info) { m_chamberInfo = info; }

        // A line holds chambers when its bright-pixel count reaches 1 / (sensitivity + 1) of the fullest line's.
        public void SetSensitivity(int sensitivity) { m_sensitivity = Math.Max(1, sensitivity); }

        public void SetMaskImage(byte[] mask) { m_mask = mask; }

        public GridFinderManagedVelnoRiaOutputs GetVelnoRiaResults() { return m_results; }

        public BlockGridFinderManagedVelnoRiaOutputs GetVelnoRiaBlockResults() { return m_blockResults; }

        // One axis of the grid: chamber top-left positions, the runs found and whether the chambers touch the image edge.
        internal class Axis
        {
            public int[] Positions;
            public List<int> RunStarts = new List<int>();
            public List<int> RunEnds = new List<int>();
            public int Length;
        }

        internal static int OtsuThreshold(ushort[] pixels)
        {
            int min = int.MaxValue, max = 0;
            foreach (ushort v in pixels)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            if (max <= min)
                return max + 1;
            double scale = 255.0 / (max - min);
            long[] hist = new long[256];
            foreach (ushort v in pixels)
                hist[(int)((v - min) * scale)]++;
            double total = pixels.Length, sumAll = 0, sumB = 0, wB = 0, best = -1;
            int t = 0;
            for (int i = 0; i < 256; i++)
                sumAll += i * (double)hist[i];
            for (int i = 0; i < 256; i++)
            {
                wB += hist[i];
                if (wB == 0 || wB == total)
                    continue;
                sumB += i * (double)hist[i];
                double mB = sumB / wB, mF = (sumAll - sumB) / (total - wB);
                double between = wB * (total - wB) * (mB - mF) * (mB - mF);
                if (between > best)
                {
                    best = between;
                    t = i;
                }
            }
            return min + (int)((t + 1) / scale);
        }

        // Bright-pixel counts per image column (byColumn) or row.
        internal static int[] Profile(ushort[] pixels, int width, int height, int threshold, bool byColumn)
        {
            int[] profile = new int[byColumn ? width : height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (pixels[y * width + x] >= threshold)
                        profile[byColumn ? x : y]++;
            return profile;
        }

        // count chambers, perBlock to a block, at chamberPitch within and blockPitch between blocks (any unit);
        // null when the profile shows no chamber.
        internal static Axis FindAxis(int[] profile, int count, int perBlock, double chamberPitch, double blockPitch, int sensitivity)
        {
            int max = 0;
            foreach (int v in profile)
                max = Math.Max(max, v);
            if (max == 0 || count < 1)
                return null;
            Axis axis = new Axis();
            axis.Length = profile.Length;
            for (int i = 0; i < profile.Length; i++)
            {
                bool active = profile[i] * (sensitivity + 1) >= max;
                if (active && (i == 0 || profile[i - 1] * (sensitivity + 1) < max))
                    axis.RunStarts.Add(i);
                if (active && (i == profile.Length - 1 || profile[i + 1] * (sensitivity + 1) < max))
                    axis.RunEnds.Add(i);
            }
            axis.Positions = new int[count];
            int first = axis.RunStarts[0], last = axis.RunStarts[axis.RunStarts.Count - 1];
            perBlock = Math.Max(1, perBlock);
            if (chamberPitch <= 0)
                chamberPitch = 1;
            if (blockPitch <= 0)
                blockPitch = perBlock * chamberPitch;
            Func<int, double> offset = k => (k / perBlock) * blockPitch + (k % perBlock) * chamberPitch;
            double scale = count > 1 ? (last - first) / offset(count - 1) : 0;
            for (int k = 0; k < count; k++)
                axis.Positions[k] = axis.RunStarts.Count == count ? axis.RunStarts[k] : first + (int)Math.Round(offset(k) * scale);
            return axis;
        }

        // Number of runs starting within [from, to] and whether those runs touch the image edge.
        private static void CountRuns(Axis axis, int from, int to, out int found, out int missing)
        {
            found = 0;
            missing = 0;
            for (int i = 0; i < axis.RunStarts.Count; i++)
            {
                if (axis.RunStarts[i] < from || axis.RunStarts[i] > to)
                    continue;
                found++;
                if (axis.RunStarts[i] == 0 || axis.RunEnds[i] == axis.Length - 1)
                    missing = 1;
            }
        }

        private bool FindAxes(out Axis xAxis, out Axis yAxis, out int nbx, out int nby)
        {
            xAxis = yAxis = null;
            nbx = nby = 1;
            ushort[] pixels = m_image == null ? null : m_image.PixelData as ushort[];
            if (pixels == null || m_chamberInfo == null)
                return false;
            int w = m_image.size.Width, h = m_image.size.Height;
            int threshold = OtsuThreshold(pixels);
            ChamberInfo c = m_chamberInfo;
            bool rotated = m_image.IsDirectionRotatedBy90Degrees;
            int cx = rotated ? c.NumOfChambersPerBlock.Y : c.NumOfChambersPerBlock.X, cy = rotated ? c.NumOfChambersPerBlock.X : c.NumOfChambersPerBlock.Y;
            nbx = Math.Max(1, rotated ? c.NumOfBlocks.Y : c.NumOfBlocks.X);
            nby = Math.Max(1, rotated ? c.NumOfBlocks.X : c.NumOfBlocks.Y);
            xAxis = FindAxis(Profile(pixels, w, h, threshold, true), cx * nbx, cx, rotated ? c.Intra_Block_ChamberSpacing.dY : c.Intra_Block_ChamberSpacing.dX,
                rotated ? c.Inter_Block_Spacing.dY : c.Inter_Block_Spacing.dX, m_sensitivity);
            yAxis = FindAxis(Profile(pixels, w, h, threshold, false), cy * nby, cy, rotated ? c.Intra_Block_ChamberSpacing.dX : c.Intra_Block_ChamberSpacing.dY,
                rotated ? c.Inter_Block_Spacing.dX : c.Inter_Block_Spacing.dY, m_sensitivity);
            return xAxis != null && yAxis != null;
        }

        // The chambers [x0, x0 + nx) x [y0, y0 + ny) of the grid.
        private static GridFinderManagedVelnoRiaOutputs MakeOutputs(Axis xAxis, Axis yAxis, int x0, int nx, int y0, int ny)
        {
            GridFinderManagedVelnoRiaOutputs o = new GridFinderManagedVelnoRiaOutputs();
            o.WellXPositions = new int[ny, nx];
            o.WellYPositions = new int[ny, nx];
            for (int j = 0; j < ny; j++)
            {
                for (int i = 0; i < nx; i++)
                {
                    o.WellXPositions[j, i] = xAxis.Positions[x0 + i];
                    o.WellYPositions[j, i] = yAxis.Positions[y0 + j];
                }
            }
            o.CornerXPositions = new int[2, 2];
            o.CornerYPositions = new int[2, 2];
            for (int a = 0; a < 2; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    o.CornerXPositions[a, b] = xAxis.Positions[x0 + a * (nx - 1)];
                    o.CornerYPositions[a, b] = yAxis.Positions[y0 + b * (ny - 1)];
                }
            }
            int xHalfPitch = nx > 1 ? (xAxis.Positions[x0 + 1] - xAxis.Positions[x0]) / 2 : 0, yHalfPitch = ny > 1 ? (yAxis.Positions[y0 + 1] - yAxis.Positions[y0]) / 2 : 0;
            CountRuns(xAxis, xAxis.Positions[x0] - xHalfPitch, xAxis.Positions[x0 + nx - 1] + xHalfPitch, out o.NumberOfFoundColumns, out o.NumberOfColumnsMissingInBeginningOrEnd);
            CountRuns(yAxis, yAxis.Positions[y0] - yHalfPitch, yAxis.Positions[y0 + ny - 1] + yHalfPitch, out o.NumberOfFoundRows, out o.NumberOfRowsMissingInBeginningOrEnd);
            return o;
        }

        public EGridFinderResults Run()
        {
            Axis xAxis, yAxis;
            int nbx, nby;
            m_results = null;
            if (!FindAxes(out xAxis, out yAxis, out nbx, out nby))
                return EGridFinderResults.GridFinderFailure;
            m_results = MakeOutputs(xAxis, yAxis, 0, xAxis.Positions.Length, 0, yAxis.Positions.Length);
            return EGridFinderResults.GridFinderSuccess;
        }

        // One output per block, blocks column by column.
        public EGridFinderResults RunOnBlocks()
        {
            Axis xAxis, yAxis;
            int nbx, nby;
            m_blockResults = null;
            if (!FindAxes(out xAxis, out yAxis, out nbx, out nby))
                return EGridFinderResults.GridFinderFailure;
            int cx = xAxis.Positions.Length / nbx, cy = yAxis.Positions.Length / nby;
            m_blockResults = new BlockGridFinderManagedVelnoRiaOutputs();
            m_blockResults.ArrayBlockOutputs = new GridFinderManagedVelnoRiaOutputs[nbx * nby];
            for (int bx = 0; bx < nbx; bx++)
            {
                for (int by = 0; by < nby; by++)
                {
                    m_blockResults.ArrayBlockOutputs[bx * nby + by] = MakeOutputs(xAxis, yAxis, bx * cx, cx, by * cy, cy);
                    if (MyManagedProgressCallback != null)
                        MyManagedProgressCallback((bx * nby + by + 1) * 100 / (nbx * nby), "Finding the chamber grid");
                }
            }
            return EGridFinderResults.GridFinderSuccess;
        }
    }
}
