/*
 * Lets the user correct the chamber grid by hand over a reference image of the chip run. LoadRun
 * disposes the old image and asks the engine for the found chamber centres and the chamber size.
 * It then builds a Grid of blocks sized from those centres and moves each chamber onto its found
 * centre. ChamberAt maps a row-by-row image chamber index onto a block and a chamber of that grid.
 * Apply walks the same order to send the edited centres back, then marks the corners as placed by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.UIControls.GridViewport;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The chamber grid over the run's first reference image in a grid viewport: corners, blocks and chambers
    /// are moved with the mouse; Apply hands the chamber centres to the engine, which uses them from then on in
    /// place of the chambers it finds (CommonCommand.CMD_SetChamberLocations).
    /// </summary>
    [ModuleIdentity(GridEditView.GUID, "Chamber Grid", "Chamber positions placed by hand", "VelnoRia", ModuleType.View)]
    public class GridEditView : ChipRunView
    {
        public const string GUID = "E1C2B494-03ED-4DD5-B6C2-EED502764268";

        private Viewport m_Viewport = new Viewport();
        private Grid m_Grid;
        private int m_nColumns, m_nRows, m_nPerBlockX, m_nPerBlockY;

        public GridEditView() : base("Chamber Grid")
        {
            m_Viewport.Dock = DockStyle.Fill;
            m_Viewport.Shape = Shape.Bilinear;
            m_Viewport.EditingMode = EditingMode.Grid;
            ToolStrip strip = new ToolStrip();
            ToolStripComboBox mode = new ToolStripComboBox();
            mode.DropDownStyle = ComboBoxStyle.DropDownList;
            mode.Items.AddRange(new object[] { EditingMode.Grid, EditingMode.Block, EditingMode.Chamber, EditingMode.Panning });
            // Index 0 is Grid, matching the EditingMode set above; the index is set before the
            // handler is attached, so no event fires here.
            mode.SelectedIndex = 0;
            mode.SelectedIndexChanged += delegate { m_Viewport.EditingMode = (EditingMode)mode.SelectedItem; };
            ToolStripComboBox shape = new ToolStripComboBox();
            shape.DropDownStyle = ComboBoxStyle.DropDownList;
            shape.Items.AddRange(new object[] { Shape.Rectilinear, Shape.Bilinear, Shape.Biquadratic });
            // Index 1 is Bilinear, matching the viewport's starting Shape.
            shape.SelectedIndex = 1;
            shape.SelectedIndexChanged += delegate { m_Viewport.SetShapeToSelected((Shape)shape.SelectedItem); };
            strip.Items.Add(mode);
            strip.Items.Add(shape);
            strip.Items.Add("Constrain Chambers", null, delegate
            {
                if (m_Grid != null)
                {
                    m_Grid.ConstrainChamberCenters();
                    m_Viewport.Content.Refresh();
                }
            });
            strip.Items.Add("Apply", null, delegate { Apply(); });
            // The fill-docked viewport is added before the strip, so the strip docks first at its
            // edge and the viewport takes the space that is left.
            Controls.Add(m_Viewport);
            Controls.Add(strip);
        }

        protected override void LoadRun(ChipRun run)
        {
            Image old = m_Viewport.Image;
            // The image is detached from the viewport before it is disposed, so the viewport never
            // shows a disposed image.
            m_Viewport.Image = null;
            if (old != null)
            {
                old.Dispose();
            }
            GridResults chambers = (run == null) ? null : Get(CommonCommand.CMD_GetGridLocations) as GridResults;
            if (chambers == null)
            {
                return;
            }
            List<string> images = Get(ChipRunEngine.CMD_GetImageNames) as List<string>;
            // Prefers the first image whose name starts with the passive reference dye's name;
            // otherwise the first image is used.
            string szImage = images.Find(s => run.PassiveReferenceDye != null && s.StartsWith(run.PassiveReferenceDye.Name)) ?? images[0];
            m_Viewport.Image = GetAt(ChipRunEngine.CMD_GetImage, szImage) as Image;

            SizeF size = (SizeF)Get(CommonCommand.CMD_GetChamberSize);
            run.GetImageChamberNumberRowsAndColumns(out m_nRows, out m_nColumns);
            int blocksX = run.chipDefinition.CamberInformation.NumOfBlocks.X, blocksY = run.chipDefinition.CamberInformation.NumOfBlocks.Y;
            // Block counts come from the chip definition; when the camera is turned 90 or 270
            // degrees, the image's columns are the chip's rows, so the two counts swap.
            if (run.IsCameraRotated90or270Degrees())
            {
                int t = blocksX;
                blocksX = blocksY;
                blocksY = t;
            }
            // Example: 48 image columns in 4 blocks give 12 chambers per block across.
            m_nPerBlockX = m_nColumns / blocksX;
            m_nPerBlockY = m_nRows / blocksY;
            Point[] c = chambers.ChamberCenters;
            Point first = c[0], last = c[c.Length - 1];
            SizeF gridSize = new SizeF(last.X - first.X + size.Width, last.Y - first.Y + size.Height);
            // Block width runs from the first centre to the last chamber in the first row of the
            // first block, and block height runs to the first chamber in that block's last row,
            // each plus one chamber. For example, a first centre at x 100, c[11] at x 320 and a
            // chamber width of 10 give a block width of 230.
            SizeF blockSize = new SizeF(c[m_nPerBlockX - 1].X - first.X + size.Width, c[(m_nPerBlockY - 1) * m_nColumns].Y - first.Y + size.Height);
            // The grid is centred midway between the first and last found centres.
            PointF center = new PointF((first.X + last.X) / 2f, (first.Y + last.Y) / 2f);
            m_Grid = new Grid(blocksY, blocksX, blockSize, gridSize, center, 0f, m_nPerBlockY, m_nPerBlockX, size, false);
            for (int i = 0; i < c.Length; i++)
            {
                // The found centres replace the evenly laid-out chamber positions, one by one in
                // row-by-row image order.
                ChamberAt(i).Center = c[i];
            }
            m_Viewport.TopGraphicsEntity = m_Grid;
            m_Grid.Selected = true;
            m_Viewport.Content.Refresh();
        }

        // the chamber of image chamber i (row by row over the image)
        private Chamber ChamberAt(int i)
        {
            // Example: with 48 columns, 12 chambers per block across and 10 down, i = 130 gives x
            // 34 and y 2, which is block row 0, block column 2, chamber row 2, chamber column 10.
            int x = i % m_nColumns, y = i / m_nColumns;
            return m_Grid[y / m_nPerBlockY, x / m_nPerBlockX][y % m_nPerBlockY, x % m_nPerBlockX];
        }

        private void Apply()
        {
            if (m_Grid == null)
            {
                return;
            }
            GridResults results = new GridResults();
            // Uses the same count and row-by-row order as ChamberAt, so entry i goes back to the
            // image chamber it was loaded from.
            results.ChamberCenters = new Point[m_nColumns * m_nRows];
            for (int i = 0; i < results.ChamberCenters.Length; i++)
            {
                results.ChamberCenters[i] = Point.Round(ChamberAt(i).Center);
            }
            Set(CommonCommand.CMD_SetChamberLocations, results);
            Set(CommonCommand.CMD_SetCornersWereManuallyFound, true);
        }
    }
}
