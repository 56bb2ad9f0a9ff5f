/*
 * Tests the matrix grid and microplate controls by driving them as a user or host would. BlueToRed
 * builds a two-stop colour generator that several tests share, Raise calls a control's non-public
 * mouse handlers through reflection, and Find locates a nested child control. The cases cover
 * value-to-colour lookup, a grid drawn to a bitmap and then clicked, global-to-tile mapping in a
 * multi-grid, well hit-testing on a plate, and block moves in the column order form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.VelnoRia.MatrixUI;
using Pelmemex.VelnoRia.UIControls;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    public class UIControlsTests
    {
        /// <summary>
        /// Builds a generator with a blue stop and a red stop spread over [min, max] in the given
        /// number of colours, with Black for invalid values. With 0..10 and 2 colours, the tests
        /// expect 2 to map to blue and 7 to red.
        /// </summary>
        private static ColorLookupTableGenerator BlueToRed(float min, float max, int colors)
        {
            ColorLookupTableGenerator gen = new ColorLookupTableGenerator();
            gen.MinValue = min;
            gen.MaxValue = max;
            gen.NumberOfColors = colors;
            gen.InvalidColor = Color.Black;
            gen.ColorArray.Add(new ColorLookupTableGenerator.SerializableColor(Color.Blue));
            gen.ColorArray.Add(new ColorLookupTableGenerator.SerializableColor(Color.Red));
            return gen;
        }

        /// <summary>
        /// Finds the non-public Control instance method that takes a single MouseEventArgs and
        /// invokes it on the control, so the control's own override handles the event. An unknown
        /// method name makes GetMethod return null, and the Invoke then throws.
        /// </summary>
        private static void Raise(Control control, string method, MouseEventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Depth-first search in Controls order: each child is tested before its own subtree, and
        /// the first match wins. Returns null when no descendant has type T.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    return (T)c;
                T found = Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void ColourTableMapsValuesToBandsAndInvalidSlots()
        {
            MatrixGridCtrl ctrl = new MatrixGridCtrl();
            // The valid range 0..40 is wider than the generator's 0..10. The asserts show that 30
            // lies inside the valid range and takes the last colour, red, while -1 and 45 fall
            // outside it and get the invalid colour, Black.
            ctrl.ValidDataRangeMin = 0f;
            ctrl.ValidDataRangeMax = 40f;
            ctrl.SetColorTableFromGenerator(BlueToRed(0f, 10f, 2));

            Assert.Equal(Color.Blue.ToArgb(), ctrl.GetColorLookup(2f).color.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ctrl.GetColorLookup(7f).color.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ctrl.GetColorLookup(30f).color.ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ctrl.GetColorLookup(-1f).color.ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ctrl.GetColorLookup(45f).color.ToArgb());

            ctrl.InitMatrixArray(2, 1);
            MatrixCell cell = new MatrixCell();
            cell.Value = 8f;
            // The cell is coloured with the current table when it is set, so a value of 8 comes
            // back red.
            ctrl.SetCell(1, 0, cell);
            Assert.Equal(Color.Red.ToArgb(), ctrl.GetCell(1, 0).CellColor.ToArgb());
        }

        [Fact]
        public void DiscreteHueTableGivesPureHues()
        {
            MatrixGridCtrl ctrl = new MatrixGridCtrl();
            // Three pure hues, one per unit band. The midpoints 0.5, 1.5 and 2.5 read red, green
            // and blue.
            ctrl.GenerateColorTable(3);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ctrl.GetColorLookup(0.5f).color.ToArgb());
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), ctrl.GetColorLookup(1.5f).color.ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), ctrl.GetColorLookup(2.5f).color.ToArgb());
        }

        [Fact]
        public void MatrixGridUIShowsValuesAndSelectsClickedCell()
        {
            using (Form form = new Form())
            {
                MatrixGridUI ui = new MatrixGridUI();
                ui.Dock = DockStyle.Fill;
                form.ClientSize = new Size(600, 400);
                form.Controls.Add(ui);
                // The form is shown so that Dock.Fill gives the grid a real size before it is
                // drawn or clicked.
                form.Show();

                ui.InitMatrixArray(3, 2);
                MatrixCell low = new MatrixCell();
                low.Value = 1f;
                MatrixCell high = new MatrixCell();
                high.Value = 9f;
                ui.SetCell(0, 0, low);
                ui.SetCell(2, 1, high);
                // The table is loaded after the cells are set. The drawn pixels below confirm that
                // existing cells are recoloured after RefreshGrid.
                ui.LoadColorTableFromGenerator(BlueToRed(0f, 10f, 2));
                ui.RefreshGrid();

                MatrixGrid grid = Find<MatrixGrid>(ui);
                Assert.NotNull(grid);
                // The centre of cell (c, r) is at (c*w + w/2, r*h + h/2). For cell (2,1) with
                // 20x20 cells that is (50,30), the same point used for the click below.
                Size cs = grid.GridCtrl.CellSize;
                using (Bitmap bmp = new Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(bmp, new Rectangle(0, 0, grid.Width, grid.Height));
                    Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(cs.Width / 2, cs.Height / 2).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(2 * cs.Width + cs.Width / 2, cs.Height + cs.Height / 2).ToArgb());
                }

                MatrixCell selected = null;
                ui.CellSelected += (s, e) => selected = e.HitCell;
                Point pt = new Point(2 * cs.Width + cs.Width / 2, cs.Height + cs.Height / 2);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
                // Down then up are raised with identical arguments, as in a real click at one
                // point.
                Raise(grid, "OnMouseDown", click);
                Raise(grid, "OnMouseUp", click);

                Assert.Same(high, selected);
                ArrayList selection = ui.GetSelection();
                Assert.Single(selection);
                Assert.Same(high, selection[0]);

                // fitted to the height, a matrix of more rows than columns keeps every row in view
                ui.InitMatrixArray(2, 6);
                ui.FitToHeight();
                // The failure message shows the cell size against the client size.
                Assert.True(6 * grid.GridCtrl.CellSize.Height <= grid.ClientSize.Height, grid.GridCtrl.CellSize + " in " + grid.ClientSize);
            }
        }

        [Fact]
        public void MultiGridPutsMatrixCellsIntoTheirTiles()
        {
            MatrixGridUI ui = new MatrixGridUI();
            // The view is two tiles across and one down, each 3x2. Global column 4 lands in tile
            // 4/3 = 1 at local column 4-3 = 1, and the row stays 1.
            ui.ConfigureMultiGridView(new Size(2, 1), new Size(3, 2));
            ui.InitMatrixArray(6, 2);
            MatrixCell cell = new MatrixCell();
            cell.Value = 5f;
            ui.SetCell(4, 1, cell);

            Assert.Same(cell, ui.MultiGrid.GetMatrixGrid(1).MatrixCtrl.GetCell(1, 1).Cell);
            Assert.Same(cell, ui.GetCell(4, 1));

            int column = -1, row = -1;
            ui.CellSelected += (s, e) => { column = e.column; row = e.row; };
            // Selecting in tile 1's own control must report global coordinates: local (1,1) in
            // tile 1 becomes column 4, row 1.
            ui.MultiGrid.GetMatrixGrid(1).MatrixCtrl.Select(ui.MultiGrid.GetMatrixGrid(1).MatrixCtrl.GetCell(1, 1), false);
            Assert.Equal(4, column);
            Assert.Equal(1, row);
        }

        [Fact]
        public void MicroplateWellClickRaisesWellClickedWithThatWell()
        {
            using (Form form = new Form())
            {
                MicroplateWidget widget = new MicroplateWidget();
                widget.PlateFormat = MicroplateFormatTypes.SBS96;
                widget.Zoom = 4f;
                widget.Dock = DockStyle.Fill;
                form.ClientSize = new Size(600, 400);
                form.Controls.Add(widget);
                form.Show();
                // Renders once before the well's DrawRect is read for the click point. The bitmap
                // itself is discarded.
                using (Bitmap bmp = new Bitmap(widget.Width, widget.Height))
                    widget.DrawToBitmap(bmp, new Rectangle(0, 0, widget.Width, widget.Height));

                UIWell target = widget.Plate.GetWell("B", 3);
                UIWell clicked = null;
                widget.WellClicked += (s, e) => clicked = e.HitWell;
                RectangleF rc = target.DrawRect;
                // Clicks the centre of the well's rectangle, with the coordinates truncated to
                // whole pixels.
                Raise(widget, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, (int)(rc.Left + rc.Width / 2), (int)(rc.Top + rc.Height / 2), 0));

                Assert.Same(target, clicked);
                Assert.Equal("B", clicked.RowIndex);
                Assert.Equal(3, clicked.ColumnIndex);
            }
        }

        // the column order form moves a selected block as one, and leaves a block already at an end where it is
        [Fact]
        public void ColumnOrderFormMovesASelectedBlockAsOne()
        {
            MatrixGridLayout layout = new MatrixGridLayout();
            // One row of four columns, so OrderedCols starts as 0,1,2,3.
            layout.MatrixCtrl.InitMatrixArray(4, 1);
            using (CustomOrderForm form = new CustomOrderForm(layout, CustomOrderForm.OrderType.Columns, null))
            {
                // Reads the form's private visible list to set the selection directly.
                ListBox visible = (ListBox)typeof(CustomOrderForm).GetField("listBoxVisible", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                // Clears the selection, selects two items, then invokes the named parameterless
                // private move method.
                Action<string, int, int> move = (method, first, second) =>
                {
                    visible.ClearSelected();
                    visible.SetSelected(first, true);
                    visible.SetSelected(second, true);
                    typeof(CustomOrderForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                };

                move("MoveSelectionUp", 0, 1);
                Assert.Equal(new[] { 0, 1, 2, 3 }, layout.MatrixCtrl.OrderedCols);
                move("MoveSelectionDown", 2, 3);
                Assert.Equal(new[] { 0, 1, 2, 3 }, layout.MatrixCtrl.OrderedCols);
                // Moving items 1 and 2 up together places them at positions 0 and 1 and pushes
                // column 0 down to position 2, giving 1,2,0,3.
                move("MoveSelectionUp", 1, 2);
                Assert.Equal(new[] { 1, 2, 0, 3 }, layout.MatrixCtrl.OrderedCols);
            }
        }
    }
}
