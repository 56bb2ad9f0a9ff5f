/*
 * Finds chamber positions in a chip image block by block and runs several per-chamber analysis
 * steps on the results. ChamberFindingBlockBased loads the image and, when there is no reference
 * input and corners are not yet known, calls FindFourCornersBlockBased once. It flattens the block
 * corners into the native wrapper, lets the wrapper locate the wells, and then pulls deviant
 * chambers back toward a fitted grid. The m_bHasChipConrners flag is shared across calls, so later
 * images reuse corners already stored in the wrapper. The analysis steps read positional ArrayList
 * arguments and lazily create per-color planes for colors 1 to m_iNumColors-1; color 0 is never
 * written.
 */
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;
using System;
using System.Drawing;
using System.Collections;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
	public partial class ChamberFinder
	{
        /// <summary>
        /// Makes two passes over the chambers whose manCall low bit is set for color ic. The first
        /// pass sums and counts them, and the second bins them and accumulates squared deviations.
        /// The x range is inclusive of x1 but the y range stops before y1. nHist must be allocated
        /// by the caller with at least nHistSize entries.
        /// </summary>
        private bool GetHistogram(C2D2DDouble ratioValues, C1D2DByte manCall, int ic,int x0, int y0, int x1, int y1, 
						int nHistSize, double dMin, double dMax,
						ref double dAve, ref double dSTD, ref int[] nHist, ref double dInc, ref int nTotalCount)

		{
			int i, ib;
			
			// These outputs are reset on every call, so a false return still leaves nTotalCount
			// holding the count of selected chambers.
			nTotalCount = 0;
			dAve = 0.0;
            for (int ix = x0; ix <= x1; ix++)
            {
                for (int iy = y0; iy < y1; iy++)
                {
                    if ((manCall.m_data[ic].m_data[ix, iy] & 1) == 1)
                    {
                        dAve += ratioValues.m_data[0, ic].m_data[ix, iy];
                        nTotalCount++;
                    }
                }
            }

			// Needs a non-empty value range and at least two selected chambers; otherwise the
			// histogram and dSTD are left untouched.
			if(dMax <= dMin || nTotalCount < 2)
				return false;

			dAve = dAve/nTotalCount;
			dSTD = 0;
			// Dividing by nHistSize-1 puts dMax at the start of the last bin. For example, dMin 0,
			// dMax 10 and nHistSize 11 give dInc 1, so a value of 3.7 lands in bin 3 and a value
			// of 10 lands in bin 10.
			dInc = (dMax - dMin)/(nHistSize-1);

			for(i=0; i<nHistSize; i++)
				nHist[i] = 0;

            for (int ix = x0; ix <= x1; ix++)
            {
                for (int iy = y0; iy < y1; iy++)
                {
                    if ((manCall.m_data[ic].m_data[ix, iy] & 1) == 1)
                    {
                        // The cast truncates the value, and anything above dMax is clamped into
                        // the last bin.
                        ib = (int)((ratioValues.m_data[0, ic].m_data[ix, iy] - dMin) / dInc);
                        if (ib >= nHistSize)
                            ib = nHistSize - 1;

                        nHist[ib]++;
                        dSTD += (ratioValues.m_data[0, ic].m_data[ix, iy] - dAve) * (ratioValues.m_data[0, ic].m_data[ix, iy] - dAve);
                    }
                }
            }
			// Population standard deviation: it divides by n, not n-1.
			dSTD = Math.Sqrt(dSTD/nTotalCount);

			return true;
		}
        
		/// <summary>
		/// True only when a camera is attached and its active area is narrower than 2000 pixels;
		/// with no camera this is false.
		/// </summary>
		private bool IsEP1System()
		{
            if (m_chipRun.CCDCamera != null)
				return m_chipRun.CCDCamera.ActiveArea.Width < 2000;

			return false;
		}


		protected eAnalysisERROR ChamberFindingBlockBased(string strImageFileName, C2DBoxData input, ref C2DBoxData output,
			int interpolationFactor, int sensitivity, bool isFirstReferenceImage)
		{

			// The image must be registered with the chip run and loadable from the data folder
			// string with the file name appended directly, no separator added. Every later exit
			// clears PixelData so the pixel buffer is released.
			BMImage myBMimg = m_chipRun.FindBMImageFromFileName(strImageFileName);
			if(myBMimg == null || myBMimg.LoadFromFile(m_chiprunWrapper.m_strDataFolder+strImageFileName) == false)
				return eAnalysisERROR.AE_IMAGE_FILE_NOT_EXIST;

			Size outputSize = myBMimg.size;

			int IMGWIDTH = outputSize.Width;
			int IMGHEIGHT = myBMimg.size.Height;

            System.Diagnostics.Trace.Write( strImageFileName );
            System.Diagnostics.Trace.Write( " Well Finding - Begin\n" );

			// The wrapper gets the image size before any corner or well finding call on it.
			m_chiprunWrapper.SetImageDimension(IMGWIDTH, IMGHEIGHT);

			eAnalysisERROR errorCode;

			//4 Sets of Corners Used for Mapping blocks
            int nNumOfBlocks = m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.X * m_chipRun.chipDefinition.CamberInformation.NumOfBlocks.Y;
            // Holds four corners per block at iBlock*4+k; FindFourCornersBlockBased fills them.
            Point [] pts = new Point[4 * nNumOfBlocks];
			// Indexed [chamber row, chamber column]; receives the predicted well X and Y positions
			// from the grid finder.
			int [,] arrayNumberOfWellsOnCol = new int[m_iNumYWells,m_iNumXWells];
			int [,] arrayNumberOfWellsOnRow = new int[m_iNumYWells,m_iNumXWells];
		
			//    Supports only 1 ref input image
			if (input == null)
			{
				// Corner finding runs only while the flag is false, so a second image in the same
				// run skips it and relies on corners already passed to the wrapper.
				if( m_bHasChipConrners == false)
				{		
					errorCode = FindFourCornersBlockBased (myBMimg, ref pts, sensitivity, ref arrayNumberOfWellsOnCol, ref arrayNumberOfWellsOnRow);
					if( errorCode != eAnalysisERROR.AE_SUCCESS)
					{
                        myBMimg.PixelData = null;
                        return errorCode;
					}

                    // Flattens the points into x,y pairs: nCornerPos[2k] is pts[k].X and
                    // nCornerPos[2k+1] is pts[k].Y. With two blocks this gives 16 ints, and pts[5]
                    // goes to indices 10 and 11.
                    int[] nCornerPos = new int[8 * nNumOfBlocks];
                    for (int i = 0; i < 8 * nNumOfBlocks; i += 2)
                        nCornerPos[i] = pts[i / 2].X;
                    for (int i = 1; i < 8 * nNumOfBlocks; i += 2)
                        nCornerPos[i] = pts[i / 2].Y;

                    // Predicted well locations are passed only for high-density chips, and before
                    // the corners.
                    if (IsHighDensityChip () == true)
                        m_chiprunWrapper.InputPredictedWellLocations(arrayNumberOfWellsOnCol,arrayNumberOfWellsOnRow);

                    m_chiprunWrapper.InputChipCornersBlockBased(nCornerPos);
				
					m_bHasChipConrners = true;
				}

                bool doNotusePreviousCenter = false;
                // The fifth argument is true unless the corners were found manually; previous
                // centers stay allowed via the false flag.
                if (!m_chiprunWrapper.FindWellsFromBMImage(myBMimg, output, GetInterpolationFactor(interpolationFactor), isFirstReferenceImage,
                                                        !m_bCornersWereManuallyFound, doNotusePreviousCenter))
				{
                    myBMimg.PixelData = null;
                    return eAnalysisERROR.AE_CAN_NOT_FIND_WELLS;
				}

                // The post-correction depends on the chip type. HD24x2 and HD2x1 use a per-block
                // affine fit, HD200k uses twin-column least-squares interpolation, and other chips
                // are left as found.
                if (IsHD24x2() || IsHD2x1())
                    ResetDeviantChambers(output);
                else if (IsHD200k())
                    ResetDeviantChambersWithTwinColumns(output);
            }
            else	//use ref image finding
            {
                // Reference-based finding skips corner detection completely and derives positions
                // from the input box data.
                if (!m_chiprunWrapper.FindWellsFromBMImageUseReference(myBMimg, input, output, GetInterpolationFactor(interpolationFactor)))
                {
                    myBMimg.PixelData = null;
                    return eAnalysisERROR.AE_CAN_NOT_FIND_WELLS;
                }
            }

            System.Diagnostics.Trace.Write(" Done Well Finding\n");
            myBMimg.PixelData = null;

            return eAnalysisERROR.AE_SUCCESS;
        }

		/// <summary>
		/// Returns corners for each block in pts and predicted well positions in
		/// wellLocsX/wellLocsY. It fails with AE_CAN_NOT_FIND_CORNERS on a null grid registration
		/// result, on a single-block chip with missing edge rows or columns, on extra rows or
		/// columns, or when the final corner check rejects the corners.
		/// </summary>
		private eAnalysisERROR FindFourCornersBlockBased(BMImage myBMimg, ref Point[] pts, int sensitivity,
			ref int [,] wellLocsX, ref int [,] wellLocsY)
		{
			if (m_fw.ForceManualFinding)
				return eAnalysisERROR.AE_OPERATION_CANCELLED;

			ChipDefinition.ChamberInfo myInfo = m_chipRun.chipDefinition.CamberInformation;

			_PixelResolution p = myBMimg.PixelResolution;
			// When either resolution axis is zero, both axes are set to 15.15 and written back to
			// the image, so the following calls see the default.
			if (p.X == 0 || p.Y == 0)
			{
				p.X = 15.15;
				p.Y = 15.15;
				myBMimg.PixelResolution = p;
			}

			if (sensitivity > 0)
				myGridFinder.SetSensitivity( sensitivity );

			GridFinderManagedLayer.BlockGridFinderManagedVelnoRiaOutputs blockGridFinderOutputs = null;

			myGridFinder.SetImage (myBMimg);
			myGridFinder.SetChamberInfo(myInfo);

			// High-density chips go through grid registration; other chips run the block grid
			// finder directly, and the two barcode prefixes switch it to the 1x16 chip type.
			if (IsHighDensityChip())
			{
				blockGridFinderOutputs = RunGridRegistration(myBMimg, myInfo);

				if (blockGridFinderOutputs == null)
					return eAnalysisERROR.AE_CAN_NOT_FIND_CORNERS;
			}
			else
			{
				if(m_chipRun.Barcode.StartsWith("160") || m_chipRun.Barcode.StartsWith("166"))	// Non HD but 4x4.
					myGridFinder.ChipType = GridFinderManagedLayer.EChipTypes.NON_HD_1x16 ;

				System.Diagnostics.Trace.Write( "Enter Jorin's code.\n" );

				myGridFinder.RunOnBlocks();
				blockGridFinderOutputs = myGridFinder.GetVelnoRiaBlockResults();

				System.Diagnostics.Trace.Write( "Leaving Jorin's code.\n" );
			}

			// One flag per corner slot, parallel to pts; a block's four flags are set when it is
			// skipped for missing edge rows or columns.
			bool [] bMissingCornerBeginningOrEnd = new bool [pts.Length];
            for (int i = 0; i < bMissingCornerBeginningOrEnd.Length; i++)
            {
                bMissingCornerBeginningOrEnd[i] = false;
            }
			
			// With the camera rotated by 90 or 270 degrees the image axes are swapped, so the
			// per-block chamber counts are swapped too.
			int champerPerBlockWidth = myInfo.NumOfChambersPerBlock.X;
			int champerPerBlockHeight = myInfo.NumOfChambersPerBlock.Y;
			if(m_chipRun.IsCameraRotated90or270Degrees())
			{
				champerPerBlockWidth = myInfo.NumOfChambersPerBlock.Y;
				champerPerBlockHeight = myInfo.NumOfChambersPerBlock.X;
			}

			for(int iBlock=0;iBlock<blockGridFinderOutputs.ArrayBlockOutputs.Length;iBlock++)
			{
				GridFinderManagedLayer.GridFinderManagedVelnoRiaOutputs blockOutput = blockGridFinderOutputs.ArrayBlockOutputs[iBlock];

				// Blocks are ordered column-major. With 3 blocks in Y, iBlock 7 gives block column
				// 2 and block row 1.
				int widthBlockNum = iBlock / m_iNumYBlocks;
				int heightBlockNum = iBlock % m_iNumYBlocks;

                int widthBlockFirstChanberIndex = widthBlockNum * champerPerBlockWidth;
                int heightBlockFirstChanberIndex = heightBlockNum * champerPerBlockHeight;

                for (int j = 0; j < champerPerBlockHeight; j++)
                {
                    for (int i = 0; i < champerPerBlockWidth; i++)
                    {
                        // Positions are copied only when the block output has them. The outputs
                        // are indexed [row, column], matching the target arrays.
                        if (blockOutput.WellXPositions.Length > 0 && blockOutput.WellYPositions.Length > 0)
                        {
                            wellLocsX[(j + heightBlockFirstChanberIndex), (i + widthBlockFirstChanberIndex)] = blockOutput.WellXPositions[j, i];
                            wellLocsY[(j + heightBlockFirstChanberIndex), (i + widthBlockFirstChanberIndex)]= blockOutput.WellYPositions[j, i];
                        }
                    }
                }

				// The finder's [0,0], [0,1], [1,0] and [1,1] corners go to slots 0 to 3. The code
				// then extends slots 1 and 3 in Y and slots 2 and 3 in X, so slot 0 is the origin
				// corner and slot 3 is the opposite one.
				pts[iBlock*4+0].X = blockOutput.CornerXPositions[0,0];
				pts[iBlock*4+0].Y = blockOutput.CornerYPositions[0,0];
				pts[iBlock*4+1].X = blockOutput.CornerXPositions[0,1];
				pts[iBlock*4+1].Y = blockOutput.CornerYPositions[0,1];
				pts[iBlock*4+2].X = blockOutput.CornerXPositions[1,0];
				pts[iBlock*4+2].Y = blockOutput.CornerYPositions[1,0];
				pts[iBlock*4+3].X = blockOutput.CornerXPositions[1,1];
				pts[iBlock*4+3].Y = blockOutput.CornerYPositions[1,1];

				// Last fix to the block location... it appears that the block coordinates refer to the center of the last chamber,
				// instead of asking for the center of the last PIXEL.  So add the distance from the center pixel to the end of the chamber.
				if (m_chipRun.IsCameraRotated90or270Degrees())
				{
					// The extension is the chamber size divided by the pixel resolution, truncated
					// to pixels. For example, 100 / 15.15 is 6.6, which becomes 6 pixels. In the
					// rotated case the X and Y chamber sizes trade places.
					pts[iBlock*4+1].Y += (int)(myInfo.ChamberSize.dX / p.X);
					pts[iBlock*4+3].Y += (int)(myInfo.ChamberSize.dX / p.X);
					pts[iBlock*4+2].X += (int)(myInfo.ChamberSize.dY / p.Y);
					pts[iBlock*4+3].X += (int)(myInfo.ChamberSize.dY / p.Y);
				}
				else
				{
					pts[iBlock*4+1].Y += (int)(myInfo.ChamberSize.dY / p.Y);
					pts[iBlock*4+3].Y += (int)(myInfo.ChamberSize.dY / p.Y);
					pts[iBlock*4+2].X += (int)(myInfo.ChamberSize.dX / p.X);
					pts[iBlock*4+3].X += (int)(myInfo.ChamberSize.dX / p.X);
				}

				//If it's not a fully well defined chip block, check to see if the left  row or top column chamber is missing.
				if(m_iNumXBlocks > 1 || m_iNumYBlocks > 1)
				{
					//This is not a fully well defined chip block, check to see if we end up with first column or first row chamber initially missing	
					if(blockOutput.NumberOfColumnsMissingInBeginningOrEnd != 0 || blockOutput.NumberOfRowsMissingInBeginningOrEnd != 0)
					{
						//Current MSI block prep piles the first column chambers toward the left or the first row chamber toward the top 
						//Therefore, the calculation results in a wrong corner position to the left or the top for this block.

						//To prevent the wrong block positon from being calculated to project with all the blocks
						//First add the missing marker for this block
						for(int k=0;k<4;k++)
							bMissingCornerBeginningOrEnd[iBlock*4+k] = true;

						//Then move on to the next block
						continue;
					}
				}

				// For multi-block chips such blocks were flagged and skipped above, so this check
				// can only fail a single-block chip.
				if (blockOutput.NumberOfColumnsMissingInBeginningOrEnd != 0 || blockOutput.NumberOfRowsMissingInBeginningOrEnd != 0)
					return eAnalysisERROR.AE_CAN_NOT_FIND_CORNERS;

                // Finding more columns or rows than a block holds means the grid was misread; the
                // expected counts are swapped when the camera is rotated.
                if (m_chipRun.IsCameraRotated90or270Degrees()) //only true for EP2 verticle with sample registration marks on top
                {
                    //If block is fully defined chip, check to see if there are extra columns or rows found
                    if (blockOutput.NumberOfFoundColumns > myInfo.NumOfChambersPerBlock.Y
                        || blockOutput.NumberOfFoundRows > myInfo.NumOfChambersPerBlock.X)
                        return eAnalysisERROR.AE_CAN_NOT_FIND_CORNERS;
                }
                else
                {
                    //If block is fully defined chip, check to see if there are extra columns or rows found
                    if (blockOutput.NumberOfFoundColumns > myInfo.NumOfChambersPerBlock.X
                        || blockOutput.NumberOfFoundRows > myInfo.NumOfChambersPerBlock.Y)
                        return eAnalysisERROR.AE_CAN_NOT_FIND_CORNERS;
                }

			}	//End Block loop

			// The validity check receives the missing-corner flags alongside the points.
			if(IsHD200k() == false)	// this has its own check within the algorithm
			{
				if (CheckValidityOfCorners(ref pts, bMissingCornerBeginningOrEnd) == false)
					return eAnalysisERROR.AE_CAN_NOT_FIND_CORNERS;
			}

			return eAnalysisERROR.AE_SUCCESS;
		}

		/// <summary>
		/// Chambers are split evenly into blocks by integer division, for example 96 X wells in 2 X
		/// blocks gives 48 columns per block. Each block is then corrected on its own.
		/// </summary>
		private void ResetDeviantChambers(C2DBoxData output)
		{
            int numberOfChamberColumn = m_iNumXWells / m_iNumXBlocks;
            int numberOfChamberRow = m_iNumYWells /m_iNumYBlocks;
			for(int iColumnIndex = 0; iColumnIndex < m_iNumXBlocks; iColumnIndex++)
			{
                for (int iRowIndex = 0; iRowIndex < m_iNumYBlocks; iRowIndex++)
                {
                    DeviantChambersCorrectionPerBlock(output, iRowIndex, iColumnIndex, numberOfChamberRow, numberOfChamberColumn);
                }
			}
		}

        /// <summary>
        /// Fits a least-squares affine map from chamber grid indices to found well positions for
        /// one block. Any chamber whose found position is too far from the fitted one is replaced
        /// by the fit and marked not found. output is indexed [x index, y index].
        /// </summary>
        private void DeviantChambersCorrectionPerBlock(C2DBoxData output, int blockRowIndex, int blockColumnIndex, int numberOfChamberRows, int numberOfChamberColumns)
        {
            // Number of chambers in the block, used as the divisor for every mean and covariance.
            float fTotal = numberOfChamberRows * numberOfChamberColumns;

            int iBlockX0 = blockColumnIndex * numberOfChamberColumns;
            int iBlockY0 = blockRowIndex * numberOfChamberRows;
            float imgx;
            float imgy;
            float wellx;
            float welly;

            float imgxAve = 0;
            float imgyAve = 0;
            float wellxAve = 0;
            float wellyAve = 0;
            CBoxData wellData;
            for (int y = 0; y < numberOfChamberRows; y++)
            {
                for (int x = 0; x < numberOfChamberColumns; x++)
                {
                    imgx = iBlockX0 + x;
                    imgy = iBlockY0 + y;
                    imgxAve += imgx;
                    imgyAve += imgy;

                    wellData = output.m_data[(int)imgx, (int)imgy];
                    wellx = wellData.wellx;
                    welly = wellData.welly;
                    wellxAve += wellx;
                    wellyAve += welly;
                }
            }

            imgxAve /= fTotal;
            imgyAve /= fTotal;
            wellxAve /= fTotal;
            wellyAve /= fTotal;

            float fCov00 = 0;
            float fCov01 = 0;
            float fCov11 = 0;

            float fCovOri00 = 0;
            float fCovOri01 = 0;
            float fCovOri11 = 0;

            float fCrossCov00 = 0;
            float fCrossCov01 = 0;
            float fCrossCov10 = 0;
            float fCrossCov11 = 0;
            for (int y = 0; y < numberOfChamberRows; y++)
            {
                for (int x = 0; x < numberOfChamberColumns; x++)
                {
                    imgx = iBlockX0 + x;
                    imgy = iBlockY0 + y;
                    float diffimgx = imgx - imgxAve;
                    float diffimgy = imgy - imgyAve;
                    fCov00 += diffimgx * diffimgx;
                    fCov01 += diffimgx * diffimgy;
                    fCov11 += diffimgy * diffimgy;

                    wellData = output.m_data[(int)imgx, (int)imgy];
                    wellx = wellData.wellx;
                    welly = wellData.welly;
                    float diffwellx = wellx - wellxAve;
                    float diffwelly = welly - wellyAve;
                    fCovOri00 += diffwellx * diffwellx;
                    fCovOri01 += diffwellx * diffwelly;
                    fCovOri11 += diffwelly * diffwelly;

                    fCrossCov00 += diffimgx * diffwellx;
                    fCrossCov01 += diffimgx * diffwelly;
                    fCrossCov10 += diffimgy * diffwellx;
                    fCrossCov11 += diffimgy * diffwelly;
                }
            }
            fCov00 /= fTotal;
            fCov01 /= fTotal;
            fCov11 /= fTotal;

            // if the image coords had zero variance, can't do a regression
            double dCovEpsilon = 1e-13;

            // This is the determinant of the index covariance. A block with a single row, for
            // example, gives fCov11 = 0, so no fit is possible and the block is left unchanged.
            if (fCov00 * fCov11 - fCov01 * fCov01 < dCovEpsilon)
                return;

            fCovOri00 /= fTotal;
            fCovOri01 /= fTotal;
            fCovOri11 /= fTotal;

            fCrossCov00 /= fTotal;
            fCrossCov01 /= fTotal;
            fCrossCov10 /= fTotal;
            fCrossCov11 /= fTotal;


            // The regression matrix is the cross-covariance times the inverse index covariance,
            // written out for 2x2. Row 0 predicts well x and row 1 predicts well y from centered
            // indices.
            float denomicator = fCov00 * fCov11 - fCov01 * fCov01;
            float[,] regressMat = new float[2, 2];
            regressMat[0,0] = (fCrossCov00 * fCov11 - fCrossCov10 * fCov01) / denomicator;
            regressMat[0,1] = (fCov00 * fCrossCov10 - fCov01 * fCrossCov00) / denomicator;
            regressMat[1,0] = (fCrossCov01 * fCov11 - fCrossCov11 * fCov01) / denomicator;
            regressMat[1,1] = (fCov00 * fCrossCov11 - fCov01 * fCrossCov01) / denomicator;

            // The diagonal terms are the fitted pixel step per chamber index along x and y. A step
            // of 10 pixels gives a tolerance of 6.67 pixels in that axis.
            float fDiffX = regressMat[0,0];
            float fDiffY = regressMat[1,1];

            for (int y = 0; y < numberOfChamberRows; y++)
            {
                for (int x = 0; x < numberOfChamberColumns; x++)
                {
                    imgx = iBlockX0 + x;
                    imgy = iBlockY0 + y;
                    wellData = output.m_data[(int)imgx, (int)imgy];
                    wellx = wellData.wellx;
                    welly = wellData.welly;


                    imgx -= imgxAve;
                    imgy -= imgyAve;
                    float calcWellX = regressMat[0,0] * imgx + regressMat[0,1] * imgy + wellxAve;
                    float calcWellY = regressMat[1,0] * imgx + regressMat[1,1] * imgy + wellyAve;

                    float diffx = Math.Abs(calcWellX - wellx);
                    float diffy = Math.Abs(calcWellY - welly);

                    bool replacePoint = diffx > fDiffX * 0.667f || diffy > fDiffY * 0.667f;
                    if (replacePoint)
                    {
                        // The predicted position is rounded half up into the ushort fields, and
                        // bwellfound is cleared so the chamber is not treated as found.
                        wellData.wellx = (ushort)(calcWellX + 0.5f);
                        wellData.welly = (ushort)(calcWellY + 0.5f);
                        wellData.bwellfound = false;
                    }
                }
            }
        }

        /// <summary>
        /// Interpolates over half the well columns, pairing them as twin columns, with the chamber
        /// size as the regular spacing. The fixed abnormal spacing, the override and local
        /// normalized RBF interpolation are passed to LeastSquaresInterpolation2D, which then runs
        /// on the same output it was built with.
        /// </summary>
        private void ResetDeviantChambersWithTwinColumns(C2DBoxData output)
        {
            int rows = m_iNumYWells;
            int columns = m_iNumXWells/2;
            SizeF regularSpacing = new SizeF((float)m_chipRun.chipDefinition.CamberInformation.ChamberSize.dX,
                                             (float)m_chipRun.chipDefinition.CamberInformation.ChamberSize.dY);
            SizeF abnormalSpacing = new SizeF(6.96f, 6.96f);
            bool overRide = true;
            LeastSquaresInterpolation2D myLeastSquares = new LeastSquaresInterpolation2D(rows, columns, output, regularSpacing, abnormalSpacing, overRide,
                                    Pelmemex.VelnoRia.AnalysisEngine.GridRegistration.CellInterpolationScheme.LOCAL_INTERPOLATION_WITH_NORMALIZED_RBF);
            myLeastSquares.Run( output );
        }
       
        /// <summary>
        /// Reads outputs by position: 0 sample names, 1 concentrations, 2 per-color reagent names,
        /// 3 chamber IDs and 4 block IDs. Slots 5 and 6, the sample and reagent type names, are
        /// used only when the list has at least seven entries. input and pars are not read.
        /// </summary>
        public eAnalysisERROR FillDIDSampleInfo(ArrayList input, ArrayList pars, ref ArrayList output)
		{
            if (m_chipRun == null)
                return eAnalysisERROR.AE_INVALID_CHIP_DATA;

            C2DString wellSampleName = (C2DString)output[0];
            C2DDouble wellSampleConc = (C2DDouble)output[1];
            C1D2DString wellReagentName = (C1D2DString)output[2];
            C2DString wellID = (C2DString)output[3];
            C2DInt blockID = (C2DInt)output[4];
            
			C2DString wellSampleTypeName = null;
            C1D2DString wellReagentTypeName = null;
            
            if (output.Count >= 7 )
            {
                wellSampleTypeName = (C2DString)output[5];
                wellReagentTypeName = (C1D2DString)output[6];
            }

            ArrayList Dim = new ArrayList();
            Dim.Add(m_iNumXWells);
            Dim.Add(m_iNumYWells);
            
            // Missing per-color planes are created as X-by-Y string grids for colors 1 upward.
            for (int ic = 1; ic < m_iNumColors; ic++)
            {
                 if(wellReagentName.m_data[ic] == null)
                {
                    wellReagentName.m_data[ic] = new C2DString(Dim);
                    wellReagentName.m_data[ic].Init();
                }
                if(wellReagentTypeName != null)
                if (wellReagentTypeName.m_data[ic] == null)
                    {
                        wellReagentTypeName.m_data[ic] = new C2DString(Dim);
                        wellReagentTypeName.m_data[ic].Init();
                    }
            }

            // Dye names start at index 1 so that strDyeName[ic] matches color ic. The fixed size
            // of 10 holds at most nine probe types, and colors with no probe type pass a null
            // name.
            string[] strDyeName = new string[10];
            int i = 1;
			foreach( Pelmemex.VelnoRia.DataModel.ProbeType pt in m_chipRun.probeTypeArray)
			{
				strDyeName[i] = pt.Name;
                i++;
			}            
            // Every well is looked up in the chip run by its (x, y) index for each field.
            for (int iWell = 0; iWell < m_iNumXWells; iWell++)
            {
                for (int jWell = 0; jWell < m_iNumYWells; jWell++)
                {
                    wellSampleName.m_data[iWell, jWell] = m_chipRun.GetSampleName(iWell, jWell);
                    if (wellSampleTypeName != null)
                        wellSampleTypeName.m_data[iWell, jWell] = m_chipRun.GetSampleTypeName(iWell, jWell);                    

                    wellSampleConc.m_data[iWell, jWell] = m_chipRun.GetSampleRelativeConc(iWell, jWell);

                    for (int ic = 1; ic < m_iNumColors; ic++)
                    {
                        wellReagentName.m_data[ic].m_data[iWell, jWell] = m_chipRun.GetReagentName(iWell, jWell, strDyeName[ic]);
                        if (wellReagentTypeName != null && wellReagentTypeName.m_data[ic] != null)
                            wellReagentTypeName.m_data[ic].m_data[iWell, jWell] = m_chipRun.GetReagentTypeName(iWell, jWell, strDyeName[ic]);
                    }

                    wellID.m_data[iWell, jWell] = m_chipRun.GetChamberID(iWell, jWell);
                    blockID.m_data[iWell, jWell] = m_chipRun.GetDIDBlockNumericID(iWell, jWell);
                }
            }
            
			return eAnalysisERROR.AE_SUCCESS;
		}
    
        /// <summary>
        /// input[0] holds curves indexed [shoot, color], each a plane over wells, and pars[0] is
        /// the half width. Each well's series over shoots is smoothed with a symmetric filter of
        /// 2*halfWidth+1 taps whose coefficients come from the wrapper's local polynomial
        /// regression.
        /// </summary>
        public eAnalysisERROR SmoothCurves(ArrayList input, ref ArrayList output, ArrayList pars)
        {
            C2D2DDouble inCurves = (C2D2DDouble)input[0];
            C2D2DDouble smoothCurves = (C2D2DDouble)output[0];

            int nHalfWidth = (int)pars[0];
            //--------------------------------------
            for (int isht = 1; isht < m_iNumColors; isht++)
            {
                for (int i = 0; i < m_iNumShoots; i++)
                {
                    C2DDouble curves = inCurves.m_data[i, isht];
                    // Output planes are created only when missing and take their dimensions from
                    // the matching input plane.
                    if (smoothCurves.m_data[i, isht] == null)
                    {
                        smoothCurves.m_data[i, isht] = new C2DDouble(curves.Dim);

                        smoothCurves.m_data[i, isht].Init();
                    }
                }
            }
            //--------------------------------------
			
            int nTaps = 2 * nHalfWidth + 1;
            double [] arrayCoe = new double[nTaps];
            m_chiprunWrapper.LocalPolynomialRegressionCoefficients(arrayCoe, nHalfWidth, nHalfWidth, 0, 2);

            // Scratch buffers are reused for every well and color, since each well is processed
            // completely before the next one.
            double [] arrayPts = new double[m_iNumShoots];
            double[] arrayOutPts = new double[m_iNumShoots];

            for (int isht = 1; isht < m_iNumColors; isht++)
            {
                for (int ix = 0; ix < m_iNumXWells; ix++)
                    for (int iy = 0; iy < m_iNumYWells; iy++)
                    {
                        for (int i = 0; i < m_iNumShoots; i++)
                            arrayPts[i] = inCurves.m_data[i, isht].m_data[ix, iy];

                        for (int i = 0; i < m_iNumShoots; i++)
                        {
                            double dCoeSum = 0.0;
                            int it = 0;

                            arrayOutPts[i] = 0.0;
                            for (int j = i - nHalfWidth; j <= i + nHalfWidth; j++)
                            {
                                // Taps outside the series reuse the first or last value. With half
                                // width 2 and i = 0, taps 0 to 2 all use arrayPts[0] and taps 3
                                // and 4 use arrayPts[1] and arrayPts[2].
                                if (j <= 0)
                                    arrayOutPts[i] += arrayCoe[it] * arrayPts[0];
                                else if (j >= m_iNumShoots)
                                    arrayOutPts[i] += arrayCoe[it] * arrayPts[m_iNumShoots - 1];
                                else
                                    arrayOutPts[i] += arrayCoe[it] * arrayPts[j];

                                dCoeSum += arrayCoe[it];

                                it++;
                            }
                            // Dividing by the coefficient sum keeps the output on the same scale
                            // as the input even when the coefficients do not sum to one.
                            arrayOutPts[i] /= dCoeSum;
                        }

                        for (int i = 0; i < m_iNumShoots; i++)
                            smoothCurves.m_data[i, isht].m_data[ix, iy] = arrayOutPts[i];
                    }
            }

			return eAnalysisERROR.AE_SUCCESS;
		}

        /// <summary>
        /// Marks a chamber true when its Ct lies inside the inclusive low/high range for its color
        /// and the manCall low bit is set; every other chamber is set false.
        /// </summary>
        public eAnalysisERROR CtTargetHitMarking(ArrayList input, ArrayList pars, ref ArrayList output)
        {
            C1D2DDouble inCt = (C1D2DDouble)input[0];
            C1D2DByte manCall = (C1D2DByte)input[1];

            double[] dLC = new double[m_iNumColors - 1];
            double[] dHC = new double[m_iNumColors - 1];
            for (int ic = 0; ic < m_iNumColors - 1; ic++)
            {
                // pars is read as low/high pairs, one per color starting at color 1. Indices are
                // clamped to the last pair, so with only two entries every color uses pars[0] and
                // pars[1]. The entries must be boxed doubles, or the cast throws.
                dLC[ic] = (double)pars[Math.Min(pars.Count - 2, 2 * ic)];
                dHC[ic] = (double)pars[Math.Min(pars.Count - 1, 2 * ic + 1)];
            }
            C1D2DBool outCtCall = (C1D2DBool)output[0];

            ArrayList Dim = new ArrayList();
            Dim.Add(m_iNumXWells);
            Dim.Add(m_iNumYWells);

            for (int ic = 1; ic < m_iNumColors; ic++)
            {
                if (outCtCall.m_data[ic] == null)
                {
                    outCtCall.m_data[ic] = new C2DBool(Dim);
                    outCtCall.m_data[ic].Init();
                }
             
                for(int ix = 0;ix < m_iNumXWells;ix++)
                    for (int iy = 0; iy < m_iNumYWells; iy++)
                     {
						 if (inCt.m_data[ic].m_data[ix, iy] >= dLC[ic - 1] && inCt.m_data[ic].m_data[ix, iy] <= dHC[ic - 1]
                            && (manCall.m_data[ic].m_data[ix, iy] & 1) != 0)
                            outCtCall.m_data[ic].m_data[ix, iy] = true;
                        else
                            outCtCall.m_data[ic].m_data[ix, iy] = false;
                    }
            }
            return eAnalysisERROR.AE_SUCCESS;
        }

		/// <summary>
		/// Scores each chamber from 0 to 1 using only boxData[0,0]. score1 ramps up as the signal
		/// rises above the background of a 5x5 neighborhood clipped to the block. score2 falls as
		/// the chamber gets dimmer than its neighbors. The lower of the two, rounded to two
		/// decimals, is written to every color.
		/// </summary>
		public eAnalysisERROR EndPointQualityScore(ArrayList input, ArrayList pars, ref ArrayList output)
		{
			C2D2DBoxData boxData = (C2D2DBoxData)input[0];
			C1D2DDouble quality = (C1D2DDouble)output[0];

			double f1 = 5.0;
			double f2 = 15.0;
			double f3 = 4.0;
			double f4 = 8.0;

			// Each of the four thresholds keeps its default unless pars supplies that position.
			if(pars.Count > 0)
				f1 = (double)pars[0];
			if(pars.Count > 1)
				f2 = (double)pars[1];
			if(pars.Count > 2)
				f3 = (double)pars[2];
			if(pars.Count > 3)
				f4 = (double)pars[3];

            int isht, a, b;
			
			ArrayList Dim = new ArrayList();
			Dim.Add(m_iNumXWells);
			Dim.Add(m_iNumYWells);
            for (isht = 1; isht < m_iNumColors; isht++)
			{
				if(quality.m_data[isht] == null)
				{
					quality.m_data[isht] = new C2DDouble(Dim);
                    quality.m_data[isht].Init();
				}
			}
            
			int numBlocks = m_chipRun.GetBlockCount();
            for (int ib = 0; ib < numBlocks; ib++)
            {
                int x0 = 0, x1 = 0, y0 = 0, y1 = 0;
                // The block's bounding box comes back with inclusive ends, and the loops below
                // cover it that way.
                m_chipRun.GetImageCoordinateBoundingBoxFromBlockIndex(ib, ref x0, ref y0, ref x1, ref y1);

                for (a = x0; a <= x1; a++)
                    for (b = y0; b <= y1; b++)
                    {
                        // The neighborhood reaches two chambers each way, clipped to the block. At
                        // a block corner this leaves 3x3 = 9 cells, with the signal mean taken
                        // over the 8 cells other than the center.
                        int x0n = Math.Max(x0, a - 2);
                        int x1n = Math.Min(x1, a + 2);
                        int y0n = Math.Max(y0, b - 2);
                        int y1n = Math.Min(y1, b + 2);

                        double aveRawBg = 0;
                        double aveRaw = 0;

                        for (int x = x0n; x <= x1n; x++)
                            for (int y = y0n; y <= y1n; y++)
                            {
                                // The background statistics include the center chamber; the signal
                                // statistics exclude it.
                                aveRawBg += boxData.m_data[0, 0].m_data[x, y].aveBg;
                                if (x != a || y != b)
                                    aveRaw += boxData.m_data[0, 0].m_data[x, y].ave;
                            }

                        aveRawBg /= (x1n - x0n + 1) * (y1n - y0n + 1);
                        aveRaw /= (x1n - x0n + 1) * (y1n - y0n + 1) - 1;

                        double stdRawBg = 0;
                        double stdRaw = 0;
                        for (int x = x0n; x <= x1n; x++)
                            for (int y = y0n; y <= y1n; y++)
                            {
                                stdRawBg += (boxData.m_data[0, 0].m_data[x, y].aveBg - aveRawBg) * (boxData.m_data[0, 0].m_data[x, y].aveBg - aveRawBg);
                                if (x != a || y != b)
                                    stdRaw += (boxData.m_data[0, 0].m_data[x, y].ave - aveRaw) * (boxData.m_data[0, 0].m_data[x, y].ave - aveRaw);
                            }

                        stdRawBg = Math.Sqrt(stdRawBg / ((x1n - x0n + 1) * (y1n - y0n + 1)));
                        stdRaw = Math.Sqrt(stdRaw / ((x1n - x0n + 1) * (y1n - y0n + 1) - 1));

                        double pixelSignal = boxData.m_data[0, 0].m_data[a, b].ave;

                        // For example, with background mean 100, background std 2, f1 5 and f2 15,
                        // the ramp runs from 110 to 130, so a signal of 120 scores 0.5.
                        double x3 = aveRawBg + f1 * stdRawBg;
                        double x4 = aveRawBg + f2 * stdRawBg;
                        double score1 = 0;
                        if (pixelSignal >= x4)
                            score1 = 1;
                        else if (pixelSignal > x3 && pixelSignal < x4)
                            score1 = (pixelSignal - x3) / (x4 - x3);

                        double score2 = 1;
                        // The limits are at least 20% and 70% of the neighbor mean. With aveRaw
                        // 1000, stdRaw 10, f3 4 and f4 8 they are 200 and 700, so a chamber 450
                        // below its neighbors scores 0.5. When diff equals x3 exactly, score2
                        // keeps its initial 1.
                        x3 = Math.Max(f3 * stdRaw, aveRaw * 0.2);
                        x4 = Math.Max(f4 * stdRaw, aveRaw * 0.7);
                        double diff = aveRaw - pixelSignal;
                        if (diff < x3)
                            score2 = 1;
                        else if (diff > x3 && diff < x4)
                            score2 = 1 - (diff - x3) / (x4 - x3);
                        else if (diff >= x4)
                            score2 = 0;

                        double score = Math.Min(score2, score1);
                        for (int ic = 1; ic < m_iNumColors; ic++)
                            quality.m_data[ic].m_data[a, b] = (int)(100 * score + 0.5) / 100.0;
                    }
            }
            return eAnalysisERROR.AE_SUCCESS;
        }

	}  
}
