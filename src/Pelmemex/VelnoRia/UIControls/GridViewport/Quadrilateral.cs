/*
 * Models an editable quadrilateral grid element whose nodes are the centre at index 0, corners 1
 * to 4 and, in the nine-handle forms, mid-sides 5 to 8, with a rotation handle stored at index
 * HandleCount. Node positions live in three parallel arrays: design locations X, committed
 * displacements u, and live positions x. During a drag, MoveHandleTo, Move or RotateAroundCenter
 * rewrite x starting from the committed positions x0. The matching Finalize method then folds the
 * change into u, or for rotation into both X and u, and resets x to x0. SetShape switches between
 * rectangle (R8), four-node (Q4) and nine-node (Q9) forms and recomputes the centre, mid-sides and
 * rotation handle. Drawing and hit testing read x and convert between viewport pixels and image
 * coordinates through the Viewport.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
   public abstract class Quadrilateral : GraphicsEntity
   {
      #region Constants

      // Upper bound for the number of handles, including the rotation handle.
      protected const int MAXIMUM_NUMBER_OF_HANDLES = 10;

      #endregion

      #region Private data members

      private Color drawColor = Color.Red;
      private Color crossColor = Color.Red;
      private int penWidth = 1;

      // Material (design) locations of the handles in image (i.e. world) coordinates
      protected PointF[] X;

      /// <summary>
      /// Transient offset of the drag in progress, measured from committed positions; each Finalize
      /// path folds it into u and then sets it back to zero.
      /// </summary>
      protected PointF du = new PointF(0.0f, 0.0f);
      // Displacements of the handles from the material locations in image (i.e. world) coordinates
      protected PointF[] u;

      // Current locations of the handles in image (i.e. world) coordinates
      protected PointF[] x;

      protected Cursor cursor = Cursors.SizeAll;
      /// <summary>
      /// Five in the Q4 form and nine in the R8 and Q9 forms, as set by the Recalculate methods;
      /// the rotation handle sits at this index, one past the last node.
      /// </summary>
      protected int numberOfHandles = 9;

      /// <summary>
      /// Size in viewport pixels; GetHandleRectangle converts it to image units on each call, so
      /// handles keep the same on-screen size at any zoom.
      /// </summary>
      protected Int32 handleSize = 9;

      /// <summary>
      /// Pixel size used in place of handleSize while crosses are drawn.
      /// </summary>
      private int crossSize = 40;

      /// <summary>
      /// Radius in viewport pixels of the rotation circle and of the rotation handle's distance
      /// from the centre; it is converted to image units before use.
      /// </summary>
      protected int rotationCircleSize = 45;

      #endregion

      #region Public properties

      // an angle of the X axis of the Quadrilateral 2D element 
      // with respect to the X axis of the world coordinates
      public float Angle
      {
         // Held in radians: it is passed to Math.Cos and Math.Sin, grows by Math.Atan2
         // differences, and DrawRotationHandle converts it to degrees.
         get;
         set;
      }
      // an increment of the angle (due to node moves),
      // with respect to which the child elements have been updated.
      public float dAngle
      {
         // Set by MoveHandleTo during a rotation drag, relative to Angle; FinalizeRotate adds it
         // to Angle and SetRotationHandle clears it.
         get;
         set;
      }

      // committed locations of the handles (material locations plus displacements)
      public PointF[] x0
      {
         get
         {
            // A fresh array is built on each access, so writes into the result do not reach the
            // element, and each x0[i] inside a loop rebuilds the whole array.
            PointF[] calculatedXi = new PointF[this.TotalHandles];

            for (int i = 0; i < this.TotalHandles; i++)
            {
               calculatedXi[i] = this.Add(this.X[i], this.u[i]);
            }

            return calculatedXi;
         }
      }
      // Gets the number of X - Y pairs used to represent the shape
      public override int HandleCount
      {
         get
         {
            // The rotation handle is not counted, so loops that run up to HandleCount visit nodes
            // only, and index HandleCount addresses the rotation handle.
            return numberOfHandles;
         }
      }
      // Gets / sets the current drawing color
      public Color DrawColor
      {
         get
         {
            return drawColor;
         }
         set
         {
            drawColor = value;
         }
      }
      // Gets / sets the current pen width
      public override int PenWidth
      {
         get
         {
            return penWidth;
         }
         set
         {
            penWidth = value;
         }
      }

      // Gets / sets the color of the crosses drawn on the handles
      // when the uniform bilinear mode draws crosses
      public Color CrossColor
      {
         get
         {
            return crossColor;
         }
         set
         {
            crossColor = value;
         }
      }
      #endregion

      #region Public and protected methods

      public void UpdateChildElements()
      {
         // The two uniform interpolation modes take their own update path; every other mode goes
         // to the virtual overload with no rotation in progress.
         if (this.Viewport.EditingMode == EditingMode.UniformBilinearQ4 ||
             this.Viewport.EditingMode == EditingMode.UniformBiquadraticQ9)
         {
            this.UpdateChildElementsWithUniformLagrangeInterpolation();
         }
         else
         {
            // PointF.Empty stands for "no rotation centre supplied", as this is not a finalized
            // rotation.
            this.UpdateChildElements(false, PointF.Empty);
         }
      }

      public void UpdateChildElements(bool finalizingRotate)
      {
         // Unlike the parameterless overload, this does not check the editing mode, so the uniform
         // Lagrange path is never taken from here.
         this.UpdateChildElements(finalizingRotate, PointF.Empty);
      }

      public virtual void UpdateChildElements(bool finalizingRotate, PointF rotationCenter)
      {
      }

      // Sets the shape of the entity, either to rectangles (R8) or universal quadrilaterals (Q4 or Q9)
      public override void SetShape(Shape shape, bool topLevel, bool degenerated)
      {
         // A shape outside these three cases changes no handles but is still recorded as
         // PreviousShape.
         switch (shape)
         {
            case Shape.Rectilinear:
               {
                  this.RecalculateR8(topLevel, degenerated);
               }
               break;
            case Shape.Bilinear:
               {
                  this.RecalculateQ4(topLevel, degenerated);
               }
               break;
            case Shape.Biquadratic:
               {
                  this.RecalculateQ9(topLevel, degenerated);
               }
               break;
         }

         // Assigned after the switch because RecalculateR8 and RecalculateQ9 read PreviousShape as
         // the shape being left, for example to rebuild mid-sides when leaving Bilinear.
         PreviousShape = shape;
      }

      // Draws the GraphicsEntity using the given graphics
      public override void Draw(Graphics graphics)
      {
         // DrawCrossesMode is also true when no Viewport is attached, so an unattached element
         // draws nothing here.
         if (DrawCrossesMode)
         {
            return;
         }

         graphics.SmoothingMode = SmoothingMode.AntiAlias;

         // Boundaries are drawn first, so child lines are painted over them.
         DrawElementBoundaries(graphics);

         // draw the lines of the child elements

         if (this.Viewport.EditingMode == EditingMode.UniformBiquadraticQ9 ||
             (this.Viewport.EditingMode == EditingMode.UniformBilinearQ4 &&
              !DrawCrossesMode))
         {
            // Crosses mode has already returned above, so this branch is taken for both uniform
            // modes.
            DrawUniformLagrangeInterpolatedChambers(graphics);
         }
         else
         {
            DrawChildElements(graphics);
         }
      }

      protected virtual void DrawUniformLagrangeInterpolatedChambers(Graphics graphics)
      {
      }

      protected virtual void UpdateChildElementsWithUniformLagrangeInterpolation()
      {
      }

      public virtual void ConstrainChamberCenters()
      {
      }

      // Draws the tracker handles for the GraphicsEntity on the given graphics output
      public override void DrawTracker(Graphics graphics)
      {
         // Trackers appear only on a selected element.
         if (!Selected)
         {
            return;
         }
         // The child reference net is shown only when the viewport asks for it and crosses are not
         // being drawn.
         if (this.Viewport != null && this.Viewport.ShowChildNet && !DrawCrossesMode)
         {
            DrawChildElementsReferenceLines(graphics);
         }

         // cache brush and pen
         SolidBrush brush = new SolidBrush(DrawColor);
         // Created once and reused for every handle in the loop below, then disposed at the end.
         Pen crossPen = new Pen(crossColor, (float)penWidth);

         // Starts at 1, so the centre node at index 0 gets no marker and can only be grabbed by
         // hitting it or the element body.
         for (int i = 1; i < HandleCount; i++)
         {
            RectangleF rectangle = GetHandleRectangle(i);

            if (DrawCrossesMode)
            {
               DrawCross(graphics, crossPen, rectangle);
            }
            else
            {
               FillEllipse(graphics, brush, rectangle);
            }
            // Each handle's area is invalidated so the marker is repainted.
            Invalidate(rectangle);
         }
         // The rotation handle at index HandleCount is drawn separately, and never in crosses
         // mode.
         if (this.Viewport.CanRotateGrid && !DrawCrossesMode)
         {
            DrawRotationHandle(graphics, brush);
         }
         brush.Dispose();
         crossPen.Dispose();
      }

      private void DrawCross(Graphics graphics, Pen pen, RectangleF handleRectangle)
      {
         // Two lines through the middle of the handle rectangle, one vertical and one horizontal,
         // form the cross.
         float centerX = handleRectangle.Left + handleRectangle.Width / 2;
         PointF pt1 = new PointF(centerX, handleRectangle.Top);
         PointF pt2 = new PointF(centerX, handleRectangle.Bottom);
         DrawLine(graphics, pen, pt1, pt2);
         float centerY = handleRectangle.Top + handleRectangle.Height / 2;
         pt1 = new PointF(handleRectangle.Left, centerY);
         pt2 = new PointF(handleRectangle.Right, centerY);
         DrawLine(graphics, pen, pt1, pt2);
      }
      // Determines whether the GraphicsEntity intersects with the given point
      // in the viewport coordinates
      public override int HitTest(Point point)
      {
         // Handles are tested before the body, so a click on a handle that overlaps the interior
         // returns that handle's index; index 0 also stands for a hit on the body.
         for (int i = 0; i < TotalHandles; i++)
         {
            RectangleF rectangle = GetHandleRectangle(i);
            if (PointInRectangle(point, rectangle))
            {
               return i;
            }
         }

         // A point inside the boundary but on no handle returns 0, the same result as hitting the
         // centre; -1 means a miss.
         GraphicsPath path = GetElementBoundariesPath();
         if (PointInEntity(point, path))
         {
            return 0;
         }

         return -1;
      }

      // Gets the bounding rectangle of the handle with the given index
      public override RectangleF GetHandleRectangle(int handleIndex)
      {
         // The rectangle is centred on the handle's current position in x.
         PointF handle = GetHandle(handleIndex);
         int size = handleSize;
         if (DrawCrossesMode)
         {
            size = crossSize;
         }
         // Converts the pixel size into image units; for example, at a zoom where one image unit
         // covers two pixels, a 9-pixel handle spans 4.5 units.
         SizeF imageHandleSize = this.Viewport.ViewportToImage(new Size(size, size));
         return new RectangleF(handle.X - imageHandleSize.Width / 2.0f,
                                handle.Y - imageHandleSize.Height / 2.0f,
                                imageHandleSize.Width, imageHandleSize.Height);
      }

      // Gets a handle by index. Handles are drawn for a selected shape to identify resize points
      public override PointF GetHandle(int handleIndex)
      {
         // Reads the live positions, so during a drag the handle follows the pointer rather than
         // its committed location.
         return this.x[handleIndex];
      }

      // Gets the cursor for the given handle, which depends on the location of the handle
      public override Cursor GetHandleCursor(int handleNumber)
      {
         // Corners 1 and 3 are top-left and bottom-right and get diagonal NW-SE arrows; 2 and 4
         // get NE-SW arrows; mid-sides 5 and 7 sit on the top and bottom edges and get vertical
         // arrows, while 6 and 8 get horizontal ones; anything else, including the rotation
         // handle, gets the default cursor.
         if (handleNumber == 0)
         {
            return Cursors.SizeAll;
         }
         else if (handleNumber == 1 || handleNumber == 3)
         {
            return Cursors.SizeNWSE;
         }
         else if (handleNumber == 2 || handleNumber == 4)
         {
            return Cursors.SizeNESW;
         }
         else if (handleNumber == 5 || handleNumber == 7)
         {
            return Cursors.SizeNS;
         }
         else if (handleNumber == 6 || handleNumber == 8)
         {
            return Cursors.SizeWE;
         }
         else
         {
            return Cursors.Default;
         }
      }

      // Moves a handle to the given point, or rotates the element when the rotation handle is moved
      public override void MoveHandleTo(Point point, Int32 handleIndex)
      {
         // Without a viewport there is no way to map the pointer into image coordinates, so the
         // move is ignored.
         if (this.Viewport == null)
         {
            return;
         }
         // Indices below HandleCount are nodes; HandleCount itself is the rotation handle.
         if (handleIndex < HandleCount)
         {
            // Pointer position in image coordinates.
            PointF _x = this.Viewport.ViewportToImage(point);
            if (this.Viewport.Shape == Shape.Rectilinear)
            {
               bool finalize = false;
               // In the rectangular shape, a handle move also moves neighbouring nodes so the
               // element stays a rectangle.
               MoveRectangularNodalMotion(_x, handleIndex, finalize);
            }
            else
            {
               // du is measured from the committed position; for example, x0 = (10,0) with the
               // pointer at (12,3) gives du = (2,3), and only that handle is then moved to (12,3).
               this.du = Subtract(_x, this.x0[handleIndex]);
               for (int i = 0; i < TotalHandles; i++)
               {
                  // Every handle is first reset to its committed position, so moves from earlier
                  // drag events do not build up.
                  this.x[i] = this.x0[i];
                  if (i == handleIndex)
                  {
                     this.x[i] = Add(this.x[i], this.du);
                  }
               }
            }

            if (this.Viewport.Shape != Shape.Biquadratic)
            {
               // The Q9 centre is an independent node and is left alone; the other shapes
               // re-derive the centre from the corners on each move.
               RecalculateElementCenter();
            }
         }
         else // rotate the Quadrilateral
         {
            // New absolute angle from the centre to the pointer; dAngle keeps it relative to the
            // committed Angle until FinalizeRotate.
            float newAngle = GetRotationAngle(point);
            this.dAngle = newAngle - Angle;
            RotateAroundCenter(dAngle);
         }
         // Child elements follow the live handle positions on every drag event.
         UpdateChildElements();

         GraphicsPath elementBoundariesPath = GetElementBoundariesPath();
         RectangleF elementBoundaries = elementBoundariesPath.GetBounds();
         // The region invalidated is the bounding box of the new boundary path.
         Invalidate(elementBoundaries);
      }
      public override void RotateAroundCenter(float d_angle)
      {
         // The rotation handle is set first, at the total angle, because the loop below stops
         // short of index HandleCount.
         ResetRotationHandle(Angle + d_angle);
         for (int i = 1; i < HandleCount; i++)
         {
            // Each node is rotated from its committed position about the committed centre, so
            // repeated calls with growing d_angle give the same result as a single call.
            this.x[i] = Rotate(this.x0[i], d_angle, this.x0[0]);
         }
      }

      // Moves the GraphicsEntity by dx and dy
      public override void Move(Point startPoint, Point lastPoint)
      {
         PointF _x_start = this.Viewport.ViewportToImage(startPoint);
         PointF _x_end = this.Viewport.ViewportToImage(lastPoint);

         // The offset runs from the drag start to the current point and is applied to all handles
         // alike, which gives a rigid translation preview.
         this.du = Subtract(_x_end, _x_start);
         for (int i = 0; i < TotalHandles; i++)
         {
            // Built from x0 rather than x, so the offset is never applied twice.
            this.x[i] = Add(this.x0[i], this.du);
         }
         UpdateChildElements();

         GraphicsPath elementBoundariesPath = GetElementBoundariesPath();
         RectangleF elementBoundaries = elementBoundariesPath.GetBounds();
         Invalidate(elementBoundaries);
      }
      // Finalizes the move by committing the displacement to the handles
      public override void FinalizeMove(Point startPoint, Point lastPoint)
      {
         PointF _x_start = this.Viewport.ViewportToImage(startPoint);
         PointF _x_end = this.Viewport.ViewportToImage(lastPoint);

         // The same offset as the last Move call, recomputed from the end points and stored
         // permanently in u.
         this.du = Subtract(_x_end, _x_start);
         for (int i = 0; i < TotalHandles; i++)
         {
            this.u[i] = Add(this.u[i], du);
         }

         // After du is cleared, x0 already includes the move, so copying it back leaves the
         // element where the preview showed it.
         this.du = new PointF(0.0f, 0.0f);
         for (int i = 0; i < TotalHandles; i++)
         {
            this.x[i] = x0[i];
         }
         UpdateChildElements();
      }

      public override void FinalizeReshapeOrRotate(Point lastPoint, int handleIndex)
      {
         // Index 0, the centre or body, finalizes nothing here; moving the whole element goes
         // through FinalizeMove.
         if (handleIndex > 0 && handleIndex < HandleCount)
         {
            FinalizeReshape(lastPoint, handleIndex);
         }
         else if (handleIndex == HandleCount)
         {
            // Uses the dAngle left by the last rotation drag rather than recomputing it from
            // lastPoint.
            FinalizeRotate(dAngle);
         }
      }

      public void FinalizeReshape(Point lastPoint, int handleIndex)
      {
         // lastPoint must be the same pointer position as the last MoveHandleTo call for the
         // committed shape to match the preview.
         PointF _x = this.Viewport.ViewportToImage(lastPoint);
         if (this.Viewport.Shape == Shape.Rectilinear)
         {
            bool finalize = true;
            MoveRectangularNodalMotion(_x, handleIndex, finalize);
         }
         else
         {
            this.du = Subtract(_x, this.x0[handleIndex]);
            // Only the dragged handle's displacement grows; with x0 = (10,0) and the pointer at
            // (12,3), u gains (2,3), so x0 becomes (12,3).
            this.u[handleIndex] = Add(this.u[handleIndex], du);
            this.du = new PointF(0.0f, 0.0f);
            // With du cleared, the handle's committed position now equals the pointer, so x and x0
            // agree again.
            this.x[handleIndex] = x0[handleIndex];
         }

         if (this.Viewport != null &&
             this.Viewport.Shape != Shape.Biquadratic)
         {
            RecalculateElementCenter();
         }
         UpdateChildElements();
      }

      public void FinalizeRotate(float d_angle)
      {
         // The centre at index 0 is not rotated, so x0[0] stays fixed while the loop runs, and
         // each call uses the same pivot.
         for (int i = 1; i < HandleCount; i++)
         {
            this.x[i] = Rotate(this.x0[i], d_angle, x0[0]);
            // The design location is rotated as well; this keeps later reshapes and the Lagrange
            // mapping aligned with the rotated frame, and leaves the rotation in X rather than in
            // u.
            this.X[i] = Rotate(this.X[i], d_angle, x0[0]);
            // u is rebuilt so that X plus u gives the rotated live position.
            this.u[i] = Subtract(this.x[i], X[i]);
         }
         bool finalizingRotate = true;
         UpdateChildElements(finalizingRotate);
         // The angle is committed only after the children were updated; dAngle is then cleared so
         // that Angle plus dAngle stays equal to the same total.
         this.Angle += d_angle;
         this.dAngle = 0.0f;
      }

      protected virtual void DrawChildElements(Graphics graphics)
      {
      }

      protected virtual void DrawChildElementsReferenceLines(Graphics graphics)
      {
      }

      protected float GetRotationAngle(Point point)
      {
         // Measured from the live centre x[0] in image coordinates.
         PointF _x = this.Viewport.ViewportToImage(point);
         PointF _dx = Subtract(_x, this.x[0]);
         // Math.Atan2 returns radians in the range from -π to π, with zero pointing along +X.
         return (float)Math.Atan2((float)_dx.Y, (float)_dx.X);
      }
      protected void DrawElementBoundaries(Graphics graphics)
      {
         Pen pen = new Pen(DrawColor, (float)this.PenWidth);

         GraphicsPath path = GetElementBoundariesPath();

         DrawPath(graphics, pen, path);

         pen.Dispose();
         // Determines the boundaries of the path to invalidate
         RectangleF boundaries = path.GetBounds();
         Invalidate(boundaries);
      }
      protected void DrawRotationHandle(Graphics graphics, Brush brush)
      {
         SizeF mySize = this.Viewport.ViewportToImage(new Size(handleSize, handleSize));
         // Circle radius in image units; the rectangle below spans twice this radius around the
         // centre.
         float circleSize = this.Viewport.ViewportToImage((float)rotationCircleSize);
         RectangleF rotationCircle = new RectangleF(this.x[0].X - circleSize, this.x[0].Y - circleSize,
                                                    2 * circleSize, 2 * circleSize);
         // Total angle, including the rotation still being dragged, converted from radians to
         // degrees for FillPie.
         float angle = (Angle + dAngle) * 180.0f / (float)Math.PI;

         // The unfilled wedge lies between zero and the current angle: at 30° the pie runs from
         // 30° round to 360°, and at -30° it starts at 0° and sweeps 330°, so the gap covers -30°
         // to 0°.
         float sweepAngle = 360 - angle;
         if (angle < -EPSILON)
         {
            sweepAngle = 360 + angle;
            angle = 0;
         }
         Brush colorBrush = new SolidBrush(Color.FromArgb(128, DrawColor));
         // The pie uses DrawColor at half opacity (alpha 128) and is drawn in viewport
         // coordinates.
         graphics.FillPie(colorBrush, this.Viewport.ImageToViewport(rotationCircle), angle, sweepAngle);

         Pen pen = new Pen(DrawColor, (float)PenWidth);
         graphics.DrawEllipse(pen, this.Viewport.ImageToViewport(rotationCircle));
         if (this.Viewport != null)
         {
            // Placing the handle here keeps it on the circle at the live angle, even before any
            // rotation drag has moved it.
            ResetRotationHandle(Angle + dAngle);
         }
         PointF rotationPoint = GetHandle(HandleCount);

         // A spoke joins the centre to the rotation handle.
         DrawLine(graphics, pen, this.x[0], rotationPoint);

         pen.Dispose();

         RectangleF handleRectangle = GetHandleRectangle(HandleCount);
         FillEllipse(graphics, brush, handleRectangle);
         Invalidate(handleRectangle);
      }

      protected void ResetRotationHandle(float angle)
      {
         // Unit direction of the handle: cosine and sine of the angle in radians.
         float _angle = (float)Math.Cos((double)angle);
         float _angle2 = (float)Math.Sin((double)angle);
         // 150 image units is used only when there is no viewport for converting the pixel radius.
         float circleSize = 150;
         if (this.Viewport != null)
         {
            float localRCS = (float)this.rotationCircleSize;
            float imageCircleSize = this.Viewport.ViewportToImage(localRCS);
            circleSize = imageCircleSize;
         }
         // For example, an angle of 0 with a radius of 30 places the handle 30 units to the right
         // of the centre, at the same height.
         this.x[HandleCount].X = this.x[0].X + circleSize * _angle;
         this.x[HandleCount].Y = this.x[0].Y + circleSize * _angle2;
      }

      // used when grid material configuration is set.
      public void SetInitialHandlesMaterialCoordinates(
         PointF center,
         float halfWidth,
         float halfHeight
         )
      {
         // Corners run 1 top-left, 2 top-right, 3 bottom-right, 4 bottom-left when Y grows
         // downward; with centre (100,50), halfWidth 20 and halfHeight 10, corner 1 is (80,40) and
         // corner 3 is (120,60).
         this.X[1] = new PointF(center.X - halfWidth, center.Y - halfHeight);
         this.X[2] = new PointF(center.X + halfWidth, center.Y - halfHeight);
         this.X[3] = new PointF(center.X + halfWidth, center.Y + halfHeight);
         this.X[4] = new PointF(center.X - halfWidth, center.Y + halfHeight);
         // Only nine-handle elements get mid-sides: 5 is on edge 1-2, 6 on 2-3, 7 on 3-4 and 8 on
         // 4-1, so in the example X[5] is (100,40).
         if (HandleCount == 9)
         {
            this.X[5] = new PointF((this.X[1].X + this.X[2].X) / 2.0f,
                                   (this.X[1].Y + this.X[2].Y) / 2.0f);
            this.X[6] = new PointF((this.X[2].X + this.X[3].X) / 2.0f,
                                   (this.X[2].Y + this.X[3].Y) / 2.0f);
            this.X[7] = new PointF((this.X[3].X + this.X[4].X) / 2.0f,
                                   (this.X[3].Y + this.X[4].Y) / 2.0f);
            this.X[8] = new PointF((this.X[4].X + this.X[1].X) / 2.0f,
                                   (this.X[4].Y + this.X[1].Y) / 2.0f);
         }

         float circleSize = 150;
         if (this.Viewport != null)
         {
            float localRCS = (float)this.rotationCircleSize;
            float imageCircleSize = this.Viewport.ViewportToImage(localRCS);
            circleSize = imageCircleSize;
         }

         float _angle = (float)Math.Cos((double)(Angle + dAngle));
         float _angle2 = (float)Math.Sin((double)(Angle + dAngle));
         // The rotation handle is placed from the existing X[0], which this method does not set;
         // the corners above are built from center, so the two must agree.
         this.X[HandleCount].X = this.X[0].X + circleSize * _angle;
         this.X[HandleCount].Y = this.X[0].Y + circleSize * _angle2;
         // Unrotated setups return early, so the corners stay axis-aligned.
         if (Math.Abs(Angle + dAngle) < GraphicsEntity.EPSILON)
         {
            return;
         }

         // Rotate the remaining handles about the centre; the rotation handle at index
         // HandleCount was placed at the angle above.
         for (int handleIndex = 1; handleIndex < HandleCount; handleIndex++)
         {
            // Design locations are rotated about X[0], so X[0] must already equal center for the
            // corners to turn about the centre of the rectangle.
            this.X[handleIndex] = Rotate(this.X[handleIndex], Angle + dAngle, this.X[0]);
         }
      }

      protected virtual void SetDesignLocationsForUniformLagrangeInterpolatedMaterialConfiguration(
         bool unevenColumns)
      {
      }
      #endregion

      #region Private methods
      // Recalculates the internal configuration of the Quadrilateral R8 Finite Element 2D
      // when the number of handles, or coordinates of any of the handles change
      // topLevel = true if it is a top-level entity (e.g. QuadrilateralGrid, PanelSet) 
      // that overrides the XML drawing locations (it is used to identify the entities
      // that will need a different drawing procedure (SetShape() method) than the conventional quads or holes).
      // degenerated = true if the element is degenerated into R8
      protected override void RecalculateR8(bool topLevel, bool degenerated)
      {
         // Without a viewport nothing is recomputed and the handle count is left unchanged.
         if (this.Viewport == null)
         {
            return;
         }
         // R8 uses all nine nodes.
         numberOfHandles = 9;
         // The centre becomes the mean of the four corners.
         this.x[0] = CalculateCenterNodeFromCornerNodes();
         
         // DegenerateToR8 works on copies of the mid-sides, so the rectangle's size is measured
         // from the values before the rebuild.
         PointF tempX5 = this.x[5];
         PointF tempX6 = this.x[6];
         PointF tempX7 = this.x[7];
         PointF tempX8 = this.x[8];

         // A Q4 element has no meaningful mid-side nodes, so they are first taken as edge
         // midpoints of the current corners.
         if (PreviousShape == Shape.Bilinear)
         {
            // calculate coordinates of mid sides nodes
            CalculateMidSideNodesFromCornerNodes(ref tempX5, ref tempX6, ref tempX7, ref tempX8);
         }

         // This runs before DegenerateToR8, so the rectangle is built around the aligned centre.
         AlignMaterialAndCurrentCenters(topLevel, degenerated);

         // Replaces corners and mid-sides with a true rectangle around x[0].
         DegenerateToR8(tempX5, tempX6, tempX7, tempX8);

         // The rotation handle is repositioned only when the grid allows rotation.
         if (this.Viewport.CanRotateGrid)
         {
            SetRotationHandle();
         }
      }

      protected override void RecalculateQ4(bool topLevel, bool degenerated)
      {
         if (this.Viewport == null)
         {
            return;
         }
         // Q4 drops the mid-sides: HandleCount becomes 5, so index 5 now holds the rotation
         // handle.
         numberOfHandles = 5;
         this.x[0] = CalculateCenterNodeFromCornerNodes();

         AlignMaterialAndCurrentCenters(topLevel, degenerated);

         if (this.Viewport.CanRotateGrid)
         {
            SetRotationHandle();
         }
      }
      protected override void RecalculateQ9(bool topLevel, bool degenerated)
      {
         if (this.Viewport == null)
         {
            return;
         }
         // Q9 keeps nine nodes, and its mid-sides may sit off the straight edges.
         numberOfHandles = 9;
         this.x[0] = CalculateCenterNodeFromCornerNodes();

         // Mid-sides are rebuilt only when coming from Q4; coming from R8 they are kept as they
         // are.
         if (PreviousShape == Shape.Bilinear)
         {
            // calculate coordinates of mid sides nodes
            CalculateMidSideNodesFromCornerNodes();
         }

         AlignMaterialAndCurrentCenters(topLevel, degenerated);

         if (this.Viewport.CanRotateGrid)
         {
            SetRotationHandle();
         }
      }

      private PointF CalculateCenterNodeFromCornerNodes()
      {
         // Plain average of the four corners; for corners (80,40), (120,40), (120,60) and (80,60)
         // this gives (100,50).
         float centerX = (this.x[1].X + this.x[2].X + this.x[3].X + this.x[4].X) / 4.0f;
         float centerY = (this.x[1].Y + this.x[2].Y + this.x[3].Y + this.x[4].Y) / 4.0f;
         return new PointF(centerX, centerY);
      }

      private void CalculateMidSideNodesFromCornerNodes()
      {
         this.x[5] = new PointF((this.x[1].X + this.x[2].X) / 2.0f, (this.x[1].Y + this.x[2].Y) / 2.0f);
                                 
         this.x[6] = new PointF((this.x[2].X + this.x[3].X) / 2.0f, (this.x[2].Y + this.x[3].Y) / 2.0f);
                                 
         this.x[7] = new PointF((this.x[3].X + this.x[4].X) / 2.0f, (this.x[3].Y + this.x[4].Y) / 2.0f);
        
         this.x[8] = new PointF((this.x[4].X + this.x[1].X) / 2.0f, (this.x[4].Y + this.x[1].Y) / 2.0f);
      }

      /// <summary>
      /// Writes into the caller's variables instead of x, so the live mid-sides are left unchanged.
      /// </summary>
      private void CalculateMidSideNodesFromCornerNodes(ref PointF X5, ref PointF X6,
                                                        ref PointF X7, ref PointF X8)
      {
         X5 = new PointF((this.x[1].X + this.x[2].X) / 2.0f, (this.x[1].Y + this.x[2].Y) / 2.0f);

         X6 = new PointF((this.x[2].X + this.x[3].X) / 2.0f, (this.x[2].Y + this.x[3].Y) / 2.0f);

         X7 = new PointF((this.x[3].X + this.x[4].X) / 2.0f, (this.x[3].Y + this.x[4].Y) / 2.0f);

         X8 = new PointF((this.x[4].X + this.x[1].X) / 2.0f, (this.x[4].Y + this.x[1].Y) / 2.0f);
      }

      private void AlignMaterialAndCurrentCenters(bool topLevel, bool degenerated)
      {
         // Only degenerated, non-top-level elements are pinned to their design centre; other
         // elements are left where they are.
         if (!topLevel)
         {
            if (degenerated) // keep the center node aligned on its design location
            {
               // For example, x[0] = (102,51) with X[0] = (100,50) gives an offset of (2,1), and
               // every handle shifts back by that amount.
               PointF dxCenter = Subtract(this.x[0], this.X[0]);
               for (int handleIndex = 0; handleIndex < TotalHandles; handleIndex++)
               {
                  this.x[handleIndex] = Subtract(this.x[handleIndex], dxCenter);
               }
            }
         }
      }

      private void CalculateUnrotatedR8(PointF X5, PointF X6, PointF X7, PointF X8, 
                                        ref double _dx1, ref double _dy1, ref double _dx2, ref double _dy2)
      {
         // The vector from mid-side 7 to mid-side 5 spans the element vertically, so its length
         // L_1 becomes the rectangle's height.
         _dx1 = X5.X - X7.X;
         _dy1 = X5.Y - X7.Y;
         float L_1 = (float)Math.Sqrt((Math.Pow(_dx1, 2.0) + Math.Pow(_dy1, 2.0)));

         // The vector from 8 to 6 spans it horizontally, so L_2 becomes the width; with 5 =
         // (100,40), 7 = (100,60), 6 = (120,50) and 8 = (80,50), the rectangle is 40 by 20.
         _dx2 = X6.X - X8.X;
         _dy2 = X6.Y - X8.Y;
         float L_2 = (float)Math.Sqrt(Math.Pow(_dx2, 2.0) + Math.Pow(_dy2, 2.0));

         // Form an unrotated rectilinear coordinate system
         // around the current element center
         this.x[1] = new PointF(this.x[0].X - L_2 / 2.0f, this.x[0].Y - L_1 / 2.0f);
         // The axis vectors are returned through the ref parameters so that RotateUnrotatedR8 can
         // orient the rectangle to match them.
         this.x[2] = new PointF(this.x[0].X + L_2 / 2.0f, this.x[0].Y - L_1 / 2.0f);
         this.x[3] = new PointF(this.x[0].X + L_2 / 2.0f, this.x[0].Y + L_1 / 2.0f);
         this.x[4] = new PointF(this.x[0].X - L_2 / 2.0f, this.x[0].Y + L_1 / 2.0f);

         // calculate coordinates of mid sides nodes
         CalculateMidSideNodesFromCornerNodes();
      }

      private void RotateUnrotatedR8(double _dx1, double _dy1, double _dx2, double _dy2)
      {
         // calculate the angle of its orientation
         double L_1 = Math.Sqrt(_dx1 * _dx1 + _dy1 * _dy1);
         double L_2 = Math.Sqrt(_dx2 * _dx2 + _dy2 * _dy2);

         // alpha is the angle between the two mid-side axes; in the example the dot product of
         // (0,-20) and (40,0) is 0, so alpha is π/2.
         double alpha = Math.Acos((_dx1 * _dx2 + _dy1 * _dy2) / L_1 / L_2);

         // psi is the direction of the horizontal axis from node 8 to node 6; it is 0 in the
         // example.
         double psi = Math.Atan2(_dy2, _dx2);
         // The orientation splits the axes' skew from a right angle evenly between them; for
         // perpendicular axes it is just psi. This local Angle hides the property, which is not
         // changed here.
         float Angle = (float)(psi - (Math.PI / 2.0 - alpha) / 2.0);
         // For alpha above π/2 this expression is algebraically equal to the one above.
         if (alpha > Math.PI / 2.0)
         {
            Angle = (float)(psi + (alpha - Math.PI / 2.0) / 2.0);
         }

         // Rotate the remaining handles if necessary
         for (int handleIndex = 1; handleIndex <= 8; handleIndex++)
         {
            // Rotated about the live centre; index 0 is the pivot and is not moved.
            this.x[handleIndex] = Rotate(this.x[handleIndex], Angle, this.x[0]);
         }
      }

      // Sets the element to R8 using particular background mesh as a coordinate system
      private void DegenerateToR8(PointF X5, PointF X6, PointF X7, PointF X8)
      {
         // Filled in by CalculateUnrotatedR8 and then passed on, so both steps see the same axes.
         double _dx1 = 0.0;
         double _dy1 = 0.0;
         double _dx2 = 0.0;
         double _dy2 = 0.0;

         // Step one builds an axis-aligned rectangle whose sizes come from the original mid-sides.
         CalculateUnrotatedR8(X5, X6, X7, X8,
                              ref _dx1, ref _dy1, 
                              ref _dx2, ref _dy2);

         // Step two turns that rectangle to match the original axes.
         RotateUnrotatedR8(_dx1, _dy1, _dx2, _dy2);
      }

      // Sets the rotation handle of the given element to its appropriate location
      private void SetRotationHandle()
      {
         // 150 image units is used only without a viewport.
         float circleSize = 150;
         if (this.Viewport != null)
         {
            circleSize = this.Viewport.ViewportToImage((float)this.rotationCircleSize);
         }

         float _cos = (float)Math.Cos((double)Angle);
         float _sin = (float)Math.Sin((double)Angle);
         // Uses the committed Angle alone, so any pending dAngle is dropped; it is cleared just
         // below.
         this.x[HandleCount].X = this.x[0].X + circleSize * _cos;
         this.x[HandleCount].Y = this.x[0].Y + circleSize * _sin;
         this.dAngle = 0.0f;
      }

      protected GraphicsPath GetElementBoundariesPath()
      {
         GraphicsPath path = new GraphicsPath();
         // Two points per side are requested unless a nine-node biquadratic element is shown,
         // which gets 20.
         int numberOfInterpolationPoints = 2;
         ILagrange lagrange = null;
         // All three conditions must hold; a Q4 element shown while the viewport shape is
         // Biquadratic still takes the four-node branch.
         if (this.Viewport != null &&
             this.Viewport.Shape == Shape.Biquadratic &&
             numberOfHandles == 9)
         {
            lagrange = new LagrangeQ9(this.x);
            numberOfInterpolationPoints = 20;
         }
         else
         {
            lagrange = new LagrangeQ4(this.x);
         }
         // The sides are appended in order top, right, bottom, left, so the path goes once around
         // the element.
         PointF[] bounds = lagrange.GetTopCurvePoints(numberOfInterpolationPoints);
         path.AddLines(bounds);
         PointF[] right = lagrange.GetRightCurvePoints(numberOfInterpolationPoints);
         path.AddLines(right);
         PointF[] bottom = lagrange.GetBottomCurvePoints(numberOfInterpolationPoints);
         path.AddLines(bottom);
         PointF[] left = lagrange.GetLeftCurvePoints(numberOfInterpolationPoints);
         path.AddLines(left);

         return path;
      }

      protected PointF TransformVector(PointF Zai, PointF du0)
      {
         // The first interpolation is built over committed positions and the second over live
         // ones.
         LagrangeQ9 lagrange0 = new LagrangeQ9(this.x0);
         LagrangeQ9 lagrange = new LagrangeQ9(this.x);

         // Jacobian of the committed configuration and inverse Jacobian of the live configuration,
         // both at the same parametric point Zai.
         float[,] jacobian0 = lagrange0.JacobianMatrix(Zai);
         float[,] invJacobian = lagrange.InverseOfJacobianMatrix(Zai);

         PointF dX = new PointF(0.0f, 0.0f);
         // Expanded product invJ times J0 times du0, so the vector is mapped from the committed
         // shape into the live one; when both shapes match, du0 is returned unchanged.
         dX.X = (invJacobian[0, 0] * jacobian0[0, 0] + invJacobian[0, 1] * jacobian0[1, 0]) * du0.X +
                (invJacobian[0, 0] * jacobian0[0, 1] + invJacobian[0, 1] * jacobian0[1, 1]) * du0.Y;
         dX.Y = (invJacobian[1, 0] * jacobian0[0, 0] + invJacobian[1, 1] * jacobian0[1, 0]) * du0.X +
                (invJacobian[1, 0] * jacobian0[0, 1] + invJacobian[1, 1] * jacobian0[1, 1]) * du0.Y;

         return dX;
      }

      private Boolean DrawCrossesMode
      {
         get
         {
            // With no viewport attached, this reports crosses mode.
            Boolean retFlag = true;
            if (this.Viewport != null)
            {
               // Crosses are drawn only in the uniform bilinear mode, and only when the viewport's
               // cross flag is also set.
               retFlag = this.Viewport.EditingMode == EditingMode.UniformBilinearQ4 &&
                         this.Viewport.UniformBilinearQ4DrawCrosses;
            }
            return retFlag;
         }
      }

      private void RecalculateElementCenter()
      {
         // The design centre is taken from the live corners and its displacement is cleared, so
         // x0[0] equals the corner mean.
         this.X[0] = new PointF((x[1].X + x[2].X + x[3].X + x[4].X) / 4.0f,
                              (x[1].Y + x[2].Y + x[3].Y + x[4].Y) / 4.0f);
         this.u[0] = new PointF(0.0f, 0.0f);
         // The rotation handle then moves along with the new centre.
         ResetRotationHandle(Angle);
      }
      private void MoveRectangularNodalMotion(PointF _x, int handleIndex, Boolean finalize)
      {
         // du is measured from the committed position of the dragged handle; ProjectDisplacements
         // reads it, so it must be set first.
         this.du = Subtract(_x, this.x0[handleIndex]);
         PointF zai = PointF.Empty;
         PointF eta = PointF.Empty;
         // Splits du along the rectangle's two mid-side axes.
         ProjectDisplacements(ref zai, ref eta);
         if (!finalize)
         {
            // The preview restarts from committed positions on every drag event.
            for (int i = 0; i < TotalHandles; i++)
            {
               this.x[i] = this.x0[i];
            }

            // Corners and mid-sides move different sets of neighbours; other indices, including 0,
            // only reset x.
            if (handleIndex >= 1 && handleIndex <= 4)
            {
               MoveCornerNode(handleIndex, zai, eta);
            }
            else if (handleIndex >= 5 && handleIndex <= 8)
            {
               MoveMidSideNode(handleIndex, zai, eta);
            }
         }
         else
         {
            if (handleIndex >= 1 && handleIndex <= 4)
            {
               FinalizeMoveCornerNode(handleIndex, zai, eta);
            }
            else if (handleIndex >= 5 && handleIndex <= 8)
            {
               FinalizeMoveMidSideNode(handleIndex, zai, eta);
            }
         }
      }

      // Note: zai and eta are increments of the node motion caused by du (and not simply components of du)
      private void MoveCornerNode(int handleIndex, PointF zai, PointF eta)
      {
         // The dragged corner takes the full du.
         this.x[handleIndex] = Add(this.x[handleIndex], du);
         // Each neighbour of the dragged corner moves with it along their shared edge, and the
         // opposite corner stays put. With axes along X and Y and du = (3,-2) on corner 1, corner
         // 2 moves by (0,-2), corner 4 by (3,0), and corner 3 keeps its place.
         if (handleIndex == 1)
         {
            this.x[2] = Add(this.x[2], eta);
            this.x[4] = Add(this.x[4], zai);
         }
         else if (handleIndex == 2)
         {
            this.x[1] = Add(this.x[1], eta);
            this.x[3] = Add(this.x[3], zai);
         }
         else if (handleIndex == 3)
         {
            this.x[2] = Add(this.x[2], zai);
            this.x[4] = Add(this.x[4], eta);
         }
         else if (handleIndex == 4)
         {
            this.x[1] = Add(this.x[1], zai);
            this.x[3] = Add(this.x[3], eta);
         }
         // Mid-sides are re-averaged from the moved corners.
         RecalculateMidSideNodesCurrentConfigurations();
      }

      private void RecalculateMidSideNodesCurrentConfigurations()
      {
         // Each mid-side sits at the average of its edge's two corners.
         this.x[5] = Divide(Add(this.x[1], this.x[2]), 2.0f);
         this.x[6] = Divide(Add(this.x[2], this.x[3]), 2.0f);
         this.x[7] = Divide(Add(this.x[3], this.x[4]), 2.0f);
         this.x[8] = Divide(Add(this.x[4], this.x[1]), 2.0f);
      }

      // Note: zai and eta are increments of the node motion caused by du
      // (and not simply components of du)
      private void MoveMidSideNode(int handleIndex, PointF zai, PointF eta)
      {
         // Node 5 is moved by increment of eta
         if (handleIndex == 5)
         {
            // Node 5 and both corners of its edge move only along the 5-7 axis, so the top edge
            // shifts without tilting.
            this.x[5] = Add(this.x[5], eta);
            this.x[1] = Add(this.x[1], eta);
            this.x[2] = Add(this.x[2], eta);
            // The two side mid-sides are re-averaged; node 7 on the opposite edge stays.
            this.x[8] = Divide(Add(this.x[1], this.x[4]), 2.0f);
            this.x[6] = Divide(Add(this.x[2], this.x[3]), 2.0f);
         }
         // Node 6 is moved by increment of zai
         else if (handleIndex == 6)
         {
            this.x[6] = Add(this.x[6], zai);
            this.x[2] = Add(this.x[2], zai);
            this.x[3] = Add(this.x[3], zai);
            this.x[5] = Divide(Add(this.x[1], this.x[2]), 2.0f);
            this.x[7] = Divide(Add(this.x[3], this.x[4]), 2.0f);
         }
         // Node 7 is moved by increment of eta
         else if (handleIndex == 7)
         {
            this.x[7] = Add(this.x[7], eta);
            this.x[3] = Add(this.x[3], eta);
            this.x[4] = Add(this.x[4], eta);
            this.x[6] = Divide(Add(this.x[2], this.x[3]), 2.0f);
            this.x[8] = Divide(Add(this.x[4], this.x[1]), 2.0f);
         }
         // Node 8 is moved by increment of zai
         else if (handleIndex == 8)
         {
            this.x[8] = Add(this.x[8], zai);
            this.x[4] = Add(this.x[4], zai);
            this.x[1] = Add(this.x[1], zai);
            this.x[5] = Divide(Add(this.x[1], this.x[2]), 2.0f);
            this.x[7] = Divide(Add(this.x[3], this.x[4]), 2.0f);
         }
      }

      private void SyncMidSideNodes()
      {
         // Copies committed mid-sides back into x once their displacements have been updated.
         this.x[5] = this.x0[5];
         this.x[6] = this.x0[6];
         this.x[7] = this.x0[7];
         this.x[8] = this.x0[8];
      }
      private void FinalizeMoveCornerNode(int handleIndex, PointF zai, PointF eta)
      {
         // The committed displacements mirror the preview of MoveCornerNode.
         this.u[handleIndex] = Add(this.u[handleIndex], du);
         if (handleIndex == 1)
         {
            this.u[2] = Add(this.u[2], eta);
            this.u[4] = Add(this.u[4], zai);
            // Each mid-side gains half the sum of its two corners' increments, taking du as zai
            // plus eta. For node 5 between corners 1 and 2 this is (zai + eta + eta) / 2, which
            // equals eta + zai/2.
            this.u[5] = Add(this.u[5], Add(eta, Divide(zai, 2.0f)));
            this.u[8] = Add(this.u[8], Add(zai, Divide(eta, 2.0f)));
            this.u[6] = Add(this.u[6], Divide(eta, 2.0f));
            this.u[7] = Add(this.u[7], Divide(zai, 2.0f));
            // With du cleared, x0 holds the new shape; only the corners that moved are copied
            // back, since corner 3 never left x0.
            this.du = new PointF(0.0f, 0.0f);
            this.x[1] = this.x0[1];
            this.x[2] = this.x0[2];
            this.x[4] = this.x0[4];
            // The mid-sides were moved in the preview, so they are refreshed from x0 too.
            SyncMidSideNodes();
         }
         else if (handleIndex == 2)
         {
            this.u[1] = Add(this.u[1], eta);
            this.u[3] = Add(this.u[3], zai);
            this.u[5] = Add(this.u[5], Add(eta, Divide(zai, 2.0f)));
            this.u[6] = Add(this.u[6], Add(zai, Divide(eta, 2.0f)));
            this.u[7] = Add(this.u[7], Divide(zai, 2.0f));
            this.u[8] = Add(this.u[8], Divide(eta, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[2] = this.x0[2];
            this.x[1] = this.x0[1];
            this.x[3] = this.x0[3];
            SyncMidSideNodes();
         }
         else if (handleIndex == 3)
         {
            this.u[2] = Add(this.u[2], zai);
            this.u[4] = Add(this.u[4], eta);
            this.u[6] = Add(this.u[6], Add(zai, Divide(eta, 2.0f)));
            this.u[7] = Add(this.u[7], Add(eta, Divide(zai, 2.0f)));
            this.u[5] = Add(this.u[5], Divide(zai, 2.0f));
            this.u[8] = Add(this.u[8], Divide(eta, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[3] = this.x0[3];
            this.x[2] = this.x0[2];
            this.x[4] = this.x0[4];
            SyncMidSideNodes();
         }
         else if (handleIndex == 4)
         {
            this.u[1] = Add(this.u[1], zai);
            this.u[3] = Add(this.u[3], eta);
            this.u[7] = Add(this.u[7], Add(eta, Divide(zai, 2.0f)));
            this.u[8] = Add(this.u[8], Add(zai, Divide(eta, 2.0f)));
            this.u[5] = Add(this.u[5], Divide(zai, 2.0f));
            this.u[6] = Add(this.u[6], Divide(eta, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[4] = this.x0[4];
            this.x[1] = this.x0[1];
            this.x[3] = this.x0[3];
            SyncMidSideNodes();
         }
      }
      private void FinalizeMoveMidSideNode(int handleIndex, PointF zai, PointF eta)
      {
         // Node 5 is moved by increment of eta
         if (handleIndex == 5)
         {
            // The edge's node and its two corners take the full eta, while the adjacent mid-sides
            // take half, matching the averages shown in the preview.
            this.u[5] = Add(this.u[5], eta);
            this.u[1] = Add(this.u[1], eta);
            this.u[2] = Add(this.u[2], eta);
            this.u[6] = Add(this.u[6], Divide(eta, 2.0f));
            this.u[8] = Add(this.u[8], Divide(eta, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            // Every node that moved in the preview is reset to its new committed position.
            this.x[5] = this.x0[5];
            this.x[1] = this.x0[1];
            this.x[2] = this.x0[2];
            this.x[6] = this.x0[6];
            this.x[8] = this.x0[8];
         }
         // Node 6 is moved by increment of zai
         else if (handleIndex == 6)
         {
            // Node 6 mirrors node 5, using zai along the 8-6 axis.
            this.u[6] = Add(this.u[6], zai);
            this.u[2] = Add(this.u[2], zai);
            this.u[3] = Add(this.u[3], zai);
            this.u[5] = Add(this.u[5], Divide(zai, 2.0f));
            this.u[7] = Add(this.u[7], Divide(zai, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[6] = this.x0[6];
            this.x[2] = this.x0[2];
            this.x[3] = this.x0[3];
            this.x[5] = this.x0[5];
            this.x[7] = this.x0[7];
         }
         // Node 7 is moved by increment of eta
         else if (handleIndex == 7)
         {
            this.u[7] = Add(this.u[7], eta);
            this.u[3] = Add(this.u[3], eta);
            this.u[4] = Add(this.u[4], eta);
            this.u[6] = Add(this.u[6], Divide(eta, 2.0f));
            this.u[8] = Add(this.u[8], Divide(eta, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[7] = this.x0[7];
            this.x[3] = this.x0[3];
            this.x[4] = this.x0[4];
            this.x[6] = this.x0[6];
            this.x[8] = this.x0[8];
         }
         // Node 8 is moved by increment of zai
         else if (handleIndex == 8)
         {
            this.u[8] = Add(this.u[8], zai);
            this.u[4] = Add(this.u[4], zai);
            this.u[1] = Add(this.u[1], zai);
            this.u[5] = Add(this.u[5], Divide(zai, 2.0f));
            this.u[7] = Add(this.u[7], Divide(zai, 2.0f));
            this.du = new PointF(0.0f, 0.0f);
            this.x[8] = this.x0[8];
            this.x[4] = this.x0[4];
            this.x[1] = this.x0[1];
            this.x[5] = this.x0[5];
            this.x[7] = this.x0[7];
         }
      }
      // projects the actual displacement du of the handle on to the axises: (6, 8) and ( 5, 7) -
      // connecting adjacent vertice midpoints
      // the result is two vectors, zai and eta, such that du = zai + eta
      private void ProjectDisplacements(ref PointF zai, ref PointF eta)
      {
         // Unit vector of the committed axis from node 8 to node 6.
         double dx = this.x0[6].X - this.x0[8].X;
         double dy = this.x0[6].Y - this.x0[8].Y;
         float L1 = (float)Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(dy, 2.0));
         dx /= L1;
         dy /= L1;
         // Length of du along that axis; zai is du's projection onto the axis. For unit axes (1,0)
         // and (0,1), du = (3,-2) gives zai = (3,0).
         float coeff = this.du.X * (float)dx + this.du.Y * (float)dy;
         zai = new PointF(coeff * (float)dx, coeff * (float)dy);

         // The second axis runs from node 5 to node 7; in the same example eta = (0,-2).
         double dx1 = this.x0[7].X - this.x0[5].X;
         double dy1 = this.x0[7].Y - this.x0[5].Y;
         float L2 = (float)Math.Sqrt(Math.Pow(dx1, 2.0) + Math.Pow(dy1, 2.0));
         dx1 /= L2;
         dy1 /= L2;
         float coeff1 = du.X * (float)dx1 + du.Y * (float)dy1;
         eta = new PointF(coeff1 * (float)dx1, coeff1 * (float)dy1);
      }
      #endregion
   }
}
