/*
 * Maps chamber positions in the camera image (x = column, y = row) to blocks, 1-based sample and
 * reagent inlet numbers, and display IDs. It also looks up the sample and immuno component data
 * for each chamber. The camera rotation relative to the chip definition is rounded to whole
 * degrees. That rotation is used to move image positions into chip-definition order, and the
 * reverse. Each block's SampeToChamberMapping and ReagentToChamberMapping arrays then give 1-based
 * inlet numbers. Chamber IDs are built as sample-reagent strings with optional replicate suffixes,
 * while DID and multi-block MeltingCurve runs use a block-relative X/Y form. Sample queries scan
 * the sample axis or the wells, and immuno lookups go through the row and column containers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        #region IChipRun Members

        //Since continuous flow chips have non-square blocks, need special methods to convert block data into chamber ID
        //The Block ID is extracted from the block index which can be from 1 to 99

        #region DID BLOCK ID
        public int GetDIDBlockIndexFromBlockID(string blockID)
        {
            // The block number is read from the characters at positions 5 and 6, so any ID shorter
            // than 7 characters cannot hold it and gives -1 at once.
            if (string.IsNullOrEmpty(blockID) || blockID.Length < 7)
            {
                return -1;
            }

            // For example, a 7-character ID ending in "12" yields 12, which is then searched for
            // among the blocks' single-entry sample mappings.
            string strBlockIndex = blockID.Substring(5, 2);
            int nBlockIndex = -1;
            // Convert.ToInt32 throws on non-digit text. The empty catch also absorbs failures from
            // the block search, so every error ends as -1.
            try
            {
                int nBlockNumericID = System.Convert.ToInt32(strBlockIndex);
                nBlockIndex = GetDIDBlockIndexFromBlockNumericID(nBlockNumericID);
            }
            catch (System.Exception)
            {                
            }

            return nBlockIndex;
        }

        /// <summary>
        /// Scans all blocks. A block matches only when its sample mapping has exactly one entry and
        /// that entry equals the numeric ID. The loop does not stop at a match, so with duplicates
        /// the last matching block index is returned. The result is -1 when nothing matches.
        /// </summary>
        public int GetDIDBlockIndexFromBlockNumericID(int blockNumID)
        {
            int nBlockIndex = blockNumID;
            int nRet = -1;

            for (int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray.Length; i++)
            {
                if (chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length == 1 && chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping[0] == nBlockIndex)
                {
                    nRet = i;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Inverse of the block search: returns the first sample mapping entry of the given block.
        /// An out-of-range index or a missing or empty mapping throws, and the catch turns that
        /// into -1.
        /// </summary>
        public int GetDIDBlockNumericIDFromBlockIndex(int blockIndex)
        {
            int nRet = -1;

            try
            {
                nRet = chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[0];
            }
            catch (System.Exception)
            {
            }

            return nRet;
        }        
        #endregion DID BLOCK ID

        /// <summary>
        /// 0 is returned for a missing chip definition, for missing chamber information, for a
        /// block grid whose X*Y is zero or negative, and for coordinates GetChamberIndex rejects.
        /// Each of these results is the same value as block 0.
        /// </summary>
        public int GetBlockIndex(int x, int y)
        {
            //Safe Null Checking
            if (chipDefinition == null)
            {
                return 0;
            }

            if (chipDefinition.CamberInformation == null)
            {
                return 0;
            }

            // A product of zero or less means no usable block grid, for example NumOfBlocks (4,
            // 0).
            if (chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y <= 0)
            {
                return 0;
            }

            //First Get the chamber index
            int nBlock, nInlet, nChamber;
            // The out block value is used only when GetChamberIndex reports success; otherwise it
            // is forced to 0.
            if (!GetChamberIndex(x, y, out nBlock, out nInlet, out nChamber))
            {
                nBlock = 0;
            }

            return nBlock;
        }

        /// <summary>
        /// Finds the top-left chamber of a block in chip-definition order, then rotates it into
        /// image coordinates. BlockXIndex and BlockYIndex are 1-based. For example, BlockXIndex 3
        /// with 4 chambers per block in X gives blockX = (3-1)*4 = 8. Returns the success flag of
        /// the rotation.
        /// </summary>
        public bool GetFirstImageCoordinateFromBlockIndex(int blockIndex, ref int x, ref int y)
        {
            bool bRet = false;

            int blockX = 0;
            int blockY = 0;
            int xChambers = 0;
            int yChambers = 0;

            // Check argument and member variables are valid
            if (blockIndex < 0)
            {
                return bRet;
            }
            // The camera is required for the rotation angle. A negative index is rejected here,
            // but an index past the end of BlockInfoArray is not checked before the array access
            // below.
            if (CCDCamera == null)
            {
                return bRet;
            }

            blockX = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1)
                   * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            blockY = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1)
                   * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            // Total chamber counts of the whole chip, which the rotation needs to mirror positions
            // across the grid.
            xChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.X
                      * chipDefinition.CamberInformation.NumOfBlocks.X;
            yChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y
                      * chipDefinition.CamberInformation.NumOfBlocks.Y;

            // Adding 0.5 and truncating rounds the angle to a whole number, e.g. 89.7 becomes 90.
            // Values near zero from below, such as -0.2, also truncate to 0.
            int cameraRotation = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            int xBlockRotated = 0;
            int yBlockRotated = 0;
            // The outputs are preset to -1 before the rotation call.
            x = -1;
            y = -1;

            if (Utilities.RotateCoordinateIndex(blockX, blockY, xChambers, yChambers, cameraRotation, 
                ref x, ref y, ref xBlockRotated, ref yBlockRotated))               
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Returns the inclusive image-coordinate rectangle covered by one block. The near corner
        /// and the far corner of the block are rotated separately, then the results are ordered.
        /// </summary>
        public bool GetImageCoordinateBoundingBoxFromBlockIndex(int blockIndex, ref int x0, ref int y0, ref int x1, ref int y1)
        {
            bool bRet = false;
            // Any index outside 0..GetBlockCount()-1, including -1, is treated as the whole image
            // and returns true. For example, a 48-row by 96-column image gives (0,0)-(95,47).
            if (blockIndex < 0 || blockIndex >= GetBlockCount())
            {
                x0 = y0 = 0;
                // The out order is rows first into y1, then columns into x1. Both are then reduced
                // by one to become the last valid index.
                GetImageChamberNumberRowsAndColumns(out y1, out x1);
                --x1;
                --y1;
                return true;
            }

            int blockX = 0;
            int blockY = 0;
            int xChambers = 0;
            int yChambers = 0;

            blockX = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1)
                   * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            blockY = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1)
                   * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            xChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.X
                      * chipDefinition.CamberInformation.NumOfBlocks.X;
            yChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y
                      * chipDefinition.CamberInformation.NumOfBlocks.Y;

            int cameraRotation = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            int xBlockRotated = 0;
            int yBlockRotated = 0;
            x0 = -1;
            y0 = -1;
            if (Utilities.RotateCoordinateIndex(blockX, blockY, xChambers, yChambers, cameraRotation,
                ref x0, ref y0, ref xBlockRotated, ref yBlockRotated))
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }

            // The far corner is the last chamber of the block on both axes. For example, blockX 8
            // with 4 chambers per block gives blockXPlus 11.
            int blockXPlus = blockX + chipDefinition.CamberInformation.NumOfChambersPerBlock.X - 1;
            int blockYPlus = blockY + chipDefinition.CamberInformation.NumOfChambersPerBlock.Y - 1;
            x1 = -1;
            y1 = -1;
            // The far corner is rotated only when the near corner succeeded, so a failed first
            // rotation leaves x1 and y1 at -1.
            if (bRet)
            {
                if (Utilities.RotateCoordinateIndex(blockXPlus, blockYPlus, xChambers, yChambers, cameraRotation,
                    ref x1, ref y1, ref xBlockRotated, ref yBlockRotated))
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }

            // Rotation can reverse which corner is smaller on either axis. Swapping keeps x0 <= x1
            // and y0 <= y1, so callers can loop from the first value to the second.
            if (x0 > x1)
            {
                int temp = x0;
                x0 = x1;
                x1 = temp;
            }

            if (y0 > y1)
            {
                int temp = y0;
                y0 = y1;
                y1 = temp;
            }

            return bRet;
        }

        /// <summary>
        /// Builds a chamber label of the form sample-reagent, such as "S05-A12", from image
        /// coordinates. A sample replicate suffix and a reagent replicate suffix may follow it.
        /// </summary>
        public string GetChamberID(int x, int y)
        {
            // DID runs, and MeltingCurve runs whose chips have more than one block on both X and
            // Y, use the block-relative DID label instead.
            if ((((ApplicationType == VelnoRiaApplications.DID)) ||
                ((ApplicationType == VelnoRiaApplications.MeltingCurve) &&
                 (chipDefinition.CamberInformation.NumOfBlocks.X > 1) && (chipDefinition.CamberInformation.NumOfBlocks.Y > 1))))
            {
                return GetDIDChamberID(x, y);
            }

            //First Get the chamber index
            string sampleName, reagentName;
            int nRIndex, nSIndex;
            bool bValidCoordinates = false;
            bool bValidChamber = false;

            // Chips whose reagent well count differs from their chamber count along the reagent
            // axis use the asymmetrical lookup; all others use ChamberImageIndexToInletIndex.
            if (IsAsymmetricalChip())
            {
                bValidCoordinates = AsymmetricalChipInletIndices(x, y, out nSIndex, out nRIndex);
            }
            else
            {
                bValidCoordinates = ChamberImageIndexToInletIndex(x, y, null, out nSIndex, out nRIndex);
            }

            if (bValidCoordinates)
            {
                //Format the Sample name and reagent names
                const int min_num_wells_for_3_char_format = 100;
                // Containers with 100 or more wells use three digits, so inlet 7 becomes "S007"
                // instead of "S07". The same threshold applies to the reagent name below.
                if (this.chipDefinition.sampleContainer.iNumberOfWells >= min_num_wells_for_3_char_format)
                {
                    sampleName = "S" + nSIndex.ToString("000");
                }
                else
                {
                    sampleName = "S" + nSIndex.ToString("00");
                }

                if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
                {
                    reagentName = "A" + nRIndex.ToString("000");
                }
                else
                {
                    reagentName = "A" + nRIndex.ToString("00");
                }

                bValidChamber = true;
            }
            else
            {
                // When the position resolves to no inlets, the label falls back to 1-based row and
                // column numbers. For example, x=3 and y=0 give "R01-C04", and no replicate suffix
                // is added.
                sampleName = "R" + (y + 1).ToString("00");
                reagentName = "C" + (x + 1).ToString("00");
            }

            System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
            strBuild.Append(sampleName);
            strBuild.Append("-");
            strBuild.Append(reagentName);

            const int iBase1 = 1;
            const int iBase2 = 2;

            // For ImmunoMatrix, replicate 0 of sample n appends 2n-1 and replicate 1 appends 2n,
            // so sample 3 gives "-r5" or "-r6". Any other replicate index appends only "-r". Other
            // applications append "-s" plus the 1-based replicate, e.g. replicate 1 gives "-s2".
            if (bValidChamber && this.chipDefinition.IsSampleReplicated())
            {
                int iSampleReplicateIndex = GetSampleReplicateIndex(nSIndex, x, y);
                if (ApplicationType == VelnoRiaApplications.ImmunoMatrix)
                {
                    strBuild.Append("-r");
                    switch (iSampleReplicateIndex)
                    {
                        case 0:
                            strBuild.Append(((nSIndex * iBase2) - iBase1).ToString());         // Replicate 1 sample inlets are 3, 5, 7, 9, 11
                            break;
                        case 1:
                            strBuild.Append((nSIndex * iBase2).ToString());                    // Replicate 2 sample inlets are 4, 6, 8, 10, 12
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    strBuild.Append("-s");
                    strBuild.Append((iSampleReplicateIndex + iBase1).ToString());
                }
            }

            // The reagent replicate suffix is 1-based, e.g. replicate index 0 gives "-r1".
            // Barcodes beginning with 160 or 166 never get this suffix.
            if (   bValidChamber      
                && this.chipDefinition.IsReagentReplicated()
                && !Barcode.StartsWith("160")   // RT-PCR Chip Barcodes
                && !Barcode.StartsWith("166")   // RT-PCR Chip Barcodes
                )
            {
                int iReagentReplicateIndex = GetReagentReplicateIndex(nRIndex, x, y);
                strBuild.Append("-r");            
                strBuild.Append((iReagentReplicateIndex + iBase1).ToString());
            }    
            return strBuild.ToString();
        }

        /// <summary>
        /// A chip counts as asymmetrical when the reagent container's well count differs from the
        /// number of chambers along the reagent axis. For example, 96 reagent wells on a grid with
        /// 48 chambers on that axis gives true.
        /// </summary>
        public bool IsAsymmetricalChip()
        {
            int iNumberOfReagentChambersOnAsymmetricalChip =
                NumberOfReagentChambersOnAsymmetricalChip();
            int iTotalNumberOfReagentChambers = this.chipDefinition.reagentContainer.iNumberOfWells;
            bool isAsymmetricalChip = iNumberOfReagentChambersOnAsymmetricalChip != iTotalNumberOfReagentChambers;
            return isAsymmetricalChip;
        }

        /// <summary>
        /// Uses the Y chamber count of the whole chip when reagent mapping is MatrixColumn, and the
        /// X count otherwise. For example, 12 chambers per block times 4 blocks gives 48.
        /// </summary>
        private int NumberOfReagentChambersOnAsymmetricalChip()
        {
            int iNumberOfReagentChambers =
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y *
                this.chipDefinition.CamberInformation.NumOfBlocks.Y;
            bool bReagentMappingMethodForColumn = 
                GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
			if (!bReagentMappingMethodForColumn)
			{
                iNumberOfReagentChambers =
                    this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X *
                    this.chipDefinition.CamberInformation.NumOfBlocks.X;
			}
            return iNumberOfReagentChambers;
        }

        /// <summary>
        /// Always returns true. With MatrixColumn reagent mapping, x is the reagent position and y
        /// is the sample position; otherwise they are swapped. Both out values are converted from
        /// the 0-based results of the helpers to 1-based inlet numbers.
        /// </summary>
        private bool AsymmetricalChipInletIndices(int x, int y, out int si_index, out int ri_index)
        {
            ri_index = -1;
            si_index = -1;

            int imageSampleIndex, imageReagentIndex = 0;
            imageSampleIndex = y;
            imageReagentIndex = x;

            bool bReagentMappingMethodForColumn =
                GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            if (!bReagentMappingMethodForColumn)
            {
                imageReagentIndex = y;
                imageSampleIndex = x;
            }
            ri_index = this.GetAssayInletIndex(imageReagentIndex) + 1;
            si_index = this.GetSampleInletIndex(imageReagentIndex, imageSampleIndex) + 1;

            return true;
        }

        /// <summary>
        /// Undoes the rotation on the reagent axis, then uses integer division by the per-block
        /// count to pick the block. The remainder is the position inside that block's
        /// ReagentToChamberMapping. For example, with 8 per block, unrotated index 19 gives block 2
        /// and position 3. Mapping values are 1-based, so 1 is subtracted.
        /// </summary>
        private int GetAssayInletIndex(int assayImageIndex)
        {
            int nAssayUnrotatedIndex = this.GetAssayUnrotatedIndex(assayImageIndex);
            int nAssayChambersPerBlock = this.GetNumberOfAssayChambersPerBlock();
            int nBlockIndex = nAssayUnrotatedIndex / nAssayChambersPerBlock;
            int[] aiAssayInletIndices =
                this.chipDefinition.CamberInformation.BlockInfoArray[nBlockIndex].ReagentToChamberMapping;
            // For indices inside the first block, the modulo would change nothing, so it is
            // applied only past it.
            if (nAssayUnrotatedIndex > nAssayChambersPerBlock - 1)
            {
                nAssayUnrotatedIndex = nAssayUnrotatedIndex % nAssayChambersPerBlock;
            }
            int nAssayInletIndex = aiAssayInletIndices[nAssayUnrotatedIndex] - 1;
            return nAssayInletIndex;
        }

        /// <summary>
        /// Converts an image position on the reagent axis back to chip-definition order. Depending
        /// on the mapping method and the rotation, it either keeps the index or mirrors it across
        /// the image extent. For example, MatrixColumn at 180 degrees with 24 image columns maps 0
        /// to 23. Angles other than 0, 90, 180 and 270 leave -1.
        /// </summary>
        private int GetAssayUnrotatedIndex(int assayImageIndex)
        {
            int nAssayUnrotatedIndex = -1;
            int nCameraRotation = this.GetCameraRotation();
            int iXAssayImageChambers = -1;
            int iYAssayImageChambers = -1;
            this.GetChamberDimensions(ref iXAssayImageChambers, ref iYAssayImageChambers);
            ChipDefinition.ChamberInfo ci = this.chipDefinition.CamberInformation;
            // The branch uses the first block's mapping method directly, so all blocks are assumed
            // to share it.
            if (ci.BlockInfoArray[0].ReagentToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (nCameraRotation == 0)
                {
                    nAssayUnrotatedIndex = assayImageIndex;
                }
                else if (nCameraRotation == 180)
                {
                    nAssayUnrotatedIndex = iXAssayImageChambers - assayImageIndex - 1;
                }
                else if (nCameraRotation == 90)
                {
                    nAssayUnrotatedIndex = assayImageIndex;
                }
                else if (nCameraRotation == 270)
                {
                    nAssayUnrotatedIndex = iYAssayImageChambers - assayImageIndex - 1;
                }
            }
            else
            {
                if (nCameraRotation == 0)
                {
                    nAssayUnrotatedIndex = assayImageIndex;
                }
                else if (nCameraRotation == 180)
                {
                    nAssayUnrotatedIndex = iYAssayImageChambers - assayImageIndex - 1;
                }
                else if (nCameraRotation == 90)
                {
                    nAssayUnrotatedIndex = iXAssayImageChambers - assayImageIndex - 1;
                }
                else if (nCameraRotation == 270)
                {
                    nAssayUnrotatedIndex = assayImageIndex;
                }
            }
            return nAssayUnrotatedIndex;
        }

        /// <summary>
        /// Chamber counts of the whole chip as they appear in the image. For example, 96 by 48 in
        /// the chip definition becomes 48 by 96 when the camera is turned 90 or 270 degrees.
        /// </summary>
        private void GetChamberDimensions(ref int iXChambers, ref int iYChambers)
        {
            ChipDefinition.ChamberInfo ci = this.chipDefinition.CamberInformation;
            iXChambers = ci.NumOfChambersPerBlock.X * ci.NumOfBlocks.X;
            iYChambers = ci.NumOfChambersPerBlock.Y * ci.NumOfBlocks.Y;
            bool isRotatedBy90Or270 = this.IsCameraRotated90or270Degrees();
            if (isRotatedBy90Or270)
            {
                int iTemp = iXChambers;
                iXChambers = iYChambers;
                iYChambers = iTemp;
            }
        }

        /// <summary>
        /// Chambers per block along the reagent axis, Y for MatrixColumn and X otherwise. This
        /// matches the axis NumberOfReagentChambersOnAsymmetricalChip uses for the whole chip.
        /// </summary>
        private int GetNumberOfAssayChambersPerBlock()
        {
            ChipDefinition.ChamberInfo ci = this.chipDefinition.CamberInformation;
            int nAssayChambersPerBlock = ci.NumOfChambersPerBlock.Y;
            bool bReagentMappingMethodForColumn =
                GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            if (!bReagentMappingMethodForColumn)
            {
                nAssayChambersPerBlock = ci.NumOfChambersPerBlock.X;
            }
            return nAssayChambersPerBlock;
        }

        /// <summary>
        /// The block is chosen from the reagent-axis position, because blocks on an asymmetrical
        /// chip are split along that axis. The unrotated sample position then indexes that block's
        /// SampeToChamberMapping directly, without a per-block remainder. The 1-based mapping value
        /// is returned 0-based.
        /// </summary>
        private int GetSampleInletIndex(int assayImageIndex, int sampleImageIndex)
        {
            int nSampleUnrotatedIndex = GetSampleUnrotatedIndex(sampleImageIndex);

            int nBlockIndex = this.GetBlockIndexForAsymmetricalChip(assayImageIndex);
            int[] aiSampleInletIndices = this.chipDefinition.CamberInformation.BlockInfoArray[nBlockIndex].SampeToChamberMapping;
            int nSampleInletIndex = aiSampleInletIndices[nSampleUnrotatedIndex] - 1;
            return nSampleInletIndex;
        }

        /// <summary>
        /// Sample-axis counterpart of GetAssayUnrotatedIndex. For the same mapping method, it
        /// mirrors at a different set of rotations. For example, MatrixColumn at 90 degrees with 48
        /// image columns maps sample position 5 to 42, while 270 degrees keeps it.
        /// </summary>
        private int GetSampleUnrotatedIndex(int sampleImageIndex)
        {
            int nSampleUnrotatedIndex = -1;
            int nCameraRotation = this.GetCameraRotation();
            int iXAssayImageChambers = -1;
            int iYAssayImageChambers = -1;
            this.GetChamberDimensions(ref iXAssayImageChambers, ref iYAssayImageChambers);
            if (this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (nCameraRotation == 0)
                {
                    nSampleUnrotatedIndex = sampleImageIndex;
                }
                else if (nCameraRotation == 180)
                {
                    nSampleUnrotatedIndex = iYAssayImageChambers - sampleImageIndex - 1;
                }
                else if (nCameraRotation == 90)
                {
                    nSampleUnrotatedIndex = iXAssayImageChambers - sampleImageIndex - 1;
                }
                else if (nCameraRotation == 270)
                {
                    nSampleUnrotatedIndex = sampleImageIndex;
                }
            }
            else
            {
                if (nCameraRotation == 0)
                {
                    nSampleUnrotatedIndex = sampleImageIndex;
                }
                else if (nCameraRotation == 180)
                {
                    nSampleUnrotatedIndex = iXAssayImageChambers - sampleImageIndex - 1;
                }
                else if (nCameraRotation == 90)
                {
                    nSampleUnrotatedIndex = sampleImageIndex;
                }
                else if (nCameraRotation == 270)
                {
                    nSampleUnrotatedIndex = iYAssayImageChambers - sampleImageIndex - 1;
                }
            }
            return nSampleUnrotatedIndex;
        }

        /// <summary>
        /// Same block choice as GetAssayInletIndex: unrotated reagent position divided by reagent
        /// chambers per block.
        /// </summary>
        private int GetBlockIndexForAsymmetricalChip(int assayImageIndex)
        {
            int nAssayUnrotatedIndex = this.GetAssayUnrotatedIndex(assayImageIndex);
            int nAssayIndicesPerBlock = GetNumberOfAssayChambersPerBlock();
            int nBlockIndex = nAssayUnrotatedIndex / nAssayIndicesPerBlock;
            return nBlockIndex;
        }

        /// <summary>
        /// Throws rather than returning a default, so the asymmetrical lookups above fail when no
        /// camera is set. It uses the same +0.5 rounding as the coordinate methods.
        /// </summary>
        private int GetCameraRotation()
        {
            if (this.CCDCamera == null)
            {
                throw new System.Exception("Camera is null in ChipRun.GetCameraRotation() method.");
            }
            int nCameraRotation = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            return nCameraRotation;
        }

        /// <summary>
        /// Label for DID-style chips: block short ID, then 1-based X and Y positions inside the
        /// block, each two digits. For example, 4 by 8 chambers per block with x=9 and y=3 gives
        /// X02 and Y04.
        /// </summary>
        private string GetDIDChamberID(int x, int y)
        {
            int blockX = 0;
            int blockY = 0;
            int xChambers = 1;
            int yChambers = 1;

            if (this.chipDefinition != null && this.CCDCamera != null)
            {
                // When the camera direction is turned 90 degrees, per-block X and Y sizes are
                // swapped to match the image axes before the modulo.
                if (this.CCDCamera.IsDirectionRotatedBy90Degrees ==true)
                {
                   xChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                   yChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                }
                else
                {
                   xChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                   yChambers = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                }

                blockX = x % xChambers + 1;
                blockY = y % yChambers + 1;
            }
            else
            {
                // Without chip definition or camera, the full 1-based image coordinates are used
                // instead of block-relative ones.
                blockX = x + 1;
                blockY = y + 1;
            }

            return (GetDIDBlockShortID(x, y) + "-X" + blockX.ToString("00") + "-Y" + blockY.ToString("00"));
        }

        /// <summary>
        /// Formats an already 1-based inlet number without adding 1. For example, 7 gives "S07", or
        /// "S007" with 100 or more sample wells; withPrefix false drops the "S".
        /// </summary>
        public string GetSampleInletIndexName(int si_index, bool withPrefix)
        {
            string prefix = "";
            if (withPrefix) prefix = "S";

            string si_name;
            if (this.chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                si_name = prefix + si_index.ToString("000");
            }
            else
            {
                si_name = prefix + si_index.ToString("00");
            }
            return si_name;
        }

        /// <summary>
        /// Formats a sample position as a 1-based row or column label. The prefix is "C" when
        /// sample mapping is MatrixColumn and "R" otherwise. The position first passes through
        /// GetRotatedSampleImageIndex; if that leaves 4 unchanged, the result is "R05" or "C05".
        /// </summary>
        public string GetSampleImageIndexName(int si_index, bool withPrefix)
        {
            string prefix = "";
            if (withPrefix)
            {
                if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    prefix = "C";
                }
                else
                {
                    prefix = "R";
                }
            }
            si_index = this.GetRotatedSampleImageIndex(si_index);
            string si_name;
            if (this.chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                si_name = prefix + (si_index + 1).ToString("000");
            }
            else
            {
                si_name = prefix + (si_index + 1).ToString("00");
            }
            return si_name;
        }


        /// <summary>
        /// Returns the positions along the sample axis whose sample name and relative concentration
        /// both equal the given ones. It returns null when there are no sample wells, and an empty
        /// list when nothing matches. Concentrations are compared with exact double equality.
        /// </summary>
        public List<int> GetIndicesOfSampleWithGivenConcentration(string GivenSampleName, double GivenConc)
        {
            int nSampleContainerCnt = 0;
            if (null != chipDefinition && null != chipDefinition.sampleContainer)
            {
                nSampleContainerCnt = chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (nSampleContainerCnt < 1) return null;

            List<int> innerList = new List<int>();
            double relativeConc;

            // With MatrixColumn sample mapping, samples run along x with y fixed at 0; otherwise
            // along y with x at 0. The loop bound is the sample well count, not the image size.
            if (GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int chamberIdx = 0; chamberIdx < nSampleContainerCnt; chamberIdx++)
                {
                    string sampleName = GetSampleName(chamberIdx, 0);
                    relativeConc = GetSampleRelativeConc(chamberIdx, 0);

                    if (sampleName == GivenSampleName && relativeConc == GivenConc)
                        innerList.Add(chamberIdx);
                }
            }
            else
            {
                for (int chamberIdx = 0; chamberIdx < nSampleContainerCnt; chamberIdx++)
                {
                    string sampleName = GetSampleName(0, chamberIdx);
                    relativeConc = GetSampleRelativeConc(0, chamberIdx);

                    if (sampleName == GivenSampleName && relativeConc == GivenConc)
                        innerList.Add(chamberIdx);
                }
            }

            return innerList;
        }


        /// <summary>
        /// Collects each distinct (name, relative concentration) pair whose sample type is
        /// Standard, in first-seen order. The two lists stay parallel and equal in length, and
        /// their count is returned. With no sample wells, both lists are empty and 0 is returned.
        /// </summary>
        public int GetStandardSampleNamesAndConcentrations(out List<string> arStandardNames, out List<double> arStandardConc)
        {
            arStandardNames = new List<string>();
            arStandardConc = new List<double>();

            //Safe Null Checking
            int nSampleContainerCnt = 0;
            if (null != chipDefinition && null != chipDefinition.sampleContainer)
            {
                nSampleContainerCnt = chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (nSampleContainerCnt < 1) return 0;

            bool bSampleMappingMethodForColumn =
                GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            for (int chamberIdx = 0; chamberIdx < nSampleContainerCnt; chamberIdx++)
            {
                string sampleName, sampleType;
                double chamberSampleConc;
                if (bSampleMappingMethodForColumn)
                {
                    sampleName = GetSampleName(chamberIdx, 0);
                    sampleType = GetSampleTypeName(chamberIdx, 0);
                    chamberSampleConc = GetSampleRelativeConc(chamberIdx, 0);
                }
                else
                {
                    sampleName = GetSampleName(0, chamberIdx);
                    sampleType = GetSampleTypeName(0, chamberIdx);
                    chamberSampleConc = GetSampleRelativeConc(0, chamberIdx);
                }

                // The type is compared as text, so it matches only when GetSampleTypeName returns
                // the enum name. Positions without a sample give "Unknown" and are skipped.
                if (sampleType == eDNASampleType.Standard.ToString())
                {
                    bool isSameSampleTypeExist = false;
                    // Linear search for an existing pair. A name repeated with a different
                    // concentration is added again as a separate standard.
                    for (int stdSetIdx = 0; stdSetIdx < arStandardNames.Count; stdSetIdx++)                       
                    {
                        if (arStandardNames[stdSetIdx] == sampleName &&
                            arStandardConc[stdSetIdx] == chamberSampleConc)
                        {
                            isSameSampleTypeExist = true;
                            break;
                        }
                    }
                    if (!isSameSampleTypeExist)
                    {
                        arStandardNames.Add(sampleName);
                        arStandardConc.Add(chamberSampleConc);
                    }
                }
            }
            return arStandardNames.Count;
        }

        /// <summary>
        /// Distinct sample names along the sample axis, in first-seen order. Returns null when
        /// there are no sample wells. Positions with no sample contribute their generated fallback
        /// name.
        /// </summary>
        public List<string> GetSampleNames()
        {
            //Safe Null Checking
            int sampleContainerCount = 0;
            if (null != chipDefinition && null != chipDefinition.sampleContainer)
            {
                sampleContainerCount = chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (sampleContainerCount < 1)
            {
                return null;
            }

            List<string> innerList = new List<string>();

            if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int chamberIndex = 0; chamberIndex < sampleContainerCount; chamberIndex++)
                {
                    string chamberSampleName = GetSampleName(chamberIndex, 0);
                    if (!innerList.Contains(chamberSampleName))
                    {
                        innerList.Add(chamberSampleName);
                    }
                }
            }
            else
            {
                for (int chamberIndex = 0; chamberIndex < sampleContainerCount; chamberIndex++)
                {
                    string chamberSampleName = GetSampleName(0, chamberIndex);
                    if (!innerList.Contains(chamberSampleName))
                    {
                        innerList.Add(chamberSampleName);
                    }
                }
            }

            return innerList;
        }

        /// <summary>
        /// True as soon as any well's relative concentration differs exactly from that of well
        /// (1,1). GetSample is called with column first, then row, both 1-based. False when the
        /// container is not a DNASampleContainer or all values are equal.
        /// </summary>
        public bool ContainMultipleSampleConcentration()
        {
            DNASampleContainer dsc = sampleContainer as DNASampleContainer;
            if (dsc != null)
            {
                DNASample ds = dsc.GetSample(1, 1) as DNASample;
                double v1 = ds.GetRelativeConcentration();
                for (int j = 0; j < dsc.iNumberOfColumns; j++)
                {
                    for (int i = 0; i < dsc.iNumberOfRows; i++)
                    {
                        ds = dsc.GetSample(j + 1, i + 1) as DNASample;
                        if (v1 != ds.GetRelativeConcentration()) { return true; }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the immuno row component for a chamber. The block's sample mapping at the
        /// chamber's inlet position gives a 1-based sample inlet. FICC containers are indexed
        /// directly by that inlet minus one; others translate it through the chip container well
        /// map. Returns null when the container is missing or undefined, the position does not
        /// resolve, or the lookup fails.
        /// </summary>
        public ImmunoComponentSolutionMix GetImmunoRow(int x, int y)
        {
            ImmunoComponentSolutionMix immunoRow = null;
            int blockIndex;
            int inletIndex;
            int chamberIndex;

            if (this.ImmunoRowsContainer != null
                && this.ImmunoRowsContainer.IsContentDefined()
                && this.GetChamberIndex(x, y, out blockIndex, out inletIndex, out chamberIndex))
            {
                int sampleIndex = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[inletIndex];
                if (this.ImmunoRowsContainer.ContainerType == eContainerType.FICC)
                {
                    immunoRow = this.ImmunoRowsContainer[sampleIndex - 1];
                }
                else
                {
                    int targetWellIndex = -1;
                    bool ok = this.ImmunoRowsContainer.ToChipContainerMapping.WellMapLookup(sampleIndex, ref targetWellIndex);
                    if (ok)
                    {
                        if (this.ImmunoRowsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                        { // Translate from A1,B1,A2,B2,... to Well JMP spot order A1,B1,A2,B2,...
                            Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell w = this.ImmunoRowsContainer.ToChipContainerMapping.GetSourceWell(targetWellIndex);
                            // Rebuilds the index column by column from the source well, as
                            // (column-1)*rows + row. For example, column 3, row 2 in an 8-row
                            // container gives 18, which selects element 17.
                            targetWellIndex = (w.ColumnIndex - 1) * this.ImmunoRowsContainer.iNumberOfRows + w.RowNumericIndex;
                        }
                        immunoRow = this.ImmunoRowsContainer[targetWellIndex - 1];
                    }
                }
            }
            return immunoRow;
        }

        /// <summary>
        /// Uses the immuno row's name when one exists. Otherwise it falls back to "S" plus the
        /// two-digit inlet, or "R" plus the 1-based row when the position does not resolve.
        /// </summary>
        public string GetImmunoRowName(int x, int y)
        {
            ImmunoComponentSolutionMix immunoRow = this.GetImmunoRow(x, y);
            string name;
            if (immunoRow != null)
            {
                name = immunoRow.Name;
            }
            else
            {
                int inletIndex;
                int reagentIndex;
                if (this.ChamberImageIndexToInletIndex(x, y, null, out inletIndex, out reagentIndex))
                {
                    name = "S" + inletIndex.ToString("00");
                }
                else
                {
                    name = "R" + (y + 1).ToString("00");
                }
            }
            return name;
        }

        /// <summary>
        /// Replicate 0 of inlet n gives 2n-1 and replicate 1 gives 2n, so inlet 4 gives "7" or "8".
        /// Other replicate indices keep the two-digit inlet "04". An unresolved position gives an
        /// empty string.
        /// </summary>
        public string GetImmunoRowID(int x, int y)
        {
            int inletIndex;
            int reagentIndex;
            string immunoRowID = string.Empty;
            const int iBase1 = 1;
            const int iBase2 = 2;
 
            if (this.ChamberImageIndexToInletIndex(x, y, null, out inletIndex, out reagentIndex))
            {
                immunoRowID = inletIndex.ToString("00");
                int iSampleReplicateIndex = GetSampleReplicateIndex(inletIndex, x, y);
                switch (iSampleReplicateIndex)
                {
                    case 0:
                        int us = (inletIndex * iBase2) - iBase1; // Replicate 1 sample inlets are 3, 5, 7, 9, 11
                        immunoRowID = us.ToString();
                        break;
                    case 1:
                        immunoRowID = (inletIndex * iBase2).ToString();                    // Replicate 2 sample inlets are 4, 6, 8, 10, 12
                        break;
                    default:
                        break;
                }
            }
            return immunoRowID;
        }

        /// <summary>
        /// Remaps the reagent index within groups of three by its remainder mod 3. Remainder 0
        /// subtracts 2, remainder 1 adds 2, and remainder 2 keeps it. For example, 3, 4 and 5
        /// become 1, 6 and 5. The success flag of the lookup is ignored. A negative index has a
        /// negative remainder in C#, matches no case and gives an empty string.
        /// </summary>
        public string GetImmunoColumnID(int x, int y)
        {
            int inletIndex;
            int reagentIndex;
            string immunoColumnID = string.Empty;
            this.ChamberImageIndexToInletIndex(x, y, null, out inletIndex, out reagentIndex);
            int iColumn = reagentIndex % 3;
            switch (iColumn)
            {
                case 0:
                    int u = reagentIndex - 2;
                    immunoColumnID = u.ToString();
                    break;
                case 1:
                    immunoColumnID = (reagentIndex + 2).ToString();
                    break;
                case 2:
                    immunoColumnID = reagentIndex.ToString();
                    break;
            }
            return immunoColumnID;
        }

        public string GetImmunoRowTypeName(int x, int y)
        {
            ImmunoComponentSolutionMix immunoRow = this.GetImmunoRow(x, y);
            if (immunoRow != null)
            {
                return immunoRow.GetTypeName();
            }
            return "";
        }

        /// <summary>
        /// Uses the column component's name when present. Otherwise the prefix follows the inlet
        /// type: "T" for Secondary, "B" for Primary, and "A" for anything else, followed by the
        /// two-digit reagent index. "C" plus y+1 is used when the position does not resolve.
        /// </summary>
        public string GetImmunoColumnName(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix immunoColumn = this.GetImmunoColumn(x, y, probeTypeName, szInletType);
            string name;
            if (immunoColumn != null)
            {
                name = immunoColumn.Name;
            }
            else
            {
                int inletIndex;
                int reagentIndex;
                if (this.ChamberImageIndexToInletIndex(x, y, szInletType, out inletIndex, out reagentIndex))
                {
                    if (szInletType == "Secondary")
                        name = "T" + reagentIndex.ToString("00");
                    else if (szInletType == "Primary")
                        name = "B" + reagentIndex.ToString("00");
                    else  // for AssayTypeName
                        name = "A" + reagentIndex.ToString("00");
                }
                else
                {
                    name = "C" + (y + 1).ToString("00");
                }
            }
            return name;
        }

        public string GetImmunoColumnTypeName(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix immunoColumn = this.GetImmunoColumn(x, y, probeTypeName, szInletType);
            if (immunoColumn != null)
            {
                return immunoColumn.GetTypeName();
            }
            return ""; // Lite 18-Plex Configuration: Assay Column are empty
        }

        /// <summary>
        /// Reagent columns across the whole chip, using X for MatrixColumn and Y otherwise. This is
        /// the opposite axis choice from NumberOfReagentChambersOnAsymmetricalChip.
        /// </summary>
        int GetNumberOfReagentColumn()
        {
            int iNumReagentColumn = 0;
            if (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                iNumReagentColumn = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
            else
                iNumReagentColumn = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;
            return iNumReagentColumn;
        }

        /// <summary>
        /// Finds the immuno column component for a chamber from the block's reagent mapping at the
        /// chamber index. It then resolves it the same way as GetImmunoRow: FICC by direct index,
        /// other containers through the well map. szInletType is compared without a null check.
        /// </summary>
        public ImmunoComponentSolutionMix GetImmunoColumn(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix immunoColumn = null;
            int blockIndex;
            int inletIndex;
            int chamberIndex;

            if (this.ImmunoColumnsContainer != null
                && this.ImmunoColumnsContainer.IsContentDefined()
                && this.GetChamberIndex(x, y, out blockIndex, out inletIndex, out chamberIndex))
            {
                int reagentIndex = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].ReagentToChamberMapping[chamberIndex];
                // For Primary, chamber indices 0 to 17 ignore the mapping and are remapped in
                // groups of three with descending bases. 0-2 become 43-45, 3-5 become 40-42, and
                // so on, down to 15-17 becoming 28-30. Chamber index 18 or more keeps the mapped
                // value.
                if (szInletType.CompareTo("Primary") == 0)
                {
                    if ((0 <= chamberIndex) && (chamberIndex <= 2)) 
                        reagentIndex = chamberIndex + 43; 
                    else if ((3 <= chamberIndex) && (chamberIndex <= 5)) 
                        reagentIndex = chamberIndex + 37; 
                    else if ((6<= chamberIndex) && (chamberIndex <= 8)) 
                        reagentIndex = chamberIndex + 31; 
                    else if ((9 <= chamberIndex) && (chamberIndex <= 11)) 
                        reagentIndex = chamberIndex + 25; 
                    else if ((12<= chamberIndex) && (chamberIndex <= 14)) 
                        reagentIndex = chamberIndex + 19; 
                    else if ((15<= chamberIndex) && (chamberIndex <= 17)) 
                        reagentIndex = chamberIndex + 13; 
                           
                }
                const int base1 = 1;
                if (this.ImmunoColumnsContainer.ContainerType == eContainerType.FICC)
                {
                    immunoColumn = this.ImmunoColumnsContainer[reagentIndex - base1];
                }
                else
                {
                    int targetWellIndex = -1;
                    bool ok = this.ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(reagentIndex, ref targetWellIndex);
                    if (ok)
                    {
                        if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                        { // Translate from A1,B1,A2,B2,... to Well JMP spot order A1,B1,A2,B2,...
                            Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell w = this.ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(targetWellIndex);
                            targetWellIndex = (w.ColumnIndex - base1) * this.ImmunoColumnsContainer.iNumberOfRows + w.RowNumericIndex;
                        }
                        immunoColumn = this.ImmunoColumnsContainer[targetWellIndex - base1];
                    }
                }
            }
            return immunoColumn;
        }

        /// <summary>
        /// Converts the paired well's 1-based index into 1-based column and row. For
        /// column-by-column indexing with 8 rows, index 11 gives column 2, row 3. For row-by-row
        /// indexing with 12 columns, it gives column 11, row 1. Returns false with both outputs -1
        /// when there is no paired well.
        /// </summary>
        public bool GetImmunoColumnOtherWellLocation(int nCurrentWellIndex, out int nColumnIndex, out int nRowIndex)
        {
            int nOtherWellIndex = this.GetImmunoColumnOtherWellIndex(nCurrentWellIndex);
            nColumnIndex = nRowIndex = -1;
            bool bOtherWellLocationFound = false;
            if (nOtherWellIndex >= 1)
            {
                if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                {
                    nColumnIndex = (nOtherWellIndex - 1) / this.ImmunoColumnsContainer.iNumberOfRows + 1;
                    nRowIndex = (nOtherWellIndex - 1) % this.ImmunoColumnsContainer.iNumberOfRows + 1;
                }
                else
                {
                    nColumnIndex = (nOtherWellIndex - 1) % this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                    nRowIndex = (nOtherWellIndex - 1) / this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                }
                bOtherWellLocationFound = true;
            }
            return bOtherWellLocationFound;
        }

        /// <summary>
        /// Returns the 1-based index of the well paired with the given column well, or -1. FICC
        /// containers pair inlets directly. Other containers go from the well to its target well's
        /// Index, to the paired inlet, back through the well map, and are re-indexed column by
        /// column when needed. -1 covers a null container, an index below 1, no mapping, or a
        /// failed lookup.
        /// </summary>
        public int GetImmunoColumnOtherWellIndex(int nCurrentWellIndex)
        {
            if (this.ImmunoColumnsContainer == null || nCurrentWellIndex < 1)
            {
                return -1;
            }

            if (this.ImmunoColumnsContainer.ContainerType == eContainerType.FICC)
            {
                return GetImmumoColumnOtherInletIndex(nCurrentWellIndex);
            }

            if (this.ImmunoColumnsContainer.ToChipContainerMapping != null)
            {
                int currentColumnIndex = -1;
                Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell w = this.ImmunoColumnsContainer.ToChipContainerMapping.GetTargetWell(nCurrentWellIndex);
                currentColumnIndex = w.Index;
                int nOtherWellIndex = GetImmumoColumnOtherInletIndex(currentColumnIndex);
                int targetWellIndex = -1;
                bool ok = this.ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(nOtherWellIndex, ref targetWellIndex);
                if (ok)
                {
                    if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                    { // Translate from A1,B1,A2,B2,... to Well JMP spot order A1,B1,A2,B2,...
                        w = this.ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(targetWellIndex);
                        targetWellIndex = (w.ColumnIndex - 1) * this.ImmunoColumnsContainer.iNumberOfRows + w.RowNumericIndex;
                    }
                    return targetWellIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Pairs inlets by rank. It counts the current inlet's rank among inlets of its own actual
        /// type, up to where the first block's mapping equals the current number. It then returns
        /// the mapping value of the inlet with the same rank among inlets of any other type. For
        /// types A,B,A,B and current at position 2, rank 1 pairs with position 3.
        /// </summary>
        private int GetImmumoColumnOtherInletIndex(int nCurrentInletIndex)
        {
            string actualInletType = chipDefinition.reagentContainer.ActualInletTypes[nCurrentInletIndex - 1];
            int targetActualInletIndex = -1;
            int i;
            for (i = 0; i < chipDefinition.reagentContainer.ActualInletTypes.Length; i++) // i = 0 based
            {
                if (chipDefinition.reagentContainer.ActualInletTypes[i] == actualInletType) // skip over Buffer and Blank inlets
                {
                    ++targetActualInletIndex;
                    if (chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i] == nCurrentInletIndex)
                        break; // found the index of Assay actual inlet has the current index
                }
            }
            // If the first loop ran to the end without finding the current number, the rank is the
            // last one of that type. -1 is returned when no other-type inlet has that rank.
            int currentActualInletIndex = -1;
            for (int j = 0; j < chipDefinition.reagentContainer.ActualInletTypes.Length; j++) // j = 0 base
            {
                if (chipDefinition.reagentContainer.ActualInletTypes[j] != actualInletType)
                {
                    ++currentActualInletIndex;
                    if (currentActualInletIndex == targetActualInletIndex)
                    {
                        return (chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[j]);
                    }
                }
            }
            return (-1);
        }

        /// <summary>
        /// Uses the sample's own name when one exists. Otherwise it builds "S" plus the inlet
        /// number, or "R" plus the 1-based row when the position does not resolve. Three digits are
        /// used with 100 or more sample wells, e.g. row 0 gives "R001".
        /// </summary>
        public string GetSampleName(int x, int y)
        {
            Sample sample = this.GetSample(x, y);
            string name;
            if (sample != null)
            {
                name = sample.Name;
            }
            else
            {
                int inletIndex;
                int imageIndex;
                if (this.ChamberImageIndexToInletIndex(x, y, null, out inletIndex, out imageIndex))
                {
                    const int min_num_wells_for_3_char_format = 100;
                    if (this.chipDefinition.sampleContainer.iNumberOfWells >= min_num_wells_for_3_char_format)
                    {
                        name = "S" + inletIndex.ToString("000");
                    }
                    else
                    {
                        name = "S" + inletIndex.ToString("00");
                    }
                }
                else
                {
                    const int min_num_wells_for_3_char_format = 100;
                    if (this.chipDefinition.sampleContainer.iNumberOfWells >= min_num_wells_for_3_char_format)
                    {
                        name = "R" + (y + 1).ToString("000");
                    }
                    else
                    {
                        name = "R" + (y + 1).ToString("00");
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// "Unknown" marks positions without a sample; GetStandardSampleNamesAndConcentrations
        /// relies on this not equaling the Standard name.
        /// </summary>
        public string GetSampleTypeName(int x, int y)
        {
            Sample sample = this.GetSample(x, y);
            if (sample != null)
            {
                return sample.GetTypeName();
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// A missing sample counts as relative concentration 1, so empty positions match a search
        /// for concentration 1.
        /// </summary>
        public double GetSampleRelativeConc(int x, int y)
        {
            Sample sample = this.GetSample(x, y);
            if (sample != null)
            {
                return sample.GetRelativeConcentration();
            }
            return 1;
        }

        /// <summary>
        /// Both a missing sample and a sample with a null reference give an empty string, so
        /// callers cannot tell them apart.
        /// </summary>
        public string GetSampleReferenceName(int x, int y)
        {
            Sample sample = this.GetSample(x, y);
            if (sample != null)
            {
                if (sample.CompareRefToID != null)
                {
                    return sample.CompareRefToID;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// True when any used well holds a sample with a non-empty reference ID. The scan stops at
        /// the first hit, and row and column are passed 1-based.
        /// </summary>
        public bool SampleContainReference()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            // IsWellUsed and GetSample take the column first.
            for (int rowIndex = 0; rowIndex < this.sampleContainer.iNumberOfRows; rowIndex++)
            {
                for (int colIndex = 0; colIndex < this.sampleContainer.iNumberOfColumns; colIndex++)
                {
                    if (this.sampleContainer.IsWellUsed(colIndex + 1, rowIndex + 1))
                    {
                        Sample sample = this.sampleContainer.GetSample(colIndex + 1, rowIndex + 1);
                        if ((sample != null) && (sample.CompareRefToID != null) && (sample.CompareRefToID.Length >= 1))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any used well holds a DNASample of type Control. Samples that are not
        /// DNASample become null and are skipped.
        /// </summary>
        public bool SampleContainControl()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int rowIndex = 0; rowIndex < this.sampleContainer.iNumberOfRows; rowIndex++)
            {
                for (int colIndex = 0; colIndex < this.sampleContainer.iNumberOfColumns; colIndex++)
                {
                    if (this.sampleContainer.IsWellUsed(colIndex + 1, rowIndex + 1))
                    {
                        DNASample sample = this.sampleContainer.GetSample(colIndex + 1, rowIndex + 1) as DNASample;
                        if (sample != null && sample.SampleType == eDNASampleType.Control)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Despite the loop names, the outer loop runs over rows and the inner one over columns.
        /// The arguments are still passed column first, as in the two methods above.
        /// </summary>
        public bool SampleContainStandards()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int Colindex = 0; Colindex < this.sampleContainer.iNumberOfRows; Colindex++)
            {
                for (int Rowindex = 0; Rowindex < this.sampleContainer.iNumberOfColumns; Rowindex++)
                {
                    if (this.sampleContainer.IsWellUsed(Rowindex + 1, Colindex + 1))
                    {
                        DNASample sample = this.sampleContainer.GetSample(Rowindex + 1, Colindex + 1) as DNASample;
                        if (sample != null && sample.SampleType == eDNASampleType.Standard)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        #endregion

    }
}
