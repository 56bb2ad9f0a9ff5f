// Grid registration for high-density chips:
// the chamber columns and rows are the bright runs of the image's column and row profiles (as in the grid finder), and
// the cells are placed on them. Also the image statistics used to prepare the image, and the least squares repair of
// deviant chamber positions.
using System;
using System.Drawing;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.AnalysisEngine.GridRegistration
{
    public enum CellInterpolationScheme
    {
        None,
        Adaptive,
        LOCAL_INTERPOLATION_WITH_NORMALIZED_RBF
    }

    /// <summary>
    /// A chip is laid out as blocks of cells, each cell holding NumberOfChamberColumns x
    /// NumberOfChamberRows chambers. Registration therefore expects NumberOfBlockColumns *
    /// NumberOfCellColumns * NumberOfChamberColumns chamber columns across the image, and likewise
    /// for rows.
    /// </summary>
    public class Options
    {
        public int NumberOfBlockColumns { get; set; }
        public int NumberOfBlockRows { get; set; }
        public int NumberOfCellColumns { get; set; }
        public int NumberOfCellRows { get; set; }
        /// <summary>
        /// Registration reads values below 1 as 1, so one chamber per cell is the smallest layout.
        /// </summary>
        public int NumberOfChamberColumns { get; set; } = 1;//chambers side by side in one cell
        public int NumberOfChamberRows { get; set; } = 1;
        /// <summary>
        /// Registration adds half of this to a chamber's position to get a cell centre.
        /// </summary>
        public Size ChamberSize { get; set; }
        public SizeF ChamberSpacings { get; set; }
        public SizeF CellSize { get; set; }
        /// <summary>
        /// Only read while UseImageROI is true. It must lie inside the image, because Registration
        /// copies its rows straight from the pixel array; SetFeatureROIWithMargins guarantees this
        /// by clipping.
        /// </summary>
        public Rectangle ImageROI { get; set; }
        public bool UseImageROI { get; set; }
    }

    public class Cell
    {
        public PointF Center;
    }

    public class Block
    {
        /// <summary>
        /// Indexed [row, column]. The constructor creates every entry, so the indexer never yields
        /// null for a valid index.
        /// </summary>
        private readonly Cell[,] m_cells;

        public Block(int rows, int columns)
        {
            m_cells = new Cell[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    m_cells[r, c] = new Cell();
        }

        public Cell this[int row, int column]
        {
            get { return m_cells[row, column]; }
        }
    }

    public class Grid
    {
        private readonly BMImage m_image;
        /// <summary>
        /// Stays null until Registration succeeds, so the indexer needs a successful Registration
        /// first. A failing later call returns before this is reassigned and keeps the previous
        /// blocks.
        /// </summary>
        private Block[,] m_blocks;

        public Options Options { get; private set; }

        // debugStep / debugStep2: the cell interpolation schemes of the two registration passes (kept for callers).
        public CellInterpolationScheme FirstScheme { get; private set; }
        public CellInterpolationScheme SecondScheme { get; private set; }

        public Grid(Options options, BMImage image, CellInterpolationScheme debugStep, CellInterpolationScheme debugStep2)
        {
            Options = options;
            m_image = image;
            FirstScheme = debugStep;
            SecondScheme = debugStep2;
        }

        public Block this[int blockRow, int blockColumn]
        {
            get { return m_blocks[blockRow, blockColumn]; }
        }

        /// <summary>
        /// Grows the ROI by margin on every side and clips it to the image. For example, feature
        /// (10,10,100,50) with margin 20 in a 1000x800 image becomes (-10,-10,140,90), then
        /// (0,0,130,80). Also switches UseImageROI on for later Registration calls.
        /// </summary>
        public void SetFeatureROIWithMargins(Rectangle featureROI, int margin)
        {
            Rectangle roi = Rectangle.Inflate(featureROI, margin, margin);
            roi.Intersect(new Rectangle(Point.Empty, m_image.size));
            Options.ImageROI = roi;
            Options.UseImageROI = true;
        }

        /// <summary>
        /// Returns false when the pixels are not 16-bit or either axis is not found. On success
        /// every cell centre is set, in whole-image coordinates.
        /// </summary>
        public bool Registration()
        {
            ushort[] pixels = m_image.PixelData as ushort[];
            if (pixels == null)
                return false;
            Rectangle roi = Options.UseImageROI ? Options.ImageROI : new Rectangle(Point.Empty, m_image.size);
            // The ROI is copied row by row into a compact buffer with stride roi.Width, because
            // source rows have the full image width as their stride.
            ushort[] sub = new ushort[roi.Width * roi.Height];
            for (int y = 0; y < roi.Height; y++)
                Array.Copy(pixels, (roi.Y + y) * m_image.size.Width + roi.X, sub, y * roi.Width, roi.Width);
            // One Otsu threshold from the ROI serves both the column profile and the row profile.
            int threshold = GridFinderManagedLayer.OtsuThreshold(sub);
            int nc = Math.Max(1, Options.NumberOfChamberColumns), nr = Math.Max(1, Options.NumberOfChamberRows);
            int cols = Options.NumberOfBlockColumns * Options.NumberOfCellColumns, rows = Options.NumberOfBlockRows * Options.NumberOfCellRows;
            // Each axis is asked for exactly one position per chamber: cols * nc across and rows *
            // nr down, with the same count passed twice.
            GridFinderManagedLayer.Axis xAxis = GridFinderManagedLayer.FindAxis(GridFinderManagedLayer.Profile(sub, roi.Width, roi.Height, threshold, true), cols * nc, cols * nc, 1, 0, 2);
            GridFinderManagedLayer.Axis yAxis = GridFinderManagedLayer.FindAxis(GridFinderManagedLayer.Profile(sub, roi.Width, roi.Height, threshold, false), rows * nr, rows * nr, 1, 0, 2);
            if (xAxis == null || yAxis == null)
                return false;
            m_blocks = new Block[Options.NumberOfBlockRows, Options.NumberOfBlockColumns];
            for (int br = 0; br < Options.NumberOfBlockRows; br++)
            {
                for (int bc = 0; bc < Options.NumberOfBlockColumns; bc++)
                {
                    Block block = m_blocks[br, bc] = new Block(Options.NumberOfCellRows, Options.NumberOfCellColumns);
                    for (int r = 0; r < Options.NumberOfCellRows; r++)
                    {
                        for (int c = 0; c < Options.NumberOfCellColumns; c++)
                        {
                            // Gives the index of the cell's first chamber on each axis. For
                            // example, with 4 cell columns per block, nc = 2, block column 1 and
                            // cell column 2, ix = (4 + 2) * 2 = 12, so the cell spans chambers 12
                            // and 13.
                            int ix = (bc * Options.NumberOfCellColumns + c) * nc, iy = (br * Options.NumberOfCellRows + r) * nr;
                            // The centre is the midpoint of the cell's first and last chamber
                            // positions plus half a chamber, moved back by the ROI origin. With
                            // positions 100 and 130, width 20 and roi.X 0, x = 115 + 10 = 125.
                            // With nc = 1 both indices name the same chamber.
                            block[r, c].Center = new PointF(
                                roi.X + (xAxis.Positions[ix] + xAxis.Positions[ix + nc - 1]) / 2f + Options.ChamberSize.Width / 2f,
                                roi.Y + (yAxis.Positions[iy] + yAxis.Positions[iy + nr - 1]) / 2f + Options.ChamberSize.Height / 2f);
                        }
                    }
                }
            }
            return true;
        }
    }

    public static class ImageStatistics
    {
        // Grey erosion with a disk.Width x disk.Height rectangle, written back into data.
        public static void MinimumFiltering(ref ushort[] data, int width, int height, Size disk)
        {
            ushort[] tmp = new ushort[data.Length];
            // The filter is separable: a horizontal minimum goes into tmp, then a vertical minimum
            // of tmp goes back into data. The window is clipped at the edges and spans 2 * (size /
            // 2) + 1 pixels, so an even width of 4 acts as 5.
            int hx = disk.Width / 2, hy = disk.Height / 2;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Starts at MaxValue so any pixel lowers it. The clipped window always
                    // contains at least the pixel itself.
                    ushort m = ushort.MaxValue;
                    for (int k = Math.Max(0, x - hx); k <= Math.Min(width - 1, x + hx); k++)
                        m = Math.Min(m, data[y * width + k]);
                    tmp[y * width + x] = m;
                }
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    ushort m = ushort.MaxValue;
                    for (int k = Math.Max(0, y - hy); k <= Math.Min(height - 1, y + hy); k++)
                        m = Math.Min(m, tmp[k * width + x]);
                    data[y * width + x] = m;
                }
        }

        // Replaces the image by its least squares surface a + bx + cy + dx^2 + exy + fy^2.
        public static void SmoothImageWithBiQuadraticFitting(BMImage image)
        {
            ushort[] p = image.PixelData as ushort[];
            // step sub-samples the image to about 20000 points for the fit. For example, 2000 x
            // 1000 gives sqrt(100) = 10, so 200 x 100 samples.
            int w = image.size.Width, h = image.size.Height, step = Math.Max(1, (int)Math.Sqrt(w * (double)h / 20000));
            // a collects the 6x6 sums of t[i]*t[j] and b the sums of t[i]*pixel, which are the
            // normal equations of the six-term surface.
            double[] a = new double[36], b = new double[6], t = new double[6];
            for (int y = 0; y < h; y += step)
                for (int x = 0; x < w; x += step)
                {
                    // Coordinates are scaled to [0,1) so the squared terms stay small. The same
                    // scaling is used again when the surface is evaluated.
                    Terms(x / (double)w, y / (double)h, t);
                    for (int i = 0; i < 6; i++)
                    {
                        b[i] += t[i] * p[y * w + x];
                        for (int j = 0; j < 6; j++)
                            a[i * 6 + j] += t[i] * t[j];
                    }
                }
            // If the system cannot be solved, the image is left unchanged. Otherwise b is read
            // below as the six coefficients, in the order set by Terms.
            if (!NativeMethods.Solve(a, b, 6))
                return;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Terms(x / (double)w, y / (double)h, t);
                    double v = 0;
                    for (int i = 0; i < 6; i++)
                        v += b[i] * t[i];
                    // Rounded to the nearest value and clamped to the 16-bit range, so the surface
                    // cannot wrap around.
                    p[y * w + x] = (ushort)Math.Max(0, Math.Min(65535, v + 0.5));
                }
        }

        private static void Terms(double x, double y, double[] t)
        {
            // This term order fixes which coefficient belongs to which term, both when
            // accumulating and when evaluating.
            t[0] = 1; t[1] = x; t[2] = y; t[3] = x * x; t[4] = x * y; t[5] = y * y;
        }

        // image = image * mean(background) / background, pixel by pixel.
        public static void FlatFielding(BMImage image, BMImage background)
        {
            ushort[] p = image.PixelData as ushort[], q = background.PixelData as ushort[];
            double mean = 0;
            foreach (ushort v in q)
                mean += v;
            // The background mean is taken over all of q, even when the image is shorter.
            mean /= q.Length;
            for (int i = 0; i < p.Length && i < q.Length; i++)
                p[i] = (ushort)Math.Min(65535, p[i] * mean / Math.Max((int)q[i], 1) + 0.5);
        }
    }

    // Twin-column chips: chamber positions are fitted by least squares to column pair, twin side and row; a chamber further
    // than two thirds of a pitch from its fit is moved to the fit and marked not found (overRide).
    public class LeastSquaresInterpolation2D
    {
        /// <summary>
        /// m_columns counts column pairs. The data arrays are indexed [x, y], with x running over 2
        /// * m_columns twin columns and y over m_rows.
        /// </summary>
        private readonly int m_rows, m_columns;
        private readonly C2DBoxData m_data;
        private readonly bool m_overRide;
        public SizeF RegularSpacing { get; private set; }
        public SizeF AbnormalSpacing { get; private set; }
        public CellInterpolationScheme Scheme { get; private set; }

        public LeastSquaresInterpolation2D(int rows, int columns, C2DBoxData data, SizeF regularSpacing, SizeF abnormalSpacing, bool overRide, CellInterpolationScheme scheme)
        {
            m_rows = rows;
            m_columns = columns;
            m_data = data;
            RegularSpacing = regularSpacing;
            AbnormalSpacing = abnormalSpacing;
            m_overRide = overRide;
            Scheme = scheme;
        }

        public void Run(C2DBoxData output)
        {
            // ax and ay receive the same normal matrix because x and y share the model terms; only
            // the right-hand sides bx and by differ.
            double[] ax = new double[16], bx = new double[4], ay = new double[16], by = new double[4], t = new double[4];
            for (int x = 0; x < 2 * m_columns; x++)
                for (int y = 0; y < m_rows; y++)
                {
                    CBoxData d = m_data.m_data[x, y];
                    // The model terms are a constant, the column pair x / 2 (integer division),
                    // the row y and the twin side x % 2. For example, x = 5 is pair 2, side 1.
                    t[0] = 1; t[1] = x / 2; t[2] = y; t[3] = x % 2;
                    for (int i = 0; i < 4; i++)
                    {
                        bx[i] += t[i] * d.wellx;
                        by[i] += t[i] * d.welly;
                        for (int j = 0; j < 4; j++)
                            ax[i * 4 + j] = ay[i * 4 + j] += t[i] * t[j];
                    }
                }
            // If either solve fails, output is left as it is. Otherwise bx[1] is the fitted x step
            // per column pair and by[2] the y step per row, and these set the outlier limits
            // below.
            if (!NativeMethods.Solve(ax, bx, 4) || !NativeMethods.Solve(ay, by, 4))
                return;
            for (int x = 0; x < 2 * m_columns; x++)
                for (int y = 0; y < m_rows; y++)
                {
                    double fx = bx[0] + bx[1] * (x / 2) + bx[2] * y + bx[3] * (x % 2);
                    double fy = by[0] + by[1] * (x / 2) + by[2] * y + by[3] * (x % 2);
                    // Fits are taken from m_data but corrections are written into output.
                    CBoxData d = output.m_data[x, y];
                    // The limit is two thirds of the step on each axis. With a pair step of 30 px,
                    // a chamber 21 px off in x is replaced. Without overRide nothing changes.
                    if (m_overRide && (Math.Abs(fx - d.wellx) > 0.667 * Math.Abs(bx[1]) || Math.Abs(fy - d.welly) > 0.667 * Math.Abs(by[2])))
                    {
                        // The rounded fit is floored at 0 before the cast to ushort.
                        d.wellx = (ushort)Math.Max(0, fx + 0.5);
                        d.welly = (ushort)Math.Max(0, fy + 0.5);
                        d.bwellfound = false;
                    }
                }
        }
    }
}
