/*
 * Shows a hover tooltip in a borderless, top-most window that does not take focus. Each real mouse
 * move over a watched control hides the window and restarts a one-shot timer. When the timer
 * fires, the derived Fill lays out the tip and returns its size, and the window appears near the
 * cursor. Leaving or pressing on the control cancels a pending tip. TooltipForm implements Fill by
 * raising UpdateTooltip so that subscribers can fill its list box and image, then sizes the list
 * to its widest line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Tooltip window that watches the controls given to AddControl: when the mouse rests on one for TipDelayMS,
    /// Fill asks the owner for the tip, and the window shows itself at the cursor plus Offset if anything was filled in.
    /// </summary>
    public abstract class HoverTooltipForm : Form
    {
        /// <summary>
        /// This is a WinForms timer, so Tick runs on the UI thread. The delay starts at 500 ms.
        /// </summary>
        private Timer timer = new Timer();
        private Control hoverControl;
        private Point lastCursor;
        /// <summary>
        /// The window's top-left corner is placed 20 pixels right of and below the cursor by
        /// default.
        /// </summary>
        private Point offset = new Point(20, 20);

        protected HoverTooltipForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = SystemColors.Info;
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Returning true lets Show display the window without taking focus from the control under
        /// the mouse.
        /// </summary>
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

        /// <summary>
        /// All watched controls share one window and one timer; only the control most recently
        /// moved over is tracked.
        /// </summary>
        public void AddControl(Control control)
        {
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseLeave += new EventHandler(control_MouseLeave);
            control.MouseDown += new MouseEventHandler(control_MouseDown);
        }

        // has the owner fill the tip of the hovered control; the window's size, or Size.Empty when there is nothing to show
        protected abstract Size Fill(Control hoverControl);

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            // A MouseMove at the same screen position as the last one is ignored, so a repeated
            // event without real movement neither hides a visible tip nor restarts the delay.
            if (Cursor.Position == lastCursor)
                return;
            lastCursor = Cursor.Position;
            Hide();
            hoverControl = (Control)sender;
            // Stop followed by Start restarts the countdown from the full interval, so the tip
            // shows only after the mouse has rested for TipDelayMS.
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
            // Stopping first makes each tick one-shot; another tip needs another move.
            timer.Stop();
            if (hoverControl == null)
                return;
            Size size = Fill(hoverControl);
            if (size.IsEmpty)
                return;
            Point pt = Cursor.Position;
            // Cursor.Position is in screen coordinates. For example, a cursor at (100, 200) with
            // the default offset puts the window at (120, 220).
            SetBounds(pt.X + offset.X, pt.Y + offset.Y, size.Width, size.Height);
            Show();
            Invalidate();
        }
    }

    /// <summary>
    /// Tooltip window with an optional image and a list of lines; UpdateTooltip names the hovered control.
    /// </summary>
    public class TooltipForm : HoverTooltipForm
    {
        /// <summary>
        /// The sender field carries the hovered control; the handler's own sender argument is the
        /// tooltip form.
        /// </summary>
        public class TooltipUpdateEventArgs : EventArgs
        {
            public object sender;
        }
        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);
        public event TooltipUpdateEventHandler UpdateTooltip;

        private PictureBox picture = new PictureBox();
        private ListBox listBox = new ListBox();

        public TooltipForm()
        {
            picture.SizeMode = PictureBoxSizeMode.AutoSize;
            picture.Location = new Point(2, 2);
            listBox.BorderStyle = BorderStyle.None;
            listBox.BackColor = SystemColors.Info;
            listBox.IntegralHeight = false;
            Controls.Add(picture);
            Controls.Add(listBox);
        }

        public Image TipImage
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public ListBox TipListBox
        {
            get { return listBox; }
        }

        public void ClearTooltip()
        {
            listBox.Items.Clear();
            picture.Image = null;
        }

        protected override Size Fill(Control hoverControl)
        {
            TooltipUpdateEventArgs args = new TooltipUpdateEventArgs();
            args.sender = hoverControl;
            // Fill does not clear the items first, so any lines left from the previous tip remain
            // unless a handler clears them, for example through ClearTooltip.
            if (UpdateTooltip != null)
                UpdateTooltip(this, args);
            // With no lines and no image, Fill returns Size.Empty and the window stays hidden.
            if (listBox.Items.Count == 0 && picture.Image == null)
                return Size.Empty;

            // The list is as wide as its widest line in the list's font. For example, lines
            // measuring 80 and 120 pixels give a width of 120.
            int width = 0;
            foreach (object item in listBox.Items)
                width = Math.Max(width, TextRenderer.MeasureText(item.ToString(), listBox.Font).Width);
            // without an image the empty picture box would cover the lines' start
            picture.Visible = picture.Image != null;
            // The picture sits at x = 2, so with an image the list starts 4 pixels right of it,
            // and otherwise at the same 2-pixel margin.
            int left = picture.Image != null ? picture.Right + 4 : 2;
            // The height is exactly one item height per line, which IntegralHeight = false allows.
            // For example, 3 items of 13 pixels give 39.
            listBox.SetBounds(left, 2, width + 4, listBox.ItemHeight * listBox.Items.Count);
            // Continuing the example with no image, the list spans from (2, 2) with size 124 by
            // 39, so the window is 128 by 43 including the 2-pixel right and bottom margins.
            return new Size(listBox.Right + 2, Math.Max(listBox.Bottom, picture.Image != null ? picture.Bottom : 0) + 2);
        }
    }
}
