/*
 * Builds the block, chamber and panel objects for a chip run from its chip definition, once, in
 * the constructor. Blocks are visited in image grid order. Each block gets a bounding rectangle in
 * image chamber coordinates and one ChipChamber per cell. Blocks are grouped into a ChipPanel by
 * their first inlet, so all blocks that share an inlet form one panel. Panels are numbered in
 * order of first appearance and are initialized only after every block has been assigned. If the
 * run or its chip definition is null, all three collections stay null.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Schema;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    public class DADataModel
    {
        int m_iNumXWells;
        int m_iNumYWells;
        ChipRun cr;
        List<ChipPanel> chipPanels;
        List<ChipBlock> chipBlocks;
        /// <summary>
        /// Maps an inlet to its ChipPanel and is used to merge blocks that share an inlet.
        /// </summary>
        Hashtable chipPanelLookup;

        /// <summary>
        /// numWellsX is the row stride used to compute chamber keys.
        /// </summary>
        public DADataModel(ChipRun cr, int numWellsX, int numWellsY)
        {
            this.cr = cr;
            m_iNumXWells = numWellsX;
            m_iNumYWells = numWellsY;
            InitializePanelObjects();
        }

        public List<ChipPanel>  ChipPanels { get { return chipPanels; } }
        public List<ChipBlock>  ChipBlocks { get { return chipBlocks; } }
        public Hashtable        ChipPanelLookup { get { return chipPanelLookup; } }

        void InitializePanelObjects()
        {
            if (cr == null)
                return;
            if (cr.chipDefinition == null)
                return;

            ChipRun icr = cr;

            chipPanels = new List<ChipPanel>();
            chipBlocks = new List<ChipBlock>();
            chipPanelLookup = new Hashtable();
            int numBlocksX = 0;
            int numBlocksY = 0;
            int index = 0;

            // Fills the number of blocks across and down the image.
            icr.GetBlockSize(ref numBlocksX, ref numBlocksY);
            for (int block_row = 0; block_row < numBlocksY; block_row++)
            {
                for (int block_col = 0; block_col < numBlocksX; block_col++)
                {
                    // Converts the grid position to the block's index in the chip definition's
                    // block array, which is the index BlockInfoArray is read with below.
                    int blockIndex = icr.GetBlockIndexFromImageBlockCoordinate(block_col, block_row);
                    // Block is represented as Index into the original array
                    // but we specifically need index of the block
                    int blockNumericID = icr.GetDIDBlockNumericIDFromBlockIndex(blockIndex); // 0 value based

                    int chamber_firstX = -1;
                    int chamber_firstY = -1;
                    // We need to translate X and Y location in image chambers to
                    // Y and X location within the panel.
                    icr.GetFirstImageCoordinateFromBlockIndex(blockIndex, ref chamber_firstX, ref chamber_firstY);

                    int chamber_rectLeft = 0,
                        chamber_rectTop = 0,
                        chamber_rectRight = 0,
                        chamber_rectBottom = 0;
                    icr.GetImageCoordinateBoundingBoxFromBlockIndex(blockIndex,
                                                           ref chamber_rectLeft, ref chamber_rectTop,
                                                           ref chamber_rectRight, ref chamber_rectBottom);

                    ChipBlock cb = new ChipBlock();
                    cb.NumericID = blockNumericID;
                    cb.Location = new Point(block_col, block_row);
                    cb.Index = blockIndex;
                    // The bounding box is inclusive, so left 10 and right 19 give a width of 10.
                    cb.Rect = new Rectangle(chamber_rectLeft, chamber_rectTop, chamber_rectRight - chamber_rectLeft + 1, chamber_rectBottom - chamber_rectTop + 1);
                    // Get the first inlet in block
                    // It is used for panel constitution.
                    // Each panel has different inlet, collection of panels
                    // makes up a block
                    cb.Inlet = icr.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[0];
                    Size inletGridSize = new Size();

                    if (icr.CCDCamera.IsDirectionRotatedBy90Degrees == true)
                    {
                        inletGridSize.Width = icr.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                        inletGridSize.Height = icr.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                    }
                    else
                    {
                        inletGridSize.Width = icr.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                        inletGridSize.Height = icr.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                    }

                    // The blocks are processed left to right, top to bottom.
                    // We need to move through them in X/Y order so that the
                    // chambers get placed with reference to the block layout.
                    //
                    // testChamber is the entry that corresponds to a chamber
                    // testing for.
                    for (int Y_chipCoord = chamber_rectTop; Y_chipCoord <= chamber_rectBottom; Y_chipCoord++)
                    {
                        // Chamber keys are row-major over the whole image: with 48 wells across,
                        // X=5 and Y=2 give 2*48+5 = 101. BlockLoc is the same point measured from
                        // the block's top-left corner.
                        for (int X_chipCoord = chamber_rectLeft; X_chipCoord <= chamber_rectRight; X_chipCoord++)
                        {
                            int key = Y_chipCoord * m_iNumXWells + X_chipCoord;
                            ChipChamber testChamber = new ChipChamber();
                            testChamber.Key = key;
                            testChamber.Block = cb;
                            testChamber.BlockLoc = new Point(X_chipCoord - chamber_rectLeft, Y_chipCoord - chamber_rectTop);
                            testChamber.ChipLocation = new Point(X_chipCoord, Y_chipCoord);
                            cb.Chambers.Add(testChamber);
                        }
                    }

                    // Find the ChipPanel object for the inlet chip is assigned to.
                    ChipPanel chipPanel = null;

                    // The first block seen with an inlet creates its panel; later blocks with the
                    // same inlet reuse it.
                    if (chipPanelLookup.ContainsKey(cb.Inlet) == true)
                        chipPanel = chipPanelLookup[cb.Inlet] as ChipPanel;
                    if (chipPanel == null)
                    {
                        // Panel not found, so create the panel.
                        chipPanel = new ChipPanel();
                        chipPanel.Inlet = cb.Inlet;
                        // The index is given only when a panel is created, so panel indexes follow
                        // the order of first appearance.
                        chipPanel.Index = index++;
                        chipPanels.Add(chipPanel);    // add panel to list
                    }

                    // Add the entry to a panel
                    chipPanel.Blocks.Add(cb);

                    // Add the panel to the lookup table
                    chipPanelLookup[cb.Inlet] = chipPanel;

                    cb.Panel = chipPanel;

                    // Runs after the block's chambers, inlet and panel have all been assigned.
                    cb.InitChamberGrid();
                    // Add the entry, indexed by block
                    chipBlocks.Add(cb);
                }
            }

            // Deferred until the loops finish, so each panel is initialized with its full set of
            // blocks.
            foreach (ChipPanel cp in chipPanels)
            {
                cp.InitPanel();
            }
        }
    }
}
