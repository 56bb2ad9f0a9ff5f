/*
 * Declares the contract for a Windows Forms matrix grid view. An implementation holds a
 * column-by-row array of cells, set up from column and row counts and filled cell by cell. Each
 * MatrixCell is paired with a MatrixCellUI and colored through int-keyed color lookups or a
 * ColorLookupTableGenerator. Zoom, fit, header and selection members control the view. Callers
 * reach cells either by column and row or by model cell, and read back the selection, values and
 * rendered bitmaps.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Pelmemex.VelnoRia.Common;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.MatrixUI
{
    public interface IMatrixGridInterface
    {
        #region Public Properties

        void FitToHeight();
        void FitToWidth();
        int Zoom { get; set; }
        int MaxZoom { get; set; }
        Size BaseCellSize { get; set; }
        Size BaseCellTextSize {get;set;}
        bool AutoFitHeaders { get; set; }
        bool DrawGridLines { get; set; }
        /// <summary>
        /// These are lists of int values, and UseOrderedCols and UseOrderedRows are separate flags
        /// that are set alongside them.
        /// </summary>
        List<int> OrderedCols { get; set; }
        List<int> OrderedRows { get; set; }
        void AddEventHubContextItems(DataTree menuItems);
        void ClearApplicationContextMenu();
        void AppendToApplicationContextMenu(ContextMenuStrip strip);
        bool UseOrderedCols {get;set;}
        bool UseOrderedRows {get;set;}

        Size DrawMatrixSize { get; }
        Size MatrixSize { get; set; }


        #endregion
        /// <summary>
        /// Takes the column count before the row count, the same order that GetCell and SetCell
        /// use.
        /// </summary>
        void InitMatrixArray( int columns, int rows );

        void SetColorTableFromGenerator(ColorLookupTableGenerator table);
        void InvalidateAllCells();
        float ValidDataRangeMin { get; set; }
        float ValidDataRangeMax { get; set; }

        void SetCell(int col, int row, MatrixCell cell);

		void SetCellTextFitString(string str);

		int SelectCellsByTag(object Tag, MatrixCell.TagNumber tagnumber);

        Brush BackgroundBrush { get; set; }

        /// <summary>
        /// This overload and the parameterless ClearSelection are distinct members, so an
        /// implementation must supply both.
        /// </summary>
        void ClearSelection(bool bAdvise);

        void UpdateCellColor(MatrixCellUI cellUI);

        ColorLookupTableGenerator TableGenerator { get; }

        /// <summary>
        /// Lookups are keyed by int, as in SetColorLookup; ColorCodes is an untyped Hashtable, so
        /// this contract does not enforce its key and value types.
        /// </summary>
        ColorLookup GetColorLookup(int key);

        ArrayList GetValueArray();
        Color GridLineColor { get; set; }
        Color SelectBorderColor { get; set; }

        bool IsColorLookupDiscrete();

        MatrixCellUI GetCellUI(MatrixCell cell);

        MatrixCellUI GetCell(int col, int row);

        void SelectCells(ArrayList cells);

        /// <summary>
        /// Both name maps are untyped Hashtables with setters, so callers can replace either map as
        /// a whole.
        /// </summary>
        Hashtable ColumnNames { get; set; }

        Hashtable RowNames { get; set; }

        void LayoutHeaders();

        void ResetColorTable();
        ArrayList Selection { get; }
        Hashtable ColorCodes { get; }
        void SetColorLookup(int key, ColorLookup value);
		bool SaveColorTableGenerator(string strFileName);
        Color SelectBorderColor2 { get; set; }

        bool SelectCell(MatrixCell cell);
        bool ShowCellText { get; set; }
        void ClearSelection();
        void IncrementZoom();
        void DecrementZoom();
        Bitmap GetBitmapFromScreen();
        void SetZoomScale(int zoom);
        void AutoFit();
        void CenterViewOnCell(MatrixCellUI cellui);
        void EnsureCellVisible(MatrixCellUI cellui);
        void SetHeaderMinSize(string str);
        void RefreshGrid();
        void DisableDoubleBufferDrawing();
        void EnableDoubleBufferDrawing();
        Bitmap GetBitmap(bool bHideSelection);
        MatrixCellUI GetCellUnderMouse();
        bool ShowHeaderLabels { get; set; }
        bool ShowColumnHeaders { get; set; }
        bool ShowPanelColumnHeaders { get; set; }
        bool ShowRowHeaders { get; set; }
        bool ShowTitles { get; set; }

        void ClearColorCodes();
    }
}
