/*
 * Converts a registered grid of chamber cells into per-chamber pixel boxes for the chamber
 * finder's outputs, and checks found block corners against a fitted layout. Set200kResults handles
 * a fixed 507 x 199 cell layout: it sizes two output blocks with InitializeResults, then fills the
 * corner and well arrays of each block from the same grid block, splitting the two chambers of
 * each cell between the blocks. CheckValidityOfCorners fits an affine map from an ideal
 * block-corner layout to the found corners, fails when any good corner strays by more than a
 * chamber, and fills rejected corners from the fit. FillImmunoSampleInfo copies per-well sample
 * names from the chip run into caller-supplied tables, and SetProgress forwards progress to a
 * backend callback.
 */
using System;
using System.Collections;
using System.Drawing;
using DotNetMatrix;

using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;
using static Pelmemex.VelnoRia.Common.ImagingProcessing.GridFinderManagedLayer;
using ModuleManagement;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	public partial class ChamberFinder
	{
		/// <summary>
		/// Builds both output blocks from grid[0,0] alone, which holds 507 rows by 199 cells. Each
		/// cell carries two chambers, one half spacing left and one half spacing right of its
		/// center, so the 398 chamber columns are split into two blocks of 199. The half sizes and
		/// the half spacing go to every helper, so each stored position is a box corner, not a
		/// center.
		/// </summary>
		private void Set200kResults(BlockGridFinderManagedVelnoRiaOutputs results, BMImage myBMimg, AnalysisEngine.GridRegistration.Grid grid, ChamberInfo algoParameters)
		{
			int cellColumns = 199;
			int middleCellColumnIndex = cellColumns / 2;
			int cellRows = 507;
			int chamberRows = cellRows;
			int chamberColumns = cellColumns;
			// Half the chamber size in pixels, rounded to nearest; e.g. dX 66 at resolution 6
			// gives 66 / 6 / 2 = 5.5, and 5.5 + 0.5 truncates to 6.
			int chamberHalfWidth = (int)((double)algoParameters.ChamberSize.dX / myBMimg.PixelResolution.X / 2.0 + 0.5);
			int chamberHalfHeight = (int)((double)algoParameters.ChamberSize.dY / myBMimg.PixelResolution.Y / 2.0 + 0.5);
			// With the camera turned 90 or 270 degrees, the chamber's X and Y sizes appear swapped
			// in the image, so the half sizes are exchanged.
			if (this.m_chipRun.IsCameraRotated90or270Degrees())
			{
				int swap = chamberHalfWidth;
				chamberHalfWidth = chamberHalfHeight;
				chamberHalfHeight = swap;
			}
			float chamberSpacingHalfWidth = grid.Options.ChamberSpacings.Width / 2f;
			Block block = grid[0, 0];
			// Must run before the setters, which write into the arrays it allocates.
			this.InitializeResults(results, chamberRows, chamberColumns);
			GridFinderManagedVelnoRiaOutputs firstBlockResults = results.ArrayBlockOutputs[0];
			this.SetFirstBlockCornerChambers(block, chamberHalfWidth, chamberHalfHeight, chamberSpacingHalfWidth, cellRows, cellColumns, middleCellColumnIndex, firstBlockResults);
			this.SetFirstBlockAllChambers(block, chamberHalfWidth, chamberHalfHeight, chamberSpacingHalfWidth, chamberRows, chamberColumns, firstBlockResults);
			GridFinderManagedVelnoRiaOutputs secondBlockResults = results.ArrayBlockOutputs[1];
			this.SetSecondBlockCornerChambers(block, chamberHalfWidth, chamberHalfHeight, chamberSpacingHalfWidth, cellRows, cellColumns, middleCellColumnIndex, secondBlockResults);
			this.SetSecondBlockAllChambers(block, chamberHalfWidth, chamberHalfHeight, chamberSpacingHalfWidth, chamberRows, chamberColumns, secondBlockResults);
		}

		/// <summary>
		/// Replaces whatever ArrayBlockOutputs held with exactly two blocks, each with 2x2 corner
		/// arrays and well arrays of rows by columns indexed [row, column].
		/// </summary>
		private void InitializeResults(BlockGridFinderManagedVelnoRiaOutputs results, int chamberRows, int chamberColumns)
		{
			int blockCount = 2;
			results.ArrayBlockOutputs = new GridFinderManagedVelnoRiaOutputs[blockCount];
			results.ArrayBlockOutputs[0] = new GridFinderManagedVelnoRiaOutputs();
			results.ArrayBlockOutputs[0].CornerXPositions = new int[2, 2];
			results.ArrayBlockOutputs[0].CornerYPositions = new int[2, 2];
			results.ArrayBlockOutputs[0].WellXPositions = new int[chamberRows, chamberColumns];
			results.ArrayBlockOutputs[0].WellYPositions = new int[chamberRows, chamberColumns];
			results.ArrayBlockOutputs[1] = new GridFinderManagedVelnoRiaOutputs();
			results.ArrayBlockOutputs[1].CornerXPositions = new int[2, 2];
			results.ArrayBlockOutputs[1].CornerYPositions = new int[2, 2];
			results.ArrayBlockOutputs[1].WellXPositions = new int[chamberRows, chamberColumns];
			results.ArrayBlockOutputs[1].WellYPositions = new int[chamberRows, chamberColumns];
		}

		/// <summary>
		/// Corner arrays are indexed [side, edge]: the first index picks the left (0) or right (1)
		/// column, and the second picks the top (0) or bottom (1) row. For this block the left side
		/// is the left chamber of cell column 0, and the right side is the left chamber of the
		/// middle cell, 99. Each value is the center minus the half spacing minus the half chamber
		/// size, rounded by +0.5 and truncation.
		/// </summary>
		private void SetFirstBlockCornerChambers(Block block, int chamberHalfWidth, int chamberHalfHeight, float chamberSpacingHalfWidth, int cellRows, int cellColumns, int middleCellColumnIndex, GridFinderManagedVelnoRiaOutputs firstBlockResults)
		{
			PointF center = block[0, 0].Center;
			firstBlockResults.CornerXPositions[0, 0] = (int)(center.X - chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			firstBlockResults.CornerYPositions[0, 0] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[cellRows - 1, 0].Center;
			firstBlockResults.CornerXPositions[0, 1] = (int)(center.X - chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			firstBlockResults.CornerYPositions[0, 1] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[0, middleCellColumnIndex].Center;
			firstBlockResults.CornerXPositions[1, 0] = (int)(center.X - chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			firstBlockResults.CornerYPositions[1, 0] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[cellRows - 1, middleCellColumnIndex].Center;
			firstBlockResults.CornerXPositions[1, 1] = (int)(center.X - chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			firstBlockResults.CornerYPositions[1, 1] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
		}

		/// <summary>
		/// Maps chamber column j to cell j / 2 and takes the left chamber for even j and the right
		/// chamber for odd j. So j = 0 and 1 are the two chambers of cell 0, and j = 198 is the
		/// left chamber of cell 99; this block ends halfway through the middle cell.
		/// </summary>
		private void SetFirstBlockAllChambers(Block block, int chamberHalfWidth, int chamberHalfHeight, float chamberSpacingHalfWidth, int chamberRows, int chamberColumns, GridFinderManagedVelnoRiaOutputs firstBlockResults)
		{
			for (int i = 0; i < chamberRows; i++)
			{
				for (int j = 0; j < chamberColumns; j++)
				{
					int cellRow = i;
					int cellColumn = j / 2;
					PointF center = block[cellRow, cellColumn].Center;
					int chamberInCell = j % 2;
					bool isLeftChamber = chamberInCell == 0;
					float x = center.X;
					if (isLeftChamber)
					{
						x -= chamberSpacingHalfWidth;
					}
					else
					{
						x += chamberSpacingHalfWidth;
					}
					// Subtracting the half chamber size turns the chamber center into the
					// upper-left corner of its box. The +0.5 before the int cast rounds to nearest
					// for non-negative values, e.g. 85.3 + 0.5 = 85.8 gives 85.
					x = x - (float)chamberHalfWidth + 0.5f;
					float y = center.Y - (float)chamberHalfHeight + 0.5f;
					firstBlockResults.WellXPositions[i, j] = (int)x;
					firstBlockResults.WellYPositions[i, j] = (int)y;
				}
			}
		}

		/// <summary>
		/// Mirrors the first block's corners from the other side of the middle cell. The left side
		/// is the right chamber of cell 99 and the right side is the right chamber of the last
		/// cell, 198, both using the center plus the half spacing.
		/// </summary>
		private void SetSecondBlockCornerChambers(Block block, int chamberHalfWidth, int chamberHalfHeight, float chamberSpacingHalfWidth, int cellRows, int cellColumns, int middleCellColumnIndex, GridFinderManagedVelnoRiaOutputs secondBlockResults)
		{
			PointF center = block[0, middleCellColumnIndex].Center;
			secondBlockResults.CornerXPositions[0, 0] = (int)(center.X + chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			secondBlockResults.CornerYPositions[0, 0] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[cellRows - 1, middleCellColumnIndex].Center;
			secondBlockResults.CornerXPositions[0, 1] = (int)(center.X + chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			secondBlockResults.CornerYPositions[0, 1] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[0, cellColumns - 1].Center;
			secondBlockResults.CornerXPositions[1, 0] = (int)(center.X + chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			secondBlockResults.CornerYPositions[1, 0] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
			center = block[cellRows - 1, cellColumns - 1].Center;
			secondBlockResults.CornerXPositions[1, 1] = (int)(center.X + chamberSpacingHalfWidth - (float)chamberHalfWidth + 0.5f);
			secondBlockResults.CornerYPositions[1, 1] = (int)(center.Y - (float)chamberHalfHeight + 0.5f);
		}

		/// <summary>
		/// Fills the second block's 507 x 199 box corners with the same arithmetic and rounding as
		/// the first block, but over cells 99 through 198.
		/// </summary>
		private void SetSecondBlockAllChambers(Block block, int chamberHalfWidth, int chamberHalfHeight, float chamberSpacingHalfWidth, int chamberRows, int chamberColumns, GridFinderManagedVelnoRiaOutputs secondBlockResults)
		{
			for (int i = 0; i < chamberRows; i++)
			{
				for (int j = 0; j < chamberColumns; j++)
				{
					int cellRow = i;
					// Shifts by one chamber so this block starts where the first stopped. j = 0
					// gives cell 1 / 2 + 99 = 99 with 1 % 2 = 1, the right chamber of the middle
					// cell; j = 1 gives the left chamber of cell 100; j = 198 gives the right
					// chamber of cell 198. The constant 99 equals middleCellColumnIndex for 199
					// cells.
					int cellColumn = (j + 1) / 2 + 99;
					PointF center = block[cellRow, cellColumn].Center;
					int chamberInCell = (j + 1) % 2;
					bool isLeftChamber = chamberInCell == 0;
					float x = center.X;
					if (isLeftChamber)
					{
						x -= chamberSpacingHalfWidth;
					}
					else
					{
						x += chamberSpacingHalfWidth;
					}
					x = x - (float)chamberHalfWidth + 0.5f;
					float y = center.Y - (float)chamberHalfHeight + 0.5f;
					secondBlockResults.WellXPositions[i, j] = (int)x;
					secondBlockResults.WellYPositions[i, j] = (int)y;
				}
			}
		}

		/// <summary>
		/// Variant with one chamber per cell: allocates fresh 2x2 corner arrays and reads the cells
		/// [0,0], [last row,0], [0,last column] and [last row,last column], with no spacing offset.
		/// It rounds the center first and then subtracts the integer half size. The parameters list
		/// columns before rows.
		/// </summary>
		private void SetCornerChambersUpperLeft(GridFinderManagedVelnoRiaOutputs results, int chamberHalfWidth, int chamberHalfHeight, Block block, int chamberColumns, int chamberRows)
		{
			results.CornerXPositions = new int[2, 2];
			results.CornerYPositions = new int[2, 2];
			int row = 0;
			int column = 0;
			PointF center = block[row, column].Center;
			results.CornerXPositions[0, 0] = (int)(center.X + 0.5f) - chamberHalfWidth;
			results.CornerYPositions[0, 0] = (int)(center.Y + 0.5f) - chamberHalfHeight;
			row = chamberRows - 1;
			column = 0;
			center = block[row, column].Center;
			results.CornerXPositions[0, 1] = (int)(center.X + 0.5f) - chamberHalfWidth;
			results.CornerYPositions[0, 1] = (int)(center.Y + 0.5f) - chamberHalfHeight;
			row = 0;
			column = chamberColumns - 1;
			center = block[row, column].Center;
			results.CornerXPositions[1, 0] = (int)(center.X + 0.5f) - chamberHalfWidth;
			results.CornerYPositions[1, 0] = (int)(center.Y + 0.5f) - chamberHalfHeight;
			row = chamberRows - 1;
			column = chamberColumns - 1;
			center = block[row, column].Center;
			results.CornerXPositions[1, 1] = (int)(center.X + 0.5f) - chamberHalfWidth;
			results.CornerYPositions[1, 1] = (int)(center.Y + 0.5f) - chamberHalfHeight;
		}

		/// <summary>
		/// Allocates new well arrays and, for every cell [i, j], stores the rounded center minus
		/// the half chamber size, that is, the upper-left of the chamber's box.
		/// </summary>
		private void SetAllChamberCenters(GridFinderManagedVelnoRiaOutputs results, int chamberHalfWidth, int chamberHalfHeight, Block block, int chamberColumns, int chamberRows)
		{
			results.WellXPositions = new int[chamberRows, chamberColumns];
			results.WellYPositions = new int[chamberRows, chamberColumns];
			for (int i = 0; i < chamberRows; i++)
			{
				for (int j = 0; j < chamberColumns; j++)
				{
					PointF center = block[i, j].Center;
					results.WellXPositions[i, j] = (int)(center.X + 0.5f) - chamberHalfWidth;
					results.WellYPositions[i, j] = (int)(center.Y + 0.5f) - chamberHalfHeight;
				}
			}
		}

		/// <summary>
		/// pts and incorrectFlags hold four corners per block, ordered by x-block, then y-block,
		/// then corner, at index 4 * (j * m_iNumYBlocks + k) + l. With a single block the method
		/// returns true without checking or changing pts.
		/// </summary>
		private bool CheckValidityOfCorners(ref Point[] pts, bool[] incorrectFlags)
		{
			if (this.m_iNumXBlocks == 1 && this.m_iNumYBlocks == 1)
			{
				return true;
			}
			int firstHalfValidCount = 0;
			int secondHalfValidCount = 0;
			for (int j = 0; j < incorrectFlags.Length / 2; j++)
			{
				if (!incorrectFlags[j])
				{
					firstHalfValidCount++;
				}
			}
			for (int j = incorrectFlags.Length / 2; j < incorrectFlags.Length; j++)
			{
				if (!incorrectFlags[j])
				{
					secondHalfValidCount++;
				}
			}
			// At least one half of the flag array must have four good corners; otherwise the
			// method returns false before any fitting.
			if (firstHalfValidCount < 4 && secondHalfValidCount < 4)
			{
				return false;
			}
			int validCount = 0;
			for (int j = 0; j < incorrectFlags.Length; j++)
			{
				if (!incorrectFlags[j])
				{
					validCount++;
				}
			}
			_PixelResolution pixelResolution;
			// Uses 15.15 for both axes when there is no camera or it reports a zero resolution;
			// the divisions below would otherwise be by zero.
			if (this.m_chipRun != null && this.m_chipRun.CCDCamera != null)
			{
				pixelResolution = this.m_chipRun.CCDCamera.PixelResolution;
				if (pixelResolution.X == 0.0 || pixelResolution.Y == 0.0)
				{
					pixelResolution.X = 15.15;
					pixelResolution.Y = 15.15;
				}
			}
			else
			{
				pixelResolution.X = 15.15;
				pixelResolution.Y = 15.15;
			}
			int blockSpacingY;
			int blockSpacingX;
			int blockHeight;
			int blockWidth;
			// Block sizes in pixels are (chambers per block - 1) times the intra-block pitch, plus
			// one chamber, and the spacing is the inter-block spacing. On a rotated camera the
			// chip's Y quantities feed image X, and the reverse.
			if (this.m_chipRun.IsCameraRotated90or270Degrees())
			{
				blockSpacingX = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY / pixelResolution.Y + 0.5);
				blockSpacingY = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX / pixelResolution.X + 0.5);
				blockWidth = (int)((double)(this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y - 1) * this.m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY / pixelResolution.Y + (double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY / pixelResolution.Y + 0.5);
				blockHeight = (int)((double)(this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X - 1) * this.m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX / pixelResolution.X + (double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX / pixelResolution.X + 0.5);
			}
			else
			{
				blockSpacingX = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dX / pixelResolution.X + 0.5);
				blockSpacingY = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.Inter_Block_Spacing.dY / pixelResolution.Y + 0.5);
				blockHeight = (int)((double)(this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y - 1) * this.m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY / pixelResolution.Y + (double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY / pixelResolution.Y + 0.5);
				blockWidth = (int)((double)(this.m_chipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X - 1) * this.m_chipRun.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX / pixelResolution.X + (double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX / pixelResolution.X + 0.5);
			}
			int chamberWidth = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX / pixelResolution.X + 0.5);
			int chamberHeight = (int)((double)this.m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY / pixelResolution.Y + 0.5);
			bool result = true;
			GeneralMatrix validIdealCorners = new GeneralMatrix(validCount, 3);
			GeneralMatrix allIdealCorners = new GeneralMatrix(this.m_iNumXBlocks * this.m_iNumYBlocks * 4, 3);
			GeneralMatrix validFoundCorners = new GeneralMatrix(validCount, 2);
			int validIndex = 0;
			for (int j = 0; j < this.m_iNumXBlocks; j++)
			{
				for (int k = 0; k < this.m_iNumYBlocks; k++)
				{
					for (int l = 0; l < 4; l++)
					{
						int cornerIndex = 4 * (j * this.m_iNumYBlocks + k) + l;
						// For ideal corner l of block (j, k), l / 2 picks the right edge for l = 2
						// and 3, and l % 2 picks the bottom edge for l = 1 and 3. For example,
						// block (1, 0) with l = 3 lands at (blockWidth + blockSpacingX,
						// blockHeight). The third column of 1 lets the fit include a translation.
						allIdealCorners.Array[cornerIndex][0] = (double)(l / 2 * blockWidth + j * blockSpacingX);
						allIdealCorners.Array[cornerIndex][1] = (double)(l % 2 * blockHeight + k * blockSpacingY);
						allIdealCorners.Array[cornerIndex][2] = 1.0;
						// Only corners not flagged as incorrect enter the fit, in the same index
						// order that the loop at the bottom walks them.
						if (!incorrectFlags[cornerIndex])
						{
							validIdealCorners.Array[validIndex][0] = (double)(l / 2 * blockWidth + j * blockSpacingX);
							validIdealCorners.Array[validIndex][1] = (double)(l % 2 * blockHeight + k * blockSpacingY);
							validIdealCorners.Array[validIndex][2] = 1.0;
							validFoundCorners.Array[validIndex][0] = (double)pts[4 * (j * this.m_iNumYBlocks + k) + l].X;
							validFoundCorners.Array[validIndex][1] = (double)pts[4 * (j * this.m_iNumYBlocks + k) + l].Y;
							validIndex++;
						}
					}
				}
			}
			// DotNetMatrix solves a non-square Inverse by QR, so the inverse times the found
			// corners is the least-squares 3x2 affine map from ideal to image coordinates. The
			// ideal corners must not all lie on one line.
			GeneralMatrix inverse = validIdealCorners.Inverse();
			GeneralMatrix transform = inverse * validFoundCorners;
			GeneralMatrix fittedValidCorners = validIdealCorners * transform;
			GeneralMatrix fittedAllCorners = allIdealCorners * transform;
			// The tolerance is one chamber: its diagonal, plus its width and height per axis. For
			// example, a 10 x 8 pixel chamber allows a distance of about 12.8, so a residual of
			// (9, 9) passes the distance test but fails on dy > 8.
			double maxDistance = Math.Sqrt((double)(chamberWidth * chamberWidth + chamberHeight * chamberHeight));
			validIndex = 0;
			for (int j = 0; j < this.m_iNumXBlocks * this.m_iNumYBlocks * 4; j++)
			{
				if (!incorrectFlags[j])
				{
					double dx = fittedValidCorners.Array[validIndex][0] - validFoundCorners.Array[validIndex][0];
					double dy = fittedValidCorners.Array[validIndex][1] - validFoundCorners.Array[validIndex][1];
					double distance = Math.Sqrt(dx * dx + dy * dy);
					// A bad residual sets the result to false, but the loop continues, so flagged
					// corners are still replaced.
					if (distance > maxDistance || Math.Abs(dx) > (double)chamberWidth || Math.Abs(dy) > (double)chamberHeight)
					{
						result = false;
					}
					validIndex++;
				}
				else
				{
					// Flagged corners are overwritten through the ref array with the fitted
					// position, rounded. This happens whether or not the result is true.
					pts[j].X = (int)(fittedAllCorners.Array[j][0] + 0.5);
					pts[j].Y = (int)(fittedAllCorners.Array[j][1] + 0.5);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns NoChipRun before touching output when no chip run is set.
		/// </summary>
		public eAnalysisERROR FillImmunoSampleInfo(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			if (this.m_chipRun == null)
			{
				return eAnalysisERROR.NoChipRun;
			}
			// Output must carry ten tables at positions 0 through 9 in this cast order; a
			// different type at any position makes its cast throw.
			C2DString rowNames = (C2DString)output[0];
			C2DDouble cI = (C2DDouble) output[1];
			C1D2DString secondaryColumnNames = (C1D2DString)output[2];
			C2DString Names = (C2DString) output[3];
			C2DString rowTypeNames = (C2DString)output[4];
			C1D2DString secondaryColumnTypeNames = (C1D2DString)output[5];
			C1D2DString primaryColumnNames = (C1D2DString)output[6];
			C1D2DString primaryColumnTypeNames = (C1D2DString)output[7];
			C2DString RowID = (C2DString) output[8];
			C2DString ColumnID = (C2DString)output[9];
			ArrayList dimensions = new ArrayList();
			dimensions.Add(this.m_iNumXWells);
			dimensions.Add(this.m_iNumYWells);

			// Creates any missing per-colour table, sized m_iNumXWells by m_iNumYWells, so the
			// well loop can write into every colour index it uses.
			for (int i = 0; i < this.m_iNumColors; i++)
			{
				if (secondaryColumnNames.m_data[i] == null)
				{
					secondaryColumnNames.m_data[i] = new C2DString(dimensions);
					secondaryColumnNames.m_data[i].Init();
				}
				if (secondaryColumnTypeNames.m_data[i] == null)
				{
					secondaryColumnTypeNames.m_data[i] = new C2DString(dimensions);
					secondaryColumnTypeNames.m_data[i].Init();
				}
				if (primaryColumnNames.m_data[i] == null)
				{
					primaryColumnNames.m_data[i] = new C2DString(dimensions);
					primaryColumnNames.m_data[i].Init();
				}
				if (primaryColumnTypeNames.m_data[i] == null)
				{
					primaryColumnTypeNames.m_data[i] = new C2DString(dimensions);
					primaryColumnTypeNames.m_data[i].Init();
				}
			}
			for (int j = 0; j < this.m_iNumXWells; j++)
			{
				for (int k = 0; k < this.m_iNumYWells; k++)
				{
					rowNames.m_data[j, k] = this.m_chipRun.GetImmunoRowName(j, k);
					rowTypeNames.m_data[j, k] = this.m_chipRun.GetImmunoRowTypeName(j, k);
					RowID.m_data[j, k] = this.m_chipRun.GetImmunoRowID(j, k);
					ColumnID.m_data[j, k] = this.m_chipRun.GetImmunoColumnID(j, k);

					// Walks colours 0 through m_iNumColors - 2, pairing colour l with
					// probeTypeArray[l]. For names and type names it queries the chip run once
					// with "Secondary" and once with "Primary".
					for (int l = 0; l < this.m_iNumColors - 1; l++)
					{
						secondaryColumnNames.m_data[l].m_data[j, k] = this.m_chipRun.GetImmunoColumnName(j, k, this.m_chipRun.probeTypeArray[l].Name, "Secondary");
						secondaryColumnTypeNames.m_data[l].m_data[j, k] = this.m_chipRun.GetImmunoColumnTypeName(j, k, this.m_chipRun.probeTypeArray[l].Name, "Secondary");
						primaryColumnNames.m_data[l].m_data[j, k] = this.m_chipRun.GetImmunoColumnName(j, k, this.m_chipRun.probeTypeArray[l].Name, "Primary");
						primaryColumnTypeNames.m_data[l].m_data[j, k] = this.m_chipRun.GetImmunoColumnTypeName(j, k, this.m_chipRun.probeTypeArray[l].Name, "Primary");
					}
					// Names is optional; when output[3] is null, the chamber IDs are skipped.
					if (Names != null)
					{
						Names.m_data[j, k] = this.m_chipRun.GetChamberID(j, k);
					}
				}
			}
			return eAnalysisERROR.Success;
		}

		/// <summary>
		/// Raises m_backendReportProgress only when a handler is set; with no listener the call
		/// does nothing.
		/// </summary>
		public void SetProgress(int nPercentage, string szMessage)
		{
			if (this.m_backendReportProgress != null)
			{
				this.m_backendReportProgress(this, new VelnoRiaProgressEventArgs(nPercentage, szMessage));
			}
		}
	}
}
