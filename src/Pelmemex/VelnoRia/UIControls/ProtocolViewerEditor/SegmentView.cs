/*
 * Turns one protocol segment template into a row of slice views under a label strip, sizes and
 * paints them, and turns clicks on the strip's icons into edits of the protocol model. The owning
 * control calls LoadSegment, then CalculateDrawRectangle to lay out in unzoomed units, then Draw
 * to paint at its zoom. The same SliceView reference is passed through both calls, so each slice
 * is placed against the previous one even across segment boundaries. Draw records the icon
 * rectangles that MouseMove and MouseClick then test, so hit testing follows the most recent
 * paint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
   /// <summary>
   /// Lays out and paints one protocol segment: a label strip (name and repeat count) above its
   /// slices, side by side. In edit mode the highlighted strip offers edit, insert before, insert
   /// after and remove.
   /// </summary>
   public class SegmentView
   {
      /// <summary>
      /// Height of the label strip in layout units. Slices get the segment's height minus this and
      /// start this far below its top. It is static, so changing it affects every segment view.
      /// </summary>
      public static float LabelHeight = 20;
      /// <summary>
      /// Holds one SliceView for each slice that loaded, in the segment's order. Slices whose
      /// LoadSlice returns false are left out, so indexes here need not match the template's slice
      /// list.
      /// </summary>
      public ArrayList arSlices = new ArrayList();

      /// <summary>
      /// These brushes, pen and font are shared by every segment view. The lighter brush fills the
      /// strip while Highlight is true.
      /// </summary>
      private static Brush brushLabel = new SolidBrush(Color.FromArgb(0xa8, 0xc4, 0xdc));
      private static Brush brushLabelHighlight = new SolidBrush(Color.FromArgb(0xc8, 0xdc, 0xec));
      private static Brush brushText = new SolidBrush(Color.FromArgb(0x20, 0x20, 0x20));
      private static Pen penBorder = new Pen(Color.SteelBlue);
      private static Font fontLabel = new Font("Tahoma", 8, FontStyle.Bold);

      /// <summary>
      /// Names the strip icon a point falls on. These values are the keys of hitRectangles and the
      /// values of highlightEnum.
      /// </summary>
      enum hitEnumeration
      {
         none,
         edit,
         addleft,
         addright,
         remove
      }

      private ProtocolSegmentTemplate segment;
      private ProtocolControl parentControl;
      private bool bAllowEdit = false;
      private bool highlight = false;
      private bool useStaticSliceWidth = false;
      private int staticSliceWidth = 100;
      /// <summary>
      /// Unzoomed layout set by CalculateDrawRectangle. X is always 0 and the width is the sum of
      /// the slices' widths.
      /// </summary>
      private RectangleF drawRect;
      /// <summary>
      /// Zoomed rectangle painted by the last Draw, starting at the startX that call was given.
      /// </summary>
      private RectangleF rectRendered = new RectangleF();
      /// <summary>
      /// Icon rectangles from the last Draw, keyed by hitEnumeration. Draw replaces the table first
      /// and only DrawToolbar fills it, so it is empty unless the segment was last drawn
      /// highlighted in edit mode.
      /// </summary>
      private Hashtable hitRectangles = new Hashtable();
      /// <summary>
      /// The icon under the mouse, set by MouseMove. It chooses the tooltip text and the white disc
      /// painted over that icon.
      /// </summary>
      private hitEnumeration highlightEnum = hitEnumeration.none;

      public SegmentView(ProtocolControl parent)
      {
         parentControl = parent;
      }

      public bool AllowEdit
      {
         get { return bAllowEdit; }
         set { bAllowEdit = value; }
      }

      public bool Highlight
      {
         get { return highlight; }
         set { highlight = value; }
      }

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

      public RectangleF DrawRectangle
      {
         get { return drawRect; }
      }

      public RectangleF RenderedRect
      {
         get { return rectRendered; }
      }

      public ProtocolSegmentTemplate Segment
      {
         get { return segment; }
      }

      public override string ToString()
      {
         if (segment == null)
         {
            return "Invalid Segment";
         }
         return segment.Name;
      }

      /// <summary>
      /// Resets both the strip highlight and the icon under the mouse. The hit rectangles remain
      /// until the next Draw.
      /// </summary>
      public void ClearHighlight()
      {
         highlightEnum = hitEnumeration.none;
         highlight = false;
      }

      /// <summary>
      /// Returns the text for the icon MouseMove last found under the mouse, or an empty string
      /// when there was none.
      /// </summary>
      public string GetHighlightTooltip()
      {
         switch (highlightEnum)
         {
            case hitEnumeration.edit:
               return "Edit segment";
            case hitEnumeration.addleft:
               return "Insert segment before";
            case hitEnumeration.addright:
               return "Insert segment after";
            case hitEnumeration.remove:
               return "Remove segment";
         }
         return string.Empty;
      }

      /// <summary>
      /// Builds one slice view per slice of the segment; AllowEdit must be set before.
      /// </summary>
      public bool LoadSegment(ProtocolSegmentTemplate segment)
      {
         // A null segment leaves the previous segment and its slice views untouched.
         if (segment == null)
         {
            return false;
         }
         this.segment = segment;
         // Reloading replaces every slice view, so drawRect from an earlier CalculateDrawRectangle
         // no longer matches them until that method runs again.
         arSlices.Clear();
         foreach (ProtocolSliceTemplate slice in segment.Slices)
         {
            SliceView sv = new SliceView(this, parentControl);
            // Edit mode is copied at load time, so changing AllowEdit afterwards does not reach
            // slice views that already exist.
            sv.AllowEdit = bAllowEdit;
            if (sv.LoadSlice(slice))
            {
               arSlices.Add(sv);
            }
         }
         return true;
      }

      /// <summary>
      /// Lays the slices out below the label strip, each against the slice before it (which may
      /// belong to the previous segment), and sums their unzoomed widths.
      /// </summary>
      public void CalculateDrawRectangle(float top, float height, ref SliceView previousSlice)
      {
         float width = 0;
         foreach (SliceView slice in arSlices)
         {
            // Width settings are pushed to each slice just before its layout, so changes made here
            // take effect on the next call.
            slice.UseStaticSliceWidth = useStaticSliceWidth;
            slice.StaticSliceWidth = staticSliceWidth;
            // With top 0, height 200 and two slices 100 wide, each slice is laid out at top 20
            // with height 180, and the segment gets the rectangle (0, 0, 200, 200).
            slice.CalculateDrawRectangle(top + LabelHeight, height - LabelHeight, previousSlice);
            width += slice.DrawRectangle.Width;
            // Updating the ref hands this segment's last slice to the caller, which can pass it on
            // to the next segment.
            previousSlice = slice;
         }
         drawRect = new RectangleF(0, top, width, height);
      }

      /// <summary>
      /// Paints the label strip and then the slices from startX, with the parent's horizontal zoom.
      /// </summary>
      public void Draw(Graphics gc, float startX, ref SliceView previousSlice)
      {
         // Clearing first means a segment that is not drawn, or is drawn without its toolbar,
         // keeps no clickable icons from an earlier paint.
         hitRectangles = new Hashtable();
         if (segment == null)
         {
            return;
         }
         // Zoom scales only the width. A drawRect 200 wide at ZoomFactor 1.5 is painted 300 wide
         // from startX, with top and height unchanged.
         rectRendered = new RectangleF(startX, drawRect.Top, drawRect.Width * parentControl.ZoomFactor, drawRect.Height);
         RectangleF rectLabel = new RectangleF(rectRendered.Left, rectRendered.Top, rectRendered.Width, LabelHeight);
         gc.FillRectangle(highlight ? brushLabelHighlight : brushLabel, rectLabel);
         gc.DrawRectangle(penBorder, rectLabel.Left, rectLabel.Top, rectLabel.Width, rectLabel.Height);

         string label = segment.Name;
         // A repeat of 3 shows as "Name (x3)", while a repeat of 0 or 1 shows the bare name.
         if (segment.Repeat > 1)
         {
            label = string.Format("{0} (x{1})", segment.Name, segment.Repeat);
         }
         StringFormat fmt = new StringFormat();
         fmt.Alignment = StringAlignment.Center;
         fmt.LineAlignment = StringAlignment.Center;
         fmt.Trimming = StringTrimming.EllipsisCharacter;
         fmt.FormatFlags = StringFormatFlags.NoWrap;
         RectangleF rectText = rectLabel;
         // In edit mode the name keeps clear of the two icons on each side.
         if (bAllowEdit)
         {
            rectText.Inflate(-2 * SliceView.imageSize, 0);
         }
         gc.DrawString(label, fontLabel, brushText, rectText, fmt);
         DrawToolbar(gc, rectLabel);

         float x = startX;
         foreach (SliceView slice in arSlices)
         {
            // Each slice starts where the previous one's painted width ended, so the slices sit
            // side by side at the current zoom.
            slice.Draw(gc, x, previousSlice);
            x += slice.RenderedRect.Width;
            previousSlice = slice;
         }
         // The outer border is drawn after the slices, so it lies over their edges.
         gc.DrawRectangle(penBorder, rectRendered.Left, rectRendered.Top, rectRendered.Width, rectRendered.Height);

         // The disc is drawn only for an icon this paint actually placed. A highlightEnum left
         // over from an earlier paint with other icons draws nothing.
         if (highlight && bAllowEdit && hitRectangles.ContainsKey(highlightEnum))
         {
            using (Brush brush = new SolidBrush(Color.FromArgb(64, Color.White)))
            {
               // A white disc at alpha 64 lightens the icon under the mouse.
               gc.FillEllipse(brush, (RectangleF)hitRectangles[highlightEnum]);
            }
         }
      }

      /// <summary>
      /// As for slices, the icons and their hit rectangles exist only while the segment is
      /// highlighted in edit mode, and a constrained model shows only the edit icon.
      /// </summary>
      private void DrawToolbar(Graphics gc, RectangleF rectLabel)
      {
         if (!bAllowEdit || !highlight)
         {
            return;
         }
         // Icons are squares imageSize on a side, centred vertically in the strip. Edit and
         // insert-before sit at the left end, and insert-after and remove sit at the right end.
         float size = SliceView.imageSize;
         float top = rectLabel.Top + (rectLabel.Height - size) / 2;
         RectangleF edit = new RectangleF(rectLabel.Left, top, size, size);
         gc.DrawImage(parentControl.images.Images["Ledit"], edit);
         hitRectangles[hitEnumeration.edit] = edit;

         if (parentControl.ProtocolModel.ConstrainedModel)
         {
            return;
         }
         RectangleF front = new RectangleF(rectLabel.Left + size, top, size, size);
         gc.DrawImage(parentControl.images.Images["gadd"], front);
         hitRectangles[hitEnumeration.addleft] = front;

         // This icon is placed two icons in from the right even when remove is not drawn, so its
         // position does not depend on the segment count.
         RectangleF back = new RectangleF(rectLabel.Right - 2 * size, top, size, size);
         gc.DrawImage(parentControl.images.Images["gadd"], back);
         hitRectangles[hitEnumeration.addright] = back;

         // Remove is offered only when the protocol has more than one segment.
         if (parentControl.ProtocolModel.Segments.Count > 1)
         {
            RectangleF del = new RectangleF(rectLabel.Right - size, top, size, size);
            gc.DrawImage(parentControl.images.Images["gdelete"], del);
            hitRectangles[hitEnumeration.remove] = del;
         }
      }

      /// <summary>
      /// The first rectangle that contains the point wins. Hashtable order is unspecified, so if a
      /// strip is narrow enough for icons to overlap, the choice between them is arbitrary. The
      /// cursor returned is always the default.
      /// </summary>
      public Cursor MouseMove(Point pt)
      {
         highlightEnum = hitEnumeration.none;
         foreach (DictionaryEntry entry in hitRectangles)
         {
            if (((RectangleF)entry.Value).Contains(pt))
            {
               highlightEnum = (hitEnumeration)entry.Key;
               break;
            }
         }
         return Cursors.Default;
      }

      /// <summary>
      /// Acts on the icon under the point. New segments are copies of this one and are inserted
      /// only when the segment editor returns OK.
      /// </summary>
      public void MouseClick(Point pt)
      {
         if (!bAllowEdit)
         {
            return;
         }
         hitEnumeration key = hitEnumeration.none;
         foreach (DictionaryEntry entry in hitRectangles)
         {
            if (((RectangleF)entry.Value).Contains(pt))
            {
               key = (hitEnumeration)entry.Key;
               break;
            }
         }
         // A click outside every icon leaves key as none and matches no branch, so nothing
         // happens.
         ProtocolModelTemplate model = parentControl.ProtocolModel;
         if (key == hitEnumeration.edit)
         {
            SegmentPropEditorForm form = new SegmentPropEditorForm(segment, model);
            // The protocol is marked modified and refreshed only when the editor returns OK.
            if (form.ShowDialog() == DialogResult.OK)
            {
               parentControl.OnProtocolModified();
               parentControl.RefreshProtocol();
            }
         }
         else if (key == hitEnumeration.remove)
         {
            DialogResult res = MessageBox.Show("Are you sure you wish to remove this segment?", "Remove Segment", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            // The protocol is marked modified only when the user confirms and DeleteSegment also
            // succeeds.
            if (res == DialogResult.OK && model.DeleteSegment(segment))
            {
               parentControl.OnProtocolModified();
               parentControl.RefreshProtocol();
            }
         }
         else if (key == hitEnumeration.addleft || key == hitEnumeration.addright)
         {
            ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate(segment);
            newSegment.Name = "New Segment";
            SegmentPropEditorForm form = new SegmentPropEditorForm(newSegment, model);
            if (form.ShowDialog() == DialogResult.OK)
            {
               // The new segment goes before this one for the left icon and after it for the right
               // icon.
               model.AddSegment(segment, (key == hitEnumeration.addleft) ? ProtocolModelTemplate.AddSegmentType.Before : ProtocolModelTemplate.AddSegmentType.After, newSegment);
               parentControl.OnProtocolModified();
               parentControl.RefreshProtocol();
            }
         }
      }
   }
}
