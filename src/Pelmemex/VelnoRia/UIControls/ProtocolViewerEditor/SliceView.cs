/*
 * Lays out, paints and handles mouse input for one protocol slice. The slice is drawn as a column
 * with a header, a set-point temperature line, optional step-increment lines, an optional camera
 * column and a duration strip. LoadSlice stores the slice, and CalculateDrawRectangle then builds
 * an unzoomed layout whose x starts at 0 and whose widths are in duration units. Draw scales those
 * widths by the parent control's ZoomFactor, shifts them right by startX, paints them and rebuilds
 * hitRectangles for the toolbar icons. MouseMove and MouseClick test points against the rectangles
 * from the last Draw, so they only react after a paint with Highlight and AllowEdit set. Within
 * each paint pass the previous slice must be drawn first, because its LastTempLine anchors this
 * slice's transition line.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using DM = Pelmemex.VelnoRia.DataModel;
using PT = Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
   /// <summary>
   /// Each instance keeps two sets of rectangles between calls: the unzoomed layout from
   /// CalculateDrawRectangle and the zoomed rectangles from the last Draw.
   /// </summary>
   public class SliceView
    {
      #region data members
      /// <summary>
      /// These pens and brushes are static, so every SliceView shares them; Draw sets the Alignment
      /// of penBorder and penAnnotationLine, which affects all instances.
      /// </summary>
      private static Pen penBorder = new Pen(Color.LightSteelBlue);
      private static Brush brushBackground = new SolidBrush(Color.FromArgb(0xdb, 0xe6, 0xf0));

      private static Brush brushImageCapture = new SolidBrush(Color.FromArgb(0xc0, Color.WhiteSmoke));
      /// <summary>
      /// Only the Width is read here, both as the width of the camera column and as the vertical
      /// clearance DrawCamera checks below the line.
      /// </summary>
      private static SizeF CaptureImageIconSize = new SizeF(25, 25);

      private static Brush brushSlice = new SolidBrush(Color.WhiteSmoke);
      private static Brush brushSliceLabel = new SolidBrush(Color.FromArgb(0xbe, 0xd2, 0xe4));

      private static Brush brushTempLine = new SolidBrush(Color.FromArgb(0xF0, Color.Red));

      private static Pen penSliceTransition = new Pen(Color.FromArgb(0xF0, Color.Red), 2);
      private static Pen penAnnotationLine = new Pen(Color.FromArgb(32, Color.Black),1);

      /// <summary>
      /// When set, CalculateDrawRectangle gives the slice the fixed StaticSliceWidth instead of a
      /// width equal to its duration.
      /// </summary>
      private bool useStaticSliceWidth = false;
      private int staticSliceWidth = 100;

      private static Font fontLabel = new Font("Tahoma", 7, FontStyle.Regular);
      private static Font fontNumeric = new Font("Tahoma", 7, FontStyle.Regular);
      private static Brush brushAnnotation = new SolidBrush(Color.FromArgb(0x20,0x20,0x20));

      private static Pen penSegmentTransition = new Pen(Color.FromArgb(0xF0, Color.Red), 2);
      private static Pen penBoundingBorder = new Pen(Color.Red, 1);

      private bool highlight = false;
      /// <summary>
      /// Keys of hitRectangles; GetHighlightTooltip, MouseMove, MouseClick and DrawHighlight all
      /// switch on these values.
      /// </summary>
      enum hitEnumeration
      {
         none,
         sliceLabel,
         durationLabel,
         tempLabel,
         image,
         addleft,
         addright,
         remove,
         edit,
         camera
      }
      /// <summary>
      /// Height of the duration strip under the slice body; it is also subtracted from the space
      /// available to the temperature scale.
      /// </summary>
      private static float durationHeight = (int)(14);
      /// <summary>
      /// CalculateDrawRectangle recomputes headerHeight from this base: the base alone, or with two
      /// icon rows added when editing, giving 2*16+24 = 56.
      /// </summary>
      private float headerHeightBase = 24;
      private float headerHeight = 24;
      /// <summary>
      /// Gap between the bottom of the header and the position of TempMax on the temperature scale.
      /// </summary>
      private float headerOffset = 10;
      public static float imageSize = (int)(16);

      protected bool bAllowEdit = false;

      /// <summary>
      /// drawRect is the whole unzoomed column with x at 0; rectBorder is the slice body and
      /// rcTempLine the set-point line, all with widths in duration units.
      /// </summary>
      private RectangleF drawRect;
      /// <summary>
      /// Zoomed copy of drawRect, offset by startX, set by each Draw.
      /// </summary>
      private RectangleF rectRendered = new RectangleF();
      private RectangleF rectBorder = new RectangleF();
      private ProtocolSliceTemplate slice;
      private SegmentView parentSeg;
      private ProtocolControl parentControl;
      /// <summary>
      /// Unzoomed RectangleF entries, one per temperature step, rebuilt by CalculateDrawRectangle.
      /// </summary>
      private ArrayList m_arTemperatureLines = new ArrayList();
      /// <summary>
      /// Maps each hitEnumeration key to the zoomed rectangle of the toolbar icon the last Draw
      /// painted; Draw replaces the whole table each time it runs.
      /// </summary>
      private Hashtable hitRectangles = new Hashtable();
      private RectangleF rcTempLine = new RectangleF();

      /// <summary>
      /// Zoomed first and last painted line segments; the next slice reads LastTempLine to draw its
      /// transition line.
      /// </summary>
      private RectangleF m_rcLastTempLineRendered = new RectangleF();
      private RectangleF m_rcFirstTempLineRendered = new RectangleF();

      private RectangleF rectTemperatureLinesBorder = new RectangleF();
      private hitEnumeration highlightEnum = hitEnumeration.none;

      private RectangleF shiftedBorderRect = new RectangleF();
      private RectangleF stepincrect = new RectangleF();
      private RectangleF durationrect = new RectangleF();
      private RectangleF headerRect = new RectangleF();

      public bool UseStaticSliceWidth
      {
         get { return useStaticSliceWidth; }
         set { useStaticSliceWidth = value; }
      }

      public int StaticSliceWidth
      {
         get { return staticSliceWidth; }
         set { staticSliceWidth = value; }
      }
      #endregion

      public SliceView(SegmentView seg, ProtocolControl parent)
      {
         parentSeg = seg;
         parentControl = parent;
      }

      /// <summary>
      /// Resets both the hit kind and the highlight flag, so the next Draw paints no toolbar and
      /// DrawHighlight draws nothing.
      /// </summary>
      public void ClearHighlight()
      {
         highlightEnum = hitEnumeration.none;
         highlight = false;
      }
      #region properties
      public bool Highlight
      {
         get { return highlight; }
         set { highlight = value; }
      }

      /// <summary>
      /// Returns the text for the toolbar icon that MouseMove last recorded under the mouse; the
      /// result is empty when nothing is hit.
      /// </summary>
      public string GetHighlightTooltip()
      {
         if (highlightEnum == hitEnumeration.addleft)
         {
            return "Insert slice before";
         }
         else if (highlightEnum == hitEnumeration.addright)
         {
            return "Insert slice after";
         }
         else if (highlightEnum == hitEnumeration.edit)
         {
            return "Edit slice";
         }
         else if (highlightEnum == hitEnumeration.remove)
         {
            return "Remove slice";
         }
         return string.Empty;
      }

      /// <summary>
      /// Duration and Temperature report 0 while no slice is loaded.
      /// </summary>
      public float Duration
      {
         get
         {
            if (slice == null)
            {
               return 0;
            }
            else
            {
               return slice.Duration;
            }
         }
      }

      public float Temperature
      {
         get
         {
            if (slice == null)
            {
               return 0;
            }
            else
            {
               return (float)slice.Temperature;
            }
         }
      }
      public bool AllowEdit
      {
         get
         {
            return bAllowEdit;
         }
         set
         {
            bAllowEdit = value;
         }
      }

      public RectangleF DrawRectangle
      {
         get { return drawRect; }
         set { drawRect = value; }
      }

      public RectangleF RenderedRect
      {
         get { return rectRendered; }
         set { rectRendered = value; }
      }

      public RectangleF BorderRect
      {
         get { return drawRect; }
      }
      public ProtocolSliceTemplate Slice
      {
         get { return slice; }
      }
      public SegmentView ParentSegmentView
      {
         get { return parentSeg; }
      }
      public override string ToString()
      {
         if (slice == null)
         {
            return "Invalid Slice";
         }
         return slice.Name;
      }
      #endregion

      /// <summary>
      /// Only stores the slice and always returns true; CalculateDrawRectangle must run before Draw
      /// for the layout to reflect the new slice.
      /// </summary>
      public bool LoadSlice(ProtocolSliceTemplate slice)
      {
         this.slice = slice;
         return true;
      }
      public RectangleF LastTempLine
      {
         get
         {
            return this.m_rcLastTempLineRendered;
         }
         set
         {
            this.m_rcLastTempLineRendered = value;
         }
      }
      public RectangleF FirstTempLine
      {
         get
         {
            return this.m_rcFirstTempLineRendered;
         }
         set
         {
            this.m_rcFirstTempLineRendered = value;
         }
      }
      /// <summary>
      /// Width, in duration units, of the ramp from the previous slice's temperature to this one:
      /// the temperature gap divided by the model's ramp rate, capped at this slice's duration. For
      /// example, going from 95 to 60 at a rate of 2.5 gives 35/2.5 = 14, and a 10 s slice caps
      /// that at 10. With no previous slice, or when the model reports no rate, the result is 0.
      /// </summary>
      public float GetRampOffset(SliceView previousSlice)
      {
         float rampOffset = 0.0F;

         if (previousSlice != null)
         {
            float rampRate = 1.0f;
            if (parentControl.ProtocolModel.CalculateRampRate(slice, ref rampRate) == false)
            {
               return 0.0f;
            }

            // Takes the absolute difference, so heating and cooling by the same amount give the
            // same ramp width.
            float tempDifference = (float)Math.Abs(slice.Temperature - previousSlice.Temperature);
            try
            {
               rampOffset = (float)tempDifference / (float)rampRate;

               if (rampOffset > slice.Duration)
               {
                  rampOffset = slice.Duration;
               }
            }
            catch
            {
               rampOffset = 0.0f;
            }
         }
         return rampOffset;
      }
      /// <summary>
      /// Builds the unzoomed layout from the slice and the parent control's temperature range,
      /// where top and height give the vertical band for the column. The step list is cleared
      /// first, so with no slice or no control the step lines are gone while drawRect and the other
      /// rectangles keep their old values.
      /// </summary>
      public void CalculateDrawRectangle(float top, float height, SliceView previousSlice)
      {
         m_arTemperatureLines.Clear();

         if ((slice != null) && (parentControl != null))
         {
            float rampOffset = GetRampOffset(previousSlice);
            float sliceWidth = slice.Duration;
            // In fixed-width mode every slice after the first gets a ramp width of 10 instead of
            // the computed ramp.
            if (UseStaticSliceWidth == true)
            {
               if (previousSlice != null)
               {
                  rampOffset = 10;
               }
               sliceWidth = StaticSliceWidth;
            }
            float totalWidth = sliceWidth;

            // When the slice waits to reach temperature, the ramp is added in front of the slice's
            // own width; otherwise the ramp is drawn inside that width.
            if (slice.WaitToReachTemp == true)
            {
               totalWidth = sliceWidth + rampOffset;
            }

            // Capture reserves room for the camera column, and Draw uses the same
            // condition for its camera box and extended temperature line.
            if (slice.CaptureImage == true)
            {
               totalWidth += CaptureImageIconSize.Width;
            }

            // Sums the end slice's duration once per step after the start temperature. Going from
            // 60 up to 75 in steps of 5 makes steps at 65, 70 and 75, so a 10 s end slice adds 30.
            // Steps are made only when both the increment and the range are positive.
            float increamentDuration = 0.0f;
            if (slice.TempIncrementEndSlice != null)
            {
               if (slice.TemperatureIncrement > 0)
               {
                  double tempRange = slice.TempIncrementEndSlice.Temperature - slice.Temperature;
                  float tempIncrements = (float)slice.TemperatureIncrement;
                  if (tempRange > 0)
                  {
                     for (float currTemp = (float)slice.Temperature + tempIncrements; currTemp <= slice.TempIncrementEndSlice.Temperature; currTemp += tempIncrements)
                     {
                        increamentDuration += slice.TempIncrementEndSlice.Duration;
                     }
                  }
               }
            }

            // durations for step increments
            float stepIncrementWidth = 0;
            // In fixed-width mode the start slice shrinks to a fifth of the fixed width, at least
            // 30, and the steps share the rest. With a fixed width of 100 the slice gets 30, and
            // three 10 s steps get 10*70/30 ≈ 23.3 each. totalWidth stays unchanged because the
            // steps fit inside the fixed width.
            if (UseStaticSliceWidth && slice.TempIncrementEndSlice != null)
               {
                  if (increamentDuration > 0)
                  {
                     sliceWidth = StaticSliceWidth / 5;
                     if (sliceWidth < 30) sliceWidth = 30;
                     float width = StaticSliceWidth - sliceWidth;
                     float scaling = width / increamentDuration;
                     stepIncrementWidth = (float)(slice.TempIncrementEndSlice.Duration * scaling);

                  }
               }
            else
            {
               // Otherwise each step is as wide as the end slice's duration, and the total of all
               // steps widens the column.
               if (slice.TempIncrementEndSlice != null)
               {
                  stepIncrementWidth = slice.TempIncrementEndSlice.Duration;
               }
               totalWidth += increamentDuration;
            }

            float headerStartPoint = 0;
            float temperatureHeight = 0;

            if (bAllowEdit)
            {
               headerHeight = (2 * imageSize) + headerHeightBase;
            }
            else
            {
               headerHeight = headerHeightBase;
            }
            headerStartPoint = headerHeight + headerOffset;
            // Vertical space left for the temperature scale; with editing on and a height of 200
            // it is 200 - (56 + 10) - 14 = 120.
            temperatureHeight = height - headerStartPoint - durationHeight;

            // The range is forced to at least 1 to avoid dividing by zero, then widened by 2
            // degrees so a line at TempMin still lands above the duration strip. With TempMax 95,
            // TempMin 25 and 120 px, the scale is 120/72 ≈ 1.67 px per degree. A 60 degree slice
            // then sits (95-60)*1.67 ≈ 58 px below the top of the scale.
            float temperatureRange = parentControl.TempMax - parentControl.TempMin;
            if (temperatureRange == 0)
            {
               temperatureRange = 1;
            }
            temperatureRange += 2;
            float pixelsPerTempPerSec = temperatureHeight / temperatureRange;
            float temperatureTop = (parentControl.TempMax - (float)slice.Temperature) * pixelsPerTempPerSec;

            // With waiting, the body and the line both start after the ramp and span the full
            // slice width. Without it, the body starts at 0 and the line starts where the ramp
            // ends, shortened by the ramp's width.
            if (slice.WaitToReachTemp == true)
            {
               rectBorder = new RectangleF(rampOffset, top , sliceWidth, height);
               rcTempLine = new RectangleF(rampOffset, top + temperatureTop + headerStartPoint, sliceWidth , 3);
            }
            else
            {
               rectBorder = new RectangleF(0, top, sliceWidth, height);
               rcTempLine = new RectangleF(rampOffset , top + temperatureTop + headerStartPoint , sliceWidth - rampOffset, 3);
            }

            // Step lines are chained left to right, starting where the set-point line ends.
            float lastTempLine = rcTempLine.Right;

            rectTemperatureLinesBorder = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);

            if (slice.TempIncrementEndSlice != null)
            {
               float increamentDurationWidth = 0;
               if (slice.TemperatureIncrement > 0)
               {
                  double tempRange = slice.TempIncrementEndSlice.Temperature - slice.Temperature;
                  float tempIncrements = (float)slice.TemperatureIncrement;
                  if (tempRange > 0)
                  {
                     for (float currTemp = (float)slice.Temperature + tempIncrements; currTemp <= slice.TempIncrementEndSlice.Temperature; currTemp += tempIncrements)
                     {
                        temperatureTop = (parentControl.TempMax - currTemp) * pixelsPerTempPerSec;
                        RectangleF rect = new RectangleF(lastTempLine, top + temperatureTop + headerStartPoint, stepIncrementWidth, 3);
                        m_arTemperatureLines.Add(rect);

                        lastTempLine += stepIncrementWidth;
                        increamentDurationWidth += stepIncrementWidth;
                     }
                  }
               }
               // Background box for the step lines: it sits right of the slice body and is as tall
               // as the column.
               rectTemperatureLinesBorder = new RectangleF(rectBorder.Right, top, increamentDurationWidth, height);
            }

            // drawRect always starts at x 0; Draw adds the column's startX.
            drawRect = new RectangleF(0, top, totalWidth, height);
         }
      }

      /// <summary>
      /// Acts on the first toolbar rectangle that contains pt and then stops; it does nothing
      /// unless editing is allowed. pt must be in the same coordinates that Draw painted in.
      /// </summary>
      public void MouseClick(Point pt)
      {
         if (bAllowEdit == false)
         {
            return;
         }
         IDictionaryEnumerator e = hitRectangles.GetEnumerator();
         while (e.MoveNext())
         {
            hitEnumeration key = (hitEnumeration)e.Key;
            RectangleF value = (RectangleF)e.Value;

            if (value.Contains(pt) == true)
            {
               if (key == hitEnumeration.camera)
               {
                  {
                     this.slice.WaitToReachTemp = !this.slice.WaitToReachTemp;
                  }
               }
               else if (key == hitEnumeration.edit)
               {
                  // The protocol is marked modified and redrawn only when the editor dialog
                  // returns OK.
                  SlicePropEditorForm form = new SlicePropEditorForm(parentSeg.Segment, this.Slice, this.parentControl.ProtocolModel);
                  if (form.ShowDialog() == DialogResult.OK)
                  {
                     parentControl.OnProtocolModified();
                     parentControl.RefreshProtocol();
                  }
               }
               else if (key == hitEnumeration.remove)
               {
                  string msg = String.Format("Are you sure you wish to remove this slice?");
                  DialogResult res = MessageBox.Show(msg, "Remove Slice", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                  if (res != DialogResult.OK)
                  {
                     break;
                  }
                  // A failed delete is reported in a message box, but the protocol is still marked
                  // modified and refreshed.
                  try
                  {
                     parentSeg.Segment.DeleteSlice(this.Slice);
                  }
                  catch (Exception ex)
                  {
                     MessageBox.Show(ex.Message);
                  }
                  parentControl.OnProtocolModified();
                  parentControl.RefreshProtocol();
               }
               else if (key == hitEnumeration.addleft)
               {
                  // The new slice is built from this slice and named "New Slice". It is inserted
                  // before this one only if the editor returns OK, so a cancel leaves the segment
                  // unchanged.
                  ProtocolSliceTemplate templt = new ProtocolSliceTemplate(this.slice);
                  templt.Name = "New Slice";
                  SlicePropEditorForm form = new SlicePropEditorForm(parentSeg.Segment, templt, parentControl.ProtocolModel);
                  if (form.ShowDialog() == DialogResult.OK)
                  {
                     parentSeg.Segment.AddSlice(this.slice, ProtocolSegmentTemplate.AddSliceType.Before, templt);
                     parentControl.OnProtocolModified();
                     parentControl.RefreshProtocol();
                  }
               }
               else if (key == hitEnumeration.addright)
               {
                  // Works like the insert-before case, but the new slice goes after this one.
                  ProtocolSliceTemplate templt = new ProtocolSliceTemplate(this.slice);
                  templt.Name = "New Slice";
                  SlicePropEditorForm form = new SlicePropEditorForm(parentSeg.Segment, templt, parentControl.ProtocolModel);
                  if (form.ShowDialog() == DialogResult.OK)
                  {
                     parentSeg.Segment.AddSlice(this.slice, ProtocolSegmentTemplate.AddSliceType.After, templt);
                     parentControl.OnProtocolModified();
                     parentControl.RefreshProtocol();
                  }
               }
               break;
            }
         }
      }

      /// <summary>
      /// Records the hit under pt for GetHighlightTooltip and DrawHighlight, and returns the cursor
      /// to show: an I-beam over label areas, the default arrow otherwise. The first containing
      /// rectangle the enumeration reaches wins.
      /// </summary>
      public Cursor MouseMove(Point pt)
      {
         highlightEnum = hitEnumeration.none;
         IDictionaryEnumerator e = hitRectangles.GetEnumerator();
         while (e.MoveNext())
         {
            hitEnumeration key = (hitEnumeration)e.Key;
            RectangleF value = (RectangleF)e.Value;

            if (value.Contains(pt) == true)
            {
               highlightEnum = key;
               if ((highlightEnum == hitEnumeration.sliceLabel)
                   || (highlightEnum == hitEnumeration.tempLabel)
                   || (highlightEnum == hitEnumeration.durationLabel))
               {
                  return Cursors.IBeam;
               }
               else
               {
                  return Cursors.Default;
               }
            }
         }
         return Cursors.Default;
      }

      /// <summary>
      /// Paints the layout from the last CalculateDrawRectangle, scaling x positions and widths by
      /// ZoomFactor and shifting them right by startX; heights and y positions are not scaled. It
      /// also fills hitRectangles and the first and last rendered line fields, which the mouse
      /// handlers and the next slice's Draw read.
      /// </summary>
      public void Draw(Graphics gc, float startX, SliceView previousSlice)
      {
         gc.SmoothingMode = SmoothingMode.HighQuality;
         gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
         // Cleared before the null check, so no icon rectangles from an earlier paint stay active
         // when nothing is drawn.
         hitRectangles = new Hashtable();

         if ((slice == null) || (parentControl == null))
         {
            return;
         }

         penBorder.Alignment = PenAlignment.Inset;
         penAnnotationLine.Alignment = PenAlignment.Inset;

         rectRendered = new RectangleF(drawRect.Left, drawRect.Top, drawRect.Width * parentControl.ZoomFactor, drawRect.Height);
         rectRendered.Offset(startX, 0);


         gc.FillRectangle(brushBackground, rectRendered);
         // draw temperature line

         shiftedBorderRect = new RectangleF(rectBorder.Left * parentControl.ZoomFactor, rectBorder.Top + headerHeight, rectBorder.Width * parentControl.ZoomFactor, rectBorder.Height - headerHeight - durationHeight);
         // shiftedBorderRect is the body between the header and the duration strip; it is kept in
         // a field because DrawDuration, DrawStepIncrement and the final border pass reuse it.
         shiftedBorderRect.Offset(startX, 0);
         gc.FillRectangle(brushSlice, shiftedBorderRect);

         if (m_arTemperatureLines.Count > 0)
         {
            RectangleF increamentBorderRect = new RectangleF(
            rectTemperatureLinesBorder.Left * parentControl.ZoomFactor, 
            rectTemperatureLinesBorder.Top + headerRect.Height,
            rectTemperatureLinesBorder.Width * parentControl.ZoomFactor, 
            rectTemperatureLinesBorder.Height - headerRect.Height);
            increamentBorderRect.Offset(startX, 0);
            gc.FillRectangle(brushSlice, increamentBorderRect);
            gc.DrawRectangle(penBorder, increamentBorderRect.Left,
            increamentBorderRect.Top,
            increamentBorderRect.Width,
            increamentBorderRect.Height);
         }

         float effectiveWidth = 0.0f;
         // The camera column is the rightmost CaptureImageIconSize.Width of the zoomed column,
         // from the header down. effectiveWidth later extends the last temperature line across
         // that column.
         if (slice.CaptureImage == true)
         {
            effectiveWidth = CaptureImageIconSize.Width * parentControl.ZoomFactor;
            RectangleF cameraBox = new RectangleF(rectRendered.Right - CaptureImageIconSize.Width * parentControl.ZoomFactor, rectRendered.Top + headerHeight, CaptureImageIconSize.Width * parentControl.ZoomFactor, rectRendered.Height);
            gc.FillRectangle(brushImageCapture, cameraBox);
            gc.DrawRectangle(penBorder, cameraBox.Left,
            cameraBox.Top,
            cameraBox.Width,
            cameraBox.Height);
         }

         // The first rendered line also counts as the last until step lines replace it, so a slice
         // without steps hands its own line to the next slice.
         m_rcFirstTempLineRendered = new RectangleF(rcTempLine.Left * parentControl.ZoomFactor, rcTempLine.Top, rcTempLine.Width * parentControl.ZoomFactor, rcTempLine.Height);
         m_rcFirstTempLineRendered.Offset(startX, 0); ;
         gc.FillRectangle(brushTempLine, m_rcFirstTempLineRendered);
         m_rcLastTempLineRendered = m_rcFirstTempLineRendered;

         // draw temp lines
         for (int i = 0; i < m_arTemperatureLines.Count; i++)
         {
            RectangleF item = (RectangleF)m_arTemperatureLines[i];
            RectangleF itemRendered = new RectangleF(item.Left * parentControl.ZoomFactor, item.Top, item.Width * parentControl.ZoomFactor, item.Height);
            itemRendered.Offset(startX, 0);
            gc.FillRectangle(brushTempLine, itemRendered);
            m_rcLastTempLineRendered = itemRendered;
         }
         // Called before the camera extension is added, so the step label ends at the last step
         // line rather than across the camera column.
         DrawStepIncrement(gc, m_rcLastTempLineRendered);
         if (effectiveWidth > 0)
         {
            // Extends the line across the camera column and makes that extension the LastTempLine
            // the next slice connects to.
            RectangleF rcPostLine = new RectangleF(m_rcLastTempLineRendered.Right, m_rcLastTempLineRendered.Top, effectiveWidth, m_rcLastTempLineRendered.Height);
            m_rcLastTempLineRendered = rcPostLine;
            gc.FillRectangle(brushTempLine, rcPostLine);
         }

         // draw camera
         DrawCamera(gc);
         DrawDuration(gc);

         // draw border over everything
         DrawRect(gc, penBorder, rectRendered);
         DrawRect(gc, penBorder, shiftedBorderRect);

         DrawHeader(gc);

         // draw transition
         if (previousSlice != null)
         {
            // Connects the end of the previous slice's last line to the start of this slice's
            // first line, which needs the previous slice drawn earlier in the same pass.
            gc.DrawLine(penSliceTransition, previousSlice.LastTempLine.Right, previousSlice.LastTempLine.Top + 1,
                                  m_rcFirstTempLineRendered.Left, m_rcFirstTempLineRendered.Top + 1);
         }

         // Drawn last so the highlight sits on top of the toolbar icons.
         DrawHighlight(gc);
      }
      /// <summary>
      /// Labels the step region with the increment and step duration, for example "5C / 10s". The
      /// label sits in a strip under the body, from just right of the slice body to the end of the
      /// last step line. Nothing is drawn when the line span is under 1 px.
      /// </summary>
      private void DrawStepIncrement(Graphics gc, RectangleF rcLineRectRendered)
      {
         if (slice.TempIncrementEndSlice == null)
         {
            return;
         }

         float Xstart = m_rcFirstTempLineRendered.X;
         float Xend = m_rcLastTempLineRendered.X + m_rcLastTempLineRendered.Width;

         float tempIncrementSpace = Xend - Xstart;
         if(tempIncrementSpace < 1) return;

         StringFormat fmt = new StringFormat();
         fmt.Trimming = StringTrimming.EllipsisWord;
         fmt.Alignment = StringAlignment.Center;
         fmt.LineAlignment = StringAlignment.Center;
         fmt.FormatFlags = StringFormatFlags.NoWrap;

         stepincrect = new RectangleF(
           shiftedBorderRect.Right + 1,
           shiftedBorderRect.Bottom,
           m_rcLastTempLineRendered.X + m_rcLastTempLineRendered.Width - shiftedBorderRect.Right,
           durationHeight);
         gc.FillRectangle(brushSliceLabel, stepincrect);
         DrawRect(gc, penBorder, stepincrect);

         string str = string.Format("{0}C / {1}s", this.slice.TemperatureIncrement, this.slice.TempIncrementEndSlice.Duration);

         gc.DrawString(str, fontNumeric, brushAnnotation, stepincrect, fmt);
      }
      /// <summary>
      /// Writes the duration in the strip under the body, and the set temperature next to the
      /// set-point line. The "##.#" format keeps one decimal place, so 12.34 shows as 12.3.
      /// </summary>
      private void DrawDuration(Graphics gc)
      {
         StringFormat fmt = new StringFormat();
         fmt.Trimming = StringTrimming.EllipsisWord;
         fmt.Alignment = StringAlignment.Center;
         fmt.LineAlignment = StringAlignment.Center;
         fmt.FormatFlags = StringFormatFlags.NoWrap;

         String str = slice.Duration.ToString("##.#");

         durationrect = new RectangleF(shiftedBorderRect.X, shiftedBorderRect.Bottom, shiftedBorderRect.Width, durationHeight);
         gc.FillRectangle(brushSliceLabel, durationrect);
         DrawRect(gc, penBorder, durationrect);
         gc.DrawString(str, fontNumeric, brushAnnotation, durationrect, fmt);

         //draw temperature
         RectangleF temperatureRect = new RectangleF(shiftedBorderRect.Left, m_rcFirstTempLineRendered.Top,
            shiftedBorderRect.Width, m_rcFirstTempLineRendered.Height);
         // The text box reaches 10 px above and below the line. The text is anchored to the top of
         // the box when the line is at least 1 px below the column's top, and to the bottom of the
         // box otherwise.
         temperatureRect.Inflate(0, 10);
         fmt.LineAlignment = StringAlignment.Near;
         float borderTop = drawRect.Top;
         if (rcTempLine.Top >= (borderTop + 1))
         {
            fmt.LineAlignment = StringAlignment.Near;
         }
         else
         {
            fmt.LineAlignment = StringAlignment.Far;
         }
         gc.DrawString(slice.Temperature.ToString("##.#"), fontNumeric, brushAnnotation, temperatureRect, fmt);
      }

      /// <summary>
      /// Draws the first image of the control's image list as a 16 px icon right under the end of
      /// the last line. When there is not CaptureImageIconSize.Width of room below, the icon moves
      /// above the line. The caption reads "last slice" by default and "each slice" for EndOfSlice,
      /// and "each step" overrides both whenever the slice has steps.
      /// </summary>
      private void DrawCamera(Graphics gc)
      {
         if (slice.CaptureImage == true)
         {
            RectangleF cameraBox = new RectangleF(rectRendered.Right - 18, m_rcLastTempLineRendered.Bottom, 16, 16);
            // special case for imaging at very bottom of the slice
            if ((m_rcLastTempLineRendered.Bottom + CaptureImageIconSize.Width) > rectRendered.Bottom)
             {
                  cameraBox = new RectangleF(rectRendered.Right - CaptureImageIconSize.Width + 3, m_rcLastTempLineRendered.Top - CaptureImageIconSize.Width, 16, 16);
               }

            gc.DrawImage(parentControl.images.Images[0], cameraBox);

            StringFormat fmt = new StringFormat();
            fmt.LineAlignment = StringAlignment.Far;
            fmt.Alignment = StringAlignment.Far;
            fmt.FormatFlags = StringFormatFlags.NoClip;
            string postStartStr = "last\nslice";
            if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
            {
               postStartStr = "each\nslice";
            }

            if (slice.TempIncrementEndSlice != null)
            {
               postStartStr = "each\nstep";
            }
            Size sz = TextRenderer.MeasureText(postStartStr, fontNumeric);

            RectangleF rectPostStarStr = new RectangleF(cameraBox.Right - sz.Width, cameraBox.Bottom, sz.Width, sz.Height);
            gc.DrawString(postStartStr, fontNumeric, brushAnnotation, rectPostStarStr, fmt);

            // With steps, the end temperature is written just above and left of where the step
            // lines end, since the last line at this point is the camera extension.
            if (slice.TempIncrementEndSlice != null)
            {
               string str = string.Format("{0}", this.slice.TempIncrementEndSlice.Temperature.ToString("##.#"));
               sz = TextRenderer.MeasureText(str, fontNumeric);
               RectangleF itemsrect = new RectangleF(
              m_rcLastTempLineRendered.Left - sz.Width,
              m_rcLastTempLineRendered.Top - sz.Height,
                sz.Width, sz.Height);
               gc.DrawString(str, fontNumeric, brushAnnotation, itemsrect, fmt);
            }
         }
      }

      /// <summary>
      /// Fills the header band across the full zoomed width, adds the toolbar icons, then centres
      /// the slice name. When editing, the name is confined to the band between the top and bottom
      /// icon rows.
      /// </summary>
      private void DrawHeader(Graphics gc)
      {
         // draw slice label
         headerRect = new RectangleF(rectRendered.Left, rectRendered.Top,
            rectRendered.Width, headerHeight);
         gc.FillRectangle(brushSliceLabel, headerRect);
         gc.DrawRectangle(penBorder, headerRect.Left,
               headerRect.Top,
               headerRect.Width,
               headerRect.Height);
         DrawToolbar(gc);

         string nameString = Slice.Name;
         Size newSize = TextRenderer.MeasureText(nameString, fontLabel, new Size(0, 0),
                                 TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

         RectangleF topFullRect = new RectangleF(headerRect.Left + 1,
                                    headerRect.Top,
                                    headerRect.Width - 2,
                                     headerRect.Height);
         if (bAllowEdit == true)
         {
            topFullRect = new RectangleF(headerRect.Left + 1,
                                       headerRect.Top + imageSize,
                                       headerRect.Width - 2,
                                       headerRect.Height - imageSize * 2);
         }

         StringFormat fmt = new StringFormat();

         fmt.Alignment = StringAlignment.Center;
         fmt.LineAlignment = StringAlignment.Center;
         fmt.Trimming = StringTrimming.EllipsisWord;
         gc.DrawString(nameString, fontLabel, brushAnnotation, topFullRect, fmt);


      }
      /// <summary>
      /// Icons appear only while editing is allowed and the slice is highlighted, and each painted
      /// icon registers its rectangle so MouseClick can act on it. Edit is always offered. Delete
      /// and insert need an unconstrained model, and delete also needs more than one slice in the
      /// segment.
      /// </summary>
      private void DrawToolbar(Graphics gc)
      {
         if (bAllowEdit == true)
         {
            RectangleF rectHeader = new RectangleF(rectRendered.Left, rectRendered.Top, rectRendered.Width, headerHeight);

            string appendColor = "";

            if (highlight == true)
            {
               RectangleF edit = new RectangleF(rectHeader.Left, rectHeader.Top, imageSize, imageSize);
               gc.DrawImage(parentControl.images.Images["Ledit" + appendColor], edit);
               hitRectangles[hitEnumeration.edit] = edit;

               if (parentControl.ProtocolModel.ConstrainedModel == false)
               {
                  if (parentSeg.Segment.Slices.Count > 1)
                  {
                     RectangleF del = new RectangleF(rectHeader.Right - imageSize,
                        rectHeader.Top, imageSize, imageSize);
                     gc.DrawImage(parentControl.images.Images["Ldelete" + appendColor], del);
                     hitRectangles[hitEnumeration.remove] = del;
                  }
                  // Insert is not offered for melting-curve segments.
                  if (this.parentSeg.Segment.SegmentType != ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve)
                  {
                     RectangleF front = new RectangleF(rectHeader.Left, rectHeader.Bottom - imageSize, imageSize, imageSize);
                     gc.DrawImage(parentControl.images.Images["Ladd" + appendColor], front);
                     hitRectangles[hitEnumeration.addleft] = front;

                     RectangleF back = new RectangleF(rectHeader.Right - imageSize, rectHeader.Bottom - imageSize, imageSize, imageSize);
                     gc.DrawImage(parentControl.images.Images["Ladd" + appendColor], back);
                     hitRectangles[hitEnumeration.addright] = back;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Marks the hit MouseMove recorded: label kinds get a dashed grey frame and icons a
      /// translucent white disc. Nothing is drawn when that kind was not registered in this Draw.
      /// </summary>
      private void DrawHighlight(Graphics gc)
      {
         if ((highlight == true) && (bAllowEdit == true) && (hitRectangles.ContainsKey(highlightEnum) == true))
         {
            RectangleF drawrect = (RectangleF)(hitRectangles[highlightEnum]);
            if ((highlightEnum == hitEnumeration.sliceLabel) || (highlightEnum == hitEnumeration.tempLabel)
               || (highlightEnum == hitEnumeration.durationLabel))
            {
               using (Pen pen1 = new Pen(Color.Gray, 2))
               {
                  pen1.Alignment = PenAlignment.Inset;
                  pen1.DashStyle = DashStyle.Dash;
                  DrawRect(gc, pen1, drawrect);
               }
            }
            else
            {
               using (Brush brush = new SolidBrush(Color.FromArgb(64, Color.White)))
               {
                  gc.FillEllipse(brush, drawrect);
               }
            }
         }
      }

      private void DrawRect(Graphics gc, Pen pen, RectangleF rectF)
      {
         RectangleF rect = rectF;

         gc.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
      }
    }
}
