/*
 * Parses tab-separated clipboard text into blocks of string rows and gives access to each block's
 * fields by header name. ReadClipboard feeds ReadText, which starts a new block after each blank
 * line or, with LookForBlockSize, after a sized block's stated number of rows. Each CSVReaderBlock
 * keeps a jagged grid, and its NumberOfHeaders, DataLayout and HeaderIndex decide which rows or
 * columns are headers and how data indexes map to grid cells. TestBlockHeaders rates how well a
 * block's headers match a wanted list, and GetBlockHeaderCount counts the blocks that match well.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Splits delimited text (the clipboard) into blocks separated by blank lines. A block is a grid
    /// of cells whose first rows (Horizontal) or first columns (Vertical, Transpose) are headers.
    /// </summary>
    public class CSVReaderWriter
    {
        /// <summary>
        /// Only Horizontal puts headers in rows; Vertical and Transpose are both read with headers
        /// in columns.
        /// </summary>
        public enum Layout
        {
            Horizontal,
            Vertical,
            Transpose
        }

        /// <summary>
        /// Ordered from weakest to strongest, which the &gt;= test in GetBlockHeaderCount depends
        /// on.
        /// </summary>
        public enum Confidence
        {
            None,
            Low,
            High,
            Abs
        }

        private List<CSVReaderBlock> blocks = new List<CSVReaderBlock>();
        private bool lookForBlockSize;

        /// <summary>
        /// A block whose first line is "label, height, width" takes exactly that many following
        /// lines, blank ones included (as CopyPasteHandler writes irregular selections).
        /// </summary>
        public bool LookForBlockSize
        {
            get { return lookForBlockSize; }
            set { lookForBlockSize = value; }
        }

        /// <summary>
        /// Returns a copy, so changing the returned array does not change the blocks.
        /// </summary>
        public CSVReaderBlock[] Blocks { get { return blocks.ToArray(); } }

        public void AddBlock(CSVReaderBlock block)
        {
            blocks.Add(block);
        }

        /// <summary>Reads the clipboard text as tab-separated blocks.</summary>
        public bool ReadClipboard()
        {
            if (!Clipboard.ContainsText())
            {
                return false;
            }
            // Blocks are appended to any already read; nothing is cleared first.
            ReadText(Clipboard.GetText(), '\t');
            return true;
        }

        private void ReadText(string text, char delimiter)
        {
            // Windows line ends become single breaks, while a lone carriage return stays in the
            // cell text. Splitting always yields at least one cell per line.
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            CSVReaderBlock block = null;
            int sizedRows = 0;
            foreach (string line in lines)
            {
                string[] cells = line.Split(delimiter);
                // Inside a sized block every line is taken as it is, blank ones included, and the
                // block closes after its last row even with no blank line following.
                if (sizedRows > 0)
                {
                    block.AddRow(cells);
                    sizedRows--;
                    if (sizedRows == 0)
                    {
                        block = null;
                    }
                    continue;
                }
                // A whitespace-only line ends the block; runs of blank lines create no empty
                // blocks.
                if (line.Trim().Length == 0)
                {
                    block = null;
                    continue;
                }
                int height, width;
                if (block == null)
                {
                    block = new CSVReaderBlock();
                    blocks.Add(block);
                    // Example with LookForBlockSize on: the lines "A\t2\t3", "x\ty", "", "z" give
                    // a block with rows [A], [x, y] and [""], and then "z" starts a new block. The
                    // size line keeps only its label.
                    if (lookForBlockSize && cells.Length == 3 && int.TryParse(cells[1], out height) && int.TryParse(cells[2], out width))
                    {
                        block.AddRow(new string[] { cells[0] });
                        sizedRows = height;
                        // A height of 0 leaves a block that holds just the label.
                        if (sizedRows == 0)
                        {
                            block = null;
                        }
                        continue;
                    }
                }
                block.AddRow(cells);
            }
        }

        /// <summary>Number of blocks whose headers match the given ones with High confidence or better.</summary>
        public int GetBlockHeaderCount(int headerIndex, Layout layout, string[] headers)
        {
            int count = 0;
            foreach (CSVReaderBlock block in blocks)
            {
                if (block.TestBlockHeaders(headerIndex, layout, headers) >= Confidence.High)
                {
                    count++;
                }
            }
            return count;
        }

        public class CSVReaderBlock
        {
            private List<List<string>> rows = new List<List<string>>();
            private Layout dataLayout = Layout.Horizontal;
            private int numberOfHeaders;
            private int headerIndex;

            public Layout DataLayout { get { return dataLayout; } set { dataLayout = value; } }
            public int NumberOfHeaders { get { return numberOfHeaders; } set { numberOfHeaders = value; } }

            /// <summary>The header row (or column) whose names the named accessors use.</summary>
            public int HeaderIndex { get { return headerIndex; } set { headerIndex = value; } }

            private bool HeadersInRows { get { return dataLayout == Layout.Horizontal; } }

            public int NumberDataRows
            {
                // Header rows are subtracted, with the result floored at 0; when headers are in
                // columns, every row holds data.
                get { return HeadersInRows ? Math.Max(0, rows.Count - numberOfHeaders) : rows.Count; }
                set
                {
                    // The setter only grows the grid and never removes rows; for example, with 2
                    // header rows, setting 3 makes sure grid row 4 exists.
                    if (value > 0)
                    {
                        Cell(HeadersInRows ? numberOfHeaders + value - 1 : value - 1, 0);
                    }
                }
            }

            public int NumberDataColumns
            {
                get
                {
                    int width = 0;
                    // The width is that of the longest data row; the header columns are then taken
                    // off when headers run down the side.
                    for (int r = HeadersInRows ? numberOfHeaders : 0; r < rows.Count; r++)
                    {
                        width = Math.Max(width, rows[r].Count);
                    }
                    return HeadersInRows ? width : Math.Max(0, width - numberOfHeaders);
                }
                set
                {
                    // Pads every existing row out to the requested width; for example, with one
                    // header column, a value of 4 makes each row reach index 4. No rows are added
                    // and none is cut.
                    for (int r = 0; r < rows.Count; r++)
                    {
                        Cell(r, HeadersInRows ? value - 1 : numberOfHeaders + value - 1);
                    }
                }
            }

            internal void AddRow(string[] cells)
            {
                rows.Add(new List<string>(cells));
            }

            /// <summary>Grows the grid to hold (r, c) and returns that row.</summary>
            private List<string> Cell(int r, int c)
            {
                // Missing rows are added empty, and the row is then padded with empty strings up
                // to column c.
                while (rows.Count <= r)
                {
                    rows.Add(new List<string>());
                }
                List<string> row = rows[Math.Max(r, 0)];
                while (row.Count <= c)
                {
                    row.Add("");
                }
                return row;
            }

            private string Get(int r, int c)
            {
                // Out of range gives null, which callers use to tell a missing cell from an empty
                // one.
                if (r < 0 || r >= rows.Count || c < 0 || c >= rows[r].Count)
                {
                    return null;
                }
                return rows[r][c];
            }

            private void DataPosition(int r, int c, out int row, out int col)
            {
                // Data indexes skip the header rows or header columns; for example, with 2 headers
                // and Horizontal, data (0, 3) maps to grid (2, 3).
                row = HeadersInRows ? numberOfHeaders + r : r;
                col = HeadersInRows ? c : numberOfHeaders + c;
            }

            /// <summary>Data row (or column) index of the named field, or -1.</summary>
            private int FindHeader(string name)
            {
                // With headers in rows, the fields are the cells of row headerIndex; otherwise the
                // fields are the rows, and column headerIndex holds their names. Names are trimmed
                // and compared ignoring case, and the first match wins.
                int count = HeadersInRows ? (headerIndex < rows.Count ? rows[headerIndex].Count : 0) : rows.Count;
                for (int i = 0; i < count; i++)
                {
                    string header = HeadersInRows ? Get(headerIndex, i) : Get(i, headerIndex);
                    if (header != null && string.Compare(header.Trim(), name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return i;
                    }
                }
                return -1;
            }

            public bool GetDataItem(int r, int c, out string value)
            {
                int row, col;
                DataPosition(r, c, out row, out col);
                // A missing cell reads as an empty string, but the method returns false.
                value = Get(row, col) ?? "";
                return Get(row, col) != null;
            }

            /// <summary>Value of the named field in data record <paramref name="index"/>.</summary>
            public bool GetDataItem(string header, int index, ref string value)
            {
                // On any failure, value keeps what the caller passed in.
                int field = FindHeader(header);
                if (field < 0)
                {
                    return false;
                }
                string cell = HeadersInRows ? Get(numberOfHeaders + index, field) : Get(field, numberOfHeaders + index);
                if (cell == null)
                {
                    return false;
                }
                value = cell;
                return true;
            }

            /// <summary>Header cell at (r, c) of the block, as laid out.</summary>
            public bool GetHeaderItem(int r, int c, ref string value)
            {
                // Uses raw grid coordinates, with no header offset.
                string cell = Get(r, c);
                if (cell == null)
                {
                    return false;
                }
                value = cell;
                return true;
            }

            public void SetHeaderItem(int r, int c, string value)
            {
                // Grows the grid as needed, so this also works on an empty block.
                Cell(r, c)[c] = value;
            }

            public bool SetDataItem(string header, int index, string value)
            {
                int field = FindHeader(header);
                if (field < 0)
                {
                    return false;
                }
                int row, col;
                // The arguments are swapped for column headers so that the written cell matches
                // the one GetDataItem reads; for example, Vertical with 1 header, field 2 and
                // index 0 writes grid (2, 1).
                DataPosition(HeadersInRows ? index : field, HeadersInRows ? field : index, out row, out col);
                Cell(row, col)[col] = value;
                return true;
            }

            /// <summary>
            /// Abs: the block's headers are exactly the given ones in order; High: all given ones
            /// are present; Low: some are; None: none is.
            /// </summary>
            public Confidence TestBlockHeaders(int headerIndex, Layout layout, string[] headers)
            {
                // Uses the given headerIndex and layout, not the block's own settings.
                List<string> names = new List<string>();
                if (layout == Layout.Horizontal)
                {
                    if (headerIndex < rows.Count)
                    {
                        foreach (string cell in rows[headerIndex])
                        {
                            names.Add(cell.Trim());
                        }
                    }
                }
                else
                {
                    foreach (List<string> row in rows)
                    {
                        // Rows too short to reach the header column count as empty names.
                        names.Add(headerIndex < row.Count ? row[headerIndex].Trim() : "");
                    }
                }
                // Trailing empty names, such as those from a trailing tab, are dropped so they do
                // not stop an exact match.
                while (names.Count > 0 && names[names.Count - 1].Length == 0)
                {
                    names.RemoveAt(names.Count - 1);
                }
                int found = 0;
                // An exact order is only possible with equal counts; when the counts differ, the
                // short-circuit keeps names[i] from being read.
                bool inOrder = names.Count == headers.Length;
                for (int i = 0; i < headers.Length; i++)
                {
                    if (names.FindIndex(n => string.Compare(n, headers[i], StringComparison.OrdinalIgnoreCase) == 0) >= 0)
                    {
                        found++;
                    }
                    inOrder = inOrder && string.Compare(names[i], headers[i], StringComparison.OrdinalIgnoreCase) == 0;
                }
                // Example: for names Well, Conc, ID, the wanted list [ID, Well] gives High, [Well,
                // X] gives Low and [well, conc, id] gives Abs. An empty wanted list gives None,
                // and wanted names are not trimmed.
                if (found == 0)
                {
                    return Confidence.None;
                }
                if (found < headers.Length)
                {
                    return Confidence.Low;
                }
                return inOrder ? Confidence.Abs : Confidence.High;
            }
        }
    }
}
