/*
 * Turns mouse input on a viewport into panning, rubber-band selection, moving and handle-based
 * reshaping of grid, block and chamber entities. A Tracker is built for a Viewport and flattens
 * the canvas's top entity into three lists (grid, blocks, chambers), and the viewport's editing
 * mode then picks which list is hit-tested. Calls are expected in press, move, release order:
 * OnMouseDown picks a tracking mode and the entity being edited, OnMouseMove applies the drag for
 * that mode, and OnMouseUp or OnMouseLeave resets the mode and releases mouse capture. startPoint
 * and lastPoint carry the press and current positions between these calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
    public class Tracker
    {
        private enum TrackingMode
        {
            None,
            Panning,
            ROISelection,
            Move,
            ReshapeOrRotate
        }

        /// <summary>
        /// new TrackingMode() is the enum's zero value, None.
        /// </summary>
        private TrackingMode trackingMode = new TrackingMode();
        List<GraphicsEntity> grid;
        List<GraphicsEntity> blocks;
        List<GraphicsEntity> chambers;

        GraphicsEntity editingGraphicsEntity;
        int editingGraphicsEntityHandle;
        /// <summary>
        /// Updated only for non-panning modes, so panning keeps hit-testing against the entities
        /// that were active before it.
        /// </summary>
        private EditingMode lastEditingMode = EditingMode.UniformBilinearQ4;
        private Point lastPoint = new Point(0, 0);
        private Point startPoint = new Point(0, 0);

        public Viewport Viewport { get; set; }
        /// <summary>
        /// Canvas and Cursor both go through Viewport, so after the parameterless constructor
        /// Viewport must be set before either is used.
        /// </summary>
        public Canvas Canvas { get { return Viewport.Canvas; } }

        public virtual Cursor Cursor
        {
            get { return this.Viewport.Content.Cursor; }
            set { this.Viewport.Content.Cursor = value; }
        }

        public List<GraphicsEntity> ActiveGraphicsEntities
        {
            get
            {
                List<GraphicsEntity> activeGraphicsEntities = null;
                // Switching to Panning does not replace the remembered mode. Example: with
                // lastEditingMode Block and the viewport now in Panning, the else branch asks for
                // Block and gets the blocks list; switching to Chamber instead records Chamber and
                // returns chambers.
                if (Viewport.EditingMode != lastEditingMode && Viewport.EditingMode != EditingMode.Panning)
                {
                    activeGraphicsEntities = GetActiveGraphicsEntities(Viewport.EditingMode);
                    lastEditingMode = Viewport.EditingMode;
                }
                else
                {
                    activeGraphicsEntities = GetActiveGraphicsEntities(lastEditingMode);
                }
                return activeGraphicsEntities;
            }
        }

        public Tracker() { }

        public Tracker(Viewport viewport)
        {
            this.Viewport = viewport;

            // Initialize the grid / blocks / chambers
            GraphicsEntity topGraphicsEntity = this.Canvas.TopGraphicsEntity;
            if (topGraphicsEntity != null)
            {
                InitializeGraphicsEntities(topGraphicsEntity);
            }
        }

        public event TrackMousePointEventHandler TrackMouseEvent;

        /// <summary>
        /// Rebuilds all three lists from scratch. A Grid top contributes itself, each block in
        /// row-major order, and each block's chambers right after that block; any other top is cast
        /// to Block and contributes itself and its chambers. Example: a 2 by 3 grid of blocks, each
        /// with 2 by 2 chambers, gives 1 grid, 6 blocks and 24 chambers.
        /// </summary>
        public void InitializeGraphicsEntities(GraphicsEntity topGraphicsEntity)
        {
            this.grid = new List<GraphicsEntity>();
            blocks = new List<GraphicsEntity>();
            chambers = new List<GraphicsEntity>();

            // This local shadows the grid field, which is why the list is reached through
            // this.grid.
            Grid grid = topGraphicsEntity as Grid;
            if (grid == null)
            {
                Block block = topGraphicsEntity as Block;
                blocks.Add(block);

                for (int chamberRow = 0; chamberRow < block.NumberOfChamberRows; chamberRow++)
                {
                    for (int chamberColumn = 0; chamberColumn < block.NumberOfChamberColumns; chamberColumn++)
                    {
                        Chamber chamber = block[chamberRow, chamberColumn];
                        chambers.Add(chamber);
                    }
                }
            }
            else
            {
                this.grid.Add(grid);

                for (int blockRow = 0; blockRow < grid.NumberOfBlockRows; blockRow++)
                {
                    for (int blockColumn = 0; blockColumn < grid.NumberOfBlockColumns; blockColumn++)
                    {
                        Block block = grid[blockRow, blockColumn];
                        blocks.Add(block);

                        for (int chamberRow = 0; chamberRow < block.NumberOfChamberRows; chamberRow++)
                        {
                            for (int chamberColumn = 0; chamberColumn < block.NumberOfChamberColumns; chamberColumn++)
                            {
                                Chamber chamber = block[chamberRow, chamberColumn];
                                chambers.Add(chamber);
                            }
                        }
                    }
                }
            }
        }

        public List<GraphicsEntity> GetActiveGraphicsEntities(EditingMode editingMode)
        {
            // In the uniform Q4 and Q9 modes the result depends on the viewport's current mode and
            // the top entity, not on the argument: the grid list when the top is a Grid, otherwise
            // the blocks list.
            if (this.Viewport.EditingMode == EditingMode.UniformBilinearQ4 || this.Viewport.EditingMode == EditingMode.UniformBiquadraticQ9)
            {
                Grid grid = this.Canvas.TopGraphicsEntity as Grid;
                if (grid != null)
                {
                    return this.grid;
                }
                else
                {
                    return blocks;
                }
            }
            else
            {
                switch (editingMode)
                {
                    case EditingMode.Grid:
                        return grid;
                    case EditingMode.Block:
                        return blocks;
                    case EditingMode.Chamber:
                        return chambers;
                }
            }
            // Any other mode outside the uniform ones, Panning included, yields null, which
            // callers treat as nothing to hit-test.
            return null;
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            // Both points start at the press position; lastPoint then follows the mouse while
            // startPoint stays fixed for the whole drag.
            lastPoint.X = startPoint.X = e.X;
            lastPoint.Y = startPoint.Y = e.Y;

            // A left-button press in Panning mode only records the scroll offsets panning starts
            // from and returns without choosing a tracking mode or capturing the mouse.
            if (this.Viewport.EditingMode == EditingMode.Panning && e.Button == MouseButtons.Left)
            {
                this.Viewport.Content.Cursor = Cursors.Hand;
                Viewport.SetAutoScrollBarPanningInitialOffsets();
                return;
            }

            trackingMode = TrackingMode.None;

            // First test selected objects for handle hit
            int handle;
            // Handles of already selected entities are checked first, so grabbing a handle wins
            // over hitting an entity's body; a positive HitTest result is kept as the handle
            // number, and the hit entity becomes the only selection.
            foreach (GraphicsEntity graphicsEntity in this.Canvas.SelectedEntities)
            {
                handle = graphicsEntity.HitTest(startPoint);
                if (handle > 0)
                {
                    trackingMode = TrackingMode.ReshapeOrRotate;
                    editingGraphicsEntity = graphicsEntity;
                    editingGraphicsEntityHandle = handle;
                    this.Canvas.UnselectAll();
                    graphicsEntity.Selected = true;
                    break;
                }
            }

            // If we haven't already found something to track,
            // find one under the mouse (not the handle of course)
            if (trackingMode == TrackingMode.None && ActiveGraphicsEntities != null)
            {
                // A HitTest result of 0 marks a hit on the entity's body; the first such entity in
                // list order is taken.
                foreach (GraphicsEntity graphicsEntity in ActiveGraphicsEntities)
                {
                    if (graphicsEntity.HitTest(startPoint) == 0)
                    {
                        editingGraphicsEntity = graphicsEntity;
                        break;
                    }
                }

                // If we found something, handle it
                if (editingGraphicsEntity != null)
                {
                    trackingMode = TrackingMode.Move;

                    // Without Ctrl the previous selection is dropped; with Ctrl the hit entity is
                    // added to it, so a later drag shifts every selected entity.
                    if ((Control.ModifierKeys & Keys.Control) == 0)
                    {
                        this.Canvas.UnselectAll();
                    }
                    editingGraphicsEntity.Selected = true;
                    this.Viewport.SetShapeToSelected(this.Viewport.Shape);
                    this.Viewport.Content.Cursor = Cursors.SizeAll;
                }
            }

            // Nothing was hit, so a rubber-band selection starts. lastPoint still equals
            // startPoint here, so the first rectangle has zero width and height.
            if (trackingMode == TrackingMode.None)
            {
                if ((Control.ModifierKeys & Keys.Control) == 0)
                {
                    this.Canvas.UnselectAll();
                }
                trackingMode = TrackingMode.ROISelection;
                this.Canvas.DrawSelectionRectangle = true;

                int width = Math.Abs(lastPoint.X - startPoint.X);
                int height = Math.Abs(lastPoint.Y - startPoint.Y);

                // Determine the selection rectangle in absolute coordinates.
                Rectangle selectionRectangle =
                    new Rectangle(startPoint, new Size(width, height));

                this.Canvas.SelectionRectangle = selectionRectangle;
            }

            // Capture mouse input.
            this.Viewport.Content.Capture = true;
            // Redraw to show the new state.
            this.Viewport.Content.Refresh();
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            lastPoint = new Point(e.X, e.Y);

            if (this.Viewport.EditingMode == EditingMode.Panning && e.Button == MouseButtons.Left)
            {
                // Both the press point and the current point are converted to image coordinates
                // and passed together on each move.
                PointF imageStartPoint = this.Viewport.ViewportToImage(startPoint);
                PointF imageFinishPoint = this.Viewport.ViewportToImage(lastPoint);
                this.Viewport.SetAutoScrollBarPanningOffsets(imageStartPoint, imageFinishPoint);
                this.Viewport.Content.Refresh();
                return;
            }

            // With no button held this is a hover: the event is raised with the point as sender
            // and null arguments, then the cursor is set from the first handle or body under the
            // pointer, or left unchanged when no entity list is active.
            if (e.Button == MouseButtons.None)
            {
                // Let viewport know this mouse moved in case it needs to adjust coordinates
                if (TrackMouseEvent != null)
                {
                    TrackMouseEvent(lastPoint, null);
                }

                // Start with a default cursor.
                Cursor newCursor = Cursors.Default;

                // See if the cursor is over a selection handle.
                if (ActiveGraphicsEntities == null)
                {
                    return;
                }
                foreach (GraphicsEntity graphicsEntity in ActiveGraphicsEntities)
                {
                    int handle = graphicsEntity.HitTest(lastPoint);
                    // Any non-negative result sets the cursor, covering handles and body hits;
                    // negative results leave the default cursor.
                    if (handle >= 0)
                    {
                        newCursor = graphicsEntity.GetHandleCursor(handle);
                        break;
                    }
                }
                this.Viewport.Content.Cursor = newCursor;
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (trackingMode == TrackingMode.ReshapeOrRotate)
                {
                    // Reshape or rotate the current graphics entity.
                    if (editingGraphicsEntity != null)
                    {
                        // Move the handle.
                        editingGraphicsEntity.MoveHandleTo(lastPoint, editingGraphicsEntityHandle);

                        // Redraw.
                        this.Viewport.Content.Refresh();
                    }
                }
                else if (trackingMode == TrackingMode.Move)
                {
                    // See if the mouse has really moved.
                    int totalWidth = lastPoint.X - startPoint.X;
                    int totalHeight = lastPoint.Y - startPoint.Y;
                    // A drag counts only once it passes 1 pixel on either axis. From a press at
                    // (10,10), a move to (11,11) does nothing, while (12,10) moves every selected
                    // entity. Move is always given the press point and the current point, not the
                    // previous move position.
                    if (Math.Abs(totalWidth) > 1 || Math.Abs(totalHeight) > 1)
                    {
                        foreach (GraphicsEntity graphicsEntity in this.Canvas.SelectedEntities)
                        {
                            graphicsEntity.Move(startPoint, lastPoint);
                        }
                        this.Viewport.Content.Refresh();
                    }
                }
                else
                {
                    if (trackingMode == TrackingMode.ROISelection)
                    {
                        // Determine left, top, width and height.
                        int left = Math.Min(startPoint.X, lastPoint.X);
                        int top = Math.Min(startPoint.Y, lastPoint.Y);
                        int width = Math.Abs(lastPoint.X - startPoint.X);
                        int height = Math.Abs(lastPoint.Y - startPoint.Y);

                        // Determine the selection rectangle in absolute coordinates.
                        RectangleF newRectangle = new RectangleF(left, top, width, height);
                        this.Canvas.SelectionRectangle = Rectangle.Round(newRectangle);

                        bool erase = true;
                        // The area is grown by 2 on each side, to 24 by 34 at (28,38) in the
                        // example, converted from image to viewport coordinates and invalidated
                        // with erase before the refresh.
                        newRectangle.Inflate(2, 2);
                        System.Drawing.Rectangle r = Rectangle.Round(Viewport.ImageToViewport(newRectangle));
                        this.Viewport.Content.Invalidate(r, erase);

                        this.Viewport.Content.Refresh();
                    }
                }
            }
        }

        public void OnMouseLeave(EventArgs e)
        {
            if (this.Viewport.EditingMode == EditingMode.Panning)
            {
                this.Viewport.Content.Cursor = Cursors.Default;
            }
            // See if we're tracking.
            trackingMode = TrackingMode.None;
            if (editingGraphicsEntity != null)
            {
                // Stop tracking.
                editingGraphicsEntity = null;
            }
            // Release mouse capture.
            this.Viewport.Content.Capture = false;
            // Redraw to erase the selection rectangle.
            this.Viewport.Content.Refresh();
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            lastPoint = new Point(e.X, e.Y);

            if (this.Viewport.EditingMode == EditingMode.Panning)
            {
                this.Viewport.Content.Cursor = Cursors.Default;
            }

            // Ending a rubber-band selection calls SelectInRectangle and hides the rectangle while
            // keeping SelectionRectangle set on the canvas.
            if (trackingMode == TrackingMode.ROISelection)
            {
                // Select objects in the selection rectangle.
                this.Canvas.SelectInRectangle(Rectangle.Empty);

                // Stop drawing the selection rectangle, but don't reset the rectangle itself
                this.Canvas.DrawSelectionRectangle = false;
            }

            // If we're reshaping or rotating an object, normalize it.
            if (editingGraphicsEntity != null)
            {
                // A reshape is finalized with the release point and the grabbed handle, a move
                // with the press and release points; the edited entity is then cleared for the
                // next press.
                if (trackingMode == TrackingMode.ReshapeOrRotate)
                {
                    editingGraphicsEntity.FinalizeReshapeOrRotate(lastPoint, editingGraphicsEntityHandle);
                }
                else if (trackingMode == TrackingMode.Move)
                {
                    editingGraphicsEntity.FinalizeMove(startPoint, lastPoint);
                }
                editingGraphicsEntity = null;
            }

            // We're not tracking anymore.
            trackingMode = TrackingMode.None;

            // Release mouse capture.
            this.Viewport.Content.Capture = false;
            // Redraw the rectangle in its new position.
            this.Viewport.Content.Refresh();
        }

        /// <summary>
        /// Appends the block and then its chambers in row-major order to the existing lists,
        /// matching the order InitializeGraphicsEntities produces for one block.
        /// </summary>
        private void AddChambersToBlock(Block block)
        {
            blocks.Add(block);

            // Add the chambers
            for (int chamberRow = 0; chamberRow < block.NumberOfChamberRows; chamberRow++)
            {
                for (int chamberColumn = 0; chamberColumn < block.NumberOfChamberColumns; chamberColumn++)
                {
                    chambers.Add(block[chamberRow, chamberColumn]);
                }
            }
        }
    }
}
