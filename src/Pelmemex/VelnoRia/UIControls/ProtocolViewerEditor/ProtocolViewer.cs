/*
 * Shows a protocol inside a grid: a vertical Y-axis label strip on the left, a title strip on top
 * with the protocol name, a ramp-rate button and an edit icon, the inner ProtocolControl in the
 * middle, and an X-axis label strip below. LoadProtocol clamps slice temperatures when editing is
 * allowed, hands the protocol to the inner control, then resizes the title and repaints. Slice and
 * segment clicks from the inner control are unwrapped and raised again as this control's own
 * events. Name edits made in the inline text box, ramp-rate edits made in the RampRateEditor
 * dialog, and changes reported by the inner control all surface as ProtocolModified. Mouse
 * movement over the title sets hover flags, which the title painter and a tooltip created on first
 * use both read.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Drawing.Drawing2D;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public partial class ProtocolViewer : UserControl
    {
        /// <summary>
        /// Text drawn vertically by panelTemp_Paint and measured by CalculateLayout; the setter
        /// does not repaint, so a change shows the next time the left strip paints.
        /// </summary>
        public string AxisLabelY
        {
            get { return yAxisLabel; }
            set { yAxisLabel = value; }
        }
        private string yAxisLabel = "Temperature";

        public string AxisLabelX
        {
            get { return xAxisLabel; }
            set { xAxisLabel = value; }
        }
        private string xAxisLabel = "Time";

        /// <summary>
        /// Passes straight through to the inner control, so reading returns whatever that control
        /// holds.
        /// </summary>
        public float TempMin
        {
            get { return protocolView.TempMin; }
            set { protocolView.TempMin = value; }
        }

        public float TempMax
        {
            get { return protocolView.TempMax; }
            set { protocolView.TempMax = value; }
        }

        /// <summary>
        /// Shared by both axis labels; setting it triggers no repaint or re-layout.
        /// </summary>
        public Font AxisLabelFont
        {
            get { return fontAxisLabel; }
            set { fontAxisLabel = value; }
        }
        private Font fontAxisLabel = new Font("Veranda", 10);


        /// <summary>
        /// CalculateLayout sizes the title strip from this font's height; panel1_Paint draws with a
        /// font two points smaller when the name is too wide; the ramp-rate button reuses the
        /// family at 7 points.
        /// </summary>
        public Font ProtocolLabelFont
        {
            get { return fontProtocolLabel; }
            set { fontProtocolLabel = value; }
        }
        private Font fontProtocolLabel = new Font("Veranda", 12);


        /// <summary>
        /// Row 0 becomes 40 pixels with a title or 20 without, and RefreshProtocol then
        /// re-measures. With the title off, panel1_Paint still fills the strip but draws no name,
        /// button or icon.
        /// </summary>
        public bool ShowTitle
        {
            get { return bShowTitle; }
            set
            {
                bShowTitle = value;
                if (bShowTitle)
                {
                    tableLayoutPanel1.RowStyles[0].Height = 40;
                }
                else
                {
                    tableLayoutPanel1.RowStyles[0].Height = 20;
                }
                RefreshProtocol();
            }
        }
        private bool bShowTitle = true;
        // Set while the name editor is open, so leaving it after Escape or Return commits nothing.
        private bool bEditingName = false;

        /// <summary>
        /// These handlers carry the unwrapped slice or segment template rather than the inner
        /// control's wrapper arguments.
        /// </summary>
        public delegate void SliceClickedEventHandler(object sender, SliceClickedEventArgs e);
        public delegate void SegmentClickedEventHandler(object sender, SegmentClickedEventArgs e);

        /// <summary>
        /// CalculateLayout must run after InitializeComponent because it measures on this control
        /// and sets panelName's height; the row height then follows the default bShowTitle of true,
        /// giving 40.
        /// </summary>
        public ProtocolViewer()
        {
            InitializeComponent();

            CalculateLayout();
            if (bShowTitle)
            {
                tableLayoutPanel1.RowStyles[0].Height = 40;
            }
            else
            {
                tableLayoutPanel1.RowStyles[0].Height = 20;
            }            
        }

        /// <summary>
        /// Changes the passed protocol in place, and only when editing is allowed: each slice's
        /// LowerTemp is raised to the system minimum and its UpperTemp lowered to the system
        /// maximum. Example: with a minimum of 4 and a maximum of 99, a slice spanning 0 to 105
        /// becomes 4 to 99. A read-only view leaves the values as they are.
        /// </summary>
        public void PreLoadProtocolUpdate(ProtocolModelTemplate protocol)
        {
            if (protocol == null)
            {
                return;
            }
            //     clip slice temps if in edit mode
            if (!protocolView.AllowEdit)
            {
                return;
            }
            foreach (ProtocolSegmentTemplate segment in protocol.Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    slice.LowerTemp = Math.Max(slice.LowerTemp, protocol.SystemConfiguration.TemperatureMin);
                    slice.UpperTemp = Math.Min(slice.UpperTemp, protocol.SystemConfiguration.TemperatureMax);
                }
            }
        }

        /// <summary>
        /// Clamping comes first so the inner control receives the clamped values; layout and
        /// repaint run even when the inner load returns false, and that result is passed back to
        /// the caller.
        /// </summary>
        public bool LoadProtocol(ProtocolModelTemplate protocol)
        {
            PreLoadProtocolUpdate(protocol);

            bool b = ViewControl.LoadProtocol(protocol);
            CalculateLayout();
            Refresh();
            return b;
        }

        /// <summary>
        /// Returns quietly while the inner control does not exist yet.
        /// </summary>
        public void RefreshProtocol()
        {
            if (ViewControl == null) return;

            ViewControl.RefreshProtocol();
            CalculateLayout();
            Refresh();
        }

        /// <summary>
        /// The title strip height is the measured height of a fixed sample string in the title font
        /// plus 10; a sample 19 pixels high gives a 29-pixel strip.
        /// </summary>
        private void CalculateLayout()
        {
            Graphics gc = this.CreateGraphics();
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            Size sizeY = TextRenderer.MeasureText(gc, AxisLabelY, AxisLabelFont);
            Size sizeX = TextRenderer.MeasureText(gc, AxisLabelX, AxisLabelFont);
            Size sizeProtocol = TextRenderer.MeasureText(gc, "11111ABC", ProtocolLabelFont);
            if (ShowTitle)
            {
                panelName.Height = sizeProtocol.Height + 10;
            }
        }
        public ProtocolControl ViewControl
        {
            get { return this.protocolView; }
        }

        /// <summary>
        /// Fills the bottom strip with the shared WhiteSmoke brush and centres the X label both
        /// ways, ending it with an ellipsis when it is too wide.
        /// </summary>
        private void panelTime_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = this.panelTime.CreateGraphics();
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            Rectangle rect = new Rectangle(0, 0, this.panelTime.ClientRectangle.Width, this.panelTime.ClientRectangle.Height);

            gc.FillRectangle(brushBackground, rect);

            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            TextRenderer.DrawText(gc, AxisLabelX, AxisLabelFont, rect, Color.Black, flags);
        }

        /// <summary>
        /// DirectionVertical turns the Y label sideways so it fits the 20-pixel-wide left column,
        /// centred on both axes.
        /// </summary>
        private void panelTemp_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = this.panelTemp.CreateGraphics();
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            SolidBrush fontBrush = new SolidBrush(Color.Black);

            StringFormat oStringFormat = new StringFormat(StringFormatFlags.DirectionVertical);
            oStringFormat.Alignment = StringAlignment.Center; //Text will be placed in the center of the RectangleF. Not in the corner.
            oStringFormat.LineAlignment = StringAlignment.Center;  //Text will be placed in the center of the RectangleF. Not in the corner.

            Rectangle rectangle = new Rectangle(0, 0, this.panelTemp.ClientRectangle.Width, this.panelTemp.ClientRectangle.Height);

            gc.FillRectangle(brushBackground, rectangle);

            gc.DrawString(AxisLabelY, AxisLabelFont, brushFont, rectangle, oStringFormat);
        }

        /// <summary>
        /// The axis strips are repainted so their centred labels follow the new size.
        /// </summary>
        private void ProtocolViewer_SizeChanged(object sender, EventArgs e)
        {
            panelTemp.Refresh();
            panelTime.Refresh();
        }

        /// <summary>
        /// Set by panel1_Paint and read by the mouse handlers for hit testing; it stays empty until
        /// a title paint runs with a protocol loaded, and otherwise keeps the value from the last
        /// paint.
        /// </summary>
        private Rectangle rectRampRateIcon;

        /// <summary>
        /// Paints panelName. The name box leaves 84 pixels on each side for the edit icon and the
        /// ramp button, so a 410-pixel strip gives a box at x 84 that is 242 wide. A name measured
        /// wider than that is drawn two points smaller with word wrapping and a word ellipsis.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            // draw the protocol name

            string name = "";

            if (ViewControl.ProtocolModel != null)
            {
                name = ViewControl.ProtocolModel.Name;
            }

            {
                Graphics gc = this.panelName.CreateGraphics();
                gc.SmoothingMode = SmoothingMode.HighQuality;
                gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                Rectangle rect = new Rectangle(0, 0, this.panelName.ClientRectangle.Width, this.panelName.ClientRectangle.Height);

                gc.FillRectangle(brushBackground, rect);

                if (ShowTitle)
                {
                    TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

                    Rectangle rectLabel = new Rectangle(84, 0, this.panelName.ClientRectangle.Width - 168, this.panelName.ClientRectangle.Height);

                    Size size = TextRenderer.MeasureText(name, ProtocolLabelFont, new Size(rectLabel.Width, rectLabel.Height), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                    if (size.Width > rectLabel.Width)
                    {
                        flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.WordEllipsis;

                        using (Font font = new Font(ProtocolLabelFont.FontFamily, ProtocolLabelFont.Size - 2))
                        {
                            TextRenderer.DrawText(gc, name, font, rectLabel, Color.Black, flags);
                        }
                    }
                    else
                    {
                        TextRenderer.DrawText(gc, name, ProtocolLabelFont, rectLabel, Color.Black, flags);
                    }

                    // draw the ramp rate button and the edit icon
                    rectRampRateIcon = new Rectangle(this.panelName.ClientRectangle.Width - 80 - 4, 4, 80, this.panelName.ClientRectangle.Height - 8);
                    // The ramp-rate button sits 4 pixels in from the right and top, is 80 wide and
                    // is 8 shorter than the strip: on a 410 by 40 strip it is (326, 4, 80, 32).
                    DrawRampRateButton(gc);

                    // The 16-by-16 edit icon at the top-left is drawn only with a loaded protocol
                    // in edit mode; while hovered, a translucent white ellipse is laid over it.
                    if (protocolView.ProtocolModel != null && protocolView.AllowEdit)
                    {
                        rectNameEditIcon = new RectangleF(this.panelName.ClientRectangle.Left, 1, 16, 16);
                        gc.DrawImage(imageList1.Images["edit"], rectNameEditIcon);

                        if (highlightEditIcon)
                        {
                            using (System.Drawing.Brush brush = new SolidBrush(Color.FromArgb(64, Color.White)))
                            {
                                gc.FillEllipse(brush, rectNameEditIcon);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In view mode the button is hidden when the protocol has no ramp-rate type; in edit mode
        /// it is always drawn. Images in imageList2 are picked by index: hovered with no type uses
        /// 5, hovered with a type uses 2, not hovered with no type uses 4, and not hovered with a
        /// type uses 3.
        /// </summary>
        private void DrawRampRateButton(Graphics gc)
        {
            if (protocolView.ProtocolModel == null) return;
            if (!protocolView.AllowEdit)
            {
                if (string.IsNullOrEmpty(protocolView.ProtocolModel.ProtocolRampRateType))
                    return;
            }
            
            if (highlightRampIcon)
            {
                if (string.IsNullOrEmpty(protocolView.ProtocolModel.ProtocolRampRateType))
                {
                    gc.DrawImage(imageList2.Images[5], rectRampRateIcon);
                }
                else
                {
                    gc.DrawImage(imageList2.Images[2], rectRampRateIcon);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(protocolView.ProtocolModel.ProtocolRampRateType))
                {
                    gc.DrawImage(imageList2.Images[4], rectRampRateIcon);
                }
                else
                {
                    gc.DrawImage(imageList2.Images[3], rectRampRateIcon);
                }
            }

            // The caption is the ramp-rate type, or "Mixed" when IsMixedRampRate is true, drawn in
            // 7 points on one line with an ellipsis inside the button inset by 4 horizontally and
            // 2 vertically.
            if (!string.IsNullOrEmpty(protocolView.ProtocolModel.ProtocolRampRateType))
            {
                using (Font font = new Font(fontProtocolLabel.FontFamily, 7))
                {
                    string label = protocolView.ProtocolModel.ProtocolRampRateType;
                    if (protocolView.ProtocolModel.IsMixedRampRate())
                    {
                        label = "Mixed";
                    }
                    Rectangle rectLabel = rectRampRateIcon;
                    rectLabel.Inflate(-4, -2);

                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.LineAlignment = StringAlignment.Center;

                    gc.DrawString(label, font, Brushes.Black, rectLabel, format);
                }
            }
        }

        private void DrawRect(Graphics gc, Pen pen, RectangleF rectF)
        {
            RectangleF r = rectF;
            gc.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }

        #region Slice Clicked
        /// <summary>
        /// Raised when the user clicks on a slice
        /// </summary>
        public event SliceClickedEventHandler SliceClicked = null;

        /// <summary>
        /// Raises the slice clicked event.
        /// </summary>
        public virtual void OnSliceClicked(ProtocolSliceTemplate slice, MouseEventArgs e)
        {
            // The arguments are built on every call, even with no subscriber, and the event is
            // raised with this control as sender.
            SliceClickedEventArgs sliceArgs = new SliceClickedEventArgs();
            sliceArgs.slice = slice;
            sliceArgs.mouseEvents = e;

            if (SliceClicked != null)
            {
                SliceClicked(this, sliceArgs);
            }
        }
        #endregion

        #region Segment Clicked
        /// <summary>
        /// Raised when the user clicks on a segment.
        /// </summary>
        public event SegmentClickedEventHandler SegmentClicked = null;

        /// <summary>
        /// Raises the SegmentClicked event.
        /// </summary>
        public virtual void OnSegmentClicked(ProtocolSegmentTemplate segment, MouseEventArgs e)
        {
            SegmentClickedEventArgs segmentArgs = new SegmentClickedEventArgs();
            segmentArgs.segment = segment;
            segmentArgs.mouseEvents = e;

            if (SegmentClicked != null)
            {
                SegmentClicked(this, segmentArgs);
            }
        }
        #endregion

        private void protocolView_MouseClick(object sender, MouseEventArgs e)
        {


        }

        /// <summary>
        /// The inner control wraps the slice; a click is dropped when either the wrapper or the
        /// slice inside it is null.
        /// </summary>
        private void protocolView_SliceClicked(object sender, ProtocolControl.SliceClickedEventArgs e)
        {
            if (e.slice == null) return; 
            if (e.slice.Slice == null) return;

            OnSliceClicked(e.slice.Slice, e.mouseEvents);
        }

        /// <summary>
        /// Unwraps the segment the same way and drops the click when either level is null.
        /// </summary>
        private void protocolView_SegmentClicked(object sender, ProtocolControl.SegmentClickedEventArgs e)
        {
            if (e.segment == null) return;
            if (e.segment.Segment == null) return;

            OnSegmentClicked(e.segment.Segment, e.mouseEvents);
        }

        /// <summary>
        /// The tooltip is created and bound to panelName on the first move, with a 500 ms delay and
        /// an offset of (20, 20). A repaint happens only when a hover flag changes, so moving
        /// within an icon does not repaint. Ramp hover is updated only in edit mode; in view mode
        /// it stays false.
        /// </summary>
        private void panelName_MouseMove(object sender, MouseEventArgs e)
        {
            if (tooltip == null)
            {
                tooltip = new SingleTooltipForm();
                tooltip.TooltipFont = new Font("Tahoma", 8.0f, FontStyle.Regular);
                tooltip.UpdateTooltip += new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                tooltip.TipDelayMS = 500;
                tooltip.Offset = new Point(20, 20);
                tooltip.AddControl(panelName);
            }
            bool bNeedRefresh = false;

            bool tempHighlight = rectNameEditIcon.Contains(e.Location.X, e.Location.Y);
            if (tempHighlight != highlightEditIcon)
            {
                bNeedRefresh = true;
            }
            highlightEditIcon = tempHighlight;

            // ramp icon
            if (protocolView.AllowEdit)
            {
                bool highlight2 = rectRampRateIcon.Contains(e.Location.X, e.Location.Y);
                if (highlight2 != highlightRampIcon)
                {
                    bNeedRefresh = true;
                }
                highlightRampIcon = highlight2;
            }

            if (bNeedRefresh)
            {
                panelName.Refresh();
            }
        }

        /// <summary>
        /// When both flags are set the ramp text wins; when neither is set, TipText keeps its
        /// previous value.
        /// </summary>
        void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e)
        {
            if (highlightEditIcon)
            {
                tooltip.TipText = "Edit protocol name";
            }
            if (highlightRampIcon)
            {
                tooltip.TipText = "Edit ramp rate";
            }
        }

        bool highlightEditIcon = false;
        bool highlightRampIcon = false;
        RectangleF rectNameEditIcon = new RectangleF();
        private SingleTooltipForm tooltip;

        /// <summary>
        /// Clears both hover flags and repaints only if one of them was set, then restores the
        /// default cursor.
        /// </summary>
        private void panelName_MouseLeave(object sender, EventArgs e)
        {
            bool bNeedRefresh = false;

            if (highlightEditIcon)
            {
                bNeedRefresh = true;
            }
            highlightEditIcon = false;

            if (highlightRampIcon)
            {
                bNeedRefresh = true;
            }
            highlightRampIcon = false;

            if (bNeedRefresh)
            {
                panelName.Refresh();
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Double-clicking over the ramp button does nothing here, so it cannot also open the name
        /// editor; in edit mode, double-clicking anywhere else on the title opens it.
        /// </summary>
        private void panelName_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (highlightRampIcon)
            {
                return;
            }

            if (!protocolView.AllowEdit) return;
            ShowNameEditor();

        }

        /// <summary>
        /// Opens a modal dialog owned by this control; only OK repaints the title and raises
        /// ProtocolModified, while any other result leaves both untouched.
        /// </summary>
        private void ShowRampRateEditor()
        {
            if (protocolView.ProtocolModel == null)
            {
                return;
            }
            if (!protocolView.AllowEdit)
            {
                return;
            }

            RampRateEditor frm = new RampRateEditor(protocolView.ProtocolModel);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                panelName.Refresh();
                OnProtocolModified();
            }
        }

        /// <summary>
        /// bEditingName is set before the editor is shown so that a later Leave commits; the edit
        /// panel covers the whole title strip while visible.
        /// </summary>
        private void ShowNameEditor()
        {
            if (protocolView.ProtocolModel == null)
            {
                return;
            }
            textBoxEditName.Text = protocolView.ProtocolModel.Name;
            bEditingName = true;
            tableLayoutPanelEditName.Visible = true;
            textBoxEditName.Focus();
        }

        /// <summary>
        /// An empty name shows an error icon and returns with the editor still open and
        /// bEditingName still set, so the name is not changed. Otherwise the name is written, the
        /// editor closes, and ProtocolModified is raised.
        /// </summary>
        private void ApplyNameChanges()
        {
            if (protocolView.ProtocolModel == null)
            {
                return;
            }
            // Clearing the error first removes any earlier error once a later attempt runs.
            errorProvider1.SetError(textBoxEditName, string.Empty);
            if (String.IsNullOrEmpty(textBoxEditName.Text))
            {
                errorProvider1.SetError(textBoxEditName, "Name cannot be empty.");
                return;
            }
            protocolView.ProtocolModel.Name = textBoxEditName.Text;
            bEditingName = false;
            tableLayoutPanelEditName.Visible = false;
            OnProtocolModified();
        }

        /// <summary>
        /// Hides the editor without touching the model; clearing the flag keeps the Leave handler
        /// from committing the discarded text.
        /// </summary>
        private void CancelNameChanges()
        {
            bEditingName = false;
            tableLayoutPanelEditName.Visible = false;
        }

        #region Protocol Modified

        /// <summary>
        /// Raised when the protocol has been modified.
        /// </summary>
        public event EventHandler ProtocolModified = null;

        /// <summary>
        /// Raises the ProtocolModified event.
        /// </summary>
        public virtual void OnProtocolModified()
        {
            // Subscribers receive null rather than an EventArgs instance.
            if (ProtocolModified != null)
            {
                ProtocolModified(this, null);
            }
        }
        #endregion

        /// <summary>
        /// Escape discards and Return commits; other keys pass through to the text box. With no
        /// protocol loaded both keys are ignored here.
        /// </summary>
        private void textBoxEditName_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (protocolView.ProtocolModel == null)
            {
                return;
            }
            if (e.KeyCode == Keys.Escape)
            {
                CancelNameChanges();
                return;
            }
            //If Return key pressed, apply the new name
            if (e.KeyCode == Keys.Return)
            {
                ApplyNameChanges();
            }
        }

        /// <summary>
        /// The change is passed on first, then the title repaints so the name and ramp-rate caption
        /// reflect the model.
        /// </summary>
        private void protocolView_ProtocolModified(object sender, EventArgs e)
        {
            OnProtocolModified();
            panelName.Refresh();
        }

        /// <summary>
        /// Each rectangle is tested on its own, using the bounds from the last title paint; the
        /// edit icon rectangle is not cleared when the icon stops being drawn.
        /// </summary>
        private void panelName_MouseClick(object sender, MouseEventArgs e)
        {
            if (rectNameEditIcon.Contains(e.Location.X, e.Location.Y))
            {
                ShowNameEditor();
            }
            if (rectRampRateIcon.Contains(e.Location.X, e.Location.Y))
            {
                ShowRampRateEditor();
            }

        }

        /// <summary>
        /// Focus leaving the editor commits, unless Escape or Return already closed it; after a
        /// rejected empty name the flag stays set, so the next Leave tries again.
        /// </summary>
        private void textBoxEditName_Leave(object sender, EventArgs e)
        {
            if (!bEditingName) return;
            ApplyNameChanges();
        }

    }
}
