using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class iterates assays of a ChipRun.
    /// </summary>
    public class ChipAssaysIterator : System.Collections.IEnumerable
    {
        /// <summary>
        /// The ChipRun instance to use for iterating assays
        /// </summary>
        private ChipRun chipRun;

        /// <summary>
        /// The number of assays for this chip.
        /// </summary>
        public int NumberOfAssays { get; set; }
        /// <summary>
        /// The number of samples per assay  for this chip.
        /// </summary>
        public int NumberOfSamplesPerAssay { get; set; }
        /// <summary>
        /// The assays for this chip.
        /// </summary>
        private List<AssayChambersIterator> assayChambersIterators;
        /// <summary>
        /// The list of assays in inlet order for this chip.
        /// </summary>
        private List<AssayChambersIterator> assayChambersIteratorsByInletOrder;

        /// <summary>
        /// The ordering to use when iterating the chip.  By default the 
        /// chip iterator uses ChipIteratorOrdering.ChamberOrder.
        /// It can be set to ChipIteratorOrdering.InletOrder to return 
        /// the assays by inlet order.
        /// </summary>
        public ChipIteratorOrdering Ordering { get; set; }

        /// <summary>
        /// Number of chamber per assay
        /// </summary>
        private Point chamberDimensions = Point.Empty;


        /// <summary>
        /// Sole constructor.
        /// </summary>
        /// <param name="chipRun">The ChipRun to use for iterating the chip.</param>
        public ChipAssaysIterator(ChipRun chipRun)
        {
            this.chipRun = chipRun;
            // With a null chipRun, Initialize returns at once and both assay lists stay null.
            // Indexing or enumerating then throws NullReferenceException.
            Initialize();           
        }
        /// <summary>
        /// Indexer for the assays in the ChipAssayIterator.
        /// </summary>
        public AssayChambersIterator this[int i]
        {
            get 
            {
                List<AssayChambersIterator> iterators = null;
                // Ordering is read on every access, so changing it between calls switches which
                // list later indices refer to.
                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    iterators = assayChambersIterators;
                }
                else
                {
                    iterators = assayChambersIteratorsByInletOrder;
                }

                // Bounds follow List rules but throw a plain Exception, so callers catch Exception
                // rather than ArgumentOutOfRangeException.
                if (i < 0 || i > iterators.Count - 1)
                {
                    throw new Exception("Index out of bound in ChipAssaysIterator indexer.");
                }

                return iterators[i]; 
            }
        }
        /// <summary>
        /// GetEnumerator required for IEnumerable interface.
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // As an iterator, the list is chosen at the first MoveNext. Changing Ordering during a
            // loop does not affect that loop.
            List<AssayChambersIterator> iterators = GetIterators();
            foreach (AssayChambersIterator assayChambersIterator in iterators)
            {
                yield return assayChambersIterator;
            }
        }
        /// <summary>
        /// Return a list of AssayChambersIterator instances based on the ordering setting.
        /// </summary>
        /// <returns>The appropriate list of AssayChambersIterator instances.</returns>
        private List<AssayChambersIterator> GetIterators()
        {
            List<AssayChambersIterator> iterators = null;
            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                iterators = assayChambersIterators;
            }
            else
            {
                iterators = assayChambersIteratorsByInletOrder;
            }

            return iterators;
        }
        /// <summary>
        /// Reset the ordering to the default Chamber Order
        /// </summary>
        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }
        /// <summary>
        /// Initialize instance variables for the chip.
        /// </summary>
        private void Initialize()
        {
            if (chipRun == null)
            {
                return;
            }

            // SetDimensions must run first, because chamberDimensions feeds the unrotate and
            // row-wrap arithmetic used while building the hierarchy.
            SetDimensions();
            SetupChamberLocationsHierarchy();
        }
        /// <summary>
        /// Set the width and height of the chip in assays and samples.
        /// </summary>
        private void SetDimensions()
        {
            // The assay count is the reagent well count and the samples per assay is the sample
            // well count.
            NumberOfAssays = chipRun.chipDefinition.reagentContainer.iNumberOfWells;
            NumberOfSamplesPerAssay = chipRun.chipDefinition.sampleContainer.iNumberOfWells;

            SetChamberDimensions();
        }

        private void SetChamberDimensions()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            // Uses unrotated dimension
            int chamberNumColumn = chamberInfo.NumOfChambersPerBlock.X * chamberInfo.NumOfBlocks.X;
            int chamberNumRow = chamberInfo.NumOfChambersPerBlock.Y * chamberInfo.NumOfBlocks.Y;

            // compute the rotated dimension
            bool cameraRotated90 = IsCameraRotated90or270Degrees();
            // At 90 or 270 degrees the image axes swap. For example, 16 columns by 24 rows
            // unrotated is stored as Point(24, 16). At 180 degrees the shape is unchanged.
            if (cameraRotated90)
            {
                chamberDimensions = new Point(chamberNumRow, chamberNumColumn);
            }
            else
            {
                chamberDimensions = new Point(chamberNumColumn, chamberNumRow);
            }
        }
        /// <summary>
        /// Determine if the camera rotation is 90 or 270 degrees.
        /// </summary>
        /// <returns>True if the rotation is 90 or 270 degrees.</returns>
        public bool IsCameraRotated90or270Degrees()
        {
            // The transpose will be the same on Fir180 width and height wise. Don't Transpose on 180. Only for 90/270
            int camerAngle = GetCameraRotation();

            // Only an exact 90 or 270 after rounding counts. Any other angle keeps the unrotated
            // shape.
            return (camerAngle == 90 || camerAngle == 270);
        }
        /// <summary>
        /// Get the chip rotation in degrees.
        /// </summary>
        /// <returns>The camera rotation in degrees.</returns>
        private int GetCameraRotation()
        {
            // Every index transform calls this, so a run without a camera fails during
            // construction.
            if (chipRun.CCDCamera == null)
            {
                throw new Exception("Camera is null in ChipAssaysIterator.GetCameraRotation() method.");
            }
            // Adding 0.5 and truncating rounds non-negative angles to the nearest degree, so 89.6
            // becomes 90 and 269.4 becomes 269. The transforms act only on 0, 90, 180 and 270.
            int angle = (int)(chipRun.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            return angle;
        }
        /// <summary>
        /// Setup the hierarchy of assays, samples and chamber locations.
        /// </summary>
        private void SetupChamberLocationsHierarchy()
        {
            assayChambersIterators = new List<AssayChambersIterator>();
            // Assays are built in image order, and each gets its AssayInletIndex here. The
            // inlet-ordered list built afterwards searches on that value, so it must come after
            // this loop.
            for (int assayImageIndex = 0; assayImageIndex < NumberOfAssays; ++assayImageIndex)
            {
                AssayChambersIterator aAssayChambersIterator = new AssayChambersIterator();
                SetAssayInletIndex(aAssayChambersIterator, assayImageIndex);
                SetSampleChamberLocationsPerAssay(aAssayChambersIterator, assayImageIndex);
                this.assayChambersIterators.Add(aAssayChambersIterator);
            }

            SetupAssayChambersIteratorByInletOrder();
        }
        /// <summary>
        /// Set the assay inlet index for the specified AssayChambersIterator.
        /// </summary>
        /// <param name="assayChambersIterator">The AssayChambersIterator to update.</param>
        /// <param name="assayImageIndex">The assay index.</param>
        private void SetAssayInletIndex(AssayChambersIterator assayChambersIterator, int assayImageIndex)
        {
            int aAssayInletIndex = GetAssayInletIndex(assayImageIndex);
            assayChambersIterator.AssayInletIndex = aAssayInletIndex;
        }
        /// <summary>
        /// Get the assay inlet index for the specified chamberLocaiton.
        /// It can be used to update samples chamber locations.
        /// </summary>
        /// <param name="assayImageIndex">The assay index on the camera image.</param>
        /// <returns>The assay inlet index.</returns>
        private int GetAssayInletIndex(int assayImageIndex)
        {
            int assayReverseIndex = GetAssayUnrotatedIndex(assayImageIndex);

            int aAssayInletIndex = 1;
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            if (chamberInfo.NumOfBlocks.X > 1)
            {
                // Assays split into blocks every NumOfChambersPerBlock.X. With 8 per block,
                // unrotated assay 11 is in block 1 at offset 3, giving
                // BlockInfoArray[1].ReagentToChamberMapping[3] - 1.
                int blockIndex = assayReverseIndex / chamberInfo.NumOfChambersPerBlock.X;
                ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = chipRun.chipDefinition.CamberInformation.BlockInfoArray;
                int[] reagentToChamberMapping = blockInfoArray[blockIndex].ReagentToChamberMapping;
                if (assayReverseIndex > chamberInfo.NumOfChambersPerBlock.X - 1)
                {
                    assayReverseIndex %= chamberInfo.NumOfChambersPerBlock.X;
                }
                aAssayInletIndex = reagentToChamberMapping[assayReverseIndex] - 1;  // ChipDefinition ReagentToChamberMapping start at 1.
            }
            else
            {
                // With a single block the unrotated index indexes block 0's mapping directly, so
                // it must be below the mapping's length.
                int[] reagentToChamberMapping = chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;
                aAssayInletIndex = reagentToChamberMapping[assayReverseIndex] - 1;  // ChipDefinition ReagentToChamberMapping start at 1.
            }

            return aAssayInletIndex;
        }
        /// <summary>
        /// Return the unrotated assay index.  To return the correct sample chamber locations the chip image needs
        /// to be unrotated.  To unrotate the image, the assay index and the 
        /// sample index need to be transformed to the unrotated indices.
        /// </summary>
        /// <param name="assayImageIndex">The assay index as it would appear in a rotated image.</param>
        /// <returns>The assay index when the chip image is unrotated.</returns>
        private int GetAssayUnrotatedIndex(int assayImageIndex)
        {
            // The result stays -1 for any angle other than 0, 90, 180 or 270. That -1 then indexes
            // a mapping array and throws IndexOutOfRangeException.
            int assayReverseIndex = -1;
            int camerAngle = GetCameraRotation();
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            // Block 0's mapping method alone chooses the branch for every block.
            if (chamberInfo.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (camerAngle == 0)
                {
                    assayReverseIndex = assayImageIndex;
                }
                else if (camerAngle == 180)
                {
                    // The index is mirrored across the image width. With chamberDimensions.X = 16,
                    // image assay 0 becomes 15 and 15 becomes 0.
                    assayReverseIndex = chamberDimensions.X - assayImageIndex - 1;
                }
                else if (camerAngle == 90)
                {
                    assayReverseIndex = assayImageIndex;
                }
                else if (camerAngle == 270)
                    assayReverseIndex = chamberDimensions.Y - assayImageIndex - 1;
            }
            else
            {
                if (camerAngle == 0)
                {
                    assayReverseIndex = assayImageIndex;
                }
                else if (camerAngle == 180)
                {
                    assayReverseIndex = chamberDimensions.Y - assayImageIndex - 1;
                }
                else if (camerAngle == 90)
                {
                    assayReverseIndex = chamberDimensions.X - assayImageIndex - 1;
                }
                else if (camerAngle == 270)
                    assayReverseIndex = assayImageIndex;
            }

            return assayReverseIndex;
        }
        /// <summary>
        /// Set the sample chamber locations for the specified AssayChambersIterator.
        /// </summary>
        /// <param name="assayChambersIterator">The AssayChambersIterator to update.</param>
        /// <param name="assayImageIndex">The assay index.</param>
        private void SetSampleChamberLocationsPerAssay(AssayChambersIterator assayChambersIterator, int assayImageIndex)
        {
            // sampleInletOrders[i] holds the inlet index of the sample at image position i. The
            // second loop inverts that mapping.
            List<int> sampleInletOrders = new List<int>();

            assayChambersIterator.ChamberLocations = new List<Point>();

            for (int sampleImageIndex = 0; sampleImageIndex < NumberOfSamplesPerAssay; ++sampleImageIndex)
            {
                // generate point for chip image index
                Point sampleChamberLocation = GenerateChamberLocation(assayImageIndex, sampleImageIndex);
                assayChambersIterator.ChamberLocations.Add(sampleChamberLocation);

                // get sample inlet order for chip image index
                int sampleInletIndex = GetSampleInletIndex(assayImageIndex, sampleImageIndex);
                sampleInletOrders.Add(sampleInletIndex);
            }

            // reorder chip image point based on sample inlet order
            assayChambersIterator.ChamberLocationsByInletOrder = new List<Point>();
            for (int sampleInletIndex = 0; sampleInletIndex < NumberOfSamplesPerAssay; ++sampleInletIndex)
            {
                Point sampleChamberLocation = GetChamberLocationsBySampleInletIndex(assayChambersIterator, sampleInletOrders, sampleInletIndex);
                assayChambersIterator.ChamberLocationsByInletOrder.Add(sampleChamberLocation);
            }
        }

        private Point GenerateChamberLocation(int assayImageIndex, int sampleImageIndex)
        {
            int col = -1;
            int row = -1;
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            // Converted runs skip the wrap below, and the location is the plain (assay, sample)
            // pair.
            bool isConvertedMoreSampleChipRun = chipRun.IsConvertedMoreSampleChipRun();

            // In column mode an assay is an image column and its samples run down the rows. Row
            // mode swaps the two.
            if (IsAssayAsColumn())
            {
                col = assayImageIndex;
                row = sampleImageIndex;

                // after convert to more sample chip run, sample number for each assay is 96. 
                if (!isConvertedMoreSampleChipRun)
                {
                    // 11/24/2010
                    if (NumberOfSamplesPerAssay > chamberDimensions.Y && sampleImageIndex > chamberDimensions.Y - 1)
                    {
                        // A sample past the last row wraps to the top, and the column moves right
                        // by one block width. With chamberDimensions.Y = 48 and a block 8 wide,
                        // sample 50 of assay 3 lands at column 11, row 2. The shift is applied
                        // once, so this covers at most twice the image height.
                        row = sampleImageIndex % chamberDimensions.Y;
                        col += IsCameraRotated90or270Degrees() ? chamberInfo.NumOfChambersPerBlock.Y : chamberInfo.NumOfChambersPerBlock.X;
                    }
                }
            }
            else
            {
                col = sampleImageIndex;
                row = assayImageIndex;

                // after convert to more sample chip run, sample number for each assay is 96. 
                if (!isConvertedMoreSampleChipRun)
                {
                    // 11/24/2010
                    if (NumberOfSamplesPerAssay > chamberDimensions.X && sampleImageIndex > chamberDimensions.X - 1)
                    {
                        // Row-mode counterpart of the wrap. A sample past the last column wraps to
                        // column 0, and the row moves down by one block height.
                        col = sampleImageIndex % chamberDimensions.X;
                        row += IsCameraRotated90or270Degrees() ? chamberInfo.NumOfChambersPerBlock.X : chamberInfo.NumOfChambersPerBlock.Y;
                    }
                }

            }

            Point sampleChamberLocationInCameraImage = new Point(col, row);
            return sampleChamberLocationInCameraImage;
        }
        /// <summary>
        /// Get the sample inlet index for the specified chamberLocaiton.
        /// </summary>
        /// <param name="assayImageIndex">The assay index on the camera image.</param>
        /// <param name="sampleImageIndex">The sample index on the camera image.</param>
        /// <returns>The sample inlet index.</returns>
        private int GetSampleInletIndex(int assayImageIndex, int sampleImageIndex)
        {
            int sampleReverseIndex = GetSampleUnrotatedIndex(sampleImageIndex);

            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            int aSampleInletIndex = -1;
            // Samples split into blocks every NumOfChambersPerBlock.Y. With 48 per block,
            // unrotated sample 50 is block 1, offset 2, and its inlet is that block's
            // SampeToChamberMapping[2] - 1.
            if (chamberInfo.NumOfBlocks.X > 1)
            {
                // For multiple-blocks chip, for example Velnoria 100 or Velnoria HD, the blockIndex is the column index of the blocks.
                int blockIndex = sampleReverseIndex / chamberInfo.NumOfChambersPerBlock.Y;
                // In row mode the block order is mirrored. With 2 blocks, block 0 reads
                // BlockInfoArray[1].
                if (!IsAssayAsColumn())
                {
                    blockIndex = chamberInfo.NumOfBlocks.X - blockIndex - 1;
                }

                int[] sampleToChamberMapping = chipRun.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping;

                // For 184 * 192  /320 * 384 / 320 * 192 chips which have multiple blocks, computing logic is different from computing sample index in 96.96 chip.
                sampleReverseIndex %= chamberInfo.NumOfChambersPerBlock.Y;
                aSampleInletIndex = sampleToChamberMapping[sampleReverseIndex] - 1;  // ChipDefinition ReagentToChamberMapping start at 1.
            }
            else
            {
                int[] sampleToChamberMapping = chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;
                aSampleInletIndex = sampleToChamberMapping[sampleReverseIndex] - 1;  // ChipDefinition ReagentToChamberMapping start at 1.
            }

            return aSampleInletIndex;
        }
        /// <summary>
        /// Return the unrotated sample index.  To return the correct sample chamber locations the chip image needs
        /// to be unrotated.  To unrotate the image, the assay index and the 
        /// sample index need to be transformed to the unrotated indices.
        /// </summary>
        /// <param name="sampleImageIndex">The sample index as it would appear in a rotated image.</param>
        /// <returns>The sample index when the chip image is unrotated.</returns>
        private int GetSampleUnrotatedIndex(int sampleImageIndex)
        {
            int sampleReverseIndex = -1;
            int camerAngle = GetCameraRotation();

            // As with assays, block 0's mapping method decides the branch. The cases differ from
            // the assay ones: at 90 degrees in column mode the sample index is mirrored while the
            // assay index is kept.
            if (chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (camerAngle == 0)
                {
                    sampleReverseIndex = sampleImageIndex;
                }
                else if (camerAngle == 180)
                {
                    sampleReverseIndex = chamberDimensions.Y - sampleImageIndex - 1;
                }
                else if (camerAngle == 90)
                {
                    sampleReverseIndex = chamberDimensions.X - sampleImageIndex - 1;
                }
                else if (camerAngle == 270)
                    sampleReverseIndex = sampleImageIndex;
            }
            else
            {
                if (camerAngle == 0)
                {
                    sampleReverseIndex = sampleImageIndex;
                }
                else if (camerAngle == 180)
                {
                    sampleReverseIndex = chamberDimensions.X - sampleImageIndex - 1;
                }
                else if (camerAngle == 90)
                {
                    sampleReverseIndex = sampleImageIndex;
                }
                else if (camerAngle == 270)
                    sampleReverseIndex = chamberDimensions.Y - sampleImageIndex - 1;
            }

            return sampleReverseIndex;
        }
        private int GetBlockIndexForAsymmetricalChip(int assayImageIndex)
        {
            int assayReverseIndex = GetAssayUnrotatedIndex(assayImageIndex);
            int numberOfAssayChambersPerBlock = GetNumberOfAssayChambersPerBlock();
            int blockIndex = assayReverseIndex / numberOfAssayChambersPerBlock;
            return blockIndex;
        }
        private int GetNumberOfAssayChambersPerBlock()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            int numberOfAssayChambersPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
            if (!IsAssayAsColumn())
            {
                numberOfAssayChambersPerBlock = chamberInfo.NumOfChambersPerBlock.X;
            }
            return numberOfAssayChambersPerBlock;
        }
        private Point GetChamberLocationsBySampleInletIndex(AssayChambersIterator assayChambersIterator, List<int> sampleInletOrders, int sampleInletIndex)
        {
            // The first match wins. If no entry equals sampleInletIndex, orderIndex ends at Count
            // and the lookup throws ArgumentOutOfRangeException. The sample inlet indices must
            // therefore cover 0 to NumberOfSamplesPerAssay - 1 exactly once.
            int orderIndex = 0;
            foreach (int sampleInletOrder in sampleInletOrders)
            {
                if (sampleInletIndex == sampleInletOrder)
                    break;
                orderIndex++;
            }

            return assayChambersIterator.ChamberLocations[orderIndex];
        }
        /// <summary>
        /// Return if the assay index is in a column or a row format.
        /// </summary>
        /// <returns>True if the assay is a column.</returns>
        private bool IsAssayAsColumn()
        {
            // A missing run is treated as column mode.
            if (chipRun == null)
            {
                return true;
            }

            // This reads the run's mapping method, while the unrotate methods read block 0's. Both
            // must report the same method for locations and inlet indices to line up.
            if (chipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Setup the hierarchy of assays, samples and chamber locations for inlet order.
        /// </summary>
        private void SetupAssayChambersIteratorByInletOrder()
        {
            // Position k of the inlet-ordered list holds the assay whose AssayInletIndex is k.
            // Every index from 0 to NumberOfAssays - 1 must be present or construction throws.
            // With a duplicate, the first assay in image order is used and the other never
            // appears.
            assayChambersIteratorsByInletOrder = new List<AssayChambersIterator>();
            for (int assayImageIndex = 0; assayImageIndex < this.NumberOfAssays; ++assayImageIndex)
            {
                AssayChambersIterator aAssayChambersIterator = null;

                // find the matched assay chambers iterator with the assayIndex;
                foreach (AssayChambersIterator assayChambersIterator in assayChambersIterators)
                {
                    if (assayChambersIterator.AssayInletIndex == assayImageIndex)
                    {
                        aAssayChambersIterator = assayChambersIterator;
                        break;
                    }
                }

                if (aAssayChambersIterator == null)
                {
                    throw new Exception("Can't find matched assay inlet index in ChipAssaysIterator.SetupChamberLocationsHierarchy() method.");
                }

                this.assayChambersIteratorsByInletOrder.Add(aAssayChambersIterator);
            }
        }
    }
}
