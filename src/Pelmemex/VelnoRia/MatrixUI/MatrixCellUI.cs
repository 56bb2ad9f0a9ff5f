/*
 * Draws one matrix cell, tracks its on-screen state and groups selected cells. MatrixCellUI wraps
 * a MatrixCell and adds its own color and shape, its grid column and row, layout and draw
 * positions, and highlight, selection and invalidation flags. DrawCell paints it into a given
 * rectangle, and PopulateTooltipControl reuses DrawCell to build a small preview next to the
 * cell's tooltip lines. MatrixCellUISelection keeps a list of cell UIs, sets their selected and
 * invalidated flags as they are added or removed, and reports the rectangle that bounds all their
 * layout rectangles.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia.MatrixUI
{
	public class MatrixCellUI : ICustomTooltip
	{
		protected MatrixCell cell;
		protected CellShape shape;
		protected Color color = Color.White;

		protected bool highlighted = false;
		protected bool selected = false;
		protected bool invalidated = false;

		/// <summary>
		/// Grid position is fixed by the constructor; only getters expose it.
		/// </summary>
		protected int column;
		protected int row;

		protected Rectangle renderedRect = new Rectangle();
		protected Rectangle layoutRect = new Rectangle();

		protected Point ptDrawLocation = new Point(-1,-1);

		/// <summary>
		/// Both start at -1 until a caller assigns a draw position.
		/// </summary>
		protected int drawColumn = -1;
		protected int drawRow = -1;
		
    	
		public MatrixCellUI(int col, int row)
		{
			this.column = col;
			this.row = row;
		}
		public override string ToString()
		{
			return column + " " + row;
		}
		public MatrixCell Cell
		{
			get{return cell;}
			set{cell = value;}
		}
		public Color CellColor
		{
			get { return color; }
			set { color = value; }
		}
		public CellShape Shape
		{
			get{return shape;}
			set{shape = value;}
		}
		public Rectangle RenderedRect
		{
			get { return renderedRect; }
			set { renderedRect = value; }
		}
		public Rectangle LayoutRect
		{
			get { return layoutRect; }
			set { layoutRect = value; }
		}
		public Point DrawLocation
		{
			get{return ptDrawLocation;}
			set{ptDrawLocation = value;}
		}

		public bool Highlighted
		{
			get { return highlighted; }
			// Setting it, even to the same value, also sets Invalidated, so anything checking that
			// flag sees the cell as needing a repaint.
			set
			{
				highlighted = value;
				Invalidated = true;
			}
		}
		public bool Selected
		{
			get{return selected;}
			set
			{
				selected = value;
				Invalidated = true;
			}
		}
		public bool Invalidated
		{
			get{return invalidated;}
			set{invalidated = value;}
		}
		
		public int Column
		{
			get { return column;}
		}
		public int Row
		{
			get { return row;}
		}

		public int DrawColumn
		{
			get { return drawColumn; }
			set { drawColumn = value;}
		}
		public int DrawRow
		{
			get { return drawRow; }
			set { drawRow = value; }
		}

		/// <summary>
		/// Draws the cell into a 32 by 32 bitmap used as the tip image, then appends each tooltip
		/// entry to the list box; Cell must be set, and every entry must be a string or the cast
		/// throws.
		/// </summary>
		public void PopulateTooltipControl(TooltipForm form)
		{
			Bitmap bmp = new Bitmap(32,32);
			Graphics g = Graphics.FromImage(bmp);
			DrawCell(g, new Rectangle(0,0,32,32));
			form.TipImage = bmp;
			for (int k = 0; k < cell.ToolTips.Count; k++)
			{
				string str = (string)cell.ToolTips[k];
				form.TipListBox.Items.Add(str);
			}
		}

		//rc is the cell's rect
		public void DrawCell(Graphics gc, Rectangle rc)
		{
			// A null Graphics returns without drawing; Cell, by contrast, must be non-null because
			// its flags are read next.
			if (gc == null)
			{
				return;
			}
			MatrixCellUI cell = this;
			// With specified colors the rectangle is cut into vertical strips, one per color, from
			// left to right; an empty color list paints nothing.
			if (cell.Cell.UseSpecifiedColors)
			{
				int l = rc.Left;
				int dx = rc.Width;
				// The width is made even before dividing, and the spare pixel goes to the first
				// strip. Example: width 9 with two colors gives dx 8 and w 4, so the strips are 5
				// and 4 pixels and fill all 9.
				if (dx % 2 == 1)
				{
					dx--;
				}
				for (int i = 0; i < cell.Cell.SpecifiedColors.Count; i++)
				{
					Color c = cell.Cell.SpecifiedColors[i];
					int w = dx / cell.Cell.SpecifiedColors.Count;
					if (i == 0 && rc.Width % 2 == 1)
					{
						w++;
					}
					Rectangle r = new Rectangle(l, rc.Top, w, rc.Height);
					l += w;
					Brush bshColor = new SolidBrush(c);

					// Shape comes from this UI object, not from Cell.Shape; any shape other than
					// Rect, Circle or Diamond leaves the strip unpainted.
					if (cell.Shape == CellShape.Rect)
					{
						gc.FillRectangle(bshColor, r);
					}
					else if (cell.Shape == CellShape.Circle)
					{
						// Shrinking by one pixel on each side makes the ellipse two pixels
						// narrower and shorter than its box.
						Rectangle rcC = r;
						rcC.Inflate(-1, -1);
						gc.FillEllipse(bshColor, rcC);
					}
					else if (cell.Shape == CellShape.Diamond)
					{

						System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();
						// The four lines join the midpoints of the top, left, bottom and right
						// edges, giving a diamond inscribed in the strip.
						pth.AddLine(r.Left + r.Width / 2, r.Top, r.Left, r.Top + r.Height / 2);
						pth.AddLine(r.Left, r.Top + r.Height / 2, r.Left + r.Width / 2, r.Bottom);
						pth.AddLine(r.Left + r.Width / 2, r.Bottom, r.Right, r.Top + r.Height / 2);
						pth.AddLine(r.Right, r.Top + r.Height / 2, r.Left + r.Width / 2, r.Top);
						gc.FillPath(bshColor, pth);
					}
					bshColor.Dispose();
				}
			}
			else
			{
				// The single-color path uses CellColor, which starts white, with InvalidOverride
				// forcing black.
				Color cellColor = cell.CellColor;
				if (cell.Cell.InvalidOverride)
				{
					cellColor = Color.Black;
				}
				Brush bsh = new SolidBrush(cellColor);
				if (cell.Shape == CellShape.Rect)
				{
					gc.FillRectangle(bsh, rc);
				}
				else if (cell.Shape == CellShape.Circle)
				{
					Rectangle rcC = rc;
					rcC.Inflate(-1, -1);
					gc.FillEllipse(bsh, rcC);
				}
				else if (cell.Shape == CellShape.Diamond)
				{
					System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();
					pth.AddLine(rc.Left + rc.Width / 2, rc.Top, rc.Left, rc.Top + rc.Height / 2);
					pth.AddLine(rc.Left, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Bottom);
					pth.AddLine(rc.Left + rc.Width / 2, rc.Bottom, rc.Right, rc.Top + rc.Height / 2);
					pth.AddLine(rc.Right, rc.Top + rc.Height / 2, rc.Left + rc.Width / 2, rc.Top);
					gc.FillPath(bsh, pth);
				}
				bsh.Dispose();
			}
		}
	}
	public class MatrixCellUISelection
	{
		ArrayList arCells = new System.Collections.ArrayList();

		public MatrixCellUISelection()
		{
		}
		/// <summary>
		/// Starts the selection with one cell and marks it selected.
		/// </summary>
		public MatrixCellUISelection(MatrixCellUI cell)
		{
			cell.Selected = true;
			cell.Invalidated = true;
			arCells.Add(cell);
		}
		public ArrayList Cells
		{
			get{return arCells;}
		}
		public void AddCell(MatrixCellUI cell)
		{
			cell.Selected = true;
			cell.Invalidated = true;
			arCells.Add(cell);
		}
		/// <summary>
		/// Contains and Remove compare with Equals, which MatrixCellUI does not override, so only
		/// the same instance matches; a cell not in the list is left untouched and false is
		/// returned.
		/// </summary>
		public bool RemoveCell(MatrixCellUI cell)
		{
			if(arCells.Contains(cell))
			{
				cell.Selected = false;
				cell.Invalidated = true;
				arCells.Remove(cell);
				return true;
			}
			return false;
		}
		private void InvalidateSelection()
		{
			for(int i=0; i<arCells.Count; i++)
			{
				MatrixCellUI cell = (MatrixCellUI)arCells[i];
				if(cell != null)
				{
					cell.Invalidated = true;
				}
			}
		}
		/// <summary>
		/// Unselects and invalidates every listed cell, then empties the list.
		/// </summary>
		private void ClearSelection()
		{
			for(int i=0; i<arCells.Count; i++)
			{
				MatrixCellUI cell = (MatrixCellUI)arCells[i];
				if(cell != null)
				{
					cell.Invalidated = true;
					cell.Selected = false;
				}
			}
			arCells.Clear();
		}
		/// <summary>
		/// Union of the layout rectangles of the listed cells, grown from the first entry's bounds.
		/// Example: (0,0,10,10) and (20,5,10,10) give left 0, top 0, right 30 and bottom 15, so
		/// (0,0,30,15). An empty selection yields (0,0,0,0).
		/// </summary>
		public Rectangle LayoutRect
		{
			get
			{
				int t = 0;
				int b = 0;
				int l = 0;
				int r = 0;
				for(int i=0; i<arCells.Count; i++)
				{
					MatrixCellUI cell = (MatrixCellUI)arCells[i];
					if(cell != null)
					{
						if(i == 0)
						{
							 t = cell.LayoutRect.Top;
							 l = cell.LayoutRect.Left;
							 r = cell.LayoutRect.Right;
							 b = cell.LayoutRect.Bottom;

						}
						else
						{
							if(cell.LayoutRect.Top < t)
							{
								t = cell.LayoutRect.Top;
							}
							if(cell.LayoutRect.Left < l)
							{
								l = cell.LayoutRect.Left;
							}
							if(cell.LayoutRect.Right > r)
							{
								r = cell.LayoutRect.Right;
							}
							if(cell.LayoutRect.Bottom > b)
							{
								b = cell.LayoutRect.Bottom;
							}
						}
					}
				}

				Rectangle rcReturn = new Rectangle(l,t,r-l,b-t);
				return rcReturn;
			}
		}
	}
}
