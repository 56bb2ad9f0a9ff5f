using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// Holds the viewport's entity tree (a Grid or a Block at the top), their selection and the
	/// rubber-band rectangle, and paints them in viewport coordinates.
	/// </summary>
	public class Canvas
	{
		Viewport viewport;

		public GraphicsEntity TopGraphicsEntity { get; set; }
		public bool DrawSelectionRectangle { get; set; }
		// In viewport (screen) coordinates, as the tracker builds it from mouse points.
		public Rectangle SelectionRectangle { get; set; }

		public Canvas(Viewport viewport)
		{
			this.viewport = viewport;
		}

		/// <summary>
		/// A copy, so callers may change the selection while they walk it.
		/// </summary>
		public IEnumerable<GraphicsEntity> SelectedEntities
		{
			get { return GetGraphicsEntities().FindAll(entity => entity.Selected); }
		}

		public void UnselectAll()
		{
			foreach (GraphicsEntity entity in GetGraphicsEntities())
			{
				entity.Selected = false;
			}
		}

		/// <summary>
		/// Selects the entities of the editing level whose centre lies in the rectangle; an empty
		/// rectangle means the current selection rectangle.
		/// </summary>
		public void SelectInRectangle(Rectangle rectangle)
		{
			if (rectangle.IsEmpty)
			{
				rectangle = this.SelectionRectangle;
			}
			foreach (GraphicsEntity entity in GetGraphicsEntities())
			{
				bool active = entity == this.TopGraphicsEntity;
				if (this.viewport.EditingMode == EditingMode.Block)
					active = entity is Block;
				else if (this.viewport.EditingMode == EditingMode.Chamber)
					active = entity is Chamber;

				Chamber chamber = entity as Chamber;
				PointF center = (chamber != null) ? chamber.Center : entity.GetHandle(0);
				if (active && rectangle.Contains(this.viewport.ImageToViewport(center)))
				{
					entity.Selected = true;
				}
			}
		}

		public void Draw(Graphics graphics)
		{
			if (this.TopGraphicsEntity == null)
			{
				return;
			}
			this.TopGraphicsEntity.Draw(graphics);
			foreach (GraphicsEntity entity in this.SelectedEntities)
			{
				entity.DrawTracker(graphics);
			}
			if (this.DrawSelectionRectangle)
			{
				using (Pen pen = new Pen(Color.Black))
				{
					pen.DashStyle = DashStyle.Dot;
					graphics.DrawRectangle(pen, this.SelectionRectangle);
				}
			}
		}

		List<GraphicsEntity> GetGraphicsEntities()
		{
			List<GraphicsEntity> entities = new List<GraphicsEntity>();
			Grid grid = this.TopGraphicsEntity as Grid;
			if (grid != null)
			{
				entities.Add(grid);
				foreach (Block block in grid.Block)
				{
					AddBlock(entities, block);
				}
			}
			else if (this.TopGraphicsEntity is Block)
			{
				AddBlock(entities, (Block)this.TopGraphicsEntity);
			}
			return entities;
		}

		static void AddBlock(List<GraphicsEntity> entities, Block block)
		{
			entities.Add(block);
			foreach (Chamber chamber in block.Chambers)
			{
				entities.Add(chamber);
			}
		}
	}
}
