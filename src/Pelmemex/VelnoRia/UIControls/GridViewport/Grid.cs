/*
 * Lays out a grid of blocks, each holding a matrix of chambers, inside a quadrilateral whose
 * handles can be dragged. Children are placed by mapping their design coordinates, which lie in
 * the normalized [-1, 1] square, through a Lagrange interpolation of the current handles x. The
 * constructors fill the material handles X from the center and half sizes, copy them into x,
 * create the blocks, and then give every chamber a uniform design center; UpdateChildElements, the
 * drawing methods and UpdateChildElementsWithUniformLagrangeInterpolation later map those design
 * points. The interpolation is the nine-point LagrangeQ9 when the viewport's shape is Biquadratic,
 * and LagrangeQ4 otherwise. ConstrainChamberCenters fits nine control points to a sample of the
 * current chamber centers with a linear solve. It then snaps each chamber that strays more than a
 * quarter of its size from the fitted surface, and can report progress and stop on cancellation
 * through a BackgroundWorker.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

using DotNetMatrix;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	public class Grid : Quadrilateral
	{
		/// <summary>
		/// Fraction of the two-step span between consecutive even chamber columns at which an odd
		/// column is placed in blocks with an even block column; the other blocks use one minus
		/// this fraction.
		/// </summary>
		internal const float unevenColumnSpacingRatio = 0.39873418f;
		public int NumberOfBlockRows { get; set; }
		public int NumberOfBlockColumns { get; set; }
		/// <summary>
		/// These defaults are what the six-argument constructor passes to each Block: one chamber
		/// of empty size. Because there is a single row and column, the chamber spacing steps stay
		/// zero.
		/// </summary>
		int numberOfChamberRows = 1;
		int numberOfChamberColumns = 1;
		SizeF chamberSize = Size.Empty;

		/// <summary>
		/// Exposes the array itself, so unlike the indexer below it does not clamp indices.
		/// </summary>
		public Block[,] Block { get { return this.blocks; } }
		Block[,] blocks;
		public Block this[int row, int column]
		{
			get
			{
				// Out-of-range indices are clamped to the nearest edge block instead of throwing.
				this.ContrainsIndices(ref row, ref column);
				return blocks[row, column];
			}

			set
			{
				this.ContrainsIndices(ref row, ref column);
				blocks[row, column] = value;
			}
		}

		public override Viewport Viewport
		{
			get
			{
				return base.Viewport;
			}

			set
			{
				// After the base stores the viewport, every block gets the same one. SetShape
				// relies on this by assigning the property to itself.
				base.Viewport = value;

				// propagate the change to all the child elements
				for (int row = 0; row < this.NumberOfBlockRows; row++)
				{
					for (int column = 0; column < this.NumberOfBlockColumns; column++)
					{
						this.blocks[row, column].Viewport = base.Viewport;
					}
				}
			}
		} // property Viewport

		public PointF Center
		{
			get
			{
				// Handle 0 holds the center, read from x0 rather than from the current position x.
				return new PointF(this.x0[0].X, this.x0[0].Y);
			}

			set
			{
				this.X[0] = value;

				// update design positions
				float halfWidth = this.gridSize.Width / 2;
				float halfHeight = this.gridSize.Height / 2;

				// Rebuilding from X[0] keeps the current grid size around the new center.
				this.SetInitialHandlesMaterialCoordinates(this.X[0], halfWidth, halfHeight);
			}
		} // property Center

		public SizeF GridSize
		{
			get
			{
				return gridSize;
			}

			set
			{
				SizeF size	= value;
				gridSize.Width = size.Width;
				gridSize.Height = size.Height;

				// update design positions
				float halfWidth = gridSize.Width / 2;
				float halfHeight = gridSize.Height / 2;

				// The handles are rebuilt around the existing center X[0], so a size change keeps
				// the grid centered where it was.
				this.SetInitialHandlesMaterialCoordinates(this.X[0], halfWidth, halfHeight);
			}
		} // property GridSize

		public SizeF BlockSize
		{
			get
			{
				return blockSize;
			}

			set
			{
				blockSize = value;
			}
		} // property BlockSize

		public bool ConstrainChambersOnBackground { get; set; }

		BackgroundWorker backgroundWorker;
		public BackgroundWorker BackgroundWorker
		{
			get
			{
				return backgroundWorker;
			}
			set
			{
				backgroundWorker = value;
			}
		}

		SizeF gridSize = new SizeF(0.0f, 0.0f);
		SizeF blockSize = new SizeF(0.0f, 0.0f);

		/// <summary>
		/// Grid without explicit chamber settings: each block gets the field defaults of one
		/// chamber of empty size.
		/// </summary>
		public Grid(int	numberOfBlockRows,
					int numberOfBlockColumns,
					SizeF blockSize,
					SizeF gridSize,
					PointF center,
					float angle)
		{
			this.gridSize = gridSize;

			// set additional properties
			this.Angle = angle;
			this.NumberOfBlockRows = numberOfBlockRows;
			this.NumberOfBlockColumns = numberOfBlockColumns;

			// Material handles must exist before SetInitialHandlesMaterialCoordinates fills them
			// from the center and the half sizes.
			this.X = new PointF[10];

			this.X[0] = center;
			// Set initial handles position for material configuration.
			float halfWidth = this.gridSize.Width / 2;
			float halfHeight = this.gridSize.Height / 2;

			this.SetInitialHandlesMaterialCoordinates(this.X[0], halfWidth, halfHeight);

			// initialize the displacement vector from the design configuration
			this.u = new PointF[TotalHandles];
			this.x = new PointF[10];
			for (int i = 0; i < TotalHandles; i++)
			{
				this.x[i] = this.x0[i];
			}

			this.BlockSize = blockSize;

			// This constructor fills the block array with default blocks before the chamber layout
			// runs.
			bool unevenColumns = false;
			// Blocks must exist before the design-location step, because that step indexes each
			// block's Chambers array using the chamber counts.
			this.InitializeChildElements(unevenColumns);

			this.SetDesignLocationsForUniformLagrangeInterpolatedMaterialConfiguration(unevenColumns);
		}

		public Grid(int	numberOfBlockRows,
					int numberOfBlockColumns,
					SizeF blockSize,
					SizeF gridSize,
					PointF center,
					float angle,
					int numberOfChamberRows,
					int numberOfChamberColumns,
					SizeF chamberSize,
					bool unevenColumns)
		{
			this.gridSize = gridSize;

			// set additional properties
			this.Angle = angle;
			this.NumberOfBlockRows = numberOfBlockRows;
			this.NumberOfBlockColumns = numberOfBlockColumns;

			this.X = new PointF[10];

			this.X[0] = center;
			// Set initial handles position for material configuration.
			float halfWidth = this.gridSize.Width / 2;
			float halfHeight = this.gridSize.Height / 2;

			this.SetInitialHandlesMaterialCoordinates(this.X[0], halfWidth, halfHeight);

			// initialize the displacement vector from the design configuration
			this.u = new PointF[TotalHandles];
			this.x = new PointF[10];
			for (int i = 0; i < TotalHandles; i++)
			{
				this.x[i] = this.x0[i];
			}

			// The chamber fields are set before InitializeChildElements because that method passes
			// them to every Block constructor.
			this.numberOfChamberRows = numberOfChamberRows;
			this.numberOfChamberColumns = numberOfChamberColumns;
			this.chamberSize = chamberSize;

			this.BlockSize = blockSize;
			this.InitializeChildElements(unevenColumns);

			this.SetDesignLocationsForUniformLagrangeInterpolatedMaterialConfiguration(unevenColumns);
		}

		#region Drawing

		/// <summary>
		/// Re-places every block by mapping its DesignCenter through an interpolation of the
		/// current handles x, then recurses into the block. When the grid is rotating (dAngle
		/// beyond EPSILON), each block is also rotated about handle 0 and receives dAngle before
		/// its own update runs, so the block's children see the same increment.
		/// </summary>
		public override void UpdateChildElements(bool finalizingRotate, PointF rotationCenter)
		{
			ILagrange lagrange = null;

			// With the Biquadratic shape all nine handles shape the interpolation; any other
			// shape, or a missing viewport, falls back to LagrangeQ4.
			if (this.Viewport != null)
			{
				if (this.Viewport.Shape == Shape.Biquadratic)
					lagrange = new LagrangeQ9(this.x);
				else
					lagrange = new LagrangeQ4(this.x);
			}
			else
			{
				lagrange = new LagrangeQ4(this.x);
			}

			// Draw all the child elements of the current geometry
			for (int r = 0; r < this.NumberOfBlockRows; r++)
			{
				for (int c = 0; c < this.NumberOfBlockColumns; c++)
				{
					// Obtain to reference configuration (undeformed configuration)
					PointF X = this.blocks[r, c].DesignCenter;

					// use that to calculate the mapped position within the current
					// material configuration
					PointF x = lagrange.GetInteriorPoint(X);
					this.blocks[r, c].Center = x;

					if (Math.Abs(this.dAngle) > EPSILON)
					{
						if (!finalizingRotate)
						{
							this.blocks[r, c].RotateFromParent(this.x[0], this.dAngle);
							this.blocks[r, c].dAngle = this.dAngle;
							this.blocks[r, c].UpdateChildElements(finalizingRotate, this.x[0]);
						}
						else
						{
							// Finalizing commits the rotation: the block's angle becomes the grid
							// angle plus the increment, and its dAngle is cleared so a later
							// update does not apply it again.
							this.blocks[r, c].FinalizeRotateFromParent(this.x[0], this.dAngle);
							this.blocks[r, c].dAngle = this.dAngle;
							this.blocks[r, c].UpdateChildElements(finalizingRotate, this.x[0]);

							this.blocks[r, c].Angle = this.Angle + this.dAngle;
							this.blocks[r, c].dAngle = 0;
						}
					}
					else
					{
						this.blocks[r, c].UpdateChildElements(finalizingRotate, this.x[0]);
					}
				}
			}
		}

		/// <summary>
		/// Only the chamber design points are set here; the block design centers were already
		/// assigned in InitializeChildElements.
		/// </summary>
		protected override void SetDesignLocationsForUniformLagrangeInterpolatedMaterialConfiguration(bool unevenColumns)
		{
			// Uniform Lagrange Interpolated Material Configuration is used to interpolate the
			// rotated chamber positions
			this.SetDesignLocationsForChambers(unevenColumns);
		}

		/// <summary>
		/// Define where the Langrange interpolated referential points are located
		/// </summary>
		void SetDesignLocationsForChambers(bool unevenColumns)
		{
			// 1. get the size of the design element
			SizeF unitCellSize = new SizeF(this.blockSize.Width / this.gridSize.Width,
											this.blockSize.Height / this.gridSize.Height);

			// 2. get half side
			float da = unitCellSize.Width;
			// da and db are half a block's width and height in the normalized square. That square
			// spans 2 units across the grid size, so the half side is blockSize / gridSize.
			float db = unitCellSize.Height;

			// 3. get the top left corner of the unit cell
			float x = (-1.0f) + da;
			// The first block center sits one half side in from the -1 edge. For example, a grid
			// width of 100 and a block width of 20 give da = 0.2 and x = -0.8.
			float y = (-1.0f) + db;

			// 4. get the incremental steps for x and y
			float dx = 0;
			// The step puts the last block center at 1 - da. With three columns, 2 * (1 - 0.2) / 2
			// = 0.8 gives centers at -0.8, 0 and 0.8; a single column keeps dx at zero.
			if (this.NumberOfBlockColumns > 1)
				dx = (2 * (1 - unitCellSize.Width) / (this.NumberOfBlockColumns - 1));

			float dy = 0;
			if (this.NumberOfBlockRows > 1)
				dy = (2 * (1 - unitCellSize.Height) / (this.NumberOfBlockRows - 1));

			// 5. get the half side of the chamber
			SizeF chamberUnitCellSize = new SizeF(this.chamberSize.Width / this.gridSize.Width,
							this.chamberSize.Height / this.gridSize.Height);

			// da1 and db1 are a chamber's half width and height in the same normalized units as da
			// and db.
			float da1 = chamberUnitCellSize.Width;
			float db1 = chamberUnitCellSize.Height;

			// A single chamber row or column gets a zero step.
			float dx1 = 0.0f;
			// Chambers span their block from one chamber half side inside the left edge to one
			// half side inside the right edge, so the step is 2 * (da - da1) spread over columns -
			// 1.
			if (this.numberOfChamberColumns > 1)
				dx1 = 2.0f * (da - da1) / (this.numberOfChamberColumns - 1);
			float dy1 = 0.0f;
			if (this.numberOfChamberRows > 1)
				dy1 = 2.0f * (db - db1) / (this.numberOfChamberRows - 1);

			float dxw = 0.0f;
			float dxn = 0.0f;
			// dxw + dxn equals 2 * dx1, so an odd column is moved within the two-step span and the
			// next even column stays on the uniform pitch.
			if (unevenColumns)
			{
				dxw = dx1 * 2.0f * unevenColumnSpacingRatio;
				dxn = dx1 * 2.0f * (1.0f - unevenColumnSpacingRatio);
			}


			// now move through the blocks and add the chamber rows and columns
			for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
			{
				for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
				{
					Block block = this.blocks[blockRow, blockColumn];
					float bx = x + (dx * blockColumn);
					float by = y + (dy * blockRow);

					bool isWide = true;
					if (unevenColumns)
					{
						// With uneven columns, blocks in even block columns use dxw and blocks in
						// odd ones use dxn.
						isWide = ((blockColumn % 2) == 0);
					}

					// then loop through the chambers at the center of a block
					float x1 = bx - da + da1;
					// x1, y1 is the first chamber center: the block's left and top edges (bx - da,
					// by - db) moved inward by one chamber half side.
					float y1 = by - db + db1;

					for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
					{
						for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
						{
							float cx = 0.0f;
							if (unevenColumns)
							{
								int modValue = chamberColumn % 2;
								if (modValue == 0)
								{
									cx = x1 + (dx1 * chamberColumn);
								}
								else
								{
									float xPlus = isWide ? dxw : dxn;
									// An odd column is placed relative to the even column before
									// it, not relative to its own uniform slot.
									cx = x1 + (dx1 * (chamberColumn - 1)) + xPlus;
								}
							}
							else
							{
								cx = x1 + (dx1 * chamberColumn);
							}

							float cy = y1 + (dy1 * chamberRow);
							Chamber chamber = block.Chambers[chamberRow, chamberColumn];
							// Only the normalized design point is stored; chamber positions change
							// only when a caller maps this point through an interpolation.
							chamber.UniformDesignCenter = new PointF(cx, cy);
						}
					}
				}
			}
		} // SetDesignLocationsForChambers()


        /// <summary>
        /// Clamps first to 0 and then to count - 1. With 3 rows, row -2 becomes 0 and row 5 becomes
        /// 2.
        /// </summary>
        void ContrainsIndices(ref int row, ref int column)
		{
			// to avoid invalid array index exceptions
			row = Math.Max(0, row);
			column = Math.Max(0, column);

			row = Math.Min(row, this.NumberOfBlockRows - 1);
			column = Math.Min(column, this.NumberOfBlockColumns - 1);
		}

		/// <summary>
		/// Initializes the child elements of the grid -- the blocks
		/// </summary>
		void InitializeChildElements(bool unevenColumns)
		{
			// The interpolation is built from x as it is during construction, so blocks start at
			// the design positions mapped through the initial handles.
			ILagrange lagrange = null;

			if (this.Viewport != null)
			{
				if (this.Viewport.Shape == Shape.Biquadratic)
					lagrange = new LagrangeQ9(this.x);
				else
					lagrange = new LagrangeQ4(this.x);
			}
			else
			{
				lagrange = new LagrangeQ4(this.x);
			}


			// Blocks are placed at the design centers mapped through the current handles.
			this.blocks = new Block[this.NumberOfBlockRows, this.NumberOfBlockColumns];
			// The returned rectangle does not describe an area: X and Y are the first block
			// center, and Width and Height are the steps between centers.
			RectangleF designElementUnitCell = this.CalculateDesignElementUnitCell();

			float angle = 0.0f;

			for (int row = 0; row < this.NumberOfBlockRows; row++)
			{
				float y = designElementUnitCell.Y + (row * designElementUnitCell.Height);

				for (int column = 0; column < this.NumberOfBlockColumns; column++)
				{
					float x = designElementUnitCell.X + (column * designElementUnitCell.Width);
					PointF designPosition = new PointF(x, y);

					PointF center = lagrange.GetInteriorPoint(designPosition);
					// Blocks start unrotated; chamber counts, chamber size and the column mode are
					// passed on to each Block.
					Block block = new Block(row, column, this.numberOfChamberRows, this.numberOfChamberColumns, this.chamberSize, unevenColumns,
					                        this.BlockSize, center, angle);
					block.DesignCenter = designPosition;
					this.blocks[row, column] = block;
				}
			}
		}

		/// <summary>
		/// calculate the length for the dimensions of the design element in the design element
		/// space which is the [-1, -1 1, 1] coordinate space corresponding to the NxM grid.
		/// This way we can find the positions of the Lagrange interpolated positions for the
		/// N blocks along the x axis, and the M along the y axis.
		/// </summary>
		/// <returns></returns>
		RectangleF CalculateDesignElementUnitCell()
		{
			// 1. get the size of the design element
			SizeF unitCellSize = new SizeF(this.BlockSize.Width / this.gridSize.Width,
				this.BlockSize.Height / this.gridSize.Height);

			// 2. get half side
			float da = unitCellSize.Width;
			float db = unitCellSize.Height;

			// 3. get the top left corner of the unit cell
			float x = (-1.0f) + da;
			float y = (-1.0f) + db;

			// 4. get the incremental steps for x and y
			float dx = 0;
			if (this.NumberOfBlockColumns > 1)
				dx = (2 * (1 - unitCellSize.Width) / (this.NumberOfBlockColumns - 1));

			float dy = 0;
			if (this.NumberOfBlockRows > 1)
				dy = (2 * (1 - unitCellSize.Height) / (this.NumberOfBlockRows - 1));

			// The step sizes are returned in the width and height slots so callers can compute
			// center = origin + index * step.
			return new RectangleF(x, y, dx, dy);
		} // CalculateDesignElementUnitCell()
		#endregion // Drawing

		#region Change Shape methods
		/// <summary>
		/// Compares the enum values of the new shape and PreviousShape; a lower value for the new
		/// shape counts as degenerated.
		/// </summary>
		private bool IsDegenerated(Shape shape)
		{
			// the shape is degenerated if the control points are replaced 
			// with subset of preceeding control points
			int test = (int)shape;
			int shapePrevious = (int)base.PreviousShape;
			return (test < shapePrevious);
		}

		// This clones the points from the shape form handles to the current form handles
		private void SetupNewShapeHandles(Shape shape, bool topLevel, bool degenerated)
		{
			base.SetShape(shape, topLevel, degenerated);

			// initialize the internal member points du and u which are necessary
			// to calculate tne current and the rotational displacements
			this.du = new PointF(0.0f, 0.0f);
			for (int i = 0; i < this.TotalHandles; i++)
			{
				// Resetting u to x - X keeps the current handle positions as the accumulated
				// displacement of the new handle set, and du is cleared so no pending drag is
				// carried over.
				this.u[i] = this.Subtract(this.x[i], this.X[i]);
			}
		}

		// The "shape" parameter indicates the new shape this object will take
		// The new passed converts the current shape to approximate the shape specified 
		// by the shape parameter.
		public override void SetShape(Shape shape, bool topLevel, bool degenerated)
		{
			// The degenerated argument is ignored and recomputed from the shape change.
			degenerated = this.IsDegenerated(shape);

			// modify the control points of the current object
			this.SetupNewShapeHandles(shape, topLevel, degenerated);

			// Blocks are told they are not top level, so only the grid's own handles count as
			// top-level control points.
			topLevel = false; // children are not part of the top level control points
			ILagrange lagrange = null;
			if (degenerated)
			{
				if (this.Viewport != null)
				{
					if (this.Viewport.Shape == Shape.Biquadratic)
						lagrange = new LagrangeQ9(this.x);
					else
						lagrange = new LagrangeQ4(this.x);
				}
				else
				{
					lagrange = new LagrangeQ4(this.x);
				}
			}

			for (int r = 0; r < this.NumberOfBlockRows; r++)
			{
				for (int c = 0; c < this.NumberOfBlockColumns; c++)
				{
					Block block = this.blocks[r, c];
					// Only a degenerated change re-places blocks here, by mapping their design
					// centers through the interpolation of the new handles.
					if(degenerated)
					{
						// Obtain to reference configuration (undeformed configuration)
						PointF X = block.DesignCenter;

						// use that to calculate the mapped position within the current
						// material configuration
						PointF x = lagrange.GetInteriorPoint(X);

						// when moving the block to the proper in-between position,
						// make sure the rotation angle of the block is preserved.
						block.Center = x;
						// The grid's full angle is stored as the block's pending dAngle, so the
						// block's rotation is kept when it moves to the new position.
						block.dAngle = this.Angle;
					}
					
					// pass the call to the child elements
					block.SetShape(shape, topLevel, degenerated);
				}
			}

			if (this.Viewport != null)
			{
				// Assigning the viewport to itself runs the setter again, which passes the
				// viewport to every block after the shape change.
				this.Viewport = this.Viewport;
			}
		}
		#endregion

		#region Reference configuration information
		protected override void DrawChildElements(Graphics graphics)
		{
			// Draw all the child elements of the current geometry
			for (int row = 0; row < this.NumberOfBlockRows; row++)
			{
				for (int column = 0; column < this.NumberOfBlockColumns; column++)
				{
					Block block = this.blocks[row, column];
					if (block != null)
					{
						block.Draw(graphics);
					}
				}
			}
		}

		protected override void DrawChildElementsReferenceLines(Graphics graphics)
		{
			Pen pen = new Pen(this.DrawColor, this.PenWidth);

			// 1. get the size of the design element
			RectangleF unitCellSize = CalculateDesignElementUnitCell();

			ILagrange lagrange = null;
			// Each reference line is drawn as 20 points mapped through the interpolation, so lines
			// bend when the handles form a curved shape.
			int numberOters = 20;
			if (this.Viewport != null)
			{
				if (this.Viewport.Shape == Shape.Biquadratic)
					lagrange = new LagrangeQ9(this.x);
				else
					lagrange = new LagrangeQ4(this.x);
			}

			else
			{
				lagrange = new LagrangeQ4(this.x);
			}

			// delta = 2 / 19, so sample i = 19 lands exactly on +1 and the line spans the whole
			// normalized side.
			float delta = 2.0f / (numberOters - 1);

			for (int column = 0; column < this.NumberOfBlockColumns; column++)
			{
				// One vertical line runs through each block column's design center; the loop below
				// does the same horizontally for each block row.
				float blockXConstant = unitCellSize.X + (column * unitCellSize.Width);

				PointF[] ps = new PointF[numberOters];
				for (int i = 0; i < numberOters; i++)
				{
					float blockY = -1.0f + (i * delta);
					PointF p = lagrange.GetInteriorPoint(new PointF(blockXConstant, blockY));
					ps[i] = p;
				}
				
				GraphicsPath path1 = new GraphicsPath();
				path1.AddLines(ps);

				this.DrawPath(graphics, pen, path1);
			}

			for (int row = 0; row < this.NumberOfBlockRows; row++)
			{
				float blockYConstant = unitCellSize.Y + (row * unitCellSize.Height);

				PointF[] ps = new PointF[numberOters];
				for (int i = 0; i < numberOters; i++)
				{
					float blockX = -1.0f + (i * delta);
					PointF p = lagrange.GetInteriorPoint(new PointF(blockX, blockYConstant));
					ps[i] = p;
				}

				GraphicsPath path2 = new GraphicsPath();
				path2.AddLines(ps);

				this.DrawPath(graphics, pen, path2);
			}

			pen.Dispose();
		}

		protected override void DrawUniformLagrangeInterpolatedChambers(Graphics graphics)
		{
			// The chamber color is taken from the first chamber of the first block, so this method
			// needs at least one block and one chamber.
			Color color = this.blocks[0, 0].Chambers[0, 0].DrawColor;
			Pen pen = new Pen(color, this.PenWidth);

			ILagrange lagrange = null;
			// The viewport is dereferenced directly, so this method needs a viewport, unlike the
			// methods that fall back to LagrangeQ4 when it is null.
			if (this.Viewport.Shape != Shape.Biquadratic)
				lagrange = new LagrangeQ4(this.x);
			else
				lagrange = new LagrangeQ9(this.x);

			for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
			{
				for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
				{
					Block block = this.blocks[blockRow, blockColumn];
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
                    {
                        for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
                        {
                            Chamber chamber = block.Chambers[chamberRow, chamberColumn];
                            PointF center = lagrange.GetInteriorPoint(chamber.UniformDesignCenter);

                            // The center is shifted by half the chamber size to get the top-left
                            // corner. Both the corner and the size are converted to viewport
                            // units, and the rectangle is drawn axis-aligned.
                            float x = center.X - (this.chamberSize.Width / 2);
                            float y = center.Y - (this.chamberSize.Height / 2);
                            Point viewportX = this.Viewport.ImageToViewport(new PointF(x, y));
                            graphics.DrawRectangle(pen, 
                                                   viewportX.X, viewportX.Y, 
                                                   this.Viewport.ImageToViewport(this.chamberSize.Width),
                                                   this.Viewport.ImageToViewport(this.chamberSize.Height));
                        }
                    }
				}
			}

			pen.Dispose();
		} // DrawUniformLagrangeInterpolatedChambers()

		protected override void UpdateChildElementsWithUniformLagrangeInterpolation()
		{
			ILagrange lagrange = null;
			if (this.Viewport.Shape != Shape.Biquadratic)
				lagrange = new LagrangeQ4(this.x);
			else
				lagrange = new LagrangeQ9(this.x);

			for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
			{
				for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
				{
					Block block = this.blocks[blockRow, blockColumn];
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
					{
						for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
						{
							Chamber chamber = block.Chambers[chamberRow, chamberColumn];
							// The Chamber.Center setter replaces the chamber's reference position
							// and sets its current position to that value plus the chamber's
							// accumulated displacement.
							chamber.Center = lagrange.GetInteriorPoint(chamber.UniformDesignCenter);
						}
					}
				}
			}
		}

        /// <summary>
        /// Fits a nine-point surface to the sampled chamber centers and snaps outliers to it. A
        /// null result from any step, including cancellation, leaves every chamber unchanged.
        /// </summary>
        public override void ConstrainChamberCenters()
        {
            int numberOfSamples = GetNumberOfSamples();

            DotNetMatrix.GeneralMatrix chamberCentersMatrix = this.FormChamberCentersMatrix(numberOfSamples);
            if (chamberCentersMatrix == null)
                return;

            DotNetMatrix.GeneralMatrix shapeFunctionsMatrix = this.FormShapeFunctionsMatrix(numberOfSamples);
            if (shapeFunctionsMatrix == null)
                return;

            // GeneralMatrix.Solve uses LU for a square system and a QR least-squares solution for
            // a taller one. The result has nine rows of x, y control points.
            GeneralMatrix controlPoints = shapeFunctionsMatrix.Solve(chamberCentersMatrix);
            if (controlPoints == null)
                return;

            this.ConstrainChamberCentersFromRecalculated(controlPoints);
        }

        #region method 0: Constrain all Chamber centers
        /// <summary>
        /// The sample set must be identical in every caller, because row i of the center matrix and
        /// row i of the shape-function matrix must describe the same chamber.
        /// </summary>
        bool SamplingRule(int blockRow, int blockColumn, int chamberRow, int chamberColumn)
        {
            int everyNth = 8;

            // Block and chamber indices are flattened into grid-wide chamber indices. For example,
            // blockRow 1 with 5 chamber rows and chamberRow 3 gives numRow 8.
            int numRow = blockRow * numberOfChamberRows + chamberRow;
			int numCol = blockColumn * numberOfChamberColumns + chamberColumn;

			// sample every Nth chamber along the outer rows and columns
			bool rett = (numRow == 0 || numRow == NumberOfBlockRows * numberOfChamberRows - 1) && numCol % everyNth == 0 || (numCol == 0 || numCol == NumberOfBlockColumns * numberOfChamberColumns - 1) && numRow % everyNth == 0;
			// and every Nth chamber in both directions in the interior
			bool ret1 = numRow % everyNth == 0 && numCol % everyNth == 0;

			// Since && binds tighter than ||, rett holds for the first or last grid-wide row when
			// numCol is a multiple of 8, or for the first or last column when numRow is a multiple
			// of 8. With 10 rows, numRow 9 and numCol 16 pass, while numRow 3 with numCol 0 fails.
			if (rett)
            {
                return true;
            }

            // Any chamber whose two grid-wide indices are both multiples of 8 is sampled, such as
            // numRow 8 with numCol 8.
            if (ret1)
			{
				return true;
			}

			return false;
        }

        /// <summary>
        /// Counts samples in the same loop order as the matrix builders, so each matrix gets
        /// exactly one row per sample.
        /// </summary>
        int GetNumberOfSamples()
        {
            int count = 0;
            for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
            {
                for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
                {
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
                    {
                        for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
                        {
                            if (this.SamplingRule(blockRow, blockColumn, chamberRow, chamberColumn))
                            {
                                count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        void ReportProgress(int previousProgressPercentage, int progressQuota, int step, int totalSteps)
        {
            if (this.backgroundWorker == null)
                return;
            
            // Progress moves from previousProgressPercentage to previousProgressPercentage +
            // progressQuota across the steps. With 70, 5, step 2 and 5 steps, the factor is 0.5
            // and the result 72.5 truncates to 72; values are capped at 100.
            float factor = (float) step / (float) (totalSteps - 1);
            int progressPercentage = (int)(progressQuota * factor + previousProgressPercentage);
            progressPercentage = (progressPercentage > 100) ? 100 : progressPercentage;

            string message = "Constrain chambers...";
            this.backgroundWorker.ReportProgress(progressPercentage, message);
        }

        /// <summary>
        /// Builds a samples-by-2 matrix of the current chamber centers, covering the 70 to 75
        /// percent range of reported progress.
        /// </summary>
        DotNetMatrix.GeneralMatrix FormChamberCentersMatrix(int numberOfSamples)
        {
            int actualDimension = 2;
            DotNetMatrix.GeneralMatrix chamberCentersMatrix = new GeneralMatrix(numberOfSamples, actualDimension);
            int previousProgressPercentage = 70;
            int progressQuota = 5;
            int sampleIndex = 0;
            for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
            {
                // Cancellation and progress apply only when constraining runs in the background. A
                // null return makes ConstrainChamberCenters stop before solving.
                if (backgroundWorker != null && backgroundWorker.CancellationPending && this.ConstrainChambersOnBackground)
                    return null;
                if(this.ConstrainChambersOnBackground)
                    this.ReportProgress(previousProgressPercentage, progressQuota, blockRow, this.NumberOfBlockRows);

                for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
                {
                    Block block = this.blocks[blockRow, blockColumn];
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
                    {
                        for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
                        {
                            // only the chambers selected by the sampling rule
                            // are included as the coordinates of the chamber center matrix.
                            bool includeSample = this.SamplingRule(blockRow, blockColumn, chamberRow, chamberColumn);
                            if (includeSample)
                            {
                                Chamber chamber = block.Chambers[chamberRow, chamberColumn];
                                chamberCentersMatrix.Array[sampleIndex][0] = chamber.Center.X;
                                chamberCentersMatrix.Array[sampleIndex][1] = chamber.Center.Y;
                                sampleIndex++;
                            }
                        }
                    }
                }
            }
            return chamberCentersMatrix;
        }

        /// <summary>
        /// Builds a samples-by-9 matrix whose row i holds the nine shape-function values at sample
        /// i's uniform design center, covering 75 to 80 percent of progress. The post-increment of
        /// sampleIndex keeps its rows aligned with the center matrix.
        /// </summary>
        DotNetMatrix.GeneralMatrix FormShapeFunctionsMatrix(int numberOfSamples)
        {
            int numberOfLagrangeC2ShapeFunctions = 9;
            DotNetMatrix.GeneralMatrix shapeFunctionsMatrix = new GeneralMatrix(numberOfSamples, numberOfLagrangeC2ShapeFunctions);
            ILagrange Q9 = new LagrangeQ9(this.x);
            int previousProgressPercentage = 75;
            int progressQuota = 5;
            int sampleIndex = 0;
            for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
            {
                if (backgroundWorker != null && backgroundWorker.CancellationPending && this.ConstrainChambersOnBackground)
                    return null;
                if(this.ConstrainChambersOnBackground)
                    this.ReportProgress(previousProgressPercentage, progressQuota, blockRow, this.NumberOfBlockRows);

                for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
                {
                    Block block = this.blocks[blockRow, blockColumn];
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
                    {
                        for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
                        {
                            // only the chambers selected by the sampling rule
                            // are included in the shape functions matrix.
                            bool includeSample = this.SamplingRule(blockRow, blockColumn, chamberRow, chamberColumn);
                            if (includeSample)
                            {
                                Chamber chamber = block.Chambers[chamberRow, chamberColumn];
                                PointF chamberDesignCenter = chamber.UniformDesignCenter;
                                Q9.SetShapeFunctions(shapeFunctionsMatrix, sampleIndex++, chamberDesignCenter);
                            }
                        }
                    }
                }
            }
            return shapeFunctionsMatrix;
        }
        #endregion
        
        void ConstrainChamberCentersFromRecalculated(DotNetMatrix.GeneralMatrix controlPoints)
        {
            // Solved row 8 becomes point 0 and rows 0 to 7 become points 1 to 8, which puts the
            // control points in the order LagrangeQ9 is given them.
            PointF[] points = new PointF[9];
            points[0].X = (float)controlPoints.Array[8][0];
            points[0].Y = (float)controlPoints.Array[8][1];
            for (int i = 1; i < 9; i++)
            {
                points[i].X = (float)controlPoints.Array[i - 1][0];
                points[i].Y = (float)controlPoints.Array[i - 1][1];
            }
            ILagrange lagrange = new LagrangeQ9(points);

            // This pass covers 85 to 100 percent of progress. Cancelling partway leaves rows
            // already processed adjusted and later rows untouched.
            int previousProgressPercentage = 85;
            int progressQuota = 15;
            for (int blockRow = 0; blockRow < this.NumberOfBlockRows; blockRow++)
            {
                if (backgroundWorker != null && backgroundWorker.CancellationPending && this.ConstrainChambersOnBackground)
                    return;
                if(this.ConstrainChambersOnBackground)
                    this.ReportProgress(previousProgressPercentage, progressQuota, blockRow, this.NumberOfBlockRows);

                for (int blockColumn = 0; blockColumn < this.NumberOfBlockColumns; blockColumn++)
                {
                    Block block = this.blocks[blockRow, blockColumn];
                    for (int chamberRow = 0; chamberRow < this.numberOfChamberRows; chamberRow++)
                    {
                        for (int chamberColumn = 0; chamberColumn < this.numberOfChamberColumns; chamberColumn++)
                        {
                            Chamber chamber = block.Chambers[chamberRow, chamberColumn];
                            PointF chamberDesignCenter = chamber.UniformDesignCenter;
                            PointF recalculatedChamberCenter = lagrange.GetInteriorPoint(chamberDesignCenter);
                            float difx = Math.Abs(recalculatedChamberCenter.X - chamber.Center.X);
                            float dify = Math.Abs(recalculatedChamberCenter.Y - chamber.Center.Y);
                            // Only clear outliers move. With a chamber width of 40 the limit is
                            // 10, so an x difference of 6 leaves the chamber in place and 12 snaps
                            // it to the fitted point.
                            if (difx > this.chamberSize.Width / 4 || dify > this.chamberSize.Height / 4)
                                chamber.Center = recalculatedChamberCenter;
						}
                    }
                }
            }
        }
		#endregion
    }
}
