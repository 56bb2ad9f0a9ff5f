/*
 * Moves grid data between labelled data items and the clipboard as tab-separated text. On copy,
 * each item that holds data writes a label line followed by tab-joined rows covering the bounding
 * rectangle of the selected cells. When the selection has gaps and ExportCopyMask is set, an
 * integer cell-mask item is written first. On paste, the clipboard is read into CSV blocks, and
 * leading rows whose first cell names a known item become labels. Each block is split into
 * DataBlock objects, matched to items by label, alias or the user's choice, and converted into
 * each item's type at the selection's top-left corner. A successfully pasted mask then blanks
 * every cell it does not mark in the other items, which all share the handler's grid size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    /* Class Data Block
     * Holds data parse from CSV clipboard into label and string array
     */
    public class DataBlock
    {
        /// <summary>
        /// The label names the data item the block is meant for. It is set from a header cell, left
        /// empty when the block had no header, or replaced by the item the user picks in the
        /// selection dialog.
        /// </summary>
        public string szLabel = "";
        /// <summary>
        /// Indexed [row, column]. nHeight and nWidth give the used extent, and the code that builds
        /// or trims a block sets them together with the array.
        /// </summary>
        public string[,] arData;
        public int nWidth;
        public int nHeight;
        public DataBlock() { }
        /// <summary>
        /// Joins each row's cells with tabs and ends each row with a line break, giving one
        /// tab-separated line per row.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strbData = new StringBuilder();
            if (arData.Length > 0)
            {
                for (int i = 0; i < nHeight; i++)
                {
                    string strLine = "";
                    for (int j = 0; j < nWidth; j++)
                    {
                        if (strLine != String.Empty)
                        {
                            strLine += "\t";
                        }
                        strLine += arData[i, j];
                    }
                    strbData.AppendLine(strLine);
                }
            }
            return strbData.ToString();
        }
        /// <summary>
        /// Drops the first nHeaderRows rows, which the user reports as header rows in the selection
        /// dialog. Returns false and leaves the block untouched when there is no data or there are
        /// more header rows than rows. For example, a 5-row block trimmed by 2 keeps former rows 2,
        /// 3 and 4 as rows 0 to 2, with nHeight 3. Trimming by nHeight leaves a 0-row array.
        /// </summary>
        public bool TrimHeaderRows(int nHeaderRows)
        {
            if (this.arData == null) return false;
            if (nHeaderRows > this.nHeight) return false;
            // A full copy is taken first because arData is replaced before the rows are read back.
            string[,] tmpData = new string[this.nHeight,this.nWidth];
            for (int i = 0; i < this.nHeight; i++)
            {
                for (int j = 0; j < this.nWidth; j++)
                {
                    tmpData[i, j] = this.arData[i, j];
                }
            }
            this.nHeight -= nHeaderRows;
            this.arData = new string[this.nHeight, this.nWidth];
            for (int i = 0; i < this.nHeight; i++)
            {
                for (int j = 0; j < this.nWidth; j++)
                {
                    this.arData[i, j] = tmpData[i + nHeaderRows, j];
                }
            }
            return true;
        }
    }

    /* Class DataItem
     * DataItem and its properties
     * The ClipboardHandler will create this list and in the paste the 
     * clipboard data will be parsed and values stored intot the list
     * Accoriding to the ClipboardConversionFlags
     */


    public class DataItem
    {
        /// <summary>
        /// Init clears this flag for the built-in cell mask item.
        /// </summary>
        private bool bUserSelectable = true;

        public bool UserSelectable
        {
            get { return bUserSelectable; }
            set { bUserSelectable = value; }
        }

        private string strDataItemLabel = "";
        public string DataItemLabel
        {
            get { return strDataItemLabel; }
            set { strDataItemLabel = value; }
        }
        /// <summary>
        /// Other labels a clipboard block may carry and still map to this item. IsLabelAlias,
        /// GetDataItem and IsDataItem all match against them.
        /// </summary>
        private List<string> arLabelAliases = new List<string>();

        /// <summary>
        /// Uses the current CaseSensitive setting. When it is off, both strings are upper-cased
        /// before comparing.
        /// </summary>
        public bool IsLabelAlias(string strAlias)
        {
            for (int i = 0; i < arLabelAliases.Count; i++)
            {
                if (bCaseSensitive)
                {
                    if( arLabelAliases[i] == strAlias ) return true;
                }
                else
                {
                    if (arLabelAliases[i].ToUpper() == strAlias.ToUpper()) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Duplicates are checked with IsLabelAlias, so with CaseSensitive off, adding "temp" after
        /// "TEMP" does nothing.
        /// </summary>
        public void AddAlias(string strAlias)
        {
            if (!IsLabelAlias(strAlias))
            {
                arLabelAliases.Add(strAlias);
            }
        }

        private bool bCaseSensitive = false;

        public bool CaseSensitive
        {
            get { return bCaseSensitive; }
            set { bCaseSensitive = value; }
        }

        /// <summary>
        /// Target type for Convert.ChangeType when pasted text is parsed. It is string by default,
        /// so text is stored as it was pasted.
        /// </summary>
        private Type tDataItemType = typeof(string);
        public Type DataItemType
        {
            get { return tDataItemType; }
            set { tDataItemType = value;  }
        }

        /// <summary>
        /// Width is the column count and Height the row count. ClearData, the loops and the array
        /// all use the order [row, column].
        /// </summary>
        private Size szDataGridSize = new Size(0, 0);

        public Size DataGridSize
        {
            get { return szDataGridSize; }
            // Setting the size discards all data and the paste result, because ClearData
            // reallocates the array at the new size.
            set { szDataGridSize = value; ClearData(); }
        }


        /// <summary>
        /// Holds one value per cell, with null meaning no value. DataArray returns this array
        /// itself, so callers such as the copy mask code write into it directly.
        /// </summary>
        private object[,] arDataArray = new object[0,0];

        public object[,] DataArray
        {
            get { return arDataArray; }
        }

        /// <summary>
        /// Outcome of the last ParseDataBlock, reset to eNoData by ClearData. ProcessClipboard
        /// tallies these results across all items.
        /// </summary>
        private PasteHandlerResult pasteResult = PasteHandlerResult.eNoData;

        public PasteHandlerResult PasteResult
        {
            get { return pasteResult; }
        }

        /// <summary>
        /// The grid starts at 0 by 0, so the array is empty until DataGridSize is set, normally by
        /// the handler's MaxDataGridSize setter or AddDataItem.
        /// </summary>
        public DataItem(string strLabel)
        {
            strDataItemLabel = strLabel;
            arDataArray = new object[szDataGridSize.Width, szDataGridSize.Height];
        }
        /// <summary>
        /// Allocates a fresh array indexed [Height, Width] and resets the paste result. The
        /// null-filling loop matches what a new object array already holds.
        /// </summary>
        public void ClearData()
        {
            pasteResult = PasteHandlerResult.eNoData;
            arDataArray = new object[DataGridSize.Height, DataGridSize.Width];
            int i = 0;
            while (i < DataGridSize.Height)
            {
                int j = 0;
                while (j < DataGridSize.Width)
                {
                    arDataArray[i, j] = null;
                    j++;
                }
                i++;
            }
        }
        /// <summary>
        /// Returns true on the first non-null cell. Cells nulled by an empty pasted value or by
        /// ApplyDataMask do not count.
        /// </summary>
        public bool ContainsData()
        {
            int i = 0;
            while (i < DataGridSize.Height)
            {
                int j = 0;
                while (j < DataGridSize.Width)
                {
                    if (arDataArray[i, j] != null)
                    {
                        return true;
                    }
                    j++;
                }
                i++;
            }
            return false;
        }
        /// <summary>
        /// Keeps only the cells that the mask marks with a non-empty value and nulls the rest. Does
        /// nothing when the mask is null or its grid size differs. For example, a mask holding 1
        /// only at row 0, column 1 leaves this item with at most that single value.
        /// </summary>
        public void ApplyDataMask(DataItem mask)
        {
            if (mask == null)
            {
                return;
            }
            if (mask.DataGridSize != DataGridSize)
            {
                return;
            }
            int i = 0;
            while (i < DataGridSize.Height)
            {
                int j = 0;
                while (j < DataGridSize.Width)
                {
                    object val = mask.DataArray[i, j];
                    if (val == null || val.ToString() == String.Empty)
                    {
                        arDataArray[i, j] = null;
                    }
                    j++;
                }
                i++;
            }
        }

        /// <summary>
        /// Decides whether a pasted block can be placed. A single-cell selection anchors the block
        /// at that cell, so on a 10 by 10 grid a 3 by 3 block at row 8 fails because 8 + 3 &gt; 10.
        /// A larger selection must be at least as large as the block in both directions. A
        /// selection with zero width or height only needs the block to fit the grid.
        /// </summary>
        public bool FitTest(DataBlock block, Rectangle rcSelection)
        {
            // check for special single element or irregular case 
            if (block.nHeight > szDataGridSize.Height || block.nWidth > szDataGridSize.Width) return false;
            if (rcSelection.Width == 1 && rcSelection.Height == 1)
            {
                // The block mush fit inside the array moving down and to the right from selection point
                if (rcSelection.Top + block.nHeight > szDataGridSize.Height || rcSelection.Left + block.nWidth > szDataGridSize.Width) return false;
            }
            else if (rcSelection.Width > 0 && rcSelection.Height > 0)
            {
                // The block mush fit inside the user defined selection
                if (block.nHeight > rcSelection.Height || block.nWidth > rcSelection.Width ) return false;
            }

            

            return true;
        }

        public override string ToString()
        {
            return strDataItemLabel;
        }

        /// <summary>
        /// Writes the whole grid with no cell mask.
        /// </summary>
        public string DataToString()
        {
            return DataToString(new Rectangle(0, 0, szDataGridSize.Width, szDataGridSize.Height), null);
        }
        /// <summary>
        /// Writes the part of the grid inside rcSelection, clamped to the grid. The first line is
        /// the label. When any cell in range is null, the row and column counts follow the label,
        /// tab-separated, marking the block as irregular. For a 2 by 3 range with one empty cell,
        /// the header is the label, a tab, 2, a tab and 3.
        /// </summary>
        public string DataToString(Rectangle rcSelection, DataItem cellMask)
        {
            int top = rcSelection.Top;
            if (top < 0) top = 0;
            // Right and Bottom are exclusive edges, so clamping them to the size itself still
            // keeps the last row and column.
            int bottom = rcSelection.Bottom;
            if (bottom >= szDataGridSize.Height) bottom = szDataGridSize.Height;
            int left = rcSelection.Left;
            if (left < 0) left = 0;
            int right = rcSelection.Right;
            if (right >= szDataGridSize.Width) right = szDataGridSize.Width;

            StringBuilder dataBuilder = new StringBuilder();

            // The break leaves only the inner loop, but one null cell is enough to set the flag.
            bool bIsIrreg = false;
            for (int i = top; i < bottom; i++)
            {
                for (int j = left; j < right; j++)
                {
                    object objData = arDataArray[i, j];
                    if (objData == null)
                    {
                        bIsIrreg = true;
                        break;
                    }
                }
            }


            string szHeader = this.strDataItemLabel + "\t" + (bottom-top).ToString() + "\t" + (right-left).ToString();
            if (!bIsIrreg)
            {
                szHeader = this.strDataItemLabel;
            }

            dataBuilder.AppendLine(szHeader);

            if (arDataArray.Length > 0)
            {
                for (int i = top; i < bottom; i++)
                {
                    string strLine = "";
                    for (int j = left; j < right; j++)
                    {
                        if (j > left)
                        {
                            strLine += "\t";
                        }
                        // With a mask that holds data, cells the mask leaves null are written as
                        // empty fields. The tab separators still appear, so column positions are
                        // kept.
                        if (cellMask != null && cellMask.ContainsData())
                        {
                            if (cellMask.arDataArray[i, j] == null)
                            {
                                strLine = strLine ?? "";
                            }
                            else
                            {
                                strLine += arDataArray[i, j];
                            }
                        }
                        else
                        {
                            strLine += arDataArray[i, j];
                        }
                    }
                    dataBuilder.AppendLine(strLine);
                }
            }
            return dataBuilder.ToString();
        }

        /// <summary>
        /// Clears this item, checks the fit, then converts each cell text into DataItemType and
        /// stores it offset by the selection's top-left corner. Because ClearData runs first, a
        /// second block mapped to the same item replaces the first entirely. Empty or null text
        /// stores null. Returns false with eFailedFitTest or eFailedTypeCast, or true with
        /// eSuccess. A null block returns false before anything is cleared.
        /// </summary>
        public bool ParseDataBlock(DataBlock block, Rectangle rcSelection)
        {
            if (block == null)
            {
                return false;
            }

            ClearData();
            if (!FitTest(block,rcSelection))
            {
                this.pasteResult = PasteHandlerResult.eFailedFitTest;
                return false;
            }

            try
            {
                for (int i = 0; i < block.nHeight; i++)
                {
                    for (int j = 0; j < block.nWidth; j++)
                    {
                        string val = block.arData[i, j];
                        if (val == null || val == String.Empty)
                        {
                            arDataArray[i + rcSelection.Top, j + rcSelection.Left] = null;
                        }
                        else
                        {
                            // Convert.ChangeType throws for text that does not parse as the target
                            // type, such as "abc" into int. The catch then records
                            // eFailedTypeCast, and cells converted before the failure stay in the
                            // array.
                            arDataArray[i + rcSelection.Top, j + rcSelection.Left] = Convert.ChangeType(val, tDataItemType);
                        }
                        
                    }
                }
            }
            catch
            {
                this.pasteResult = PasteHandlerResult.eFailedTypeCast;
                return false;
            }
            this.pasteResult = PasteHandlerResult.eSuccess;
            return true;
        }
    }
    /* Class CopyPasteHandler
     * Component that manages copying grid data items to the clipboard
     * as tab separated text and pasting them back.
     * 
     * To copy, the form fills the data items and calls
     * CopyDataItemsToClipboard with the selected cells.
     * 
     * To paste, the form calls ProcessClipboard, which parses the
     * clipboard into labelled blocks, asks the user to choose a data item
     * for any block whose label is unknown, and fills the matching
     * data items with the parsed values.
     */

    public class CopyPasteHandler : System.ComponentModel.Component
    {
        /// <summary>
        /// Label of the built-in item that records which cells of a gapped selection were copied.
        /// It is left out of the normal item output and, after a paste, applied to the other items.
        /// </summary>
        private const string CellMaskLabel = "Cell Mask";
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared grid size. Every data item is resized to it, and an empty selection means the
        /// whole of this area.
        /// </summary>
        System.Drawing.Size szMaxDataGridSize = new Size(0, 0);


        public Size MaxDataGridSize
        {
            get { return szMaxDataGridSize; }
            set { szMaxDataGridSize = value; SetDataItemGridSizes(); }
        }

        /// <summary>
        /// Bounding rectangle of the last copy or paste selection, with X and Width in grid columns
        /// and Y and Height in rows.
        /// </summary>
        Rectangle rcSelection = new Rectangle(0,0,0,0);

        public Rectangle SelectionRectangle
        {
            get { return rcSelection; }
        }


        /// <summary>
        /// When set, paste errors return a result without showing a message box. The no-selection
        /// and no-clipboard-text messages still show.
        /// </summary>
        bool bSilent = false;

        public bool Silent
        {
            get { return bSilent; }
            set { bSilent = value; }
        }


        bool bDoFitTest = true;

        public bool DoFitTesting
        {
            get { return bDoFitTest; }
            set { bDoFitTest = value; }
        }

        /// <summary>
        /// When cleared, blocks with unknown labels are left unmapped and their data is not pasted
        /// into any item.
        /// </summary>
        bool bPromptUserSelectUnknownDataItem = true;

        public bool PromptUserSelectUnknownDataItem
        {
            get { return bPromptUserSelectUnknownDataItem; }
            set { bPromptUserSelectUnknownDataItem = value; }
        }





        private List<DataItem> arDataItems = new List<DataItem>();
        public List<DataItem> DataItems
        {
            get { return arDataItems; }
        }

        /// <summary>
        /// Lets GenerateOutputString add the cell mask block when the selection has gaps.
        /// </summary>
        private bool bExportCopyMask = true;

        public bool ExportCopyMask
        {
            get { return bExportCopyMask; }
            set { bExportCopyMask = value;  }
        }

        /// <summary>
        /// Both constructors run Init, so the list starts with only the cell mask item.
        /// </summary>
        public CopyPasteHandler()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Adding the component to the container lets the designer dispose it together with its
        /// form.
        /// </summary>
        public CopyPasteHandler(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
        
            InitializeComponent();

            Init();
        }


        /* Method Init
         * Called from constructor
         * Use to add static data item
         */
        public void Init()
        {
            // Clearing first means a later call also removes every item added since, leaving only
            // a fresh cell mask item. That item's grid stays 0 by 0 until MaxDataGridSize is set
            // again.
            this.arDataItems.Clear();
            DataItem tmpMask = new DataItem(CellMaskLabel);

            tmpMask.UserSelectable = false;
            // A copied cell is marked with int 1, so pasted mask text converts to int.
            tmpMask.DataItemType = typeof(int);

            this.DataItems.Add(tmpMask);
        }

        /* Method UserSelectUnknownDataBlock
         * Query each unknonw block via its enumeration if any exist
         * 
         */
        private DialogResult UserSelectUnknownDataBlock(Hashtable blockMapToItem)
        {
            // Returns OK straight away when every block already has an item, so no dialog appears.
            int nUnknowns = 0;
            foreach (DictionaryEntry entry in blockMapToItem)
            {
                if (entry.Value == null)
                    nUnknowns++;
            }

            if (nUnknowns == 0)
            {
                return DialogResult.OK;
            }

            // Collect the user's choices first and apply them to the map afterwards.
            Hashtable unknownBlockToDataItemMap = new Hashtable();
            // Choices are gathered in a separate table because assigning into blockMapToItem while
            // enumerating it would invalidate the enumerator and throw.
            foreach (DictionaryEntry entry in blockMapToItem)
            {
                if (entry.Key == null) continue;

                DataBlock block = entry.Key as DataBlock;

                if (entry.Value == null)
                {
                    

                    // One dialog is shown per unknown block, offering every data item in list
                    // order.
                    PasteHandlerSelectDataItemDlg selectionDlg = new PasteHandlerSelectDataItemDlg();
                    selectionDlg.DataBlock = block;

                    for (int i = 0; i < this.arDataItems.Count; i++)
                    {
                        selectionDlg.DataItems.Add(this.arDataItems[i]);
                    }
                    
                    // Cancel, or any result other than OK and Abort, leaves this block unmapped
                    // and moves on to the next.
                    DialogResult dlgResult = selectionDlg.ShowDialog();
                    if (dlgResult == DialogResult.OK)
                    {
                        DataItem selection = selectionDlg.Selection;
                        if (selection != null)
                        {
                            // Header rows the user marks are trimmed before the block is
                            // relabelled. The block stays the same hash key because DataBlock does
                            // not override equality, so the later assignment still finds it.
                            block.TrimHeaderRows(selectionDlg.NumberOfHeaderRows);
                            unknownBlockToDataItemMap[block] = selection;

                            /* Label can be shared with data item alias and handler will parse this
                             * unknown block
                             * to be used by the specific data item
                             */
                            block.szLabel = selection.DataItemLabel;
                        }
                    }
                    else if(dlgResult == DialogResult.Abort)
                    {
                        // Abort returns before any gathered choice is applied, so the map is left
                        // unchanged.
                        return DialogResult.Abort;
                    }
                }

            }

            foreach (DictionaryEntry entry in unknownBlockToDataItemMap)
            {
                if (entry.Key == null) continue;

                DataBlock block = entry.Key as DataBlock;
                DataItem item = entry.Value as DataItem;
                blockMapToItem[block] = item;
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Maps each non-null block to the item whose label or alias matches its label, or to null
        /// for an unknown label. The keys are the block objects themselves, so blocks with equal
        /// labels stay separate entries. Returns null only for a null list.
        /// </summary>
        private Hashtable CreateMapBlockLookupHash(List<DataBlock> arDataBlocks)
        {
            if (arDataBlocks == null)
            {
                return null;
            }
            Hashtable blockMapToItem = new Hashtable();
            for (int i = 0; i < arDataBlocks.Count; i++)
            {
                DataBlock block = arDataBlocks[i];
                if (block != null)
                {
                    DataItem item = GetDataItem(block.szLabel);
                    blockMapToItem[block] = item;
                }
            }
            return blockMapToItem;
        }

        /// <summary>
        /// Uses the same matching rule as GetDataItem but only reports whether a match exists.
        /// </summary>
        private bool IsDataItem(string strItem)
        {
            for (int i = 0; i < this.arDataItems.Count; i++)
            {
                DataItem item = this.arDataItems[i];
                if (item.CaseSensitive)
                {
                    if (item.DataItemLabel == strItem || item.IsLabelAlias(strItem))
                    {
                        return true;
                    }
                }
                else
                {
                    if (item.DataItemLabel.ToUpper() == strItem.ToUpper() || item.IsLabelAlias(strItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For each block, counts how many leading rows have a first cell naming a known item,
        /// stopping at the first row that does not, and stores that count as the block's header
        /// number. For example, first cells of Temp, Pressure and 12.5 give two headers. Blocks
        /// with no rows or columns are skipped.
        /// </summary>
        private void ProcessBlockHeaders(CSVReaderWriter csvReader)
        {
            if (csvReader == null)
            {
                return;
            }
            // Allow user selected headers per block
            for (int i = 0; i < csvReader.Blocks.Length; i++)
            {
                CSVReaderWriter.CSVReaderBlock csvBlock = csvReader.Blocks[i];
                if (csvBlock == null) continue;
                if (csvBlock.NumberDataColumns == 0 || csvBlock.NumberDataRows == 0) continue;

                int nNumberHeaderRows = 0;

                for (int r = 0; r < csvBlock.NumberDataRows; r++)
                {
                    // Need to check if the row is a header... 
                    // row 0 will always be a header
                    // all other rows and any other columns only data
                    // so its enough to get column 0 and see if it is a
                    // known data label
                    string szHeaderCandidate = "";
                    csvBlock.GetDataItem(r, 0, out szHeaderCandidate);
                    if (IsDataItem(szHeaderCandidate))
                    {
                        nNumberHeaderRows++;
                    }
                    else
                    {
                        break;
                    }
                }
                csvBlock.NumberOfHeaders = nNumberHeaderRows;
            }


        }

        /// <summary>
        /// Turns each CSV block into DataBlock objects, appended to arDataBlocks in block order. A
        /// block without headers gives one unlabelled DataBlock holding all its rows. Otherwise
        /// each header gets its own DataBlock with its share of the rows.
        /// </summary>
        private void DeconstructBlocks(CSVReaderWriter csvReader, List<DataBlock> arDataBlocks)
        {
            if (csvReader == null)
            {
                return;
            }
            // Allow user selected headers per block
            for (int i = 0; i < csvReader.Blocks.Length; i++)
            {
                CSVReaderWriter.CSVReaderBlock csvBlock = csvReader.Blocks[i];
                if (csvBlock == null) continue;

                if (csvBlock.NumberOfHeaders == 0)
                {
                    // If no header is present then we will default our label to nothing
                    // this will be resolved as an unknown block if the user didn't select a default
                    DataBlock dataBlock = new DataBlock();
                    dataBlock.szLabel = "";
                    dataBlock.nHeight = csvBlock.NumberDataRows;
                    dataBlock.nWidth = csvBlock.NumberDataColumns;
                    dataBlock.arData = new string[dataBlock.nHeight, dataBlock.nWidth];

                    for (int r = 0; r < dataBlock.nHeight; r++)
                    {
                        for (int c = 0; c < dataBlock.nWidth; c++)
                        {
                            string szData = "";
                            csvBlock.GetDataItem(r, c, out szData);
                            dataBlock.arData[r, c] = szData;                          
                            
                        }
                    }

                    arDataBlocks.Add(dataBlock);
                }
                else
                {
                    for (int h = 0; h < csvBlock.NumberOfHeaders; h++)
                    {
                        string szHeader = "";
                        // The header label is taken from column 0 of header row h.
                        csvBlock.GetHeaderItem(h, 0, ref szHeader);

                        DataBlock dataBlock = new DataBlock();
                        dataBlock.szLabel = szHeader;
                        // Rows of a labelled block are interleaved, one row per header in turn.
                        // For example, with 2 headers and 6 data rows, header 0 gets rows 0, 2 and
                        // 4, and header 1 gets rows 1, 3 and 5, so each block has height 3.
                        // Integer division drops trailing rows when the row count is not a
                        // multiple of the header count. For 7 rows and 2 headers the height is 3,
                        // and the trailing row at index 6 is not read.
                        dataBlock.nHeight = csvBlock.NumberDataRows / csvBlock.NumberOfHeaders;
                        dataBlock.nWidth = csvBlock.NumberDataColumns;
                        dataBlock.arData = new string[dataBlock.nHeight, dataBlock.nWidth];

                        int nCurrentDataRow = 0;
                        for (int r = h; r < csvBlock.NumberDataRows && nCurrentDataRow < dataBlock.nHeight; r += csvBlock.NumberOfHeaders)
                        {
                            for (int c = 0; c < dataBlock.nWidth; c++)
                            {
                                string szData = "";
                                csvBlock.GetDataItem(r, c, out szData);
                                dataBlock.arData[nCurrentDataRow, c] = szData;
                            }
                            nCurrentDataRow++;
                        }

                        arDataBlocks.Add(dataBlock);

                        
                    }

                }

            }
        }

        /* Method ClearItemData 
         * Clear all item data out because we may have had unresolve items and we
         * dont want to leave an item in a half completed state
         */

        public void ClearItemData()
        {
            // Each item keeps its grid size, while ClearData resets its cells and paste result.
            for (int i = 0; i < this.arDataItems.Count; i++)
            {
                DataItem item = this.arDataItems[i];
                if (item != null)
                {
                    item.ClearData();
                }
                    
            }
        }

        /// <summary>
        /// Uses the handler's own item list and always returns true.
        /// </summary>
        public bool GenerateOutputString(List<Point> arSelection, out string strOutput)
        {
            strOutput = "";
            return GenerateOutputString(this.arDataItems, arSelection, out strOutput);
        }

        public void CopyDataItemsToClipboard(List<Point> arSelection)
        {
            CopyDataItemsToClipboard(this.arDataItems, arSelection);
        }

        /// <summary>
        /// Returns the smallest rectangle holding every selected cell, with X as column and Y as
        /// row. The start values put top and left at the far edge and bottom and right at zero, so
        /// the first point moves all four. For points (2,5) and (4,3), the result is left 2, top 3,
        /// width 3 and height 3.
        /// </summary>
        private Rectangle GetSelectionRect(List<Point> arSelection)
        {
            // when the list is null or the count is zero default to selection the "whole" grid
            Rectangle rcResult = new Rectangle(0, 0, this.szMaxDataGridSize.Width, this.szMaxDataGridSize.Height);
            if (arSelection == null) return rcResult;
            if (arSelection.Count == 0) return rcResult;

            int top = this.szMaxDataGridSize.Height - 1;
            int bottom = 0;
            int left = this.szMaxDataGridSize.Width - 1; ;
            int right = 0;

            foreach (Point pt in arSelection)
            {
                if (pt.X < left) left = pt.X;
                if (pt.X > right) right = pt.X;
                if (pt.Y < top) top = pt.Y;
                if (pt.Y > bottom) bottom = pt.Y;
            }
            // Adds one because right and bottom are inclusive cell indexes here, while Rectangle
            // widths and heights are counts.
            return new Rectangle(left, top, right - left + 1, bottom - top + 1);
        }



        /// <summary>
        /// Builds the clipboard text for the selection and stores its bounding rectangle in
        /// rcSelection. Each item with data adds its DataToString output. AppendLine on text that
        /// already ends in a line break leaves a blank line between item sections.
        /// </summary>
        public bool GenerateOutputString(List<DataItem> dataItems, List<Point> arSelection, out string strOutput)
        {
            strOutput = "";
            StringBuilder strOut = new StringBuilder();

            this.rcSelection = this.GetSelectionRect(arSelection);

            // A bounding area larger than the point count means the selection has gaps. For three
            // cells inside a 2 by 2 box, the area is 4, so the mask is built and written first.
            if (arSelection != null && arSelection.Count > 0 && rcSelection.Width * rcSelection.Height > arSelection.Count && this.bExportCopyMask)
            {

                DataItem cellMaskItem = this.GetDataItem(CellMaskLabel);
                if (cellMaskItem != null && bExportCopyMask)
                {
                    // The mask is rebuilt on every copy, and points outside its grid are skipped.
                    cellMaskItem.ClearData();
                    for (int i = 0; i < arSelection.Count; i++)
                    {
                        Point selectedPoint = arSelection[i];
                        if (selectedPoint.X < cellMaskItem.DataGridSize.Width)
                        {
                            if (selectedPoint.Y < cellMaskItem.DataGridSize.Height)
                            {
                                // The array is indexed [row, column], so the point's Y comes
                                // first.
                                cellMaskItem.DataArray[selectedPoint.Y, selectedPoint.X] = (int)1;
                            }
                        }
                    }
                    strOut.AppendLine(cellMaskItem.DataToString(rcSelection,null));
                }
            }



            for( int i = 0; i < dataItems.Count; i++ )
            {
                DataItem item = dataItems[i];
                if (item == null) continue;

                if (item.DataItemLabel == CellMaskLabel) continue;

                // The same gap test decides whether the mask is passed, so unselected cells come
                // out as empty fields.
                DataItem maskItem = (arSelection != null && arSelection.Count > 0 && rcSelection.Width * rcSelection.Height > arSelection.Count && this.bExportCopyMask) ? this.GetDataItem(CellMaskLabel) : null;

                if (item.ContainsData())
                {
                    strOut.AppendLine(item.DataToString(rcSelection, maskItem));
                }
            }

            strOutput = strOut.ToString();
            return true;
        }

        /// <summary>
        /// Shows a message and returns when nothing is selected, since there is no area to copy.
        /// </summary>
        public void CopyDataItemsToClipboard(List<DataItem> dataItems, List<Point> arSelection)
        {
            if (arSelection == null || arSelection.Count < 1)
            {
                MessageBox.Show("No data was selected for coping to clipboard.", "Copy Data to Clipboard");
                return;
            }

            // Any exception from building the text or setting the clipboard is swallowed, so a
            // failed copy reports nothing.
            try
            {
                string strOut = "";
                if (GenerateOutputString(dataItems, arSelection, out strOut))
                {
                    System.Windows.Forms.Clipboard.SetText(strOut);
                }
            }
            catch { }
        }


        /// <summary>
        /// With no selection, the paste is anchored at row 0, column 0 of the whole grid.
        /// </summary>
        public PasteHandlerResult ProcessClipboard()
        {
            return ProcessClipboard(null);
        }




        /// <summary>
        /// Runs the paste steps in order: clear the items, read the clipboard text into CSV blocks,
        /// find header rows, split into DataBlocks, map them to items, and prompt for unknown ones.
        /// It then parses, applies the mask and checks the results. Returns eSuccess only when
        /// every item ends with eSuccess or eNoData. Items that received no block stay eNoData.
        /// </summary>
        public PasteHandlerResult ProcessClipboard(List<Point> arSelection)
        {
            
            // No matter what is the result of this method data item should be cleared first.
            ClearItemData();

            // The selection's top-left corner is where ParseDataBlock places each block, and its
            // size bounds the fit test.
            this.rcSelection = GetSelectionRect(arSelection);

            if (!System.Windows.Forms.Clipboard.ContainsText())
            {
                MessageBox.Show("No apppropriate data in clipboard.", "Paste from Clipboard");
                return PasteHandlerResult.eNoClipboardText;
            }


            CSVReaderWriter csvClipboard = new CSVReaderWriter();
            csvClipboard.LookForBlockSize = true;

            try
            {
                if (!csvClipboard.ReadClipboard())
                {
                    return PasteHandlerResult.eFail;
                }

                // A clipboard that reads but yields no blocks is reported separately from a read
                // failure.
                if (csvClipboard.Blocks.Length == 0)
                {
                    return PasteHandlerResult.eNoDetectedBlocks;
                }

                // look for any block that meet the criteria for header as
                // determined "IsDataItem()"
                ProcessBlockHeaders(csvClipboard);

                List<DataBlock> arDataBlocks = new List<DataBlock>();
                DeconstructBlocks(csvClipboard, arDataBlocks);

                Hashtable hshDataBlockToDataItem = CreateMapBlockLookupHash(arDataBlocks);
                if (hshDataBlockToDataItem == null)
                {
                    return PasteHandlerResult.eFail;
                }

                // Without the prompt, unknown blocks keep a null item and are skipped by the parse
                // loop below.
                if (this.bPromptUserSelectUnknownDataItem)
                {
                    DialogResult dlgResult = UserSelectUnknownDataBlock(hshDataBlockToDataItem);

                    if (dlgResult == DialogResult.Abort)
                    {
                        return PasteHandlerResult.eUserCancel;
                    }
                }

                foreach (DictionaryEntry entry in hshDataBlockToDataItem)
                {
                    if (entry.Key == null) continue;

                    DataBlock block = entry.Key as DataBlock;
                    DataItem item = entry.Value as DataItem;
                    if (item != null)
                    {
                        // The outcome is read back from each item's PasteResult in the check
                        // below.
                        item.ParseDataBlock(block, rcSelection);
                    }
                    
                }


                // Only a mask that pasted successfully is applied. It blanks the cells of every
                // other item that the copied selection did not include.
                DataItem maskItem = this.GetDataItem(CellMaskLabel);
                if (maskItem != null && maskItem.PasteResult == PasteHandlerResult.eSuccess)
                {
                    for (int i = 0; i < this.DataItems.Count; i++)
                    {
                        DataItem item = this.DataItems[i];
                        if (item != null && item != maskItem)
                        {
                            item.ApplyDataMask(maskItem);
                        }
                    }

                }

                int nSuccess = 0;
                int nNoData = 0;
                // Items are checked in list order, and the first type or fit failure is returned
                // at once, so later failures go unreported.
                for (int i= 0; i < this.arDataItems.Count; i++)
                {
                    DataItem item = this.arDataItems[i]; 
                    if (item != null)
                    {
                        if (item.PasteResult == PasteHandlerResult.eSuccess) nSuccess++;
                        if (item.PasteResult == PasteHandlerResult.eNoData) nNoData++;
                        
                        if (item.PasteResult == PasteHandlerResult.eFailedTypeCast)
                        {
                            if (!bSilent)
                            {
                                string strMsg = "The data for item " + item.DataItemLabel + " failed to convert to the specified type.";
                                MessageBox.Show(strMsg, "Paste Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return item.PasteResult;
                        }

                        if (item.PasteResult == PasteHandlerResult.eFailedFitTest)
                        {
                            if (!bSilent)
                            {
                                string strMsg = "The data for item " + item.DataItemLabel + " does not fit in the available region.";
                                MessageBox.Show(strMsg, "Paste Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return item.PasteResult;
                        }

                    }
                }
                // At this point, any item whose result is neither eSuccess nor eNoData makes the
                // whole paste fail.
                if (nSuccess + nNoData != this.arDataItems.Count)
                {
                    return PasteHandlerResult.eFail;
                }


            }
            catch
            {
                // Any exception in the steps above ends as eFail. Items parsed before the
                // exception keep their data.
                return PasteHandlerResult.eFail;
            }



            return PasteHandlerResult.eSuccess;
        }

        /// <summary>
        /// Called by the MaxDataGridSize setter. Resizing each item also clears its data.
        /// </summary>
        private void SetDataItemGridSizes()
        {
            for (int i = 0; i < this.arDataItems.Count; i++)
            {
                DataItem item = arDataItems[i];
                if (item != null)
                {
                    item.DataGridSize = szMaxDataGridSize;
                }
            }
        }



        /// <summary>
        /// Returns the first item in list order whose label or alias matches. With CaseSensitive
        /// off, the label is compared upper-cased, and aliases follow IsLabelAlias.
        /// </summary>
        public DataItem GetDataItem(string szDataLabel)
        {
            for (int i = 0; i < this.arDataItems.Count; i++)
            {
                DataItem item = arDataItems[i];
                if (item != null)
                {
                    if (item.CaseSensitive)
                    {
                        if (item.DataItemLabel == szDataLabel || item.IsLabelAlias(szDataLabel)) return item;
                    }
                    else
                    {
                        if (item.DataItemLabel.ToUpper() == szDataLabel.ToUpper() || item.IsLabelAlias(szDataLabel)) return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the existing item when the label already matches one by label or alias, so no
        /// duplicate is added. A new item gets the current MaxDataGridSize.
        /// </summary>
        public DataItem AddDataItem(string szDataLabel)
        {
            DataItem item = GetDataItem(szDataLabel);
            if (item != null) return item;
            
            DataItem tmpItem = new DataItem(szDataLabel);
            tmpItem.DataGridSize = this.szMaxDataGridSize;
            arDataItems.Add(tmpItem);
            return tmpItem;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container along with the component.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion




    }
}
