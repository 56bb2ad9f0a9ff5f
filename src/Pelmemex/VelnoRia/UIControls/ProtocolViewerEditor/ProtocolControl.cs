/*
 * Shows a protocol template as a horizontal, scrollable strip of segment views, each holding slice
 * views, and turns mouse input into highlighting, tooltips, click events and property-editor
 * dialogs. LoadProtocol stores the template, and RefreshProtocol rebuilds the SegmentView list,
 * sets the zoom factor, lays out widths through CalculateDrawRectangle and repaints. Paint walks
 * the segments left to right and hands the previous slice from one segment to the next. Mouse
 * handlers shift client points by AutoScrollPosition into content coordinates, then hit-test them
 * against each view's RenderedRect. Size properties, zoom changes, resize events and edits all go
 * back through RefreshProtocol.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public class ProtocolControl : UserControl
    {
        /// <summary>
        /// Eventhandler definitions for Slice and Segment clicked events
        /// </summary>
        public class SliceClickedEventArgs : System.EventArgs
        {
            public SliceView slice;
            /// <summary>
            /// Holds the original mouse arguments in client coordinates, not the scroll-adjusted
            /// point that the hit test used.
            /// </summary>
            public System.Windows.Forms.MouseEventArgs mouseEvents;
        }

        public class SegmentClickedEventArgs : System.EventArgs
        {
            public SegmentView segment;
            public System.Windows.Forms.MouseEventArgs mouseEvents;
        }

        /// <summary>
        /// Zoom levels
        /// </summary>
        public enum FitTypeEnum
        {
            Zoom100,
            Zoom150,
            Zoom200,
            Zoom300,
            /// <summary>
            /// RefreshProtocol maps this to a factor of 0.5, so the order of the enum values does
            /// not follow the scale.
            /// </summary>
            Zoom50,
            ZoomToFit,
            /// <summary>
            /// Each slice gets StaticSliceSize pixels, raised to SliceSizeMin if smaller.
            /// </summary>
            StaticSlice,
            /// <summary>
            /// Each segment gets StaticSegmentSize pixels, split evenly between its slices by
            /// integer division, with no SliceSizeMin floor.
            /// </summary>
            StaticSegment,
        }

        private SingleTooltipForm tooltip;
        /// <summary>
        /// Within this class it only scales the AutoScrollMinSize width in CalculateDrawRectangle.
        /// </summary>
        protected float fZoomFactor = 1.0f;
        protected bool bShowHitInfo = false;
        protected float fTempMin = 0;
        protected float fTempMax = 100;
        protected bool bAllowEdit = false;
        protected bool bAnnotateTimes = true;
        /// <summary>
        /// Whole content area from CalculateDrawRectangle: the summed segment widths plus 5 pixels,
        /// and the client height minus 1.
        /// </summary>
        System.Drawing.RectangleF drawRect;
        /// <summary>
        /// Same as drawRect but begins below the segment label band of height
        /// SegmentView.LabelHeight.
        /// </summary>
        System.Drawing.RectangleF rectTemperatureRegion;
        /// <summary>
        /// SegmentView objects in template order, rebuilt by every RefreshProtocol call; painting,
        /// hit testing and highlighting all iterate it.
        /// </summary>
        private ArrayList arSegments = new ArrayList();
        private static Pen penBorder = new System.Drawing.Pen(System.Drawing.Color.Black, 1.0f);
        private ProtocolModelTemplate template = null;
        private FitTypeEnum ZoomLevel = FitTypeEnum.Zoom100;
        /// <summary>
        /// Lower bound for slice widths in ZoomToFit and StaticSlice modes.
        /// </summary>
        private int slicesizeMin = 50;
        private int staticslicesize = 50;
        private int staticsegmentsize = 200;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelMouseOver;
        private System.Windows.Forms.ImageList imageList1;

        public event SliceClickedEventHandler SliceClicked;
        public delegate void SliceClickedEventHandler(object sender, SliceClickedEventArgs e);
        public event SegmentClickedEventHandler SegmentClicked;
        public delegate void SegmentClickedEventHandler(object sender, SegmentClickedEventArgs e);
        public event EventHandler ProtocolModified;

        /// <summary>
        /// Raised only from the single-click handler, and only when editing is allowed.
        /// </summary>
        public virtual void OnSliceClicked(SliceView slice, System.Windows.Forms.MouseEventArgs e)
        {
            SliceClickedEventArgs slc = new SliceClickedEventArgs();
            slc.slice = slice;
            slc.mouseEvents = e;
            if (SliceClicked != null)
                SliceClicked(this, slc);
        }

        public virtual void OnSegmentClicked(SegmentView segment, System.Windows.Forms.MouseEventArgs e)
        {
            SegmentClickedEventArgs slc = new SegmentClickedEventArgs();
            slc.segment = segment;
            slc.mouseEvents = e;
            if (SegmentClicked != null)
                SegmentClicked(this, slc);
        }

        /// <summary>
        /// Passes null as the EventArgs, so handlers must not read e.
        /// </summary>
        public virtual void OnProtocolModified()
        {
            if (ProtocolModified != null)
                ProtocolModified(this, null);
        }

        public float ZoomFactor { get { return fZoomFactor; } }
        [Browsable(false)]
        public bool ShowHitInfo { get { return bShowHitInfo; } set { bShowHitInfo = value; } }
        public float TempMin { get { return fTempMin; }
            set { fTempMin = value; }
        }
        public float TempMax { 
            get { return fTempMax; }
            set { fTempMax = value; }
        }
        /// <summary>
        /// The setter does not rebuild the views; SegmentViews receive a new value only at the next
        /// RefreshProtocol. Clicks and double-clicks are ignored while it is false.
        /// </summary>
        public bool AllowEdit { 
            get { return bAllowEdit; } 
            set { bAllowEdit = value; }
        }
        public bool AnnotateTimes { 
            get { return bAnnotateTimes; } 
            set { bAnnotateTimes = value; }
        }
        public System.Windows.Forms.ImageList images { get { return imageList1; } }
        public System.Drawing.RectangleF DrawRectangle { get { return drawRect; } set { drawRect = value; } }
        public System.Drawing.RectangleF TemperatureRegion { get { return rectTemperatureRegion; } }
        public ProtocolModelTemplate ProtocolModel { get { return template; } }
        /// <summary>
        /// Setting this rebuilds the segment views from the template, not just the layout.
        /// </summary>
        public FitTypeEnum Zoom { 
            get { return ZoomLevel; } 
            set { ZoomLevel = value; RefreshProtocol(); }
        }
        public int SliceSizeMin { 
            get { return slicesizeMin; } 
            set { slicesizeMin = value; RefreshProtocol(); }
        }

        public int StaticSliceSize
        {
            get { return staticslicesize; }
            set { staticslicesize = value; RefreshProtocol(); }
        }

        public int StaticSegmentSize
        {
            get { return staticsegmentsize; }
            set { staticsegmentsize = value; RefreshProtocol(); }
        }

        /// <summary>
        /// Discards every SegmentView and creates fresh ones from the template, so highlight state
        /// is lost. A segment whose LoadSegment returns false is dropped, and arSegments can then
        /// be shorter than template.Segments. Returns true in every case.
        /// </summary>
        public bool RefreshProtocol()
        {
            arSegments.Clear();
            if (template != null)
            {
                for (int i = 0; i < template.Segments.Count; i++ )
                {
                    SegmentView sv = new SegmentView(this);
                    sv.AllowEdit = this.bAllowEdit;
                    if (sv.LoadSegment(template.Segments[i] as ProtocolSegmentTemplate))
                        arSegments.Add(sv);
                }
            }
            // ZoomToFit, StaticSlice and StaticSegment use a factor of 1. Their sizing comes from slice widths in
            // CalculateDrawRectangle instead.
            switch (ZoomLevel)
            {
                case FitTypeEnum.Zoom100:
                    fZoomFactor = 1.0f;
                    break;
                case FitTypeEnum.Zoom150:
                    fZoomFactor = 1.5f;
                    break;
                case FitTypeEnum.Zoom200:
                    fZoomFactor = 2.0f;
                    break;
                case FitTypeEnum.Zoom300:
                    fZoomFactor = 3.0f;
                    break;
                case FitTypeEnum.Zoom50:
                    fZoomFactor = .50f;
                    break;
                case FitTypeEnum.ZoomToFit:
                    this.fZoomFactor = 1.0f;
                    break;
                case FitTypeEnum.StaticSlice:
                case FitTypeEnum.StaticSegment:
                    this.fZoomFactor = 1.0f;
                    break;
            }
            // Runs after the zoom factor is set because CalculateDrawRectangle uses it to size the
            // scroll area.
            CalculateDrawRectangle();
            Invalidate();
            Update();
            Refresh();
            return true;
        }

        /// <summary>
        /// A null template leaves arSegments empty, and Paint then draws nothing.
        /// </summary>
        public bool LoadProtocol(ProtocolModelTemplate protocol)
        {
            this.template = protocol;
            return RefreshProtocol();
        }
        
        public ProtocolControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Uses the same scroll correction as MouseMove. A slice hit takes precedence over its
        /// segment, and with no hit the tooltip stays cleared.
        /// </summary>
        private void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e)
        {
            tooltip.ClearTooltip();
            // AutoScrollPosition is negative while scrolled, so subtracting it adds the offset:
            // scrolled 120 px right gives X = -120, and a mouse at X = 30 maps to content X = 150.
            System.Drawing.Size pos = new Size(AutoScrollPosition);
            System.Drawing.Point pt = e.mouseLocation;
            pt.X -= pos.Width;
            pt.Y -= pos.Height;
            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);
            if (sliceHit != null)
                tooltip.TipText = sliceHit.GetHighlightTooltip();
            else if (segmentHit != null)
                tooltip.TipText = segmentHit.GetHighlightTooltip();

        }
        
        /// <summary>
        /// Lays out in two passes. The first pass sizes every slice at a fixed width of 100 and
        /// sums what each DrawRectangle exceeds that by, which is the extra width a slice needs
        /// beyond its body. The second pass sets a per-segment slice width for the current mode and
        /// lets each segment compute its rectangle.
        /// </summary>
        public void CalculateDrawRectangle()
        {
            int numSlices = 0;
            float fTotalWidth = 0;
            SliceView prevSlice = null;
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segment = arSegments[i] as SegmentView;
                for (int j = 0; j < segment.arSlices.Count; j++)
                {
                    SliceView slice = segment.arSlices[j] as SliceView;
                    // Sets the per-slice static width used only for this measuring pass; the
                    // second pass sets the width on the segment instead.
                    slice.StaticSliceWidth = 100;
                    slice.UseStaticSliceWidth = true;
                    slice.CalculateDrawRectangle(ClientRectangle.Top, ClientRectangle.Height, prevSlice);
                    // Example: a slice whose rectangle comes out 112 wide at width 100 adds 12.
                    fTotalWidth += slice.DrawRectangle.Width - 100;
                    prevSlice = slice;
                }
                numSlices += segment.arSlices.Count;
            }

            SliceView prevSliceinDraw = null;
            float fRectWidth = 0;
            for(int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segment = arSegments[i] as SegmentView;
                if (Zoom == FitTypeEnum.ZoomToFit)
                {
                    int fTotalInverted = (int)Math.Ceiling(fTotalWidth);
                    // Reserves 10 pixels and the summed extra width, then shares the rest between
                    // slices. Example: client width 446, extra 40 and 8 slices give (446 - 10 -
                    // 40) / 8 = 49.5, which floors to 49 and is then raised to a SliceSizeMin of
                    // 50.
                    float fDivisor = (ClientRectangle.Width - 10 - fTotalInverted) / (float)numSlices;
                    int iScreenWidth = (int)Math.Floor(fDivisor);

                    segment.UseStaticSliceWidth = true;
                    segment.StaticSliceWidth = iScreenWidth;
                    if (segment.StaticSliceWidth < slicesizeMin)
                        segment.StaticSliceWidth = slicesizeMin;
                }
                else if (Zoom == FitTypeEnum.StaticSlice)
                {
                    segment.UseStaticSliceWidth = true;
                    segment.StaticSliceWidth = StaticSliceSize;
                    if (segment.StaticSliceWidth < slicesizeMin)
                        segment.StaticSliceWidth = slicesizeMin;
                }
                else if (Zoom == FitTypeEnum.StaticSegment)
                {
                    segment.UseStaticSliceWidth = true;
                    // Integer division, so every segment needs at least one slice here. Example:
                    // 200 over 3 slices gives 66 each, 198 pixels in total.
                    segment.StaticSliceWidth = staticsegmentsize / segment.arSlices.Count;
                }
                else
                {
                    segment.UseStaticSliceWidth = false;
                }
                // Passing prevSliceinDraw by reference lets the first slice of each segment
                // continue from the last slice of the one before.
                segment.CalculateDrawRectangle(ClientRectangle.Top, ClientRectangle.Height - 1, ref prevSliceinDraw);
                fRectWidth += segment.DrawRectangle.Width;
            }
            float fLabelHeight = SegmentView.LabelHeight;
            this.rectTemperatureRegion = new RectangleF(ClientRectangle.Left, ClientRectangle.Top + fLabelHeight, fRectWidth + 5, ClientRectangle.Height - fLabelHeight - 1);    
            this.drawRect = new RectangleF(ClientRectangle.Left, ClientRectangle.Top, fRectWidth + 5, ClientRectangle.Height - 1);
            Size sz = new Size();
            sz.Height = 1;
            // Horizontal extent scaled by zoom. Example: a width of 605 at Zoom150 gives 907,
            // which exceeds a 446-pixel client and so enables scrolling. A height of 1 keeps the
            // vertical extent within the client.
            sz.Width = (int)(this.drawRect.Width * this.fZoomFactor);
            if (ClientRectangle.Width > sz.Width)
            {
                // A zero minimum size switches scrolling off while the content fits.
                this.AutoScrollMinSize = new Size(0, 0);
            }
            else
            {
                this.AutoScrollMinSize = sz;
            }
        }

        private void ProtocolView_Paint(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit ;
            // Shifts all drawing by the scroll offset, so views draw in content coordinates, the
            // same space the hit tests use.
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            if (this.template == null)
                return;
            SliceView prevSlice = null;
            float fX = 0;
            for(int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segment = arSegments[i] as SegmentView;
                // Each segment starts where the previous one's RenderedRect width ended, and
                // prevSlice carries the previous slice across segment boundaries.
                segment.Draw(g, fX, ref prevSlice);
                fX += segment.RenderedRect.Width;
                // A disabled control gets a half-transparent gray (alpha 128) laid over each
                // segment.
                if (!Enabled)
                {
                    using (Brush br = new SolidBrush(Color.FromArgb(128, Color.DimGray)))
                    {
                        g.FillRectangle(br, segment.RenderedRect);
                    }
                }

            }
        }

        /// <summary>
        /// Searches slices only inside segments whose RenderedRect holds the point and returns the
        /// first match, or null.
        /// </summary>
        private SliceView SliceHitTest(System.Drawing.Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView sv = arSegments[i] as SegmentView;
                System.Drawing.RectangleF rc = sv.RenderedRect;
                if (rc.Contains(pt))
                {
                    for (int j = 0; j < sv.arSlices.Count; j++)
                    {
                        SliceView sl = sv.arSlices[j] as SliceView;
                        if (sl.RenderedRect.Contains(pt))
                        {
                            return sl;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first segment whose RenderedRect contains the point, or null.
        /// </summary>
        private SegmentView SegmentHitTest(System.Drawing.Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView sv = arSegments[i] as SegmentView;
                if (sv.RenderedRect.Contains(pt))
                {
                    return sv;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the tooltip on the first move and attaches it to this control with a 500 ms
        /// delay and a 20-pixel offset. A slice hit highlights the slice and its parent segment,
        /// and the cursor comes from the hit view's MouseMove.
        /// </summary>
        private void ProtocolView_MouseMove(object sender, MouseEventArgs e)
        {
            if (tooltip == null)
            {
                tooltip = new SingleTooltipForm();
                tooltip.TooltipFont = new System.Drawing.Font("Tahoma", 8, FontStyle.Regular);
                tooltip.UpdateTooltip += new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                tooltip.TipDelayMS = 500;
                tooltip.Offset = new System.Drawing.Point(20, 20);
                tooltip.AddControl(this);
            }
            System.Drawing.Size pos = new Size(AutoScrollPosition);
            System.Drawing.Point pt = e.Location;
            pt.X -= pos.Width;
            pt.Y -= pos.Height;
            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);
            if (sliceHit != null)
            {
                HighlightSlice(sliceHit);
                Cursor = sliceHit.MouseMove(pt);
                if (bShowHitInfo)
                {
                    labelMouseOver.Show();
                    // The temperature is appended only when the point lies on the slice's first
                    // temperature line.
                    if (sliceHit.FirstTempLine.Contains(pt))
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString() + " - " + sliceHit.Temperature.ToString();
                    else
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString();
                }
                Refresh();
            }
            else if (segmentHit != null)
            {
                HighlightSegment(segmentHit);
                Cursor = segmentHit.MouseMove(pt);
                Refresh();
            }
            else
            {
                ClearHighlight();
                Refresh();
            }
            labelMouseOver.Hide();
            labelMouseOver.Text = "";
        }

        /// <summary>
        /// Resets the highlight on every segment and every slice in it.
        /// </summary>
        private void ClearHighlight()
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView sv = arSegments[i] as SegmentView;
                sv.ClearHighlight();
                for (int j = 0; j < sv.arSlices.Count; j++)
                {
                    SliceView sl = sv.arSlices[j] as SliceView;
                    sl.ClearHighlight();
                }

            }
        }

        /// <summary>
        /// Clears all highlights first so that at most one slice and its parent segment stay
        /// highlighted.
        /// </summary>
        private void HighlightSlice(SliceView sliceHit)
        {
            ClearHighlight();
            if (sliceHit != null)
            {
                sliceHit.ParentSegmentView.Highlight = true;
                sliceHit.Highlight = true;            
            }
        }

        private void HighlightSegment(SegmentView segmentHit)
        {
            ClearHighlight();
            if (segmentHit != null)
            {
                segmentHit.Highlight = true;
            }
        }

        private void ProtocolControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        /// <summary>
        /// A slice hit always lies inside a segment hit, so a click on a slice raises SliceClicked
        /// and then SegmentClicked. The full rebuild afterwards runs whatever was hit.
        /// </summary>
        private void ProtocolControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (!bAllowEdit)
                return;
            System.Drawing.Size pos = new Size(AutoScrollPosition);
            System.Drawing.Point pt = e.Location;
            pt.X -= pos.Width;
            pt.Y -= pos.Height;
            SliceView sliceHit = SliceHitTest(pt);
            if (sliceHit != null)
            {
                sliceHit.MouseClick(pt);
                OnSliceClicked(sliceHit, e);
            }

            SegmentView segmentHit = SegmentHitTest(pt);
            if (segmentHit != null)
            {
                segmentHit.MouseClick(pt);
                OnSegmentClicked(segmentHit, e);
            }
            RefreshProtocol();


        }

        /// <summary>
        /// Opens the slice editor when a slice is hit, otherwise the segment editor. Only an OK
        /// result raises ProtocolModified, and it fires before RefreshProtocol, so handlers still
        /// see the old views.
        /// </summary>
        private void ProtocolControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!bAllowEdit)
                return;

            System.Drawing.Size pos = new Size(AutoScrollPosition);
            System.Drawing.Point pt = e.Location;
            pt.X -= pos.Width;
            pt.Y -= pos.Height;

            if (!AllowEdit)
                return;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);
            if (sliceHit != null)
            {
                SlicePropEditorForm editor = new SlicePropEditorForm(sliceHit.ParentSegmentView.Segment, sliceHit.Slice, this.ProtocolModel);
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    OnProtocolModified();
                    RefreshProtocol();
                }
            }
            else if (segmentHit != null)
            {
                SegmentPropEditorForm editor = new SegmentPropEditorForm(segmentHit.Segment, this.ProtocolModel);
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    OnProtocolModified();
                    RefreshProtocol();
                }
            }
        }

        /// <summary>
        /// The ZoomToFit width depends on the client width, so size changes rebuild the layout; one
        /// resize can trigger several of these handlers.
        /// </summary>
        private void ProtocolControl_Resize(object sender, EventArgs e)
        {
            RefreshProtocol();
        }

        private void ProtocolControl_SizeChanged(object sender, EventArgs e)
        {
            RefreshProtocol();
        }

        private void ProtocolControl_ClientSizeChanged(object sender, EventArgs e)
        {
            RefreshProtocol();
        }

        private void ProtocolControl_MouseHover(object sender, EventArgs e)
        {
            System.Drawing.Size pos = new Size(AutoScrollPosition);
            System.Drawing.Point pt = this.PointToClient(Control.MousePosition);
            pt.X -= pos.Width;
            pt.Y -= pos.Height;

        }

        /// <summary>
        /// Clears highlights so nothing stays marked once the pointer leaves the control.
        /// </summary>
        private void ProtocolControl_MouseLeave(object sender, EventArgs e)
        {
            ClearHighlight();
            Refresh();
        }

        /// <summary>
        /// Disposes the designer container, which owns imageList1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: double buffering cuts flicker from the frequent Refresh calls, and
        /// labelMouseOver starts hidden, anchored to the bottom left.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolControl));
            this.labelMouseOver = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // labelMouseOver
            // 
            this.labelMouseOver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMouseOver.AutoSize = true;
            this.labelMouseOver.Location = new System.Drawing.Point(3, 221);
            this.labelMouseOver.Name = "labelMouseOver";
            this.labelMouseOver.Size = new System.Drawing.Size(35, 13);
            this.labelMouseOver.TabIndex = 0;
            this.labelMouseOver.Text = "label1";
            this.labelMouseOver.Visible = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "camera");
            this.imageList1.Images.SetKeyName(1, "camerad");
            this.imageList1.Images.SetKeyName(2, "refreshd");
            this.imageList1.Images.SetKeyName(3, "refresh");
            this.imageList1.Images.SetKeyName(4, "gdeleted");
            this.imageList1.Images.SetKeyName(5, "gaddd");
            this.imageList1.Images.SetKeyName(6, "gcheckd");
            this.imageList1.Images.SetKeyName(7, "gdelete");
            this.imageList1.Images.SetKeyName(8, "gadd");
            this.imageList1.Images.SetKeyName(9, "gcheck");
            this.imageList1.Images.SetKeyName(10, "Ledit");
            this.imageList1.Images.SetKeyName(11, "Ladd");
            this.imageList1.Images.SetKeyName(12, "Ldelete");
            this.imageList1.Images.SetKeyName(13, "ramp");
            // 
            // ProtocolControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelMouseOver);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ProtocolControl";
            this.Size = new System.Drawing.Size(446, 248);
            this.MouseLeave += new System.EventHandler(this.ProtocolControl_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ProtocolView_Paint);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ProtocolControl_PreviewKeyDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProtocolView_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseDoubleClick);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseClick);
            this.Resize += new System.EventHandler(this.ProtocolControl_Resize);
            this.MouseHover += new System.EventHandler(this.ProtocolControl_MouseHover);
            this.SizeChanged += new System.EventHandler(this.ProtocolControl_SizeChanged);
            this.ClientSizeChanged += new System.EventHandler(this.ProtocolControl_ClientSizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
