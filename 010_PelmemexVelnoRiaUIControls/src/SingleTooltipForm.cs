using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Tooltip window with one text. Like TooltipForm, it asks its owner through UpdateTooltip
    /// (with the mouse position in the hovered control's coordinates) and shows only when TipText
    /// is not empty.
    /// </summary>
    public class SingleTooltipForm : Form
    {
        public class TooltipUpdateEventArgs : EventArgs
        {
            public Point mouseLocation;
        }
        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);
        public event TooltipUpdateEventHandler UpdateTooltip;

        private Timer timer = new Timer();
        private Control hoverControl;
        private Point lastCursor;
        private Point offset = new Point(20, 20);
        private string tipText = string.Empty;

        public SingleTooltipForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public Point Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public int TipDelayMS
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public string TipText
        {
            get { return tipText; }
            set { tipText = value ?? string.Empty; }
        }

        public Font TooltipFont
        {
            get { return Font; }
            set { Font = value; }
        }

        public void AddControl(Control control)
        {
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseLeave += new EventHandler(control_MouseLeave);
            control.MouseDown += new MouseEventHandler(control_MouseDown);
        }

        public void ClearTooltip()
        {
            tipText = string.Empty;
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (Cursor.Position == lastCursor)
                return;
            lastCursor = Cursor.Position;
            Hide();
            hoverControl = (Control)sender;
            timer.Stop();
            timer.Start();
        }

        private void control_MouseLeave(object sender, EventArgs e)
        {
            timer.Stop();
            hoverControl = null;
            Hide();
        }

        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            timer.Stop();
            Hide();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (hoverControl == null)
                return;
            TooltipUpdateEventArgs args = new TooltipUpdateEventArgs();
            args.mouseLocation = hoverControl.PointToClient(Cursor.Position);
            if (UpdateTooltip != null)
                UpdateTooltip(this, args);
            if (tipText.Length == 0)
                return;
            Size size = TextRenderer.MeasureText(tipText, Font);
            Point pt = Cursor.Position;
            SetBounds(pt.X + offset.X, pt.Y + offset.Y, size.Width + 8, size.Height + 6);
            Show();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(e.Graphics, tipText, Font, new Point(4, 3), ForeColor);
        }
    }
}
