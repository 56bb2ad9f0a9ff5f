using System;
using System.Drawing;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// One block of the grid: a quadrilateral holding a 2-D array of chambers. Each chamber keeps
	/// its design position in the block's [-1, 1] space and is placed through the block's handles.
	/// </summary>
	public class Block : Quadrilateral
	{
		Chamber[,] chambers;

		public int NumberOfChamberRows { get { return this.chambers.GetLength(0); } }
		public int NumberOfChamberColumns { get { return this.chambers.GetLength(1); } }
		public Chamber[,] Chambers { get { return this.chambers; } }
		public Chamber this[int row, int column] { get { return this.chambers[row, column]; } }
		public PointF DesignCenter { get; set; }

		/// <summary>
		/// Setting moves the reference handles so that the reference centre lands on the value,
		/// keeping the committed displacements u, as Chamber.Center does.
		/// </summary>
		public PointF Center
		{
			get
			{
				return this.x0[0];
			}

			set
			{
				PointF shift = this.Subtract(value, this.X[0]);
				for (int i = 0; i < this.TotalHandles; i++)
				{
					this.X[i] = this.Add(this.X[i], shift);
					this.x[i] = this.x0[i];
				}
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
				base.Viewport = value;
				foreach (Chamber chamber in this.chambers)
				{
					chamber.Viewport = value;
				}
			}
		}

		public Block(int row, int column, int numberOfChamberRows, int numberOfChamberColumns, SizeF chamberSize,
					 bool unevenColumns, SizeF blockSize, PointF center, float angle)
		{
			this.Angle = angle;
			this.X = new PointF[MAXIMUM_NUMBER_OF_HANDLES];
			this.u = new PointF[MAXIMUM_NUMBER_OF_HANDLES];
			this.x = new PointF[MAXIMUM_NUMBER_OF_HANDLES];
			this.X[0] = center;
			this.SetInitialHandlesMaterialCoordinates(center, blockSize.Width / 2, blockSize.Height / 2);
			for (int i = 0; i < this.TotalHandles; i++)
			{
				this.x[i] = this.x0[i];
			}

			// Same spacing rule as Grid.SetDesignLocationsForChambers, in the block's own space:
			// even block columns are wide, odd ones narrow.
			float da1 = chamberSize.Width / blockSize.Width;
			float db1 = chamberSize.Height / blockSize.Height;
			float dx1 = (numberOfChamberColumns > 1) ? 2.0f * (1 - da1) / (numberOfChamberColumns - 1) : 0.0f;
			float dy1 = (numberOfChamberRows > 1) ? 2.0f * (1 - db1) / (numberOfChamberRows - 1) : 0.0f;
			float ratio = (column % 2 == 0) ? Grid.unevenColumnSpacingRatio : 1.0f - Grid.unevenColumnSpacingRatio;

			ILagrange lagrange = new LagrangeQ4(this.x);
			this.chambers = new Chamber[numberOfChamberRows, numberOfChamberColumns];
			for (int chamberRow = 0; chamberRow < numberOfChamberRows; chamberRow++)
			{
				for (int chamberColumn = 0; chamberColumn < numberOfChamberColumns; chamberColumn++)
				{
					float cx = -1.0f + da1 + dx1 * chamberColumn;
					if (unevenColumns && chamberColumn % 2 == 1)
					{
						cx = -1.0f + da1 + dx1 * (chamberColumn - 1) + dx1 * 2.0f * ratio;
					}
					PointF designCenter = new PointF(cx, -1.0f + db1 + dy1 * chamberRow);
					Chamber chamber = new Chamber(chamberRow, chamberColumn, lagrange.GetInteriorPoint(designCenter), chamberSize, null);
					chamber.DesignCenter = designCenter;
					this.chambers[chamberRow, chamberColumn] = chamber;
				}
			}
		}

		/// <summary>
		/// Maps each chamber's design centre through the current handles, then passes a rotation
		/// in progress on to the chambers' own displacements.
		/// </summary>
		public override void UpdateChildElements(bool finalizingRotate, PointF rotationCenter)
		{
			ILagrange lagrange = null;
			if (this.Viewport != null && this.Viewport.Shape == Shape.Biquadratic)
				lagrange = new LagrangeQ9(this.x);
			else
				lagrange = new LagrangeQ4(this.x);

			foreach (Chamber chamber in this.chambers)
			{
				chamber.Center = lagrange.GetInteriorPoint(chamber.DesignCenter);
				if (Math.Abs(this.dAngle) > EPSILON)
				{
					if (finalizingRotate)
						chamber.FinalizeRotateFromParent(this.x[0], this.dAngle);
					else
						chamber.RotateFromParent(this.x[0], this.dAngle);
				}
			}
		}

		/// <summary>
		/// The parent has already moved the centre (Center), so only the block's orientation turns.
		/// </summary>
		public override void RotateFromParent(PointF parentCenter, float d_angle)
		{
			this.RotateAroundCenter(d_angle);
		}

		public override void FinalizeRotateFromParent(PointF parentCenter, float d_angle)
		{
			for (int i = 1; i < this.HandleCount; i++)
			{
				this.x[i] = this.Rotate(this.x0[i], d_angle, this.x0[0]);
				this.X[i] = this.Rotate(this.X[i], d_angle, this.x0[0]);
				this.u[i] = this.Subtract(this.x[i], this.X[i]);
			}
		}

		protected override void DrawChildElements(Graphics graphics)
		{
			foreach (Chamber chamber in this.chambers)
			{
				chamber.Draw(graphics);
			}
		}
	}
}
