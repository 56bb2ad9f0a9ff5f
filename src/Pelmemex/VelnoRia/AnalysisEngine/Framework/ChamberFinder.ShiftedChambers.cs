/*
 * Turns per-well box measurements from chip images into corrected intensities, and flags chambers
 * whose located positions or intensities look shifted. AutoCrossTalkAndBackgroundCorrection
 * subtracts background, divides by dose-meter ratios and an optional uniformity surface, clamps to
 * ushort, and can decorrelate dyes 1 and 2. ChamberFinding loads one image and locates its wells,
 * either automatically with chip corners found once and then reused, or against a reference
 * result. MarkShiftedChambers splits the well rows among composite chip runs. For each block it
 * runs geometric fits, passive-dye offset checks, a signal-to-noise test and a surface-based
 * intensity check on the last shoot, writing flags into both the box data and a shared bad-chamber
 * grid.
 */
namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{

	public partial class ChamberFinder
	{
		//Apply cross talk and background correction
		public ErrorHandle.eAnalysisERROR AutoCrossTalkAndBackgroundCorrection(System.Collections.ArrayList input, System.Collections.ArrayList pars, ref System.Collections.ArrayList output)
		{
			// input[0] holds box data per shoot and color, output[0] receives the corrected
			// intensities, and pars[0] selects the cross-talk step: 0 or any value below -1 skips
			// it, -1 uses the last five shoots, and a positive N uses the last N shoots.
			Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DBoxData input_WEXY = (Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DBoxData)(input[0]);
			Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DUshort output_WEXY = (Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DUshort)(output[0]);
			int iIs_LargeKernelCTCorEnabled = (int)(pars[0]);

			// The grid size is passed in an ArrayList so each missing output slot can be created
			// as an X-by-Y ushort grid; slots that already exist are reused and overwritten below.
			System.Collections.ArrayList arrayListWellXY = new System.Collections.ArrayList();
			arrayListWellXY.Add(m_iNumXWells);
			arrayListWellXY.Add(m_iNumYWells);

			for (int i = 0; i < m_iNumShoots; ++i)
				for (int j = 0; j < m_iNumColors; ++j)
				{
					if (output_WEXY.m_data[i, j] == null)
					{
						output_WEXY.m_data[i, j] = new Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DUshort(arrayListWellXY);
						output_WEXY.m_data[i, j].Init();
					}
				}

			// For a composite run the Y rows are split evenly among the constituent chip runs, so
			// 96 rows and 4 files give 24 rows each. A run without genotype data or without a
			// composite keeps one block covering all rows.
			DataModel.GenoTypeAppData appData = m_chipRun.ApplicationData as DataModel.GenoTypeAppData;

			bool bIsCompositeChipRun = false;
			int iNumComposites = 1;
			int iNumWellRowsPerChipRun = m_iNumYWells;

			if (appData != null)
			{
				bIsCompositeChipRun = (appData.CompositeChipRun != null);
				if (bIsCompositeChipRun)
				{
					iNumComposites = appData.CompositeChipRun.ChipRunFileNames.Length;
					iNumWellRowsPerChipRun = m_iNumYWells / iNumComposites;
				}
			}

			// Indexed by color, composite and shoot; every foreground below is divided by the
			// entry for the composite its row belongs to.
			double[, ,] ratios = new double[m_iNumColors, iNumComposites, m_iNumShoots]; //ratio to ROX
			if (bIsCompositeChipRun)
			{
				double[] aveTransmittances = m_chipRun.GetCompositeChipRunAverageDoseMeterReading();

				for (int shootIdx = 0; shootIdx < m_iNumShoots; ++shootIdx)
					for (int colorIdx = 0; colorIdx < m_iNumColors; ++colorIdx)
					{
						// idxDye locates this dye and shoot in each composite's reading list,
						// while the average transmittance is taken by color index.
						int idxDye = m_chipRun.FindImageArrayIndexFromDyeAndIndex(m_strDyeNames[colorIdx], shootIdx);
						//note, idx should be counted from bottom up
						for (int idx = 0; idx < iNumComposites; ++idx)
						{
							int thisChipRunDosemeterReadingsIdx = idx;
							// When the camera rotation rounds to 270 degrees the composite order
							// is reversed: with 3 composites, idx 0 reads dose meter entry 2 and
							// idx 2 reads entry 0.
							if ((int)(m_chipRun.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5) == 270)
							{
								thisChipRunDosemeterReadingsIdx = iNumComposites - idx - 1;
							}

							ratios[colorIdx, idx, shootIdx] = appData.CompositeChipRun.DoseMeterReadings[thisChipRunDosemeterReadingsIdx][idxDye] / aveTransmittances[colorIdx];
						}
					}
			}
			else //standard single chip run
			{
				for (int shootIdx = 0; shootIdx < m_iNumShoots; ++shootIdx)
				{
					for (int colorIdx = 0; colorIdx < m_iNumColors; ++colorIdx)
					{
						DataModel.Images.BMImage image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[colorIdx], shootIdx);
						ratios[colorIdx, 0, shootIdx] = image.NormalizedDoseMeterReading; //image raw data / average transmittence           
						// A zero reading is replaced by 1, so the division below leaves the
						// foreground unchanged instead of dividing by zero.
						if (ratios[colorIdx, 0, shootIdx] == 0)
							ratios[colorIdx, 0, shootIdx] = 1;
					}
				}
			}

			for (int shootIdx = 0; shootIdx < m_iNumShoots; ++shootIdx)
			{
				for (int colorIdx = 0; colorIdx < m_iNumColors; ++colorIdx)
				{
					DataModel.SurfaceModel surface = null;
					// Color 0 acts as the reference channel and gets no uniformity correction.
					// Each other color uses the surface for its reporter dye, taken from
					// probeTypeArray at colorIdx - 1, against the passive reference dye.
					if (m_chipRun.UniformityNormalization != null && colorIdx != 0)
					{
						surface = m_chipRun.UniformityNormalization.GetSurfModel(m_chipRun.probeTypeArray[colorIdx - 1].ReporterDye, m_chipRun.PassiveReferenceDye);
					}

					for (int wellRowIdx = 0; wellRowIdx < m_iNumYWells; ++wellRowIdx)
					{
						// Integer division maps a row to its composite: with 24 rows per run, row
						// 50 belongs to run 2.
						int thisChipRunIdx = wellRowIdx / iNumWellRowsPerChipRun;

						for (int wellColIdx = 0; wellColIdx < m_iNumXWells; ++wellColIdx)
						{
							// Foreground is the well average minus its local background; it can be
							// negative, and such values are clamped to 0 below.
							double foreg = input_WEXY.m_data[shootIdx, colorIdx].m_data[wellColIdx, wellRowIdx].ave - input_WEXY.m_data[shootIdx, colorIdx].m_data[wellColIdx, wellRowIdx].aveBg;
							double correctedForeg = foreg / ratios[colorIdx, thisChipRunIdx, shootIdx];

							if (surface != null && colorIdx != 0)
							{
								// The surface is evaluated at the color 0 well center, so all
								// colors of one well share a single position.
								double ave = surface.Calc(input_WEXY.m_data[shootIdx, 0].m_data[wellColIdx, wellRowIdx].wellx, input_WEXY.m_data[shootIdx, 0].m_data[wellColIdx, wellRowIdx].welly);
								// The result is rounded half up by adding 0.5 before the ushort
								// cast, so 123.6 is stored as 124.
								correctedForeg /= ave;
							}

							// Values are clamped to 0..65535 because the output is ushort.
							if (correctedForeg < 0)
								output_WEXY.m_data[shootIdx, colorIdx].m_data[wellColIdx, wellRowIdx] = 0;
							else
								output_WEXY.m_data[shootIdx, colorIdx].m_data[wellColIdx, wellRowIdx] = (ushort)(System.Math.Min(65535.0, correctedForeg) + 0.5);
						}
					}
				}
			}

			// Only runs with exactly three colors are decorrelated, and only colors 1 and 2 are
			// changed; the condition admits -1 and positive values.
			if (m_iNumColors == 3 && iIs_LargeKernelCTCorEnabled != 0 && iIs_LargeKernelCTCorEnabled >= -1)
			{
				int num_last = 0;
				// num_last is the first shoot used for fitting. With 40 shoots and a parameter of
				// 10 it is 30, so shoots 30 to 39 feed the fit; a parameter larger than the shoot
				// count is clamped to start at shoot 0.
				if (iIs_LargeKernelCTCorEnabled == -1)
					num_last = m_iNumShoots - 5;
				else
					num_last = m_iNumShoots - iIs_LargeKernelCTCorEnabled;

				if (num_last < 0)
					num_last = 0;

				// The SigPass arrays hold only the selected trailing shoots and the All arrays
				// hold every shoot; both are filled in shoot, column, row order.
				int num_SigPass = (m_iNumShoots - num_last) * m_iNumXWells * m_iNumYWells;
				int num_All = m_iNumShoots * m_iNumXWells * m_iNumYWells;

				double[] SigPass_dye_1 = new double[num_SigPass];
				double[] SigPass_dye_2 = new double[num_SigPass];
				double[] All_dye_1 = new double[num_All];
				double[] All_dye_2 = new double[num_All];

				int count_SigPass = 0;
				int count_All = 0;
				for (int shootIdx = 0; shootIdx < m_iNumShoots; ++shootIdx)
					for (int wellColIdx = 0; wellColIdx < m_iNumXWells; ++wellColIdx)
						for (int wellRowIdx = 0; wellRowIdx < m_iNumYWells; ++wellRowIdx)
						{
							if (shootIdx >= num_last)
							{
								SigPass_dye_1[count_SigPass] = output_WEXY.m_data[shootIdx, 1].m_data[wellColIdx, wellRowIdx];
								SigPass_dye_2[count_SigPass] = output_WEXY.m_data[shootIdx, 2].m_data[wellColIdx, wellRowIdx];

								count_SigPass++;
							}

							All_dye_1[count_All] = output_WEXY.m_data[shootIdx, 1].m_data[wellColIdx, wellRowIdx];
							All_dye_2[count_All] = output_WEXY.m_data[shootIdx, 2].m_data[wellColIdx, wellRowIdx];
							count_All++;
						}

				// The decorrelation is derived from the SigPass samples and applied to the All
				// arrays, which come back replaced through ref.
				Pelmemex.VelnoRia.Common.ImagingProcessing.Clustering.CrossTalkDecorrelation(SigPass_dye_1, SigPass_dye_2, ref All_dye_1, ref All_dye_2);

				// count_SigPass is reused here as the index into the All arrays. The write-back
				// walks shoots, columns and rows in the same order as the fill loop, so each value
				// returns to the well it came from.
				count_SigPass = 0;
				for (int shootIdx = 0; shootIdx < m_iNumShoots; ++shootIdx)
					for (int wellColIdx = 0; wellColIdx < m_iNumXWells; ++wellColIdx)
						for (int wellRowIdx = 0; wellRowIdx < m_iNumYWells; ++wellRowIdx)
						{
							// Negative decorrelated values are clamped to 0 before the ushort cast.
							output_WEXY.m_data[shootIdx, 1].m_data[wellColIdx, wellRowIdx] = (ushort)(System.Math.Max(0.0, All_dye_1[count_SigPass]) + 0.5);
							output_WEXY.m_data[shootIdx, 2].m_data[wellColIdx, wellRowIdx] = (ushort)(System.Math.Max(0.0, All_dye_2[count_SigPass]) + 0.5);

							count_SigPass++;
						}
			}

			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// Locates the wells in one image file. With input null it runs automatic finding and
		/// searches for chip corners only while m_bHasChipConrners is unset, so later images reuse
		/// the stored corners; otherwise input serves as the reference layout. After a successful
		/// load, PixelData is set to null on every return path.
		/// </summary>
		protected ErrorHandle.eAnalysisERROR ChamberFinding(string strImageFileName, Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBoxData input, ref Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBoxData output, int interpolationFactor, int sensitivity, bool isFirstReferenceImage)
		{
			Pelmemex.VelnoRia.DataModel.Images.BMImage Temp = m_chipRun.FindBMImageFromFileName(strImageFileName);
			// A missing image entry or a failed load returns a read error before the wrapper's
			// image dimensions are set.
			if ((Temp == null) || !Temp.LoadFromFile(m_chiprunWrapper.m_strDataFolder + strImageFileName))
			{
				return ErrorHandle.eAnalysisERROR.AENG_IMAGE_READ_ERROR;
			}

			int ImageSizeX = 0;
			int ImageSizeY = 0;

			ImageSizeX = Temp.size.Width;
			ImageSizeY = Temp.size.Height;

			System.Diagnostics.Trace.Write(strImageFileName);
			System.Diagnostics.Trace.Write(" Well Finding - Begin\n");

			//for the image preprocessing
			m_chiprunWrapper.SetImageDimension(ImageSizeX, ImageSizeY);

			System.Drawing.Point[] ChipCorners = new System.Drawing.Point[4];

			if (input == null) //in the automatic well finding mode
			{
				//Check if the image has chip corners to find and call FindFourCorners() function to find.
				if (!m_bHasChipConrners)
				{
					ErrorHandle.eAnalysisERROR ret = FindFourCorners(Temp, ref ChipCorners, sensitivity);
					if (ret != ErrorHandle.eAnalysisERROR.AENG_NO_ERROR)
					{
						Temp.PixelData = null;
						return ret;
					}

					// Corners are packed as x0, y0, x1, y1, x2, y2, x3, y3: even slots take the X
					// and odd slots the Y of corner i / 2.
					int[] ChipCornersArray = new int[8];

					for (int i = 0; i < 8; i += 2)
					{
						ChipCornersArray[i] = ChipCorners[i / 2].X;
					}

					for (int i = 1; i < 8; i += 2)
					{
						ChipCornersArray[i] = ChipCorners[i / 2].Y;
					}

					m_chiprunWrapper.InputChipCorners(ChipCornersArray);

					m_bHasChipConrners = true;
				}

				//Call algorithms for chamber finding    			
				bool bExactMatchToRImages = false;
				// The fifth argument is true only when the corners were not entered manually.
				if (!m_chiprunWrapper.FindWellsFromBMImage(Temp, output, GetInterpolationFactor(interpolationFactor), isFirstReferenceImage, !m_bCornersWereManuallyFound, bExactMatchToRImages))
				{
					Temp.PixelData = null;
					return ErrorHandle.eAnalysisERROR.AENG_CHAMBER_FINDING_FAILED;
				}
			}
			else //in the file mode
			{
				if (!m_chiprunWrapper.FindWellsFromBMImageUseReference(Temp, input, output, GetInterpolationFactor(interpolationFactor)))
				{
					Temp.PixelData = null;
					return ErrorHandle.eAnalysisERROR.AENG_CHAMBER_FINDING_FAILED;
				}
			}

			System.Diagnostics.Trace.Write(" Done Well Finding\n");

			Temp.PixelData = null;
			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// Returns without touching the output for converted more-sample runs and for runs whose
		/// corners were found manually. Otherwise it checks each composite's block of rows in turn,
		/// ignoring the return code of each block.
		/// </summary>
		public ErrorHandle.eAnalysisERROR MarkShiftedChambers(System.Collections.ArrayList input, System.Collections.ArrayList pars, ref System.Collections.ArrayList output)
		{
			if (m_chipRun.IsConvertedMoreSampleChipRun() || m_bCornersWereManuallyFound)
				return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;

			DataModel.GenoTypeAppData appData = m_chipRun.ApplicationData as DataModel.GenoTypeAppData;

			bool bIsCompositeChipRun = false;
			int iNumComposites = 1;
			int iNumWellRowsPerChipRun = m_iNumYWells;

			if (appData != null)
			{
				bIsCompositeChipRun = (appData.CompositeChipRun != null);
				if (bIsCompositeChipRun)
				{
					iNumComposites = appData.CompositeChipRun.ChipRunFileNames.Length;
					iNumWellRowsPerChipRun = m_iNumYWells / iNumComposites;
				}
			}

			for (int chipRunIdx = 0; chipRunIdx < iNumComposites; ++chipRunIdx)
			{
				MarkShiftedChambersOneChipRun(input, pars, ref output, iNumWellRowsPerChipRun, chipRunIdx);
			}

			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// Ainv * B gives the quadratic coefficients for the X and Y columns of B at once, and A *
		/// X gives the fitted positions. A point is flagged when its larger absolute deviation
		/// exceeds the threshold: a center 0.8 px off in X and 2.1 px off in Y fails a threshold of
		/// 2. Every element of pointDoesNotFit is overwritten.
		/// </summary>
		private ErrorHandle.eAnalysisERROR SecondOrderCurveFitting(DotNetMatrix.GeneralMatrix A, DotNetMatrix.GeneralMatrix B, DotNetMatrix.GeneralMatrix Ainv, double threshold, ref bool[] pointDoesNotFit)
		{
			DotNetMatrix.GeneralMatrix X = Ainv * B;
			DotNetMatrix.GeneralMatrix newB = A * X;

			int arraySize = pointDoesNotFit.Length;
			for (int i = 0; i < arraySize; ++i)
			{
				double xDeviataion = System.Math.Abs(B.Array[i][0] - newB.Array[i][0]);
				double yDeviation = System.Math.Abs(B.Array[i][1] - newB.Array[i][1]);
				double deviateMax = System.Math.Max(xDeviataion, yDeviation);
				if (deviateMax > threshold)
					pointDoesNotFit[i] = true;
				else
					pointDoesNotFit[i] = false;
			}

			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// invWt holds a spread per point, with -1 marking a point to exclude. Each included row of
		/// A and B is multiplied by weight = 1 / invWt, or by 10 when the spread is 0, so
		/// low-spread points pull the line harder. Deviations are divided back by the weight before
		/// the threshold test: a spread of 0.5 gives weight 2, so a weighted residual of 3 becomes
		/// 1.5. Excluded points are always flagged true.
		/// </summary>
		private ErrorHandle.eAnalysisERROR WeightedLinearFitting(double[] x, double[] invWt, double threshold, ref bool[] results, int nSize)
		{
			int nDataPointCnt = 0;
			int i = 0;
			for (i = 0; i < invWt.Length; ++i)
			{
				if (invWt[i] != -1)
				{
					nDataPointCnt++;
				}
			}

			//Fit the data for each given column to y = a + b*i, where a and b are to be solved by curve fitting.
			//using matrix operation: X = B*A-1 where B = x, A = [1 y] matrix, X = [a b]' matrix

			DotNetMatrix.GeneralMatrix matrixA = null;
			DotNetMatrix.GeneralMatrix matrixB = null;

			matrixA = new DotNetMatrix.GeneralMatrix(nDataPointCnt, 2);
			matrixB = new DotNetMatrix.GeneralMatrix(nDataPointCnt, 1);

			int iIdx = 0;

			for (i = 0; i < nSize; ++i)
			{
				if (invWt[i] != -1)
				{
					double weight = 10;
					if (invWt[i] != 0)
						weight = 1 / invWt[i];

					matrixA.Array[iIdx][0] = weight * 1;
					matrixA.Array[iIdx][1] = weight * i;
					matrixB.Array[iIdx][0] = weight * x[i];

					++iIdx;
				}
			}

			// X holds the intercept and slope fitted to the included points; A * X reproduces them
			// in the weighted space, indexed by iIdx rather than j.
			DotNetMatrix.GeneralMatrix matrixX = matrixA.Inverse() * matrixB;
			DotNetMatrix.GeneralMatrix matrixNewB = matrixA * matrixX;

			iIdx = 0;

			for (int j = 0; j < nSize; ++j)
			{
				if (invWt[j] != -1)
				{
					double deviation = System.Math.Abs(matrixB.Array[iIdx][0] - matrixNewB.Array[iIdx][0]);
					double weight = 10;
					if (invWt[j] != 0)
						weight = 1 / invWt[j];

					deviation = deviation / weight;

					if (deviation > threshold)
						results[j] = true;
					else
						results[j] = false;

					++iIdx;
				}
				else
				{
					results[j] = true;
				}
			}

			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// pars supplies three doubles: the passive-offset margin, the noise constant for the SNR
		/// test and the curve-fit threshold. Only rows ystart to yend - 1 of badChambers are reset
		/// and judged here. Because cycleStart equals cycleEnd, only the last shoot is examined.
		/// </summary>
		private ErrorHandle.eAnalysisERROR MarkShiftedChambersOneChipRun(System.Collections.ArrayList input, System.Collections.ArrayList pars, ref System.Collections.ArrayList output, int nNumYWellsPerChipRun, int thisChipIdx)
		{
			Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DBoxData boxData = (Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DBoxData)input[0];
			Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers = (Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool)output[0];

			double xdisthr = (double)(pars[0]);
			double noiseConst = (double)(pars[1]);
			double curveFittingThreshold = (double)(pars[2]);

			int cycleStart = m_iNumShoots - 1;
			int cycleEnd = m_iNumShoots - 1;

			int ystart = nNumYWellsPerChipRun * thisChipIdx;
			int yend = ystart + nNumYWellsPerChipRun;

			try
			{
				for (int x = 0; x < m_iNumXWells; ++x)
				{
					for (int y = ystart; y < yend; ++y)
					{
						badChambers.m_data[x, y] = false;
					}
				}

				//only good chambers are fitted and points who's deviation are greater than threshold will be marked as shifted chambers.
				//parameters: 
				//curveFittingThreshold - if the deviation for 2-D curve fitting is larger than threshold, consider it the shifted chamber, mark its wellFound flag false.

				if (!m_chipRun.chipDefinition.CamberInformation.IsSparseMatrix())
				{
					//marking wellFound flag for well rows
					{
						//big well ID start from left to right, top to the bottom once. so they are "row by row"
						DotNetMatrix.GeneralMatrix matrixA = new DotNetMatrix.GeneralMatrix(m_iNumXWells, 3);
						// The geometric fits run only for non-sparse layouts. Each row is modeled
						// as X and Y quadratic in the column index i, with design rows [1, i, i²].
						// This design is the same for every row, so its inverse is computed once
						// and reused.
						for (int i = 0; i < m_iNumXWells; ++i)
						{
							matrixA.Array[i][0] = 1;
							matrixA.Array[i][1] = i;
							matrixA.Array[i][2] = i * i;
						}

						DotNetMatrix.GeneralMatrix matrixAinv = matrixA.Inverse();

						for (int rowIdx = ystart; rowIdx < yend; ++rowIdx)
						{
							DotNetMatrix.GeneralMatrix matrixB = new DotNetMatrix.GeneralMatrix(m_iNumXWells, 2);
							for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
							{
								for (int i = 0; i < m_iNumXWells; ++i)
								{
									// Only color 0 well centers are fitted; the other colors are
									// judged later by their offset from color 0.
									double wellcenterX = boxData.m_data[cyc, 0].m_data[i, rowIdx].wellx;
									double wellcenterY = boxData.m_data[cyc, 0].m_data[i, rowIdx].welly;
									matrixB.Array[i][0] = wellcenterX;
									matrixB.Array[i][1] = wellcenterY;
								}

								bool[] pointDoesNotFit = new bool[m_iNumXWells];
								//The curve-fitting function takes in a pointer corresponding to the array of point to be fitted, 
								//returns a bool array with size equals to the number of points. Elements correspond to points that do
								//not fit a curve (bFalse[i] is TRUE) are marked TRUE and bFalse[i] corresponding to all the good points are all FALSE.
								SecondOrderCurveFitting(matrixA, matrixB, matrixAinv, curveFittingThreshold, ref pointDoesNotFit);

								for (int i = 0; i < m_iNumXWells; ++i)
								{
									if (pointDoesNotFit[i])
									{
										// A misfit clears bwellfound for color 0 at this shoot and
										// marks the chamber in the shared grid, which keeps it out
										// of the column fit that follows.
										boxData.m_data[cyc, 0].m_data[i, rowIdx].bwellfound = false;
										badChambers.m_data[i, rowIdx] = true;
									}
								}
							}
						}
					}

					//marking wellFound flag for well columns
					{
						for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
						{
							for (int i = 0; i < m_iNumXWells; ++i)
							{
								// Column fits use only the chambers the row fits left good, and
								// they need at least three because the quadratic has three
								// coefficients; columns with fewer are skipped.
								int cnt = 0;
								for (int idx = ystart; idx < yend; ++idx)
									if (badChambers.m_data[i, idx] == false)
										cnt++;
								if (cnt < 3)
									continue;

								int pointCnt = cnt;
								DotNetMatrix.GeneralMatrix matrixA = new DotNetMatrix.GeneralMatrix(pointCnt, 3);
								int cnt1 = 0;
								for (int idx = ystart; idx < yend; ++idx)
								{
									if (badChambers.m_data[i, idx] == false)
									{
										matrixA.Array[cnt1][0] = 1;
										// Rows are counted from ystart, so each composite's fit
										// starts at 0.
										matrixA.Array[cnt1][1] = idx - ystart;
										matrixA.Array[cnt1][2] = (idx - ystart) * (idx - ystart);
										cnt1++;
									}
								}

								DotNetMatrix.GeneralMatrix matrixAinv = matrixA.Inverse();

								DotNetMatrix.GeneralMatrix matrixB = new DotNetMatrix.GeneralMatrix(pointCnt, 2);
								cnt1 = 0;
								for (int yStart = ystart; yStart < yend; ++yStart)
								{
									if (badChambers.m_data[i, yStart] == false)
									{
										double wellcenterX = boxData.m_data[cyc, 0].m_data[i, yStart].wellx;
										double wellcenterY = boxData.m_data[cyc, 0].m_data[i, yStart].welly;
										matrixB.Array[cnt1][0] = wellcenterX;
										matrixB.Array[cnt1][1] = wellcenterY;
										cnt1++;
									}
								}

								bool[] pointDoesNotFit = new bool[pointCnt];
								SecondOrderCurveFitting(matrixA, matrixB, matrixAinv, curveFittingThreshold, ref pointDoesNotFit);

								// cnt1 walks the compacted fit arrays while idx walks the rows,
								// which keeps each misfit matched to its chamber.
								cnt1 = 0;
								for (int idx = ystart; idx < yend; ++idx)
								{
									if (badChambers.m_data[i, idx] == false)
									{
										if (pointDoesNotFit[cnt1])
										{
											boxData.m_data[cyc, 0].m_data[i, idx].bwellfound = false;
											badChambers.m_data[i, idx] = true;
										}
										cnt1++;
									}

								}

							}
						}
					}

					// Each row's mean welly over its remaining good chambers is checked against a
					// straight line across rows, weighted by the row's spread; a row that strays
					// is rejected as a whole.
					for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
					{
						double[] rowAve = new double[nNumYWellsPerChipRun];
						double[] rowStdErr = new double[nNumYWellsPerChipRun];
						for (int i = ystart; i < yend; ++i)
						{
							double sumOfProjectionAlongYdirection = 0;
							double goodChamberCount = 0;
							double sumOfSquaredProjectionAlongYdirection = 0;

							for (int j = 0; j < m_iNumXWells; ++j)
							{
								if (badChambers.m_data[j, i] == false)
								{
									double welly = boxData.m_data[cyc, 0].m_data[j, i].welly;
									sumOfProjectionAlongYdirection += welly;
									sumOfSquaredProjectionAlongYdirection += welly * welly;
									// The standard error is sqrt((sum of y squared - n times mean
									// squared) / n).
									goodChamberCount++;
								}
							}

							// A row with no good chambers gets -1 for both values.
							// WeightedLinearFitting treats -1 as excluded and flags it, so the
							// entire row is marked again.
							if (goodChamberCount > 0)
							{
								double average = sumOfProjectionAlongYdirection / goodChamberCount;
								// For good welly values of 10, 12 and 14, the sums are 36 and 440,
								// the mean is 12 and the spread is sqrt((440 - 432) / 3), about
								// 1.63.
								double stdErr = System.Math.Sqrt((sumOfSquaredProjectionAlongYdirection - goodChamberCount * average * average) / goodChamberCount);

								rowAve[i - ystart] = average;
								rowStdErr[i - ystart] = stdErr;
							}
							else
							{
								rowAve[i - ystart] = -1;
								rowStdErr[i - ystart] = -1;
							}
						}

						bool[] results = new bool[nNumYWellsPerChipRun];
						WeightedLinearFitting(rowAve, rowStdErr, curveFittingThreshold, ref results, nNumYWellsPerChipRun);

						for (int i = ystart; i < yend; ++i)
						{
							if (results[i - ystart])
							{
								for (int j = 0; j < m_iNumXWells; ++j)
								{
									boxData.m_data[cyc, 0].m_data[j, i].bwellfound = false;
									badChambers.m_data[j, i] = true;
								}
							}
						}
					}

					// Columns get the same test on their mean wellx across this block's rows;
					// although the sum variables carry Y in their names, they accumulate wellx
					// here.
					for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
					{
						double[] columnAve = new double[m_iNumXWells];
						double[] columnStdErr = new double[m_iNumXWells];
						for (int i = 0; i < m_iNumXWells; ++i)
						{
							double sumOfProjectionAlongYdirection = 0;
							double goodChamberCount = 0;
							double sumOfSquaredProjectionAlongYdirection = 0;

							for (int j = ystart; j < yend; ++j)
							{
								if (badChambers.m_data[i, j] == false)
								{
									double wellx = boxData.m_data[cyc, 0].m_data[i, j].wellx;
									sumOfProjectionAlongYdirection += wellx;
									sumOfSquaredProjectionAlongYdirection += wellx * wellx;
									goodChamberCount++;
								}
							}

							if (goodChamberCount > 0)
							{
								double average = sumOfProjectionAlongYdirection / goodChamberCount;
								double stdErr = System.Math.Sqrt((sumOfSquaredProjectionAlongYdirection - goodChamberCount * average * average) / goodChamberCount);

								columnAve[i] = average;
								columnStdErr[i] = stdErr;
							}
							else
							{
								columnAve[i] = -1;
								columnStdErr[i] = -1;
							}
						}

						bool[] results = new bool[m_iNumXWells];
						WeightedLinearFitting(columnAve, columnStdErr, curveFittingThreshold, ref results, m_iNumXWells);

						for (int i = 0; i < m_iNumXWells; ++i)
						{
							if (results[i])
							{
								for (int j = ystart; j < yend; ++j)
								{
									boxData.m_data[cyc, 0].m_data[i, j].bwellfound = false;
									badChambers.m_data[i, j] = true;
								}
							}
						}
					}
				}

				//check passive ROIs: they move different from active ROIs, only remove outliers

				double pointCount = 0.0;
				// Offsets of every non-reference color's well center from color 0 are pooled over
				// this block at the last shoot. sumOfSquaredProjection2 and
				// sumOfSquaredProjectionY hold plain sums of the X and Y offsets, and the other
				// two hold sums of squares.
				double sumOfSquaredProjection2 = 0.0;
				double sumOfSquaredProjection = 0.0;
				double xdist = 0.0;
				double ydist = 0.0;
				double sumOfSquaredProjectionY = 0.0;
				double sumOfSquaredProjectionY2 = 0.0;
				for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
					for (int i = 1; i < m_iNumColors; ++i)
						for (int j = 0; j < m_iNumXWells; ++j)
							for (int k = ystart; k < yend; ++k)
							{
								double welly0 = boxData.m_data[cyc, 0].m_data[j, k].welly;
								double wellx0 = boxData.m_data[cyc, 0].m_data[j, k].wellx;

								double wellxi = boxData.m_data[cyc, i].m_data[j, k].wellx;
								double wellyi = boxData.m_data[cyc, i].m_data[j, k].welly;

								double distance = System.Math.Sqrt((wellx0 - wellxi) * (wellx0 - wellxi) + (welly0 - wellyi) * (welly0 - wellyi));

								xdist = wellx0 - wellxi;
								ydist = welly0 - wellyi;

								sumOfSquaredProjection2 += xdist;
								sumOfSquaredProjection += xdist * xdist;
								sumOfSquaredProjectionY += ydist;
								sumOfSquaredProjectionY2 += ydist * ydist;

								pointCount++;
							}

				// The accepted band is mean ± spread ± xdisthr, and xdisthr is also used for Y. A
				// mean X offset of 0.4, a spread of 0.3 and an xdisthr of 2 accept offsets from
				// -1.9 to 2.6.
				double averageXdist = sumOfSquaredProjection2 / pointCount;
				double stdErrXdist = System.Math.Sqrt((sumOfSquaredProjection - pointCount * averageXdist * averageXdist) / pointCount);
				double xdisthr0 = averageXdist - stdErrXdist - xdisthr;
				double xdisthr1 = averageXdist + stdErrXdist + xdisthr;

				double averageYdist = sumOfSquaredProjectionY / pointCount;
				double stdErrYdist = System.Math.Sqrt((sumOfSquaredProjectionY2 - pointCount * averageYdist * averageYdist) / pointCount);
				double ydisthr0 = averageYdist - stdErrYdist - xdisthr;
				double ydisthr1 = averageYdist + stdErrYdist + xdisthr;

				// On EP1 systems the band is computed but nothing is marked. Otherwise a color
				// whose offset leaves the band on either axis loses bwellfound for that color
				// only, while the chamber is marked bad in the shared grid.
				if (!IsEP1System())
				{
					for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
						for (int i = 1; i < m_iNumColors; ++i)
							for (int j = 0; j < m_iNumXWells; ++j)
								for (int k = ystart; k < yend; ++k)
								{
									double welly0 = boxData.m_data[cyc, 0].m_data[j, k].welly;
									double wellx0 = boxData.m_data[cyc, 0].m_data[j, k].wellx;

									double wellxi = boxData.m_data[cyc, i].m_data[j, k].wellx;
									double wellyi = boxData.m_data[cyc, i].m_data[j, k].welly;

									double distance = System.Math.Sqrt((wellx0 - wellxi) * (wellx0 - wellxi) + (welly0 - wellyi) * (welly0 - wellyi));

									xdist = wellx0 - wellxi;
									ydist = welly0 - wellyi;

									if (xdist < xdisthr0 || xdist > xdisthr1 || ydist < ydisthr0 || ydist > ydisthr1)
									{
										boxData.m_data[cyc, i].m_data[j, k].bwellfound = false;
										badChambers.m_data[j, k] = true;
									}
								}
				}

				for (int cyc = cycleStart; cyc <= cycleEnd; ++cyc)
					for (int i = 0; i < m_iNumXWells; ++i)
						for (int j = ystart; j < yend; ++j)
						{
							double ave = boxData.m_data[cyc, 0].m_data[i, j].ave;
							double stdErrWell = boxData.m_data[cyc, 0].m_data[i, j].stderrWell;
							double aveBg = boxData.m_data[cyc, 0].m_data[i, j].aveBg;
							double stdErrBg = boxData.m_data[cyc, 0].m_data[i, j].stderrBg;

							double foreg = ave - aveBg;
							// SNR divides the foreground by the mean of the well and background
							// standard errors times noiseConst. ave 500, aveBg 300, errors of 40
							// and 60 and noiseConst 2 give 200 / 100 = 2, which passes. Any
							// foreground at or below zero fails whenever that denominator is
							// positive.
							double varPrec = (stdErrWell + stdErrBg) / 2 * noiseConst;
							double snr = foreg / varPrec;

							if (snr < 1)
							{
								boxData.m_data[cyc, 0].m_data[i, j].bwellfound = false;
								badChambers.m_data[i, j] = true;
							}
						}

				//check of intensity variation
				ValidateChambersByIntensityVariation(cycleStart, cycleEnd, boxData, badChambers);
			}
			catch
			{
				// On any exception this block's flags are reset to false, so no chamber in it is
				// reported bad, while bwellfound values already cleared in boxData stay cleared.
				for (int x = 0; x < m_iNumXWells; ++x)
				{
					for (int y = ystart; y < yend; ++y)
					{
						badChambers.m_data[x, y] = false;
					}
				}
			}

			return ErrorHandle.eAnalysisERROR.AENG_NO_ERROR;
		}

		/// <summary>
		/// Works on color 0 averages for each tested cycle. A first surface fit trims chambers
		/// beyond 2.33 sigma to NaN, and a second fit on the trimmed data gives the reference
		/// surface and sigma. Sigma is floored at 10% of the mean intensity, and chambers outside
		/// 3.3 sigma of the surface are marked bad. Unlike the geometric checks, this one scans
		/// every row of the grid, not just one composite block.
		/// </summary>
		private void ValidateChambersByIntensityVariation(int nTestCycleStart, int nTestCycleEnd, Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2D2DBoxData rippingResults, Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers)
		{ //in the intensity space
			for (int cycle = nTestCycleStart; cycle <= nTestCycleEnd; ++cycle)
			{
				Pelmemex.VelnoRia.DataModel.AnalysisDataType.CBoxData[,] boxData = rippingResults.m_data[cycle, 0].m_data;

				double[,] pchipMeasuredIntensities = GetChamberIntensities(boxData);

				int[,,] paraChamberCoordinates = GetChamberCoordinates(boxData);

				TrimOutliers(badChambers, boxData, cycle, ref pchipMeasuredIntensities, ref paraChamberCoordinates);

				double[,] interpolatedIntensities = InterpolateIntensitiesFromBiquadraticSurface(badChambers, cycle, ref pchipMeasuredIntensities, ref paraChamberCoordinates);

				// Sigma here comes from the NaN-aware overload, so trimmed chambers do not inflate
				// it.
				double sigma = GetStandardDeviationFromBiquadraticSurface(badChambers, pchipMeasuredIntensities, ref interpolatedIntensities);

				sigma = ConstrainSigma(sigma, ref pchipMeasuredIntensities);

				// With an interpolated value of 1000 and a sigma of 80, averages outside 736 to
				// 1264 are flagged.
				double cutoffMultiplier = 3.3;

				for (int i = 0; i < m_iNumXWells; ++i)
				{
					for (int j = 0; j < m_iNumYWells; ++j)
					{
						if (!badChambers.m_data[i, j])
						{
							double interpolatedIntensity = interpolatedIntensities[i, j];

							double maxLimit = interpolatedIntensity + cutoffMultiplier * sigma;
							double minLimit = interpolatedIntensity - cutoffMultiplier * sigma;

							double thisChamberIntensity = boxData[i, j].ave;

							if (thisChamberIntensity > maxLimit || thisChamberIntensity < minLimit)
							{
								badChambers.m_data[i, j] = true;
								rippingResults.m_data[cycle, 0].m_data[i, j].bwellfound = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the averages into a separate array so TrimOutliers can set entries to NaN without
		/// touching the box data.
		/// </summary>
		private double[,] GetChamberIntensities(Pelmemex.VelnoRia.DataModel.AnalysisDataType.CBoxData[,] boxDataArray)
		{
			double[,] intensities = new double[m_iNumXWells, m_iNumYWells];

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					intensities[i, j] = boxDataArray[i, j].ave;
				}
			}

			return intensities;
		}

		/// <summary>
		/// Third index 0 holds wellx and 1 holds welly, the layout handed to SurfaceModel.
		/// </summary>
		private int[,,] GetChamberCoordinates(Pelmemex.VelnoRia.DataModel.AnalysisDataType.CBoxData[,] boxDataArray)
		{
			int xWellCoordIndex = 0;
			int yWellCoordIndex = 1;
			int numWellCoordinates = 2;

			int[,,] chamberCoordinates = new int[m_iNumXWells, m_iNumYWells, numWellCoordinates];

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					chamberCoordinates[i, j, xWellCoordIndex] = boxDataArray[i, j].wellx;
					chamberCoordinates[i, j, yWellCoordIndex] = boxDataArray[i, j].welly;
				}
			}

			return chamberCoordinates;
		}

		/// <summary>
		/// Marks outliers only by setting their intensities entries to NaN; badChambers and the box
		/// data are left as they are. The limits use 2.33 times the spread of good chambers around
		/// a surface fitted to the untrimmed intensities.
		/// </summary>
		private void TrimOutliers(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers, Pelmemex.VelnoRia.DataModel.AnalysisDataType.CBoxData[,] boxDataArray, int cycle, ref double[,] intensities, ref int[,,] chamberCoordinates)
		{
			double[,] interpolatedIntensities = InterpolateIntensitiesFromBiquadraticSurface(badChambers, cycle, ref intensities, ref chamberCoordinates);

			double standardDeviation = GetStandardDeviationFromBiquadraticSurface(badChambers, boxDataArray, ref interpolatedIntensities);

			//if 2.33 * stdDev, then only 1 out of 100 samples from this distribution should be trimmed
			double multiple = 2.33;

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					if (!badChambers.m_data[i, j])
					{
						double interpolatedIntensity = interpolatedIntensities[i, j];

						double maxLimit = interpolatedIntensity + multiple * standardDeviation;
						double minLimit = interpolatedIntensity - multiple * standardDeviation;

						double thisChamberIntensity = boxDataArray[i, j].ave;

						if (thisChamberIntensity > maxLimit || thisChamberIntensity < minLimit)
						{
							intensities[i, j] = double.NaN;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a SurfaceModel from this cycle's color 0 image size and the given intensities and
		/// coordinates, then evaluates it at each good chamber's center. Entries for bad chambers
		/// stay 0 and are skipped where the result is used.
		/// </summary>
		private double[,] InterpolateIntensitiesFromBiquadraticSurface(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers, int cycle, ref double[,] intensities, ref int[,,] chamberCoordinates)
		{
			DataModel.Images.BMImage firstImage = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], cycle);

			System.Drawing.Size imageSize = firstImage.size;

			int imageSizeX = imageSize.Width;
			int imageSizeY = imageSize.Height;

			DataModel.CalculationType calculationType = DataModel.CalculationType.Interpolation;

			DataModel.SurfaceModel model = new DataModel.SurfaceModel(imageSizeX, imageSizeY, ref intensities, ref chamberCoordinates, calculationType);

			double[,] interpolatedIntensities = new double[m_iNumXWells, m_iNumYWells];

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					if (!badChambers.m_data[i, j])
					{
						int wellx = chamberCoordinates[i, j, 0];
						int welly = chamberCoordinates[i, j, 1];

						interpolatedIntensities[i, j] = model.Calc(wellx, welly);
					}
				}
			}

			return interpolatedIntensities;
		}

		/// <summary>
		/// Root mean square of measured minus interpolated intensity over chambers that are good
		/// and not trimmed to NaN.
		/// </summary>
		private double GetStandardDeviationFromBiquadraticSurface(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers, double[,] trimedIntensities, ref double[,] interpolatedIntensities)
		{
			double x = 0;
			double xx = 0;

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					double measuredIntensity = trimedIntensities[i, j];

					if (!badChambers.m_data[i, j] && !double.IsNaN(measuredIntensity))
					{
						double calculatedIntensity = interpolatedIntensities[i, j];
						double error = measuredIntensity - calculatedIntensity;

						x += error * error;
						xx++;
					}
				}
			}

			double standardDeviation = System.Math.Sqrt(x / xx);

			return standardDeviation;
		}

		/// <summary>
		/// The same root mean square, taken against the raw box averages of every good chamber, so
		/// outliers still count toward it.
		/// </summary>
		private double GetStandardDeviationFromBiquadraticSurface(Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBool badChambers, Pelmemex.VelnoRia.DataModel.AnalysisDataType.CBoxData[,] boxDataArray, ref double[,] interpolatedIntensities)
		{
			double x = 0;
			double xx = 0;

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					if (!badChambers.m_data[i, j])
					{
						double measuredIntensity = boxDataArray[i, j].ave;
						double calculatedIntensity = interpolatedIntensities[i, j];
						double error = measuredIntensity - calculatedIntensity;

						x += error * error;
						xx++;
					}
				}
			}

			double standardDeviation = System.Math.Sqrt(x / xx);

			return standardDeviation;
		}

		/// <summary>
		/// Floors sigma at 10% of the mean of all non-NaN intensities, bad chambers included: a
		/// mean of 2000 and a sigma of 150 give 200.
		/// </summary>
		private double ConstrainSigma(double sigma, ref double[,] intensities)
		{
			double x = 0;
			double xx = 0;

			for (int i = 0; i < m_iNumXWells; ++i)
			{
				for (int j = 0; j < m_iNumYWells; ++j)
				{
					double measuredIntensity = intensities[i, j];

					if (!double.IsNaN(measuredIntensity))
					{
						x += measuredIntensity;
						xx++;
					}
				}
			}

			double avgIntensity = x / xx;

			double percentCutoff = 0.1; //tenpercent cutoff

			double cutoff = percentCutoff * avgIntensity;

			return System.Math.Max(cutoff, sigma);
		}

		/// <summary>
		/// Fills a fresh output from SetupOutputData and matches chambers in bmImage. The chamber
		/// size is fetched even when matching fails, and only the match result decides the return
		/// value.
		/// </summary>
		public bool RunWellFindingAlgorithm(Pelmemex.VelnoRia.DataModel.Images.BMImage bmImage, out Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DBoxData output, ref double chamberWidth, ref double chamberHeight)
		{
			bool ret = true;

			output = SetupOutputData();

			if (!MatchChambers(bmImage, output))
				ret = false;

			GetChamberSize(ref chamberWidth, ref chamberHeight);

			return ret;
		}

		/// <summary>
		/// Reads the chip configuration and passes on only the chamber width and height; the other
		/// values it returns are discarded.
		/// </summary>
		private void GetChamberSize(ref double chamberWidth, ref double chamberHeight)
		{
			double x = 0;
			double y = 0;
			double xPitch = 0;
			double yPitch = 0;
			double otherX = 0;
			double otherY = 0;
			int countX = 0;
			int countY = 0;

			GetChipConfigurationParameters(ref x, ref y, ref xPitch, ref yPitch, ref chamberWidth, ref chamberHeight, ref otherX, ref otherY, ref countX, ref countY);
		}

	}
}
