/*
 * Shows a tooltip whose text is supplied on demand. Each time the window is about to show, Fill
 * raises UpdateTooltip with the mouse position so a handler can set TipText, then sizes the window
 * to that text, or returns an empty size when there is none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Tooltip window with one text. UpdateTooltip gives the mouse position in the hovered control's coordinates;
    /// the window shows only when TipText is not empty.
    /// </summary>
    public class SingleTooltipForm : HoverTooltipForm
    {
        public class TooltipUpdateEventArgs : EventArgs
        {
            public Point mouseLocation;
        }
        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);
        public event TooltipUpdateEventHandler UpdateTooltip;

        private string tipText = string.Empty;

        public SingleTooltipForm()
        {
            ForeColor = SystemColors.InfoText;
        }

        public string TipText
        {
            get { return tipText; }
            // Null is stored as an empty string, so Fill and OnPaint can use the text without a
            // null check.
            set { tipText = value ?? string.Empty; }
        }

        public Font TooltipFont
        {
            get { return Font; }
            set { Font = value; }
        }

        public void ClearTooltip()
        {
            tipText = string.Empty;
        }

        protected override Size Fill(Control hoverControl)
        {
            TooltipUpdateEventArgs args = new TooltipUpdateEventArgs();
            args.mouseLocation = hoverControl.PointToClient(Cursor.Position);
            if (UpdateTooltip != null)
                UpdateTooltip(this, args);
            if (tipText.Length == 0)
                return Size.Empty;
            Size size = TextRenderer.MeasureText(tipText, Font);
            // The padding matches OnPaint, which draws the text 4 pixels in and 3 down, so 8 and 6
            // give equal margins on each side. A text measuring 50 by 13 gives a 58 by 19 window.
            return new Size(size.Width + 8, size.Height + 6);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(e.Graphics, tipText, Font, new Point(4, 3), ForeColor);
        }
    }
}
