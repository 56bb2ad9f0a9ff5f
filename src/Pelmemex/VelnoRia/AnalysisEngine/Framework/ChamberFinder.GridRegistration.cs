/*
 * Holds two groups of analysis steps for chamber chips. The first group is the threshold and hit
 * steps, which share one calling form: they take ArrayLists of parameters, inputs and outputs,
 * cast each entry by position to a typed container, and fill the output containers in place. Their
 * types line up, so per-well ratio thresholds can feed hit marking, hits can feed per-block
 * counting, and counts can feed the concentration output. The second group is grid registration.
 * It reloads the image, enhances corner chambers, builds grid options from the chip definition and
 * the image rotation, narrows the search ROI by matching intensity projections, runs Registration,
 * and converts the grid into per-block chamber outputs. Both groups depend on the chip layout held
 * in m_chipRun and the well, block and color counts.
 */
using static Pelmemex.VelnoRia.Common.ImagingProcessing.GridFinderManagedLayer;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Drawing;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;


namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public partial class ChamberFinder
    {
        /// <summary>
        /// Computes one automatic threshold per color and block, using the mean and variance images
        /// inside each block's bounding box. Color 0 is never touched. Columns from the block count
        /// up to m_iNumXWells get PanelBasedThresholdIndicator instead, so the second dimension of
        /// the threshold array must be at least m_iNumXWells wide.
        /// </summary>
        public eAnalysisERROR AutoCtThresholdPanel(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            C1D2DDouble data_mean = (C1D2DDouble)input[0];
            C1D2DDouble data_variance = (C1D2DDouble)input[1];
            // The output container is filled in place, and the reference stored in output[0] is
            // kept.
            C2DDouble data_threshold = (C2DDouble)output[0];

            int iTotalBlocks = m_chipRun.GetBlockCount();

            for (int color = 1; color < m_iNumColors; color++)
            {
                for (int block_num = 0; block_num < iTotalBlocks; block_num++)
                {
                    int minx = 0, miny = 0, maxx = 0, maxy = 0;
                    m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(block_num, ref minx, ref miny, ref maxx, ref maxy);

                    // 0.7 * 100 passes 70 as the percentile argument.
                    data_threshold.m_data[color, block_num] = AutoPanelThresholdByPercentile(data_mean, data_variance, minx, miny, maxx, maxy, color, 0.7 * 100);
                }

                for (int block_num = iTotalBlocks; block_num < m_iNumXWells; block_num++)
                {
                    data_threshold.m_data[color, block_num] = PanelBasedThresholdIndicator;
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Fills the per-block thresholds from user parameters. Parameters are taken in order, one
        /// for each color-and-block slot. par_index is clamped to the last parameter, so a short
        /// list repeats its last value. For example, 3 colors (2 processed) with 4 blocks gives 8
        /// slots; with 5 parameters, slots 5 to 7 all read pars[4]. An empty list gives index -1,
        /// which ArrayList rejects with an exception.
        /// </summary>
        public eAnalysisERROR InputCtThresholdPanel(ArrayList pars, ArrayList input, ref ArrayList output)
        {
            C2DDouble data_threshold = (C2DDouble)output[0];
            int iTotalBlocks = m_chipRun.GetBlockCount();
            int pars_index = 0;

            for (int color = 1; color < m_iNumColors; color++)
            {
                for (int block_num = 0; block_num < iTotalBlocks; block_num++)
                {
                    // Block numeric IDs are 1-based, so block_num + 1 is mapped to the DID block
                    // index, and that index is used as the threshold column.
                    int bid = m_chipRun.GetDIDBlockIndexFromBlockNumericID(block_num + 1);
                    int par_index = Math.Min(pars_index++, pars.Count - 1);

                    // When manual thresholds are being initialised, the current threshold, rounded
                    // to 3 decimals, is first written into the parameter list. The read below then
                    // returns that rounded value, so the threshold is only rounded, and the
                    // parameters now mirror it.
                    if (m_fw.m_appDefinition.m_bInitManualThreshold)
                        pars[par_index] = Math.Round(data_threshold.m_data[color, bid], 3);

                    // The entry must be a boxed double, because unboxing a boxed int to double
                    // throws.
                    double par = (double)pars[par_index];
                    data_threshold.m_data[color, bid] = par;
                }

                for (int block_num = iTotalBlocks; block_num < m_iNumXWells; block_num++)
                {
                    data_threshold.m_data[color, block_num] = PanelBasedThresholdIndicator;
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Takes its arguments as (input, pars, output), unlike the two Ct methods above. For each
        /// color, one global ratio range is found first. A threshold is then computed per block
        /// from its bounding box, and that value is copied to every well in the box, with both
        /// bounds inclusive.
        /// </summary>
        public eAnalysisERROR RatioAutoThresholdPanel(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            //Inputs
            C2D2DDouble data_ampdata = (C2D2DDouble)input[0];
            C1D2DByte data_yesno = (C1D2DByte)input[1];
            double cutoff = (double)pars[0];

            //outputs
            C1D2DDouble data_threshold = (C1D2DDouble)output[0];
            // Each per-color threshold map is sized X wells by Y wells.
            ArrayList _alDim = new ArrayList();
            _alDim.Add((int)m_iNumXWells);
            _alDim.Add((int)m_iNumYWells);
            int noBlocks = m_chipRun.GetBlockCount();

            for (int col = 1; col < m_iNumColors; col++)
            {
                // A map is allocated only when missing. An existing map is reused, and only the
                // wells inside block boxes are overwritten.
                if (data_threshold.m_data[col] == null)
                {
                    data_threshold.m_data[col] = new C2DDouble(_alDim);
                    data_threshold.m_data[col].Init();
                }
              
                // The max and min are computed once per color, so every block of that color uses
                // the same range.
                double max_ratio = 0;
                double min_ratio = 0;
                GetRatioMaxMin(data_ampdata, data_yesno, col, ref max_ratio, ref min_ratio);  // Note that block and chambers disabled by scanimage are not set disabled in AE. Hence, they will join in the AA should they have their data within the range of threshold. 

                for (int bx = 0; bx < noBlocks; bx++)
                {
                    int minx = 0, miny = 0, maxx = 0, maxy = 0;
                    m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(bx, ref minx, ref miny, ref maxx, ref maxy);
                    double thres = CalculateRatioThreshold(data_ampdata, data_yesno, col, minx, miny, maxx, maxy, max_ratio, min_ratio, false);
                    for (int x = minx; x <= maxx; x++)
                    {
                        for (int y = miny; y <= maxy; y++)
                            data_threshold.m_data[col].m_data[x, y] = thres;
                    }
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Spreads one user parameter per color-and-block slot over every well in that block's
        /// bounding box. The parameter index is clamped as in InputCtThresholdPanel. Blocks are
        /// visited by numeric ID, with bx + 1 mapped to the DID index, which selects the bounding
        /// box.
        /// </summary>
        public eAnalysisERROR RatioUserThresholdPanel(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            //outputs
            C1D2DDouble data_threshold = (C1D2DDouble)output[0];

            ArrayList _alDim = new ArrayList();
            _alDim.Add((int)m_iNumXWells);
            _alDim.Add((int)m_iNumYWells);
            int noBlocks = m_chipRun.GetBlockCount();

            int pars_index = 0;
            for (int col = 1; col < m_iNumColors; col++)
            {
                if (data_threshold.m_data[col] == null)
                {
                    data_threshold.m_data[col] = new C2DDouble(_alDim);
                    data_threshold.m_data[col].Init();
                }

                for (int bx = 0; bx < noBlocks; bx++)
                {
                    // par_index advances once per block, not once per well, so every well in a box
                    // shares one parameter slot.
                    int par_index = Math.Min(pars_index++, pars.Count - 1);

                    int minx = 0, miny = 0, maxx = 0, maxy = 0;
                    int bid = m_chipRun.GetDIDBlockIndexFromBlockNumericID(bx + 1);
                    m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(bid, ref minx, ref miny, ref maxx, ref maxy);
                    for (int x = minx; x <= maxx; x++)
                    {
                        for (int y = miny; y <= maxy; y++)
                        {
                            // With manual initialisation on, each well writes its own rounded
                            // value into the shared slot and reads it straight back. Each well
                            // therefore keeps its own value rounded to 3 decimals. The slot ends
                            // up holding the value of the last well visited, at (maxx, maxy).
                            if (m_fw.m_appDefinition.m_bInitManualThreshold)
                                pars[par_index] = Math.Round(data_threshold.m_data[col].m_data[x, y], 3);

                            double par = (double)pars[par_index];
                            data_threshold.m_data[col].m_data[x, y] = par;
                        }
                    }
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Marks a well as a hit only when two things hold: its amplitude for the color (from
        /// data_ampdata.m_data[0, col]) is at or above that well's threshold, and bit 0 of its
        /// yes/no byte is set. An amplitude equal to the threshold counts as a hit. Every well on
        /// the chip is tested, so the threshold map must hold a value for wells outside any block
        /// too.
        /// </summary>
        public eAnalysisERROR RatioTargetHitMarking(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            //Inputs
            C2D2DDouble data_ampdata = (C2D2DDouble)input[0];
            C1D2DByte data_yesno = (C1D2DByte)input[1];
            C1D2DDouble data_threshold = (C1D2DDouble)input[2];

            //outputs
            C1D2DBool data_hit = (C1D2DBool)output[0];
            ArrayList _alDim = new ArrayList();
            _alDim.Add((int)this.m_iNumXWells);
            _alDim.Add((int)this.m_iNumYWells);

            for (int col = 1; col < m_iNumColors; col++)
            {
                // The hit map is allocated only when missing. Every well is then written below, so
                // no earlier values survive.
                if (data_hit.m_data[col] == null)
                {
                    data_hit.m_data[col] = new C2DBool(_alDim);
                    data_hit.m_data[col].Init();
                }

                for (int x = 0; x < m_iNumXWells; x++)
                {
                    for (int y = 0; y < m_iNumYWells; y++)
                    {
                        // Example: amplitude 0.52 against threshold 0.50 with yes/no byte 3 gives
                        // a hit. The same amplitude with byte 2 does not, because bit 0 is clear.
                        if (data_ampdata.m_data[0, col].m_data[x, y] >= data_threshold.m_data[col].m_data[x, y] && (data_yesno.m_data[col].m_data[x, y] & 1) != 0)
                            data_hit.m_data[col].m_data[x, y] = true;
                        else
                            data_hit.m_data[col].m_data[x, y] = false;
                    }
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Counts hit wells per color and per block. The loop variables bx and by are well
        /// coordinates. m_chipRun maps each hit well to its block index, and the count for that
        /// color and block goes up by one.
        /// </summary>
        public eAnalysisERROR TargetHitCountingPerBlock(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            //Inputs
            C1D2DBool data_hit = (C1D2DBool)input[0];

            //outputs
            C2DInt data_count = (C2DInt)output[0];
            // The count matrix is colors by (X blocks × Y blocks). Block indices returned by
            // GetBlockIndex must fall inside that range.
            ArrayList _alCountDim = new ArrayList();
            _alCountDim.Add((int)m_iNumColors);
            _alCountDim.Add((int)(m_iNumXBlocks * m_iNumYBlocks));
            if (data_count == null)
            {
                data_count = new C2DInt(_alCountDim);
            }
            // Init runs before the loops on every call, and the counts are added onto whatever
            // Init leaves.
            data_count.Init();

            for (int bx = 0; bx < m_iNumXWells; bx++)
            {
                for (int by = 0; by < m_iNumYWells; by++)
                {
                    for (int col = 1; col < m_iNumColors; col++)
                    {
                        // data_hit.m_data[col] must already exist for every color from 1 upward.
                        // Color 0 is never read.
                        if (data_hit.m_data[col].m_data[bx, by])
                        {
                            int block_index = this.m_chipRun.GetBlockIndex(bx, by);
                            data_count.m_data[col, block_index] += 1;
                        }
                    }
                }
            }
            return eAnalysisERROR.eNoERROR;
        }

        /// <summary>
        /// Copies the per-block hit counts into the double-valued concentration matrix unchanged,
        /// for colors 1 and up. It also stores the name from pars[0] as the first output name. Row
        /// 0 of the matrix is left as it was.
        /// </summary>
        public eAnalysisERROR CtTargetConcentrationComputingPerBlock(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            //Inputs
            C2DInt data_count = (C2DInt)input[0];
            C1D2DDouble data_bewe = (C1D2DDouble)input[1];
            string output_macro_names = (string)pars[0];

            //Outputs
            C2DDouble data_conc = (C2DDouble)output[0];
            // pars[0] must be a string, and output[1] must already hold a name container with at
            // least one slot.
            C1DString data_out_names = (C1DString)output[1];
            ArrayList _alCountDim = new ArrayList();
            _alCountDim.Add((int)m_iNumColors);
            _alCountDim.Add((int)(m_iNumXBlocks * m_iNumYBlocks));
            if (data_conc == null)
            {
                data_conc = new C2DDouble(_alCountDim);
                data_conc.Init();
            }

            for (int col = 1; col < m_iNumColors; col++)
            {
                for (int b = 0; b < m_iNumXBlocks * m_iNumYBlocks; b++)
                {
                    data_conc.m_data[col, b] = data_count.m_data[col, b];
                }
            }

            data_out_names.m_data[0] = output_macro_names;
            return eAnalysisERROR.eNoERROR;
        }
        /// <summary>
        /// Returns null if the corner-enhanced image cannot be produced or Registration fails.
        /// Otherwise it returns the per-block results. The grid is built on the enhanced image, but
        /// the results are converted using the original image's pixel resolution.
        /// </summary>
        private BlockGridFinderManagedVelnoRiaOutputs RunGridRegistration(BMImage myBMimg, ChamberInfo algoParameters)
        {
            BMImage myProcessedImg = null;
            if ((myProcessedImg = ImageCornerEnhancement(myBMimg.FileName)) == null)
                return null;

            // The enhanced image is loaded fresh from file, so resolution and rotation are copied
            // from the input image. SetOptions and the ROI estimate read both values.
            myProcessedImg.PixelResolution = myBMimg.PixelResolution;
            myProcessedImg.ImageRotationRelatedToChipDefinition = myBMimg.ImageRotationRelatedToChipDefinition;

            Grid grid = CreateGrid(myProcessedImg, algoParameters);
            if (grid.Registration())
                return GetGridRegistrationResults(myBMimg, grid, algoParameters);
            else
                return null;
        }

        // Enhance corner chambers to make the chamber hole be a bright annulus, which helps grid registration
        private BMImage ImageCornerEnhancement(string imageFileName)
        {
            // The image file name is resolved against the run's data folder.
            string fullPath = System.IO.Path.Combine(m_chiprunWrapper.m_strDataFolder, imageFileName);
            BMImage angleCorr = new BMImage(); // BMImage, which has been formerly angle-corrected
            if (!angleCorr.LoadFromFile(fullPath))
                return null;

            Size disk = (IsHD200k()) ? new Size(7, 7) : new Size(10, 6);  // experimentally obtained for UL 
            int width = angleCorr.size.Width, height = angleCorr.size.Height;
            // The pixel data must be 16-bit, because the cast to UInt16[] fails otherwise. The
            // minimum filter works on angleCorr's pixel array using the disk size chosen above.
            UInt16[] original = (UInt16[])angleCorr.PixelData;
            ImageStatistics.MinimumFiltering(ref original, width, height, disk);

            BMImage flatField = new BMImage();
            if (!flatField.LoadFromFile(fullPath)) // To keep the original image uncorrupted, reload the flat-fielding target image 
                return null;

            // Bi-quadratic smoothing of the filtered image is applied only to chips that are not
            // high density.
            if (!IsHighDensityChip())
                ImageStatistics.SmoothImageWithBiQuadraticFitting(angleCorr);

            // flatField is corrected against the filtered angleCorr, and the corrected second load
            // is what gets returned.
            ImageStatistics.FlatFielding(flatField, angleCorr);
            return flatField;
        }

        private Grid CreateGrid(BMImage myBMimg, ChamberInfo algoParameters)
        {
            // Options must be filled before the Grid is constructed, and the feature ROI is set on
            // the grid afterwards.
            Options options = new Options();
            SetOptions(options, myBMimg, algoParameters);

            Grid grid = new Grid(options, myBMimg,
                debugStep: CellInterpolationScheme.None,
                debugStep2: CellInterpolationScheme.Adaptive);

            SetFeatureROIWithMargins(grid, myBMimg, algoParameters, options);
            return grid;
        }

        private void SetOptions(Options options, BMImage myBMimg, ChamberInfo algoParameters)
        {
            // Only exactly 0.0 or 180.0 takes the direct mapping. Any other value, such as 90 or
            // 270, swaps columns and rows.
            double rotationDegree = myBMimg.ImageRotationRelatedToChipDefinition;
            if (rotationDegree == 0.0 || rotationDegree == 180.0) // images near 0 == 360
            {
                options.NumberOfBlockColumns = algoParameters.NumOfBlocks.X;
                options.NumberOfBlockRows = algoParameters.NumOfBlocks.Y;
                options.NumberOfCellColumns = algoParameters.NumOfChambersPerBlock.X;
                options.NumberOfCellRows = algoParameters.NumOfChambersPerBlock.Y;
                // Chamber size in pixels is the physical size divided by pixel resolution, then
                // truncated. For example, 100 in dX at resolution 5 gives 20 pixels.
                int x = (int)(algoParameters.ChamberSize.dX / myBMimg.PixelResolution.X);
                int y = (int)(algoParameters.ChamberSize.dY / myBMimg.PixelResolution.Y);
                options.ChamberSize = new Size(x, y);
            }
            else
            {
                options.NumberOfBlockColumns = algoParameters.NumOfBlocks.Y;
                options.NumberOfBlockRows = algoParameters.NumOfBlocks.X;
                options.NumberOfCellColumns = algoParameters.NumOfChambersPerBlock.Y;
                options.NumberOfCellRows = algoParameters.NumOfChambersPerBlock.X;
                int x = (int)(algoParameters.ChamberSize.dX / myBMimg.PixelResolution.X);
                int y = (int)(algoParameters.ChamberSize.dY / myBMimg.PixelResolution.Y);
                // In the rotated case, the pixel size computed along chip X becomes the image
                // height, and chip Y becomes the width.
                options.ChamberSize = new Size(y, x);
            }

            // This must run last, because for 200k chips it overrides the block counts set above.
            ModifyForAdditionalCellLayer(options, myBMimg);
        }

        /// <summary>
        /// Regular chips get one chamber per cell, with the cell size equal to the chamber size.
        /// The 200k chip is instead treated as a single block with two chamber columns per cell,
        /// using fixed chamber spacings and a fixed cell size.
        /// </summary>
        private void ModifyForAdditionalCellLayer(Options options, BMImage myBMimg) // for 200k chip that has one additional cell layer
        {
            // default values for regular chips
            if (!IsHD200k())
            {
                options.NumberOfChamberColumns = 1;
                options.NumberOfChamberRows = 1;
                options.CellSize = options.ChamberSize;
                return;
            }

            // for 200k chip
            options.NumberOfBlockColumns = 1;
            options.NumberOfBlockRows = 1;
            options.NumberOfChamberColumns = 2;
            options.NumberOfChamberRows = 1;
            // define 200k parameters
            float cp1rr = 6.96f; // By convention, the following "R" for rounded number. 
            float cp1cr = 6.96f;
            options.ChamberSpacings = new SizeF(cp1rr, cp1cr);
            float cp2r = 11.5f;
            float cp2c = 4.5f;
            options.CellSize = new SizeF(cp2r, cp2c);
        }

        // by limited ROI, the algorithm is accelerated
        private void SetFeatureROIWithMargins(Grid grid, BMImage myBMimg, ChamberInfo algoParameters, Options options)
        {
            // For the 200k chip, the whole image is the ROI and the projection search is skipped.
            // Other chips get an estimated feature ROI, widened by a margin.
            if (IsHD200k())
            {
                options.UseImageROI = true;
                options.ImageROI = new Rectangle(0, 0, myBMimg.size.Width, myBMimg.size.Height);
                return;
            }

            double gapForBlackBorder = 200; // upper bound on the width of black border in um
            // The limit sits just above 15, so a resolution of exactly 15 still uses the 200
            // margin.
            const double np = 15.000000000001;
            if (myBMimg.PixelResolution.X > np)
                gapForBlackBorder = 250; // upper bound on the width of black border in um

            // Example: at resolution 10 the margin is 200 / 10 = 20 pixels. At resolution 20 it is
            // 250 / 20 = 12.5, truncated to 12.
            int gapInPixel = (int)(gapForBlackBorder / myBMimg.PixelResolution.X); // gap in pixel

            Rectangle featureROI = EstimateFeatureROI(myBMimg, algoParameters, options);
            // When the estimate is Empty, no feature ROI is set on the grid.
            if (featureROI != Rectangle.Empty)
                grid.SetFeatureROIWithMargins(featureROI, gapInPixel);
        }

        private Rectangle EstimateFeatureROI(BMImage myBMimg, ChamberInfo algoParameters, Options options)
        {
            Size initialGridSize = Size.Empty;
            SizeF chamberSpacings = SizeF.Empty;
            // Gives the expected grid extent in pixels and the per-axis chamber pitch used to step
            // candidate sizes.
            GetInitialGridSizeFromChipDefinition(myBMimg, algoParameters, options, ref initialGridSize, ref chamberSpacings);

            // estimate the feature ROI from the image projection
            float[] projectedVerticallyLineIntensities = ProjectedLineIntensities(myBMimg, ProjectionDirection.Vertical);
            float[] projectedHorizontallyLineIntensities = ProjectedLineIntensities(myBMimg, ProjectionDirection.Horizontal);

            Rectangle roi = Rectangle.Empty;
            // The vertical projection, with one value per image column, goes into the parameter
            // named horizontalLine. The horizontal projection, with one per row, goes into
            // verticalLine.
            roi = SearchFreatureROIFromOptimalGridSize(initialGridSize, chamberSpacings, myBMimg,
                projectedVerticallyLineIntensities, projectedHorizontallyLineIntensities);

            return roi;
        }

        private void GetInitialGridSizeFromChipDefinition(BMImage myBMimg, ChamberInfo algoParameters, Options options, ref Size initialGridSize, ref SizeF chamberSpacings)
        {
            double rx = myBMimg.PixelResolution.X, ry = myBMimg.PixelResolution.Y;

            // isSquarePixel is true for any rotation other than exactly 0 or 180. Chip dY then
            // maps to image X, divided by ry, and dX maps to image Y.
            bool isSquarePixel = true;
            if (myBMimg.ImageRotationRelatedToChipDefinition == 0.0 || myBMimg.ImageRotationRelatedToChipDefinition == 180.0)
                isSquarePixel = false;

            double chamberSizeX = (isSquarePixel) ? algoParameters.ChamberSize.dY / ry : algoParameters.ChamberSize.dX / rx;
            double chamberSizeY = (isSquarePixel) ? algoParameters.ChamberSize.dX / rx : algoParameters.ChamberSize.dY / ry;

            double intraBlockSpacingX = (isSquarePixel) ? algoParameters.Intra_Block_ChamberSpacing.dY / ry : algoParameters.Intra_Block_ChamberSpacing.dX / rx;
            double intraBlockSpacingY = (isSquarePixel) ? algoParameters.Intra_Block_ChamberSpacing.dX / rx : algoParameters.Intra_Block_ChamberSpacing.dY / ry;

            double interBlockSpacingX = (isSquarePixel) ? algoParameters.Inter_Block_Spacing.dY / ry : algoParameters.Inter_Block_Spacing.dX / rx;
            double interBlockSpacingY = (isSquarePixel) ? algoParameters.Inter_Block_Spacing.dX / rx : algoParameters.Inter_Block_Spacing.dY / ry;

            chamberSpacings = new SizeF((float)intraBlockSpacingX, (float)intraBlockSpacingY);

            // Extent per axis is pitch × (cells − 1) + chamber size, plus inter-block spacing ×
            // (blocks − 1). Example: pitch 30, 4 cell columns and chamber 20 give 110; with 2
            // block columns and inter-block 150, the width is 260. Here left and right hold
            // widths, not positions.
            double left = intraBlockSpacingX * (options.NumberOfCellColumns - 1) + chamberSizeX;
            double right = intraBlockSpacingY * (options.NumberOfCellRows - 1) + chamberSizeY;
            int x = (int)(left + interBlockSpacingX * (options.NumberOfBlockColumns - 1));
            int y = (int)(right + interBlockSpacingY * (options.NumberOfBlockRows - 1));

            initialGridSize = new Size(x, y);
        }

        /// <summary>
        /// Vertical sums each column over all rows, giving one value per x. Horizontal sums each
        /// row, giving one value per y. Pixels are read row-major, at index y * width + x.
        /// </summary>
        private float[] ProjectedLineIntensities(BMImage myBMimg, ProjectionDirection direction) // Projection onto the longer chip direction
        {
            int width = myBMimg.size.Width;
            int height = myBMimg.size.Height;
            float[] line = null;
            UInt16[] original = (UInt16[])myBMimg.PixelData;

            if (direction == ProjectionDirection.Vertical)
            {
                line = new float[width];

                // initialization
                for (int x = 0; x < width; x++)
                    line[x] = 0.0f;

                // the projection's line scan
                for (int x = 0; x < width; x++) // x-axis: width -- 
                {
                    for (int y = 0; y < height; y++)
                        line[x] += original[y * width + x];
                }
            }
            else // ProjectionDirection.HORIZONTAL
            {
                line = new float[height];

                // initialization
                for (int y = 0; y < height; y++)
                    line[y] = 0.0f;

                // the projection's line scan
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                        line[y] += original[y * width + x];
                }
            }

            return line;
        }

        /// <summary>
        /// Returns Empty when the expected grid is larger than the image on either axis. Otherwise
        /// it tries 11 candidate sizes, each one chamber pitch apart around the expected size. For
        /// each candidate it finds the best window sum and records how much that sum grew from the
        /// previous candidate. It then picks, per axis, the size after which the growth drops
        /// sharply.
        /// </summary>
        private Rectangle SearchFreatureROIFromOptimalGridSize(Size initialGridSize, SizeF chamberSpacings, BMImage myBMimg,
            float[] horizontalLine, float[] verticalLine)
        {
            Rectangle roi = Rectangle.Empty;

            int width = myBMimg.size.Width;
            int height = myBMimg.size.Height;

            if (initialGridSize.Width > width || initialGridSize.Height > height)
                return roi;

            Size bestGridSize = Size.Empty;
            int left = 0, right = 0;
            float sumBestMatched = float.NegativeInfinity;
            float sumBestMatched2 = float.NegativeInfinity;

            float sizeOfChamberWidth = 0, sizeOfChamberHeight = 0;

            int iterPar = 5;

            float[] leftOfGridVertically = new float[iterPar * 2 + 1];
            float[] topOfGridHorizontally = new float[iterPar * 2 + 1];

            // Each candidate size has 0.5 added before truncation, which rounds it to the nearest
            // pixel.
            for (int i = -iterPar; i <= iterPar; i++)
            {
                sizeOfChamberWidth  = initialGridSize.Width  + chamberSpacings.Width  * i + 0.5f;
                sizeOfChamberHeight = initialGridSize.Height + chamberSpacings.Height * i + 0.5f;
                
                Size gridSize = new Size((int)sizeOfChamberWidth, (int)sizeOfChamberHeight);

                float previousMaxHorizontal = sumBestMatched;
                float previousMaxVertical = sumBestMatched2;

                left = MatchGridTemplateToImage(gridSize, width, height, horizontalLine, ProjectionDirection.Vertical, ref sumBestMatched);
                right = MatchGridTemplateToImage(gridSize, width, height, verticalLine, ProjectionDirection.Horizontal, ref sumBestMatched2);

                // The first candidate has no predecessor and is skipped, so its index of −1 is
                // never written. Entry k holds the gain from candidate k−5 to candidate k−4, and
                // the last entry stays 0. A candidate too large for any window yields
                // NegativeInfinity and stores no gain.
                if (previousMaxHorizontal != float.NegativeInfinity && sumBestMatched != float.NegativeInfinity)
                    leftOfGridVertically[i + iterPar - 1] = sumBestMatched - previousMaxHorizontal; // difference of adjacent sum_values 

                if (previousMaxVertical != float.NegativeInfinity && sumBestMatched2 != float.NegativeInfinity)
                    topOfGridHorizontally[i + iterPar - 1] = sumBestMatched2 - previousMaxVertical;
            }

            bool rightPeakflag = false, leftPeakflag = false;
            left = -1; right = -1;

            float thETA = 1.75f;
            float lineAveragingRunningSum = 0;
            float verticalAveragingRunningSum = 0;
            int count = 1;

            sizeOfChamberWidth = 0;
            sizeOfChamberHeight = 0;

            int j = 0;
            // j runs from −3 to 3, reading gain entries 2 to 8 and comparing each against the next
            // entry. count equals the number of gains summed so far, so each average is a true
            // running mean.
            for (j = -iterPar + 2; j < iterPar - 1; j++) // iter
            {
                lineAveragingRunningSum += leftOfGridVertically[j + iterPar];
                float lineAveraging = lineAveragingRunningSum / count;

                if (!rightPeakflag) // if X-WIDTH is not calculated
                {
                    // The running mean of gains is compared with 1.75 times the next gain.
                    // Example: gains 100, 100, 100 followed by 40 give a mean of 100, which
                    // exceeds 70. That selects candidate j + 1, the last size before the drop, and
                    // its best start column is recomputed.
                    if (lineAveraging > thETA * leftOfGridVertically[j + iterPar + 1])
                    {
                        sizeOfChamberWidth = initialGridSize.Width + chamberSpacings.Width * (j + 1)  + 0.5f;
                        left = MatchGridTemplateToImage(new Size((int)sizeOfChamberWidth, 0), width, height, horizontalLine, ProjectionDirection.Vertical);
                        rightPeakflag = true;
                    }
                }

                verticalAveragingRunningSum += topOfGridHorizontally[j + iterPar];
                float verticalAveraging = verticalAveragingRunningSum / count;

                if (!leftPeakflag) // if Y-LENGTH is not calculated.
                {
                    if (verticalAveraging > thETA * topOfGridHorizontally[j + iterPar + 1])
                    {
                        sizeOfChamberHeight = initialGridSize.Height + chamberSpacings.Height * (j + 1) + 0.5f;
                        right = MatchGridTemplateToImage(new Size(0, (int)sizeOfChamberHeight), width, height, verticalLine, ProjectionDirection.Horizontal);
                        leftPeakflag = true;
                    }
                }

                // The loop stops only once both axes have found a size. The count is not advanced
                // on the iteration that breaks.
                if (rightPeakflag && leftPeakflag) // if both X-WIDTH and Y-WIDTH are calculated.
                {
                    bestGridSize = new Size((int)sizeOfChamberWidth, (int)sizeOfChamberHeight);
                    break;
                }

                count++;
            } // iter end

            // If either axis never met the drop test, its start stays −1 and no ROI is returned.
            if (left == -1 || right == -1)
                return roi;

            // left is the x start and right is the y start, and the size comes from the chosen
            // candidates.
            roi = new Rectangle(left, right, bestGridSize.Width, bestGridSize.Height);
            return roi;
        }

        private int MatchGridTemplateToImage(Size gridSize, int imageWidth, int imageHeight, float[] line, ProjectionDirection direction)
        {
            // Overload for callers that need only the start position, discarding the best sum.
            float dummy = 0.0f;
            return MatchGridTemplateToImage(gridSize, imageWidth, imageHeight, line, direction, ref dummy);
        }

        /// <summary>
        /// Slides a window of the grid's length along the projection and returns the start with the
        /// largest sum. Because the comparison is strict, the earliest start wins ties. Starts run
        /// from 0 to image length − grid length − 1. Example: line [1,5,5,1,0] with length 2 tries
        /// starts 0 to 2, with sums 6, 10 and 6, so it returns 1. If the grid is not shorter than
        /// the image, it returns int.MinValue with sum NegativeInfinity.
        /// </summary>
        private int MatchGridTemplateToImage(Size gridSize, int imageWidth, int imageHeight, float[] line, ProjectionDirection direction, ref float maximumSum)
        {
            int bestStart = int.MinValue;
            float max_sum = float.NegativeInfinity;

            if (direction == ProjectionDirection.Vertical)
            {
                for (int width_Loop = 0; width_Loop < imageWidth - gridSize.Width; width_Loop++)
                {
                    float sum = 0.0f;
                    for (int x = 0; x < gridSize.Width; x++)
                        sum += line[x + width_Loop];

                    if (sum > max_sum)
                    {
                        max_sum = sum;
                        bestStart = width_Loop;
                    }
                }
            }
            else // ProjectionDirection.HORIZONTAL
            {
                for (int height_Loop = 0; height_Loop < imageHeight - gridSize.Height; height_Loop++)
                {
                    float sum = 0.0f;
                    for (int y = 0; y < gridSize.Height; y++)
                        sum += line[y + height_Loop];

				    if (sum > max_sum)
				    {
					    max_sum = sum;
					    bestStart = height_Loop;
				    }
                }
            }

            maximumSum = max_sum;
            return bestStart;
        }

        private BlockGridFinderManagedVelnoRiaOutputs GetGridRegistrationResults(BMImage myBMimg, Grid grid, ChamberInfo algoParameters)
        {
            BlockGridFinderManagedVelnoRiaOutputs output = 
                        new BlockGridFinderManagedVelnoRiaOutputs();
            // 200k chips are filled by Set200kResults. The code below handles the regular block
            // layout.
            if (IsHD200k())
            {
                Set200kResults(output, myBMimg, grid, algoParameters);
            }
            else
            {
                int numOfCellColumns = grid.Options.NumberOfCellColumns;
                int numOfCellRows = grid.Options.NumberOfCellRows;
                int numOfBlockColumns = grid.Options.NumberOfBlockColumns;
                int numOfBlockRows = grid.Options.NumberOfBlockRows;
                // There is one output per block, stored column by column: index = column × rows +
                // row. The grid itself is indexed [row, column].
                output.ArrayBlockOutputs = new GridFinderManagedVelnoRiaOutputs[numOfBlockColumns * numOfBlockRows];

                // Half chamber size in pixels is rounded to the nearest integer. Example: 25 at
                // resolution 2 gives 6.25 + 0.5, truncated to 6.
                int halfOfChamberSizeX = (int)(algoParameters.ChamberSize.dX / myBMimg.PixelResolution.X / 2.0 + 0.5);
                int halfOfChamberSizeY = (int)(algoParameters.ChamberSize.dY / myBMimg.PixelResolution.Y / 2.0 + 0.5);

                // The swap follows the camera orientation reported by m_chipRun, not the image
                // rotation used in SetOptions.
                if (m_chipRun.IsCameraRotated90or270Degrees())
                {
                    int temp = halfOfChamberSizeX;
                    halfOfChamberSizeX = halfOfChamberSizeY;
                    halfOfChamberSizeY = temp;
                }

                int block_index = 0;
                for (int blockColumnIndex = 0; blockColumnIndex < numOfBlockColumns; blockColumnIndex++)
                {
                    for (int blockRowIndex = 0; blockRowIndex < numOfBlockRows; blockRowIndex++)
                    {
                        // Corner chamber centers are set before all chamber centers for each
                        // block.
                        output.ArrayBlockOutputs[block_index] = new GridFinderManagedVelnoRiaOutputs();
                        Block block = grid[blockRowIndex, blockColumnIndex];

                        // set centers of four corner chambers
                        SetCornerChambersUpperLeft(output.ArrayBlockOutputs[block_index],
                                                             halfOfChamberSizeX, halfOfChamberSizeY,
                                                             block,
                                                             numOfCellColumns, numOfCellRows);

                        // set centers of all chambers
                        SetAllChamberCenters(output.ArrayBlockOutputs[block_index],
                                                      halfOfChamberSizeX, halfOfChamberSizeY,
                                                      block,
                                                      numOfCellColumns, numOfCellRows);
                        block_index++;
                    }
                }
            }
            
            return output;
        }
    }
}
