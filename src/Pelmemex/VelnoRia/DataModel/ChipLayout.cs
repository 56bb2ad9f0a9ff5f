/*
 * Builds a chip's chamber map from three levels: chambers, blocks that group them, and panels that
 * group blocks. Each ChipBlock places its chambers into a Rect.Width by Rect.Height grid by their
 * BlockLoc in InitChamberGrid. ChipPanel.InitPanel later joins those block grids, in Index order,
 * into one panel grid and a row-major Chambers list. So every block of a panel needs its Rect, its
 * chambers and an InitChamberGrid call before InitPanel runs. Nested comparers and the IComparable
 * implementations supply the sort orders used along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Orders panels by Inlet as its natural order; the Key, such as Panel03, is also built from
    /// Inlet.
    /// </summary>
    public class ChipPanel : System.IComparable
    {
        /// <summary>
        /// Each get returns a new comparer that sorts panels by ascending Inlet, the same order as
        /// CompareTo.
        /// </summary>
        public static ChipPanel.CompareByInlet InletComparer
        {
            get
            {
                return new ChipPanel.CompareByInlet();
            }
        }

        /// <summary>
        /// Sorts panels by ascending Index; a fresh comparer is made on each get.
        /// </summary>
        public static ChipPanel.CompareByIndex IndexComparer
        {
            get
            {
                return new ChipPanel.CompareByIndex();
            }
        }

        //
        // Fields
        //
        private ChipChamber[,] chamberGrid;

        private readonly string namePrefix = "Panel";

        /// <summary>
        /// Inlet and Index start at -1 until a caller assigns them.
        /// </summary>
        private int inlet = -1;

        private int index = -1;

        private Size panelSize = default(Size);

        /// <summary>
        /// True when blocks are stacked top to bottom; set by InitPanel.
        /// </summary>
        private bool layoutVert = true;

        /// <summary>
        /// Count of blocks across and down, e.g. 1 by 3 for three stacked blocks.
        /// </summary>
        private Size blockLayout = default(Size);

        private List<ChipChamber> chambers = new List<ChipChamber>();

        private List<ChipBlock> blocks = new List<ChipBlock>();

        //
        // Class ChipPanel.CompareByInlet
        //
        public class CompareByInlet : Comparer<ChipPanel>
        {
            public override int Compare(ChipPanel x, ChipPanel y)
            {
                return x.Inlet.CompareTo(y.Inlet);
            }
        }

        //
        // Class ChipPanel.CompareByIndex
        //
        public class CompareByIndex : Comparer<ChipPanel>
        {
            public override int Compare(ChipPanel x, ChipPanel y)
            {
                return x.Index.CompareTo(y.Index);
            }
        }

        //
        // Properties
        //
        public string Key
        {
            get
            {
                // Inlet is padded to two digits, so inlet 3 gives Panel03 and the unset -1 gives
                // Panel-01.
                return string.Format("{0}{1}", this.namePrefix, this.inlet.ToString("00"));
            }
        }

        public int Inlet
        {
            get
            {
                return this.inlet;
            }
            set
            {
                this.inlet = value;
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public Size Size
        {
            get
            {
                return this.panelSize;
            }
        }

        public bool LayoutVertical
        {
            get
            {
                return this.layoutVert;
            }
        }

        public Size BlockLayout
        {
            get
            {
                return this.blockLayout;
            }
        }

        public ChipChamber[,] ChamberGrid
        {
            get
            {
                return this.chamberGrid;
            }
        }

        public List<ChipChamber> Chambers
        {
            get
            {
                return this.chambers;
            }
        }

        public List<ChipBlock> Blocks
        {
            get
            {
                return this.blocks;
            }
        }

        //
        // Methods
        //
        public void InitPanel()
        {
            // Size and layout are reset first; with no blocks the method returns here, leaving
            // chamberGrid and Chambers as they were.
            this.layoutVert = true;
            this.panelSize = default(Size);
            this.blockLayout = default(Size);
            if (this.blocks.Count == 0)
            {
                return;
            }
            this.layoutVert = true;
            int num = 0;
            int num2 = 0;
            // Finds the widest block width and the tallest block height over all blocks.
            foreach (ChipBlock current in this.blocks)
            {
                if (current.Rect.Width > num)
                {
                    num = current.Rect.Width;
                }
                if (current.Rect.Height > num2)
                {
                    num2 = current.Rect.Height;
                }
            }
            // Blocks are stacked vertically unless they are taller than wide: three 4x2 blocks
            // give a 4x6 panel with layout 1x3, while three 2x6 blocks go side by side as a 6x6
            // panel with layout 3x1.
            if (num < num2)
            {
                this.layoutVert = false;
            }
            if (this.layoutVert)
            {
                this.panelSize = new Size(num, num2 * this.blocks.Count);
                this.blockLayout = new Size(1, this.blocks.Count);
            }
            else
            {
                this.panelSize = new Size(num * this.blocks.Count, num2);
                this.blockLayout = new Size(this.blocks.Count, 1);
            }
            // Sorting by Index fixes each block's slot and reorders the panel's own Blocks list in
            // place.
            this.blocks.Sort(ChipBlock.IndexComparer);
            this.chamberGrid = new ChipChamber[this.panelSize.Width, this.panelSize.Height];
            int num3 = 0;
            foreach (ChipBlock current2 in this.blocks)
            {
                // Offsets use the current block's own Rect size while panelSize uses the largest
                // block, so the two agree when all blocks share one size; e.g. vertically, the
                // third block (num3 = 2) of height 2 fills rows 4 and 5.
                int num4 = 0 + num3 * current2.Rect.Width;
                int num5 = 0;
                if (this.layoutVert)
                {
                    num4 = 0;
                    num5 = 0 + num3 * current2.Rect.Height;
                }
                for (int i = 0; i < current2.Rect.Width; i++)
                {
                    for (int j = 0; j < current2.Rect.Height; j++)
                    {
                        // Each block's ChamberGrid must already be built by InitChamberGrid; its
                        // empty cells stay null in the panel grid.
                        this.chamberGrid[num4 + i, num5 + j] = current2.ChamberGrid[i, j];
                    }
                }
                num3++;
            }
            // Rows outer, columns inner, so Chambers lists the panel row by row from the top-left,
            // with null entries for cells no chamber fills.
            this.chambers.Clear();
            for (int k = 0; k < this.panelSize.Height; k++)
            {
                for (int l = 0; l < this.panelSize.Width; l++)
                {
                    this.chambers.Add(this.chamberGrid[l, k]);
                }
            }
        }

        /// <summary>
        /// Anything that is not a ChipPanel, including null, compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ChipPanel)
            {
                ChipPanel chipPanel = obj as ChipPanel;
                return this.Inlet.CompareTo(chipPanel.Inlet);
            }
            return 0;
        }
    }


    /// <summary>
    /// Holds one block's chambers and its grid; Key and CompareTo use Index, while Inlet is only
    /// used by InletComparer.
    /// </summary>
    public class ChipBlock : System.IComparable
    {
        public static ChipBlock.CompareByInlet InletComparer
        {
            get
            {
                return new ChipBlock.CompareByInlet();
            }
        }

        public static ChipBlock.CompareByIndex IndexComparer
        {
            get
            {
                return new ChipBlock.CompareByIndex();
            }
        }

        //
        // Fields
        //
        private ChipPanel panel;

        /// <summary>
        /// Built by InitChamberGrid; null until then.
        /// </summary>
        private ChipChamber[,] chamberGrid;

        private readonly string namePrefix = "Block";

        private List<ChipChamber> chambers = new List<ChipChamber>();

        private Point location = new Point(0, 0);

        /// <summary>
        /// Only the Width and Height of Rect size the chamber grid here.
        /// </summary>
        private Rectangle rect = new Rectangle(0, 0, 0, 0);

        private int inlet = -1;

        private int index = -1;

        private int numericID = -1;

        //
        // Class ChipBlock.CompareByInlet
        //
        public class CompareByInlet : Comparer<ChipBlock>
        {
            public override int Compare(ChipBlock x, ChipBlock y)
            {
                return x.Inlet.CompareTo(y.Inlet);
            }
        }

        //
        // Class ChipBlock.CompareByIndex
        //
        public class CompareByIndex : Comparer<ChipBlock>
        {
            public override int Compare(ChipBlock x, ChipBlock y)
            {
                return x.Index.CompareTo(y.Index);
            }
        }

        //
        // Properties
        //
        public string Key
        {
            get
            {
                // Index padded to three digits: index 7 gives Block007.
                return string.Format("{0}{1}", this.namePrefix, this.index.ToString("000"));
            }
        }

        public List<ChipChamber> Chambers
        {
            get
            {
                return this.chambers;
            }
        }

        public ChipPanel Panel
        {
            get
            {
                return this.panel;
            }
            set
            {
                this.panel = value;
            }
        }

        public Point Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public Rectangle Rect
        {
            get
            {
                return this.rect;
            }
            set
            {
                this.rect = value;
            }
        }

        public int Inlet
        {
            get
            {
                return this.inlet;
            }
            set
            {
                this.inlet = value;
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public int NumericID
        {
            get
            {
                return this.numericID;
            }
            set
            {
                this.numericID = value;
            }
        }

        public ChipChamber[,] ChamberGrid
        {
            get
            {
                return this.chamberGrid;
            }
        }

        //
        // Methods
        //
        public void InitChamberGrid()
        {
            // Each chamber's BlockLoc must lie inside the Rect size or indexing throws; if two
            // chambers share a BlockLoc, the later one in the list wins.
            this.chamberGrid = new ChipChamber[this.rect.Width, this.rect.Height];
            foreach (ChipChamber current in this.chambers)
            {
                this.chamberGrid[current.BlockLoc.X, current.BlockLoc.Y] = current;
            }
            // Sorting after the grid is filled changes only the list order, by ChipLocation row
            // then column; the grid keeps BlockLoc positions.
            this.chambers.Sort();
        }

        /// <summary>
        /// Orders blocks by Index, matching IndexComparer; non-ChipBlock arguments compare as
        /// equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ChipBlock)
            {
                ChipBlock chipBlock = obj as ChipBlock;
                return this.Index.CompareTo(chipBlock.Index);
            }
            return 0;
        }
    }

    /// <summary>
    /// A chamber has two positions: BlockLoc places it in its block's grid and ChipLocation drives
    /// sorting.
    /// </summary>
    public class ChipChamber : System.IComparable
    {

        //
        // Fields
        //
        private ChipBlock block;

        private Point chipLoc = new Point(0, 0);

        private Point blockLoc = new Point(0, 0);

        private int key = -1;

        //
        // Properties
        //
        public ChipBlock Block
        {
            get
            {
                return this.block;
            }
            set
            {
                this.block = value;
            }
        }

        public Point ChipLocation
        {
            get
            {
                return this.chipLoc;
            }
            set
            {
                this.chipLoc = value;
            }
        }

        public Point BlockLoc
        {
            get
            {
                return this.blockLoc;
            }
            set
            {
                this.blockLoc = value;
            }
        }

        public int Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }

        //
        // Methods
        //
        public int CompareTo(object obj)
        {
            // Rows compare first, then columns: ChipLocation (5,1) sorts before (0,2). Non-chamber
            // arguments compare as equal.
            if (obj is ChipChamber)
            {
                ChipChamber chipChamber = obj as ChipChamber;
                if (this.chipLoc.Y != chipChamber.chipLoc.Y)
                {
                    return this.chipLoc.Y.CompareTo(chipChamber.chipLoc.Y);
                }
                return this.chipLoc.X.CompareTo(chipChamber.chipLoc.X);
            }
            return 0;
        }
    }
}
